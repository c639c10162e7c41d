/*
 * Builds inventory report tables for a periodic solution from three SQL queries: inventory, group
 * inventory and opening inventory quality. Six dependent data sources must be attached through
 * SetDataSourceRef before DoQuery runs. DoQuery queries each dependency first and then its own
 * query. The builders then take node-filtered rows from DoNodeFiltering and index them through
 * GetInventoryData into maps keyed by period and stream. GetTableDataList picks a builder by
 * report type and section name, and the period ID array filled by the constructor sets the period
 * column order of every table. Most methods lock the instance.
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
	/// Table report data source for inventory sections. It holds the period list of one solution
	/// case and references to the six data sources whose queries it runs before its own.
	/// </summary>
	public class InventoryDataSrc : PimsTableReportDataSrc
	{
        /// <summary>
        /// Period IDs in period-index order. Position i here and index i passed to PeriodDays or
        /// PeriodDescription describe the same period, so every table builder can walk both with
        /// one loop counter.
        /// </summary>
        protected int[] periodIDs;
        /// <summary>
        /// Six slots, filled through SetDataSourceRef, in the order listed by GetDataSourceRefType.
        /// The array is created as a PimsDataSource array, so the runtime checks each stored
        /// reference against that element type even though the field is typed by the interface.
        /// </summary>
        protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[6];

        /// <summary>
        /// Reads the period count for the given solution and case and caches each period ID by
        /// index. Every later column loop depends on this array.
        /// </summary>
        public InventoryDataSrc (List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
            : base(solutionInfos, solutionID, caseID) {
			// Calls the base constructor.
			PimsSolutionInfo solInfo;
            int i, NPeriods;
			
			// Only the first entry of solutionInfos is consulted for period data. The list must
			// therefore hold at least one item, or the indexer throws.
			solInfo = (PimsSolutionInfo) solutionInfos[0];
            NPeriods = solInfo.PeriodNumber(solutionID, caseID);
            periodIDs = new int[NPeriods];
            // Fills periodIDs[i] from period index i. For example, a case with three periods
            // yields a three-element array, and every table gets three period columns.
            for (i = 0; i < NPeriods; i++) {
                periodIDs[i] = solInfo.PeriodID(solutionID, caseID, i);
            }
		}

        /// <summary>
        /// Always 6, the length of dataSrcRefList, which matches the indexes 0 to 5 answered by
        /// GetDataSourceRefType.
        /// </summary>
        public override int DataSourceRefCount {
            get { return dataSrcRefList.Length; }
        }

        /// <summary>
        /// Tells callers which type each reference slot expects. Indexes 0 to 5 follow the order in
        /// which DoQuery and the table builders read the slots, and any other index, negative ones
        /// included, returns null.
        /// </summary>
        public override Type GetDataSourceRefType (int index) {
            if (index == 0)
                return typeof (ProcessSubmodelDataSrc);
            else if (index == 1)
                return typeof (UnitOfMeasureInfo);
            else if (index == 2)
                return typeof (MaterialPurchaseSaleDataSrc);
            else if (index == 3)
                return typeof (SpecificationBlendDataSrc);
            else if (index == 4)
                return typeof (TransferDataSrc);
            else if (index == 5)
                return typeof (GroupDataSrc);
            else
                return null;
        }

        /// <summary>
        /// Stores a dependency reference under the lock so that a concurrent DoQuery or table build
        /// never sees a half-set slot.
        /// </summary>
        public override void SetDataSourceRef (int index, IPimsDataSource dataSourceRef) {
			// Sets the IPimsDataSource reference.
			lock(this) {
				// Only the upper bound is checked here. A negative index reaches the array access
				// and throws IndexOutOfRangeException there instead of the ArgumentException.
				if (index >= this.dataSrcRefList.Length)
				    throw new ArgumentException(Strings.IndexIsOutOfBounds);
				this.dataSrcRefList[index] = dataSourceRef;
			}
		}

		/// <summary>
		/// Runs every dependency query in fixed slot order, then this object's own query through
		/// the base class. It returns false as soon as any step reports false. A missing dependency
		/// raises an exception rather than returning false.
		/// </summary>
		public override bool DoQuery (string queryName) {
			bool hasQueried = false;
            string errorMessage;
			
			lock(this) {
				// hasBeenQueriedList is inherited. A name already recorded there short-circuits
				// the whole chain, so dependencies are asked again only for a query name not yet
				// run. Whether they repeat their own work is decided by their own DoQuery.
				if (hasBeenQueriedList.ContainsKey(queryName) == true)
					return true;
				
				// Queries its parent query first.
				if (this.dataSrcRefList[0] == null) {
					// A null slot raises a plain Exception whose text names the type that should
					// have been supplied through SetDataSourceRef.
					errorMessage = string.Format(Strings.FmtCallSetDataSourceRefToReference, "ProcessSubmodelDataSrc");
					throw new Exception(errorMessage);
				}
				// Slot 0 runs first. A false result is returned to the caller at once, without
				// running the later dependencies or this object's query.
				hasQueried = this.dataSrcRefList[0].DoQuery("PrUnitOperationMaterial");
				if (!hasQueried)
					return hasQueried;
				
				// Queries its parent query first.
				if (this.dataSrcRefList[1] == null) {
					errorMessage = string.Format(Strings.FmtCallSetDataSourceRefToReference, "UnitOfMeasureDataSrc");
					throw new Exception(errorMessage);
				}
				// The unit-of-measure source is asked for three queries in a row. Each must
				// succeed before the next is tried, and the third supplies the factors later read
				// through GetVTW.
				hasQueried = this.dataSrcRefList[1].DoQuery("PrUnitOfMeasure");
				if (!hasQueried)
					return hasQueried;
				hasQueried = this.dataSrcRefList[1].DoQuery("PrUOMType");
				if (!hasQueried)
					return hasQueried;
				hasQueried = this.dataSrcRefList[1].DoQuery("PrVTW");
				if (!hasQueried)
					return hasQueried;
				
				// Queries its parent query first.
				if (this.dataSrcRefList[2] == null) {
					errorMessage = string.Format(Strings.FmtCallSetDataSourceRefToReference, "MaterialPurchaseSaleDataSrc");
					throw new Exception(errorMessage);
				}
				// The purchase and sale queries feed the maps that GetPurchaseDispositionValues
				// and GetSaleDispositionValues fill for the Purchases and Sales rows.
				hasQueried = this.dataSrcRefList[2].DoQuery("PrPurchase");
				if (!hasQueried)
					return hasQueried;
				hasQueried = this.dataSrcRefList[2].DoQuery("PrSale");
				if (!hasQueried)
					return hasQueried;
				
				// Queries its parent query first.
				if (this.dataSrcRefList[3] == null) {
					errorMessage = string.Format(Strings.FmtCallSetDataSourceRefToReference, "SpecificationBlendDataSrc");
					throw new Exception(errorMessage);
				}
				// Blend quantity and recipe data back the blending produce and consume maps read
				// by GetAcrossInventoryTables.
				hasQueried = this.dataSrcRefList[3].DoQuery("PrBlendQuantity");
				if (!hasQueried)
					return hasQueried;
				hasQueried = this.dataSrcRefList[3].DoQuery("PrBlendRecipe");
				if (!hasQueried)
					return hasQueried;

              	// Queries its parent query first.
                if (this.dataSrcRefList[4] == null) {
                 	errorMessage = string.Format(Strings.FmtCallSetDataSourceRefToReference, "TransferDataSrc");
                 	throw new Exception(errorMessage);
                }
                // The transfer query is run even for models that are not multi-plant, although
                // only multi-plant reports read transfer values.
                hasQueried = this.dataSrcRefList[4].DoQuery("PrTransfer");
                if (!hasQueried)
                   	return hasQueried;

                // Queries its parent query first.
                if (this.dataSrcRefList[5] == null) {
					errorMessage = string.Format(Strings.FmtCallSetDataSourceRefToReference, "GroupDataSrc");
					throw new Exception(errorMessage);
				}

                // Group membership must be loaded before the table builders call GetGroupMembers.
                hasQueried = this.dataSrcRefList[5].DoQuery("PrGroupMember");
				if (!hasQueried)
					return hasQueried;

                // Queries itself.				
				hasQueried = base.DoQuery(queryName);
			}
			// When every dependency succeeded, this holds the base class result for queryName.
			return hasQueried;
		}

		/// <summary>
		/// Returns the SQL text for one of this object's three query names. The two '?' markers in
		/// each query are positional parameters, solution ID first and case ID second.
		/// </summary>
		protected override string GetQueryString (string queryName) {
			StringBuilder str = new StringBuilder(800);
			
			if (queryName == "PrInventory") {
				// The PrInventory column order fixes the DataRow indexes used throughout: 2
				// PeriodID, 3 NodeID, 4 StreamID, 5 Opening, 6 Closing, 7 Target, 8 VWBasisID, 9
				// MinValue, 10 MaxValue, 11 MarginalValue, 12 stream ReportTag, 13 stream
				// Description.
				str.Append("SELECT PrInventory.SolutionID, PrInventory.CaseID, PrInventory.PeriodID,");
				str.Append(" PrInventory.NodeID, PrInventory.StreamID, PrInventory.Opening, PrInventory.Closing,");
				str.Append(" PrInventory.Target, PrInventory.VWBasisID, PrInventory.MinValue, PrInventory.MaxValue,");
				str.Append(" PrInventory.MarginalValue, PrStream.ReportTag, PrStream.Description FROM");
				str.Append(" PrInventory, PrStream");
				str.Append(" WHERE PrInventory.SolutionID=PrStream.SolutionID AND");
				str.Append(" PrInventory.CaseID=PrStream.CaseID AND PrInventory.NodeID=PrStream.NodeID AND");
				str.Append(" PrInventory.StreamID=PrStream.StreamID AND ");
				// Rows are restricted to one solution and case through the parameters, and joined
				// to PrStream on solution, case, node and stream so that each row carries the
				// stream's tag and description.
				str.Append(" PrInventory.SolutionID=? AND PrInventory.CaseID=?");
				str.Append(" ORDER BY PrInventory.ReportOrder");
			}
			else if (queryName == "PrGroupInventory") {
				// Group inventory indexes: 2 PeriodID, 3 NodeID, 4 GroupID, 5 MinValue, 6
				// MaxValue, 7 MarginalValue, 8 group Tag, 9 group Description, 10 Target. Target
				// comes last, which is why the group target row reads index 10.
				str.Append("SELECT PrGroupInventory.SolutionID, PrGroupInventory.CaseID, PrGroupInventory.PeriodID,");
				str.Append(" PrGroupInventory.NodeID, PrGroupInventory.GroupID, PrGroupInventory.MinValue, PrGroupInventory.MaxValue,");
				str.Append(" PrGroupInventory.MarginalValue, PrGroup.Tag, PrGroup.Description, PrGroupInventory.Target FROM");
				str.Append(" PrGroupInventory, PrGroup");
				str.Append(" WHERE PrGroupInventory.SolutionID=PrGroup.SolutionID AND");
				str.Append(" PrGroupInventory.CaseID=PrGroup.CaseID AND PrGroupInventory.NodeID=PrGroup.NodeID AND");
				str.Append(" PrGroupInventory.GroupID=PrGroup.GroupID AND ");
				str.Append(" PrGroupInventory.SolutionID=? AND PrGroupInventory.CaseID=?");
				str.Append(" ORDER BY PrGroup.GroupID");
			}
			else if (queryName == "PrOpenInventoryQuality") {
				// Quality row indexes: 2 NodeID, 3 StreamID, 4 QualityID, 5 quality ReportTag, 6
				// stream ReportTag, 7 stream Description, 8 Value. These are the positions that
				// GetInventoryQualityRowData reads.
				str.Append("SELECT PrOpenInventoryQuality.SolutionID, PrOpenInventoryQuality.CaseID,");
				str.Append(" PrOpenInventoryQuality.NodeID, PrOpenInventoryQuality.StreamID, PrOpenInventoryQuality.QualityID,");
				str.Append(" PrQuality.ReportTag, PrStream.ReportTag, PrStream.Description, PrOpenInventoryQuality.Value FROM");
				str.Append(" PrOpenInventoryQuality, PrStream, PrQuality");
				str.Append(" WHERE PrOpenInventoryQuality.SolutionID=PrStream.SolutionID AND");
				str.Append(" PrOpenInventoryQuality.SolutionID=PrQuality.SolutionID AND PrOpenInventoryQuality.CaseID=PrStream.CaseID AND");
				str.Append(" PrOpenInventoryQuality.CaseID=PrQuality.CaseID AND PrOpenInventoryQuality.NodeID=PrStream.NodeID AND");
                // The node is matched to PrQuality.ModelID rather than to a NodeID column. This
                // query has no ORDER BY, so row order is whatever the database returns.
                str.Append(" PrOpenInventoryQuality.NodeID=PrQuality.ModelID AND PrOpenInventoryQuality.StreamID=PrStream.StreamID AND");
 				str.Append(" PrOpenInventoryQuality.QualityID=PrQuality.QualityID AND ");
				str.Append(" PrOpenInventoryQuality.SolutionID=? AND PrOpenInventoryQuality.CaseID=?");
            }
			else{
				// Any other query name yields null rather than an empty string.
				return null;
			}
			
			return str.ToString();
		}

		/// <summary>
		/// Returns the rows of one of this object's three tables for a single node, optionally
		/// narrowed by an extra filter expression. Other query names return null.
		/// </summary>
		public override DataRow[] DoNodeFiltering (string queryName, int nodeID, string extraFilter) {
			// For blending and inventory reports, selects data by nodeID.
			lock(this) {
                // The base call runs first under both locks. Its return value is not used, because
                // the rows returned come from the Select below.
                base.DoNodeFiltering(queryName, nodeID, extraFilter);
                // Locks dataSet as well as the instance. C# locks are re-entrant on the same
                // thread, so table builders that already hold lock(this) can call this method
                // safely.
                lock(dataSet) {
                    DataTable table;
                    string filter;

                    table = (DataTable) dataSet.Tables[queryName];
                    // The filter is a DataTable expression. For example, nodeID 7 with extraFilter
                    // "PeriodID=2" becomes "NodeID=7 AND PeriodID=2", and with a null extraFilter
                    // it becomes "NodeID=7".
                    if (queryName == "PrInventory" || queryName == "PrGroupInventory" || queryName == "PrOpenInventoryQuality") {
                        if (extraFilter != null)
                            filter = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            filter = "NodeID=" + nodeID;
                        return table.Select(filter);
                    }
                    else 
                        return null;
                }
            }// lock(this)
		}
		
		/// <summary>
		/// Chooses a table builder from the report's runtime type and the section name. A
		/// non-periodic solution always gets an empty list. A known report type with an unknown
		/// section name, or an unknown report type, falls through to null.
		/// </summary>
		public override TableDataList GetTableDataList (IPimsTableReport pimsReport, string sectionName) {
			// Defines this virtual function for building a TableData array object.
			
			TableDataList tableDataList = null;
			bool isPeriodic;
			
			lock(this) {
				// Checks if this is a periodic solution.
				isPeriodic = ((PimsSolutionInfo) solutionInfo).IsPeriodic(solutionID);
				// Callers can tell the two cases apart: an empty list means the solution has no
				// periods to report, while null means the section is not defined here.
				if (isPeriodic == false)
					return new TableDataList();
				
				// Checks if the requested section was really defined for this object.
				if (typeof(AcrossReport).IsInstanceOfType(pimsReport) || typeof(AcrossTextReport).IsInstanceOfType(pimsReport)) {
					// Across reports and their text variants share the same builders. The four
					// weight-based section names choose draw or build, and rate or period total,
					// through the last two arguments.
					if (sectionName == "InventoryReport")
						return GetAcrossInventoryTables(pimsReport, pimsReport.ModelID);
					else if (sectionName == "WeightBasedInventoryDraw-Rate")
						return GetAcrossWeightBasedInventoryTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate, false);
					else if (sectionName == "WeightBasedInventoryBuild-Rate")
						return GetAcrossWeightBasedInventoryTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate, true);
					else if (sectionName == "WeightBasedInventoryDraw-PeriodTotal")
						return GetAcrossWeightBasedInventoryTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal, false);
					else if (sectionName == "WeightBasedInventoryBuild-PeriodTotal")
						return GetAcrossWeightBasedInventoryTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal, true);
				}
                else if (typeof(GlobalPeriodicFullSolutionReport).IsInstanceOfType(pimsReport) || typeof(GlobalPeriodicFullSolutionTextReport).IsInstanceOfType(pimsReport)) {
					// Global periodic reports get one combined table across all nodes, or a depot
					// table merged from one per-depot inventory table each.
					if (sectionName == "InventoryReport")
						return GetGlobalAcrossInventoryTables(pimsReport);
					else if (sectionName == "DepotInventoryReport") {
						int[] depotIDs;
						int count;
						TableDataList tableDataListTmp;
						TableData tableData, tableDataTmp = null;
						TableRow tableRow;
						string strTmp;

						// Depot tables are merged into the first usable one, so the result holds
						// at most one table.
						tableDataList = new TableDataList();
						// Gets all depot info for this solution.
						depotIDs = ((PimsSolutionInfo) solutionInfo).GetSolutionDepotIDs(solutionID);
						count = 0;
						// Each depot is built with GetAcrossInventoryTables using the depot ID as
						// the node. A depot with no inventory streams returns an empty list and is
						// skipped by the count check.
						foreach (int depotID in depotIDs) {
							tableDataListTmp = GetAcrossInventoryTables(pimsReport, depotID);
							// A depot table needs at least two rows (the period heading plus data)
							// to get a heading. Depots below that are left out of the merged
							// table.
							if (tableDataListTmp.Count == 1) {
								tableData = tableDataListTmp.GetTable(0);
								if (tableData.Count >= 2) {
									// Adds a heading row requested at position 1 that reads the
									// localized "At Depot:" text followed by the depot
									// description. The label spans the three left columns, and one
									// blank cell spans all period columns.
									tableRow = tableData.AddRow(1);
									tableRow.AsHead = true;
									strTmp = GetResourceString("At Depot:")+" ";
									strTmp += ((PimsSolutionInfo) solutionInfo).GetDepotDescription(solutionID, depotID);
									tableRow.AddCell(strTmp, CellAlignment.AlignLeft, 3);
									tableRow.AddCell("", CellAlignment.AlignRight, this.periodIDs.Length);
									// The first qualifying depot table becomes the container and
									// takes the Depot Inventory Report title and anchor. Each
									// later depot table is appended into it.
									if (count == 0) {
										tableDataList.AddExistedTable(tableData);
										tableDataTmp = tableData;
										tableDataTmp.Title = GetResourceString("Depot Inventory Report");
										tableDataTmp.Anchor.TextName = GetResourceString("Depot Inventory Report");
										tableDataTmp.Anchor.AnchorName = "Depot_Inventory_Report";
									}
									else 
										tableDataTmp.AppendTable(tableData);
									// count only distinguishes the first qualifying depot from
									// later ones. Depots skipped above do not advance it.
									count++;
								}
							}
						}
						return tableDataList;
					}
				}
                else if (typeof(SummarySolutionExcelSheet).IsInstanceOfType(pimsReport)) {
                    // The summary Excel sheet uses a different layout, built by GetInventorySheet
                    // for the report's own model.
                    if (sectionName == "InventoryReport")
                        return GetInventorySheet(pimsReport, pimsReport.ModelID);
                }
				
				// Reached for report types or sections this object does not handle.
				return null;
			}
		}

		/// <summary>
		/// Builds the per-node inventory table. For each inventory stream it lists opening stock,
		/// each kind of flow that has data, closing stock and the target and limit rows, all per
		/// period. It then adds group blocks with member closing stock, totals and the group's own
		/// limits. It returns an empty list when the node has no inventory streams.
		/// </summary>
		protected TableDataList GetAcrossInventoryTables (IPimsTableReport pimsReport, int nodeID) {
			// Creates a TableData array object for across inventory reports.
			lock(this) {
                bool nodeExisted;
                int globalModelID;
                ModelType modelType;
                bool isMultiPlant;
                ProcessSubmodelDataSrc psmDataSrc;
                UnitOfMeasureInfo uomInfo;
                MaterialPurchaseSaleDataSrc mpsDataSrc;
                SpecificationBlendDataSrc sbDataSrc;
                TransferDataSrc txDataSrc;
                GroupDataSrc grpDataSrc;
                MultiIntHashtable producedUnitMap, consumedUnitMap, producedBlendMap, consumedBlendMap,
                    purchaseMap, saleMap;
                MultiIntHashtable transInMap, transOutMap, periodInventoryMap;
                MultiIntHashtable periodGroupInvMap;
                Hashtable uniqueInvStreamMap;
                ArrayList inventoryStreamList;
                Hashtable existingStreamMap;
                ArrayList sGroupList;
                ArrayList groupMemberList;
                StreamIdentity memberStream;
                MultipleIntegerKey pairKey;
                DoubleValue theValue;
                double unitVal;
                double pbVWBasisID;
                MultiIntHashtable psmProducedVals, psmConsumedVals;
                bool psmExisted;
                DataRow[] groupInvRows;
                NumberFormatInfo numberFormat;
                double[] periodDays;
                TableDataList tableDataList;
                TableData tableDataTmp;
                int i;
                int periodID, streamID;
                string desc;
                TableRow tableRowTmp;
                TableCell tableCellTmp;
                int posStart;
                string strTmp;
                string anchorNameTmp;
                TocItem anchorTmp;
                string unitStrTmp;

                //Sets up some basic infomation.
                nodeExisted = ((PimsSolutionInfo) solutionInfo).IsModelID(solutionID, nodeID);
                // A node that is not a model ID, such as a depot passed in from GetTableDataList,
                // borrows the solution's global model ID for settings and unit-of-measure lookups.
                if (nodeExisted == false)
                    globalModelID = ((PimsSolutionInfo) solutionInfo).GetGlobalModelID(solutionID);
                else
                    globalModelID = nodeID;
                modelType = ((PimsSolutionInfo)solutionInfo).GetModelType(solutionID);
                // Transfer rows exist only for the two multi-plant model types. The Transfer In
                // and Transfer Out blocks test the same flag, so their maps are read only when
                // they were filled.
                isMultiPlant = modelType == ModelType.MultiPlant || modelType == ModelType.MultiPeriodPlant;
                
                //Gets all dependent data sources.
                psmDataSrc = (ProcessSubmodelDataSrc) dataSrcRefList[0];
                // These casts, together with the one on the line above, throw InvalidCastException
                // if a slot holds another type. GetDataSourceRefType lists the type expected at
                // each index.
                uomInfo = (UnitOfMeasureInfo) dataSrcRefList[1];
                mpsDataSrc = (MaterialPurchaseSaleDataSrc) dataSrcRefList[2];
                sbDataSrc = (SpecificationBlendDataSrc) dataSrcRefList[3];
                txDataSrc = (TransferDataSrc) dataSrcRefList[4];
                grpDataSrc = (GroupDataSrc)this.dataSrcRefList[5];

                // Initializes variables.
                producedUnitMap = null;
                consumedUnitMap = null;
                producedBlendMap = null;
                consumedBlendMap = null;
                purchaseMap = null;
                saleMap = null;
                transOutMap = null;
                transInMap = null;
                periodInventoryMap = null;
                // The maps set to null here are created by the ref calls below. The group map and
                // the two group collections are created here because this method fills them
                // itself.
                periodGroupInvMap = new MultiIntHashtable(2);
                inventoryStreamList = null;
                uniqueInvStreamMap = null;
                existingStreamMap = new Hashtable(20);
                sGroupList = new ArrayList(20);
                groupMemberList = null;
                psmProducedVals = null;
                psmConsumedVals = null;

                // vwBasisID is the node's basis ID. The Produced on Units and Consumed on Units
                // rows compare a stream's basis against it, instead of against the value's own
                // basis as the other flow rows do.
                int vwBasisID = ((PimsSolutionInfo)solutionInfo).GetVWBasisID(solutionID, nodeID);

                // Collects basic units data.
                psmExisted = psmDataSrc.GetStreamProduceComsumeInfo(nodeID, true, ref psmConsumedVals);
                // The call with true fills psmConsumedVals and the call with false fills
                // psmProducedVals. Both maps are keyed by period ID and stream ID and hold
                // DoubleValue entries.
                psmExisted = psmDataSrc.GetStreamProduceComsumeInfo(nodeID, false, ref psmProducedVals);
                // The purchase and sale maps use the same period-and-stream key and DoubleValue
                // entries carrying Val, VWBasisID and BadValue.
                mpsDataSrc.GetPurchaseDispositionValues(nodeID, ref purchaseMap);
                mpsDataSrc.GetSaleDispositionValues(nodeID, ref saleMap);

                // Collects blending information.
                sbDataSrc.GetBlendingProduceConsumeInfo(nodeID, false, ref producedBlendMap,
                    ref producedUnitMap);
                // The call with false fills the produced blend and unit maps, and the call with
                // true fills the consumed pair. The unit map of each pair supplies the value used
                // below when a stream's basis ID is not 1.
                sbDataSrc.GetBlendingProduceConsumeInfo(nodeID, true, ref consumedBlendMap,
                    ref consumedUnitMap);
                int showRecurse = ((PimsSolutionInfo)this.solutionInfo).GetIntegerSetting(solutionID, caseID, globalModelID, "XDR_InventorySpecBlendsInRecursedPools");


                // Collects transfer information.
                if (isMultiPlant) {
                    // The call with false fills transInMap and the call with true fills
                    // transOutMap.
                    txDataSrc.GetTransferValues(nodeID, false, ref transInMap);
                    txDataSrc.GetTransferValues(nodeID, true, ref transOutMap);
                }
                
                // Collects inventory infomation.
                // Gets a list of inventory streams that have data across periods.
                GetInventoryData(nodeID, ref periodInventoryMap, ref inventoryStreamList, ref uniqueInvStreamMap);					

                // Gets all group inventory data for this node.
                groupInvRows = this.DoNodeFiltering("PrGroupInventory", nodeID, null);


                numberFormat = null;
                // Cloning leaves the report's own format untouched. Zero decimal digits make every
                // "N" format below print whole numbers with group separators; for example, 1234.6
                // prints as 1,235 under a culture that uses commas.
                numberFormat = (NumberFormatInfo) ((IHasNumberFormat) pimsReport).NumberFormat.Clone();
                numberFormat.NumberDecimalDigits = 0;

                //Starts to create the report.
                tableDataList = new TableDataList();
                
                // Checks if any inventory data is entered.
                if (inventoryStreamList.Count == 0) {
                    // Depot merging in GetTableDataList relies on this empty list to skip nodes
                    // with no inventory streams.
                    tableDataList = new TableDataList();
                    return tableDataList;
                }

                // Creates column specs for inventory tables.
                FixPositionColumnSpec[] colArray = new FixPositionColumnSpec[3 + this.periodIDs.Length];
                // Fixed-position layout: tag at position 1 (width 4), description at 6 (width 21),
                // unit at 28 (width 10), then one width-11 column per period.
                colArray[0] = new FixPositionColumnSpec(1, 4);
                colArray[1] = new FixPositionColumnSpec(6, 21);
                colArray[2] = new FixPositionColumnSpec(28, 10);
                posStart = 39;
                for (i = 0; i < this.periodIDs.Length; i++) {
                    // Each period column starts 12 positions after the previous one. With three
                    // periods they start at 39, 51 and 63, leaving one blank position between
                    // columns.
                    colArray[3 + i] = new FixPositionColumnSpec(posStart + i * 12, 11);
                }

                //Creates the table for the inventory report.
                tableDataTmp = pimsReport.CreateTableData(colArray);
                tableDataList.AddExistedTable(tableDataTmp);

                // Sets title.
                strTmp = GetResourceString("Inventory Report");
                anchorNameTmp = "Inventory_Report";
                tableDataTmp.Title = strTmp;
                // Sets and adds anchors.
                anchorTmp = new TocItem();
                anchorTmp.TextName = strTmp;
                anchorTmp.AnchorName = anchorNameTmp;
                // The anchor records the page the paging report is on when this table is created.
                // The cast throws if the report does not implement IPagingReport.
                anchorTmp.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                tableDataTmp.Anchor = anchorTmp;

                // Adds in titles.
                tableRowTmp = tableDataTmp.AddRow();
                tableRowTmp.AsHead = true;
                tableRowTmp.AddCell("", CellAlignment.AlignLeft, 3);
                // periodDays[i] uses the same index as periodIDs[i], so day counts and map keys
                // stay aligned per column.
                periodDays = new double[this.periodIDs.Length];
                string periodUnits = solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "TIME");
                for (i = 0; i < this.periodIDs.Length; i++) {
                    periodDays[i] = ((PimsSolutionInfo) solutionInfo).PeriodDays(solutionID, caseID, i);
                    strTmp = ((PimsSolutionInfo) solutionInfo).PeriodDescription(solutionID, caseID, i);
                    tableCellTmp = tableRowTmp.AddCell(strTmp, CellAlignment.AlignRight);
                    // Day counts are truncated for the second heading line. For example, 30.5 days
                    // with a time setting of "DAYS" shows "30 DAYS".
                    tableCellTmp.SecondRowText = ((int)periodDays[i]).ToString() + " " + periodUnits;
               }
 
                // Adds in data.
                foreach (StreamIdentity iStrm in inventoryStreamList) {
                    // Each stream block is a heading row with tag, description and unit, then
                    // Opening, the flow rows that have data, Closing, a blank row, Target, Minimum
                    // and Maximum, and a final blank row spanning all columns.
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell(iStrm.Name, CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell(iStrm.Description, CellAlignment.AlignLeft, 1, true);
                    // The unit text is looked up under the global model ID with the stream's own
                    // basis ID.
                    strTmp = uomInfo.GetUOM(globalModelID, iStrm.ID, iStrm.VWBasisID);
                    tableRowTmp.AddCell(strTmp, CellAlignment.AlignLeft, 1, true);
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableRowTmp.AddCell();
                    }

                    // Master inventory
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell(GetResourceString("Opening Inventory"), CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableCellTmp = tableRowTmp.AddCell();
                        // Every lookup builds a fresh two-part key, period ID first and stream ID
                        // second, which matches how GetInventoryData and the dependent sources key
                        // their maps.
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (periodInventoryMap.ContainsKey(pairKey) == true) {
                            DataRow rowTemp = (DataRow) periodInventoryMap[pairKey];
                            if (rowTemp.IsNull(5) == false) {
                                // Opening is column 5 and is scaled by 1000. For example, 12.345
                                // prints as 12,345. A null value or a missing key leaves the cell
                                // blank.
                                unitVal = (double) rowTemp[5] * 1000;
                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                            }
                        }
                    }

                    // Purchase
                    bool purchaseExists = false;
                    // The scan stops at the first period that has a purchase entry. When no period
                    // has one, the Purchases row is left out entirely. Every optional flow row
                    // below follows this pattern.
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (purchaseMap.ContainsKey(pairKey) == true) {
                            purchaseExists = true;
                            break;
                        }
                    }
                    if (purchaseExists == true) {
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.AddCell();
                        tableRowTmp.AddCell(GetResourceString("Purchases"), CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell();
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            // The conversion factor is fetched per period for this node and
                            // stream. It is used only when the value's basis differs from the
                            // stream's.
                            pbVWBasisID = uomInfo.GetVTW(nodeID, this.periodIDs[i], iStrm.ID);
                            tableCellTmp = tableRowTmp.AddCell();
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, iStrm.ID);
                            if (purchaseMap.ContainsKey(pairKey) == true) {
                                theValue = (DoubleValue) purchaseMap[pairKey];
                                if (theValue.BadValue == false) {
                                    // When the bases match, the displayed value is rate × days ×
                                    // 1000. For example, 2.5 per day over 30 days prints as
                                    // 75,000.
                                    if (theValue.VWBasisID == iStrm.VWBasisID) {
                                        unitVal = theValue.Val * periodDays[i] * 1000;
                                        tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                    }
                                    else {
                                        // When the bases differ, the value is divided by the
                                        // factor if the stream's basis ID is 1 and multiplied by
                                        // it otherwise. With a factor of 0.8, 75,000 becomes
                                        // 93,750 or 60,000. A zero factor leaves the cell blank.
                                        if (pbVWBasisID != 0) {
                                            if (iStrm.VWBasisID == 1)
                                                unitVal = theValue.Val * periodDays[i] * 1000 / pbVWBasisID;
                                            else
                                                unitVal = theValue.Val * periodDays[i] * 1000 * pbVWBasisID;
                                            tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Transfers In
                    if (isMultiPlant) {
                        // Transfer In reads transInMap and builds and converts its cells exactly
                        // as Purchases does.
                        bool transInExists = false;
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, iStrm.ID);
                            if (transInMap.ContainsKey(pairKey) == true) {
                                transInExists = true;
                                break;
                            }
                        }
                        if (transInExists == true) {
                            tableRowTmp = tableDataTmp.AddRow();
                            tableRowTmp.AddCell();
                            tableRowTmp.AddCell(GetResourceString("Transfer In"), CellAlignment.AlignLeft, 1, true);
                            tableRowTmp.AddCell();
                            for (i = 0; i < this.periodIDs.Length; i++) {
                                pbVWBasisID = uomInfo.GetVTW(nodeID, this.periodIDs[i], iStrm.ID);
                                tableCellTmp = tableRowTmp.AddCell();
                                pairKey = new MultipleIntegerKey(2);
                                pairKey.SetValue(0, this.periodIDs[i]);
                                pairKey.SetValue(1, iStrm.ID);
                                if (transInMap.ContainsKey(pairKey) == true) {
                                    theValue = (DoubleValue) transInMap[pairKey];
                                    if (theValue.BadValue == false) {
                                        if (theValue.VWBasisID == iStrm.VWBasisID) {
                                            unitVal = theValue.Val * periodDays[i] * 1000;
                                            tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                        }
                                        else {
                                            if (pbVWBasisID != 0) {
                                                if (iStrm.VWBasisID == 1)
                                                    unitVal = theValue.Val * periodDays[i] * 1000 / pbVWBasisID;
                                                else
                                                    unitVal = theValue.Val * periodDays[i] * 1000 * pbVWBasisID;
                                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // Produced in Unit
                    bool produceUnitExists = false;
                    // Produced on Units reads psmProducedVals with the same key and scan-first
                    // pattern.
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (psmProducedVals.ContainsKey(pairKey) == true) {
                            produceUnitExists = true;
                            break;
                        }
                    }
                    if (produceUnitExists == true) {
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.AddCell();
                        tableRowTmp.AddCell(GetResourceString("Produced on Units"), CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell();
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            pbVWBasisID = uomInfo.GetVTW(nodeID, this.periodIDs[i], iStrm.ID);
                            tableCellTmp = tableRowTmp.AddCell();
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, iStrm.ID);
                            if (psmProducedVals.ContainsKey(pairKey) == true) {
                                theValue = (DoubleValue) psmProducedVals[pairKey];
                                if (theValue.BadValue == false) {
                                    // The comparison here is with the node's basis ID from
                                    // GetVWBasisID, so a value whose own basis differs still
                                    // prints unconverted when the stream matches the node.
                                    if (vwBasisID == iStrm.VWBasisID) {
                                        unitVal = theValue.Val * periodDays[i] * 1000;
                                        tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                    }
                                    else {
                                        if (pbVWBasisID != 0) {
                                            if (iStrm.VWBasisID == 1)
                                                unitVal = theValue.Val * periodDays[i] * 1000 / pbVWBasisID;
                                            else
                                                unitVal = theValue.Val * periodDays[i] * 1000 * pbVWBasisID;
                                            tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Produced in Blending
                    bool prodPBExists = false;
                    // Produced in Blending appears only when producedBlendMap has a key for some
                    // period. Its cells use no conversion factor.
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (producedBlendMap.ContainsKey(pairKey) == true) {
                            prodPBExists = true;
                            break;
                        }
                    }
                    if (prodPBExists == true) {
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.AddCell();
                        tableRowTmp.AddCell(GetResourceString("Produced in Blending"), CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell();
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            tableCellTmp = tableRowTmp.AddCell();
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, iStrm.ID);
                            if (producedBlendMap.ContainsKey(pairKey) == true) {
                                theValue = (DoubleValue) producedBlendMap[pairKey];
                                if (theValue.BadValue == false) {
                                    // Streams with basis ID 1 show the blend value × days × 1000.
                                    // For other streams the cell takes its number from
                                    // producedUnitMap at the same key instead.
                                    if (1 == iStrm.VWBasisID) {
                                        unitVal = theValue.Val * periodDays[i] * 1000;
                                        tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                    }
                                    else {
                                        // If producedUnitMap lacks the key, or holds a null or bad
                                        // value, the cell stays blank even though the blend map
                                        // had an entry.
                                        if (producedUnitMap.ContainsKey(pairKey) == true) {
                                            theValue = (DoubleValue) producedUnitMap[pairKey];
                                            if (theValue != null && theValue.BadValue == false) {
                                                unitVal = theValue.Val * periodDays[i] * 1000;
                                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // ConsumedUnitsVals
                    bool totConsumedChk = false;
                    // Consumed on Units mirrors Produced on Units, reading psmConsumedVals and
                    // comparing against the node's basis ID.
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (psmConsumedVals.ContainsKey(pairKey) == true) {
                            totConsumedChk = true;
                            break;
                        }
                    }
                    if (totConsumedChk == true) {
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.AddCell();
                        tableRowTmp.AddCell(GetResourceString("Consumed on Units"), CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell();
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            pbVWBasisID = uomInfo.GetVTW(nodeID, this.periodIDs[i], iStrm.ID);
                            tableCellTmp = tableRowTmp.AddCell();
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, iStrm.ID);
                            if (psmConsumedVals.ContainsKey(pairKey) == true) {
                                theValue = (DoubleValue) psmConsumedVals[pairKey];
                                if (theValue.BadValue == false) {
                                    if (vwBasisID == iStrm.VWBasisID) {
                                        unitVal = theValue.Val * periodDays[i] * 1000;
                                        tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                    }
                                    else {
                                        if (pbVWBasisID != 0) {
                                            if (iStrm.VWBasisID == 1)
                                                unitVal = theValue.Val * periodDays[i] * 1000 / pbVWBasisID;
                                            else
                                                unitVal = theValue.Val * periodDays[i] * 1000 * pbVWBasisID;
                                            tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    // Consumed in Blending
                    bool consPBExists = false;
                    // Consumed in Blending mirrors Produced in Blending, using consumedBlendMap
                    // and, for streams whose basis ID is not 1, consumedUnitMap.
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (consumedBlendMap.ContainsKey(pairKey) == true) {
                            consPBExists = true;
                            break;
                        }
                    }
                    if (consPBExists == true) {
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.AddCell();
                        tableRowTmp.AddCell(GetResourceString("Consumed in Blending"), CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell();
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            tableCellTmp = tableRowTmp.AddCell();
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, iStrm.ID);
                            if (consumedBlendMap.ContainsKey(pairKey) == true) {
                                theValue = (DoubleValue) consumedBlendMap[pairKey];
                                if (theValue.BadValue == false) {
                                    if (1 == iStrm.VWBasisID) {
                                        unitVal = theValue.Val * periodDays[i] * 1000;
                                        tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                    }
                                    else {
                                        if (consumedUnitMap.ContainsKey(pairKey) == true) {
                                            theValue = (DoubleValue) consumedUnitMap[pairKey];
                                            if (theValue != null && theValue.BadValue == false) {
                                                unitVal = theValue.Val * periodDays[i] * 1000;
                                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // Sales
                    bool saleExists = false;
                    // Sales follows the purchase rules: same-basis values are scaled directly, and
                    // other values are converted by the per-period factor.
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (saleMap.ContainsKey(pairKey) == true) {
                            saleExists = true;
                            break;
                        }
                    }
                    if (saleExists == true) {
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.AddCell();
                        tableRowTmp.AddCell(GetResourceString("Sales"), CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell();
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            pbVWBasisID = uomInfo.GetVTW(nodeID, this.periodIDs[i], iStrm.ID);
                            tableCellTmp = tableRowTmp.AddCell();
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, iStrm.ID);
                            if (saleMap.ContainsKey(pairKey) == true) {
                                theValue = (DoubleValue) saleMap[pairKey];
                                if (theValue.BadValue == false) {
                                    if (theValue.VWBasisID == iStrm.VWBasisID) {
                                        unitVal = theValue.Val * periodDays[i] * 1000;
                                        tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                    }
                                    else {
                                        if (pbVWBasisID != 0) {
                                            if (iStrm.VWBasisID == 1)
                                                unitVal = theValue.Val * periodDays[i] * 1000 / pbVWBasisID;
                                            else
                                                unitVal = theValue.Val * periodDays[i] * 1000 * pbVWBasisID;
                                            tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Transfers Out
                    if (isMultiPlant) {
                        // Transfer Out reads transOutMap. Like Transfer In, it exists only for
                        // multi-plant models.
                        bool transOutExists = false;
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, iStrm.ID);
                            if (transOutMap.ContainsKey(pairKey) == true) {
                                transOutExists = true;
                                break;
                            }
                        }
                        if (transOutExists == true) {
                            tableRowTmp = tableDataTmp.AddRow();
                            tableRowTmp.AddCell();
                            tableRowTmp.AddCell(GetResourceString("Transfer Out"), CellAlignment.AlignLeft, 1, true);
                            tableRowTmp.AddCell();
                            for (i = 0; i < this.periodIDs.Length; i++) {
                                pbVWBasisID = uomInfo.GetVTW(nodeID, this.periodIDs[i], iStrm.ID);
                                tableCellTmp = tableRowTmp.AddCell();
                                pairKey = new MultipleIntegerKey(2);
                                pairKey.SetValue(0, this.periodIDs[i]);
                                pairKey.SetValue(1, iStrm.ID);
                                if (transOutMap.ContainsKey(pairKey) == true) {
                                    theValue = (DoubleValue) transOutMap[pairKey];
                                    if (theValue.BadValue == false) {
                                        if (theValue.VWBasisID == iStrm.VWBasisID) {
                                            unitVal = theValue.Val * periodDays[i] * 1000;
                                            tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                        }
                                        else {
                                            if (pbVWBasisID != 0) {
                                                if (iStrm.VWBasisID == 1)
                                                    unitVal = theValue.Val * periodDays[i] * 1000 / pbVWBasisID;
                                                else
                                                    unitVal = theValue.Val * periodDays[i] * 1000 * pbVWBasisID;
                                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Master inventory
                    tableRowTmp = tableDataTmp.AddRow();
                    // Closing inventory comes from column 6, scaled by 1000, and is blank when
                    // null or absent.
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell(GetResourceString("Closing Inventory"), CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableCellTmp = tableRowTmp.AddCell();
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (periodInventoryMap.ContainsKey(pairKey) == true) {
                            DataRow rowTemp = (DataRow) periodInventoryMap[pairKey];
                            if (rowTemp.IsNull(6) == false) {
                                unitVal = (double)rowTemp[6] * 1000;
                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                            }
                        }
                    }

                    // Blank Row
                    tableRowTmp = tableDataTmp.AddRow();
                    // The blank separator row needs 3 + period-count empty cells to fill every
                    // column.
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++)
                        tableRowTmp.AddCell();
                    
                    // Target inventory
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell(GetResourceString("Target Inventory"), CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    // Target is column 7. Column 8 holds the basis ID, so the minimum and maximum
                    // below use columns 9 and 10.
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableCellTmp = tableRowTmp.AddCell();
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (periodInventoryMap.ContainsKey(pairKey) == true) {
                            DataRow rowTemp = (DataRow) periodInventoryMap[pairKey];
                            if (rowTemp.IsNull(7) == false) {
                                unitVal = (double) rowTemp[7] * 1000;
                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                            }
                        }
                    }

                    // Minimum inventory
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell(GetResourceString("Minimum Inventory"), CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableCellTmp = tableRowTmp.AddCell();
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (periodInventoryMap.ContainsKey(pairKey) == true) {
                            DataRow rowTemp = (DataRow) periodInventoryMap[pairKey];
                            // Minimum inventory is column 9 of the PrInventory row.
                            if (rowTemp.IsNull(9) == false) {
                                unitVal = (double)rowTemp[9] * 1000;
                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                            }
                        }
                    }

                    // Maximum inventory
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell(GetResourceString("Maximum Inventory"), CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableCellTmp = tableRowTmp.AddCell();
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, iStrm.ID);
                        if (periodInventoryMap.ContainsKey(pairKey) == true) {
                            DataRow rowTemp = (DataRow) periodInventoryMap[pairKey];
                            // Maximum inventory is column 10 of the PrInventory row.
                            if (rowTemp.IsNull(10) == false) {
                                unitVal = (double)rowTemp[10] * 1000;
                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                            }
                        }
                    }

                    // Blank Row
                    tableRowTmp = tableDataTmp.AddRow();
                    // The closing blank row is a single cell spanning all 3 + period-count
                    // columns.
                    tableRowTmp.AddCell("", CellAlignment.AlignLeft, this.periodIDs.Length + 3);
                }//foreach(StreamIdentity ...

                // Group inventory.
                foreach (DataRow rowTmp in groupInvRows) {
                    // Group rows need a period (2), a group ID (4) and a group tag (8). The
                    // description (9) may be null and is then shown as an empty string.
                    if (rowTmp.IsNull(2) == false && rowTmp.IsNull(4) == false
                        && rowTmp.IsNull(8) == false) {
                        periodID = (int) rowTmp[2];
                        streamID = (int) rowTmp[4];
                        // existingStreamMap lets each group appear once, in the order of its first
                        // row, while every row still goes into periodGroupInvMap.
                        if (existingStreamMap.ContainsKey(streamID) == false) {
                            StreamIdentity newStreamIdentity = new StreamIdentity();
                            newStreamIdentity.ID = streamID;
                            newStreamIdentity.Name = (string) rowTmp[8];
                            if (rowTmp.IsNull(9) == false)
                                desc = (string) rowTmp[9];
                            else
                                desc = "";
                            newStreamIdentity.Description = desc;
                            sGroupList.Add(newStreamIdentity);
                            existingStreamMap.Add(streamID, streamID);
                        }
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, periodID);
                        pairKey.SetValue(1, streamID);
                        // The group map uses the same period-and-ID key shape as the stream map
                        // but is kept separate, so group IDs and stream IDs never collide.
                        periodGroupInvMap.Add(pairKey, rowTmp);
                    }
                }
                // Each group block is a heading row, member rows, an optional total row, a blank
                // row, the group's Target, Minimum and Maximum rows, and a final blank row
                // spanning all columns.
                foreach (StreamIdentity groupStream in sGroupList) {
                    // Group name.
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell(groupStream.Name, CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell(groupStream.Description, CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableRowTmp.AddCell();
                    }
                    strTmp = "";
                    bool isMultiUOMGroup = false;
                    // Totals and bad-value flags are reset for every group, one slot per period
                    // column.
                    double[] totInvSum = new double[this.periodIDs.Length];
                    bool[] hasBadInv = new bool[this.periodIDs.Length];
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        totInvSum[i] = 0.0;
                        hasBadInv[i] = false;
                    }
                    // When GetGroupMembers returns false there are no member rows. The total row
                    // then shows an empty unit and 0 in every period, because nothing marked the
                    // group multi-unit or bad.
                    if (grpDataSrc.GetGroupMembers(nodeID, groupStream.ID, nodeID, ref groupMemberList)) {
                        foreach (int memberID in groupMemberList) {
                            // Members with no PrInventory rows for this node are skipped and add
                            // nothing to the totals.
                            if (uniqueInvStreamMap.ContainsKey(memberID) == true) {
                                memberStream = (StreamIdentity) uniqueInvStreamMap[memberID];
                                // Recipe pool name.
                                tableRowTmp = tableDataTmp.AddRow();
                                tableCellTmp = tableRowTmp.AddCell(memberStream.Name, CellAlignment.AlignLeft);
                                // BeginSpace indents the member tag under the group heading.
                                tableCellTmp.BeginSpace = 3;
                                tableRowTmp.AddCell(memberStream.Description, CellAlignment.AlignLeft);
                                unitStrTmp = uomInfo.GetUOM(globalModelID, memberStream.ID, memberStream.VWBasisID);
                                // The first member's unit becomes the group unit, and the first
                                // member with a different unit marks the group multi-unit. For
                                // example, units BBL, BBL, MT set the flag at the third member.
                                if (strTmp == "")
                                    strTmp = unitStrTmp;
                                else if (strTmp != unitStrTmp)
                                    isMultiUOMGroup = true;
                                tableRowTmp.AddCell(unitStrTmp, CellAlignment.AlignLeft);
                                for (i = 0; i < this.periodIDs.Length; i++) {
                                    tableCellTmp = tableRowTmp.AddCell();
                                    pairKey = new MultipleIntegerKey(2);
                                    pairKey.SetValue(0, this.periodIDs[i]);
                                    pairKey.SetValue(1, memberStream.ID);
                                    if (periodInventoryMap.ContainsKey(pairKey) == true) {
                                        DataRow rowTemp = (DataRow) periodInventoryMap[pairKey];
                                        if (rowTemp.IsNull(6) == false) {
                                            unitVal = (double) rowTemp[6] * 1000;
                                            tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                            // Member closing values are summed per period while
                                            // units agree. For example, 1.2 and 0.8 print as 1,200
                                            // and 800, and the total is 2,000.
                                            if (isMultiUOMGroup == false)
                                                totInvSum[i] += unitVal;
                                        }
                                        else {
                                            // A null closing value blanks that period's total. A
                                            // member with no key for a period adds nothing and
                                            // does not blank the total.
                                            hasBadInv[i] = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The bold total row is left out for multi-unit groups, since their sum would
                    // mix units.
                    if (isMultiUOMGroup == false) {
                        // Group Totals.
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.Bold = true;
                        tableRowTmp.AddCell();
                        tableRowTmp.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell(strTmp, CellAlignment.AlignLeft, 1, true);
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            tableCellTmp = tableRowTmp.AddCell();
                            if (hasBadInv[i] == false)
                                tableCellTmp.Text = totInvSum[i].ToString("N", numberFormat);
                        }

                    }
                    // Blank Row
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++)
                        tableRowTmp.AddCell();

                    // Group Target inventory
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.Bold = true;
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell(GetResourceString("Target Inventory"), CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableCellTmp = tableRowTmp.AddCell();
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, groupStream.ID);
                        if (periodGroupInvMap.ContainsKey(pairKey) == true) {
                            DataRow rowTemp = (DataRow) periodGroupInvMap[pairKey];
                            // The group Target comes from column 10 of the group inventory row,
                            // keyed by period and group ID.
                            if (rowTemp.IsNull(10) == false) {
                                unitVal = (double) rowTemp[10] * 1000;
                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                            }
                        }
                    }

                    // Group Minimum inventory
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.Bold = true;
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell(GetResourceString("Minimum Inventory"), CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableCellTmp = tableRowTmp.AddCell();
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, groupStream.ID);
                        if (periodGroupInvMap.ContainsKey(pairKey) == true) {
                            DataRow rowTemp = (DataRow) periodGroupInvMap[pairKey];
                            // The group minimum is column 5 in the group query, not column 9 as in
                            // PrInventory.
                            if (rowTemp.IsNull(5) == false) {
                                unitVal = (double) rowTemp[5] * 1000;
                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                            }
                        }
                    }

                    // Group Maximum inventory
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.Bold = true;
                    tableRowTmp.AddCell();
                    tableRowTmp.AddCell(GetResourceString("Maximum Inventory"), CellAlignment.AlignLeft, 1, true);
                    tableRowTmp.AddCell();
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        tableCellTmp = tableRowTmp.AddCell();
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, this.periodIDs[i]);
                        pairKey.SetValue(1, groupStream.ID);
                        if (periodGroupInvMap.ContainsKey(pairKey) == true) {
                            DataRow rowTemp = (DataRow) periodGroupInvMap[pairKey];
                            // The group maximum is column 6 in the group query.
                            if (rowTemp.IsNull(6) == false) {
                                unitVal = (double) rowTemp[6] * 1000;
                                tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                            }
                        }
                    }

                    // Group Blank Row
                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell("", CellAlignment.AlignLeft, this.periodIDs.Length + 3);
                }

                return tableDataList;
            }// lock(this)
		}// End of GetAcrossInventoryTables.
		
        /// <summary>
        /// Builds one table covering every node of the solution except the report's own model. Each
        /// node with inventory lists its streams with an opening column and per-period closing
        /// values. A closing value that equals a limit is flagged.
        /// </summary>
        protected TableDataList GetGlobalAcrossInventoryTables(IPimsTableReport pimsReport) {
            // Creates a TableData array object to include all nodes' inventory tables.
            lock (this) {
                int i;
                int periodID;
                int[] nodeIDs;
                int globalModelID;
                double unitVal, totalVal;
                bool badValExisted;
                UnitOfMeasureInfo uomInfo;
                MultiIntHashtable periodInventoryMap = null;
                ArrayList invStreamList = null;
                Hashtable uniqueInvStreamMap = null;
                TableDataList tableDataList;
                TableData tableData;
                TableRow tableRow;
                TableCell tableCell;
                NumberFormatInfo numberFormat;
                MultipleIntegerKey pairKey;
                TableCell openingTableCell = null;
                FixPositionColumnSpec[] colSpecArray;
                int posStart;
                TocItem anchorTmp;
                string strTmp, anchorNameTmp;

                // The report's ModelID acts as the global model, which the node loop skips.
                nodeIDs = ((PimsSolutionInfo)solutionInfo).GetSolutionModelIDs(solutionID);
                globalModelID = pimsReport.ModelID;
                uomInfo = (UnitOfMeasureInfo)dataSrcRefList[1];

                tableDataList = new TableDataList();

                // Creates column specs for inventory tables.
                colSpecArray = new FixPositionColumnSpec[4 + this.periodIDs.Length];
                colSpecArray[0] = new FixPositionColumnSpec(1, 4);
                colSpecArray[1] = new FixPositionColumnSpec(6, 21);
                colSpecArray[2] = new FixPositionColumnSpec(28, 10);
                posStart = 39;
                // The loop runs period-count + 1 times, filling columns 3 to 3 + period-count.
                // Column 3 is Opening and the rest are periods; with two periods they start at 39,
                // 51 and 63.
                for (i = 0; i < this.periodIDs.Length + 1; i++) {
                    colSpecArray[3 + i] = new FixPositionColumnSpec(posStart + i * 12, 11);
                }
                //Creates the table for the inventory report.
                tableData = pimsReport.CreateTableData(colSpecArray);
                tableDataList.AddExistedTable(tableData);

                // Sets title.
                strTmp = GetResourceString("Inventory Report");
                anchorNameTmp = "Inventory_Report";
                tableData.Title = strTmp;
                // Sets and adds anchors.
                anchorTmp = new TocItem();
                anchorTmp.TextName = strTmp;
                anchorTmp.AnchorName = anchorNameTmp;
                anchorTmp.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                tableData.Anchor = anchorTmp;

                numberFormat = null;
                numberFormat = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numberFormat.NumberDecimalDigits = 0;

                // The heading row has a blank spanning two columns, then Units, Opening and one
                // period description each, for 4 + period-count cells in total.
                tableRow = tableData.AddRow();
                tableRow.AsHead = true;
                // Sets up table headings.
                tableRow.AddCell("", CellAlignment.AlignLeft, 2);
                tableRow.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);
                tableRow.AddCell(GetResourceString("Opening"), CellAlignment.AlignRight);
                for (i = 0; i < this.periodIDs.Length; i++) {
                    strTmp = ((PimsSolutionInfo) solutionInfo).PeriodDescription(solutionID, caseID, i);
                    tableRow.AddCell(strTmp, CellAlignment.AlignRight);
                }
                
                // Adds in data.
                foreach (int nodeID in nodeIDs) {
                    // Skipping the report's own model ID keeps global model rows out of the
                    // per-node listing.
                    if (nodeID != globalModelID) {
                        // Each call replaces the three collections through ref, so lookups for
                        // this node see only its own rows.
                        bool inventoryDataExisted = GetInventoryData(nodeID, ref periodInventoryMap, ref invStreamList, ref uniqueInvStreamMap);
                        if (inventoryDataExisted == true) {

                            tableRow = tableData.AddRow();
                            tableRow.AddCell();
                            // Model name.
                            strTmp = ((PimsSolutionInfo)solutionInfo).GetModelName(solutionID, nodeID);
                            tableRow.AddCell(strTmp, CellAlignment.AlignLeft, 1, true);
                            tableRow.AddCell();
                            tableRow.AddCell();
                            for (i = 0; i < this.periodIDs.Length; i++) {
                                tableRow.AddCell();
                            }

                            foreach (StreamIdentity tmpStrm in invStreamList) {
                                tableRow = tableData.AddRow();
                                tableRow.AddCell(tmpStrm.Name, CellAlignment.AlignLeft, 1, true);
                                tableRow.AddCell(tmpStrm.Description, CellAlignment.AlignLeft, 1, true);
                                // Here the unit is looked up with the node's own ID, whereas the
                                // per-node table uses the global model ID.
                                strTmp = uomInfo.GetUOM(nodeID, tmpStrm.ID, tmpStrm.VWBasisID);
                                tableRow.AddCell(strTmp, CellAlignment.AlignLeft, 1, true);

                                // Master inventory
                                for (i = 0; i < this.periodIDs.Length; i++) {
                                    periodID = this.periodIDs[i];
                                    // The opening cell is created only on the first pass, before
                                    // the first period cell, so it lands in the Opening column and
                                    // stays reachable for filling.
                                    if (i  == 0)
                                        openingTableCell = tableRow.AddCell();
                                    tableCell = tableRow.AddCell();
                                    pairKey = new MultipleIntegerKey(2);
                                    pairKey.SetValue(0, periodID);
                                    pairKey.SetValue(1, tmpStrm.ID);
                                    if (periodInventoryMap.ContainsKey(pairKey) == true) {
                                        DataRow rowTemp = (DataRow) periodInventoryMap[pairKey];
                                        // Only the first period's opening value is shown. Later
                                        // periods contribute closing values only.
                                        if (i == 0 && openingTableCell != null && rowTemp.IsNull(5) == false) {
                                            unitVal = (double) rowTemp[5] * 1000;
                                            openingTableCell.Text = unitVal.ToString("N", numberFormat);
                                        }
                                        // totalVal keeps the scaled closing value for the limit
                                        // checks. A null closing skips both checks.
                                        totalVal = 0;
                                        if (rowTemp.IsNull(6) == false) {
                                            totalVal = (double) rowTemp[6] * 1000;
                                            tableCell.Text = totalVal.ToString("N", numberFormat);
                                            badValExisted = false;
                                        }
                                        else
                                            badValExisted = true;
                                        // Equality is exact after scaling. For example, a closing
                                        // of 0.5 and a minimum of 0.5 give 500 == 500, which sets
                                        // ">" and adds the lower-limit note.
                                        if (badValExisted == false && rowTemp.IsNull(9) == false) {
                                            unitVal = (double) rowTemp[9] * 1000;
                                            if (unitVal == totalVal) {
                                                tableCell.FlagText = ">";
                                                tableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
                                            }
                                        }
                                        // The maximum is checked second, so when a closing value
                                        // equals both limits, "<" replaces ">".
                                        if (badValExisted == false && rowTemp.IsNull(10) == false) {
                                            unitVal = (double) rowTemp[10] * 1000;
                                            if (unitVal == totalVal) {
                                                tableCell.FlagText = "<";
                                                tableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
                                            }
                                        }
                                    }
                                }
                            } // foreach (StreamIdentity tmpStrm in invStreamList).
                            // Blank Row
                            tableRow = tableData.AddRow();
                            // The separator after each node spans all 4 + period-count columns.
                            tableRow.AddCell("", CellAlignment.AlignLeft, 4 + this.periodIDs.Length);
                        }
                    }
                }//foreach (int nodeID in nodeIDs)

                return tableDataList;
            }// lock(this)
        }// End of GetGlobalAcrossInventoryTables.

        /// <summary>
        /// Builds a weight-based draw or build table. Draw is positive opening minus closing, and
        /// build is the negated negative case. Values are shown per day (Rate) or per period
        /// (PeriodTotal), with a final Average or Total column. Group members come first with group
        /// totals, then streams in no group.
        /// </summary>
        protected TableDataList GetAcrossWeightBasedInventoryTables (IPimsTableReport pimsReport, int nodeID, AcrossReportType acrossReportType, bool forBuild) {
			// Creates a TableData array object for across inventory reports.
			lock(this) {
                bool nodeExisted;
                int globalModelID;
                UnitOfMeasureInfo uomInfo;
                GroupDataSrc grpDataSrc;
                MultiIntHashtable periodInventoryMap;
                Hashtable uniqueInvStreamMap;
                ArrayList orderInvStreamList;
                Hashtable uniqueStreamMapAll;
                ArrayList allstreams;
                ArrayList sGroupList;
                StreamIdentity memberStream;
                MultipleIntegerKey pairKey;
                double unitVal;
                double pbVWBasisID;
                DataRow invRow;
                DataRow[] groupInvRows;
                NumberFormatInfo numberFormat;
                double[] periodDays;
                double totalVal;
                string periodUnits;
                double val;
                int streamID;
                string desc;
                TableDataList tableDataList;
                TableData tableDataTmp;
                int i;
                TableRow tableRowTmp;
                TableCell tableCellTmp;
                FixPositionColumnSpec[] colSpecArray;
                int posStart;
                string strTmp;
                string anchorNameTmp;
                TocItem anchorTmp;
                string unitStrTmp;

                //Sets up some basic infomation.
                nodeExisted = ((PimsSolutionInfo) solutionInfo).IsModelID(solutionID, nodeID);
                if (nodeExisted == false)
                    globalModelID = ((PimsSolutionInfo) solutionInfo).GetGlobalModelID(solutionID);
                else
                    globalModelID = nodeID;
                //Gets all dependent data sources.
                uomInfo = (UnitOfMeasureInfo) dataSrcRefList[1];
                grpDataSrc = (GroupDataSrc) dataSrcRefList[5];

                // Initializes variables.
                periodInventoryMap = null;
                // This map is replaced by GetInventoryData below through ref.
                uniqueInvStreamMap = new Hashtable(50);
                orderInvStreamList = null;
                uniqueStreamMapAll = new Hashtable(20);
                allstreams = new ArrayList(20);
                sGroupList = null;
                unitVal = 0;

                int vwBasisID = ((PimsSolutionInfo) solutionInfo).GetVWBasisID(solutionID, nodeID);

				// Collects inventory infomation.
				// Gets a list of inventory streams that have data across periods.
				GetInventoryData(nodeID, ref periodInventoryMap, ref orderInvStreamList, ref uniqueInvStreamMap);					
				// Gets all group inventory data for this node.
                groupInvRows = this.DoNodeFiltering("PrGroupInventory", nodeID, null);
                
				numberFormat = null;
				numberFormat = (NumberFormatInfo) ((IHasNumberFormat) pimsReport).NumberFormat.Clone();
				numberFormat.NumberDecimalDigits = 0;

                // Gets the basic time unit info.
                periodUnits = solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "TIME");

				//Starts to create the report.
				tableDataList = new TableDataList();
				
				// Checks if any inventory data is entered.
				if (orderInvStreamList.Count == 0) {
					// With no inventory streams the result is an empty list, as in
					// GetAcrossInventoryTables.
					tableDataList = new TableDataList();
					return tableDataList;
				}

                // Creates column specs for inventory tables.
                colSpecArray = new FixPositionColumnSpec[4 + this.periodIDs.Length];
                colSpecArray[0] = new FixPositionColumnSpec(1, 4);
                colSpecArray[1] = new FixPositionColumnSpec(6, 21);
                colSpecArray[2] = new FixPositionColumnSpec(28, 10);
                posStart = 39;
				for (i = 0; i < this.periodIDs.Length; i++) {
					colSpecArray[3+i] = new FixPositionColumnSpec(posStart+i*12, 11);
				}
                // The extra column after the periods holds Average for Rate reports or Total for
                // period-total reports.
                colSpecArray[3 + this.periodIDs.Length] = new FixPositionColumnSpec(posStart + this.periodIDs.Length * 12, 11);

				//Creates the table for the inventory report.
				tableDataTmp = pimsReport.CreateTableData(colSpecArray);
				tableDataList.AddExistedTable(tableDataTmp);

				// Sets title.
                if (forBuild == false) {
                    // The four combinations of draw or build and rate or period total get distinct
                    // titles and anchor names, so each section has its own table-of-contents
                    // entry.
                    if (acrossReportType == AcrossReportType.Rate) {
                        anchorNameTmp = "Inventory_Draw_Weight_Rate";
                        strTmp = GetResourceString("Inventory Draw") + " -- " + GetResourceString("Weight Units") + "/" + periodUnits;
                    }
                    else {
                        anchorNameTmp = "Inventory_Draw_Weight_PeriodTotal";
                        strTmp = GetResourceString("Inventory Draw") + " -- " + GetResourceString("Weight Period Total");
                    }
                }
                else {
                    if (acrossReportType == AcrossReportType.Rate) {
                        anchorNameTmp = "Inventory_Build_Weight_Rate";
                        strTmp = GetResourceString("Inventory Build") + " -- " + GetResourceString("Weight Units") + "/" + periodUnits;
                    } else {
                        anchorNameTmp = "Inventory_Build_Weight_PeriodTotal";
                        strTmp = GetResourceString("Inventory Build") + " -- " + GetResourceString("Weight Period Total");
                    }
                }
				tableDataTmp.Title = strTmp;
			    // Sets and adds anchors.
				anchorTmp = new TocItem();
				anchorTmp.TextName = strTmp;
				anchorTmp.AnchorName = anchorNameTmp;
				anchorTmp.PageNumber = ((IPagingReport) pimsReport).GetCurrentPage();
				tableDataTmp.Anchor = anchorTmp;

				// Adds in titles.
				tableRowTmp = tableDataTmp.AddRow();
				tableRowTmp.AsHead = true;
                // The heading has a label spanning two columns, Units, the period descriptions and
                // the Average or Total cell, matching the 4 + period-count columns.
                if (forBuild == false)
					tableRowTmp.AddCell(GetResourceString("Inventory Draw"), CellAlignment.AlignLeft, 2);
                else
                    tableRowTmp.AddCell(GetResourceString("Inventory Build"), CellAlignment.AlignLeft, 2);
                tableRowTmp.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);
                totalVal = 0;
				periodDays = new double[this.periodIDs.Length];
                for (i = 0; i < this.periodIDs.Length; i++) {
                    periodDays[i] = ((PimsSolutionInfo) solutionInfo).PeriodDays(solutionID, caseID, i);
                    // totalVal is the sum of all period days; for example, 30 + 31 + 30 = 91. It
                    // is shown under Total and is the divisor for Average.
                    totalVal += periodDays[i];
                    strTmp = ((PimsSolutionInfo) solutionInfo).PeriodDescription(solutionID, caseID, i);
                    tableCellTmp = tableRowTmp.AddCell(strTmp, CellAlignment.AlignRight);
                    // Day counts appear under period headings only for period totals, since rate
                    // values are already per day.
                    if (acrossReportType == AcrossReportType.PeriodTotal)
                        tableCellTmp.SecondRowText = ((int)periodDays[i]).ToString() + " " + periodUnits;
                }
                if (acrossReportType  == AcrossReportType.Rate)
                    tableRowTmp.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
                else {
                    tableCellTmp = tableRowTmp.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
                    tableCellTmp.SecondRowText = ((int)totalVal).ToString() + " " + periodUnits;
                }
#region collectUniqueStreams
                // Groups are collected from the group inventory rows regardless of period, each
                // group once, in the order of its first row.
                foreach (DataRow rowTmp in groupInvRows) {
                    if (rowTmp.IsNull(2) == false && rowTmp.IsNull(4) == false
                        && rowTmp.IsNull(8) == false) {
                        streamID = (int) rowTmp[4];
                        if (uniqueStreamMapAll.ContainsKey(streamID) == false) {
                            StreamIdentity newStreamIdentity = new StreamIdentity();
                            newStreamIdentity.ID = streamID;
                            newStreamIdentity.Name = (string) rowTmp[8];
                            if (rowTmp.IsNull(9) == false)
                                desc = (string) rowTmp[9];
                            else
                                desc = "";
                            newStreamIdentity.Description = desc;
                            allstreams.Add(newStreamIdentity);
                            uniqueStreamMapAll.Add(streamID, streamID);
                        }
                    }
                }
#endregion
                // streamProcessed records streams already shown under some group, so the final
                // loop lists only ungrouped streams. A stream in two groups appears under both.
                Hashtable streamProcessed = new Hashtable(50);
                double[] perPeriodTotals;
                bool[] perPeriodHasBadInv;
				foreach (StreamIdentity groupStream in allstreams) {
                    strTmp = "";
                    bool isMultiUOMGroup = false;
                    perPeriodTotals = new double[this.periodIDs.Length];
                    perPeriodHasBadInv = new bool[this.periodIDs.Length];
                    for (i = 0; i < this.periodIDs.Length; i++) {
                        perPeriodTotals[i] = 0;
                        perPeriodHasBadInv[i] = false;
                    }
					// sGroupList is refilled through ref for each group.
					if (grpDataSrc.GetGroupMembers(nodeID, groupStream.ID, nodeID, ref sGroupList)) {
                        foreach (int memberID in sGroupList) {
                            if (uniqueInvStreamMap.ContainsKey(memberID) == true) {
                                memberStream = (StreamIdentity) uniqueInvStreamMap[memberID];
                                if (streamProcessed.ContainsKey(memberStream.ID) == false)
                                    streamProcessed.Add(memberStream.ID, memberStream.ID);
                                // Recipe pool name.
                                tableRowTmp = tableDataTmp.AddRow();
                                tableRowTmp.AddCell(memberStream.Name, CellAlignment.AlignLeft, 1, true);
                                tableRowTmp.AddCell(memberStream.Description, CellAlignment.AlignLeft, 1, true);
                                // Units here are looked up with basis ID 0 rather than with the
                                // stream's own basis.
                                unitStrTmp = uomInfo.GetUOM(globalModelID, memberStream.ID, 0);
                                if (strTmp == "")
                                    strTmp = unitStrTmp;
                                else if (strTmp != unitStrTmp)
                                    isMultiUOMGroup = true;
                                tableRowTmp.AddCell(unitStrTmp, CellAlignment.AlignLeft, 1, true);
                                bool rowHasBadVal = false;
                                double itemRowTotal = 0;
                                for (i = 0; i < this.periodIDs.Length; i++) {
                                    tableCellTmp = tableRowTmp.AddCell();
                                    pairKey = new MultipleIntegerKey(2);
                                    pairKey.SetValue(0, this.periodIDs[i]);
                                    pairKey.SetValue(1, memberStream.ID);
                                    if (periodInventoryMap.ContainsKey(pairKey) == true) {
                                        invRow = (DataRow) periodInventoryMap[pairKey];
                                        // The change is (opening − closing) × 1000. For example,
                                        // opening 3.0 and closing 2.0 give 1000. If either value
                                        // is null, the period counts as bad.
                                        if (invRow.IsNull(5) == false && invRow.IsNull(6) == false) {
                                            unitVal = (double) invRow[5] * 1000;
                                            unitVal -= (double) invRow[6] * 1000;
                                            // For basis ID 1 the change is multiplied by that
                                            // period's conversion factor; for example, 1000 × 0.8
                                            // gives 800.
                                            if (memberStream.VWBasisID == 1) {
                                                pbVWBasisID = uomInfo.GetVTW(nodeID, this.periodIDs[i], memberStream.ID);
                                                unitVal *= pbVWBasisID;
                                            }
                                            // A draw shows positive changes. For Rate it divides
                                            // by the period's days, so 1000 over 30 days prints
                                            // 33. With zero days the cell is blank, but the amount
                                            // still counts in the totals.
                                            if (unitVal > 0 && forBuild == false) {
                                                itemRowTotal += unitVal;
                                                perPeriodTotals[i] += unitVal;
                                                if (acrossReportType == AcrossReportType.Rate) {
                                                    if (periodDays[i] > 0)
                                                        tableCellTmp.Text = (unitVal / periodDays[i]).ToString("N", numberFormat);
                                                }
                                                else
                                                    tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                            }
                                            else if (unitVal < 0 && forBuild == true) {
                                                // A build negates negative changes, so opening 2 and
                                                // closing 3 give −1000, which shows as 1,000. A
                                                // change of the other sign, or zero, leaves the cell
                                                // blank and adds nothing.
                                                itemRowTotal -= unitVal;
                                                perPeriodTotals[i] -= unitVal;
                                                if (acrossReportType == AcrossReportType.Rate) {
                                                    if (periodDays[i] > 0)
                                                        tableCellTmp.Text = ((-unitVal) / periodDays[i]).ToString("N", numberFormat);
                                                }
                                                else
                                                    tableCellTmp.Text = (-unitVal).ToString("N", numberFormat);
                                            }
                                        }
                                        else {
                                            // A bad period blanks this row's last column and that
                                            // period's cell in the group total.
                                            rowHasBadVal = true;
                                            perPeriodHasBadInv[i] = true;
                                        }
                                    }
                                }
                                tableCellTmp = tableRowTmp.AddCell();
                                // Average is the row total divided by the total days. For example,
                                // 1000 + 2000 over 91 days is 32.97, which prints 33.
                                if (rowHasBadVal == false) {
                                    if (acrossReportType == AcrossReportType.Rate) {
                                        val = itemRowTotal / totalVal;
                                        tableCellTmp.Text = val.ToString("N", numberFormat);
                                    }
                                    else {
                                        tableCellTmp.Text = itemRowTotal.ToString("N", numberFormat);
                                    }
                                }
                            }
                        }
					}
                    // The group total row appears only when members share one unit, and it labels
                    // itself with the group's description.
                    if (isMultiUOMGroup == false) {
                        // Group Weight Totals.
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.Bold = true;
                        tableRowTmp.AddCell();
                        tableRowTmp.AddCell(groupStream.Description, CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell("", CellAlignment.AlignLeft, 1, true);
                        bool itemHasBadVal = false;
                        double itemTotal = 0;
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            tableCellTmp = tableRowTmp.AddCell();
                            // Per-period group sums follow the member rules: bad periods are
                            // blank, and Rate divides by the period's days.
                            if (perPeriodHasBadInv[i] == false) {
                                itemTotal += perPeriodTotals[i];
                                if (acrossReportType == AcrossReportType.Rate) {
                                    if (periodDays[i] > 0)
                                        tableCellTmp.Text = (perPeriodTotals[i] / periodDays[i]).ToString("N", numberFormat);
                                }
                                else
                                    tableCellTmp.Text = perPeriodTotals[i].ToString("N", numberFormat);
                            }
                        }
                        tableCellTmp = tableRowTmp.AddCell();
                        if (itemHasBadVal == false) {
                            if (acrossReportType == AcrossReportType.Rate) {
                                val = itemTotal / totalVal;
                                tableCellTmp.Text = val.ToString("N", numberFormat);
                            }
                            else {
                                tableCellTmp.Text = itemTotal.ToString("N", numberFormat);
                            }
                        }
                    }

                    tableRowTmp = tableDataTmp.AddRow();
                    tableRowTmp.AddCell("", CellAlignment.AlignLeft, this.periodIDs.Length + 4);
				}
                // Streams in no group follow, in the order GetInventoryData produced them, using
                // the same draw and build arithmetic but with no group totals.
                foreach (StreamIdentity groupStream in orderInvStreamList) {
                    if (streamProcessed.ContainsKey(groupStream.ID) == false) {
                        tableRowTmp = tableDataTmp.AddRow();
                        tableRowTmp.AddCell(groupStream.Name, CellAlignment.AlignLeft, 1, true);
                        tableRowTmp.AddCell(groupStream.Description, CellAlignment.AlignLeft, 1, true);
                        strTmp = uomInfo.GetUOM(globalModelID, groupStream.ID, 0);
                        tableRowTmp.AddCell(strTmp, CellAlignment.AlignLeft, 1, true);
                        bool itemHasBadVal = false;
                        double itemTotal = 0;
                        for (i = 0; i < this.periodIDs.Length; i++) {
                            tableCellTmp = tableRowTmp.AddCell();
                            pairKey = new MultipleIntegerKey(2);
                            pairKey.SetValue(0, this.periodIDs[i]);
                            pairKey.SetValue(1, groupStream.ID);
                            if (periodInventoryMap.ContainsKey(pairKey) == true) {
                                invRow = (DataRow) periodInventoryMap[pairKey];
                                if (invRow.IsNull(5) == false && invRow.IsNull(6) == false) {
                                    unitVal = (double) invRow[5] * 1000;
                                    unitVal -= (double) invRow[6] * 1000;
                                    if (groupStream.VWBasisID == 1) {
                                        unitVal *= uomInfo.GetVTW(nodeID, this.periodIDs[i], groupStream.ID);
                                    }
                                    if (unitVal > 0 && forBuild == false) {
                                        itemTotal += unitVal;
                                        if (acrossReportType == AcrossReportType.Rate) {
                                            if (periodDays[i] > 0)
                                                tableCellTmp.Text = (unitVal / periodDays[i]).ToString("N", numberFormat);
                                        }
                                        else
                                            tableCellTmp.Text = unitVal.ToString("N", numberFormat);
                                    }
                                    else if (unitVal < 0 && forBuild == true) {
                                        // Build magnitudes are added as positive amounts, matching
                                        // the group branch.
                                        itemTotal += -unitVal;
                                        if (acrossReportType == AcrossReportType.Rate) {
                                            if (periodDays[i] > 0)
                                                tableCellTmp.Text = ((-unitVal) / periodDays[i]).ToString("N", numberFormat);
                                        }
                                        else
                                            tableCellTmp.Text = (-unitVal).ToString("N", numberFormat);
                                    }
                                }
                                else {
                                    itemHasBadVal = true;
                                }
                            }
                        }
                        tableCellTmp = tableRowTmp.AddCell();
                        if (itemHasBadVal == false) {
                            if (acrossReportType == AcrossReportType.Rate) {
                                // Average is again divided by the sum of all period days.
                                val = itemTotal / totalVal;
                                tableCellTmp.Text = val.ToString("N", numberFormat);
                            }
                            else {
                                tableCellTmp.Text = itemTotal.ToString("N", numberFormat);
                            }
                        }
                    }
                }
                    
				return tableDataList;
			}// lock(this)
		}// End of GetAcrossWeightBasedInventoryTables.
		
		// Local utility function.
		// Gets the inventory data from PrInventory query for a single node.
		// The inventory streams are stored in a list in report order and in a
		// hashtable keyed by stream id.
		internal bool GetInventoryData (int nodeID, ref MultiIntHashtable periodInventoryRowMap, ref ArrayList orderInvStreamList, ref Hashtable uniqueInvStreamMap) {
			// All three ref arguments are replaced with new collections, so whatever the caller
			// passed in is discarded.
			lock(this) {
				int periodID, streamID;
				DataRow[] invRows;
                MultipleIntegerKey pairKey;
                StreamIdentity invStrm;
				
				// Prepares for the returned info.
				periodInventoryRowMap = new MultiIntHashtable(2); // key->value, periodID+streamID->invRow.
				orderInvStreamList = new ArrayList(50);
				uniqueInvStreamMap = new Hashtable(50); // key->value, streamID->StreamIdentity object.
															   // It is used to find if a stream has been found.
				
				invRows = DoNodeFiltering("PrInventory", nodeID, null);
				foreach(DataRow tmpRow in invRows) {
					// Rows need a period, a stream and the stream report tag (column 12). Rows
					// without them are ignored entirely.
					if (tmpRow.IsNull(2) == false && tmpRow.IsNull(4) == false &&
						tmpRow.IsNull(12) == false) {
						periodID = (int) tmpRow[2];
						streamID = (int) tmpRow[4];
                        // Sets up per period inventory hashtable.
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, periodID);
                        pairKey.SetValue(1, streamID);
                        // Every qualifying row is stored under its period-and-stream key. Stream
                        // identity is taken from the first row of each stream only.
                        periodInventoryRowMap.Add(pairKey, tmpRow);
						// Sets up unique stream hashtable.
						if (uniqueInvStreamMap.ContainsKey(streamID) == false) {
							invStrm = new StreamIdentity();
							invStrm.ID = streamID;
							invStrm.Name = (string) tmpRow[12];
							if (tmpRow.IsNull(13) == false) 
				                invStrm.Description = (string) tmpRow[13];
							// A null basis defaults to 1. The unboxing cast requires the column to
							// hold Int16 values.
							if (tmpRow.IsNull(8) == false)
								invStrm.VWBasisID = (short) tmpRow[8];
							else 
								invStrm.VWBasisID = 1;
							uniqueInvStreamMap.Add(streamID, invStrm);
		                    orderInvStreamList.Add(invStrm);
						}
					}
				}

				// Returns true on every call that completes, including when no rows qualify, so
				// callers test the list's Count.
				return true;
			}
		}

        /// <summary>
        /// Copies columns 5 to 11 of one PrInventory row into the ref arguments, unscaled. Each bad
        /// flag tells whether its value was read. When a flag is true, the matching value is left
        /// as the caller passed it.
        /// </summary>
        internal bool GetInventorySingleRowData (DataRow invDataRow, ref double open, ref bool badOpen,
            ref double close, ref bool badClose, ref double target, ref bool badTarget,
            ref int vwBasisID, ref double minVal, ref bool badMinVal, ref double maxVal, ref bool badMaxVal,
            ref double marginalVal, ref bool badMarginalVal) {
			// Reads the inventory information from a single inventory data row.
			
			lock(this) {
				// A null row returns false and changes none of the ref arguments.
				if (invDataRow == null)
					return false;

                if (invDataRow.IsNull(5) == false) {
					open = (double) invDataRow[5];
					badOpen = false;
				}
				else
					badOpen = true;
                if (invDataRow.IsNull(6) == false) {
					close = (double) invDataRow[6];
					badClose = false;
				}
				else
					badClose = true;
                if (invDataRow.IsNull(7) == false) {
					target = (double) invDataRow[7];
					badTarget = false;
				}
				else
					badTarget = true;
                // The basis ID has no bad flag. A null column yields 1.
                if (invDataRow.IsNull(8) == false)
					vwBasisID = (short) invDataRow[8];
				else 
					vwBasisID = 1;
                if (invDataRow.IsNull(9) == false) {
					minVal = (double) invDataRow[9];
					badMinVal = false;
				}
				else
					badMinVal = true;
                if (invDataRow.IsNull(10) == false) {
					maxVal = (double) invDataRow[10];
					badMaxVal = false;
				}
				else
					badMaxVal = true;
                if (invDataRow.IsNull(11) == false) {
					marginalVal = (double) invDataRow[11];
					badMarginalVal = false;
				}
				else
					badMarginalVal = true;

				return true;
			}
		}

        /// <summary>
        /// Builds a map from period and stream to DoubleValue holding (opening − closing) / period
        /// days, unscaled, with the row's basis ID.
        /// </summary>
        internal bool GetInventoryDispositionInfo (int modelID, ref MultiIntHashtable periodInventoryValMap) {
			// Finds the inventory change per time unit (DoubleValue objects) for each
			// period+stream combination of a node.  Each DoubleValue object holds the
			// value and the VWBasisID of the stream.
			
			lock(this) {
				int periodID, streamID;
				int vwBasisID;
                DataRow[] invDataRows;
                MultipleIntegerKey pairKey;
                DoubleValue dVal;
                double days = 0;
                string periodDescription = null, timeUnits = null;

				periodInventoryValMap = new MultiIntHashtable(2);
                invDataRows = this.DoNodeFiltering("PrInventory", modelID, null);
                foreach (DataRow rowTmp in invDataRows) {
					if (rowTmp.IsNull(2) == false &&
						rowTmp.IsNull(4) == false && rowTmp.IsNull(12) == false) {
						periodID = (int) rowTmp[2];
						streamID = (int) rowTmp[4];
                        // Periods unknown to GetPeriodInfoByPeriodID are skipped. That call also
                        // supplies the day count used as the divisor.
                        if (solutionInfo.GetPeriodInfoByPeriodID(solutionID, caseID, periodID, ref periodDescription,
                            ref timeUnits, ref days) == false)
                            continue;
						if (rowTmp.IsNull(8) == false)
							vwBasisID = (short) rowTmp[8];
                        else
							vwBasisID = 1;
						pairKey = new MultipleIntegerKey(2);
						pairKey.SetValue(0, periodID);
						pairKey.SetValue(1, streamID);
						// Only the first row for a period-and-stream key is used. Later duplicates
						// are ignored.
						if (periodInventoryValMap.ContainsKey(pairKey) == false) {
							dVal = new DoubleValue();
							dVal.Val = 0;
							dVal.VWBasisID = vwBasisID;
							// For example, opening 10 and closing 7 over 30 days give (10 − 7) /
							// 30 = 0.1. If either value is null, the entry keeps Val 0 and is
							// marked BadValue.
							if (rowTmp.IsNull(5) == false && rowTmp.IsNull(6) == false) {
								dVal.Val += (double) rowTmp[5];
								dVal.Val -= (double) rowTmp[6];
                                dVal.Val /= days;
                            }
							else
								dVal.BadValue = true;
							periodInventoryValMap.Add(pairKey, dVal);
						}
					}
				}
				
				return true;
			}
		}

        /// <summary>
        /// Builds the summary sheet: three blocks for opening, closing and target inventory. Each
        /// block has a heading row with period descriptions, a separator, and one row per stream
        /// with unscaled numeric cells.
        /// </summary>
        protected TableDataList GetInventorySheet (IPimsTableReport pimsReport, int nodeID) {
			// Creates a TableData array object for the inventory sheet.
			lock(this) {
                StringLookupOptionType saveLookupOption;
                DataRow[] invRows;
                DataRow rowTemp;
                ArrayList invStreamIdentities;
                Hashtable uniqueStreamMap;
                MultiIntHashtable periodInvRows;
                MultipleIntegerKey pairKey;
                int periodID;
                int streamID;
                string desc;
                double val;
                TableDataList tableDataList;
                TableData tableData;
				TableRow tableRow;
				TableCell tableCell;
                int lookupValue;

                // The resource manager's lookup option is switched to the uppercase converter
                // while this sheet's strings are fetched, and restored before the return.
                saveLookupOption = resManager.LookupOption;
                resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                invRows = this.DoNodeFiltering("PrInventory", nodeID, null);
                invStreamIdentities = new ArrayList(50);
                uniqueStreamMap = new Hashtable(50);
                periodInvRows = new MultiIntHashtable(2);
                foreach (DataRow rowTmp in invRows) {
                    if (rowTmp.IsNull(2) == false && rowTmp.IsNull(4) == false
                        && rowTmp.IsNull(12) == false) {
                        periodID = (int) rowTmp[2];
                        streamID = (int) rowTmp[4];
                        if (uniqueStreamMap.ContainsKey(streamID) == false) {
                            // The first DataRow of each stream is kept so its tag (12) and
                            // description (13) can label the stream in all three blocks.
                            invStreamIdentities.Add(rowTmp);
                            uniqueStreamMap.Add(streamID, streamID);
                        }
                        pairKey = new MultipleIntegerKey(2);
                        pairKey.SetValue(0, periodID);
                        pairKey.SetValue(1, streamID);
                        periodInvRows.Add(pairKey, rowTmp);
                    }
                }
                tableDataList = new TableDataList();
                lookupValue = 5;
                // With no qualifying rows the list contains no table at all.
                if (invStreamIdentities.Count > 0) {
					tableData = tableDataList.AddTable();
					// j picks each block's title and source column: 0 gives Opening (5), 1 gives
					// Closing (6) and 2 gives Target (7).
					for (int j = 0; j < 3; j++) {
						tableRow = tableData.AddRow();
						tableRow.AsHead = true;
						if (j == 0) {
							tableRow.AddCell(GetResourceString("Opening Inventory"), CellAlignment.AlignLeft);
							lookupValue = 5;
						}
						else if (j == 1) {
							tableRow.AddCell(GetResourceString("Closing Inventory"),CellAlignment.AlignLeft);
							lookupValue = 6;
						}
						else if (j == 2) {
							tableRow.AddCell(GetResourceString("Target Inventory"), CellAlignment.AlignLeft);
							lookupValue = 7;
						}
						tableRow.AddCell();
						for (int i = 0; i < this.periodIDs.Length; i++) {
                            tableRow.AddCell(((PimsSolutionInfo) solutionInfo).PeriodDescription(solutionID, caseID, i),
                                CellAlignment.AlignRight);
						}
						tableRow = tableData.AddRow();
						// The separator row holds a single left-aligned cell.
						tableRow.AddCell("====================", CellAlignment.AlignLeft);
						foreach(DataRow rowTmp0 in invStreamIdentities) {
							streamID = (int) rowTmp0[4];
							tableRow = tableData.AddRow();
							tableRow.AddCell((string) rowTmp0[12], CellAlignment.AlignLeft);
							tableCell = tableRow.AddCell();
                            tableCell.Align = CellAlignment.AlignLeft;
                            if (rowTmp0.IsNull(13) == false)
                                desc = (string) rowTmp0[13];
                            else
                                desc = "";
                            tableCell.Text = desc;
			                for (int i = 0; i < this.periodIDs.Length; i++) {
								periodID = this.periodIDs[i];
                                tableCell = tableRow.AddCell();
                                tableCell.Align = CellAlignment.AlignRight;
                                pairKey = new MultipleIntegerKey(2);
								pairKey.SetValue(0, periodID);
								pairKey.SetValue(1, streamID);
                                if (periodInvRows.ContainsKey(pairKey) == true) {
                                    rowTemp = (DataRow) periodInvRows[pairKey];
                                    if (rowTemp.IsNull(lookupValue) == false) {
                                        val = (double) rowTemp[lookupValue];
                                        // Cells carry the raw number as Value with four decimal
                                        // places, not scaled by 1000 and not preformatted text.
                                        tableCell.Value = val;
                                        tableCell.DecimalPoint = 4;
                                    }
                                }
                            }
                        }
                        // A blank row follows the opening and closing blocks but not the target
                        // block, which is last.
                        if (lookupValue != 7)
                            tableRow = tableData.AddRow();
					}
                }
                // Restores the option saved at the start so later lookups are unaffected.
                resManager.LookupOption = saveLookupOption;
                return tableDataList;
            }
		}

        /// <summary>
        /// Copies one PrInventory row into the ref arguments. Null numeric columns become NaN, null
        /// strings become null, and a null basis becomes 1.
        /// </summary>
        public bool GetInventoryRowData (DataRow invDataRow, ref int periodID, ref int nodeID, ref int streamID, ref double open, ref double close, ref double target,
                                     ref int vwBasisID, ref double minVal, ref double maxVal, ref double marginalVal, ref string reportTag, ref string desc) {
			// This function supposes to retrive data from the inventory data row.
			// Null values are returned as NaN or null.
			lock(this) {
				if (invDataRow == null)
					return false;
                // Returns false only when period, node and stream are all null.
                if (invDataRow.IsNull(2) == true && invDataRow.IsNull(3) == true && invDataRow.IsNull(4) == true)
					return false;
				
				periodID = (int) invDataRow[2];
				nodeID = (int) invDataRow[3];
				streamID = (int) invDataRow[4];
                if (invDataRow.IsNull(5) == false)
					open = (double) invDataRow[5];
				else
					open = double.NaN;
                if (invDataRow.IsNull(6) == false)
					close = (double) invDataRow[6];
				else
					close = double.NaN;
                if (invDataRow.IsNull(7) == false)
					target = (double) invDataRow[7];
				else
					target = double.NaN;
                // As elsewhere in this class, the basis ID is read as a short and defaults to 1.
                if (invDataRow.IsNull(8) == false)
					vwBasisID = (short) invDataRow[8];
				else
					vwBasisID = 1;
                if (invDataRow.IsNull(9) == false)
					minVal = (double) invDataRow[9];
				else
					minVal = double.NaN;
                if (invDataRow.IsNull(10) == false)
					maxVal = (double) invDataRow[10];
				else
					maxVal = double.NaN;
                if (invDataRow.IsNull(11) == false)
					marginalVal = (double) invDataRow[11];
				else
					marginalVal = double.NaN;
                if (invDataRow.IsNull(12) == false)
					reportTag = (string) invDataRow[12];
				else
					reportTag = null;
                if (invDataRow.IsNull(13) == false)
					desc = (string) invDataRow[13];
				else
					desc = null;
					
				return true;
			}
		}
		
        /// <summary>
        /// Copies one opening-inventory-quality row into the ref arguments, using the column order
        /// of that query. A null value becomes NaN and null strings become null.
        /// </summary>
        public bool GetInventoryQualityRowData (DataRow invDataRow, ref int nodeID, ref int streamID, ref int qualityID, ref double qualityValue,
			ref string qualityTag, ref string streamTag, ref string desc) {
			// This function supposes to retrive data from the quality data row.
			// Null values are returned as NaN or null.
			lock(this) {
				if (invDataRow == null)
					return false;
                if (invDataRow.IsNull(2) == true && invDataRow.IsNull(3) == true && invDataRow.IsNull(4) == true)
					return false;
				
				// In the quality query, columns 2, 3 and 4 hold node, stream and quality IDs,
				// unlike PrInventory where column 2 is the period.
				nodeID = (int) invDataRow[2];
				streamID = (int) invDataRow[3];
				qualityID = (int) invDataRow[4];
                if (invDataRow.IsNull(5) == false)
					qualityTag = (string) invDataRow[5];
				else
					qualityTag = null;
                if (invDataRow.IsNull(6) == false)
					streamTag = (string) invDataRow[6];
				else
					streamTag = null;
                if (invDataRow.IsNull(7) == false)
					desc = (string) invDataRow[7];
				else
					desc = null;
                if (invDataRow.IsNull(8) == false)
					qualityValue = (double) invDataRow[8];
				else
					qualityValue = double.NaN;
					
				return true;
			}
		}


    }
}
