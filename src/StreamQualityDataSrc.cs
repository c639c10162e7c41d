using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace PimsReporting
{
    /// <summary>
    /// Stream quality values per node, stream, quality and period, and the quality definitions
    /// (tags) of each model. Stream names come from the referenced StreamDataSrc.
    /// </summary>
    public class StreamQualityDataSrc : PimsDataSource
    {
        /// <summary>Slot 0: StreamDataSrc.</summary>
        protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[1];

        /// <summary>The quality tag that marks specific gravity.</summary>
        private const string SpgTag = "SPG";

        // (NodeID, StreamID, QualityID, PeriodID) -> DataRow, one table per query name.
        private MultiIntHashtable qualityValueMap = new MultiIntHashtable(4);
        private MultiIntHashtable completeQualityValueMap = new MultiIntHashtable(4);
        // ModelID -> Hashtable of QualityID -> ReportTag.
        private Hashtable modelQualityTags = new Hashtable(20);
        private int spgID = -1;

        public StreamQualityDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
            : base(solutionInfos, solutionID, caseID)
        {
        }

        #region IPimsDataSource
        public override int DataSourceRefCount
        {
            get { return dataSrcRefList.Length; }
        }

        public override Type GetDataSourceRefType(int index)
        {
            if (index == 0)
                return typeof(StreamDataSrc);
            return null;
        }

        public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
        {
            lock (this)
            {
                if (index >= dataSrcRefList.Length)
                {
                    throw new ArgumentException(Strings.IndexIsOutOfBounds);
                }
                dataSrcRefList[index] = dataSourceRef;
            }
        }
        #endregion

        /// <summary>
        /// "PrStreamQuality" holds every stream quality row; "PrStreamQuality2" only the recursed
        /// ones (with an initial value), in quality report order; "PrQuality" the quality tags.
        /// Each binds SolutionID then CaseID.
        /// </summary>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder query = new StringBuilder(400);
            if (queryName == "PrStreamQuality")
            {
                query.Append("SELECT SolutionID, CaseID, NodeID, PeriodID, StreamID, QualityID, Value, InitialValue, OriginID");
                query.Append(" FROM PrStreamQuality");
                query.Append(" WHERE SolutionID=? AND CaseID=?");
                query.Append(" ORDER BY NodeID, PeriodID, StreamID, QualityID");
            }
            else if (queryName == "PrStreamQuality2")
            {
                query.Append("SELECT PrStreamQuality.SolutionID, PrStreamQuality.CaseID, PrStreamQuality.NodeID, PrStreamQuality.PeriodID,");
                query.Append(" PrStreamQuality.StreamID, PrStreamQuality.QualityID, PrStreamQuality.Value, PrStreamQuality.InitialValue");
                query.Append(" FROM PrStreamQuality, PrQuality");
                query.Append(" WHERE PrStreamQuality.SolutionID=PrQuality.SolutionID AND PrStreamQuality.CaseID=PrQuality.CaseID AND");
                query.Append(" PrStreamQuality.NodeID=PrQuality.ModelID AND PrStreamQuality.QualityID=PrQuality.QualityID AND");
                query.Append(" PrStreamQuality.InitialValue IS NOT NULL AND");
                query.Append(" PrStreamQuality.SolutionID=? AND PrStreamQuality.CaseID=?");
                query.Append(" ORDER BY PrQuality.ReportOrder, PrStreamQuality.QualityID, PrStreamQuality.StreamID, PrStreamQuality.PeriodID");
            }
            else if (queryName == "PrQuality")
            {
                query.Append("SELECT SolutionID, CaseID, ModelID, QualityID, ReportTag");
                query.Append(" FROM PrQuality");
                query.Append(" WHERE SolutionID=? AND CaseID=?");
                query.Append(" ORDER BY ReportOrder");
            }
            else
            {
                return null;
            }
            return query.ToString();
        }

        /// <summary>
        /// The stream quality queries load the streams and the quality tags first, then build
        /// their value lookup.
        /// </summary>
        public override bool DoQuery(string queryName)
        {
            lock (this)
            {
                if (hasBeenQueriedList.ContainsKey(queryName))
                    return true;

                bool retVal;
                if (queryName == "PrStreamQuality" || queryName == "PrStreamQuality2")
                {
                    if (dataSrcRefList[0] == null)
                    {
                        throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamDataSrc"));
                    }
                    retVal = dataSrcRefList[0].DoQuery("PrStream");
                    if (!retVal)
                        return retVal;
                    retVal = DoQuery("PrQuality");
                    if (!retVal)
                        return retVal;
                }

                retVal = base.DoQuery(queryName);
                if (!retVal)
                    return retVal;

                lock (dataSet)
                {
                    DataTable dt = dataSet.Tables[queryName];
                    if (queryName == "PrStreamQuality")
                    {
                        FillValueMap(dt, qualityValueMap);
                    }
                    else if (queryName == "PrStreamQuality2")
                    {
                        FillValueMap(dt, completeQualityValueMap);
                    }
                    else if (queryName == "PrQuality")
                    {
                        modelQualityTags.Clear();
                        spgID = -1;
                        foreach (DataRow row in dt.Rows)
                        {
                            if (row.IsNull("ModelID") || row.IsNull("QualityID") || row.IsNull("ReportTag"))
                                continue;
                            int modelID = (int)row["ModelID"];
                            int qualityID = (int)row["QualityID"];
                            string tag = (string)row["ReportTag"];

                            Hashtable tags = (Hashtable)modelQualityTags[modelID];
                            if (tags == null)
                            {
                                tags = new Hashtable(50);
                                modelQualityTags.Add(modelID, tags);
                            }
                            // The first row for a quality wins.
                            if (!tags.ContainsKey(qualityID))
                                tags.Add(qualityID, tag);

                            if (spgID == -1 && String.Compare(tag.Trim(), SpgTag, StringComparison.OrdinalIgnoreCase) == 0)
                                spgID = qualityID;
                        }
                    }
                }
                return retVal;
            }
        }

        // Rows with a null key column are left out; a repeated key keeps the last row.
        private static void FillValueMap(DataTable dt, MultiIntHashtable map)
        {
            map.Clear();
            foreach (DataRow row in dt.Rows)
            {
                if (row.IsNull("NodeID") || row.IsNull("StreamID") || row.IsNull("QualityID") || row.IsNull("PeriodID"))
                    continue;
                map.Add(ValueKey((int)row["NodeID"], (int)row["StreamID"], (int)row["QualityID"], (int)row["PeriodID"]), row);
            }
        }

        private static MultipleIntegerKey ValueKey(int nodeID, int streamID, int qualityID, int periodID)
        {
            MultipleIntegerKey key = new MultipleIntegerKey(4);
            key.SetValue(0, nodeID);
            key.SetValue(1, streamID);
            key.SetValue(2, qualityID);
            key.SetValue(3, periodID);
            return key;
        }

        // Found rows give Value and InitialValue with their null flags; a missing row sets
        // both flags and returns false.
        private static bool GetValues(MultiIntHashtable map, int nodeID, int streamID, int qualityID, int periodID,
            ref double value, ref bool valueIsNull, ref double initialValue, ref bool initialValueIsNull)
        {
            DataRow row = (DataRow)map[ValueKey(nodeID, streamID, qualityID, periodID)];
            if (row == null)
            {
                valueIsNull = true;
                initialValueIsNull = true;
                return false;
            }

            valueIsNull = row.IsNull("Value");
            if (!valueIsNull)
                value = (double)row["Value"];
            initialValueIsNull = row.IsNull("InitialValue");
            if (!initialValueIsNull)
                initialValue = (double)row["InitialValue"];
            return true;
        }

        /// <summary>
        /// Filters PrStreamQuality and PrStreamQuality2 by NodeID and PrQuality by ModelID;
        /// extraFilter is ANDed on. Null for any other or unloaded query.
        /// </summary>
        public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
        {
            lock (this)
            {
                base.DoNodeFiltering(queryName, nodeID, extraFilter);
                lock (dataSet)
                {
                    DataTable dt = dataSet.Tables[queryName];
                    string filter;
                    if (queryName == "PrStreamQuality" || queryName == "PrStreamQuality2")
                        filter = "NodeID=" + nodeID;
                    else if (queryName == "PrQuality")
                        filter = "ModelID=" + nodeID;
                    else
                        return null;
                    if (dt == null)
                        return null;
                    if (extraFilter != null)
                        filter += " AND " + extraFilter;
                    return dt.Select(filter);
                }
            }
        }

        /// <summary>
        /// The PrStreamQuality value (Value) and initial value (InitialValue) of a stream quality
        /// in a period. False when there is no such row; both null flags are then set.
        /// </summary>
        public bool GetQualityValue(int modelID, int streamID, int qualityID, int periodID,
            ref double value, ref bool valueIsNull, ref double initialValue, ref bool initialValueIsNull)
        {
            lock (this)
            {
                return GetValues(qualityValueMap, modelID, streamID, qualityID, periodID,
                    ref value, ref valueIsNull, ref initialValue, ref initialValueIsNull);
            }
        }

        /// <summary>
        /// As GetQualityValue, for the recursed qualities of PrStreamQuality2: value is the
        /// recursed value, initialValue the original one.
        /// </summary>
        public bool GetCompleteQualityValue(int modelID, int streamID, int qualityID, int periodID,
            ref double value, ref bool valueIsNull, ref double initialValue, ref bool initialValueIsNull)
        {
            lock (this)
            {
                return GetValues(completeQualityValueMap, modelID, streamID, qualityID, periodID,
                    ref value, ref valueIsNull, ref initialValue, ref initialValueIsNull);
            }
        }

        /// <summary>
        /// The quality ID tagged SPG (specific gravity) in PrQuality, or -1 when there is none.
        /// </summary>
        public int GetSPGID()
        {
            lock (this)
            {
                return spgID;
            }
        }

        /// <summary>
        /// Sets qualityIDTagMap to a new table of the model's QualityID -> GeneralProperty (tag
        /// as PropertyName); empty when the model has no tagged qualities.
        /// </summary>
        public void GetQualityIDTagMap(int modelID, ref Hashtable qualityIDTagMap)
        {
            lock (this)
            {
                qualityIDTagMap = new Hashtable(50);
                Hashtable tags = (Hashtable)modelQualityTags[modelID];
                if (tags == null)
                    return;
                foreach (DictionaryEntry entry in tags)
                {
                    GeneralProperty property = new GeneralProperty();
                    property.PropertyName = (string)entry.Value;
                    qualityIDTagMap.Add(entry.Key, property);
                }
            }
        }

        /// <summary>
        /// Reads a PrStreamQuality row: StreamID, QualityID, Value with its null flag, and
        /// OriginID (0 when null). False, with nothing set, when StreamID or QualityID is null.
        /// </summary>
        public bool GetStreamQualityRowData(DataRow row, ref int streamID, ref int qualityID,
            ref double value, ref bool valueIsNull, ref int originID)
        {
            lock (this)
            {
                if (row.IsNull("StreamID") || row.IsNull("QualityID"))
                    return false;

                streamID = (int)row["StreamID"];
                qualityID = (int)row["QualityID"];
                valueIsNull = row.IsNull("Value");
                if (!valueIsNull)
                    value = (double)row["Value"];
                originID = row.IsNull("OriginID") ? 0 : (short)row["OriginID"];
                return true;
            }
        }

        /// <summary>
        /// Sets list to a new list of the model's recursed (stream, quality) pairs from
        /// PrStreamQuality2, grouped by quality in report order. True when it is not empty.
        /// </summary>
        public bool GetRecursedStreamPropertyList(int modelID, ref ArrayList list)
        {
            lock (this)
            {
                list = new ArrayList(50);
                StreamDataSrc streamSrc = (StreamDataSrc)dataSrcRefList[0];
                Hashtable tags = (Hashtable)modelQualityTags[modelID];
                MultiIntHashtable seen = new MultiIntHashtable(2);
                lock (dataSet)
                {
                    DataTable dt = dataSet.Tables["PrStreamQuality2"];
                    if (dt == null || streamSrc == null)
                        return false;
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row.IsNull("NodeID") || row.IsNull("StreamID") || row.IsNull("QualityID") || (int)row["NodeID"] != modelID)
                            continue;
                        int streamID = (int)row["StreamID"];
                        int qualityID = (int)row["QualityID"];
                        MultipleIntegerKey key = new MultipleIntegerKey(2);
                        key.SetValue(0, streamID);
                        key.SetValue(1, qualityID);
                        if (seen.ContainsKey(key))
                            continue;
                        seen.Add(key, row);

                        StreamProperty property = new StreamProperty();
                        property.StreamID = streamID;
                        property.PropertyID = qualityID;
                        property.StreamName = streamSrc.GetStreamName(modelID, streamID);
                        property.PropertyName = (tags != null && tags.ContainsKey(qualityID)) ? (string)tags[qualityID] : "";
                        list.Add(property);
                    }
                }
                return list.Count > 0;
            }
        }

        /// <summary>
        /// Sets streamList to a new list of StreamIdentity for the streams with an SPG value in
        /// PrStreamQuality, one per stream ID (lowest node, earliest period). Sort option 1 orders
        /// them by ascending SPG; any other value by stream ID.
        /// </summary>
        public void GetSortedStreamList(int sortOption, ref ArrayList streamList)
        {
            lock (this)
            {
                streamList = new ArrayList(100);
                StreamDataSrc streamSrc = (StreamDataSrc)dataSrcRefList[0];
                List<KeyValuePair<double, StreamIdentity>> streams = new List<KeyValuePair<double, StreamIdentity>>();
                Hashtable seen = new Hashtable(100);
                lock (dataSet)
                {
                    DataTable dt = dataSet.Tables["PrStreamQuality"];
                    if (dt == null || streamSrc == null || spgID == -1)
                        return;
                    // The query orders rows by node and period, so the first row of a stream wins.
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row.IsNull("NodeID") || row.IsNull("StreamID") || row.IsNull("QualityID") || row.IsNull("Value")
                            || (int)row["QualityID"] != spgID)
                            continue;
                        int streamID = (int)row["StreamID"];
                        if (seen.ContainsKey(streamID))
                            continue;
                        seen.Add(streamID, streamID);

                        int nodeID = (int)row["NodeID"];
                        StreamIdentity stream = new StreamIdentity();
                        stream.ID = streamID;
                        stream.NodeID = nodeID;
                        stream.Name = streamSrc.GetStreamName(nodeID, streamID);
                        stream.Description = streamSrc.GetStreamDescription(nodeID, streamID);
                        streams.Add(new KeyValuePair<double, StreamIdentity>((double)row["Value"], stream));
                    }
                }

                streams.Sort(delegate(KeyValuePair<double, StreamIdentity> a, KeyValuePair<double, StreamIdentity> b)
                {
                    int order = (sortOption == 1) ? a.Key.CompareTo(b.Key) : 0;
                    return (order != 0) ? order : a.Value.ID.CompareTo(b.Value.ID);
                });
                foreach (KeyValuePair<double, StreamIdentity> entry in streams)
                    streamList.Add(entry.Value);
            }
        }
    }
}
