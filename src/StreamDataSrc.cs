using System.Collections;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// DataSource containing Stream Information extracted from a PIMS database
    /// </summary>
    public class StreamDataSrc : PimsDataSource
    {
        //STEPWISE - track the hashtable that holds stream names and descriptions.  hashtable of hashtables, nodeid = key for the first hash.  this hashtable holds streamid and datarow.
        Hashtable nodeStreamInfo = new Hashtable(50);
        //NODEFILTER = track the list of streams that belong to a node for node filtering
        Hashtable streamInfoList = new Hashtable(100);
        //used to determine if stream is gas or not
        Hashtable nodeGasStreamInfo = new Hashtable(50);
        //used to store the lookup between modelID and original reference node's streams
        MultiIntHashtable globalStreamLookup = new MultiIntHashtable(2);

        /// <summary>
        /// Constructor for the StreamDataSrc class
        /// </summary>
        /// <param name="solutionInfos">Array of SolutionInformation</param>
        /// <param name="solutionID">The Current Solution needing info (or 0 for just global dbs)</param>
        /// <param name="caseID">The Current Case ID</param>
        public StreamDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
          : base(solutionInfos, solutionID, caseID)
        {
            return;
        }

        /// <summary>
        /// Function returns the SQL necessary to populate the tables.
        /// </summary>
        /// <param name="queryName">Internal Name of the query.  "PrStream", "PrGlobalStreamLookup", "PrGasStream", "PrStreamOrderBy" and "PrStreamUserDefinedOrderBy" are supported.</param>
        /// <returns>SQL query string, or null for an unknown query name</returns>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder query = new StringBuilder(350);

            //always query PrStream since it will have all the stream information desired.
            if (queryName == "PrStream")
            {
                query.Append("SELECT PrStream.SolutionID, PrStream.CaseID, PrStream.NodeID, PrStream.StreamID,");
                query.Append(" PrStream.Tag, PrStream.Description, PrStream.ReportOrder, PrStream.ReportTag,");
                query.Append(" PrStream.DomainTag, PrStream.DummyFlag, PrStream.LiquidConversion, PrStream.GlobalReportOrder");
                query.Append(" FROM PrStream");
                query.Append(" WHERE PrStream.SolutionID=? AND PrStream.CaseID=?");
            }
            else if (queryName == "PrGlobalStreamLookup")
            {
                query.Append("SELECT SolutionID, CaseID, ModelID, StreamID, GlobalStreamID FROM PrGlobalStreamLookup");
                query.Append(" WHERE SolutionID=? AND CaseID=?");
            }
            else if (queryName == "PrGasStream")  //if desired- used to determine gas streams for solvent classification.
            {
                query.Append("SELECT PrGasStream.SolutionID, PrGasStream.CaseID, PrGasStream.ModelID, PrGasStream.StreamID");
                query.Append(" FROM PrGasStream");
                query.Append(" WHERE PrGasStream.SolutionID=? AND PrGasStream.CaseID=?");
            }
            else if (queryName == "PrStreamOrderBy") //if desired- used for calculators to get the global report order for a stream for a node.
            {
                query.Append("SELECT PrStream.SolutionID, PrStream.CaseID, PrStream.NodeID, PrStream.StreamID,");
                query.Append(" PrStream.Tag, PrStream.Description, PrStream.ReportOrder, PrStream.ReportTag,");
                query.Append(" PrStream.DomainTag, PrStream.DummyFlag, PrStream.LiquidConversion, PrStream.GlobalReportOrder");
                query.Append(" FROM PrStream");
                query.Append(" WHERE PrStream.SolutionID=? AND PrStream.CaseID=?");
                query.Append(" ORDER BY PrStream.ReportOrder");
            }
            else if (queryName == "PrStreamUserDefinedOrderBy") //if desired- used for calculators to get the use defined report order for a stream for a node.
            {
                query.Append("SELECT PrStream.SolutionID, PrStream.CaseID, PrStream.NodeID, PrStream.StreamID,");
                query.Append(" PrStream.Tag, PrStream.Description, PrStream.ReportOrder, PrStream.ReportTag,");
                query.Append(" PrStream.DomainTag, PrStream.DummyFlag, PrStream.LiquidConversion, PrStream.GlobalReportOrder");
                query.Append(" FROM PrStream");
                query.Append(" WHERE PrStream.SolutionID=? AND PrStream.CaseID=?");
                query.Append(" AND PrStream.UserDefinedReportOrder > 0");
                query.Append(" ORDER BY PrStream.UserDefinedReportOrder");
            }
            else
                return null;

            return query.ToString();
        }

        /// <summary>
        /// Should be called if stream information is desired. <br />
        /// Runs the query and builds the internal stream lookups for the supported query names.
        /// </summary>
        /// <param name="queryName">Name of the query to transfer the data into.</param>
        /// <returns>true if the tables need to be populated at the next stage of query, false otherwise.</returns>
        public override bool DoQuery(string queryName)
        {
            bool retValue = false;

            lock (this)
            {
                // A query runs at most once per instance; a repeat call reports true without
                // rebuilding the lookups, so the tables below only change on the first successful
                // run.
                if (hasBeenQueriedList.ContainsKey(queryName))
                    return true;

                // The lookups are built only after the base class has filled dataSet; if it
                // returns false the previous contents of the hashtables are left untouched.
                retValue = base.DoQuery(queryName);

                if (retValue == true)
                {
                    lock (dataSet)
                    {
                        if (queryName == "PrGlobalStreamLookup")
                        {
                            int globalModelID = solutionInfo.GetGlobalModelID(solutionID);

                            globalStreamLookup.Clear();

                            DataTable dt = dataSet.Tables[queryName];
                            foreach (DataRow row in dt.Rows)
                            {
                                // Column 2 is ModelID, 3 StreamID and 4 GlobalStreamID in the
                                // PrGlobalStreamLookup select; rows with any of them null are
                                // skipped, so those streams fall back to their own ID in
                                // GetGlobalStreamID.
                                if ((row.IsNull(2) == false) && (row.IsNull(4) == false) && (row.IsNull(3) == false))
                                {
                                    int globalStreamID = (int)row[4]; //global nodeid -- this parameter is returned only if it is a stream that matches with one of the global streams.
                                    int modelID = (int)row[2];
                                    int streamID = (int)row[3];
                                    // The key is (ModelID, StreamID) in that order;
                                    // GetGlobalStreamID must build its key the same way, with the
                                    // node ID in slot 0, or lookups will miss.
                                    MultipleIntegerKey key = new MultipleIntegerKey(2);
                                    key.SetValue(0, modelID);
                                    key.SetValue(1, streamID);
                                    globalStreamLookup.Add(key, globalStreamID);
                                }
                            }
                        }
                        else if (queryName == "PrStream" || queryName == "PrStreamOrderBy" || queryName == "PrStreamUserDefinedOrderBy") //STEPWISE
                        {
                            // All three PrStream variants rebuild the same per-node table, so
                            // whichever of them ran last decides which rows the two-argument
                            // getters see.
                            nodeStreamInfo.Clear();

                            DataTable dt = dataSet.Tables[queryName];

                            foreach (DataRow row in dt.Rows)
                            {
                                // Column 2 is NodeID and column 3 StreamID for every PrStream
                                // select above; the getters further down also read fixed positions
                                // (5 Description, 6 ReportOrder, 7 ReportTag, 9 DummyFlag), so the
                                // column order in GetQueryString must not change.
                                if ((row.IsNull(3) == false) && (row.IsNull(2) == false))
                                {
                                    // This local hides the field of the same name; it is the
                                    // per-node inner table, not the node-filter list.
                                    Hashtable streamInfoList;
                                    int nodeID = (int)row[2];
                                    int streamID = (int)row[3];

                                    if (!nodeStreamInfo.ContainsKey(nodeID))
                                    {
                                        streamInfoList = new Hashtable(100);
                                        nodeStreamInfo.Add(nodeID, streamInfoList);
                                    }
                                    else
                                    {
                                        streamInfoList = (Hashtable)nodeStreamInfo[nodeID];
                                    }

                                    // The first row for a node/stream pair wins; for the ordered
                                    // variants that is the row with the lowest report order.
                                    if (!streamInfoList.ContainsKey(streamID))
                                    {
                                        streamInfoList.Add(streamID, row);
                                    }
                                }
                            }
                        }
                        else if (queryName == "PrGasStream") //used to generate classification individual stream(s) scheme element.
                        {
                            nodeGasStreamInfo.Clear();

                            DataTable dt = dataSet.Tables[queryName];

                            foreach (DataRow row in dt.Rows)
                            {
                                if ((row.IsNull(3) == false) && (row.IsNull(2) == false))
                                {
                                    Hashtable streamInfoList;
                                    // PrGasStream has ModelID in column 2, used here as the node
                                    // key, so IsStreamGas expects the node ID to be a model ID.
                                    int nodeID = (int)row[2];
                                    int streamID = (int)row[3];

                                    if (!nodeGasStreamInfo.ContainsKey(nodeID))
                                    {
                                        streamInfoList = new Hashtable(100);
                                        nodeGasStreamInfo.Add(nodeID, streamInfoList);
                                    }
                                    else
                                    {
                                        streamInfoList = (Hashtable)nodeGasStreamInfo[nodeID];
                                    }

                                    if (!streamInfoList.ContainsKey(streamID))
                                    {
                                        // Only the key matters here; IsStreamGas tests presence,
                                        // the stored value is never read.
                                        streamInfoList.Add(streamID, streamID);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retValue;
        }

        #region Public Global Stream Type Methods
        public int GetGlobalStreamID(int nodeID, int streamID)
        {
            lock (this)
            {
                // Only model nodes have entries in globalStreamLookup; any other node, or a stream
                // with no match, returns the stream ID unchanged, e.g. (node 5, stream 12) with no
                // entry gives 12.
                if (solutionInfo.IsModelID(solutionID, nodeID))
                {
                    //return the globalStreamID
                    MultipleIntegerKey key = new MultipleIntegerKey(2);
                    key.SetValue(0, nodeID);
                    key.SetValue(1, streamID);

                    Object val = globalStreamLookup[key];
                    if (val != null)
                    {
                        return (int)val;
                    }
                    else
                    {
                        return streamID;
                    }
                }
                else
                {
                    return streamID;
                }
            }

        }

        #endregion

        #region DataSource Filtering Methods
        /// <summary>
        /// Should be called if the DataSource Table is limited to a single node.
        /// </summary>
        /// <param name="queryName">The name of the Query.  "PrStream" is used by default.</param>
        /// <param name="nodeID">The Node to limit the table to.  Or -1 for the current node.</param>
        /// <param name="extraFilter">a SQL Filter string to be appended to internal filter.</param>
        public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
        {
            lock (this)
            {
                if (queryName == null)
                    queryName = "PrStream";

                // The base call runs first so that dataSet already holds queryName before it is
                // read below.
                base.DoNodeFiltering(queryName, nodeID, extraFilter);

                lock (dataSet)
                {
                    // An unknown queryName still returns null below, after the base filtering has
                    // run.
                    DataTable nodeEqpInfo = dataSet.Tables[queryName];

                    if (queryName == "PrStream" || queryName == "PrStreamOrderBy" || queryName == "PrStreamUserDefinedOrderBy")
                    {
                        DataRow[] rows;
                        // extraFilter is appended verbatim into the DataTable.Select expression
                        // with AND, so it must be a valid DataColumn expression on its own.
                        if (extraFilter == null)
                            rows = nodeEqpInfo.Select("NodeID=" + nodeID);
                        else
                            rows = nodeEqpInfo.Select("NodeID=" + nodeID + " AND " + extraFilter);

                        // streamInfoList holds only the rows of the last node filtered; the
                        // single-argument getters always answer for that node, and return their
                        // defaults until this method has been called.
                        streamInfoList.Clear();

                        //go through the returned rows and collect them for later use (such as GetStreamName and GetStreamDescription).
                        foreach (DataRow row in rows)
                        {
                            if (row.IsNull(3) == false)
                            {
                                int streamID = (int)row[3];
                                // With a duplicate stream ID in the filtered rows the first row is
                                // kept, while the full row array is still returned.
                                if (!streamInfoList.ContainsKey(streamID))
                                {
                                    streamInfoList.Add(streamID, row);
                                }
                            }
                        }

                        return rows;

                    }
                    return null;
                }
            }
        }
        #endregion

        #region Inherited Public Members
        /// <summary>Indicates the number of additional datasources to support.  StreamFilter doesn't support this property.</summary>
        public override int DataSourceRefCount { get { return 0; } }

        /// <summary>Indicates the Type of a DataSourceRef.  This Filter doesn't use DataSourceReferences.</summary>
        /// <param name="index"></param>
        public override System.Type GetDataSourceRefType(int index) { return null; }

        /// <summary>
        /// Used to set a DataSourceRef to the specified index.
        /// </summary>
        /// <param name="index">The Index of the DataSourceRef to set.</param>
        /// <param name="dataSourceRef">A PimsDataSource that will be cast into a valid DataSource Type for a specific filter.</param>
        public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
        {
            throw new ArgumentException(Strings.NoDataSourceRefIsNeeded);
        }
        #endregion

        #region Public Access Methods
        /// <summary>
        /// Gets the Stream Tag Name per the input information
        /// </summary>
        /// <param name="streamID">StreamID</param>
        /// <returns>Stream Tag name or "" if it cannot be determined</returns>
        /// <exception cref="System.Exception">If Database error is encountered.</exception>
        public string GetStreamName(int streamID)
        {
            lock (this)
            {
                if (!streamInfoList.ContainsKey(streamID))
                {
                    return "";
                }

                DataRow row = (DataRow)streamInfoList[streamID];
                if (row.IsNull(7))
                {
                    throw (new System.Exception(Strings.DatabaseError));
                }

                return (string)row[7];
            }
        }

        //STEPWISE
        /// <summary>
        /// Gets the Stream Tag Name per the input information
        /// </summary>
        /// <param name="nodeID">NodeID</param>
        /// <param name="streamID">StreamID</param>
        /// <returns>Stream Tag name or "" if it cannot be determined</returns>
        /// <exception cref="System.Exception">If Database error is encountered.</exception>
        public string GetStreamName(int nodeID, int streamID)
        {
            lock (this)
            {
                if (!nodeStreamInfo.ContainsKey(nodeID))
                {
                    return "";
                }

                Hashtable streamInfo = (Hashtable)nodeStreamInfo[nodeID];

                if (!streamInfo.ContainsKey(streamID))
                {
                    return "";
                }

                DataRow row = (DataRow)streamInfo[streamID];

                if (row.IsNull(7))
                {
                    throw (new System.Exception(Strings.DatabaseError));
                }

                return (string)row[7];
            }
        }

        /// <summary>
        /// Gets the Stream Description per the input information
        /// </summary>
        /// <param name="streamID">StreamID</param>
        /// <returns>Stream Description or "" if it cannot be determined</returns>
        public string GetStreamDescription(int streamID)
        {
            lock (this)
            {
                if (!streamInfoList.ContainsKey(streamID))
                {
                    return "";
                }

                DataRow row = (DataRow)streamInfoList[streamID];
                if (row.IsNull(5))
                {
                    return "";
                }

                return (string)row[5];
            }
        }

        /// <summary>
        /// Gets the Stream Description per the input information
        /// </summary>
        /// <param name="nodeID">NodeID</param>
        /// <param name="streamID">StreamID</param>
        /// <returns>Stream Description or "" if it cannot be determined</returns>
        public string GetStreamDescription(int nodeID, int streamID)
        {
            lock (this)
            {
                if (!nodeStreamInfo.ContainsKey(nodeID))
                {
                    return "";
                }

                Hashtable streamInfo = (Hashtable)nodeStreamInfo[nodeID];

                if (!streamInfo.ContainsKey(streamID))
                {
                    return "";
                }

                DataRow row = (DataRow)streamInfo[streamID];
                if (row.IsNull(5))
                {
                    return "";
                }

                return (string)row[5];
            }
        }

        /// <summary>
        /// returns the report order for the stream in the specified node.
        /// </summary>
        /// <param name="streamID">The StreamID to lookup.</param>
        /// <returns>The report order, or 0 if it cannot be found.</returns>
        /// <exception cref="System.Exception">If Database error is encountered.</exception>
        public int GetReportOrder(int streamID)
        {
            lock (this)
            {
                if (!streamInfoList.ContainsKey(streamID))
                {
                    return 0;
                }

                DataRow row = (DataRow)streamInfoList[streamID];
                if (row.IsNull(6))
                {
                    throw (new System.Exception(Strings.DatabaseError));
                }

                // ReportOrder is read as a short, so the column must come back as a 16-bit integer
                // or this cast throws.
                return (short)row[6];
            }
        }

        /// <summary>
        /// Return true if the stream is a dummy stream.
        /// </summary>
        /// <param name="streamID">the StreamID to check</param>
        /// <returns>true if the stream is a dummy stream.</returns>
        /// <exception cref="System.Exception">If Database error is encountered.</exception>
        public bool IsDummyStream(int streamID)
        {
            lock (this)
            {
                if (!streamInfoList.ContainsKey(streamID))
                {
                    // A stream not found in the current node list is treated as a dummy, so
                    // callers skip unknown streams rather than report them.
                    return true;
                }

                DataRow row = (DataRow)streamInfoList[streamID];
                if (row.IsNull(9))
                {
                    throw (new System.Exception(Strings.DatabaseError));
                }

                // Only a flag value of exactly 1 counts as dummy; any other non-null value is a
                // real stream.
                short dummyFlag = (short)row[9];
                if (dummyFlag == 1)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Return true if the stream is a dummy stream.
        /// </summary>
        /// <param name="nodeID">NodeID</param>
        /// <param name="streamID">the StreamID to check</param>
        /// <returns>true if the stream is a dummy stream.</returns>
        /// <exception cref="System.Exception">If Database error is encountered.</exception>
        public bool IsDummyStream(int nodeID, int streamID)
        {
            lock (this)
            {
                if (!nodeStreamInfo.ContainsKey(nodeID))
                {
                    // A missing node or stream counts as a dummy, matching the single-argument
                    // overload.
                    return true;
                }

                Hashtable streamInfo = (Hashtable)nodeStreamInfo[nodeID];

                if (!streamInfo.ContainsKey(streamID))
                {
                    return true;
                }

                DataRow row = (DataRow)streamInfo[streamID];
                if (row.IsNull(9))
                {
                    throw (new System.Exception(Strings.DatabaseError));
                }

                short dummyFlag = (short)row[9];
                if (dummyFlag == 1)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion
        #region Public Access Member Internal Use Methods
        /// <summary>Used specifically for the combined description mode.  Use GetStreamName() and GetStreamDescription() instead.<br/><b>For Internal Use Only.</b></summary>
        internal bool GetStreamInfo(DataRow row, ref int streamID, ref string streamName, ref string streamDesc, ref int dummyFlag)
        {
            lock (this)
            {
                // Tag, ReportTag and DummyFlag must be present; Description may be null and then
                // becomes "". When false is returned the ref arguments are left unchanged.
                if (!row.IsNull(3) && !row.IsNull(7) && !row.IsNull(9))
                {
                    streamID = (int)row[3];
                    streamName = (string)row[7];
                    if (!row.IsNull(5))
                    {
                        streamDesc = (string)row[5];
                    }
                    else
                        streamDesc = "";

                    dummyFlag = (short)row[9];

                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Used internally to set the primary key.<br/><b>For Internal Use Only.</b>
        /// </summary>
        internal bool SetPrimaryKeyForSpanningSpecBlend(bool unSet)
        {
            lock (this)
            {
                lock (dataSet)
                {

                    DataTable dt = dataSet.Tables["PrStream"];

                    //for performance
                    //primary key so we can use Find rather than Select
                    try
                    {
                        if (unSet == false)
                        {
                            // NodeID plus StreamID makes the key that GetStreamRowData passes to
                            // Rows.Find.
                            DataColumn[] dcs = new DataColumn[2]; ;
                            dcs[0] = dt.Columns["NodeID"];
                            dcs[1] = dt.Columns["StreamID"];
                            // Setting the key throws if the loaded rows contain a duplicate
                            // node/stream pair or nulls in those columns; that case is reported as
                            // false and the table keeps no key.
                            dt.PrimaryKey = dcs;
                        }
                        else
                            dt.PrimaryKey = null;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        ///  This function only works if the SetPrimaryKeyForSpanningSpecBlend() has been called first.
        /// </summary>
        internal bool GetStreamRowData(int nodeID, int streamID, ref string name, ref string description)
        {
            lock (this)
            {
                lock (dataSet)
                {

                    DataTable dt = dataSet.Tables["PrStream"];

                    // The key values must be in the same order as the primary key set by
                    // SetPrimaryKeyForSpanningSpecBlend: NodeID first, then StreamID.
                    object[] key = new object[2];
                    key[0] = nodeID;
                    key[1] = streamID;

                    // Rows.Find throws when the table has no primary key, so calling this before
                    // SetPrimaryKeyForSpanningSpecBlend(false), or after unsetting it, fails.
                    DataRow row = dt.Rows.Find(key);

                    // A row without a ReportTag counts as not found, and name and description are
                    // then left unchanged.
                    if ((row != null) && (row.IsNull(7) == false))
                    {
                        name = (string)row[7];
                        if (row.IsNull(5))
                        {
                            description = "";
                        }
                        else
                        {
                            description = (string)row[5];
                        }

                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true if the stream of the specified node is a gas stream.<br/><b>For Internal Use Only.</b>
        /// </summary>
        internal bool IsStreamGas(int nodeID, int streamID)
        {
            lock (this)
            {
                // Gas membership is only known after DoQuery("PrGasStream") has run; before that
                // every stream reports false.
                if (nodeGasStreamInfo.ContainsKey(nodeID))
                {
                    Hashtable streamInfo = (Hashtable)nodeGasStreamInfo[nodeID];
                    if (streamInfo.ContainsKey(streamID))
                        return true;
                }
                return false;
            }
        }

        #endregion
    }

}
