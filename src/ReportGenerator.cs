/*
 * Builds report files for solutions stored in a results database read through OLE DB. Callers set
 * ConnectionString or DatabasePath, may load per-plant-type configurations with SetReportConfigXml
 * and pick cases with AddCaseToReport, then call CreateDatabaseReader before CreateReports or
 * CreateCCReports. A run adds PimsSolutionInfo entries loaded through the shared dataReader. Then,
 * for each reported model, it reads a ReportConfig, creates report and data-source objects by type
 * name through reflection, and writes their sections through HTML, text or spreadsheet writers.
 * Progress reaches callers through NotifyProgressEvent, and a run that completes closes the reader
 * and drops the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using PimsReporting.CaseComparison;

namespace PimsReporting
{
    /// <summary>
    /// ReportGenerator.
    /// </summary>
    public class ReportGenerator
    {
        /// <summary>
        /// Delegate used to generate an individual report.
        /// </summary>
        /// <param name="reportInfo"></param>
        private delegate void GenerateReportDelegate(ReportInfo reportInfo);

        /// <summary>
        /// CheckIfDatabaseReady returns these values as int, so callers compare against the numbers
        /// themselves; renumbering a member changes the public result.
        /// </summary>
        private enum ReturnCode { Success = 0, Timeout = 2, Error = 3, DbInconsistent = 4, SolutionIdNotFound = 5 };

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public Apps User { get; set; }

        /// <summary>
        /// Gets or sets the working directory.
        /// </summary>
        /// <value> The working directory. </value>
        public string WorkingDirectory { get; set; }

        /// <summary> The solution information list. </summary>
        private List<PimsSolutionInfo> solutionInfoList { get; set; }

        /// <summary> The configuration filename. </summary>
        public String configFilename = null;

        /// <summary> The connection string. </summary>
        private string connString = null;

        /// <summary> The database path. </summary>
        private string databasePath = null;

        /// <summary> The XML path. </summary>
        private string xmlPath = null;

        /// <summary>
        /// Carries (status, message) to the caller. This class sends status 1 when a run finishes
        /// and 2 when CreateReports stops on InterruptReport. It sends 99 for warnings and caught
        /// report errors, and 0 with the exception text when CreateCCReports fails. The same
        /// delegate is also copied into each created report's NotifyDelegate.
        /// </summary>
        public event NotifyProgressDelegate NotifyProgressEvent;

        ///<summary>
        /// Current index of solutionInfoList. If you are processing the multiple cases, if it is -1, createReport 
        /// has not been called.
        /// </summary>
        private int currentSolutionInfoIdx = -1;

        /// <summary>
        /// The one database reader for a run. CreateDatabaseReader connects it, getSolutionInfo
        /// hands it to the PimsSolutionInfo being loaded, and each data source gets it before
        /// reading. CloseDatabaseReader disconnects it and sets it to null.
        /// </summary>
        private IDataReader dataReader;
        /// <summary>
        /// True only after Connect succeeds in CreateDatabaseReader; both report entry points
        /// refuse to run while it is false. Setting DatabasePath and calling CloseDatabaseReader
        /// set it back to false.
        /// </summary>
        private bool readerReady = false;
        /// <summary>
        /// Set by InterruptReport and cleared at the start of CreateReports and CreateCCReports;
        /// only CreateReports checks it, after each report it writes.
        /// </summary>
        private bool interruptFlag = false;
        /// <summary>
        /// Read only by GetHtmlMenuFileEnd, where it decides whether case IDs 0 to 9 get a numeric
        /// suffix on the menu and index file names.
        /// </summary>
        private bool addCaseNumber = false;

        /// <summary>
        /// Hash table for report configuration xmls. The reason for using this instead
        /// of the plant config xml files is that we don't allow plant config READ access
        /// from PIMS/IndustrialExcel under the standard license policy.
        /// </summary>
        private Hashtable plantTypeConfigXmlMap = new Hashtable(50);

        ///<summary>
        /// List of case numbers that needed to be reported. If the caseNumberList has been
        /// populated, ReportGenerator will expect to receiving solutionId list for createReport
        /// function call.
        /// </summary>
        private HashSet<int> caseListForReport = new HashSet<int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportGenerator"/> class.
        /// </summary>
        public ReportGenerator(Apps user = Apps.PIMS)
        {
            this.User = user;
            // Copying the formatting culture into the UI culture makes the localized Strings and
            // lookup texts follow the thread's culture. The setting is per thread, so
            // CreateDatabaseReader, CreateReports and CreateCCReports repeat it for whichever
            // thread calls them.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Interrupts the report.
        /// </summary>
        public void InterruptReport()
        {
            // The flag stops the run it is called in; each run clears it when it starts.
            interruptFlag = true;
        }

        /// <summary>
        /// Raises NotifyProgressEvent when it has subscribers and drops the message otherwise. It
        /// is internal so other classes in this assembly can report through the same event.
        /// </summary>
        internal void SendProgressMessageToCaller(int status, string message)
        {
            if (NotifyProgressEvent != null)
            {
                NotifyProgressEvent(status, message);
            }
        }

        /// <summary>
        /// Gets or sets the database path.
        /// </summary>
        /// <value> The database path. </value>
        [Obsolete("Use ConnectionString property instead. This method will be removed in a future release.")]
        public string DatabasePath
        {
            get { return databasePath; }
            set
            {
                databasePath = value;
                // Setting the path rebuilds the OLE DB connection string for that file, so a value
                // set earlier through ConnectionString is overwritten.
                connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + databasePath;
                // The existing reader still points at the previous file, so CreateDatabaseReader
                // has to be called again before the next report run.
                readerReady = false;
                // The database's folder becomes the place where GetReportConfigSampleXml looks for
                // the sample configuration file.
                xmlPath = Path.GetDirectoryName(databasePath);
            }
        }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value> The connection string. </value>
        public string ConnectionString
        {
            get { return connString; }
            // Unlike DatabasePath, this leaves readerReady and xmlPath as they were. A reader that
            // is already connected keeps the old connection until CreateDatabaseReader is called
            // again.
            set { connString = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add case number].
        /// </summary>
        /// <value> <c>true</c> if [add case number]; otherwise, <c>false</c>. </value>
        public bool AddCaseNumber
        {
            get { return addCaseNumber; }
            set { addCaseNumber = value; }
        }

        ///<summary>
        /// If the database is ready, timeoutMilliseconds will not be used.
        ///
        /// Return:
        ///  0 - Verifiy success
        ///  2 - Timeout
        ///  3 - Verification Error
        ///  4 - Inconsistent database and copying should be retried
        ///  5 - SolutionIdNotFound
        ///</summary>
        public int CheckIfDatabaseReady(int solutionID, int timeOutSeconds)
        {
            if (timeOutSeconds <= 0)
            {
                timeOutSeconds = 10; /*default timout setting is 10 seconds.*/
            }

            // Both database checks need ConnectionString or DatabasePath set first; this one
            // throws before any connection is opened.
            if (connString == null)
            {
                throw new Exception(Strings.NeedToSpecifyDatabasePath);
            }

            // Starting at -1 lets the checks below tell a failed or empty query apart from a real
            // count: it stays -1 unless a row is read and cast.
            var numRows = -1;
            bool solutionIdFound = false;

            // Uses its own short-lived connection rather than dataReader, so it works before
            // CreateDatabaseReader is called and leaves a connected reader alone.
            using (var conn = new System.Data.OleDb.OleDbConnection(connString))
            {
                // Check only whether the SolutionID exists, not the total number of rows
                string myQuery = "SELECT count(SolutionID) FROM PrSolution WHERE SolutionID = ?";
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(myQuery, conn);
                // OLE DB binds '?' placeholders by position, so the parameter name is only a
                // label; the order of the Add calls must match the placeholders.
                cmd.Parameters.Add("@SolutionID", System.Data.OleDb.OleDbType.Integer).Value = solutionID;

                conn.Open();

                System.Data.OleDb.OleDbDataReader dataReader = null;

                try
                {
                    dataReader = cmd.ExecuteReader();
                    // COUNT yields one row. Example: a count of 1 gives Success, 0 gives
                    // SolutionIdNotFound, and 3 duplicate rows reach the exception below.
                    if (dataReader.Read())
                    {
                        // The unboxing cast needs the provider to return the count as a 32-bit
                        // integer; if it throws, the catch below leaves numRows at -1.
                        numRows = (int)dataReader[0];
                        if (numRows == 1)
                        {
                            solutionIdFound = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure from executing, reading or casting lands here, so the method
                    // returns SolutionIdNotFound rather than passing the exception on.
                    solutionIdFound = false;
                }
                finally
                {
                    // The reader is closed before the connection; the using block disposes the
                    // connection again afterwards.
                    if (dataReader != null)
                    {
                        dataReader.Close();
                    }
                    conn.Close();
                }
            }

            if (solutionIdFound)
            {
                return (int)ReturnCode.Success;
            }

            // Duplicate rows for one SolutionID count as an inconsistent results database. They
            // are thrown as an exception with the ID in the message, not returned as a code.
            if (numRows >= 2)
            {
                throw new Exception(Strings.InconsistencyInResultsDatabase + " (PrSolution)\n"
                    + Strings.DuplicateSolutionIds + " " + solutionID + "\n\n" + Strings.RerunCases);
            }

            // Reached when numRows is 0 or -1, that is, no matching row or a failed query.
            if (!solutionIdFound)
            {
                return (int)ReturnCode.SolutionIdNotFound;
            }

            return (int)ReturnCode.Error;
        }

        /// <summary>
        /// Determines whether [is solution ID available] using PRModelID and the Machine.
        /// </summary>
        /// <param name="modelName"></param>
        /// <param name="homeDir"></param>
        /// <param name="machineName"></param>
        /// <param name="timeOutSeconds"></param>
        /// <returns>
        /// Verify success.
        /// </returns>
        /// <exception cref="System.Exception">Need to specify database path.</exception>
        public bool DoesSolutionIdExist(string modelName, string homeDir, string machineName, int timeOutSeconds)
        {
            if (timeOutSeconds <= 0)
            {
                timeOutSeconds = 10; /*default timout setting is 10 seconds.*/
            }

            if (connString == null)
            {
                throw new Exception(Strings.NeedToSpecifyDatabasePath);
            }

            bool solutionIdFound = false;

            // Opens its own connection, independent of dataReader, and closes it before returning.
            using (var conn = new System.Data.OleDb.OleDbConnection(connString))
            {
                conn.Open();

                // A PrSolution row must join a PrModel row on both SolutionID and ModelID and
                // match the model name, home directory and machine name. One such row is enough
                // for the solution to count as existing.
                string myQuery = "SELECT PrSolution.SolutionID FROM PrSolution INNER JOIN PrModel ON PrSolution.SolutionID = PrModel.SolutionID\r\n" +
                                "                                AND PrSolution.ModelID = PrModel.ModelID WHERE (PrModel.ModelName = ?) \r\n" +
                                "                                AND (PrModel.HomeDirectory = ?) \r\n" +
                                "                                AND (PrSolution.MachineName = ?)";

                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(myQuery, conn);
                // Parameters bind by position in the order of the three '?' placeholders: model
                // name, home directory, machine name. Each is declared as text of up to 255
                // characters.
                cmd.Parameters.Add("@ModelName", System.Data.OleDb.OleDbType.VarChar, 255).Value = modelName;
                cmd.Parameters.Add("@HomeDirectory", System.Data.OleDb.OleDbType.VarChar, 255).Value = homeDir;
                cmd.Parameters.Add("@MachineName", System.Data.OleDb.OleDbType.VarChar, 255).Value = machineName;

                try
                {
                    System.Data.OleDb.OleDbDataReader dataReader = cmd.ExecuteReader();
                    // Read returns true only when a first row exists, so a single matching row
                    // sets the result.
                    if (dataReader.Read())
                    {
                        if (dataReader.HasRows)
                        {
                            solutionIdFound = true;
                        }
                    }
                    dataReader.Close();
                }
                catch
                {
                    // A query error inside the try is reported as false, the same result as no
                    // matching row. An error from conn.Open above is not caught and propagates to
                    // the caller.
                    solutionIdFound = false;
                }
                conn.Close();
            }

            return solutionIdFound;
        }

        /// <summary>
        /// Key for the global model's entry in plantTypeConfigXmlMap. It must equal the PlantType
        /// attribute in the configuration XML for a configured global report set to be found.
        /// </summary>
        public string GlobalPlantType
        {
            get { return "Global"; }
        }

        /// <summary>
        /// Key for every non-global model's configuration in plantTypeConfigXmlMap, matched against
        /// the PlantType attribute in the same way.
        /// </summary>
        public string LocalPlantType
        {
            get { return "Local"; }
        }

        /// <summary>
        /// Set basis.
        /// </summary>
        /// <param name="bVolBasis"></param>
        public void SetBasis(bool bVolBasis)
        {
            // Acts on the solution info from the most recent initializeSolutionInfo call. Before
            // any run, or after CloseDatabaseReader drops the list, the call does nothing.
            if (solutionInfoList != null && currentSolutionInfoIdx >= 0)
            {
                if (bVolBasis == true)
                {
                    solutionInfoList[currentSolutionInfoIdx].Basis = BasisType.Volume;
                }
                else
                {
                    solutionInfoList[currentSolutionInfoIdx].Basis = BasisType.Weight;
                }
            }
        }

        public void SetUomText(string strUomText)
        {
            // Same guard as SetBasis: the text is stored on the current solution info only while a
            // run's list exists.
            if (solutionInfoList != null && currentSolutionInfoIdx >= 0)
            {
                solutionInfoList[currentSolutionInfoIdx].UomText = strUomText;
            }
        }

        public void SetUomTextGas(string strUomTextGas)
        {
            // Gas counterpart of SetUomText, with the same guard on the current solution info.
            if (solutionInfoList != null && currentSolutionInfoIdx >= 0)
            {
                solutionInfoList[currentSolutionInfoIdx].UomTextGas = strUomTextGas;
            }
        }
        /// <summary>
        /// Creates the data base reader.
        /// </summary>
        public void CreateDatabaseReader()
        {
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            if (connString == null)
            {
                throw new Exception(Strings.NeedToSpecifyDatabasePath);
            }
            // An existing reader object is kept and reconnected with the current connString, so
            // settings made on it, such as SelectCommandTimeout, survive.
            if (dataReader == null)
            {
                dataReader = new OleDataReader();
            }
            // A failed Connect throws with the reader's own error text and leaves readerReady
            // unchanged.
            if (!dataReader.Connect(connString))
            {
                throw new Exception(dataReader.LastErrorString);
            }
            // Only a successful connect lets CreateReports and CreateCCReports run.
            readerReady = true;
        }

        /// <summary>
        /// Closes the database reader.
        /// </summary>
        public void CloseDatabaseReader()
        {
            // Cleanup depends on solutionInfoList. When no run has built a list, a connected
            // reader stays connected and readerReady stays as it was.
            if (solutionInfoList != null)
            {
                // The run's list is let go, so the next run builds its own.
                solutionInfoList = null;
                if (dataReader != null)
                {
                    // The reader is disconnected before the reference is dropped; the next
                    // CreateDatabaseReader then builds a new reader object.
                    dataReader.Disconnect();
                }
                dataReader = null;
                readerReady = false;
            }
        }

        /// <summary>
        /// Solution Information List Starter.
        /// </summary>
        private void SolutionInfoListStart()
        {
            // The list is created on first use and then grows with each initializeSolutionInfo
            // call until CloseDatabaseReader sets it to null. The string CreateCCReports relies on
            // this to collect one entry per database.
            if (solutionInfoList == null)
            {
                solutionInfoList = new List<PimsSolutionInfo>();
            }
        }

        /// <summary>
        /// Initializes the solution information.
        /// </summary>
        /// <param name="solutionID">The solution identifier.</param>
        private void initializeSolutionInfo(int solutionID)
        {
            // Each entry is bound to the working directory and application that are current at the
            // time of the call.
            PimsSolutionInfo solnInfo = new PimsSolutionInfo(this.WorkingDirectory, this.User);
            solnInfo.SolutionID = solutionID;
            // CaseIds is a sorted copy of the selected cases; it is an empty array when no case
            // was added through AddCaseToReport.
            solnInfo.CaseIDs = this.CaseIds;
            SolutionInfoListStart();
            solutionInfoList.Add(solnInfo);
            // The new entry becomes current, so getSolutionInfo and the Set methods act on it.
            currentSolutionInfoIdx = solutionInfoList.Count - 1;
            // Loads the solution's tables through dataReader, so CreateDatabaseReader must have
            // connected first. A failed query throws and leaves the partly loaded entry in the
            // list.
            getSolutionInfo();
        }

        /// <summary>
        /// Initializes the solution information.
        /// </summary>
        /// <param name="solutionID">The solution identifier.</param>
        /// <param name="caseIDs"></param>
        private void initializeSolutionInfo(int solutionID, Int32[] caseIDs)
        {
            PimsSolutionInfo solnInfo = new PimsSolutionInfo(this.WorkingDirectory, this.User);
            solnInfo.SolutionID = solutionID;
            solnInfo.CaseIDs = caseIDs;
            // The comparison data sources read the cases as [caseID, solutionID] pairs, as the
            // string overload gives them.
            int[][] solnCaseIds = Array.ConvertAll(caseIDs, caseID => new int[] { caseID, solutionID });
            // Example: caseIDs {2, 5} with solutionID 7 become the pairs {2, 7} and {5, 7}. These
            // pairs are stored here and also passed to SetMaxSolnIDAndAssociatedCaseID.
            solnInfo.SetSolnCaseIds(solnCaseIds);
            solnInfo.SetMaxSolnIDAndAssociatedCaseID(solnCaseIds);
            SolutionInfoListStart();
            solutionInfoList.Add(solnInfo);
            currentSolutionInfoIdx = solutionInfoList.Count - 1;
            getSolutionInfo();
        }

        /// <summary>
        /// Initializes the solution information.
        /// </summary>
        /// <param name="solutionCaseIDs"></param>
        private void initializeSolutionInfo(int[][] solutionCaseIDs)
        {
            // Unlike the other overloads, this one sets no SolutionID or CaseIDs. The string
            // CreateCCReports sets CaseIDs on the entry afterward and uses SolutionID only when it
            // is positive.
            PimsSolutionInfo solnInfo = new PimsSolutionInfo(this.WorkingDirectory, this.User);
            solnInfo.SetSolnCaseIds(solutionCaseIDs);
            solnInfo.SetMaxSolnIDAndAssociatedCaseID(solutionCaseIDs);
            SolutionInfoListStart();
            solutionInfoList.Add(solnInfo);
            currentSolutionInfoIdx = solutionInfoList.Count - 1;
            getSolutionInfo();
        }

        /// <summary>
        /// Gets the solution information.
        /// </summary>
        private void getSolutionInfo()
        {
            // Works on the current entry only. Tables are queried in the fixed order below, and
            // the first failing query throws with the entry's LastErrorString, so later tables are
            // not loaded.
            PimsSolutionInfo ssInfo = solutionInfoList[currentSolutionInfoIdx];
            // The reader must be attached before the first DoQuery.
            ssInfo.PimsDataReader = dataReader;
            if (!ssInfo.DoQuery("PrSolution"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }

            // Here, duplicate solution IDs in PrSolution only raise a status-99 warning and the
            // run goes on. CheckIfDatabaseReady throws for the same condition.
            if (ssInfo.ExistDuplicateSolutionId == true)
            {
                SendProgressMessageToCaller(99, "\n" + Strings.InconsistencyInResultsDatabase + " (PrSolution)\n" + Strings.ReportsWillBeCreated);
            }

            if (!ssInfo.DoQuery("PrModel"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("PrDepot"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("PrMode"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("PrCase"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("PrPeriod"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("OutBalanceMaterial"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("OutBalanceUtility"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("SolutionPenalty"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("PrSetting"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("PrSettingType"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("PrNode"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
            if (!ssInfo.DoQuery("PrEconomicSummary"))
            {
                throw new Exception(ssInfo.LastErrorString);
            }
        }

        /// <summary>
        /// Gets the report configuration template xml.
        /// The caller needs to specify whether the solution is from global model
        /// or from local model.
        /// The paramter 'isGlobal' is used to determine the proper plant type,
        /// GlobalPlantType vs. LocalPlantType.
        /// </summary>
        /// <param name="solutionID">The solution identifier.</param>
        /// <param name="isGlobal">if set to <c>true</c> [is global].</param>
        /// <returns></returns>
        public string GetReportConfigSampleXml(int solutionID, bool isGlobal, bool isPeriodic, string reportConfigXml)
        {
            // Without a DatabasePath, the sample file is looked for next to this assembly; once
            // set, xmlPath is kept for later calls.
            if (this.xmlPath == null)
            {
                string fullPathExecutingAssy = Assembly.GetExecutingAssembly().Location;
                this.xmlPath = Path.GetDirectoryName(fullPathExecutingAssy);
            }

            // The sample file name is fixed; only its folder varies.
            string reportSamXmlFile = Path.Combine(this.xmlPath, "PimsReports_Sam.xml");
            // isGlobal and isPeriodic choose which variant of the sample configuration
            // ReportConfig works with.
            ReportConfig cfg = new ReportConfig(isGlobal, isPeriodic);

            // A non-empty configuration string is used as the reference; otherwise the sample file
            // itself serves as the reference.
            if (!string.IsNullOrEmpty(reportConfigXml))
            {
                cfg.SetReportReferenceXMLFromString(reportConfigXml);
            }
            else
            {                
                cfg.SetReportReferenceXML(reportSamXmlFile);
            }

            // The sample is built from the sample file path even when the reference came from a
            // string.
            return cfg.GetSampleXml(reportSamXmlFile);
        }

        /// <summary>
        /// Sets the report configuration template xml.
        /// </summary>
        /// <param name="reportConfigXml">The report configuration file name.</param>
        /// <param name="isXmlString">Indicates whether the filename is a streamed string rather than a physical file.</param>
        public void SetReportConfigXml(string reportConfigXml, bool isXmlString = false)
        {
            // The argument is stored as given, so ConfigFileName returns XML text rather than a
            // file name when isXmlString is true.
            configFilename = reportConfigXml;

            /*
             * Clear existing xmls.
             */
            plantTypeConfigXmlMap.Clear();

            // The map is already cleared, so malformed XML that makes Load or LoadXml throw leaves
            // no plant type configured. CreateReports then falls back to the sample files, and
            // CreateCCReports writes no reports.
            XmlDocument cfgDoc = new XmlDocument();
            if (isXmlString == true)
            {
                cfgDoc.LoadXml(reportConfigXml);
            }
            else
            {
                cfgDoc.Load(reportConfigXml);
            }

            if (cfgDoc.FirstChild != null)
            {
                // Only direct children of the root element are examined; nested
                // ReportConfiguration elements are ignored.
                foreach (System.Xml.XmlNode node in cfgDoc.DocumentElement.ChildNodes)
                {
                    // PlantType must be the element's first attribute, or the node is skipped. Its
                    // value becomes the key, so a second element with the same PlantType makes
                    // Hashtable.Add throw ArgumentException.
                    if (node.Name == "ReportConfiguration" && node.Attributes.Count > 0 && node.Attributes[0].Name == "PlantType")
                    {
                        /**
                         * Read the plant type from the report config xml.
                         * */
                        string attrValue = node.Attributes[0].Value;

                        /*
                         * Cache the report config node for the given plant type.
                         */
                        plantTypeConfigXmlMap.Add(attrValue, node);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the case to report.
        /// </summary>
        /// <param name="caseID">The case identifier.</param>
        public void AddCaseToReport(int caseID)
        {
            // A case already in the set is left alone, so adding it twice has no effect.
            if (caseListForReport.Contains(caseID) == false)
            {
                caseListForReport.Add(caseID);
            }
        }

        /// <summary>
        /// Clears all cases to report.
        /// </summary>
        public void ClearAllCasesToReport()
        {
            // With the set empty, CreateReports reports every case of the solution.
            caseListForReport.Clear();
        }

        /// <summary>
        /// Create reports.
        /// </summary>
        /// <param name="solutionID">The solution identifier.</param>
        public void CreateReports(int solutionID)
        {
            // Cleared first, so an InterruptReport left over from a previous run does not stop
            // this one.
            interruptFlag = false;
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            // The reader from CreateDatabaseReader is required; without it the run throws before
            // loading anything.
            if (!readerReady)
            {
                throw new Exception(Strings.CreateDatabaseReaderFirst);
            }

            // Appends and loads a solution info for this solution with the currently selected case
            // IDs; query failures throw from here.
            initializeSolutionInfo(solutionID);

            StringLookupManager lk = new StringLookupManager();

            // variables for reading registry
            int intAddFrameHtml = 1;
            string strAdditionalRptHeader = "";

            // No command line switches for these settings, read from registry
            if (User == Apps.PIMS)
            {
                RegistryKey localKey = Registry.CurrentUser;
                RegistryKey subKey = localKey.OpenSubKey(@"Software\BelneLia\PimsWin\Options");
                // A missing key or value keeps the defaults. A value that is not a DWORD throws for
                // PIMS users. Other apps keep framed HTML on and an empty header.
                if (subKey != null)
                {
                    // 0 turns frames off in HTML reports, any other value turns them on, and only
                    // 1 gives the index file the _frame.html name. Example: a value of 2 gives
                    // framed reports with an index named SolutionIndex.htm.
                    intAddFrameHtml = (int)subKey.GetValue("LauchFrameHtmlReports", intAddFrameHtml);
                    // The header text is passed to each HTML and text report as ExtraPageHeader.
                    strAdditionalRptHeader = (string)subKey.GetValue("AdditionalReportHeader", strAdditionalRptHeader);
                }
            }

            /*
             * Reflection to instantiate object with the given type name,
             * as we don't allow direct assembly reference with the main application.
             * */
            Assembly dllAssy = Assembly.GetExecutingAssembly();

            /*
             * Create PimsReport objects and its data source objects based on the given #reportingRefFile
             */
            var pimsSolutionInfo = solutionInfoList[currentSolutionInfoIdx];
            // The model type decides how the global model is found below.
            var modelType = pimsSolutionInfo.GetModelType(solutionID);
            var solCaseIDs = pimsSolutionInfo.GetSolutionCaseIDs(solutionID);

            var pimsModelIDs = pimsSolutionInfo.GetSolutionModelIDs(solutionID);
            // For MultiPeriod and OnlineRig solutions the first model ID stands for the global
            // model; other types look it up.
            var globalPimsModelID = pimsModelIDs[0];
            if (modelType != ModelType.MultiPeriod && modelType != ModelType.OnlineRig)
            {
                globalPimsModelID = pimsSolutionInfo.GetGlobalModelID(solutionID);
            }

            // The global model is moved to the front so it is reported first and leads the menu.
            // Example: models {4, 7, 9} with global 7 become {7, 4, 9}; the others keep their
            // order.
            var reorderedPimsModelIDs = new int[pimsModelIDs.Length];

            reorderedPimsModelIDs[0] = globalPimsModelID;
            var fillIdx = 1;
            for (int mIdx = 0; mIdx < pimsModelIDs.Length; mIdx++)
            {
                if (pimsModelIDs[mIdx] != globalPimsModelID)
                {
                    reorderedPimsModelIDs[fillIdx] = pimsModelIDs[mIdx];
                    ++fillIdx;
                }
            }

            // The reordered IDs are copied back into the array that the loops below read.
            Array.Copy(reorderedPimsModelIDs, pimsModelIDs, reorderedPimsModelIDs.Length);

            // Menu, index and image files go into rootModelDir: the working directory when one is
            // set, otherwise the global model's folder.
            string rootModelDir = this.WorkingDirectory;
            if (this.WorkingDirectory == null)
            {
                rootModelDir = pimsSolutionInfo.GetModelPath(solutionID, globalPimsModelID);
            }

            // Every case of the solution is visited; the next line filters them.
            for (int cIdx = 0; cIdx < solCaseIDs.Length; cIdx++)
            {
                int caseID = solCaseIDs[cIdx];
                // An empty selection means all cases; otherwise only cases added through
                // AddCaseToReport are reported.
                if (caseListForReport.Count <= 0 || caseListForReport.Contains(caseID))
                {
                    // This will produce names mainmenu2.htm like PIMS does
                    var htmlMenuFileEnd = this.GetHtmlMenuFileEnd(caseID);

                    //for AA, end should not contain caseID like PIMS, using this hack for backward compat
                    if (User == Apps.Athena)
                    {
                        // With the empty suffix, every case uses the same mainmenu.htm and
                        // SolutionIndex file names.
                        htmlMenuFileEnd = string.Empty;
                    }

                    // datasource list for pims reports.
                    Hashtable dataSrcList = new Hashtable(100);

                    // Set once any model of this case adds an HTML report. At the end it decides
                    // whether the menu file is kept and the index file written.
                    bool bTreeNodeCreated = false;

                    IHtmlWriter menuWriter = new HtmlWriter();
                    // The menu file is opened before the models are known. It is deleted after the
                    // model loop if no HTML report was added.
                    menuWriter.OpenReportFile(rootModelDir + @"\mainmenu" + htmlMenuFileEnd + ".htm");

                    TreeLikeMenuHtml solMenuHtmlFile = null;
                    // The first menu object is tied to the global model for the root node. Model
                    // nodes are written through new objects on the same writer further down.
                    solMenuHtmlFile = new TreeLikeMenuHtml(menuWriter, solutionID, globalPimsModelID, caseID, pimsSolutionInfo, this.User);
                    solMenuHtmlFile.WriteHeader();
                    solMenuHtmlFile.WriteTreeRootNodeStart();

                    // The first page added to the menu for this case, used as the body of the
                    // frame index.
                    string startUpPage = null;
                    for (int mIdx = 0; mIdx < pimsModelIDs.Length; mIdx++)
                    {
                        int modelID = pimsModelIDs[mIdx];
                        // A model whose report flag is 0 is skipped entirely.
                        int reportFlag = pimsSolutionInfo.GetReportFlag(solutionID, modelID);
                        // Read per model because each model has its own setting. It sets
                        // AlignLFlagOnLeft on HTML and text reports.
                        int alignLFlagonleft = pimsSolutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "LimitFlagAlignSectionOn");

                        // Add a check at the model level to ensure we are reporting requested models
                        if (reportFlag != 0)
                        {
                            bool bLocalModelPimsReportAdded = false;
                            // The solution version stored for this case goes to ReportConfig,
                            // along with the model's global flag and the solution's periodic flag.
                            string solutionVersion = pimsSolutionInfo.GetSolutionVersion(solutionID, caseID);
                            ReportConfig reportingRef = new ReportConfig(solutionVersion,
                                    pimsSolutionInfo.IsGlobal(solutionID, modelID),pimsSolutionInfo.IsPeriodic(solutionID));

                            string currentModelDir = this.WorkingDirectory;
                            // PIMS uses each model's own folder; other applications use the
                            // working directory when one is set.
                            if (User == Apps.PIMS || this.WorkingDirectory == null)
                            {
                                currentModelDir = pimsSolutionInfo.GetModelPath(solutionID, modelID);
                            }

                            string plantType = null;
                            if (pimsSolutionInfo.IsGlobal(solutionID, modelID) == true)
                            {
                                plantType = GlobalPlantType;
                            }
                            else
                            {
                                plantType = LocalPlantType;
                            }

                            // Hashtable returns null for a missing key, which happens when no
                            // configuration was loaded for this plant type; the model's sample
                            // configuration is used instead.
                            XmlNode configXmlNode = (XmlNode)(plantTypeConfigXmlMap[plantType]);
                            if (configXmlNode == null)
                            {
                                /**
                                 * The default configuration xml from the sample.
                                 * Can be either global/local, periodic/steadystate, 7.3.1/8.1.
                                 * */
                                XmlDocument doc = new XmlDocument();
                                // XmlDocument.Load treats the returned string as a file path or
                                // URL, not as XML text.
                                doc.Load(reportingRef.GetSampleXml(currentModelDir + @"\PimsReports.xml"));
                                configXmlNode = doc.DocumentElement;
                            }

                            // For Athena with several models, a local model gets its own folder
                            // under the working directory, named by its relative path.
                            // Path.Combine throws if WorkingDirectory is null here.
                            if (this.User == Apps.Athena && plantType != GlobalPlantType && pimsModelIDs.Length > 1)
                            {
                                string localModelBase = pimsSolutionInfo.GetModelRelativePath(solutionID, modelID);
                                Directory.CreateDirectory(Path.Combine(this.WorkingDirectory, localModelBase));
                                currentModelDir = localModelBase;
                            }

                            // Add the multi-start chart sheet if XNLP_MS_On, XNLP_GO_ProveGlobalOptimalityOn and UseXslpOn are set
                            if (pimsSolutionInfo.GetIntegerSetting(solutionID, caseID, globalPimsModelID, "XNLP_MS_On") == 1 &&
                                pimsSolutionInfo.GetIntegerSetting(solutionID, caseID, globalPimsModelID, "XNLP_GO_ProveGlobalOptimalityOn") == 1 &&
                                pimsSolutionInfo.GetIntegerSetting(solutionID, caseID, globalPimsModelID, "UseXslpOn") == 1)
                            {
                                // Create a new node from https://learn.microsoft.com/en-us/dotnet/api/system.xml.xmldocument?redirectedfrom=MSDN&view=net-7.0#System_Xml_XmlDocument_CreateNode_System_String_System_String_System_String_
                                XmlDocument docNew = new XmlDocument();
                                // The three settings are read from the global model for every
                                // reported model, so when all three are 1 the multi-start sheet is
                                // added to each model's configuration.
                                docNew.LoadXml("<PimsReporting.MultiStartChartExcelSheet ReportOn=\"1\"><MultiStartChart ReportSectionOn=\"1\"/></PimsReporting.MultiStartChartExcelSheet>");

                                // Convert the map to a new subdoc so we can apply it to 'configXmlNode' and add the missing apropos node
                                XmlDocument docXmlConfig = new XmlDocument();
                                // The configuration is copied into its own document so that a node
                                // cached in plantTypeConfigXmlMap is not changed by the insertion.
                                docXmlConfig.LoadXml(configXmlNode.OuterXml);

                                // Get the imported map node so we can inject it into our src doc
                                XmlNode newNode = docXmlConfig.ImportNode(docNew.DocumentElement, true);

                                // Now use DOM to find the node that's suppose to contain the map node and add it
                                XmlNodeList excelShtList = docXmlConfig.GetElementsByTagName("ExcelSpreadSheets");

                                // If the configuration has no ExcelSpreadSheets element, the
                                // imported node is not added and the copy is used as it is.
                                if (excelShtList.Count != 0)
                                {
                                    // The new sheet goes at the end of the first ExcelSpreadSheets
                                    // element found.
                                    excelShtList[0].AppendChild(newNode);
                                }

                                // Replace our srcDocNode with this new one
                                configXmlNode = docXmlConfig.DocumentElement;
                            }

                            var reader = new XmlNodeReader(configXmlNode);
                            // The configuration is parsed before GetPimsReports is read below.
                            reportingRef.LoadReportConfig(reader);
                            foreach (ReportInfo reportInfo in reportingRef.GetPimsReports())
                            {
                                // Reports are created by type name from this assembly, with the
                                // constructor (solutionID, modelID, caseID, a list holding this
                                // solution info). Assembly.CreateInstance returns null when the
                                // type is not found and throws when no constructor matches these
                                // arguments.
                                IPimsReport pimsReport = (IPimsReport)dllAssy.CreateInstance(reportInfo.ReportTypeName,
                                        false, BindingFlags.Default, null,
                                        new object[] { solutionID, modelID, caseID, new List<PimsSolutionInfo>() { pimsSolutionInfo } },
                                        null, null);
                                // A report that could not be created gets no PimsReport on its
                                // ReportInfo, and the generation step below skips it.
                                if (pimsReport != null)
                                {
                                    // Delegates are immutable, so the report gets the subscribers
                                    // present now; later subscriptions do not reach it.
                                    pimsReport.NotifyDelegate = NotifyProgressEvent;
                                    reportInfo.PimsReport = pimsReport;

                                    if (typeof(IHtmlReport).IsInstanceOfType(pimsReport)) 
                                    {
                                        /**
                                         * This section will be OBSOLETED, as it only allows static number of sections.
                                         * */
                                        IHtmlReport htmlReport = (IHtmlReport)pimsReport;
                                        if (this.User == Apps.Athena)
                                        {
                                            // Athena reports link with relative paths.
                                            htmlReport.UseRelativePath = true;
                                        }
                                        // Lines per page comes from the model's HtmlLinesPerPage
                                        // setting for this case.
                                        htmlReport.LinesPerPrinterPage = pimsSolutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "HtmlLinesPerPage");
                                        htmlReport.ExtraPageHeader = strAdditionalRptHeader;
                                        // The table of contents size is the number of sections
                                        // configured for this report.
                                        htmlReport.TOCCount = reportInfo.GetReportSections().Count;
                                        if (intAddFrameHtml == 0)
                                        {
                                            htmlReport.HasFrame = false;
                                        }
                                        else
                                        {
                                            htmlReport.HasFrame = true;
                                        }
                                        if (alignLFlagonleft == 0)
                                        {
                                            htmlReport.AlignLFlagOnLeft = false;
                                        }
                                        else
                                        {
                                            htmlReport.AlignLFlagOnLeft = true;
                                        }
                                        // Only HTML reports create a model node in the menu; text
                                        // and spreadsheet reports alone leave this model out of
                                        // the menu.
                                        bLocalModelPimsReportAdded = true;
                                    }
                                    else if (typeof(ITextTableReport).IsInstanceOfType(pimsReport))
                                    {
                                        /**
                                         * This section will be OBSOLETED, as it only allows static number of sections.
                                         * */
                                        ITextTableReport htmlReport = (ITextTableReport)pimsReport;

                                        htmlReport.ExtraPageHeader = strAdditionalRptHeader;
                                        // Text reports take their page length from
                                        // TextLinesPerPage and have no frame option.
                                        htmlReport.LinesPerPrinterPage = pimsSolutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "TextLinesPerPage");
                                        htmlReport.TOCCount = reportInfo.GetReportSections().Count;
                                        if (alignLFlagonleft == 0)
                                        {
                                            htmlReport.AlignLFlagOnLeft = false;
                                        }
                                        else
                                        {
                                            htmlReport.AlignLFlagOnLeft = true;
                                        }
                                    }

                                    // dataSrcList is created once per case, so data sources are
                                    // shared by full type name across all reports and models of
                                    // the case. The first section that needs a type creates it,
                                    // and later sections are added as references to the same
                                    // instance.
                                    foreach (ReportSectionInfo rptSecInfo in reportInfo.GetReportSections())
                                    {
                                        // Every configured section must map to a data source type;
                                        // a null type makes FullName throw here.
                                        string dsClsName = pimsReport.GetDataSourceType(rptSecInfo.Name).FullName;
                                        IPimsDataSource dataSrc;

                                        if (!dataSrcList.ContainsKey(dsClsName))
                                        {
                                            string secName = rptSecInfo.Name;
                                            // Data sources are built with (a list holding this
                                            // solution info, solutionID, caseID), a different
                                            // argument order from the reports.
                                            dataSrc = (IPimsDataSource)dllAssy.CreateInstance(dsClsName,
                                                    false, BindingFlags.Default, null,
                                                    new object[] { new List<PimsSolutionInfo>() { pimsSolutionInfo }, solutionID, caseID },
                                                    null, null);
                                            if (dataSrc != null)
                                            {
                                                // The shared reader is attached before the instance
                                                // is stored, so the source can read when its
                                                // sections are written.
                                                dataSrc.PimsDataReader = dataReader;
                                                dataSrc.AddReportSectionReference(rptSecInfo);
                                                dataSrcList.Add(dsClsName, dataSrc);

                                                // many reports depend on other data src object
                                                // eg) LocalModelChangeHtmlReport needs LocalModelChangeDataSource LpSummaryDataSource
                                                dataSrc.PopulateDataSourceList(dataSrcList, rptSecInfo);
                                            }
                                        }
                                        else
                                        {
                                            // An existing instance only gains another section
                                            // reference; it is not recreated.
                                            dataSrc = (IPimsDataSource)dataSrcList[dsClsName];
                                            dataSrc.AddReportSectionReference(rptSecInfo);
                                        }
                                    }
                                }
                            }

                            if (bLocalModelPimsReportAdded == true)
                            {
                                // A new menu object for this model writes the model node.
                                // solMenuHtmlFile now refers to it, so table of contents entries
                                // added by generateReport go under this model.
                                solMenuHtmlFile = new TreeLikeMenuHtml(menuWriter, solutionID, modelID, caseID, pimsSolutionInfo, this.User);
                                solMenuHtmlFile.WriteModelRootNodeStart();
                                bTreeNodeCreated = true;
                            }

                            // The lambda captures solutionID, modelID, caseID, dataSrcList,
                            // solMenuHtmlFile and startUpPage as variables. The loop below runs it
                            // synchronously, so it sees their current values.
                            var generateReport = new GenerateReportDelegate((ReportInfo reportInfo) =>
                             {
                                 IPimsReport pimsReport = reportInfo.PimsReport;
                                 // Reports that reflection failed to create are skipped.
                                 if (pimsReport == null)
                                 {
                                     return;
                                 }

                                 ITextWriter txtWriter = null;
                                 IHtmlWriter htmlWriter = null;
                                 IExcelWriter xlWriter = null;
                                 IReportWriter repWriter = null;

                                 // The writer follows the first interface the report implements,
                                 // checked in this order: HTML, text table, spreadsheet, text
                                 // table file. A report that matches none of them gets a null
                                 // writer.
                                 if (typeof(IHtmlReport).IsInstanceOfType(pimsReport))
                                 {
                                     htmlWriter = new HtmlWriter();
                                     repWriter = htmlWriter;
                                 }
                                 else if (typeof(ITextTableReport).IsInstanceOfType(pimsReport))
                                 {
                                     txtWriter = new TextWriter();
                                     repWriter = txtWriter;
                                 }
                                 else if (typeof(IExcelSheet).IsInstanceOfType(pimsReport))
                                 {
                                     // The sheet name comes from the solution's report file name
                                     // setting for this model and case; an empty name falls back
                                     // to the report's setting name.
                                     string excelSName = pimsSolutionInfo.GetReportFileNameNoExt(solutionID, modelID, caseID, pimsReport.SettingReportName);
                                     if (excelSName == "")
                                     {
                                         excelSName = pimsReport.SettingReportName;
                                     }
                                     xlWriter = new FlexCelWriter();
                                     xlWriter.ReportSheetName = (excelSName);
                                     repWriter = xlWriter;
                                 }
                                 else if (typeof(ITextTableFile).IsInstanceOfType(pimsReport))
                                 {
                                     txtWriter = new TextWriter();
                                     repWriter = txtWriter;
                                 }

                                 try
                                 {
                                     // A failed InitReport is written to Trace and sent as status
                                     // 99. Only this report is abandoned, and the loop goes on
                                     // with the next one.
                                     pimsReport.InitReport(repWriter);
                                 }
                                 catch (Exception e)
                                 {
                                     string errStr;
                                     errStr = string.Format("Exception in Init report of type: {0} case: {1}\n{2}\n", reportInfo.ReportTypeName, caseID, e.ToString());
                                     Trace.WriteLine(errStr);
                                     SendProgressMessageToCaller(99, errStr);
                                     return;
                                 }
                                 // Sections are written in configuration order, each with the
                                 // shared data source created for its type.
                                 foreach (ReportSectionInfo rptSecInfo in reportInfo.GetReportSections())
                                 {
                                     string dataSourcetName = pimsReport.GetDataSourceType(rptSecInfo.Name).FullName;

                                     // data source should already be created from the list above.
                                     IPimsDataSource pimsDataSrcObj = (IPimsDataSource)dataSrcList[dataSourcetName];

                                     // write start
                                     try
                                     {
                                         // Only IPimsTableReport reports write section tables;
                                         // other reports get just InitReport and EndReport.
                                         if (typeof(IPimsTableReport).IsInstanceOfType(pimsReport))
                                         {
                                             IPimsTableReport tableReport = (IPimsTableReport)pimsReport;
                                             tableReport.WriteSectionTables(rptSecInfo.Name, (IPimsTableReportDataSrc)pimsDataSrcObj, repWriter);
                                         }
                                     }
                                     catch (Exception e)
                                     {
                                         string errStr;
                                         // A section failure is logged and sent as status 99. The
                                         // remaining sections, EndReport and closing the file are
                                         // then skipped for this report, while other reports still
                                         // run.
                                         errStr = string.Format("Exception in writing report section {0} of type: {1} case: {2}\n{3}\n", rptSecInfo.Name, reportInfo.ReportTypeName, caseID, e.ToString());
                                         Trace.WriteLine(errStr);
                                         SendProgressMessageToCaller(99, errStr);
                                         return;
                                     }
                                 }

                                 // EndReport is called before the file is closed so the report can
                                 // write its closing content.
                                 pimsReport.EndReport(repWriter);

                                 repWriter.CloseReportFile();

                                 // Spreadsheet writers are disposed once their file is closed.
                                 if (xlWriter != null)
                                 {
                                     xlWriter.Dispose();
                                     xlWriter = null;
                                 }

                                 // After an interrupt, the finished report is not added to the
                                 // menu.
                                 if (interruptFlag)
                                 {
                                     return;
                                 }

                                 if (typeof(ITocVisitable).IsInstanceOfType(pimsReport))
                                 {
                                     ((ITocVisitable)pimsReport).Accept(solMenuHtmlFile);
                                     // if html does not exist in the main output directory before this, cache a file
                                     // we can use for the main framset body
                                     if (startUpPage == null)
                                     {
                                         // The first table-of-contents report written for this
                                         // case, across all its models, provides the page shown
                                         // when the frame index opens.
                                         startUpPage = pimsReport.FormReportSectionFile("");
                                     }
                                 }
                             }
                            );


                            /* Generate reports */
                            foreach (ReportInfo reportInfo in reportingRef.GetPimsReports())
                            {
                                // Reports run one at a time in configuration order.
                                generateReport(reportInfo);

                                // The interrupt is checked after each report, so the report in
                                // progress finishes first.
                                if (interruptFlag)
                                {
                                    break;
                                }
                            }

                            if (interruptFlag)
                            {
                                // On interrupt, the menu file is closed but neither finished nor
                                // deleted, the data sources are dropped and status 2 is sent. The
                                // return skips CloseDatabaseReader and image generation, so the
                                // reader stays connected and readerReady stays true.
                                menuWriter.CloseReportFile();
                                // reset data source (empty data set object)
                                dataSrcList.Clear();
                                SendProgressMessageToCaller(2, lk.GetString("IDS_REPORT_SUSPENDED_BY_USER"));
                                return;
                            }
                            if (bLocalModelPimsReportAdded == true)
                            {
                                // Closes this model's node, which was opened only when an HTML
                                // report was added.
                                solMenuHtmlFile.WriteModelRootNodeEnd();
                            }
                        }
                    }

                    // return menu file
                    solMenuHtmlFile.WriteTreeRootNodeEnd();
                    solMenuHtmlFile.WriteFooter();
                    menuWriter.CloseReportFile();

                    if (bTreeNodeCreated == false)
                    {
                        // With no HTML report in any model of this case, the empty menu file is
                        // removed.
                        File.Delete(rootModelDir + @"\mainmenu" + htmlMenuFileEnd + ".htm");
                    }

                    // start menu file
                    if (bTreeNodeCreated == true)
                    {
                        string strGlobalTitle;
                        // Case 0 is titled as the base case, and other cases include their number.
                        // The texts pass through the string lookup.
                        if (caseID == 0)
                        {
                            strGlobalTitle = lk.GetString("Base Case HTML Reports");
                        }
                        else
                        {
                            strGlobalTitle = lk.GetString("Case") + " " + caseID.ToString() + " " + lk.GetString("HTML Reports");
                        }

                        IHtmlWriter fwriter = new HtmlWriter();
                        string szExtension = ".htm";
                        // Example: with the registry value 1 and case 12, the index is
                        // SolutionIndex000012_frame.html. With case 3, AddCaseNumber off and the
                        // value 0, it is SolutionIndex.htm.
                        if (intAddFrameHtml == 1)
                        {
                            szExtension = "_frame.html";
                        }

                        fwriter.OpenReportFile(rootModelDir + @"\SolutionIndex" + htmlMenuFileEnd + szExtension);
                        string startupUpPage = startUpPage;
                        if (User == Apps.Athena)
                        {
                            // Athena links the start page by file name only, matching its
                            // relative-path reports.
                            startupUpPage = Path.GetFileName(startUpPage);
                        }
                        // Written through the menu object of the last model that added an HTML
                        // report. It points at this case's menu file and the first start page
                        // found.
                        solMenuHtmlFile.WriteFrameHtml(fwriter, "mainmenu" + htmlMenuFileEnd + ".htm", startupUpPage, strGlobalTitle);
                        fwriter.CloseReportFile();
                    }
                    // clear up data source set for this case
                    foreach (IPimsDataSource datasrc in dataSrcList.Values)
                    {
                        // Each case's loaded data is emptied before the table is dropped; the next
                        // case creates new data source instances.
                        datasrc.ClearDataSet();
                    }
                    // done with this case
                    dataSrcList.Clear();
                }
            }

            /* Close database reader */
            CloseDatabaseReader();

            /* Generate images */
            GenerateImageFilesIfNeed(rootModelDir);

            // Sent only when the run was not interrupted, after the reader is closed and any
            // missing menu images are written to rootModelDir.
            SendProgressMessageToCaller(1, lk.GetString("Report Finished"));
        }

        /// <summary>
        /// A Validation summary report cannot ask the data source into creating
        /// new data objects. So add all necessary reports/data sources from
        /// IReportDataSourceFactory
        /// </summary>
        /// <param name="reportFilePath"></param>
        /// <param name="reportName"></param>
        /// <param name="pimsReport"></param>
        /// <param name="dataSource"></param>
        public void CreateValidationHtmlReport(string reportFilePath, string reportName,
            IPimsReport pimsReport, IPimsDataSource dataSource)
        {
            IHtmlWriter htmlWriter = new HtmlWriter();
            IReportWriter repWriter = htmlWriter;
            Assembly dllAssy = Assembly.GetExecutingAssembly();
            // Returns without writing anything when the report is missing, is not an HTML report,
            // or has no data source.
            if (pimsReport == null || !typeof(IHtmlReport).IsInstanceOfType(pimsReport))
            {
                return;
            }
            if (dataSource == null)
            {
                return;
            }

            IHtmlReport htmlReport = (IHtmlReport)pimsReport;
            // Page settings are fixed values here, not the registry and database settings used by
            // CreateReports.
            htmlReport.LinesPerPrinterPage = 52;// default 52
            htmlReport.ExtraPageHeader = "";
            htmlReport.HasFrame = true;
            htmlReport.AlignLFlagOnLeft = false;
            // A null or empty name falls back to the report's setting name.
            if (reportName == null || reportName == "")
            {
                reportName = pimsReport.SettingReportName;
            }

            // The file is opened from the given path and name, not from the solution's report
            // naming.
            htmlReport.InitReportGivenFileInfo(repWriter, reportFilePath, reportName);
            // The cast throws InvalidCastException if the HTML report is not also an
            // IPimsTableReport.
            IPimsTableReport tableReport = (IPimsTableReport)pimsReport;

            // TOCCount is not set in this method, so the section count is whatever the report
            // already holds; every section reads from the one data source passed in.
            for (int i = 0; i < htmlReport.TOCCount; i++)
            {
                tableReport.WriteSectionTables(htmlReport.GetSectionName(i), (IPimsTableReportDataSrc)dataSource, repWriter);
            }

            htmlReport.EndReportGivenFileInfo(repWriter, reportFilePath, reportName);
        }

        /// <summary>
        /// A Validation summary report cannot ask the data source into creating
        /// new data objects. So add all necessary reports/data sources from
        /// IReportDataSourceFactory
        /// </summary>
        /// <param name="reportFilePath"></param>
        /// <param name="reportName"></param>
        /// <param name="pimsReport"></param>
        /// <param name="dataSource"></param>
        /// <param name="sectionNames">The section names.</param>
        public void CreateValidationTextReport(string reportFilePath, string reportName,
            IPimsReport pimsReport, IPimsDataSource dataSource, List<string> sectionNames)
        {
            ITextWriter txtWriter = new TextWriter();
            IReportWriter repWriter = txtWriter;
            Assembly dllAssy = Assembly.GetExecutingAssembly();
            try
            {
                // A null pimsReport casts to null, so the first property set throws
                // NullReferenceException; the catch below absorbs it and nothing is written. An
                // object that is not an ITextTableReport throws InvalidCastException, which is not
                // caught.
                ITextTableReport htmlReport = (ITextTableReport)pimsReport;
                htmlReport.LinesPerPrinterPage = 52; // default 52
                htmlReport.ExtraPageHeader = "";
                htmlReport.AlignLFlagOnLeft = false;
                if (reportName == null || reportName == "")
                {
                    reportName = pimsReport.SettingReportName;
                }
                // InitReport opens the file through the report's own naming.
                htmlReport.InitReport(repWriter);
                IPimsTableReport tableReport = (IPimsTableReport)pimsReport;
                // sectionNames must hold at least TOCCount names; indexing past its end throws
                // ArgumentOutOfRangeException, which is not caught.
                for (int i = 0; i < htmlReport.TOCCount; i++)
                {
                    tableReport.WriteSectionTables(sectionNames[i], (IPimsTableReportDataSrc)dataSource, repWriter);
                }

                htmlReport.EndReport(repWriter);
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Gets the HTML menu file end.
        /// </summary>
        /// <param name="caseID">The case identifier.</param>
        /// <returns></returns>
        private string GetHtmlMenuFileEnd(int caseID)
        {
            // Zero-pads the case number to six digits for file names. Example: 42 gives 000042 and
            // 123456 gives 123456. A negative case, or one of 1000000 or more, gives an empty
            // suffix.
            string szRetVal = "";
            if (caseID >= 0 && caseID < 10)
            {
                // Single-digit cases, including base case 0, get a suffix only when AddCaseNumber
                // is true. Example: case 7 gives 000007 with it on and an empty suffix with it
                // off.
                if (!addCaseNumber)
                {
                    return szRetVal;
                }
                szRetVal = "00000" + caseID.ToString();
            }
            else if (caseID >= 10 && caseID < 100)
            {
                szRetVal = "0000" + caseID.ToString();
            }
            else if (caseID >= 100 && caseID < 1000)
            {
                szRetVal = "000" + caseID.ToString();
            }
            else if (caseID >= 1000 && caseID < 10000)
            {
                szRetVal = "00" + caseID.ToString();
            }
            else if (caseID >= 10000 && caseID < 100000)
            {
                szRetVal = "0" + caseID.ToString();
            }
            else if (caseID >= 100000 && caseID < 1000000)
            {
                szRetVal = caseID.ToString();
            }

            return szRetVal;
        }

        /// <summary>
        /// Generates the image files if there is no gif files in the main home directory.
        /// </summary>
        /// <param name="mainModelPath">The main model path.</param>
        private void GenerateImageFilesIfNeed(string mainModelPath)
        {
            // Create three new FileInfo objects for minus.gif, plus.gif, and solid.gif images.
            FileInfo mGif = new FileInfo(mainModelPath + @"\minus.gif");
            FileInfo pGif = new FileInfo(mainModelPath + @"\plus.gif");
            FileInfo sGif = new FileInfo(mainModelPath + @"\solid.gif");

            // The three images are looked for in the folder the menu files were written to; when
            // all exist, nothing is loaded.
            if (mGif.Exists && pGif.Exists && sGif.Exists)
            {
                return; // No images to generate, all images exist
            }

            // The images are saved through file streams, so the paths go through the framework's
            // file API as the report files' do.
            System.Reflection.Assembly dllAssy = Assembly.GetExecutingAssembly();
            // The images come from the embedded resource set of this assembly.
            ResourceManager myImgList = new ResourceManager("PimsReporting.PimsReportImg", dllAssy);

            // Only missing images are written; existing files are left untouched.
            if (!mGif.Exists)
            {
                var minusImg = (System.Drawing.Image)myImgList.GetObject("minus.gif");
                // FileInfo.Create creates the file, and the using block closes the stream after
                // the image is saved in GIF format.
                using (Stream file = mGif.Create()) minusImg.Save(file, System.Drawing.Imaging.ImageFormat.Gif);
            }
            if (!pGif.Exists)
            {
                var minusImg = (System.Drawing.Image)myImgList.GetObject("plus.gif");
                using (Stream file = pGif.Create()) minusImg.Save(file, System.Drawing.Imaging.ImageFormat.Gif);
            }
            if (!sGif.Exists)
            {
                var minusImg = (System.Drawing.Image)myImgList.GetObject("solid.gif");
                using (Stream file = sGif.Create()) minusImg.Save(file, System.Drawing.Imaging.ImageFormat.Gif);
            }
        }

        public string ConfigFileName
        {
            get
            {
                // A null name is replaced by an empty string and stored, so the property does not
                // return null.
                if (configFilename == null)
                {
                    configFilename = String.Empty;
                }
                return configFilename;
            }
        }

        public int[] CaseIds
        {
            get
            {

                // Returns a new sorted copy of the selected cases. Example: cases added as 9, 0, 4
                // come back as {0, 4, 9}, and changing the array does not change the selection.
                int[] IdList = caseListForReport.ToArray();
                Array.Sort(IdList);
                return IdList;

            }
        }

        /// <summary>
        /// Sets the timeout for the DB connection.
        /// </summary>
        /// <param name="timeout"></param>
        public void SetSelectCommandTimeout(Int32 timeout)
        {
            // Has no effect before CreateDatabaseReader or after CloseDatabaseReader.
            // CreateDatabaseReader reuses an existing reader, so the value survives a reconnect,
            // but CloseDatabaseReader discards it.
            if (dataReader != null)
            {
                dataReader.SelectCommandTimeout = timeout;
            }
        }

        /// <summary>
        /// Create reports.
        /// </summary>
        /// <param name="solutionID">The solution identifier.</param>
        public void CreateCCReports(int solutionID, Int32[] caseIDs)
        {
            // The whole run is inside the try. Any exception is written to Trace and the case
            // comparison log, sent as status 0 with its text, and thrown on.
            try
            {
                interruptFlag = false;
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

                if (!readerReady)
                {
                    // Unlike CreateReports, a missing reader is shown in a message box and the
                    // method returns without throwing.
                    MessageBox.Show(Strings.CreateDatabaseReaderFirst, "PimsReporting",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The comparison log is closed on this path, at the normal end and in the
                    // catch.
                    PimsReporting.CaseComparison.CCLog.Close();
                    return;
                }
                if (solutionInfoList == null)
                {
                    //Validate only needs the DB connection string from the caller.
                    //The solution ID s not known b4 actual parsing of DB ocurs 
                    //like w/ PIMSQCSv4 b/c it permits opening of multiple DB's to 
                    //do Base vs Incremental Case Cmp's from different runs.
                    initializeSolutionInfo(solutionID, caseIDs);
                }
                StringLookupManager lk = new StringLookupManager();
                // variables for reading registry
                int intAddFrameHtml = 0;
                String strAdditionalRptHeader = "";

                // No command line switches for these settings, read from registry
                if (User == Apps.PIMS)
                {
                    RegistryKey localKey = Registry.CurrentUser;
                    // OpenSubKey returns null when the key is missing, and the values are then
                    // left at their defaults.
                    RegistryKey subKey = localKey.OpenSubKey(@"Software\BelneLia\PimsWin\Options");
                    if (subKey != null)
                    {
                        intAddFrameHtml = (int)subKey.GetValue("LauchFrameHtmlReports", intAddFrameHtml);
                        // Framed HTML is always off for case comparison. The registry value is still
                        // read, with the default used if "LauchFrameHtmlReports" is absent.
                        intAddFrameHtml = 0;
                        // The header is still read from the registry and passed to each HTML and
                        // text report.
                        strAdditionalRptHeader = (string)subKey.GetValue("AdditionalReportHeader", strAdditionalRptHeader);
                    }
                }

                //datasource list for pims reports.
                Dictionary<string, IPimsDataSource> dataSrcList = new Dictionary<string, IPimsDataSource>();
                /*
                 * Reflection to instantiate object with the given type name,
                 * as we don't allow direct assembly reference with the main application.
                 * */
                Assembly dllAssy = Assembly.GetExecutingAssembly();

                /* $main report loop */
                /* 1. create PimsReport object and its data source object */
                var pimsSolutionInfo = solutionInfoList[currentSolutionInfoIdx];
                // The model type decides whether the first model ID or the looked-up global model
                // goes to the front of the list, as in CreateReports.
                var modelType = pimsSolutionInfo.GetModelType(solutionID);
                var pimsModelIDs = pimsSolutionInfo.GetSolutionModelIDs(solutionID);
                var globalPimsModelID = pimsModelIDs[0];
                if (modelType != ModelType.MultiPeriod && modelType != ModelType.OnlineRig)
                {
                    globalPimsModelID = pimsSolutionInfo.GetGlobalModelID(solutionID);
                }

                // Example: models {4, 7, 9} with global 7 are reported as {7, 4, 9}.
                var reorderedPimsModelIDs = new int[pimsModelIDs.Length];

                reorderedPimsModelIDs[0] = globalPimsModelID;
                var fillIdx = 1;
                for (int mIdx = 0; mIdx < pimsModelIDs.Length; mIdx++)
                {
                    if (pimsModelIDs[mIdx] != globalPimsModelID)
                    {
                        reorderedPimsModelIDs[fillIdx] = pimsModelIDs[mIdx];
                        ++fillIdx;
                    }
                }

                Array.Copy(reorderedPimsModelIDs, pimsModelIDs, reorderedPimsModelIDs.Length);

                // This first directory only decides where the comparison log goes; the model loop
                // sets it again for each model.
                string currentModelDir = this.WorkingDirectory;
                if (User == Apps.PIMS || this.WorkingDirectory == null)
                {
                    currentModelDir = pimsSolutionInfo.GetModelPath(solutionID, globalPimsModelID);
                }

                if (System.IO.Directory.Exists(currentModelDir))
                {
                    // The log goes into the global model's folder when that folder exists,
                    // otherwise into the user's personal documents folder.
                    PimsReporting.CaseComparison.CCLog.LogFileFullName = currentModelDir + System.IO.Path.DirectorySeparatorChar +"CaseComparisonTrace.cctrace";
                }
                else
                {
                    var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // invoker user's path
                    PimsReporting.CaseComparison.CCLog.LogFileFullName = folderPath + System.IO.Path.DirectorySeparatorChar + "CaseComparisonTrace.cctrace";
                }
                
                // The run's start time is the first log entry.
                PimsReporting.CaseComparison.CCLog.TraceEvent(TraceEventType.Verbose, 0, DateTime.Now.ToString());

                for (int mIdx = 0; mIdx < pimsModelIDs.Length; mIdx++)
                {
                    int modelID = pimsModelIDs[mIdx];
                    int reportFlag = pimsSolutionInfo.GetReportFlag(solutionID, modelID);
                    // Settings come from the solution info's own SolutionID and CaseID rather than
                    // the solutionID argument; the same holds for the version and page lengths
                    // below.
                    int alignLFlagonleft = pimsSolutionInfo.GetIntegerSetting(pimsSolutionInfo.SolutionID, pimsSolutionInfo.CaseID, modelID, "LimitFlagAlignSectionOn");

                    // Add a check at the model level to ensure we are reporting requested models
                    if (reportFlag != 0)
                    {
                        string solutionVersion = pimsSolutionInfo.GetSolutionVersion(pimsSolutionInfo.SolutionID, pimsSolutionInfo.CaseID);
                        ReportConfig reportingRef = new ReportConfig(solutionVersion, pimsSolutionInfo.IsGlobal(solutionID, modelID), 
                                pimsSolutionInfo.IsPeriodic(solutionID));

                        currentModelDir = this.WorkingDirectory;
                        if (User == Apps.PIMS || this.WorkingDirectory == null)
                        {
                            currentModelDir = pimsSolutionInfo.GetModelPath(solutionID, modelID);
                        }

                        string plantType = null;
                        if (pimsSolutionInfo.IsGlobal(solutionID, modelID) == true)
                        {
                            plantType = GlobalPlantType;
                        }
                        else
                        {
                            plantType = LocalPlantType;
                        }

                        // Unlike CreateReports, there is no sample fallback: a model whose plant
                        // type has no configuration from SetReportConfigXml produces no reports.
                        XmlNode configXmlNode = (XmlNode)(plantTypeConfigXmlMap[plantType]);
                        if (configXmlNode != null)
                        {
                            var reader = new XmlNodeReader(configXmlNode);
                            reportingRef.LoadReportConfig(reader);
                            // The comparison type comes from this model's configuration and is
                            // stored on the current solution info; a later reported model
                            // overwrites it.
                            pimsSolutionInfo.CaseComparisonType = reportingRef.CaseComparisonType;
                            foreach (ReportInfo reportInfo in reportingRef.GetPimsReports())
                            {
                                // Comparison reports get (solutionID, modelID, all case IDs, the
                                // whole solutionInfoList), so they see every database's entry
                                // built by the string overload.
                                IPimsReport pimsReport = (IPimsReport)dllAssy.CreateInstance(reportInfo.ReportTypeName,
                                        false, BindingFlags.Default, null,
                                        new object[] { solutionID, modelID, caseIDs, solutionInfoList },
                                        null, null);
                                if (pimsReport != null)
                                {
                                    // File names for the comparison reports come from the
                                    // configuration entry.
                                    if (pimsReport is CCSimpleHtmlReport)
                                    {
                                        ((CCSimpleHtmlReport)pimsReport).ReportFilename = reportInfo.ReportFilename;
                                    }
                                    if (pimsReport is CCSimpleExcelReport)
                                    {
                                        var excelReport = ((CCSimpleExcelReport)pimsReport);
                                        // The spreadsheet extension comes from the configuration.
                                        excelReport.FileExtension = reportingRef.ExcelFileExtension;
                                        excelReport.ReportFilename = reportInfo.ReportFilename;
                                        // Athena writes comparison spreadsheets into the working
                                        // directory. PIMS does the same only when a working
                                        // directory is set and the model folder does not exist.
                                        if (User == Apps.Athena)
                                        {
                                            excelReport.User = Apps.Athena;
                                            excelReport.WorkingDir = this.WorkingDirectory;
                                        }
                                        else if (User == Apps.PIMS && this.WorkingDirectory != null && !Directory.Exists(currentModelDir))
                                        {
                                            //case comparison for online models
                                            excelReport.User = Apps.PIMS;
                                            excelReport.WorkingDir = this.WorkingDirectory;
                                        }
                                    }
                                    if (pimsReport is CCSimpleTextReport)
                                    {
                                        ((CCSimpleTextReport)pimsReport).ReportFilename = reportInfo.ReportFilename;
                                    }
                                    pimsReport.NotifyDelegate = NotifyProgressEvent;
                                    reportInfo.PimsReport = pimsReport;
                                    // intAddFrameHtml was set to 0 above, so HasFrame ends up
                                    // false.
                                    if (pimsReport is IHtmlReport)
                                    {
                                        IHtmlReport htmlReport = (IHtmlReport)pimsReport;
                                        htmlReport.LinesPerPrinterPage = pimsSolutionInfo.GetIntegerSetting(pimsSolutionInfo.SolutionID, pimsSolutionInfo.CaseID, modelID, "HtmlLinesPerPage");
                                        htmlReport.ExtraPageHeader = strAdditionalRptHeader;
                                        htmlReport.TOCCount = reportInfo.GetReportSections().Count;
                                        if (intAddFrameHtml == 0)
                                        {
                                            htmlReport.HasFrame = false;
                                        }
                                        else
                                        {
                                            htmlReport.HasFrame = true;
                                        }
                                        if (alignLFlagonleft == 0)
                                        {
                                            htmlReport.AlignLFlagOnLeft = false;
                                        }
                                        else
                                        {
                                            htmlReport.AlignLFlagOnLeft = true;
                                        }
                                    }
                                    else if (pimsReport is ITextTableReport)
                                    {
                                        ITextTableReport htmlReport = (ITextTableReport)pimsReport;
                                        htmlReport.ExtraPageHeader = strAdditionalRptHeader;
                                        htmlReport.LinesPerPrinterPage = pimsSolutionInfo.GetIntegerSetting(pimsSolutionInfo.SolutionID, pimsSolutionInfo.CaseID, modelID, "TextLinesPerPage");
                                        htmlReport.TOCCount = reportInfo.GetReportSections().Count;
                                        if (alignLFlagonleft == 0)
                                        {
                                            htmlReport.AlignLFlagOnLeft = false;
                                        }
                                        else
                                        {
                                            htmlReport.AlignLFlagOnLeft = true;
                                        }
                                    }
                                    foreach (ReportSectionInfo rptSecInfo in reportInfo.GetReportSections())
                                    {
                                        Type dataSourcetType = pimsReport.GetDataSourceType(rptSecInfo.Name);
                                        // A section with no data source type is allowed here and
                                        // gets no data source.
                                        if (default(Type) != dataSourcetType)
                                        {
                                            string dataSourcetName = dataSourcetType.FullName;
                                            if (dataSourcetName != null && dataSourcetName.Trim().Length > 0)
                                            {
                                                // Data sources get (the whole solutionInfoList,
                                                // solutionID, all case IDs).
                                                IPimsDataSource dataSrc = (IPimsDataSource)dllAssy.CreateInstance(dataSourcetName,
                                                        false, BindingFlags.Default, null,
                                                        new object[] { solutionInfoList, solutionID, caseIDs },
                                                        null, null);
                                                if (dataSrc != null)
                                                {
                                                    // The dictionary keeps the first instance created
                                                    // for each type name, and the write loop below looks
                                                    // up that instance.
                                                    if (!dataSrcList.ContainsKey(dataSourcetName))
                                                    {
                                                        dataSrcList.Add(dataSourcetName, dataSrc);
                                                    }
                                                    dataSrc.PimsDataReader = dataReader;
                                                    dataSrc.AddReportSectionReference(rptSecInfo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            /* Generate reports */
                            foreach (ReportInfo reportInfo in reportingRef.GetPimsReports())
                            {
                                // The writer is chosen by the concrete comparison report class;
                                // the continue skips any other report type.
                                IHtmlWriter htmlWriter = null;
                                IExcelWriter xlwWriter = null;
                                IReportWriter repWriter = null;

                                if (reportInfo.PimsReport is CCSimpleHtmlReport)
                                {
                                    htmlWriter = new HtmlWriter();
                                    repWriter = htmlWriter;
                                }
                                else if (reportInfo.PimsReport is CCSimpleExcelReport)
                                {
                                    IPimsReport pReport = reportInfo.PimsReport as CCSimpleExcelReport;
                                    string excelSName = pimsSolutionInfo.GetReportFileNameNoExt(pimsSolutionInfo.SolutionID, modelID, pimsSolutionInfo.CaseID, pReport.SettingReportName);
                                    if (excelSName == "")
                                    {
                                        excelSName = pReport.SettingReportName;
                                    }
                                    // xlwWriter is declared inside the loop, so each spreadsheet
                                    // report gets a new writer.
                                    if (xlwWriter == null)
                                    {
                                        xlwWriter = new FlexCelWriter();
                                    }
                                    xlwWriter.ReportSheetName = (excelSName);
                                    repWriter = xlwWriter;
                                }
                                else if (reportInfo.PimsReport is CCSimpleTextReport)
                                {
                                    repWriter = new TextWriter();
                                }
                                else
                                {
                                    continue;
                                }


                                IPimsReport pimsReport = reportInfo.PimsReport;
                                pimsReport.InitReport(repWriter);
                                foreach (ReportSectionInfo rptSecInfo in reportInfo.GetReportSections())
                                {
                                    Type dataSourcetType = pimsReport.GetDataSourceType(rptSecInfo.Name);
                                    if (dataSourcetType != default(Type))
                                    {
                                        // The dictionary indexer throws KeyNotFoundException when
                                        // no instance of this type was stored above.
                                        string dataSourcetName = dataSourcetType.FullName;
                                        // data source should already be created from the list above.
                                        IPimsDataSource pimsDataSrcObj = dataSrcList[dataSourcetName];
                                        // write start
                                        if (pimsReport is CCSimpleHtmlReport)
                                        {
                                            CCSimpleHtmlReport htmlReport = (CCSimpleHtmlReport)pimsReport;
                                            htmlReport.WriteSectionTables(rptSecInfo.Name, (IPimsTableReportDataSrc)pimsDataSrcObj, repWriter);
                                        }
                                        else if (pimsReport is CCSimpleExcelReport)
                                        {
                                            CCSimpleExcelReport excelReport = (CCSimpleExcelReport)pimsReport;
                                            excelReport.WriteSectionTables(rptSecInfo.Name, (IPimsTableReportDataSrc)pimsDataSrcObj, repWriter);
                                        }
                                        else if (pimsReport is CCSimpleTextReport)
                                        {
                                            CCSimpleTextReport textReport = (CCSimpleTextReport)pimsReport;
                                            textReport.WriteSectionTables(rptSecInfo.Name, (IPimsTableReportDataSrc)pimsDataSrcObj, repWriter);
                                        }
                                    }
                                }

                                // EndReport finishes the report, and spreadsheet writers are
                                // disposed afterwards.
                                pimsReport.EndReport(repWriter);
                                if (xlwWriter != null)
                                {
                                    xlwWriter.Dispose();
                                    xlwWriter = null;
                                }
                            }

                        }
                    }
                }

                // clear up data source set
                foreach (IPimsDataSource datasrc in dataSrcList.Values)
                {
                    // These data sources are shared across the whole comparison run, so their data
                    // is cleared once, after all models.
                    datasrc.ClearDataSet();
                }
                // done with this case
                dataSrcList.Clear();
                /* Close database reader */
                CloseDatabaseReader();

                // Status 1 marks a finished run, as in CreateReports.
                if (NotifyProgressEvent != null)
                {
                    NotifyProgressEvent(1, lk.GetString("Report Finished"));
                }

                PimsReporting.CaseComparison.CCLog.Close();
            }
            catch (Exception exc)
            {
                // The exception text goes to Trace and to the comparison log as an error event
                // with ID 1 before the log is closed.
                Trace.WriteLine(exc.ToString());
                PimsReporting.CaseComparison.CCLog.TraceEvent(TraceEventType.Error, 1, exc.ToString());
                PimsReporting.CaseComparison.CCLog.Close();
                if (NotifyProgressEvent != null)
                {
                    // Status 0 carries the full exception text to the caller before the exception
                    // is thrown again.
                    NotifyProgressEvent(0, exc.ToString());
                }
                throw exc;
            }
        }

        /// <summary>
        /// Used by Validate Planning and Scheduling 
        /// </summary>
        /// <param name="ConnectionSolutionGroups"></param>
        public void CreateCCReports(string ConnectionSolutionGroups)
        {

            // The argument is a '|'-separated list of groups, each
            // "connection^case:solution;case:solution". A trailing '|' is removed so Split does
            // not produce an empty last group.
            ConnectionSolutionGroups = ConnectionSolutionGroups.Trim();

            if (ConnectionSolutionGroups.EndsWith('|'.ToString())) //Remove last '|'
            {
                // TrimEnd removes every trailing '|'. Example: "a^0:5|b^1:6||" becomes
                // "a^0:5|b^1:6".
                ConnectionSolutionGroups = ConnectionSolutionGroups.TrimEnd('|');
            }

            int[][] arrSolnCaseIds = null;
            int[] arrCaseIDs = null;

            // Each group is one database together with the cases and solutions to compare from it.
            string[] ArrConnectionCaseLists = ConnectionSolutionGroups.Split('|');

            //create solution info for each case and exam the characteristics
            foreach (string connectionCaseList in ArrConnectionCaseLists)
            {
                // Element 0 is the connection string and element 1 is the case/solution list. A
                // group without '^' passes the length check below, then connAndCaseIDs[1] throws
                // IndexOutOfRangeException.
                string[] connAndCaseIDs = connectionCaseList.Split('^');
                // A group whose connection part is empty is skipped without reading its case list.
                string ConnectionString = connAndCaseIDs[0];

                // cse_id:sln_id;cse_id:sln_id ...
                if (ConnectionString.Length >= 1)
                {
                    // Each group replaces the connection string, so after the loop it holds the
                    // last database's.
                    this.ConnectionString = ConnectionString;
                    // Dropping the reference makes CreateDatabaseReader build a new reader for
                    // this database. The entry loaded below keeps that reader, while the field
                    // moves on to the next database's reader.
                    this.dataReader = null;
                    CreateDatabaseReader();
                    // By the indexing below, element 0 of each pair is the case ID and element 1
                    // the solution ID. Example: "0:5;3:5" gives {{0, 5}, {3, 5}} and case IDs {0,
                    // 3}.
                    arrSolnCaseIds = Util.ConvertTo2D(connAndCaseIDs[1], ';', ':');
                    // Appends a new solution info for this database and makes it current.
                    initializeSolutionInfo(arrSolnCaseIds);

                    arrCaseIDs = new int[arrSolnCaseIds.Length];
                    for (int i = 0; i < arrSolnCaseIds.Length; i++)
                    {
                        arrCaseIDs[i] = arrSolnCaseIds[i][0];
                    }

                    //finally update the solutioninfo with the case ids
                    if (this.solutionInfoList != null)
                    {
                        // The case list goes on the entry just added, since the array overload of
                        // initializeSolutionInfo sets none.
                        solutionInfoList[currentSolutionInfoIdx].CaseIDs = arrCaseIDs;
                    }
                }
            }

            // Note the first solutionID is only used to determine 
            //  1) case comparison type 
            //  2) which model irrelevant of DB (modelType flag)
            if (arrSolnCaseIds != null && this.solutionInfoList != null)
            {
                // The first database's entry becomes current. Because the list now exists, the int
                // overload uses these entries instead of creating one, and it receives the case
                // IDs of the last group only.
                currentSolutionInfoIdx = 0;
                // The solution ID is the first entry's SolutionID when positive, otherwise the
                // solution of the first pair in the last group. Example: if the last group is
                // "0:8;2:8" and the first entry's SolutionID is 0, this passes 8 and cases {0, 2}.
                CreateCCReports(solutionInfoList[currentSolutionInfoIdx].SolutionID > 0 ? solutionInfoList[currentSolutionInfoIdx].SolutionID : arrSolnCaseIds[0][1], arrCaseIDs);
            }

            // CreateCCReports already closes the reader and lets the list go.
            CloseDatabaseReader();
        }
    }
}
