/*
 * Drives ReportGenerator against a results database built from the sample, with each test instance
 * creating its own database in its own temp folder. The constructor points the generator at that
 * database and records each progress notification as "[status] message". The tests call
 * CreateDatabaseReader before CreateReports or CreateCCReports, and may call SetReportConfigXml
 * before a run. They then check the files written to the GULF model folder and the recorded
 * messages. Some tests change the generator from inside the progress handler, to show what a run
 * in progress picks up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PimsReporting;
using ReportHost;
using Xunit;

namespace PimsReporting.Tests
{
    /// <summary>
    /// ReportGenerator as the example host calls it, on a results database made from the sample.
    /// </summary>
    public class ReportGeneratorTests
    {
        /// <summary>
        /// The GUID gives each instance its own folder. xUnit builds a new instance for each test,
        /// so tests that write the same file names never see each other's output.
        /// </summary>
        private readonly string outputFolder = Path.Combine(Path.GetTempPath(), "pims-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string databaseFile;
        private readonly ReportGenerator generator = new ReportGenerator();
        /// <summary>
        /// The handler at 146 fills this, one entry per notification, and tests assert on its count
        /// and its last entry.
        /// </summary>
        private readonly List<string> messages = new List<string>();

        public ReportGeneratorTests()
        {
            // The returned path is kept in a field because the sample-configuration test passes it
            // back to Program.WriteSampleConfiguration.
            databaseFile = Program.CreateResultsDatabase(outputFolder);
            generator.ConnectionString = Program.ConnectionString(databaseFile);
            // A status of 1 with the message "Report Finished" is recorded as "[1] Report
            // Finished", the form the later assertions compare against.
            generator.NotifyProgressEvent += (status, message) => messages.Add("[" + status + "] " + message);
            generator.AddCaseNumber = true;
            Program.WriteRegistryValues();
        }

        /// <summary>
        /// Reports for the sample model land in the GULF subfolder of this test's output folder,
        /// not in the folder itself.
        /// </summary>
        private string ModelFile(string fileName)
        {
            return Path.Combine(outputFolder, "GULF", fileName);
        }

        [Fact]
        public void CheckIfDatabaseReadyFindsOnlyTheSolutionsOfTheResults()
        {
            // Both calls pass the same second argument, so only the solution differs. Solution 1,
            // which the sample results hold, gives 0; solution 99, which they lack, gives 5.
            Assert.Equal(0, generator.CheckIfDatabaseReady(1, 10));
            Assert.Equal(5, generator.CheckIfDatabaseReady(99, 10));
        }

        [Fact]
        public void DoesSolutionIdExistMatchesModelFolderAndMachine()
        {
            // Model, folder and number are the same in both calls, so the machine name alone
            // decides the answer.
            Assert.True(generator.DoesSolutionIdExist("GLOBAL", outputFolder, "PLANHOST", 10));
            Assert.False(generator.DoesSolutionIdExist("GLOBAL", outputFolder, "OTHERHOST", 10));
        }

        [Fact]
        public void CreateDatabaseReaderNeedsAConnectionString()
        {
            // Uses a fresh generator because the fixture's one already has a connection string.
            // Assert.Throws demands exactly System.Exception, so a derived exception type would
            // fail here.
            Exception error = Assert.Throws<Exception>(() => new ReportGenerator().CreateDatabaseReader());
            Assert.Equal(Strings.NeedToSpecifyDatabasePath, error.Message);
        }

        [Fact]
        public void CreateReportsWritesTheMenuTheFramePageAndTheImages()
        {
            generator.CreateDatabaseReader();
            generator.CreateReports(1);

            string modelFolder = Path.Combine(outputFolder, "GULF");
            // Expects exactly two menu files. The one for solution 1 links to the down report, and
            // the frame page links to that menu.
            Assert.Equal(2, Directory.GetFiles(modelFolder, "mainmenu*.htm").Length);
            Assert.Contains("DownReport000001.htm", File.ReadAllText(Path.Combine(modelFolder, "mainmenu000001.htm")));
            Assert.Contains("mainmenu000001.htm", File.ReadAllText(Path.Combine(modelFolder, "SolutionIndex000001_frame.html")));
            foreach (string image in new[] { "minus.gif", "plus.gif", "solid.gif" })
                Assert.True(File.Exists(Path.Combine(modelFolder, image)), image);
        }

        [Fact]
        public void SampleConfigurationKeepsTheChoicesMadeInItAndRunsExactlyThem()
        {
            // Writes the sample configuration and returns its path, and the test edits that file
            // in place. Calling WriteSampleConfiguration again at 207 must keep these edits, which
            // the assertion at 210 checks for the global report.
            string configFile = Program.WriteSampleConfiguration(generator, databaseFile, 1);
            XElement configurations = XElement.Load(configFile);
            // Single throws unless exactly one Local configuration exists, so a changed sample
            // layout fails here rather than editing the wrong element.
            XElement local = configurations.Elements().Single(e => (string)e.Attribute("PlantType") == "Local");
            configurations.Elements().Single(e => (string)e.Attribute("PlantType") == "Global").Descendants("PimsReporting.GlobalPeriodicFullSolutionReport").Single()
                .SetAttributeValue("ReportOn", "0");
            // These edits turn the HTML across report off and the Material Sales section of the
            // down report off. They also turn the down text report on, with its GroupSales section
            // on.
            local.Descendants("PimsReporting.AcrossReport").Single().SetAttributeValue("ReportOn", "0");
            local.Descendants("PimsReporting.DownReport").Single().Element("MaterialSales").SetAttributeValue("ReportSectionOn", "0");
            XElement downText = local.Descendants("PimsReporting.DownTextReport").Single();
            downText.SetAttributeValue("ReportOn", "1");
            downText.Element("GroupSales").SetAttributeValue("ReportSectionOn", "1");
            configurations.Save(configFile);

            generator.CreateDatabaseReader();
            generator.SetReportConfigXml(Program.WriteSampleConfiguration(generator, databaseFile, 1));
            generator.CreateReports(1);

            // Reads the file again after the run to show that the second WriteSampleConfiguration
            // call kept the edited value.
            Assert.Equal("0", (string)XElement.Load(configFile).Descendants("PimsReporting.GlobalPeriodicFullSolutionReport").Single().Attribute("ReportOn"));
            Assert.False(File.Exists(ModelFile("AcrossReport000001.htm")));
            string down = File.ReadAllText(ModelFile("DownReport000001.htm"));
            Assert.Contains("Material Purchases -- Period: January", down);
            Assert.DoesNotContain("Material Sales -- Period", down);
            // The down text report is written with a .txt extension and holds Group Sales but not
            // Material Purchases.
            string downTextReport = File.ReadAllText(ModelFile("DownReport000001.txt"));
            Assert.Contains("Group Sales....", downTextReport);
            Assert.DoesNotContain("Material Purchases....", downTextReport);
            // The summary sheet was not touched by the edits, so it is still written.
            Assert.True(File.Exists(ModelFile("SummarySolution000001.xls")));
        }

        [Fact]
        public void ValidationReportsWriteTheGivenReportsSectionsFromTheGivenDataSource()
        {
            // Builds the data source by hand instead of going through CreateReports. Each DoQuery
            // must return true so the tables are loaded before the data source reads them.
            OleDataReader reader = new OleDataReader();
            reader.Connect(generator.ConnectionString);
            PimsSolutionInfo solutionInfo = new PimsSolutionInfo(null, Apps.PIMS) { SolutionID = 1, CaseIDs = new int[0], PimsDataReader = reader };
            foreach (string table in new[] { "PrSolution", "PrModel", "PrDepot", "PrMode", "PrCase", "PrPeriod", "OutBalanceMaterial",
                "OutBalanceUtility", "SolutionPenalty", "PrSetting", "PrSettingType", "PrNode", "PrEconomicSummary" })
                Assert.True(solutionInfo.DoQuery(table), table);
            List<PimsSolutionInfo> solutionInfos = new List<PimsSolutionInfo> { solutionInfo };
            MaterialPurchaseSaleDataSrc dataSource = new MaterialPurchaseSaleDataSrc(solutionInfos, 1, 1) { PimsDataReader = reader };
            // Called with an empty table and a blank section so that dataSource is filled before
            // both validation reports use it.
            dataSource.PopulateDataSourceList(new Hashtable(), new ReportSectionInfo());

            // The HTML report goes to Validation.htm in the output folder. The text report,
            // limited to GroupSales, is read back from the model folder as DownReport000001.txt.
            generator.CreateValidationHtmlReport(outputFolder, "Validation", new DownReport(1, 1, 1, solutionInfos) { TOCCount = 4 }, dataSource);
            generator.CreateValidationTextReport(outputFolder, "Validation", new DownTextReport(1, 1, 1, solutionInfos) { TOCCount = 1 }, dataSource,
                new List<string> { "GroupSales" });
            // Disconnected only after both reports are written, because both read through
            // dataSource on this reader.
            reader.Disconnect();

            string html = File.ReadAllText(Path.Combine(outputFolder, "Validation.htm"));
            // Column 3 of the Brent crude row holds the sample's 40,000.
            Assert.Equal("40,000", SolutionReportTests.HtmlRow(html, "Brent crude")[3]);
            Assert.Contains("Group Sales -- Period: January", html);
            string text = File.ReadAllText(ModelFile("DownReport000001.txt"));
            Assert.Contains("Group Sales....", text);
            // The text report carries only the GroupSales section, so the purchase code BRT must
            // not appear in it.
            Assert.DoesNotContain("BRT", text);
        }

        [Fact]
        public void OneGeneratorServesAnInterruptedRunAFullRunAndTwoComparisons()
        {
            // The handler reads this flag on each notification, so clearing it at 270 lets the
            // later runs finish.
            bool interrupt = true;
            // Subscribed after the constructor's handler, so each message is recorded before the
            // generator is changed. On the first notification the run is interrupted, and basis
            // and unit texts are set again on every notification.
            generator.NotifyProgressEvent += (status, message) =>
            {
                if (interrupt)
                    generator.InterruptReport();
                generator.SetBasis(true);
                generator.SetUomText("bbl");
                generator.SetUomTextGas("mscf");
            };
            generator.CreateDatabaseReader();
            generator.SetReportConfigXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolutionReports.xml"));
            generator.CreateReports(1);

            // The first notification names the one file written, and the interruption follows as
            // status 2.
            Assert.Equal(2, messages.Count);
            Assert.EndsWith("DownReport000002.htm", messages[0]);
            Assert.Equal("[2] Report suspended by user", messages[1]);
            Assert.Contains("Material Purchases -- Period: January", File.ReadAllText(ModelFile("DownReport000002.htm")));
            // Among report files without an underscore, only the down report exists, so nothing
            // was written after the interruption.
            Assert.Equal(new[] { "DownReport000002.htm" }, Directory.GetFiles(Path.Combine(outputFolder, "GULF"), "*Report*.*").Select(Path.GetFileName)
                .Where(name => !name.Contains("_")).ToArray());

            // Resets messages and creates the reader again before the full run, using the same
            // generator.
            interrupt = false;
            messages.Clear();
            generator.CreateDatabaseReader();
            generator.CreateReports(1);
            Assert.Equal("[1] Report Finished", messages.Last());
            Assert.True(File.Exists(ModelFile("AcrossReport000001.htm")));

            // Switches the same generator to case comparisons. The loop runs the comparison of
            // cases 1 and 2 twice to show a repeat run also finishes.
            generator.SetReportConfigXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CaseComparisonReports.xml"));
            for (int run = 0; run < 2; run++)
            {
                messages.Clear();
                generator.CreateDatabaseReader();
                generator.CreateCCReports(1, new[] { 1, 2 });
                Assert.Equal("[1] Report Finished", messages.Last());
            }
            Assert.True(File.Exists(ModelFile("CaseComparison.htm")));
        }

        [Fact]
        public void BasisAndUnitsSetDuringTheRunAreThoseOfItsLaterReports()
        {
            // Every notification sets basis and units, and the only report configured is the
            // summary sheet with its purchases section.
            generator.NotifyProgressEvent += (status, message) =>
            {
                generator.SetBasis(false);
                generator.SetUomText("bbl");
                generator.SetUomTextGas("mscf");
            };
            generator.CreateDatabaseReader();
            // With true as the second argument, the string is passed as XML, where 260 passes a
            // file path.
            generator.SetReportConfigXml("<ReportConfigurations><ReportConfiguration PlantType=\"Local\"><ExcelSpreadSheets>"
                + "<PimsReporting.SummarySolutionExcelSheet ReportOn=\"1\"><MaterialPurchases ReportSectionOn=\"1\"/></PimsReporting.SummarySolutionExcelSheet>"
                + "</ExcelSpreadSheets></ReportConfiguration></ReportConfigurations>", true);
            generator.CreateReports(1);

            using (FileStream stream = File.OpenRead(ModelFile("SummarySolution000001.xls")))
            {
                // Scans every cell of the first sheet, skipping rows NPOI returns as null, for the
                // upper-case purchases header.
                NPOI.SS.UserModel.ISheet sheet = NPOI.SS.UserModel.WorkbookFactory.Create(stream).GetSheetAt(0);
                Assert.Contains(Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).Where(row => row != null).SelectMany(row => row.Cells),
                    cell => cell.CellType == NPOI.SS.UserModel.CellType.String && cell.StringCellValue == "FEEDSTOCK PURCHASES BBL/DAY");
            }
        }

        [Fact]
        public void CreateReportsStopsOnASolutionTheDatabaseLacksAndBeforeTheReader()
        {
            // CreateReports before CreateDatabaseReader fails with CreateDatabaseReaderFirst. With
            // a reader but solution 99, it fails with InconsistencyInResultsDatabase.
            Assert.Equal(Strings.CreateDatabaseReaderFirst, Assert.Throws<Exception>(() => generator.CreateReports(1)).Message);
            generator.CreateDatabaseReader();
            Exception error = Assert.Throws<Exception>(() => generator.CreateReports(99));
            // Closes the reader before asserting, so a failing assertion does not leave it open.
            generator.CloseDatabaseReader();
            Assert.Equal(Strings.InconsistencyInResultsDatabase, error.Message);
            // Neither failure sends a progress notification.
            Assert.Empty(messages);
        }
    }
}
