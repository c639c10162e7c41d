using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PimsReporting
{
    // Provides the Pims-specific way of getting the connection string
    // Also provides the results from the Pims-specific table queries
    public abstract class PimsDataSource : IPimsDataSource
    {
        /// <summary>Provides the Pims-specific way of getting the connection string</summary>
        protected IDataReader dataReader;
        /// <summary>Provides the Pims-specific way of getting the solution case ids</summary>
        protected int[][] solutionCaseIds;
        /// <summary>
        /// Never set in this class, so it stays false unless a derived class assigns it.
        /// </summary>
        protected bool isMultipleSolution;
        /// <summary>
        /// The solution id for the data source if the report will only be run for a single
        /// solution; if the report will be executed for multiple solutions the solution
        /// specific results are subsequently set in the derived class as they are read.
        /// </summary>
        protected int solutionID;
        protected int caseID;
        protected int[] caseIDs;
        protected PimsSolutionInfo solutionInfo;
        protected List<PimsSolutionInfo> solutionInfoList;
        /// <summary>Provides the Pims-specific way of getting the results from the Pims-specific table queries</summary>
        protected DataSet dataSet = new DataSet();
        protected System.Collections.Hashtable reportRefs = new System.Collections.Hashtable(50);
        protected System.Collections.Hashtable hasBeenQueriedList = new System.Collections.Hashtable(20);
        protected StringLookupManager resManager;

        /// <summary>
        /// Magnitudes from SCI up to INF are written in scientific notation, and those at or beyond
        /// INF as infinity (see GetNumberFormat).
        /// </summary>
        static public double SCI = 1.0e7;
        static public double INF = 1.0e12;
        static public double DEFAULT_PRECISION = 1.0e-6;

        protected const string ProcessedColumnName = "Processed";
        private const string OPEN = "(";
        private const string CLOSE = ")";
        private const string AND = " AND ";
        private const string IN = " in ";
        private const string OR = " OR ";

        /// <summary>Returns the sql statement for the given query name, or null if unknown</summary>
        protected abstract string GetQueryString(string queryName);

        /// <summary>The number of data sources this data source references</summary>
        public abstract int DataSourceRefCount
        {
            get;
        }

        /// <summary>The type of the referenced data source at the given index</summary>
        public abstract Type GetDataSourceRefType(int index);

        /// <summary>
        ///  Must ALWAYS be called from the derived class constructor
        /// </summary>
        public PimsDataSource()
        {
            resManager = new StringLookupManager();
        }

        /// <summary>
        /// Throws if solutionInfos is null or empty, because element 0 is read before any check.
        /// </summary>
        public PimsDataSource(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID) : this()
        {
            this.solutionInfoList = solutionInfos;
            // Only the first solution's info and solution/case pairs are kept here; DoQuery
            // switches to each list entry in turn.
            var solution = solutionInfos[0];
            if (solution != null)
            {
                this.solutionInfo = solution;
                solutionCaseIds = solutionInfo.solutionCaseIds;
            }
            this.solutionID = solutionID;
            this.caseID = caseID;

        }
        public PimsDataSource(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs) : this()
        {
            this.solutionInfoList = solutionInfos;
            if (solutionInfos != null)
            {
                // Throws on an empty list; also throws if element 0 is null, since its
                // solutionCaseIds is read at once.
                var solution = solutionInfos[0];
                this.solutionInfo = solution;
                solutionCaseIds = solutionInfo.solutionCaseIds;
            }
            this.solutionID = solutionID;
            // -99 marks that this data source runs for a list of case ids rather than a single
            // case.
            this.caseID = -99;
            if (caseIDs != null)
            {
                this.caseIDs = caseIDs;
            }
        }
        public int SolutionID
        {
            get { return solutionID; }
            set { solutionID = value; }
        }
        public int CaseID
        {
            get { return caseID; }
            set { caseID = value; }
        }
        public int[] CaseIDs
        {
            get { return caseIDs; }
            set { caseIDs = value; }
        }

        public int[][] SolutionCaseIds
        {
            get { return solutionCaseIds; }
        }

        public bool IsMultipleSolution
        {
            get { return isMultipleSolution; }
        }

        /// <summary>
        /// Returns a new column on every call, because a DataColumn can belong to only one table.
        /// </summary>
        protected DataColumn ProcessedColumnDefinition
        {
            get
            {
                DataColumn retval = new DataColumn(ProcessedColumnName, typeof(Boolean));
                retval.DefaultValue = false;
                retval.AllowDBNull = false;
                retval.ReadOnly = false;
                return retval;
            }
        }

        protected bool SetColumnValue(DataTable Table, string ColumnName, Object Value)
        {
            bool retval = true;
            foreach (DataRow drow in Table.Rows)
            {
                drow[ColumnName] = Value;
            }
            return retval;
        }
        /// <summary>
        /// Adds the Processed column if it is absent (default false); otherwise resets every
        /// existing row to false. Always returns true.
        /// </summary>
        protected bool ProcessedColumnAddAndInitialize(DataTable Table)
        {
            bool retval = true;
            if (!Table.Columns.Contains(ProcessedColumnName))
            {
                Table.Columns.Add(ProcessedColumnDefinition);
            }
            else
            {
                retval = SetColumnValue(Table, ProcessedColumnName, false);
            }
            return retval;
        }

        /// <summary>Returns a string from a string lookup table</summary>
        /// <param name="strResourceID">The key to the lookup string</param>
        /// <returns>The lookup value</returns>
        public string GetResourceString(string strResourceID)
        {
            return resManager.GetString(strResourceID);
        }

        /// <summary>
        /// Clears the queried data sets
        /// </summary>
        public void ClearDataSet()
        {
            // Locking this first, then dataSet, follows the same order as DoQuery, then
            // QueryAndFill, and so avoids a deadlock between them.
            lock (this)
            {
                lock (dataSet)
                {
                    dataSet.Clear();
                }
                // Clearing the list makes the next DoQuery for any name hit the database again.
                hasBeenQueriedList.Clear();
            }
        }

        /// <summary>
        /// Sets the PimsReport dependent IDataReader
        /// </summary>
        public IDataReader PimsDataReader
        {
            get { return dataReader; }
            set { dataReader = value; }
        }

    #region Query
        /// <summary>
        /// Sets the parameters required to execute the query
        /// </summary>
        protected virtual System.Collections.ArrayList GetParameters(string queryName)
        {
            // Parameters are built only for an OleDataReader; any other reader gets null and runs
            // the statement without parameters.
            if (typeof(OleDataReader).IsInstanceOfType(dataReader))
            {
                var retval = new System.Collections.ArrayList(20);

                // OLE DB binds parameters by position, so sid must stay before cid to match the
                // placeholders in the query string.
                IDataParameter prm = new System.Data.OleDb.OleDbParameter("sid", System.Data.OleDb.OleDbType.BigInt);
                prm.Value = solutionID;
                retval.Add(prm);
                prm = new System.Data.OleDb.OleDbParameter("cid", System.Data.OleDb.OleDbType.Integer);
                prm.Value = caseID;
                retval.Add(prm);

                return retval;
            }

            return null;
        }

        /// <summary>Executes the query for a specific queryName name</summary>
        /// <param name="queryName">A unique identifier for the query</param>
        /// <returns>True on success and false otherwise</returns>
        private bool QueryAndFill(string queryName)
        {
            bool retval = false;
            string sqlstatement = GetQueryString(queryName);
            if (sqlstatement == null)
                return false;

            var parms = GetParameters(queryName);

            // The reader's parameter list is shared state, so it is cleared, refilled and used
            // under one lock.
            lock (dataReader)
            {
                dataReader.ClearParameters();

                if (parms != null)
                    foreach (IDataParameter prm in parms)
                        dataReader.AddParameter(prm);

                lock (dataSet)
                {
                    // Results are filled into a table named after the query, so each named query
                    // has its own table in the data set.
                    retval = dataReader.FillDataSet(sqlstatement, queryName, ref dataSet);
                }
            }

            return retval;
        }


        /// <summary>
        /// Runs each query name at most once until ClearDataSet; a name is recorded only when the
        /// query succeeds.
        /// </summary>
        public virtual bool DoQuery(string queryName)
        {
            lock (this)
            {
                if (dataReader == null)
                    return false;

                if (hasBeenQueriedList.ContainsKey(queryName))
                {
                    return true;
                }

                bool retval = false;
                if(solutionInfoList != null)
                {
                    // CurrentSolutionIdx lets derived code tell which solution's rows are being
                    // filled; it equals the list count after the loop.
                    CurrentSolutionIdx = 0;
                    foreach (PimsSolutionInfo sInfo in solutionInfoList)
                    {
                        CaseIDs = sInfo.CaseIDs;
                        SolutionID = sInfo.solutionID;
                        solutionCaseIds = sInfo.SolutionCaseIds;
                        // Replaces this object's reader with the reader of each solution, so after
                        // the loop dataReader points at the last solution's reader.
                        dataReader = sInfo.dataReader;
                        dataReader.Connect(sInfo.PimsDataReader.ConnectString);
                        this.solutionInfo = sInfo;
                        // Success requires every solution's fill to succeed; any failure leaves
                        // the query unrecorded so it runs again.
                        bool filled = QueryAndFill(queryName);
                        retval = filled && (CurrentSolutionIdx == 0 || retval);
                        CurrentSolutionIdx++;
                    }
                }
                else
                {
                    retval = QueryAndFill(queryName);
                }


                if (retval)
                {
                    // Only called when the name was not in the list, so Add never sees a duplicate
                    // key.
                    hasBeenQueriedList.Add(queryName, queryName);
                }

                return retval;
            }
        }

        #endregion

        /// <summary>
        /// Handes node filtering logic, can be used rather than using modified Sql statements.
        /// </summary>
        public virtual DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
        {
            return null;
        }

        /// <summary>The underlying last error string</summary>
        /// <value>Error results from the underlying database query</value>
        public string LastErrorString
        {
            get
            {
                if (dataReader != null)
                    return dataReader.LastErrorString;
                return "";
            }
        }

        /// <summary>
        /// Called by a report section to indicate that it references this datasource,
        /// so that when the report section is unloaded that this object can kno
        /// </summary>
        /// <param name="reportSection"></param>
        public void AddReportSectionReference(ReportSectionInfo reportSection)
        {
            lock (this)
            {
                // A section is counted once, however many times it registers.
                if (reportRefs.ContainsKey(reportSection))
                {
                    return;
                }

                reportRefs.Add(reportSection, reportSection);
            }
        }

        /// <summary>
        /// The class that implements IPimsDataSource must implement this routine to set 
        /// a referenced IPimsDataSource, via the index which identifies it in the 
        /// implementing class
        /// </summary>
        /// <param name="index"></param>
        /// <param name="dataSourceRef"></param>
        public virtual void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
        {
            throw new System.Exception(Strings.ImplementSetDataSourceRef);
        }

        /// <summary>
        /// Called by report section to indicate that it no longer references the datasource
        /// </summary>
        /// <param name="reportSection"></param>
        public void RemoveReportSectionReference(ReportSectionInfo reportSection)
        {
            lock (this)
            {
                if (!reportRefs.ContainsKey(reportSection))
                {
                    return;
                }

                reportRefs.Remove(reportSection);
            }
        }

        /// <summary>
        /// The number of report sections that are referencing this datasource
        /// </summary>
        public int ReferenceCount
        {
            get { return reportRefs.Count; }
        }

        /// <summary>
        /// Called by the AddReportSectionReference and AddTableReportSectionReference routines
        /// to indicate that the object needs to also add any object references it might 
        /// contain before the report is run
        /// </summary>
        /// <param name="dataSrcList"></param>
        /// <param name="reportSection"></param>
        public void PopulateDataSourceList(System.Collections.Hashtable dataSrcList, ReportSectionInfo reportSection)
        {
            lock (this)
            {
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                for (int i = 0; i < DataSourceRefCount; ++i)
                {
                    string typeStr = GetDataSourceRefType(i).FullName;
                    IPimsDataSource ds;
                    if (!dataSrcList.ContainsKey(typeStr))
                    {
                        // The new instance is built from this object's current solution only, with
                        // its single solutionID and caseID; the type needs a matching public
                        // (list, int, int) constructor.
                        ds = (IPimsDataSource)myAssembly.CreateInstance(typeStr, false, System.Reflection.BindingFlags.Default, null, new object[] { new List<PimsSolutionInfo>() { this.solutionInfo}, solutionID, caseID }, null, null);
                        if (ds != null)
                        {
                            SetDataSourceRef(i, ds);
                            ds.PimsDataReader = dataReader;
                            ds.AddReportSectionReference(reportSection);
                            // The new source is added to dataSrcList before it is populated, so a
                            // cycle of references finds the existing entry instead of creating it
                            // again.
                            dataSrcList.Add(typeStr, ds);

                            ds.PopulateDataSourceList(dataSrcList, reportSection);
                        }
                    }
                    else
                    {
                        ds = (IPimsDataSource)dataSrcList[typeStr];
                        ds.AddReportSectionReference(reportSection);
                        SetDataSourceRef(i, ds);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a string that represents the double value without loss
        ///   of data.  Initially introduced as a helper 
        /// function for values which fall into an unusual range - i.e. 
        /// very large - or very close to the precision of 
        /// the calling function.
        /// </summary>
        /// <param name="dataValue"></param>
        public string GetNumberFormat(double dataValue)
        {
            string retval = null;
            if (dataValue >= INF)
            {
                retval = "+inf";
            }
            else if (dataValue <= -INF)
            {
                retval = "-inf";
            }
            else if ((dataValue >= SCI && dataValue < INF) ||
                (dataValue <= -SCI && dataValue > -INF))
            {
                retval = dataValue.ToString("E1");
            }

            return retval;
        }

        #region Optimization Solution

        /// <summary>
        /// Gets the Data Set
        /// </summary>
        public DataSet DataSet
        {
            get { return dataSet; }
        }

        #endregion
        #region Index

        /// <summary>
        /// Get/Set the index of the solution currently being queried
        /// </summary>
        public int CurrentSolutionIdx{get;set;}
        /// <summary>
        /// Builds the where clause restricting a query
        /// to the solutions of the solution, case tuples.
        /// </summary>
        /// <returns>Where Clause with solutionCase</returns>
        public string SolnClause(string solnTable = null)
        {
            string result = GetWhereClause(GetSolutionCaseDictionary(), solnTable);
            result = Util.Wrap(OPEN, CLOSE, result) + " ";
            return result;
        }
        public string SolnCaseClause(string solnTable = null, string caseTable = null)
        {
            string result = GetWhereClause(GetSolutionCaseDictionary(), solnTable, caseTable, true);
            result = Util.Wrap(OPEN, CLOSE, result) + " ";
            return result;
        }
        /// <summary>
        /// Groups the pairs by element [1] as solution id, collecting element [0] as the case ids;
        /// for example {1,10},{2,10},{3,11} gives 10→[1,2] and 11→[3].
        /// </summary>
        private Dictionary<int, List<int>> GetSolutionCaseDictionary()
        {
            Dictionary<int, List<int>> dict = new Dictionary<int, List<int>>();
            foreach (int[] solutionCaseId in solutionCaseIds)
            {
                if (!dict.ContainsKey(solutionCaseId[1]))
                {
                    List<int> caseIds = new List<int>();
                    caseIds.Add(solutionCaseId[0]);
                    dict.Add(solutionCaseId[1], caseIds);
                }
                else
                {
                    dict[solutionCaseId[1]].Add(solutionCaseId[0]);
                }
            }
            return dict;
        }
        
        
        /// <summary>
        /// Joins one parenthesised group per solution with OR; for example (SolutionID=10 AND
        /// CaseID in (1,2)) OR (SolutionID=11 AND CaseID in (3)).
        /// </summary>
        private static string GetWhereClause(Dictionary<int, List<int>> dict, string solnTable, string caseTable = null, bool includeCaseIDs = false)
        {
            int index = -1;
            string result = "";
            string inner = "";
            foreach (KeyValuePair<int, List<int>> pair in dict)
            {
                index++;
                inner = GetWhereClauseInner(pair, solnTable, caseTable, includeCaseIDs);
                result += Util.Wrap(OPEN, CLOSE, inner);
                if (index < dict.Count-1)
                {
                    result += OR;
                }
            }
            return result;
        }
        private static string GetWhereClauseInner(KeyValuePair<int,List<int>> pair, string solnTable, string caseTable, bool includeCaseIDs)
        {
            string result = string.Empty;
            // A null or empty table name leaves the column unqualified.
            string st = string.IsNullOrEmpty(solnTable) ? string.Empty : solnTable + ".";
            result += st + "SolutionID=" + pair.Key.ToString();
            if(includeCaseIDs)
            {
                string ct = string.IsNullOrEmpty(caseTable) ? string.Empty : caseTable + ".";
                result +=  AND + 
                           ct + 
                           "CaseID" + 
                           IN + 
                           Util.Wrap(OPEN, CLOSE, string.Join(",", pair.Value.ToArray()));
            }
            return result;
        }
        /// <summary>
        /// For the specifier solution get the comma delimited list of caseIds
        /// used to generate the query:
        /// "WHERE SolutionID = XYZ AND CASEID in (a,b,c)
        /// </summary>
        /// <param name="SolnId"></param>
        public string CaseIdClausePart(int SolnId)
        {
            string CaseClauseString = "";
            int index = 0;
            foreach (int i in caseIDs)
            {
                CaseClauseString += i.ToString();
                index++;
                if (index < caseIDs.Length)
                {
                    CaseClauseString += ",";
                }
            }
            CaseClauseString = Util.Wrap(OPEN, CLOSE, CaseClauseString
                );
            return CaseClauseString;
        }


        #endregion
    }
}
