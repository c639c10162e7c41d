using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace PimsReporting
{
    /// <summary>
    /// Data source for alternate streams.  Alternate streams can duplicate in terms of multiple
    /// streams pointing to the same alternate stream.  For that reason, this only stores the
    /// alternate stream records where the node's are the same.
    /// </summary>
    public class AlternateStreamDataSrc : PimsDataSource
    {
        /// <summary>
        /// Keys are (NodeID, StreamID) pairs, and each value is the AlternateStreamID found on the
        /// same node.
        /// </summary>
        protected MultiIntHashtable localModelAltStreamMap = new MultiIntHashtable(2);

        public AlternateStreamDataSrc(List<PimsSolutionInfo> solutionInfos, Int32 solutionID, Int32 caseID)
            : base(solutionInfos, solutionID, caseID)
        {
        }

        /// <summary>
        /// This has no dependency on reference data sources.
        /// </summary>
        public override int DataSourceRefCount
        {
            // Zero means no reference data source has to be loaded before this one.
            get { return 0; }
        }
        /// <summary>
        /// This has no dependency on reference data sources.
        /// </summary>
        public override Type GetDataSourceRefType(int index)
        {
            return null;
        }
        /// <summary>
        /// Return the query string for the datasource 
        /// </summary>
        protected override string GetQueryString(string queryName)
        {
            // Only PrAlternateStream has a query. The two "?" placeholders are bound positionally,
            // with SolutionID first and CaseID second.
            StringBuilder queryString = new StringBuilder(160);
            if (queryName == "PrAlternateStream")
            {
                // The column order fixes the indexes read later: 2 = NodeID, 3 = StreamID, 5 =
                // AlternateStreamID. Reordering the SELECT breaks those reads.
                queryString.Append("SELECT SolutionID, CaseID, NodeID, StreamID, AlternateNodeID, AlternateStreamID");
                queryString.Append(" FROM PrAlternateStream ");
                queryString.Append(" WHERE SolutionID=? AND CaseID=?");
            }
            else
            {
                return null;
            }
            return queryString.ToString();
        }
        /// <summary>
        /// Performs a query based on the specified query name
        /// </summary>
        public override bool DoQuery(string queryName)
        {
            // The lock serialises the cache check, the fill and the map rebuild, so two threads
            // cannot fill or rebuild the map at the same time.
            lock (this)
            {
                Int32 nodeID, streamID, altStreamID;

                // If this query has already been done, then just return.
                if (hasBeenQueriedList.ContainsKey(queryName))
                {
                    return true;
                }

                // Fill up dataset
                bool fillResult = base.DoQuery(queryName);

                // Create lookup tables
                if (fillResult)
                {
                    if (queryName == "PrAlternateStream")
                    {
                        // The map is cleared before it is rebuilt, so it only ever reflects the
                        // most recent fill of this table.
                        this.localModelAltStreamMap.Clear();

                        lock (dataSet)
                        {
                            // Only rows whose alternate lies on the same node as the stream are
                            // kept. Rows that point to a stream on another node never enter the
                            // map.
                            DataRow[] rowArr = dataSet.Tables[queryName].Select("NodeID=AlternateNodeID");
                            foreach (DataRow row in rowArr)
                            {
                                // A row with a null node, stream or alternate stream is skipped
                                // rather than stored with a partial key.
                                if (!row.IsNull(2) && !row.IsNull(3) && !row.IsNull(5))
                                {
                                    nodeID = (int)row[2];
                                    streamID = (int)row[3];
                                    altStreamID = (int)row[5];
                                    MultipleIntegerKey key = new MultipleIntegerKey(2);
                                    key.SetValue(0, nodeID);
                                    key.SetValue(1, streamID);
                                    localModelAltStreamMap.Add(key, altStreamID);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A successful fill for any other query name still reports false, because
                        // this source builds lookups only for PrAlternateStream.
                        return false;
                    }
                }
                return fillResult;
            }
        }

        /// <summary>
        /// Return the alternate stream ID for the specified node/stream in this model
        /// </summary>
        internal bool GetLocalAlternateStreamID(Int32 nodeID, Int32 streamID, ref Int32 altStreamID)
        {
            lock (this)
            {
                // The key is built in the same (node, stream) order used when filling the map.
                // Swapping the order would miss every entry.
                MultipleIntegerKey localKey = new MultipleIntegerKey(2);
                localKey.SetValue(0, nodeID);
                localKey.SetValue(1, streamID);
                Object localAlt = null;

                localAlt = localModelAltStreamMap[localKey];

                // A null lookup covers both an unknown pair and a map that has not been filled
                // yet. In that case altStreamID is left unchanged.
                if (localAlt == null)
                {
                    return false;
                }
                else
                {
                    altStreamID = (int)localAlt;
                    return true;
                }
            }
        }
    }
}
