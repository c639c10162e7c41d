/*
 * Builds a fresh results database from the sample for each report run, can change it with
 * parameterized SQL, writes reports through ReportGenerator, then reads the written text or HTML
 * back and picks out values by row label and column place. A class fixture writes the reports
 * turned on by SolutionReports.xml once and shares the model folder and progress messages with
 * every test. Tests that need changed data or fewer sections call WriteReports themselves, usually
 * with an inline configuration from TextReportConfig. Each run writes to its own temporary folder
 * named by a new GUID, so runs never share files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using PimsReporting;
using ReportHost;
using Xunit;

namespace PimsReporting.Tests
{
    /// <summary>
    /// The Down, Across and Summary reports of the sample's single-plant solution, written through
    /// ReportGenerator with the example's SolutionReports.xml, and the rules their sections rest on.
    /// </summary>
    public partial class SolutionReportTests : IClassFixture<SolutionReportTests.SampleReports>
    {
        /// <summary>The reports of solution 1 that SolutionReports.xml turns on, written once for the tests of this class.</summary>
        public class SampleReports
        {
            /// <summary>
            /// Every progress message the generator raised during the fixture's run; tests search
            /// it for the word "Exception".
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// The GULF folder inside the fixture's output folder, where its report files are
            /// written.
            /// </summary>
            public readonly string ModelFolder;

            /// <summary>
            /// xUnit builds one instance for the whole class and hands it to each test's
            /// constructor. The configuration is read from the test binaries folder, so
            /// SolutionReports.xml has to be there at run time.
            /// </summary>
            public SampleReports()
            {
                ModelFolder = WriteReports(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolutionReports.xml"), false, Messages);
            }

            /// <summary>
            /// Reads a report written by the fixture run; File.ReadAllText throws if that report
            /// file was not written.
            /// </summary>
            public string Read(string fileName)
            {
                return File.ReadAllText(Path.Combine(ModelFolder, fileName));
            }
        }

        /// <summary>
        /// Shared across the tests of this class, so tests only read from it and write their own
        /// runs elsewhere.
        /// </summary>
        private readonly SampleReports sample;

        public SolutionReportTests(SampleReports sample)
        {
            this.sample = sample;
        }

        /// <summary>
        /// Writes the reports of solution 1 as WriteSolutionReports does; gives the model's report folder.
        /// </summary>
        private static string WriteReports(string config, bool isXmlString, List<string> messages, string sql = null, params object[] values)
        {
            // WriteSolutionReports gives the whole output folder; the model folder name GULF is
            // fixed here.
            return Path.Combine(WriteSolutionReports(1, config, isXmlString, messages, sql, values), "GULF");
        }

        /// <summary>
        /// Makes a results database from the sample, runs the given SQL on it, and writes the reports
        /// of the solution that the configuration turns on; gives the output folder, which holds a
        /// folder for each model.
        /// </summary>
        internal static string WriteSolutionReports(int solutionID, string config, bool isXmlString, List<string> messages, string sql, object[] values)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets a new folder;
            // nothing here deletes it afterwards.
            string outputFolder = Path.Combine(Path.GetTempPath(), "pims-tests-" + Guid.NewGuid().ToString("N"));
            string databaseFile = Program.CreateResultsDatabase(outputFolder);
            // With no SQL the values are ignored and the sample data is reported as it is.
            if (sql != null)
            {
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + databaseFile))
                {
                    connection.Open();
                    // Mono.Data.Sqlite binds the '?' of a third statement wrongly, so each statement runs alone.
                    int next = 0;
                    // Statements are found by splitting on every ';', so a semicolon inside a
                    // string literal would cut a statement in two.
                    foreach (string statement in sql.Split(';'))
                        using (SqliteCommand command = new SqliteCommand(statement, connection))
                        {
                            foreach (object value in values.Skip(next).Take(statement.Count(c => c == '?')))
                                command.Parameters.Add(new SqliteParameter { Value = value });
                            // The counter moves by the parameters actually added, so if the values
                            // run short a later statement just gets fewer.
                            next += command.Parameters.Count;
                            command.ExecuteNonQuery();
                        }
                }
            }
            Program.WriteRegistryValues();
            ReportGenerator generator = new ReportGenerator();
            // Only the message text is kept; the status argument is dropped.
            generator.NotifyProgressEvent += (status, message) => messages.Add(message);
            generator.AddCaseNumber = true;
            generator.ConnectionString = Program.ConnectionString(databaseFile);
            // The connection string is set before the reader is created, and the configuration is
            // given before the reports of the solution are written.
            generator.CreateDatabaseReader();
            generator.SetReportConfigXml(config, isXmlString);
            generator.CreateReports(solutionID);
            // Callers append the model folder name to this, as WriteReports does.
            return outputFolder;
        }

        /// <summary>
        /// Builds a local-plant configuration with one text report turned on and each named section
        /// on. For example, ("DownTextReport", "MaterialPurchases") gives
        /// &lt;PimsReporting.DownTextReport ReportOn="1"&gt;&lt;MaterialPurchases
        /// ReportSectionOn="1"/&gt;&lt;/PimsReporting.DownTextReport&gt; inside TextReports. The
        /// tests read DownTextReport's output from DownReport000001.txt.
        /// </summary>
        private static string TextReportConfig(string report, params string[] sections)
        {
            return "<ReportConfigurations><ReportConfiguration PlantType=\"Local\"><TextReports><PimsReporting." + report + " ReportOn=\"1\">"
                + string.Concat(sections.Select(section => "<" + section + " ReportSectionOn=\"1\"/>"))
                + "</PimsReporting." + report + "></TextReports></ReportConfiguration></ReportConfigurations>";
        }

        /// <summary>The words of the first line of the text that starts with the given row label.</summary>
        internal static string[] TextRow(string text, string label)
        {
            // The label must be followed by a space after leading spaces are trimmed, so "ANS"
            // does not match a longer code that begins with it; First throws if no line matches.
            string line = text.Split('\n').First(l => l.TrimStart().StartsWith(label + " "));
            // Empty words are dropped, so a label of several words takes several entries: in
            // TextRow(report, "Total Recovery"), "Total" is index 0, "Recovery" index 1, and the
            // first value index 2.
            return line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The cell texts of the first HTML table row that holds the given cell text.</summary>
        internal static string[] HtmlRow(string html, string cell)
        {
            // Each piece before a "</tr>" also holds whatever markup precedes the row; the cell
            // text must match a whole cell, closed by "</td>".
            string row = html.Split(new[] { "</tr>" }, StringSplitOptions.None).First(r => r.Contains(">" + cell + "</td>"));
            // Each cell keeps only the text after its last '>', which drops the row's opening tags
            // and any markup inside the cell; the final entry is whatever follows the last
            // "</td>". Entity text is not decoded.
            return row.Split(new[] { "</td>" }, StringSplitOptions.None).Select(c => c.Substring(c.LastIndexOf('>') + 1)).ToArray();
        }

        [Fact]
        public void EverySectionOfTheSixReportsIsWrittenWithoutAnException()
        {
            // Checks the fixture's run, then checks each report for two numbered files in both
            // HTML and text.
            Assert.DoesNotContain(sample.Messages, message => message.Contains("Exception"));
            foreach (string report in new[] { "DownReport", "AcrossReport", "SummarySolutionReport" })
                foreach (string file in new[] { report + "000001.htm", report + "000001.txt", report + "000002.htm", report + "000002.txt" })
                    Assert.True(File.Exists(Path.Combine(sample.ModelFolder, file)), file);

            // A NULL special unit flag or utility activity in the results fails no section.
            var messages = new List<string>();
            // Two statements with three marks in all, so the values 1, 1, 1 go to SolutionID, then
            // SolutionID and CaseID.
            string sql = "UPDATE PrUnit SET SpecialUnitFlag = NULL WHERE SolutionID = ?; UPDATE PrUtilityPurchase SET Activity = NULL WHERE SolutionID = ? AND CaseID = ?";
            WriteReports(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolutionReports.xml"), false, messages, sql, 1, 1, 1);
            Assert.DoesNotContain(messages, message => message.Contains("Exception"));
        }

        [Fact]
        public void DownReportShowsEachPeriodsPurchaseActivity()
        {
            string[] brent = HtmlRow(sample.Read("DownReport000001.htm"), "Brent crude");
            // Index 3 is the fourth cell of the row whose cell reads "Brent crude".
            Assert.Equal("40,000", brent[3]);
        }

        [Fact]
        public void DownTextReportShowsEachPeriodsPurchaseActivity()
        {
            string[] brent = TextRow(sample.Read("DownReport000001.txt"), "BRT");
            // In the text row the label BRT is word 0, so the January activity sits at word 4.
            Assert.Equal("40,000", brent[4]);
        }

        [Fact]
        public void AcrossReportShowsThePurchaseActivityOfEachPeriodInARow()
        {
            string[] ans = HtmlRow(sample.Read("AcrossReport000001.htm"), "Alaska North Slope crude");
            // The first three cells come before the period columns; the next three are January,
            // February and March.
            Assert.Equal(new[] { "100,000", "110,000", "95,000" }, ans.Skip(3).Take(3));
        }

        [Fact]
        public void AcrossTextReportShowsThePurchaseActivityOfEachPeriodInARow()
        {
            string[] ans = TextRow(sample.Read("AcrossReport000001.txt"), "ANS");
            Assert.Equal(new[] { "100,000", "110,000", "95,000" }, ans.Skip(6).Take(3));
        }

        [Fact]
        public void SummarySolutionReportShowsThePurchaseActivity()
        {
            // Contains checks every cell of the row, so the column of the value is not pinned
            // down.
            Assert.Contains("100.000", HtmlRow(sample.Read("SummarySolutionReport000001.htm"), "Alaska North Slope crude"));
        }

        [Fact]
        public void SummarySolutionTextReportShowsThePurchaseActivity()
        {
            Assert.Contains("100.000", TextRow(sample.Read("SummarySolutionReport000001.txt"), "ANS"));
        }

        [Fact]
        public void TheBannerShowsTheNotesPenaltiesAndOutOfBalanceWarningsThatTheResultsHold()
        {
            string banner = sample.Read("DownReport000001.txt");
            // Substring throws if "Table of Contents" is missing, because IndexOf then gives -1.
            banner = banner.Substring(0, banner.IndexOf("Table of Contents"));
            Assert.Contains("Fuel oil and naphtha balances relaxed by penalties", banner);
            Assert.Contains("*** Model has active penalties ***", banner);
            Assert.Contains("*** 2 utilities out of balance ***", banner);
            Assert.Contains("*** 2 streams out of balance ***", banner);

            // Removes the penalties and clears every out-of-balance flag of solution 1, so no
            // warning should remain while the note text stays.
            string balanced = "DELETE FROM PrPenalty WHERE SolutionID = ?; UPDATE PrMaterialBalance SET OutofBalanceFlag = 0 WHERE SolutionID = ?;"
                + " UPDATE PrUtilityBalance SET OutofBalanceFlag = 0 WHERE SolutionID = ?";
            string plain = File.ReadAllText(Path.Combine(WriteReports(TextReportConfig("DownTextReport", "MaterialPurchases"), true, new List<string>(), balanced, 1, 1, 1), "DownReport000001.txt"));
            plain = plain.Substring(0, plain.IndexOf("Table of Contents"));
            Assert.Contains("Fuel oil and naphtha balances relaxed by penalties", plain);
            // No line of the banner carries the "***" warning markers once the results are
            // balanced.
            Assert.DoesNotContain("***", plain);
        }

        [Fact]
        public void SpecificationBlendsShowInTheDownAndAcrossReports()
        {
            string down = sample.Read("DownReport000001.txt");
            // Cutting from the January specification blend heading makes TextRow find SRD there
            // rather than in an earlier section.
            down = down.Substring(down.IndexOf("Specification Blend -- Period: January"));
            Assert.Equal("3,762", TextRow(down, "SRD")[3]);

            string across = sample.Read("AcrossReport000001.txt");
            // The "\n" keeps this heading from matching a longer one that starts the same way;
            // after the label columns come three period rates and their average.
            string rates = across.Substring(across.IndexOf("Specification Blend -- Unit/DAY\n"));
            Assert.Equal(new[] { "3,762", "3,896", "3,547", "3,730" }, TextRow(rates, "SRD").Skip(3));
        }

        [Fact]
        public void WeightBasedSubmodelYieldsTotalEachPeriodsFeed()
        {
            // Sets IntegerValue to 1 for the setting whose keyword is SUBREP, from the values 1
            // and "SUBREP".
            string weightBasis = "UPDATE PrSetting SET IntegerValue = ? WHERE SettingTypeID IN (SELECT SettingTypeID FROM PrSettingType WHERE Keyword = ?)";
            string report = File.ReadAllText(Path.Combine(WriteReports(TextReportConfig("AcrossTextReport", "ProcessSubmodel-Rate"), true,
                new List<string>(), weightBasis, 1, "SUBREP"), "AcrossReport000001.txt"));

            string yields = report.Substring(report.IndexOf("Process Yields"));
            // The three values after the Total label are the January, February and March totals of
            // the yields.
            Assert.Equal(new[] { "19,160", "20,540", "17,867" }, TextRow(yields, "Total").Skip(1).Take(3));
        }

        [Fact]
        public void ZeroPSSectionOnHidesTheStreamsThatAreNotBought()
        {
            string config = TextReportConfig("DownTextReport", "MaterialPurchases");
            string zeroJanuary = "UPDATE PrPurchase SET Activity = 0 WHERE SolutionID = 1 AND PeriodID = 1 AND StreamID = ?";
            // Stream 1 is given no January purchase; in this run the ZeroPSSectionOn setting is
            // left as the sample has it.
            string hidden = File.ReadAllText(Path.Combine(WriteReports(config, true, new List<string>(), zeroJanuary, 1), "DownReport000001.txt"));

            string showZero = "UPDATE PrPurchase SET Activity = 0 WHERE SolutionID = 1 AND PeriodID = 1 AND StreamID = ?;"
                + " UPDATE PrSetting SET IntegerValue = 0 WHERE SettingTypeID IN (SELECT SettingTypeID FROM PrSettingType WHERE Keyword = ?)";
            // Same zero purchase, but ZeroPSSectionOn is set to 0, and the zero row is then
            // written in January.
            string shown = File.ReadAllText(Path.Combine(WriteReports(config, true, new List<string>(), showZero, 1, "ZeroPSSectionOn"), "DownReport000001.txt"));

            // The January part of the report runs from "Period: January" up to "Period: February".
            string hiddenJanuary = hidden.Substring(0, hidden.IndexOf("Period: February"));
            Assert.DoesNotContain("Alaska North Slope", hiddenJanuary.Substring(hiddenJanuary.IndexOf("Period: January")));
            Assert.Contains("Alaska North Slope", hidden.Substring(hidden.IndexOf("Period: February")));
            string shownJanuary = shown.Substring(shown.IndexOf("Period: January"));
            Assert.Equal("0", TextRow(shownJanuary, "ANS")[6]);
        }

        [Fact]
        public void AcrossReportHasAColumnForEachReportedPeriod()
        {
            string config = TextReportConfig("AcrossTextReport", "MaterialPurchases-PeriodTotal");
            string noMarch = "UPDATE PrPeriod SET ReportFlag = 0 WHERE SolutionID = 1 AND PeriodID = ?";
            // Period 3 is not reported, so only January and February columns remain.
            string report = File.ReadAllText(Path.Combine(WriteReports(config, true, new List<string>(), noMarch, 3), "AcrossReport000001.txt"));

            Assert.Equal(new[] { "Feedstock", "Purchases", "Units", "January", "February", "Total" }, TextRow(report, "Feedstock"));
            // The days row starts with 31; its total 59 is 31 + 28, without March.
            Assert.Equal(new[] { "31", "DAY", "28", "DAY", "59", "DAY" }, TextRow(report, "31"));
        }

        [Fact]
        public void AGroupsMissingValueBlanksItsOwnTotalOnlyAndRecoveryCountsThisBuildsPurchases()
        {
            // The HTML Down report builds the purchases table first; the text report's recovery must not count it.
            string config = TextReportConfig("DownTextReport", "MaterialPurchases", "MaterialSales", "GroupPurchases", "GroupSales", "GroupUtilityPurchases")
                .Replace("<TextReports>", "<HtmlReports><PimsReporting.DownReport ReportOn=\"1\"><MaterialPurchases ReportSectionOn=\"1\"/></PimsReporting.DownReport></HtmlReports><TextReports>");
            string missing = "UPDATE PrPurchase SET Cost = NULL WHERE SolutionID = 1 AND CaseID = 1 AND PeriodID = 1 AND StreamID = ?;"
                + " UPDATE PrSale SET Activity = NULL WHERE SolutionID = 1 AND CaseID = 1 AND PeriodID = 1 AND StreamID = ?;"
                + " UPDATE PrUtilityPurchase SET Cost = NULL WHERE SolutionID = 1 AND CaseID = 1 AND PeriodID = 1 AND UtilityID = ?";
            // The values 1, 5, 1 pick purchase stream 1, sale stream 5 and utility 1 for the
            // missing January values.
            string report = File.ReadAllText(Path.Combine(WriteReports(config, true, new List<string>(), missing, 1, 5, 1), "DownReport000001.txt"));

            // ANS has no cost in its own group; FCR's one member BRT has one.
            Assert.Equal("2,644", TextRow(report, "FCR")[6]);
            // FO has no activity in PRD; CLN holds NAP and DSL.
            Assert.Equal(new[] { "100,000", "7,234", "12,806" }, new[] { 3, 6, 7 }.Select(i => TextRow(report, "CLN")[i]));
            // KWH has no cost in GRD; PKT follows.
            Assert.Equal("24", TextRow(report, "PKT")[6]);
            // Recovery is read in February, after the January sections that hold the missing
            // values.
            Assert.Equal("100.0", TextRow(report.Substring(report.IndexOf("Material Sales -- Period: February")), "Total Recovery")[3]);
        }

        [Fact]
        public void AcrossMoneyIsWeighedByVolumeAndAPeriodWithNoPriceAddsNothing()
        {
            string config = TextReportConfig("AcrossTextReport", "MaterialSales-Expanded", "MaterialPurchases-DollarTotal", "UtilityPurchases-DollarTotal");
            string sql = "INSERT INTO PrSale (SolutionID, CaseID, NodeID, PeriodID, StreamID, MarketID, Activity, Price, VPRICE, MinValue, MaxValue, MarginalValue, Description, ReportGroup, ReportOrder, VWBasisID)"
                + " VALUES (1, 1, 1, 1, 3, 1, ?, ?, ?, 0, 20, 0, 'Naphtha', 3, 3, 1);"
                + " UPDATE PrPurchase SET Cost = NULL WHERE SolutionID = 1 AND CaseID = 1 AND PeriodID = 1 AND StreamID = ?;"
                + " UPDATE PrUtilityPurchase SET Cost = NULL WHERE SolutionID = 1 AND CaseID = 1 AND PeriodID = 1 AND UtilityID = ?;"
                + " UPDATE PrSale SET Activity = 0, MarginalValue = ? WHERE SolutionID = 1 AND CaseID = 1 AND PeriodID = 2 AND StreamID = 5;"
                + " UPDATE PrSale SET Activity = 0 WHERE SolutionID = 1 AND CaseID = 1 AND PeriodID = 2 AND StreamID = 4;"
                + " INSERT INTO PrSale (SolutionID, CaseID, NodeID, PeriodID, StreamID, MarketID, Activity, Price, VPRICE, MinValue, MaxValue, MarginalValue, Description, ReportGroup, ReportOrder, VWBasisID)"
                + " VALUES (1, 1, 1, 2, 4, 1, 0, ?, ?, 0, 20, 0, 'Diesel', 3, 4, 1)";
            // Eight values for eight marks: 10, 60, 60 fill the new January naphtha sale; 1 and 1
            // pick the purchase stream and utility; -1.5 is fuel oil's marginal value; 80, 80 fill
            // the new February diesel row.
            string report = File.ReadAllText(Path.Combine(WriteReports(config, true, new List<string>(), sql, 10.0, 60.0, 60.0, 1, 1, -1.5, 80.0, 80.0), "AcrossReport000001.txt"));
            string sales = report.Substring(report.IndexOf("Expanded Sales\n"));

            // Naphtha: 30 at 58.20 and 10 at 60.00.
            Assert.Equal("58.650", TextRow(sales, "$/Unit")[1]);
            // February sells no diesel (79.10 and 80.00) or fuel oil (48.30, marginal value -1.50).
            Assert.Equal("79.550", TextRow(sales.Substring(sales.IndexOf("DSL ")), "$/Unit")[2]);
            string fuelOil = sales.Substring(sales.IndexOf("FO "));
            Assert.Equal("48.300", TextRow(fuelOil, "$/Unit")[2]);
            Assert.Equal(new[] { "-1.500" }, TextRow(fuelOil, "Marg Value").Skip(2));
            string totals = report.Substring(report.IndexOf("Material Purchases -- Totals\n"));
            // Last takes the right-hand column of the ANS row in the totals section.
            Assert.Equal("375,894", TextRow(totals, "ANS").Last());
            Assert.Equal("81,964", TextRow(totals, "Total Feedstocks")[2]);
            Assert.Equal("5,764", TextRow(report.Substring(report.IndexOf("Utility Purchases -- Totals\n")), "KWH").Last());
        }

        [Fact]
        public void InventoryValueAverageIsWeightedByTheDays()
        {
            // Adds a summary type, named by the first value "Inventory Value", with activity 10,
            // 20 and 30 in the three periods.
            string sql = "INSERT INTO PrEconomicSummaryType (EconomicSummaryTypeID, Description) VALUES (11, ?);"
                + " INSERT INTO PrEconomicSummary (SolutionID, CaseID, ModelID, PeriodID, EconomicSummaryTypeID, Activity) VALUES (1, 1, 1, 1, 11, ?), (1, 1, 1, 2, 11, ?), (1, 1, 1, 3, 11, ?)";
            string report = File.ReadAllText(Path.Combine(WriteReports(TextReportConfig("SummarySolutionTextReport", "EconomicSummary-DollarRate"), true,
                new List<string>(), sql, "Inventory Value", 10.0, 20.0, 30.0), "SummarySolutionReport000001.txt"));

            // The label fills words 0 and 1. The average is (10 × 31 + 20 × 28 + 30 × 31) / 90 =
            // 1,800 / 90 = 20, and it is shown with the same sign as the periods.
            Assert.Equal(new[] { "-10", "-20", "-30", "-20" }, TextRow(report, "Inventory Value").Skip(2));
        }

        [Fact]
        public void RecursionLogPairsEachPeriodsRowsByTheirPlace()
        {
            // Each period starts with a general recursion row that has no independent variable.
            string sql = "INSERT INTO PrGeneralRecursion (SolutionID, CaseID, ModelID, PeriodID, SequenceID, IndependentVar, DependentVar, CoefficientValue, InitialValue)"
                + " SELECT SolutionID, CaseID, ModelID, PeriodID, 0, NULL, DependentVar, ?, ? FROM PrGeneralRecursion WHERE SolutionID = 1 AND SequenceID = 1";
            string report = File.ReadAllText(Path.Combine(WriteReports(TextReportConfig("DownTextReport", "RecursionLogReport"), true,
                new List<string>(), sql, 0.5, 0.5), "DownReport000001.txt"));

            // Six values follow the label: one pair for each of the three periods.
            Assert.Equal(new[] { "0.0170", "0.0185", "0.0170", "0.0188", "0.0170", "0.0181" }, TextRow(report, "HDSH2/HDSFEED").Skip(1));
            Assert.Equal(new[] { "0.0200", "0.0212", "0.0200", "0.0209", "0.0200", "0.0215" }, TextRow(report, "CDUFUEL/CDUFEED").Skip(1));
        }

        [Fact]
        public void AcrossPeriodTotalsAreTheRatesTimesThePeriodsDays()
        {
            string report = sample.Read("AcrossReport000001.txt");
            string rates = report.Substring(report.IndexOf("Material Purchases -- Units/DAY\n"));
            // Each heading ends in "\n", so IndexOf finds the section heading line itself.
            string totals = report.Substring(report.IndexOf("Material Purchases -- Period Totals\n"));

            // 100, 110 and 95 a day over 31, 28 and 31 days; the average is weighted by the days.
            Assert.Equal(new[] { "100,000", "110,000", "95,000", "101,389" }, TextRow(rates, "ANS").Skip(6));
            // 100,000 × 31 = 3,100,000, 110,000 × 28 = 3,080,000 and 95,000 × 31 = 2,945,000, for
            // 9,125,000 in all; 9,125,000 / 90 days = 101,389, the average rate above.
            Assert.Equal(new[] { "3,100,000", "3,080,000", "2,945,000", "9,125,000" }, TextRow(totals, "ANS").Skip(6));
        }
    }
}
