using System;
using System.IO;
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
        private readonly string outputFolder = Path.Combine(Path.GetTempPath(), "pims-tests-" + Guid.NewGuid().ToString("N"));
        private readonly ReportGenerator generator = new ReportGenerator();

        public ReportGeneratorTests()
        {
            generator.ConnectionString = Program.ConnectionString(Program.CreateResultsDatabase(outputFolder));
        }

        [Fact]
        public void CheckIfDatabaseReadyFindsOnlyTheSolutionsOfTheResults()
        {
            Assert.Equal(0, generator.CheckIfDatabaseReady(1, 10));
            Assert.Equal(5, generator.CheckIfDatabaseReady(99, 10));
        }

        [Fact]
        public void DoesSolutionIdExistMatchesModelFolderAndMachine()
        {
            Assert.True(generator.DoesSolutionIdExist("GLOBAL", outputFolder, "PLANHOST", 10));
            Assert.False(generator.DoesSolutionIdExist("GLOBAL", outputFolder, "OTHERHOST", 10));
        }

        [Fact]
        public void CreateDatabaseReaderNeedsAConnectionString()
        {
            Exception error = Assert.Throws<Exception>(() => new ReportGenerator().CreateDatabaseReader());
            Assert.Equal(Strings.NeedToSpecifyDatabasePath, error.Message);
        }

        [Fact]
        public void CreateReportsWritesTheMenuTheFramePageAndTheImages()
        {
            Program.WriteRegistryValues();
            generator.AddCaseNumber = true;
            generator.CreateDatabaseReader();
            generator.CreateReports(1);

            string modelFolder = Path.Combine(outputFolder, "GULF");
            Assert.Equal(2, Directory.GetFiles(modelFolder, "mainmenu*.htm").Length);
            Assert.Contains("DownReport000001.htm", File.ReadAllText(Path.Combine(modelFolder, "mainmenu000001.htm")));
            Assert.Contains("mainmenu000001.htm", File.ReadAllText(Path.Combine(modelFolder, "SolutionIndex000001_frame.html")));
            foreach (string image in new[] { "minus.gif", "plus.gif", "solid.gif" })
                Assert.True(File.Exists(Path.Combine(modelFolder, image)), image);
        }
    }
}
