/*
 * Tests the case comparison reports end to end. Each run builds a fresh results database in a
 * unique temp folder, runs ReportGenerator.CreateCCReports under a configuration file or an inline
 * XML string, and reads back the HTML, workbook or text output from a model subfolder. The class
 * fixture writes the default comparison once and shares it with the first three tests, while the
 * later tests write their own reports under narrower configurations. Progress messages are
 * collected so a test can check that no exception was reported. HtmlRow, TextRow and SheetValue
 * come in through the static import of SolutionReportTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ReportHost;
using Xunit;
using static PimsReporting.Tests.SolutionReportTests;

namespace PimsReporting.Tests
{
    /// <summary>
    /// The case comparison reports, written through ReportGenerator.CreateCCReports from the sample
    /// results, and the rules they rest on.
    /// </summary>
    public class CaseComparisonTests : IClassFixture<CaseComparisonTests.SampleReports>
    {
        /// <summary>The comparison of cases 1 and 2 of solution 1 that CaseComparisonReports.xml turns on, written once.</summary>
        public class SampleReports
        {
            /// <summary>
            /// Filled by the progress event while the fixture is built; the text report test checks
            /// it for reported exceptions.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            public readonly string ModelFolder;

            public SampleReports()
            {
                // Output of cases 1 and 2 of solution 1 under the file configuration; the reports
                // land in the GULF subfolder.
                ModelFolder = Path.Combine(Compare(Config("CaseComparisonReports.xml"), false, Messages, 1), "GULF");
            }
        }

        private readonly SampleReports sample;

        /// <summary>
        /// xUnit hands in the one shared fixture instance, so these tests all read the same output
        /// files.
        /// </summary>
        public CaseComparisonTests(SampleReports sample)
        {
            this.sample = sample;
        }

        private static string Config(string fileName)
        {
            // Configuration files are looked up beside the test assembly, in the application base
            // directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        /// <summary>
        /// Makes a results database from the sample and compares cases 1 and 2 of the solution, or,
        /// with a list of cases for each database, compares those of the sample database with those
        /// of a second database; gives the output folder.
        /// </summary>
        private static string Compare(string config, bool isXmlString, List<string> messages, int solutionID, params string[] databaseCases)
        {
            // A new GUID folder keeps runs from overwriting each other's databases and reports.
            string outputFolder = Path.Combine(Path.GetTempPath(), "pims-tests-" + Guid.NewGuid().ToString("N"));
            string connection = Program.ConnectionString(Program.CreateResultsDatabase(outputFolder));
            Program.WriteRegistryValues();
            ReportGenerator generator = new ReportGenerator();
            // Attached before generation starts so that every progress message is collected.
            generator.NotifyProgressEvent += (status, message) => messages.Add(message);
            generator.ConnectionString = connection;
            generator.CreateDatabaseReader();
            generator.SetReportConfigXml(config, isXmlString);
            // With no database cases, the single-database overload compares cases 1 and 2 of
            // solutionID; otherwise both databases go in one string of the form
            // connection^cases|connection^cases.
            if (databaseCases.Length == 0)
                generator.CreateCCReports(solutionID, new[] { 1, 2 });
            else
            {
                string second = Program.ConnectionString(Program.CreateResultsDatabase(Path.Combine(outputFolder, "Second"), "second.sql"));
                generator.CreateCCReports(connection + "^" + databaseCases[0] + "|" + second + "^" + databaseCases[1]);
            }
            return outputFolder;
        }

        private static string TextConfig(string type, string sections)
        {
            // Wraps one CCSimpleTextReport of the given Type, written as CaseComparison, around
            // the caller's section elements, each carrying its own ReportSectionOn flag.
            return "<ReportConfigurations><ReportConfiguration PlantType=\"Local\"><TextReports>"
                + "<PimsReporting.CaseComparison.CCSimpleTextReport ReportOn=\"1\" Filename=\"CaseComparison\" Type=\"" + type + "\">"
                + sections + "</PimsReporting.CaseComparison.CCSimpleTextReport></TextReports></ReportConfiguration></ReportConfigurations>";
        }

        [Fact]
        public void HtmlReportHasAColumnForEachCaseInEachPeriod()
        {
            string[] brent = HtmlRow(File.ReadAllText(Path.Combine(sample.ModelFolder, "CaseComparison.htm")), "Brent crude");
            // Skip(2) passes the row's first two cells; the six values alternate case 1 and case 2
            // across three periods, for example 40 and 44 in the first.
            Assert.Equal(new[] { "40.000", "44.000", "40.000", "44.000", "35.500", "39.050" }, brent.Skip(2).Take(6));
        }

        [Fact]
        public void ExcelReportHasAColumnForEachCaseInEachPeriod()
        {
            string workbook = Path.Combine(sample.ModelFolder, "CaseComparison.xls");
            // Columns 2 and 3 of the BRT row hold cases 1 and 2 of the first period, compared to
            // six decimal places.
            Assert.Equal(40, SheetValue(workbook, "BRT", 2), 6);
            Assert.Equal(44, SheetValue(workbook, "BRT", 3), 6);
        }

        [Fact]
        public void TextReportWritesEverySectionWithEachCasesPeriodLength()
        {
            Assert.DoesNotContain(sample.Messages, message => message.Contains("Exception"));
            string text = File.ReadAllText(Path.Combine(sample.ModelFolder, "CaseComparison.txt"));
            // Counts lines that end in four dots, padding and a number, expecting 17 in the full
            // report.
            Assert.Equal(17, Regex.Matches(text, @"\.\.\.\. *\d+\n").Count);
            // Each period length appears once per case: 31, 28 and 31 days.
            Assert.Equal(new[] { "31.000", "31.000", "28.000", "28.000", "31.000", "31.000" }, TextRow(text, "Period").Skip(2));
            Assert.Equal(new[] { "80.000", "88.000" }, TextRow(text, "BLN1").Skip(3).Take(2));
        }

        [Fact]
        public void PeriodTotalsMultiplyEachPeriodsRateByItsDaysAndASectionTurnedOffIsNotWritten()
        {
            var messages = new List<string>();
            string config = TextConfig("PeriodTotals", "<FEEDSTOCK_PURCHASES ReportSectionOn=\"1\"/><PRODUCT_SALES ReportSectionOn=\"0\"/>");
            string text = File.ReadAllText(Path.Combine(Compare(config, true, messages, 1), "GULF", "CaseComparison.txt"));
            // Totals are rate times days: a rate of 100 over 31 days gives 3,100, and 110 gives
            // 3,410.
            Assert.Equal(new[] { "3,100.000", "3,410.000" }, TextRow(text, "ANS").Skip(5).Take(2));
            Assert.DoesNotContain("PRODUCT SALES", text);
        }

        [Fact]
        public void ComparisonAcrossTwoDatabasesHasAColumnForEachDatabasesCase()
        {
            var messages = new List<string>();
            string config = TextConfig("Rates", "<FEEDSTOCK_PURCHASES ReportSectionOn=\"1\"/>");
            string text = File.ReadAllText(Path.Combine(Compare(config, true, messages, 1, "1:1;2:1", "1:4"), "GULF", "CaseComparison.txt"));
            // Three case columns, two from the sample database and one from the second, each
            // headed by its solution.
            Assert.Equal(new[] { "Soln", "1", "Soln", "1", "Soln", "4" }, TextRow(text, "Feedstock Purchases").Skip(2).Take(6));
            // The third rate, 90, is the case taken from the second database.
            Assert.Equal(new[] { "100.000", "110.000", "90.000" }, TextRow(text, "ANS").Skip(5).Take(3));
        }

        [Fact]
        public void GlobalReportComparesEachPlantsPurchasesAndGroupCosts()
        {
            var messages = new List<string>();
            // Solution 2 under the multi-plant configuration writes the global report into the
            // GLOBAL folder.
            string text = File.ReadAllText(Path.Combine(Compare(Config("MultiPlantCaseComparisonReports.xml"), false, messages, 2), "GLOBAL", "CaseComparison.txt"));
            Assert.DoesNotContain(messages, message => message.Contains("Exception"));
            // Rows are searched only after the SOUTH heading, so ANS rows of other plants are not
            // matched.
            string south = text.Substring(text.IndexOf("PURCHASED AT: SOUTH"));
            Assert.Equal(new[] { "60.000", "66.000", "65.000", "71.500" }, TextRow(south, "ANS").Skip(5));
            Assert.Contains("GLOBAL GROUP PURCHASES:COSTS & PRICES", text);
        }
    }
}
