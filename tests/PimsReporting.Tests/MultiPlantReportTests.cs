/*
 * Checks the reports that ReportGenerator writes for the sample's multi-plant solutions by reading
 * the written files back: text and HTML rows, workbook cells, the table of contents and the menu.
 * A class fixture writes solution 2 and solution 3 once with the example configurations, and most
 * tests only read those folders. Other tests call WriteSolutionReports themselves with an inline
 * configuration and a SQL statement with its ? values, and check their own output folder. Row and
 * cell lookups come from SolutionReportTests through the static import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;
using Xunit;
using static PimsReporting.Tests.SolutionReportTests;

namespace PimsReporting.Tests
{
    /// <summary>
    /// The global reports of the sample's multi-plant solutions and the reports of their local
    /// models, written through ReportGenerator with the example's configurations, and the rules
    /// their placing rests on.
    /// </summary>
    public class MultiPlantReportTests : IClassFixture<MultiPlantReportTests.SampleReports>
    {
        /// <summary>The reports of solution 2 (periodic) and solution 3 (one period), written once.</summary>
        public class SampleReports
        {
            /// <summary>
            /// Both fixture runs add to this one list, so a test that looks for "Exception" here
            /// covers solution 2 and solution 3 together.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            public readonly string Periodic;
            public readonly string OnePeriod;

            /// <summary>
            /// xUnit builds this fixture once for the class and hands the same instance to every
            /// test, so the two solutions are written only once. Both runs pass a null statement
            /// and an empty value array.
            /// </summary>
            public SampleReports()
            {
                Periodic = WriteSolutionReports(2, Config("PeriodicMultiPlantReports.xml"), false, Messages, null, new object[0]);
                OnePeriod = WriteSolutionReports(3, Config("MultiPlantReports.xml"), false, Messages, null, new object[0]);
            }
        }

        private readonly SampleReports sample;

        public MultiPlantReportTests(SampleReports sample)
        {
            this.sample = sample;
        }

        /// <summary>
        /// The configuration files are looked for beside the test assembly, so they must be copied
        /// to the build output.
        /// </summary>
        private static string Config(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        /// <summary>
        /// Each model's reports are in a folder named after the model, under the output folder of
        /// the run.
        /// </summary>
        private static string Read(string outputFolder, string model, string fileName)
        {
            return File.ReadAllText(Path.Combine(outputFolder, model, fileName));
        }

        /// <summary>The model names of the menu's tree nodes, in the menu's order.</summary>
        private static string[] MenuModels(string menu)
        {
            // Takes the text between the tag and the next '<' of each li that has a child
            // attribute. For <li child="x">NORTH</li> the result holds "NORTH"; a name that
            // contains markup would be cut at its first '<'.
            return Regex.Matches(menu, "<li child=\"[^\"]*\">([^<]*)</li>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void EachReportIsWrittenInItsModelsFolderWithoutAnException()
        {
            Assert.DoesNotContain(sample.Messages, message => message.Contains("Exception"));
            // Case 1 ends its file names in 000001 and case 2 in 000002, so both cases must be
            // written for each report.
            foreach (string caseEnd in new[] { "000001", "000002" })
            {
                Assert.True(File.Exists(Path.Combine(sample.Periodic, "GLOBAL", "GlobalPeriodicFullSolutionReport" + caseEnd + ".txt")));
                Assert.True(File.Exists(Path.Combine(sample.OnePeriod, "GLOBAL", "GlobalFullSolutionReport" + caseEnd + ".txt")));
                foreach (string folder in new[] { sample.Periodic, sample.OnePeriod })
                    Assert.True(File.Exists(Path.Combine(folder, "GLOBAL", "GlobalSummarySolution" + caseEnd + ".xls")));
            }
            // The periodic configuration writes no one-period global HTML report and no Down
            // report in the global model's folder.
            Assert.False(File.Exists(Path.Combine(sample.Periodic, "GLOBAL", "GlobalFullSolutionReport000001.htm")));
            Assert.False(File.Exists(Path.Combine(sample.Periodic, "GLOBAL", "DownReport000001.htm")));
        }

        [Theory]
        [InlineData(2, "GLOBAL/GlobalPeriodicFullSolutionReport000001.txt", 33)]
        [InlineData(3, "GLOBAL/GlobalFullSolutionReport000001.txt", 16)]
        public void EverySectionOfTheGlobalReportsHasRowsFromTheSample(int solutionID, string report, int sectionCount)
        {
            // A section with no rows is left out of the table of contents.
            string text = File.ReadAllText(Path.Combine(solutionID == 2 ? sample.Periodic : sample.OnePeriod, report));
            // Keeps only the text from "Table of Contents" up to the first "Page 3\n". Substring
            // throws if either text is missing, which fails the test instead of counting the wrong
            // part.
            text = text.Substring(text.IndexOf("Table of Contents"), text.IndexOf("Page 3\n") - text.IndexOf("Table of Contents"));
            // Each contents entry ends in dots, spaces, a page number and a newline, so the match
            // count is the number of listed sections: 33 for the periodic report and 16 for the
            // one-period report.
            Assert.Equal(sectionCount, Regex.Matches(text, @"\.\.\.\. *\d+\n").Count);
        }

        [Fact]
        public void PeriodicGlobalReportShowsEachPeriodsInterPlantTransfer()
        {
            string[] diesel = HtmlRow(Read(sample.Periodic, "GLOBAL", "GlobalPeriodicFullSolutionReport000001.htm"), "Total Diesel");
            // The three transfer values start at the fifth cell of the row; the first four cells
            // are skipped.
            Assert.Equal(new[] { "12,000", "10,000", "11,051" }, diesel.Skip(4).Take(3));
        }

        [Fact]
        public void PeriodicGlobalTextReportShowsEachMarketsSales()
        {
            string report = Read(sample.Periodic, "GLOBAL", "GlobalPeriodicFullSolutionReport000001.txt");
            // Cutting the report at the West market heading makes the following lookups find the
            // rows of that market and not an earlier row with the same label.
            string west = report.Substring(report.IndexOf("Sales to: West market"));
            Assert.Equal(new[] { "11,900", "10,100", "11,046" }, TextRow(west, "DSL from").Skip(4));
            // WEST's naphtha is held at its minimum: flagged as at the lower limit.
            Assert.Equal("18,000>", TextRow(west, "Total")[1]);
            // Skip(2) keeps the values after the row's first two fields.
            Assert.Equal(new[] { "142,900", "103,100", "124,012" }, TextRow(west, "Total Sales").Skip(2));
        }

        [Fact]
        public void GlobalReportShowsEachMarketsSales()
        {
            string[] depot = HtmlRow(Read(sample.OnePeriod, "GLOBAL", "GlobalFullSolutionReport000001.htm"), "DSL from Coastal depot");
            // Five cells from the fifth on: 11,900, 0, 20,000, 78.900 and 939.
            Assert.Equal(new[] { "11,900", "0", "20,000", "78.900", "939" }, depot.Skip(4).Take(5));
            // The market demand group's own limits.
            Assert.Equal(new[] { "45,000", "60,000" }, HtmlRow(Read(sample.OnePeriod, "GLOBAL", "GlobalFullSolutionReport000001.htm"), "West diesel demand").Skip(6).Take(2));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void GlobalSummarySheetShowsTheDepotsSalesToAMarket(int solutionID)
        {
            string workbook = Path.Combine(solutionID == 2 ? sample.Periodic : sample.OnePeriod, "GLOBAL", "GlobalSummarySolution000001.xls");
            // The sheet holds 11.9 where the HTML report shows 11,900 for the same sale, checked
            // to six decimal places.
            Assert.Equal(11.9, SheetValue(workbook, "DSL FROM Coastal depot", 3), 6);
        }

        [Fact]
        public void PeriodicGlobalSummarySheetNamesThePeriodsOfTheTransfers()
        {
            using (FileStream stream = File.OpenRead(Path.Combine(sample.Periodic, "GLOBAL", "GlobalSummarySolution000001.xls")))
            {
                ISheet sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
                // The heading row is found by its first cell's text, so the test holds wherever
                // the section lands; First throws if the sheet has no such row.
                IRow heading = Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow)
                    .First(r => r != null && r.GetCell(0) != null && r.GetCell(0).ToString() == "MATERIAL TRANSFERS");
                // The transfer columns start at the fourth cell, one per period.
                Assert.Equal(new[] { "January", "February" }, new[] { 3, 4 }.Select(i => heading.GetCell(i).StringCellValue));
            }
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void GlobalSummarySheetOfAGlobalModelWithNoOtherPlantIsWritten(int solutionID)
        {
            string config = "<ReportConfigurations><ReportConfiguration PlantType=\"Global\"><ExcelSpreadSheets><PimsReporting.GlobalSummarySolutionExcelSheet ReportOn=\"1\">"
                + "<CapacityUtilization ReportSectionOn=\"1\"/></PimsReporting.GlobalSummarySolutionExcelSheet></ExcelSpreadSheets></ReportConfiguration></ReportConfigurations>";
            var messages = new List<string>();
            // The statement has two ? places, filled in order with solutionID and 10. It removes
            // every model of the solution but 10, and the global summary must still be written.
            string outputFolder = WriteSolutionReports(solutionID, config, true, messages, "DELETE FROM PrModel WHERE SolutionID = ? AND ModelID <> ?", new object[] { solutionID, 10 });
            // This run has its own message list, so only its messages are checked.
            Assert.DoesNotContain(messages, message => message.Contains("Exception"));
            Assert.True(File.Exists(Path.Combine(outputFolder, "GLOBAL", "GlobalSummarySolution000001.xls")));
        }

        [Fact]
        public void GlobalTextReportShowsTheInterPlantTransfer()
        {
            string report = Read(sample.OnePeriod, "GLOBAL", "GlobalFullSolutionReport000001.txt");
            // The substring starts at the section heading so that "DSL" finds the transfer row;
            // its sixth field holds 12,000.
            Assert.Equal("12,000", TextRow(report.Substring(report.IndexOf("Inter-Plant Transfers\n")), "DSL")[5]);
        }

        [Fact]
        public void EachLocalModelsReportsShowItsOwnResults()
        {
            foreach (string folder in new[] { sample.Periodic, sample.OnePeriod })
            {
                // Both solutions are checked with the same numbers for the local models: NORTH
                // buys 80,000 and SOUTH 60,000.
                Assert.Equal("80,000", HtmlRow(Read(folder, "NORTH", "DownReport000001.htm"), "Alaska North Slope crude")[3]);
                Assert.Equal("60,000", HtmlRow(Read(folder, "SOUTH", "DownReport000001.htm"), "Alaska North Slope crude")[3]);
                Assert.Contains("80.000", TextRow(Read(folder, "NORTH", "SummarySolutionReport000001.txt"), "ANS"));
                // SOUTH takes in no transfer: its feedstocks are its purchases.
                Assert.Equal("60,000", TextRow(Read(folder, "SOUTH", "DownReport000001.txt"), "Total Feedstocks")[2]);
            }
            // NORTH's one capacity in each period.
            Assert.Equal(new[] { "80.000", "85.000" }, HtmlRow(Read(sample.Periodic, "NORTH", "SummarySolutionReport000001.htm"), "Crude unit capacity").Skip(2).Take(2));
        }

        [Fact]
        public void TransfersInLeaveARowInAnotherUnitOutOfTheTotals()
        {
            string config = "<ReportConfigurations><ReportConfiguration PlantType=\"Local\"><TextReports><PimsReporting.DownTextReport ReportOn=\"1\">"
                + "<MaterialPurchases ReportSectionOn=\"1\"/></PimsReporting.DownTextReport><PimsReporting.AcrossTextReport ReportOn=\"1\">"
                + "<MaterialPurchases-Rate ReportSectionOn=\"1\"/></PimsReporting.AcrossTextReport></TextReports></ReportConfiguration></ReportConfigurations>";
            // NORTH sends SOUTH naphtha by weight and diesel by volume.
            string transfers = "INSERT INTO PrTransfer (SolutionID, CaseID, ModelID, PeriodID, ModeID, NodeFrom, NodeTo, StreamID, FromStreamID, ToStreamID, Activity, Cost, MinValue, MaxValue, MarginalValue, VWBasisID)"
                + " VALUES (2, 1, 10, 1, 1, 11, 12, 3, 3, 3, ?, 1.5, 0, 30, 0, ?), (2, 1, 10, 1, 1, 11, 12, 4, 4, 4, ?, 1.5, 0, 30, 0, ?)";
            // The four values fill the two rows' Activity and VWBasisID in order: naphtha 5.0 with
            // basis 0 and diesel 7.0 with basis 1.
            string outputFolder = WriteSolutionReports(2, config, true, new List<string>(), transfers, new object[] { 5.0, 0, 7.0, 1 });
            string report = Read(outputFolder, "SOUTH", "DownReport000001.txt");

            // The weight-based naphtha row is shown with its own unit.
            Assert.Equal("TON*", TextRow(report, "NAP")[2]);
            // Only the diesel counts toward the totals: 7.0 gives 7,000 for the transfers, and
            // with SOUTH's 60,000 of purchases the feedstocks come to 67,000.
            Assert.Equal("7,000", TextRow(report, "Total Transfers")[2]);
            Assert.Equal("67,000", TextRow(report, "Total Feedstocks")[2]);
            // NORTH takes in no transfer: the Across total under its transfers is its purchases.
            string across = Read(outputFolder, "NORTH", "AcrossReport000001.txt");
            // NORTH takes in nothing, so the total under its transfers is its purchases in each
            // period: 80,000 and 85,000.
            Assert.Equal(new[] { "80,000+", "85,000+" }, TextRow(across.Substring(across.IndexOf("Transfers In")), "Total Feedstocks").Skip(2).Take(2));
        }

        [Fact]
        public void ATransferWithNoActivityOrNoStreamLeavesTheOtherTransfersShown()
        {
            string sheet = "<ExcelSpreadSheets><PimsReporting.SummarySolutionExcelSheet ReportOn=\"1\"><MaterialPurchases ReportSectionOn=\"1\"/>"
                + "</PimsReporting.SummarySolutionExcelSheet></ExcelSpreadSheets></ReportConfiguration></ReportConfigurations>";
            string down = "<ReportConfigurations><ReportConfiguration PlantType=\"Local\"><TextReports><PimsReporting.DownTextReport ReportOn=\"1\">"
                + "<MaterialPurchases ReportSectionOn=\"1\"/></PimsReporting.DownTextReport>";
            string across = "<PimsReporting.AcrossTextReport ReportOn=\"1\"><MaterialPurchases-Rate ReportSectionOn=\"1\"/></PimsReporting.AcrossTextReport>";
            // NORTH sends SOUTH naphtha with no activity, then diesel, and crude that names no stream at SOUTH.
            string transfers = "INSERT INTO PrTransfer (SolutionID, CaseID, ModelID, PeriodID, ModeID, NodeFrom, NodeTo, StreamID, FromStreamID, ToStreamID, Activity, Cost, MinValue, MaxValue, MarginalValue, VWBasisID)"
                + " VALUES (?, 1, 10, 1, 1, 11, 12, 3, 3, 3, NULL, 1.5, 0, 30, 0, 1), (?, 1, 10, 1, 1, 11, 12, 4, 4, 4, ?, 1.5, 0, 30, 0, 1), (?, 1, 10, 1, 1, 11, 12, 1, 1, NULL, 2.0, 1.5, 0, 30, 0, 1)";
            // Both solutions get the same three inserted rows; only their SolutionID follows the
            // loop.
            foreach (int solutionID in new[] { 2, 3 })
            {
                // The one-period solution has no Across report.
                string config = down + (solutionID == 2 ? across : "") + "</TextReports>" + sheet;
                var messages = new List<string>();
                // The four ? places are filled in order: the first row's SolutionID, the second
                // row's SolutionID and Activity, then the third row's SolutionID.
                string outputFolder = WriteSolutionReports(solutionID, config, true, messages, transfers, new object[] { solutionID, solutionID, 7.0, solutionID });
                Assert.DoesNotContain(messages, message => message.Contains("Exception"));
                // The naphtha with no activity and the crude with no stream at SOUTH leave the
                // diesel shown: 7.0 reaches SOUTH's summary sheet.
                Assert.Equal(7, SheetValue(Path.Combine(outputFolder, "SOUTH", "SummarySolution000001.xls"), "DSL", 2), 6);
                if (solutionID == 2)
                {
                    string report = Read(outputFolder, "SOUTH", "AcrossReport000001.txt");
                    // The DSL row's fourth field under the incoming transfers holds 7,000.
                    Assert.Equal("7,000", TextRow(report.Substring(report.IndexOf("Transfers In")), "DSL")[3]);
                }
            }
        }

        [Fact]
        public void TheMenuIsInTheGlobalModelsFolderWithTheGlobalModelFirst()
        {
            // With the sample's models, the menu is written in GLOBAL's folder, GLOBAL comes
            // first, and the links reach the other models' folders through a relative path.
            string menu = Read(sample.Periodic, "GLOBAL", "mainmenu000001.htm");
            Assert.Equal(new[] { "GLOBAL", "NORTH", "SOUTH" }, MenuModels(menu));
            Assert.Contains(@"href="".\..\NORTH\DownReport000001.htm""", menu);

            // SOUTH made the global model: it comes first, though its ID is the highest.
            string config = "<ReportConfigurations><ReportConfiguration PlantType=\"Global\"><HtmlReports><PimsReporting.GlobalPeriodicFullSolutionReport ReportOn=\"1\">"
                + "<InterPlantTransfers-Rate ReportSectionOn=\"1\"/></PimsReporting.GlobalPeriodicFullSolutionReport></HtmlReports></ReportConfiguration>"
                + "<ReportConfiguration PlantType=\"Local\"><HtmlReports><PimsReporting.DownReport ReportOn=\"1\"><MaterialPurchases ReportSectionOn=\"1\"/>"
                + "</PimsReporting.DownReport></HtmlReports></ReportConfiguration></ReportConfigurations>";
            // Model 10 gets type 0 and model 12 gets type 3, and the solution's model is set to 12
            // through the one ? place.
            string swap = "UPDATE PrModel SET ModelTypeID = CASE ModelID WHEN 10 THEN 0 ELSE 3 END WHERE SolutionID = 2 AND ModelID IN (10, 12);"
                + " UPDATE PrSolution SET ModelID = ? WHERE SolutionID = 2";
            string outputFolder = WriteSolutionReports(2, config, true, new List<string>(), swap, new object[] { 12 });
            // Once model 12 is the global model, the menu is written in SOUTH's folder and SOUTH
            // is listed first.
            Assert.Equal(new[] { "SOUTH", "GLOBAL", "NORTH" }, MenuModels(Read(outputFolder, "SOUTH", "mainmenu000001.htm")));
            // The global report follows the new global model into SOUTH's folder, and the local
            // Down report is now written for GLOBAL.
            Assert.True(File.Exists(Path.Combine(outputFolder, "SOUTH", "GlobalPeriodicFullSolutionReport000001.htm")));
            Assert.True(File.Exists(Path.Combine(outputFolder, "GLOBAL", "DownReport000001.htm")));
        }
    }
}
