/*
 * Loads the PrAlternateUtility rows for one solution and case and builds an in-memory map from a
 * pair of IDs to an alternate utility ID. DoQuery fills the dataset through the base class and
 * then rebuilds the map. GetLocalAlternateUtilityID reads only that map, so
 * DoQuery("PrAlternateUtility") must succeed before any lookup can return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace PimsReporting
{
    /// <summary>
    /// Data source for alternate utilities
    /// </summary>
    public class AlternateUtilityDataSrc : PimsDataSource
    {
        /// <summary>
        /// The keys hold two integers: the row's ModelID column, then its UtilityID column.
        /// </summary>
        protected MultiIntHashtable localModelAltUtilityMap = new MultiIntHashtable(2);

        public AlternateUtilityDataSrc(List<PimsSolutionInfo> solutionInfos, Int32 solutionID, Int32 caseID)
            : base(solutionInfos, solutionID, caseID)
        {
        }

        /// <summary>
        /// This has no dependency on reference data sources.
        /// </summary>
        public override int DataSourceRefCount
        {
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
            StringBuilder queryString = new StringBuilder(160);
            if (queryName == "PrAlternateUtility")
            {
                // The column order matters, because DoQuery reads ModelID, UtilityID and
                // AlternateUtilityID by index as 2, 3 and 4.
                queryString.Append("SELECT SolutionID, CaseID, ModelID, UtilityID, AlternateUtilityID");
                queryString.Append(" FROM PrAlternateUtility ");
                queryString.Append(" WHERE SolutionID=? AND CaseID=?");
            }
            else
            {
                // Any query name other than PrAlternateUtility gets a null query string.
                return null;
            }
            return queryString.ToString();
        }
        /// <summary>
        /// Performs a query based on the specified query name
        /// </summary>
        public override bool DoQuery(string queryName)
        {
            lock (this)
            {
                Int32 nodeID, streamID, altStreamID;

                // If this query has already been done, then just return.
                if (hasBeenQueriedList.ContainsKey(queryName))
                {
                    // A name already recorded as queried returns true without refilling the
                    // dataset or rebuilding the map.
                    return true;
                }

                // Fill up dataset
                bool fillResult = base.DoQuery(queryName);

                // Create lookup tables
                if (fillResult)
                {
                    if (queryName == "PrAlternateUtility")
                    {
                        // The map is cleared before it is rebuilt, so it holds only rows from the
                        // latest fill.
                        this.localModelAltUtilityMap.Clear();

                        lock (dataSet)
                        {
                            DataTable tab = dataSet.Tables[queryName];
                            foreach (DataRow row in tab.Rows)
                            {
                                // Rows with a null in any of the three key or value columns are
                                // skipped, so a lookup for them returns false.
                                if (!row.IsNull(2) && !row.IsNull(3) && !row.IsNull(4))
                                {
                                    nodeID = (Int32)row[2];
                                    streamID = (Int32)row[3];
                                    altStreamID = (Int32)row[4];
                                    MultipleIntegerKey key = new MultipleIntegerKey(2);
                                    key.SetValue(0, nodeID);
                                    key.SetValue(1, streamID);
                                    localModelAltUtilityMap.Add(key, altStreamID);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For any other name, the base fill's success is overridden with false.
                        return false;
                    }
                }
                return fillResult;
            }
        }

        /// <summary>
        /// Return the alternate utility ID for the specified node/utility in this model
        /// </summary>
        internal bool GetLocalAlternateUtilityID(Int32 nodeID, Int32 utilityID, ref Int32 altUtilityID)
        {
            MultipleIntegerKey localKey = new MultipleIntegerKey(2);
            localKey.SetValue(0, nodeID);
            localKey.SetValue(1, utilityID);
            Object localAlt = null;

            // A null from the map is treated as "no alternate"; on that path altUtilityID is left
            // unchanged.
            localAlt = localModelAltUtilityMap[localKey];


            if (localAlt == null)
            {
                return false;
            }
            else
            {
                // The ref argument is written only on this success path.
                altUtilityID = (Int32)localAlt;
                return true;
            }
        }
    }
}
