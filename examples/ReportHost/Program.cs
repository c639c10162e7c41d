using System;
using System.Collections.Generic;
using System.IO;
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
    /// Usage: ReportHost outputFolder [solutionID] [configFile] [cases]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: ReportHost outputFolder [solutionID] [configFile] [cases]");
                return 2;
            }
            int solutionID = args.Length > 1 ? int.Parse(args[1]) : 1;

            ReportGenerator generator = new ReportGenerator();
            generator.NotifyProgressEvent += (status, message) => Console.WriteLine("[{0}] {1}", status, message);
            generator.AddCaseNumber = true;
            generator.ConnectionString = ConnectionString(CreateResultsDatabase(args[0]));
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
                generator.SetReportConfigXml(Path.GetFullPath(args[2]));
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
