using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using PimsReporting;

namespace ReportHost
{
    /// <summary>
    /// Does the host application's part around the report library: makes the results database
    /// from the scripts beside this program (stubs/ResultsDb), writes the registry values that
    /// ReportGenerator.CreateReports reads, and asks for the reports of one solution. With a list
    /// of cases it asks for the case comparison reports instead: "1,2" compares cases of the
    /// solution; "case:solution;...|case:solution;..." compares the cases of the first list in
    /// this results database with those of the second list in a second one (Second/Results.db).
    /// In place of a configuration file, "sample" writes the sample configuration of a local and
    /// of a global model into outputFolder/ReportConfig.xml, keeping the choices of the file that
    /// is there, and reports with it.
    /// Usage: ReportHost outputFolder [solutionID] [configFile|sample] [cases]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: ReportHost outputFolder [solutionID] [configFile|sample] [cases]");
                return 2;
            }
            int solutionID = args.Length > 1 ? int.Parse(args[1]) : 1;

            ReportGenerator generator = new ReportGenerator();
            generator.NotifyProgressEvent += (status, message) => Console.WriteLine("[{0}] {1}", status, message);
            generator.AddCaseNumber = true;
            string databaseFile = CreateResultsDatabase(args[0]);
            generator.ConnectionString = ConnectionString(databaseFile);
            WriteRegistryValues();

            generator.CreateDatabaseReader();
            int ready = generator.CheckIfDatabaseReady(solutionID, 10);
            if (ready != 0)
            {
                Console.Error.WriteLine("The results database is not ready for solution {0} (code {1}).", solutionID, ready);
                return 1;
            }
            if (args.Length > 2)
            {
                generator.SetReportConfigXml(args[2] == "sample" ? WriteSampleConfiguration(generator, databaseFile, solutionID) : Path.GetFullPath(args[2]));
            }
            if (args.Length < 4)
                generator.CreateReports(solutionID);
            else if (!args[3].Contains("|"))
                generator.CreateCCReports(solutionID, Array.ConvertAll(args[3].Split(','), int.Parse));
            else
            {
                string[] lists = args[3].Split('|');
                string second = CreateResultsDatabase(Path.Combine(args[0], "Second"), "second.sql");
                generator.CreateCCReports(generator.ConnectionString + "^" + lists[0] + "|" + ConnectionString(second) + "^" + lists[1]);
            }
            return 0;
        }

        /// <summary>
        /// The Jet connection string with the results file as its Data Source.
        /// </summary>
        public static string ConnectionString(string databaseFile)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + databaseFile;
        }

        /// <summary>
        /// Makes outputFolder/Results.db from the schema and sample scripts, with each model's
        /// home directory in outputFolder and a folder for each model's reports. Further scripts
        /// run after the sample.
        /// </summary>
        public static string CreateResultsDatabase(string outputFolder, params string[] scriptFiles)
        {
            outputFolder = Path.GetFullPath(outputFolder);
            Directory.CreateDirectory(outputFolder);
            string databaseFile = Path.Combine(outputFolder, "Results.db");
            File.Delete(databaseFile);

            string scripts = AppDomain.CurrentDomain.BaseDirectory;
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + databaseFile))
            {
                connection.Open();
                Execute(connection, File.ReadAllText(Path.Combine(scripts, "schema.sql")));
                Execute(connection, File.ReadAllText(Path.Combine(scripts, "sample.sql")));
                foreach (string scriptFile in scriptFiles)
                    Execute(connection, File.ReadAllText(Path.Combine(scripts, scriptFile)));
                Execute(connection, "UPDATE PrModel SET HomeDirectory = ?", outputFolder);

                List<string> modelNames = new List<string>();
                using (SqliteCommand command = new SqliteCommand("SELECT DISTINCT ModelName FROM PrModel", connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        modelNames.Add(reader.GetString(0));
                }
                foreach (string modelName in modelNames)
                    Directory.CreateDirectory(Path.Combine(outputFolder, modelName));
            }
            return databaseFile;
        }

        /// <summary>
        /// Writes ReportConfig.xml beside the results database: the sample configuration of a local
        /// and of a global model of the solution's kind (periodic or not), each keeping the choices
        /// of the same plant type in the file that is there. Gives the file's path.
        /// </summary>
        public static string WriteSampleConfiguration(ReportGenerator generator, string databaseFile, int solutionID)
        {
            string configFile = Path.Combine(Path.GetDirectoryName(databaseFile), "ReportConfig.xml");
            XElement earlier = File.Exists(configFile) ? XElement.Load(configFile) : new XElement("ReportConfigurations");
            bool isPeriodic;
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + databaseFile))
            using (SqliteCommand command = new SqliteCommand("SELECT COUNT(*) FROM PrModel WHERE SolutionID = ? AND ModelTypeID IN (1, 3)", connection))
            {
                connection.Open();
                command.Parameters.Add(new SqliteParameter { Value = solutionID });
                isPeriodic = Convert.ToInt32(command.ExecuteScalar()) > 0;
            }

            XElement configurations = new XElement("ReportConfigurations");
            foreach (string plantType in new[] { generator.LocalPlantType, generator.GlobalPlantType })
            {
                XElement choices = earlier.Elements("ReportConfiguration").FirstOrDefault(e => (string)e.Attribute("PlantType") == plantType);
                string sampleFile = generator.GetReportConfigSampleXml(solutionID, plantType == generator.GlobalPlantType, isPeriodic, choices == null ? null : choices.ToString());
                XElement configuration = XElement.Load(sampleFile);
                configuration.SetAttributeValue("PlantType", plantType);
                configurations.Add(configuration);
            }
            configurations.Save(configFile);
            return configFile;
        }

        private static void Execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                foreach (object value in values)
                    command.Parameters.Add(new SqliteParameter { Value = value });
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The host's options that CreateReports reads: framed HTML reports, no extra page header.
        /// </summary>
        public static void WriteRegistryValues()
        {
            using (RegistryKey options = Registry.CurrentUser.CreateSubKey(@"Software\BelneLia\PimsWin\Options"))
            {
                options.SetValue("LauchFrameHtmlReports", 1, RegistryValueKind.DWord);
                options.SetValue("AdditionalReportHeader", "", RegistryValueKind.String);
            }
        }
    }
}
