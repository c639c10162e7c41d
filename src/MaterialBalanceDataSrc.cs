/*
 * Supplies material balance data for two table reports: an across report that shows inventory,
 * purchases, transfers, production, consumption and sales per stream and period, and a summary of
 * streams flagged out of balance. Seven helper data sources are attached by slot through
 * SetDataSourceRef. DoQuery queries each helper in slot order, then this source's own table, and
 * for the material balance query it refills two lookup maps. GetTableDataList picks a builder from
 * the report type and section name, and the builders read those maps, the helpers and rows from
 * DoNodeFiltering. The query, filter and report methods lock the instance, and their nested calls
 * rely on that lock being reentrant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
namespace PimsReporting
{
    /// <summary>
    /// This class overwrites PimsTableReportDataSrc and provides data sources for pims material balance report  
    /// After the DataSource is created, call DoNodeFiltering() to get the data related to one process node.
    /// </summary>
    public class MaterialBalanceDataSrc : PimsTableReportDataSrc
    {
        /// <summary>
        /// Period IDs in the order PeriodID returns them for indices 0 to PeriodNumber-1. Every
        /// report column loop walks this array, so column i belongs to periodIDs[i] and to
        /// PeriodDays and PeriodDescription index i.
        /// </summary>
        protected int[] periodIDs;

        /// <summary>
        /// Maps a three-part key (period, model, stream) to the first PrMaterialBalance DataRow
        /// seen for it, which under the ReportOrder sort is the earliest-ordered one.
        /// GetMaterialBalanceData reads from it, and only DoQuery("PrMaterialBalance") fills it.
        /// </summary>
        private MultiIntHashtable periodModelStreamMap = new MultiIntHashtable(3);
        /// <summary>
        /// Maps a two-part key (period, model) to an ArrayList of StreamIdentity entries in
        /// ReportOrder. GetMaterialBalanceStreamList hands these lists out, and the across report
        /// uses one of them as its row order.
        /// </summary>
        private MultiIntHashtable periodModelStreamListMap = new MultiIntHashtable(2);
        /// <summary>
        /// Helper sources by slot: 0 ProcessSubmodelDataSrc, 1 UnitOfMeasureInfo, 2
        /// MaterialPurchaseSaleDataSrc, 3 SpecificationBlendDataSrc, 4 TransferDataSrc, 5
        /// InventoryDataSrc, 6 StreamQualityDataSrc. The across builder casts each slot to that
        /// type. The array's runtime element type is PimsDataSource, so storing an IPimsDataSource
        /// that is not a PimsDataSource throws ArrayTypeMismatchException.
        /// </summary>
        protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[7];
        
        /// <summary>
        /// Initialize the PimsTableReportDataSrc class object
        /// </summary>
        /// <param name="solutionInfos">A list of PimsSolutionInfo class objects that contain the necessary 
        /// data to pull from Pims database</param>
        /// <param name="solutionID">a solutionID to this case data</param>
        /// <param name="caseID">a caseID to this case data</param>
        public MaterialBalanceDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
            :base(solutionInfos,solutionID,caseID)
        {
            // Only the first PimsSolutionInfo sizes and fills periodIDs, and an empty list throws
            // ArgumentOutOfRangeException after the base constructor has run. A case with zero
            // periods yields an empty array; the across report then finds no stream list and
            // returns an empty table list.
            PimsSolutionInfo solutionInfo = solutionInfos[0];
            int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
            periodIDs = new int[periodCount];
            for (int i=0; i< periodCount; i++)
            {
                periodIDs[i] = solutionInfo.PeriodID(solutionID, caseID, i);
            }
            
        }

        /// <summary>
        /// Reports the number of helper slots, seven. A caller can walk slots 0 to 6, ask
        /// GetDataSourceRefType for each type and pass a matching source to SetDataSourceRef.
        /// </summary>
        public override int DataSourceRefCount
        {
            get 
            {
                return dataSrcRefList.Length;
            }
        }

        /// <summary>
        /// Tells a caller which type belongs in each helper slot. These slot numbers must stay in
        /// step with the casts in GetAcrossMaterialBalanceTables and with the null checks and query
        /// names in DoQuery.
        /// </summary>
        public override Type GetDataSourceRefType(int index)
        {
            if (index == 0)
            {
                return typeof(ProcessSubmodelDataSrc);
            }
            else if(index==1)
            {
                return typeof(UnitOfMeasureInfo);
            }
            else if (index == 2)
            {
                return typeof(MaterialPurchaseSaleDataSrc);
            }
            else if (index == 3)
            {
                return typeof(SpecificationBlendDataSrc);
            }
            else if (index == 4)
            {
                return typeof(TransferDataSrc);
            }
            else if (index == 5)
            {
                return typeof(InventoryDataSrc);
            }
            else if (index == 6)
            {
                return typeof(StreamQualityDataSrc);
            }
            // Any index outside 0 to 6, negative ones included, has no slot and yields null.
            return null;
        }

        /// <summary>
        /// Stores a helper under the instance lock, so a slot cannot change while DoQuery or a
        /// report builder, which take the same lock, is reading the slots. Replacing a slot does
        /// not touch hasBeenQueriedList, so a query already recorded as run is not rerun against
        /// the new helper.
        /// </summary>
        public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
        {
            lock (this)
            {
                // Only the upper bound is tested. A negative index passes this check, and the
                // array store below then throws IndexOutOfRangeException instead of
                // ArgumentException.
                if (index >= dataSrcRefList.Length)
                {
                    throw new ArgumentException(Strings.IndexIsOutOfBounds);
                }
                dataSrcRefList[index] = dataSourceRef;
            }
        }

        /// <summary>
        /// Returns the SQL text for this source's two tables, or null for any other name. Callers
        /// read result columns by position, so the SELECT column order is a contract with DoQuery,
        /// GetSummaryOutOfBalanceTables, GetMaterialBalanceData and the across report.
        /// </summary>
        protected override string GetQueryString(string queryName)
        {
            // "PrMaterialBalance" table is used by both across and summary report.
            StringBuilder strB = new StringBuilder(800);
            if (queryName=="PrMaterialBalance")
            {
                // Column positions read elsewhere: 2 PeriodID, 3 ModelID, 4 StreamID, 5 Activity,
                // 6 Slack, 7 MarginalValue, 8 VWBasisID, 9 OutofBalanceFlag, 10 stream ReportTag,
                // 11 stream Description, 12 VWBasisConverted. Adding or moving a column shifts
                // every index used in DoQuery, GetSummaryOutOfBalanceTables and
                // GetMaterialBalanceData.
                strB.Append("SELECT PrMaterialBalance.SolutionID, PrMaterialBalance.CaseID, PrMaterialBalance.PeriodID,");
                strB.Append(" PrMaterialBalance.ModelID, PrMaterialBalance.StreamID, PrMaterialBalance.Activity,");
                strB.Append(" PrMaterialBalance.Slack, PrMaterialBalance.MarginalValue, PrMaterialBalance.VWBasisID,");
                strB.Append(" PrMaterialBalance.OutofBalanceFlag, PrStream.ReportTag, PrStream.Description, PrMaterialBalance.VWBasisConverted FROM");
                strB.Append(" PrMaterialBalance, PrStream");
                strB.Append(" WHERE PrMaterialBalance.SolutionID=PrStream.SolutionID AND");
                // The ModelID=NodeID join ties each balance row to the stream defined on the same
                // node. A balance row with no matching PrStream row is dropped by the join and
                // never reaches the maps.
                strB.Append(" PrMaterialBalance.CaseID=PrStream.CaseID AND PrMaterialBalance.ModelID=PrStream.NodeID AND");
                strB.Append(" PrMaterialBalance.StreamID=PrStream.StreamID AND");
                // Two positional ? parameters, solution ID then case ID, must be bound in that
                // order by whatever runs this SQL.
                strB.Append(" PrMaterialBalance.SolutionID=? AND PrMaterialBalance.CaseID=?");
                // DoQuery's maps depend on this sort: the first row per key wins, and the
                // per-period stream lists come out in report order.
                strB.Append(" ORDER BY PrStream.ReportOrder");
            }
            else if (queryName == "PrOpenInventoryQuality")
            {
                // Column positions: 2 NodeID, 3 StreamID, 4 QualityID, 5 quality ReportTag, 6
                // stream ReportTag, 7 stream Description, 8 Value; the across report reads the
                // quality value at position 8. No ORDER BY is given, so row order is whatever the
                // database returns.
                strB.Append("SELECT PrOpenInventoryQuality.SolutionID, PrOpenInventoryQuality.CaseID,");
                strB.Append(" PrOpenInventoryQuality.NodeID, PrOpenInventoryQuality.StreamID, PrOpenInventoryQuality.QualityID,");
                strB.Append(" PrQuality.ReportTag, PrStream.ReportTag, PrStream.Description, PrOpenInventoryQuality.Value FROM");
                strB.Append(" PrOpenInventoryQuality, PrStream, PrQuality");
                strB.Append(" WHERE PrOpenInventoryQuality.SolutionID=PrStream.SolutionID AND");
                strB.Append(" PrOpenInventoryQuality.SolutionID=PrQuality.SolutionID AND PrOpenInventoryQuality.CaseID=PrStream.CaseID AND");
                strB.Append(" PrOpenInventoryQuality.CaseID=PrQuality.CaseID AND PrOpenInventoryQuality.NodeID=PrStream.NodeID AND");
                strB.Append(" PrOpenInventoryQuality.NodeID=PrQuality.ModelID AND PrOpenInventoryQuality.StreamID=PrStream.StreamID AND");
                strB.Append(" PrOpenInventoryQuality.QualityID=PrQuality.QualityID AND ");
                strB.Append(" PrOpenInventoryQuality.SolutionID=? AND PrOpenInventoryQuality.CaseID=?");
            }
            else
	        {
                // An unknown query name produces no SQL, and the StringBuilder is discarded.
                return null;
	        }
            return strB.ToString();
        }

        /// <summary>
        /// Runs a named query once per instance. Before that, every helper runs the queries this
        /// source depends on, in slot order 0 to 6. An empty slot throws; a helper query returning
        /// false makes this method return false at once, before this source's own query is tried.
        /// After a successful PrMaterialBalance query the two lookup maps are rebuilt, while
        /// PrOpenInventoryQuality only loads its table.
        /// </summary>
        public override bool DoQuery(string queryName)
        {
            lock (this)
            {
                // A name already recorded short-circuits the whole method: the helpers are not
                // asked again and the maps are not rebuilt. hasBeenQueriedList is not written
                // here, so recording a query as run is left to base.DoQuery.
                if (hasBeenQueriedList.ContainsKey(queryName))
                {
                    return true;
                }
                // Each slot is checked just before its own queries. A missing later slot is
                // therefore found only after the earlier helpers have already queried.
                if (dataSrcRefList[0] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "ProcessSubmodelDataSrc"));
                }
                // Slot 0 loads PrUnitOperationMaterial; slot 1 PrUnitOfMeasure, PrUOMType and
                // PrVTW; slot 2 PrPurchase and PrSale; slot 3 PrBlendQuantity and PrBlendRecipe;
                // slot 4 PrTransfer; slot 5 PrInventory; and slot 6 PrStreamQuality. The across
                // builder later reads through these helpers and expects their tables to be loaded.
                bool success = dataSrcRefList[0].DoQuery("PrUnitOperationMaterial");
                if (!success)
                {
                    return success;
                }
                if (dataSrcRefList[1] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "UnitOfMeasureDataSrc"));
                }
                success = dataSrcRefList[1].DoQuery("PrUnitOfMeasure");
                if (!success)
                {
                    return success;
                }
                success = dataSrcRefList[1].DoQuery("PrUOMType");
                if (!success)
                {
                    return success;
                }
                success = dataSrcRefList[1].DoQuery("PrVTW");
                if (!success)
                {
                    return success;
                }
                if (dataSrcRefList[2] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "MaterialPurchaseSaleDataSrc"));
                }
                success = dataSrcRefList[2].DoQuery("PrPurchase");
                if (!success)
                {
                    return success;
                }
                success = dataSrcRefList[2].DoQuery("PrSale");
                if (!success)
                {
                    return success;
                }
                if (dataSrcRefList[3] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "SpecificationBlendDataSrc"));
                }
                success = dataSrcRefList[3].DoQuery("PrBlendQuantity");
                if (!success)
                {
                    return success;
                }
                success = dataSrcRefList[3].DoQuery("PrBlendRecipe");
                if (!success)
                {
                    return success;
                }
                if (dataSrcRefList[4] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "TransferDataSrc"));
                }
                success = dataSrcRefList[4].DoQuery("PrTransfer");
                if (!success)
                {
                    return success;
                }
                if (dataSrcRefList[5] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "InventorySrc"));
                }
                success = dataSrcRefList[5].DoQuery("PrInventory");
                if (!success)
                {
                    return success;
                }
                if (dataSrcRefList[6] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamQualityDataSrc"));
                }
                success = dataSrcRefList[6].DoQuery("PrStreamQuality");
                if (!success)
                {
                    return success;
                }
                // This source's own table is loaded only after all eleven helper queries succeed.
                success = base.DoQuery(queryName);

                if (success)
                {
                    if (queryName == "PrMaterialBalance")
                    {
                        // Both maps are emptied before the rebuild, so they hold entries only from
                        // the current PrMaterialBalance table. The rebuild runs only when
                        // base.DoQuery reports success.
                        periodModelStreamMap.Clear();
                        periodModelStreamListMap.Clear();
                        // The DataSet lock taken here is the same one DoNodeFiltering holds while
                        // selecting from this table.
                        lock (dataSet)
                        {
                            //"PrMaterialBalance" table is ordered by PrStream.ReportOrder.
                            DataTable dataTable = dataSet.Tables[queryName];
                            foreach (DataRow row in dataTable.Rows)
                            {
                                // Rows missing PeriodID, ModelID, StreamID or ReportTag are
                                // skipped. Such streams are absent from both maps and from every
                                // report built from them.
                                if (!row.IsNull(2) && !row.IsNull(3) && !row.IsNull(4) && !row.IsNull(10))
                                {
                                    int periodId = (int)row[2];
                                    int modelId = (int)row[3];
                                    int streamId = (int)row[4];

                                    //"PrMaterialBalance" table has been ordered by PrStream.ReportOrder
                                    MultipleIntegerKey keyStreamList = new MultipleIntegerKey(3);
                                    // Key order is period, model, stream. For example, period 2,
                                    // model 0 and stream 57 form the entry that
                                    // GetMaterialBalanceData(2, 0, 57, ...) looks up.
                                    keyStreamList.SetValue(0, periodId);
                                    keyStreamList.SetValue(1, modelId);
                                    keyStreamList.SetValue(2, streamId);
                                    //since "PrMaterialBalance" table has been ordered by PrStream.ReportOrder, we use "Add" here instead of "Replace"
                                    if (!periodModelStreamMap.ContainsKey(keyStreamList))
                                    {
                                        // For a duplicate key the first row is kept, which the
                                        // ReportOrder sort makes the earliest-ordered one; later
                                        // duplicates are ignored by this map.
                                        periodModelStreamMap.Add(keyStreamList, row);
                                    }

                                    //"PrMaterialBalance" table has been ordered by PrStream.ReportOrder
                                    MultipleIntegerKey keyList = new MultipleIntegerKey(2);
                                    // The key (period, model) gathers all streams of one model in
                                    // one period into a single list.
                                    keyList.SetValue(0, periodId);
                                    keyList.SetValue(1, modelId);
                                    ArrayList streamList; 
                                    // The first row for a (period, model) pair creates its list,
                                    // and later rows append to it. Every qualifying row appends,
                                    // so a stream repeated under one period and model appears once
                                    // per row in the list, even though the three-part map keeps
                                    // only one.
                                    if (!periodModelStreamListMap.ContainsKey(keyList))
                                    {
                                        streamList = new ArrayList(100);
                                        periodModelStreamListMap.Add(keyList, streamList);
                                    }
                                    else
                                    {
                                        streamList = (ArrayList)periodModelStreamListMap[keyList];
                                    }
                                    // Each entry copies the stream's ID, ReportTag, description
                                    // and basis out of the row, so the list does not hold the
                                    // DataRow itself.
                                    StreamIdentity streamIdNameDescriptionInfo = new StreamIdentity();
                                    streamIdNameDescriptionInfo.ID = streamId;
                                    streamIdNameDescriptionInfo.Name = (string)row[10];
                                    if (!row.IsNull(11))
                                    {
                                        streamIdNameDescriptionInfo.Description = (string)row[11];
                                    }
                                    else
                                    {
                                        // A missing description becomes an empty string, so report
                                        // cells never get null text from this field.
                                        streamIdNameDescriptionInfo.Description = "";
                                    }
                                    if (!row.IsNull(8))
                                    {
                                        streamIdNameDescriptionInfo.VWBasisID = (short)row[8];
                                    }
                                    // Period Summary is on weight basis, using weight basis to initialize the value
                                    // then later it will be replaced by the correct value.
                                    else
                                    {
                                        // The across report compares value bases against this
                                        // basis. It therefore decides whether each cell is
                                        // converted, and in which direction.
                                        streamIdNameDescriptionInfo.VWBasisID = 1;
                                    }
                                    // This list is shared by reference with every later caller of
                                    // GetMaterialBalanceStreamList.
                                    streamList.Add(streamIdNameDescriptionInfo);
                                }
                            } 
                        }
                    }
                    else
                    {
                        // Only the material balance query builds maps. Any other table is
                        // loaded as it is.
                        return success;
                    }
                }
                // False here means a helper query or this source's own query failed. True covers
                // both a fresh query and one already recorded as run.
                return success;
            }
        }


        /// <summary>
        /// Since all the rows with the same value in the node column are grouped together, 
        /// we can really speed up the queries for specific rows on the table.
        /// </summary>
        /// <param name="queryName">The name of query to be filtered</param>
        /// <param name="nodeID">The value of the first column of primary key</param>
        /// <param name="extraFilter">extra filter that applies together with the nodeID filter</param>
        /// <returns></returns>
        public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
        {
            // Returns the rows of one of this source's tables for a single node, optionally
            // narrowed by a DataTable.Select expression joined with AND; any other query name
            // yields null. base.DoNodeFiltering is called first, but its return value is not used.
            lock (this)
            {
                base.DoNodeFiltering(queryName, nodeID, extraFilter);
                lock (dataSet)
                {
                    // The DataTableCollection indexer gives null for a table name that is not
                    // loaded, and Select below would then throw NullReferenceException.
                    DataTable dataTable = dataSet.Tables[queryName];
                    if (queryName == "PrMaterialBalance")
                    {
                        string filter;
                        if (extraFilter!=null)
                        {
                            // With nodeID 3 and extraFilter "OutofBalanceFlag<>0", the filter is
                            // "ModelID=3 AND OutofBalanceFlag<>0". The extra filter is appended
                            // without parentheses, so an OR inside it is applied after the AND
                            // under the expression's precedence rules.
                            filter = "ModelID=" + nodeID + " AND " + extraFilter;
                        }
                        else
                        {
                            filter = "ModelID=" + nodeID;
                        }
                        // Select returns an array, which is empty when nothing matches. Callers
                        // therefore get null only for an unknown query name.
                        return dataTable.Select(filter);
                    }
                    else if (queryName == "PrOpenInventoryQuality")
                    {
                        string filter;
                        if (extraFilter != null)
                        {
                            // This table names its node column NodeID rather than ModelID. The
                            // across report passes StreamID and QualityID conditions through here.
                            filter = "NodeID=" + nodeID + " AND " + extraFilter;
                        }
                        else
                        {
                            filter = "NodeID=" + nodeID;
                        }
                        return dataTable.Select(filter);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// This is the interface for retrieving processed data from Pims data source.
        /// </summary>
        /// <param name="pimsReport">The table report object uses these tables. This object usually implements IPagingReport interface.</param>
        /// <param name="sectionName">"MaterialBalance" for across reports, "MaterialOutOfBalance" for summary reports</param>
        public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
        {
            // Picks a builder from the report's runtime type and the section name. Across report
            // types with MaterialBalance get the across tables; summary report types, and the
            // Excel summary sheet, with MaterialOutOfBalance get the out-of-balance tables. Every
            // other pairing returns null, including an across report asking for
            // MaterialOutOfBalance. The report's own ModelID selects the model.
            lock (this)
            {
                if (typeof(AcrossReport).IsInstanceOfType(pimsReport) || typeof(AcrossTextReport).IsInstanceOfType(pimsReport))
                {
                    if (sectionName == "MaterialBalance")
                    {
                        return GetAcrossMaterialBalanceTables(pimsReport, pimsReport.ModelID);
                    }
                }
                else if (typeof(SummarySolutionReport).IsInstanceOfType(pimsReport) || typeof(SummarySolutionTextReport).IsInstanceOfType(pimsReport))
                {
                    if (sectionName == "MaterialOutOfBalance")
                    {
                        return GetSummaryOutOfBalanceTables(pimsReport, pimsReport.ModelID);
                    }
                }
                else if (typeof(SummarySolutionExcelSheet).IsInstanceOfType(pimsReport) && sectionName == "MaterialOutOfBalance")
                {
                    return GetSummaryOutOfBalanceTables(pimsReport, pimsReport.ModelID);
                }
                return null;
            }
        }

        /// <summary>
        /// Get the data required for "Across Materail Balance Report" for the ModelID specified.
        /// </summary>
        /// <param name="pimsReport">The table report object uses these tables. This object usually implements IPagingReport interface.</param>
        /// <param name="modelID">Get data from Model specified by this value. Use 0 for Global model.</param>
        /// <returns></returns>
        protected TableDataList GetAcrossMaterialBalanceTables(IPimsTableReport pimsReport, int modelID)
        {
            // Builds one table with a row group per stream: a name row, then labelled rows for
            // opening inventory, purchases, transfers in, unit and blending production, unit and
            // blending consumption, sales, transfers out, closing inventory, and target, minimum
            // and maximum inventory, then a spacer. A labelled row appears only if some period has
            // data for it, and a period cell stays empty when its value is bad or cannot be
            // converted. Flows are scaled by period days and 1000.0, and inventories by 1000.0
            // alone.
            lock (this)
            {
                // Transfer rows exist only for MultiPlant or MultiPeriodPlant models. For other
                // models the transfer maps stay null and are never read.
                bool isMultiPlant = (solutionInfo.GetModelType(solutionID)==ModelType.MultiPlant||solutionInfo.GetModelType(solutionID)==ModelType.MultiPeriodPlant);
                int i;
                // These are direct casts, so a helper of the wrong type in a slot throws
                // InvalidCastException here. A null slot casts to null and fails at its first
                // method call.
                ProcessSubmodelDataSrc processUnitMaterialDS = (ProcessSubmodelDataSrc)dataSrcRefList[0];
                UnitOfMeasureInfo unitOfMeasureInfoDS = (UnitOfMeasureInfo)dataSrcRefList[1];
                MaterialPurchaseSaleDataSrc materialPSDS = (MaterialPurchaseSaleDataSrc)dataSrcRefList[2];
                SpecificationBlendDataSrc specBlendDS = (SpecificationBlendDataSrc)dataSrcRefList[3];
                TransferDataSrc transferDS = (TransferDataSrc)dataSrcRefList[4];
                InventoryDataSrc inventoryDS = (InventoryDataSrc)dataSrcRefList[5];

                // The helpers fill these maps through ref parameters. The non-transfer maps are
                // then queried with ContainsKey for every stream and period, so each helper call
                // is expected to leave its map non-null.
                MultiIntHashtable purchaseValueMap = null;
                MultiIntHashtable saleValueMap = null;
                MultiIntHashtable blendProduceMap = null;
                MultiIntHashtable blendProduceMapAlt = null;
                MultiIntHashtable blendConsumeMap = null;
                MultiIntHashtable blendConsumeMapAlt = null;
                MultiIntHashtable transferInMap = null;
                MultiIntHashtable transferOutMap = null;
                MultiIntHashtable inventoryMap = null;
                ArrayList streamIDList = null;
                ArrayList streamList = null;
                Hashtable inventoryQualityMap = null;

                MultipleIntegerKey key;
                DoubleValue valueHolder;
                double valueInVWBasis;
                double bblsPerMTValue;

                //"PrInventory" table variables
                double openInventory = 0.0;
                double closingInventory = 0.0;
                double desiredOnHand = 0.0;
                double minimumOnHand = 0.0;
                double maximumOnHand = 0.0;
                double additionalValue = 0.0;
                int vwBasisID = 1;
                // These flags and the values above are outputs of GetInventorySingleRowData and
                // are overwritten on every call. Each inventory row reads only the value and flag
                // it shows, plus vwBasisID.
                bool openInventoryBad = false;
                bool closingInventoryBad = false;
                bool desiredOnHandBad = false;
                bool minimumOnHandBad = false;
                bool maximumOnHandBad = false;
                bool additionalValueBad = false;

                // Unlike the other rows, the unit production and consumption rows compare this
                // model basis, not the value's own VWBasisID, with the stream's basis.
                int vwBasisID2 = solutionInfo.GetVWBasisID(solutionID, modelID);

                MultiIntHashtable materialConsumeMapAlt = null;
                MultiIntHashtable materialProduceMapAlt = null;

				// Passing true fills the consumption map and false the production map. Both are
				// keyed by (period, stream), like every map read below.
				bool success = processUnitMaterialDS.GetStreamProduceComsumeInfo(modelID, true, ref materialConsumeMapAlt);
				success = processUnitMaterialDS.GetStreamProduceComsumeInfo(modelID, false, ref materialProduceMapAlt);

                materialPSDS.GetPurchaseDispositionValues(modelID, ref purchaseValueMap);
                materialPSDS.GetSaleDispositionValues(modelID, ref saleValueMap);
                // Blending fills two maps per direction. The Alt map decides whether a row appears
                // and supplies the value for basis-1 streams; the other map supplies the value for
                // streams on any other basis.
                specBlendDS.GetBlendingProduceConsumeInfo(modelID, false, ref blendProduceMapAlt, ref blendProduceMap);
                specBlendDS.GetBlendingProduceConsumeInfo(modelID, true, ref blendConsumeMapAlt, ref blendConsumeMap);
                int useOpeningProdInRecursedPools = solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "XDR_InventorySpecBlendsInRecursedPools");
                // The VTW setting is the factor for the first period's opening inventory when the
                // stream's basis differs from the inventory's basis. specGravID selects the
                // opening-inventory quality whose value scales that factor.
                double voidageFactor = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "VTW");
                StreamQualityDataSrc streamQualityDS = (StreamQualityDataSrc)dataSrcRefList[6];
                int specGravID = streamQualityDS.GetSPGID();

                if (isMultiPlant)
                {
                    transferDS.GetTransferValues(modelID, false, ref transferInMap);
                    transferDS.GetTransferValues(modelID, true, ref transferOutMap);
                }

                // inventoryMap maps (period, stream) to a PrInventory DataRow, which
                // GetInventorySingleRowData later unpacks.
                inventoryDS.GetInventoryData(modelID, ref inventoryMap, ref streamList, ref inventoryQualityMap);

                string orgString;

                NumberFormatInfo numFormat = null;
                // The report's format is cloned so that setting zero decimals does not change the
                // format the report uses elsewhere. With the "N" format, 75000.4 then prints as
                // 75,000 under a comma group separator.
                numFormat = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numFormat.NumberDecimalDigits = 0;

                TableDataList tableList = new TableDataList();

                // Takes the stream list of the first period, in periodIDs order, that has one for
                // this model. That single list sets the streams and their order for all periods,
                // so a stream absent from that period's balance rows gets no row group even if
                // later periods have it.
                for (i = 0; i < periodIDs.Length; i++)
                {
                    int periodID = periodIDs[i];
                    if (GetMaterialBalanceStreamList(modelID, periodID, ref streamIDList))
                    {
                        break;
                    }
                }

                // If no period has balance rows for this model, the result is an empty table list
                // rather than null.
                if (streamIDList==null || streamIDList.Count==0)
                {
                    return tableList;
                }


                // Fixed-position layout: tag at column 1, width 4; description at 6, width 21;
                // unit at 28, width 10; then one 12-wide column per period, starting at 39 with a
                // 13-column stride. Three periods therefore sit at 39, 52 and 65.
                FixPositionColumnSpec[] FCSArray = new FixPositionColumnSpec[3 + periodIDs.Length];
                FCSArray[0]= new FixPositionColumnSpec(1, 4);
                FCSArray[1] = new FixPositionColumnSpec(6, 21);
                FCSArray[2] = new FixPositionColumnSpec(28, 10);
                int colStart = 39;
                for(int j=0; j<periodIDs.Length; j++)
                {
                    FCSArray[3 + j] = new FixPositionColumnSpec(colStart + j * 13, 12);
                }
                // The table is added to the result list before its rows are filled, so the
                // returned list holds the finished table by reference.
                TableData tableData = pimsReport.CreateTableData(FCSArray);
                tableList.AddExistedTable(tableData);
                string title = GetResourceString("Material Balance Report");
                string anchorName = "Material_Balance_Report";
                tableData.Title = title;
                TocItem tocItem = new TocItem();
                tocItem.TextName = title;
                tocItem.AnchorName = anchorName;
                // The TOC entry records the page that is current when the table is created. The
                // cast requires the report to implement IPagingReport.
                tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                tableData.Anchor = tocItem;
                TableRow tableRow = tableData.AddRow();
                tableRow.AsHead = true;
                // The head row opens with one blank cell spanning the three label columns,
                // followed by one right-aligned cell per period.
                tableRow.AddCell("", CellAlignment.AlignLeft, 3);
                
                double[] periodDays = new double[periodIDs.Length];
                // The TIME setting text follows each period's day count on the header's second
                // line; for example, 30 days and a setting of DAYS give "30 DAYS".
                string days = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
                
                for (i = 0; i < periodIDs.Length; i++)
                {
                    // Day counts are kept in periodDays for the flow rows. The header truncates
                    // them to whole numbers, so 30.5 days prints as 30 while the flows still use
                    // 30.5.
                    periodDays[i] = (double)solutionInfo.PeriodDays(solutionID, caseID, i);
                    orgString = solutionInfo.PeriodDescription(solutionID, caseID, i);
                    TableCell tableCell = tableRow.AddCell(orgString, CellAlignment.AlignRight);
                    tableCell.SecondRowText = ((int)periodDays[i]).ToString() + " " + days;
                }

                // Each stream adds a name row whose period cells are empty, followed only by the
                // labelled rows that have data.
                foreach(StreamIdentity streamInfo in streamIDList)
                {
                    tableRow = tableData.AddRow();
                    tableRow.AddCell(streamInfo.Name, CellAlignment.AlignLeft, 1, true);
                    tableRow.AddCell(streamInfo.Description, CellAlignment.AlignLeft, 1, true);
                    // The unit label follows the stream's basis from the balance row, which is the
                    // same basis every conversion below aims for.
                    orgString = unitOfMeasureInfoDS.GetUOM(modelID, streamInfo.ID, streamInfo.VWBasisID);
                    tableRow.AddCell(orgString, CellAlignment.AlignLeft, 1, true);
                    // add empty cells to the end of the current row
                    for(i=0; i<periodIDs.Length; i++)
                    {
                        tableRow.AddCell();
                    }
                    // A labelled row is added only when some period has a key for this stream. The
                    // same scan-then-fill pattern repeats for each row kind below.
                    bool validInventoryExist = false;
                    // Check if there is actually valid inventory contents for this row
                    for (i = 0; i < periodIDs.Length; i++)
                    {
                        int periodID = periodIDs[i];
                        key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, streamInfo.ID);
                        if (inventoryMap.ContainsKey(key))
                        {
                            validInventoryExist = true;
                            break;
                        }
                    }
                    // The opening and closing rows, the blank divider, and the target, minimum and
                    // maximum rows all depend on this one flag.
                    if (validInventoryExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Opening Inventory"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (inventoryMap.ContainsKey(key))
                            {
                                DataRow inventoryRow = (DataRow)inventoryMap[key];
                                // Unpacks every inventory field at once. Only the opening value
                                // and its bad flag matter in this row, and vwBasisID receives the
                                // inventory row's basis.
                                success=inventoryDS.GetInventorySingleRowData(inventoryRow, ref openInventory, ref openInventoryBad, ref closingInventory, ref closingInventoryBad,
                                    ref desiredOnHand, ref desiredOnHandBad, ref vwBasisID, ref minimumOnHand, ref minimumOnHandBad, ref maximumOnHand,
                                    ref maximumOnHandBad, ref additionalValue, ref additionalValueBad);
                                if (success && !openInventoryBad)
                                {
                                    valueInVWBasis = 0.0;
                                    // When the bases match, the stored value is only scaled by
                                    // 1000.0; unlike flows, it is not multiplied by period days.
                                    if (vwBasisID == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = openInventory * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else
                                    {
                                        // The first period has no earlier period, so its factor
                                        // comes from the specGravID opening quality times the VTW
                                        // setting. Later periods use the stream's factor from the
                                        // previous period.
                                        if (i == 0)//Use density saved with opening layer
                                        {
                                            double voidage = voidageFactor;

                                            // Filters PrOpenInventoryQuality for this node, stream
                                            // and specGravID quality; the nested call re-enters
                                            // the instance lock, which Monitor allows on the same
                                            // thread. If no row matches or its value is null,
                                            // voidage stays equal to the VTW setting alone.
                                            DataRow[] rows = DoNodeFiltering("PrOpenInventoryQuality", modelID, "StreamID=" + streamInfo.ID + " AND QualityID=" + specGravID);
                                            if (rows != null && rows.Length != 0 && !rows[0].IsNull(8))
                                            {
                                                voidage = (double)rows[0][8] * voidageFactor;
                                            }
                                            if(streamInfo.VWBasisID == 1)
                                            {
                                                // Basis-1 streams divide by the factor and others
                                                // multiply. An opening value of 12.0 with voidage
                                                // 0.8 gives 15000 for basis 1 and 9600 otherwise.
                                                valueInVWBasis =openInventory * 1000.0 / voidage;
                                            }
                                            else
                                            {
                                                valueInVWBasis = openInventory * 1000.0 * voidage;
                                            }
                                        }
                                        else
                                        {
                                            // Period i's opening stock is converted with period
                                            // i-1's factor, so period 2's opening value uses
                                            // period 1's GetVTW result.
                                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodIDs[i-1], streamInfo.ID);
                                            if (streamInfo.VWBasisID == 1)
                                            {
                                                valueInVWBasis = openInventory * 1000.0 / bblsPerMTValue;
                                            }
                                            else
                                            {
                                                valueInVWBasis = openInventory * 1000.0 * bblsPerMTValue;
                                            }
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                }
                            }
                        }
                    }
                    // The purchases row is shown only if some period has a purchase entry for this
                    // stream.
                    bool validDispositionExist = false;
                    for (i = 0; i < periodIDs.Length; i++)
                    {
                        int periodID = periodIDs[i];
                        key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, streamInfo.ID);
                        if (purchaseValueMap.ContainsKey(key))
                        {
                            validDispositionExist = true;
                            break;
                        }
                    }
                    if (validDispositionExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Purchases"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            // The factor is looked up per period because GetVTW takes the period
                            // ID. It is fetched even for periods that have no purchase entry.
                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (purchaseValueMap.ContainsKey(key))
                            {
                                valueHolder = (DoubleValue)purchaseValueMap[key];
                                if (!valueHolder.BadValue)
                                {
                                    if (valueHolder.VWBasisID == streamInfo.VWBasisID)
                                    {
                                        // A flow amount is daily value × period days × 1000.0, so
                                        // 2.5 over 30 days gives 75000.
                                        valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else if (bblsPerMTValue != 0.0)
                                    {
                                        // A different basis with a nonzero factor is converted:
                                        // basis-1 streams divide and others multiply, so 75000
                                        // with a factor of 6.0 gives 12500 or 450000. A zero
                                        // factor leaves the cell empty.
                                        if (streamInfo.VWBasisID == 1)
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 / bblsPerMTValue;
                                        }
                                        else
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 * bblsPerMTValue;
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);


                                    }
                                }
                            }

                        }
                    }
                    // The Transfer In row is built like the purchases row, from transferInMap.
                    if (isMultiPlant)
                    {
                        validDispositionExist = false;
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (transferInMap.ContainsKey(key))
                            { 
                                validDispositionExist = true;
                                break;
                            }
                        }
                        if (validDispositionExist)
                        {
                            tableRow = tableData.AddRow();
                            tableRow.AddCell();
                            tableRow.AddCell(GetResourceString("Transfer In"), CellAlignment.AlignLeft, 1, true);
                            tableRow.AddCell();
                            for (i = 0; i < periodIDs.Length; i++)
                            {
                                int periodID = periodIDs[i];
                                bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                                TableCell tableCell = tableRow.AddCell();
                                key = new MultipleIntegerKey(2);
                                key.SetValue(0, periodID);
                                key.SetValue(1, streamInfo.ID);
                                if (transferInMap.ContainsKey(key))
                                {
                                    valueHolder = (DoubleValue)transferInMap[key];
                                    if (!valueHolder.BadValue)
                                    {
                                        if (valueHolder.VWBasisID == streamInfo.VWBasisID)
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                            tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                        }
                                        else if (bblsPerMTValue != 0.0)
                                        {
                                            if (streamInfo.VWBasisID == 1)
                                            {
                                                valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 / bblsPerMTValue;
                                            }
                                            else
                                            {
                                                valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 * bblsPerMTValue;
                                            }
                                            tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                        }
                                    }
                                }


                            }
                        }
                    }
                    // The Produced on Units row is built from the unit production map.
                    validDispositionExist = false;
                    for (i = 0; i < periodIDs.Length; i++)
                    {
                        int periodID = periodIDs[i];
                        key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, streamInfo.ID);
                        if (materialProduceMapAlt.ContainsKey(key))
                        {
                            validDispositionExist = true;
                            break;
                        }
                    }
                    if (validDispositionExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Produced on Units"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (materialProduceMapAlt.ContainsKey(key))
                            {
                                valueHolder = (DoubleValue)materialProduceMapAlt[key];
                                if (!valueHolder.BadValue)
                                {
                                    // Because the model basis is compared with the stream basis, a
                                    // value whose own VWBasisID differs from the model's is still
                                    // treated as being in the model's basis.
                                    if (vwBasisID2 == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else if (bblsPerMTValue != 0.0)
                                    {
                                        if (streamInfo.VWBasisID == 1)
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 / bblsPerMTValue;
                                        }
                                        else
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 * bblsPerMTValue;
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                }
                            }
                        }
                    }
                    // For the Produced in Blending row, both presence and basis-1 values come from
                    // the Alt map.
                    validDispositionExist = false;
                    for (i = 0; i < periodIDs.Length; i++)
                    {
                        int periodID = periodIDs[i];
                        key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, streamInfo.ID);
                        if (blendProduceMapAlt.ContainsKey(key))
                        {
                            validDispositionExist = true;
                            break;
                        }
                    }
                    if (validDispositionExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Produced in Blending"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (blendProduceMapAlt.ContainsKey(key))
                            {
                                valueHolder = (DoubleValue)blendProduceMapAlt[key];
                                if (!valueHolder.BadValue)
                                {
                                    // Blending rows use no conversion factor. Basis-1 streams take
                                    // the Alt value and all other streams take the value from the
                                    // second map, both scaled by days and 1000.0.
                                    if (1 == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else
                                    {
                                        // A null from the second map leaves the cell empty, and so
                                        // does a bad value.
                                        valueHolder = (DoubleValue)blendProduceMap[key];

                                        if (valueHolder != null && !valueHolder.BadValue)
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                            tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The Consumed on Units row is converted like the production row, against the
                    // model basis.
                    validDispositionExist = false;
                    for (i = 0; i < periodIDs.Length; i++)
                    {
                        int periodID = periodIDs[i];
                        key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, streamInfo.ID);
                        if (materialConsumeMapAlt.ContainsKey(key))
                        {
                            validDispositionExist = true;
                            break;
                        }
                    }
                    if (validDispositionExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Consumed on Units"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (materialConsumeMapAlt.ContainsKey(key))
                            {
                                valueHolder = (DoubleValue)materialConsumeMapAlt[key];
                                if (!valueHolder.BadValue)
                                {
                                    if (vwBasisID2 == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else if (bblsPerMTValue != 0.0)
                                    {
                                        if (streamInfo.VWBasisID == 1)
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 / bblsPerMTValue;
                                        }
                                        else
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 * bblsPerMTValue;
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                }
                            }
                        }
                    }
                    // The Consumed in Blending row mirrors Produced in Blending, using the
                    // consumption maps.
                    validDispositionExist = false;
                    for (i = 0; i < periodIDs.Length; i++)
                    {
                        int periodID = periodIDs[i];
                        key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, streamInfo.ID);
                        if (blendConsumeMapAlt.ContainsKey(key))
                        {
                            validDispositionExist = true;
                            break;
                        }
                    }
                    if (validDispositionExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Consumed in Blending"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (blendConsumeMapAlt.ContainsKey(key))
                            {
                                valueHolder = (DoubleValue)blendConsumeMapAlt[key];
                                if (!valueHolder.BadValue)
                                {
                                    if (1 == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else
                                    {
                                        valueHolder = (DoubleValue)blendConsumeMap[key];
                                        if (valueHolder != null && !valueHolder.BadValue)
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                            tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The Sales row is converted like purchases, using the value's own basis.
                    validDispositionExist = false;
                    for (i = 0; i < periodIDs.Length; i++)
                    {
                        int periodID = periodIDs[i];
                        key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, streamInfo.ID);
                        if (saleValueMap.ContainsKey(key))
                        {
                            validDispositionExist = true;
                            break;
                        }
                    }
                    if (validDispositionExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Sales"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (saleValueMap.ContainsKey(key))
                            {
                                valueHolder = (DoubleValue)saleValueMap[key];
                                if (!valueHolder.BadValue)
                                {
                                    if (valueHolder.VWBasisID == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else if (bblsPerMTValue != 0.0)
                                    {
                                        if (streamInfo.VWBasisID == 1)
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 / bblsPerMTValue;
                                        }
                                        else
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 * bblsPerMTValue;
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                }
                            }
                        }
                    }
                    // The Transfer Out row appears for multi-plant models only and is converted
                    // like purchases.
                    if (isMultiPlant)
                    {
                        validDispositionExist = false;
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (transferOutMap.ContainsKey(key))
                            {
                                validDispositionExist = true;
                                break;
                            }
                        }
                        if (validDispositionExist)
                        {
                            tableRow = tableData.AddRow();
                            tableRow.AddCell();
                            tableRow.AddCell(GetResourceString("Transfer Out"), CellAlignment.AlignLeft, 1, true);
                            tableRow.AddCell();
                            for (i = 0; i < periodIDs.Length; i++)
                            {
                                int periodID = periodIDs[i];
                                bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                                TableCell tableCell = tableRow.AddCell();
                                key = new MultipleIntegerKey(2);
                                key.SetValue(0, periodID);
                                key.SetValue(1, streamInfo.ID);
                                if (transferOutMap.ContainsKey(key))
                                {
                                    valueHolder = (DoubleValue)transferOutMap[key];
                                    if (!valueHolder.BadValue)
                                    {
                                        if (valueHolder.VWBasisID == streamInfo.VWBasisID)
                                        {
                                            valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0;
                                            tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                        }
                                        else if (bblsPerMTValue != 0.0)
                                        {
                                            if (streamInfo.VWBasisID == 1)
                                            {
                                                valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 / bblsPerMTValue;
                                            }
                                            else
                                            {
                                                valueInVWBasis = valueHolder.Val * periodDays[i] * 1000.0 * bblsPerMTValue;
                                            }
                                            tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Closing Inventory uses the current period's factor, not the previous one,
                    // and is not scaled by period days.
                    if (validInventoryExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Closing Inventory"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (inventoryMap.ContainsKey(key))
                            {
                                DataRow inventoryRow = (DataRow)inventoryMap[key];
                                success=inventoryDS.GetInventorySingleRowData(inventoryRow, ref openInventory, ref openInventoryBad, ref closingInventory, ref closingInventoryBad,
                                    ref desiredOnHand, ref desiredOnHandBad, ref vwBasisID, ref minimumOnHand, ref minimumOnHandBad, ref maximumOnHand,
                                    ref maximumOnHandBad, ref additionalValue, ref additionalValueBad);
                                // Only the closing value's bad flag gates this cell; a bad opening
                                // value in the same inventory row does not hide it.
                                if (success && !closingInventoryBad)
                                {
                                    if (vwBasisID == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = closingInventory * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else if (bblsPerMTValue != 0.0)
                                    {
                                        if (streamInfo.VWBasisID == 1)
                                        {
                                            valueInVWBasis = closingInventory * 1000.0 / bblsPerMTValue;
                                        }
                                        else
                                        {
                                            valueInVWBasis = closingInventory * 1000.0 * bblsPerMTValue;   
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                }
                            }
                        }
                    }
                    // An all-empty row separates the stock movement rows from the target, minimum
                    // and maximum rows. It is added only for streams with inventory.
                    if (validInventoryExist)
                    {
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell();
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            tableRow.AddCell();
                        }
                        // The Target, Minimum and Maximum rows follow the closing row's
                        // conversion, each gated by its own bad flag. The target row shows
                        // desiredOnHand.
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Target Inventory"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (inventoryMap.ContainsKey(key))
                            {
                                DataRow inventoryRow = (DataRow)inventoryMap[key];
                                success=inventoryDS.GetInventorySingleRowData(inventoryRow, ref openInventory, ref openInventoryBad, ref closingInventory, ref closingInventoryBad,
                                    ref desiredOnHand, ref desiredOnHandBad, ref vwBasisID, ref minimumOnHand, ref minimumOnHandBad, ref maximumOnHand,
                                    ref maximumOnHandBad, ref additionalValue, ref additionalValueBad);
                                if (success && !desiredOnHandBad)
                                {
                                    if (vwBasisID == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = desiredOnHand * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else if (bblsPerMTValue != 0.0)
                                    {
                                        if (streamInfo.VWBasisID == 1)
                                        {
                                            valueInVWBasis = desiredOnHand * 1000.0 / bblsPerMTValue;
                                        }
                                        else
                                        {
                                            valueInVWBasis = desiredOnHand * 1000.0 * bblsPerMTValue;
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                }
                            }
                        }
                        // The Minimum Inventory row shows minimumOnHand, converted the same way.
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Minimum Inventory"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (inventoryMap.ContainsKey(key))
                            {
                                DataRow inventoryRow = (DataRow)inventoryMap[key];
                                success=inventoryDS.GetInventorySingleRowData(inventoryRow, ref openInventory, ref openInventoryBad, ref closingInventory, ref closingInventoryBad,
                                    ref desiredOnHand, ref desiredOnHandBad, ref vwBasisID, ref minimumOnHand, ref minimumOnHandBad, ref maximumOnHand,
                                    ref maximumOnHandBad, ref additionalValue, ref additionalValueBad);
                                if (success && !minimumOnHandBad)
                                {
                                    if (vwBasisID == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = minimumOnHand * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else if (bblsPerMTValue != 0.0)
                                    {
                                        if (streamInfo.VWBasisID == 1)
                                        {
                                            valueInVWBasis = minimumOnHand * 1000.0 / bblsPerMTValue;
                                        }
                                        else
                                        {
                                            valueInVWBasis = minimumOnHand * 1000.0 * bblsPerMTValue;
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                }
                            }
                        }
                        // The Maximum Inventory row shows maximumOnHand, converted the same way.
                        tableRow = tableData.AddRow();
                        tableRow.AddCell();
                        tableRow.AddCell(GetResourceString("Maximum Inventory"), CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();
                        for (i = 0; i < periodIDs.Length; i++)
                        {
                            int periodID = periodIDs[i];
                            bblsPerMTValue = unitOfMeasureInfoDS.GetVTW(modelID, periodID, streamInfo.ID);
                            TableCell tableCell = tableRow.AddCell();
                            key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, streamInfo.ID);
                            if (inventoryMap.ContainsKey(key))
                            {
                                DataRow inventoryRow = (DataRow)inventoryMap[key];
                                success=inventoryDS.GetInventorySingleRowData(inventoryRow, ref openInventory, ref openInventoryBad, ref closingInventory, ref closingInventoryBad,
                                    ref desiredOnHand, ref desiredOnHandBad, ref vwBasisID, ref minimumOnHand, ref minimumOnHandBad, ref maximumOnHand,
                                    ref maximumOnHandBad, ref additionalValue, ref additionalValueBad);
                                if (success && !maximumOnHandBad)
                                {
                                    if (vwBasisID == streamInfo.VWBasisID)
                                    {
                                        valueInVWBasis = maximumOnHand * 1000.0;
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                    else if (bblsPerMTValue != 0.0)
                                    {
                                        if (streamInfo.VWBasisID == 1)
                                        {
                                            valueInVWBasis = maximumOnHand * 1000.0 / bblsPerMTValue;
                                        }
                                        else
                                        {
                                            valueInVWBasis = maximumOnHand * 1000.0 * bblsPerMTValue;
                                        }
                                        tableCell.Text = valueInVWBasis.ToString("N", numFormat);
                                    }
                                }
                            }
                        }
                    }
                    // A blank cell spanning all 3 + period columns closes each stream's row group.
                    tableRow = tableData.AddRow();
                    tableRow.AddCell("", CellAlignment.AlignLeft, periodIDs.Length + 3);
                }
                // The list holds exactly one table, even when no labelled rows were added for any
                // stream.
                return tableList;
            }
        }


        /// <summary>
        /// Get the data required for "Summary Out of Balance Report" for the specified model.
        /// </summary>
        /// <param name="pimsReport">The table report object uses these tables. This object usually implements IPagingReport interface.</param>
        /// <param name="modelID">Get data from Model specified by this value. Use 0 for Global model.</param>
        /// <returns></returns>
        protected TableDataList GetSummaryOutOfBalanceTables(IPimsTableReport pimsReport, int modelID)
        {
            // Lists streams whose balance rows for the model carry a nonzero out-of-balance flag:
            // one row per stream, with one cell per period holding that row's Activity value. Text
            // reports get a titled table with a TOC entry and three-decimal text, and get no table
            // when nothing is out of balance. The Excel sheet always gets a table, with numeric
            // cells, uppercased resource strings and an extra blank leading column.
            lock (this)
            {
                int xdr_UseExtendedTagsOn = 0;
                // When this setting equals 1, a colon separates the basis prefix from the stream
                // tag.
                xdr_UseExtendedTagsOn = solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "UseExtendedTagsOn");

                bool excelFormat = false;
                if(typeof(SummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
                {
                    excelFormat=true;
                }
                // The resource manager's lookup option is shared state, so the original is saved
                // here and restored before the final return. The early return below happens only
                // for text reports, which never change the option.
                StringLookupOptionType origOption=resManager.LookupOption;
                if(excelFormat)
                {
                    resManager.LookupOption=StringLookupOptionType.UPPERCASE_CONVERTER;
                }

                NumberFormatInfo numFormat = null;
                if (!excelFormat)
                {
                    // The Excel path leaves numFormat null and sets numeric cell values instead,
                    // so it never formats text with it.
                    numFormat = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                    numFormat.NumberDecimalDigits = 3;
                }

                bool isPeriodic = false;
                // Periodic solutions get one header cell per period in text output; non-periodic
                // ones get a single Amount header. Data rows still get one cell per entry in
                // periodIDs in either case.
                if(solutionInfo.IsPeriodic(solutionID))
                {
                    isPeriodic = true;
                }
                // The flagged rows come from DoNodeFiltering on the loaded PrMaterialBalance
                // table, not from the maps DoQuery built, so duplicate keys can appear here.
                DataRow[] violationRows = DoNodeFiltering("PrMaterialBalance", modelID, "OutofBalanceFlag<>0");
                TableDataList tableList = new TableDataList();
                // An empty result ends text reports with an empty list. Excel still builds the
                // header, so the sheet section exists.
                if (violationRows.Length == 0 && !excelFormat)
                {
                    return tableList;
                }

                string orgString;
                // One 27-wide label column at 1, then 11-wide period columns starting at 29 with a
                // stride of 12. Three periods sit at 29, 41 and 53.
                FixPositionColumnSpec[] FCSArray = new FixPositionColumnSpec[1 + periodIDs.Length];
                FCSArray[0] = new FixPositionColumnSpec(1, 27);
                int colStart = 29;
                for (int i = 0; i < periodIDs.Length; i++)
                {
                    FCSArray[1 + i] = new FixPositionColumnSpec(colStart + i * 12, 11);
                }
                TableData tableData = pimsReport.CreateTableData(FCSArray);
                tableList.AddExistedTable(tableData);
                if(!excelFormat)
                {
                    tableData.Title = GetResourceString("Materials Out Of Balance");
                    TocItem tocItem = new TocItem();
                    tocItem.TextName = tableData.Title;
                    tocItem.AnchorName = "Material_Out_Of_Balance";
                    tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                    tableData.Anchor = tocItem;
                }
                TableRow tableRow = tableData.AddRow();
                tableRow.AsHead = true;
                tableRow.AddCell(GetResourceString("Materials Out Of Balance"), CellAlignment.AlignLeft);
                // Excel rows start with a blank cell, so labels and values sit one column further
                // right than in text output. The data rows below add the same leading blank.
                if (excelFormat)
                {
                    tableRow.AddCell();
                }
                if (isPeriodic)
                {
                    if (!excelFormat)
                    {
                        for (int i = 0; i < periodIDs.Length; i++)
                        {
                            orgString = solutionInfo.PeriodDescription(solutionID, caseID, i);
                            tableRow.AddCell(orgString, CellAlignment.AlignRight);
                        }
                    }
                }
                else
                {
                    tableRow.AddCell(GetResourceString("Amount"), CellAlignment.AlignRight);
                }
                if (excelFormat)
                {
                    // Excel gets an extra separator row under the header.
                    tableRow = tableData.AddRow();
                    tableRow.AddCell("====================", CellAlignment.AlignLeft);
                }

                // periodStreamBalanceTableMap maps each period to a table of stream to row.
                // streamMap keeps the first row seen per stream for its tag and basis, and streams
                // records stream IDs in first-seen order, which becomes the row order.
                Hashtable streamMap = new Hashtable();
                ArrayList streams = new ArrayList();
                Hashtable periodStreamBalanceTableMap = new Hashtable();
                foreach(DataRow row in violationRows)
                {
                    // Rows without a period, stream or tag are skipped. The model is not checked
                    // here because the filter already fixed it.
                    if (!row.IsNull(2) && !row.IsNull(4) && !row.IsNull(10))
                    {
                        int periodId = (int)row[2];
                        int streamId = (int)row[4];
                        if(!periodStreamBalanceTableMap.ContainsKey(periodId))
                        {
                            Hashtable streamBalanceTable = new Hashtable();
                            periodStreamBalanceTableMap.Add(periodId, streamBalanceTable);
                        }
                        Hashtable tempStreamBalanceTable = (Hashtable)periodStreamBalanceTableMap[periodId];
                        // Only the first row per period and stream is kept; later duplicates are
                        // ignored.
                        if(!tempStreamBalanceTable.ContainsKey(streamId))
                        {
                            tempStreamBalanceTable.Add(streamId, row);
                        }
                        if(!streamMap.ContainsKey(streamId))
                        {
                            streamMap.Add(streamId, row);
                            streams.Add(streamId);
                        }
                    }
                }

                int pos_vwBasisID = 1;

                foreach (int streamId in streams)
                {
                    tableRow = tableData.AddRow();
                    DataRow gapRow = (DataRow)streamMap[streamId];
                    if (excelFormat)
                    {
                        tableRow.AddCell();
                    }
                    // Each stream's basis comes from its first flagged row, and a null basis
                    // counts as 1, which gives the VBAL prefix.
                    if (!gapRow.IsNull(8))
                    {
                        pos_vwBasisID = (short)gapRow[8];
                    }
                    else
                    {
                        pos_vwBasisID = 1;
                    }

                    // Basis 1 tags the line VBAL and any other basis WBAL. With extended tags on,
                    // a stream tag of ABC becomes VBAL:ABC; otherwise it becomes VBALABC.
                    if (pos_vwBasisID == 1)
                    {
                        orgString = "VBAL";
                    }
                    else
                    {
                        orgString = "WBAL";
                    }
                    if(xdr_UseExtendedTagsOn==1)
                    {
                        orgString += ":";
                    }
                    orgString = orgString+ (string)gapRow[10];

                    tableRow.AddCell(orgString, CellAlignment.AlignLeft, 1, true);
                    for (int i = 0; i < periodIDs.Length; i++)
                    {
                        int periodID = periodIDs[i];
                        TableCell tableCell = tableRow.AddCell();
                        if (periodStreamBalanceTableMap.ContainsKey(periodID))
                        {
                            Hashtable tempStreamBalanceTable = (Hashtable)periodStreamBalanceTableMap[periodID];
                            if (tempStreamBalanceTable.ContainsKey(streamId))
                            {
                                DataRow streamBalanceRow = (DataRow)tempStreamBalanceTable[streamId];
                                // Column 5 is Activity; a null activity leaves the cell empty.
                                if (!streamBalanceRow.IsNull(5))
                                {
                                    tableCell.Align = CellAlignment.AlignRight;
                                    if (excelFormat)
                                    {
                                        // Excel cells carry the raw double with four decimals for
                                        // display. Text cells print three decimals with "F", so
                                        // 12.34567 shows as 12.346.
                                        tableCell.Value = (double)streamBalanceRow[5];
                                        tableCell.DecimalPoint = 4;
                                    }
                                    else
                                    {
                                        tableCell.Text = ((double)streamBalanceRow[5]).ToString("F", numFormat);
                                    }
                                }
                            }
                        }
                    }
                }
                resManager.LookupOption=origOption;
                return tableList;
            }
        }

        /// <summary>
        /// Get Across Materail Balance data for a specific period, model and stream.
        /// </summary>
        /// <param name="periodID">The identification number of the period in question.</param>
        /// <param name="modelID">The identification number of the model in question.</param>
        /// <param name="streamID">The identification number of the stream in question.</param>
        /// <param name="activity">activity of the stream.</param>
        /// <param name="badActivity">True, if the activity value of the stream is bad. Otherwise, it is false.</param>
        /// <param name="slack">slack of the stream.</param>
        /// <param name="badSlack">True, if the slack value of the stream is bad. Otherwise, it is false.</param>
        /// <param name="vwBasisID">Volume or weight basis of the data on the stream.</param>
        /// <param name="marginalVal">marginal value of the stream.</param>
        /// <param name="badMarginalVal">True, if the marginal value of the stream is bad. Otherwise, it is false.</param>
        /// <param name="outOfBalanceFlag">out of balance flag of the stream.</param>
        /// <param name="VWBasisConverted">True, if the volume or weight basis has been converted.</param>
        /// <returns>True, if data available for the stream, false otherwise.</returns>
        internal bool GetMaterialBalanceData(int periodID, int modelID, int streamID,
                    ref double activity, ref bool badActivity, ref double slack, ref bool badSlack,
                    ref int vwBasisID, ref double marginalVal, ref bool badMarginalVal, ref int outOfBalanceFlag, ref bool VWBasisConverted)
        {
            // Looks up one balance row by (period, model, stream) in the map built by DoQuery and
            // unpacks it into the ref outputs. It returns false and leaves every output untouched
            // when the key is absent, including before DoQuery has run. On a hit the three bad
            // flags are reset, and each is set again when its column is null; the matching value
            // then keeps whatever the caller passed in.
            lock (this)
            {
                MultipleIntegerKey key = new MultipleIntegerKey(3);
                key.SetValue(0, periodID);
                key.SetValue(1, modelID);
                key.SetValue(2, streamID);
                if (this.periodModelStreamMap.ContainsKey(key))
                {
                    DataRow row = (DataRow)this.periodModelStreamMap[key];
                    badActivity = false;
                    badSlack = false;
                    badMarginalVal = false;
                    if (!row.IsNull(5))
                    {
                        activity = (double)row[5];
                    }
                    else
                    {
                        badActivity = true;
                    }
                    if (!row.IsNull(6))
                    {
                        slack = (double)row[6];
                    }
                    else
                    {
                        badSlack = true;
                    }
                    if (!row.IsNull(7))
                    {
                        marginalVal = (double)row[7];
                    }
                    else
                    {
                        badMarginalVal = true;
                    }
                    // A null basis falls back to the model's basis from solutionInfo rather than
                    // to 1, unlike the stream lists DoQuery builds.
                    if (!row.IsNull(8))
                    {
                        vwBasisID = (short)row[8];
                    }
                    else
                    {
                        //Previous versions did not have this value in Pims database, so we use default value 
                        //from model is it is not available in Pims database
                        vwBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);
                    }
                    // A null flag reads as 0.
                    if (!row.IsNull(9))
                    {
                        outOfBalanceFlag = (short)row[9];
                    }
                    else
                    {
                        outOfBalanceFlag = 0;
                    }
                    // Only a stored value of 1 sets true. When the column is null,
                    // VWBasisConverted keeps the caller's value.
                    if (!row.IsNull(12))
                    {
                        if ((short)row[12]==1)
                        {
                            VWBasisConverted = true;
                        }
                        else
                        {
                            VWBasisConverted = false;
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Get the list of streams from Across Materail Balance data set. This list will be ordered in the way they are to be 
        /// displayed on some reports.
        /// </summary>
        /// <param name="modelID">The identification number of the model in question.</param>
        /// <param name="periodID">The identification number of the period in question.</param>
        /// <param name="orderStreamList">a array list of stream objects as return value.</param>
        /// <returns>True, if data available for the period and model, false otherwise.</returns>
        internal bool GetMaterialBalanceStreamList(int modelID, int periodID, ref ArrayList orderStreamList)
        {
            // Returns the stored list for (period, model) itself, not a copy, so a caller that
            // adds or removes entries changes what later reports see. On a miss, orderStreamList
            // is left as passed in and false is returned. The parameters come model first, but the
            // key is built period first.
            lock (this)
            {
                MultipleIntegerKey key = new MultipleIntegerKey(2);
                key.SetValue(0, periodID);
                key.SetValue(1, modelID);
                if (periodModelStreamListMap.ContainsKey(key))
                {
                    orderStreamList = (ArrayList)periodModelStreamListMap[key];
                    return true;
                }
                return false;
            }
        }
    }
}
