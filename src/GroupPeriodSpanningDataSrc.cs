/*
 * Builds specification blend report tables for groups that span periods, plants, or plants and
 * periods, for one solution and case. The constructor caches that case's period IDs. Callers must
 * fill three reference slots (group, stream, specification blend) with SetDataSourceRef before
 * DoQuery, which runs the queries those references need and then its own. GetTableDataList picks
 * one of three builders by report type and section name. Each builder filters its group rows by
 * node, switches the stream and blend sources into spanning key mode while it works when there are
 * group rows, writes one table per group, and then switches them back.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Globalization;
using System.Resources;

namespace PimsReporting {

	/// <summary>
	/// Report data source for spanning specification blends. Public entry points lock on the
	/// instance; Monitor locks are reentrant, so builders can call DoNodeFiltering under the same
	/// lock.
	/// </summary>
	public class GroupPeriodSpanningDataSrc : PimsTableReportDataSrc {
		/// <summary>
		/// Period IDs for the solution and case in period order, filled once by the constructor.
		/// GetPlantSpanningTables loops over them and uses each position as the period index for
		/// PeriodDescription.
		/// </summary>
		protected int[] periodIDs;

		/// <summary>
		/// Reference slots by index: 0 GroupDataSrc, 1 StreamDataSrc, 2 SpecificationBlendDataSrc,
		/// matching GetDataSourceRefType. The builders cast each slot to that concrete type.
		/// Because the array object is a PimsDataSource[], the runtime array type check throws
		/// ArrayTypeMismatchException when a stored reference is not a PimsDataSource.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[3];
	
		/// <summary>
		/// Reads the period count and period IDs from the first entry of solutionInfos only. An
		/// empty list makes the indexer throw. A period count of zero leaves periodIDs empty, so
		/// the plant spanning builder then makes no tables. For example, a count of 3 fills
		/// positions 0, 1 and 2 with PeriodID(solutionID, caseID, 0), then 1, then 2.
		/// </summary>
		public GroupPeriodSpanningDataSrc(System.Collections.Generic.List<PimsSolutionInfo> solutionInfos, int solutionID,
			int caseID) : base(solutionInfos, solutionID, caseID) {

			PimsSolutionInfo currSolutionInfo = solutionInfos[0];

			int periodNumber = currSolutionInfo.PeriodNumber(solutionID, caseID);
			
			// The array is sized to the reported count and filled by position, so periodIDs[i] is
			// the ID of the period at index i.
			periodIDs = new int[periodNumber];
			for (int i = 0; i < periodNumber; i++) {
				periodIDs[i] = currSolutionInfo.PeriodID(solutionID, caseID, i);
			}
		}

		/// <summary>
		/// Always 3, the number of reference slots, because the array length is fixed at
		/// construction.
		/// </summary>
		public override int DataSourceRefCount {
			get {
				return dataSrcRefList.Length;
			}
		}

		/// <summary>
		/// Tells callers which concrete source each slot needs. Any index other than 0, 1 or 2,
		/// negative ones included, yields null.
		/// </summary>
		public override System.Type GetDataSourceRefType(int index) {
			if (index == 0) return typeof(GroupDataSrc);
			else if (index == 1) return typeof(StreamDataSrc);
			else if (index == 2) return typeof(SpecificationBlendDataSrc);

			return null;
		}

		/// <summary>
		/// Stores or replaces the reference in a slot. Only the upper bound is checked here: an
		/// index of 3 or more throws ArgumentException with a localized message, while a negative
		/// index passes this check and fails at the array store with IndexOutOfRangeException.
		/// </summary>
		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef) {
			if (index >= dataSrcRefList.Length) {
				throw(new System.ArgumentException(Strings.IndexIsOutOfBounds));
			}

			// No type check is made here; the builders later cast slot 0, 1 and 2 to GroupDataSrc,
			// StreamDataSrc and SpecificationBlendDataSrc.
			dataSrcRefList[index] = dataSourceRef;
		}

		/// <summary>
		/// Returns the SQL text for the four tables this source owns, each with two positional ?
		/// placeholders in the order SolutionID, CaseID. Any other name returns null. The builders
		/// read result columns by position, so the SELECT column order must stay as written:
		/// GroupID is index 3 in the spanning tables, and in the inventory table GroupID is 4,
		/// VolActivity 5 and WgtActivity 6.
		/// </summary>
		protected override string GetQueryString(string queryName) {
			StringBuilder sb = new StringBuilder(256);

			if (queryName == "PrGroupPeriodSpanning") {
				sb.Append("SELECT SolutionID, CaseID, NodeID, GroupID FROM PrGroupPeriodSpanning");
				sb.Append(" WHERE SolutionID=? AND CaseID=?");
				// Sorting by GroupID sets the order in which the per-group tables appear in the
				// report.
				sb.Append(" ORDER BY GroupID");
			}
			else if (queryName == "PrGroupInventoryQuantity") {
				sb.Append("SELECT SolutionID, CaseID, PeriodID, NodeID, GroupID, VolActivity, WgtActivity");
				sb.Append(" FROM PrGroupInventoryQuantity");
				// No ORDER BY here: the builders key inventory rows by GroupID in a hashtable, so
				// row order only decides which duplicate wins (the first one).
				sb.Append(" WHERE SolutionID=? AND CaseID=?");
			}
			else if (queryName == "PrGroupPlantSpanning") {
				sb.Append("SELECT SolutionID, CaseID, NodeID, GroupID FROM PrGroupPlantSpanning");
				sb.Append(" WHERE SolutionID=? AND CaseID=?");
				sb.Append(" ORDER BY GroupID");
			}
			else if (queryName == "PrGroupPlantPeriodSpanning") {
				sb.Append("SELECT SolutionID, CaseID, NodeID, GroupID FROM PrGroupPlantPeriodSpanning");
				sb.Append(" WHERE SolutionID=? AND CaseID=?");
				sb.Append(" ORDER BY GroupID");
			}
			else return(null);

			return(sb.ToString());
		}

		/// <summary>
		/// Dispatches on report type, then section name. Across reports build only
		/// "PeriodSpanningSpecificationBlend". Global full solution reports build only
		/// "PlantSpanningSpecificationBlend". Global periodic reports build that section or
		/// "PlantPeriodSpanningSpecificationBlend". The report's ModelID is passed on as the node
		/// ID for filtering.
		/// </summary>
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName) {
			lock (this) {
				if (typeof(AcrossReport).IsInstanceOfType(pimsReport) || typeof(AcrossTextReport).IsInstanceOfType(pimsReport)) {
					if (sectionName == "PeriodSpanningSpecificationBlend") {
						return(GetAcrossPeriodSpanningTables(pimsReport, pimsReport.ModelID));
					}
				}
				else if (typeof(GlobalFullSolutionReport).IsInstanceOfType(pimsReport) || typeof(GlobalFullSolutionTextReport).IsInstanceOfType(pimsReport)) {
					if (sectionName == "PlantSpanningSpecificationBlend") {
						return(GetPlantSpanningTables(pimsReport, pimsReport.ModelID));
					}
				}
				else if (typeof(GlobalPeriodicFullSolutionReport).IsInstanceOfType(pimsReport) || typeof(GlobalPeriodicFullSolutionTextReport).IsInstanceOfType(pimsReport)) {
					if (sectionName == "PlantSpanningSpecificationBlend") {
						return(GetPlantSpanningTables(pimsReport, pimsReport.ModelID));
					}
					else if (sectionName == "PlantPeriodSpanningSpecificationBlend") {
						return(GetPlantPeriodSpanningTables(pimsReport, pimsReport.ModelID));
					}
				}

				// Any other report type or section name falls through to null, meaning this source
				// adds nothing for that section.
				return(null);
			}
		}
		
		/// <summary>
		/// Makes sure the referenced sources have their tables loaded before querying this source's
		/// own table. It returns at once for names already in hasBeenQueriedList. Otherwise the
		/// order is group (PrGroup, PrGroupMember), then stream (PrStream), then specification
		/// blend (PrBlendQuantity, PrGroupQuality), and last base.DoQuery. The first false result
		/// returns false, and base.DoQuery is not reached.
		/// </summary>
		public override bool DoQuery(string queryName) {
			bool bRet = false;

			lock (this) {
				if (hasBeenQueriedList.ContainsKey(queryName)) return(true);
				// Each slot is checked only when its turn comes, so with slot 0 set and slot 1
				// null the group queries have already run by the time the exception is thrown.
				if (dataSrcRefList[0] == null) {
					throw(new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "GroupDataSrc")));
				}
				
				// Failure handling is the same for every referenced query: return its false result
				// at once so no later query runs.
				bRet = dataSrcRefList[0].DoQuery("PrGroup");
				if (!bRet) return(bRet);
				bRet = dataSrcRefList[0].DoQuery("PrGroupMember");
				if (!bRet) return(bRet);

				if (dataSrcRefList[1] == null) {
					throw(new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamDataSrc")));
				}

				bRet = dataSrcRefList[1].DoQuery("PrStream");
				if (!bRet) return(bRet);

				if (dataSrcRefList[2] == null) {
					throw(new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "SpecificationBlendDataSrc")));
				}
				
				bRet = dataSrcRefList[2].DoQuery("PrBlendQuantity");
				if (!bRet) return(bRet);
				bRet = dataSrcRefList[2].DoQuery("PrGroupQuality");
				if (!bRet) return(bRet);

				// Runs this source's own query last, once every referenced table the builders read
				// has loaded.
				bRet = base.DoQuery(queryName);
			}
			return(bRet);
		}
		
		/// <summary>
		/// Returns the rows of a loaded table for one node. The filter is "NodeID=&lt;nodeID&gt;",
		/// plus " AND &lt;extraFilter&gt;" when one is given. For example, nodeID 5 with
		/// "PeriodID=-999" gives "NodeID=5 AND PeriodID=-999". The base implementation runs first
		/// and its result is discarded. Names other than the four tables of GetQueryString return
		/// null.
		/// </summary>
		public override System.Data.DataRow[] DoNodeFiltering(string queryName, int nodeID,
			string extraFilter) {

			lock (this) {
				base.DoNodeFiltering(queryName, nodeID, extraFilter);

				// Reads of the shared DataSet wait for any other code holding a lock on dataSet.
				// The table must already be in dataSet: the Tables indexer returns null for a
				// missing name, and Select then throws NullReferenceException.
				lock (dataSet) {
					DataTable queriedTable;
					string filterString;
				
					// select queried data using given filter
					queriedTable = dataSet.Tables[queryName];

					// All four branches build the same filter; each is kept per table name, so
					// only these four names return rows.
					if (queryName == "PrGroupPeriodSpanning") {
						if (extraFilter != null) {
							filterString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else filterString = "NodeID=" + nodeID;

						return(queriedTable.Select(filterString));
					}				
					else if (queryName == "PrGroupPlantSpanning") {
						if (extraFilter != null) {
							filterString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else filterString = "NodeID=" + nodeID;

						return(queriedTable.Select(filterString));
					}				
					else if (queryName == "PrGroupPlantPeriodSpanning") {
						if (extraFilter != null) {
							filterString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else filterString = "NodeID=" + nodeID;

						return(queriedTable.Select(filterString));
					}				
					else if (queryName == "PrGroupInventoryQuantity") {
						if (extraFilter != null) {
							filterString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else filterString = "NodeID=" + nodeID;

						return(queriedTable.Select(filterString));
					}

					return(null);
				}
			}
		}

		/// <summary>
		/// Builds one table per period spanning group row of the model node. Rows with a null
		/// GroupID are skipped, and the rest come in GroupID order. Inventory, members and
		/// qualities are all read with period value -999. Each member quantity is multiplied by its
		/// period's timeMultFactor. Shown values are scaled by 1000 with no decimals; percentages
		/// have 2 decimals, quality values 4, and margin values 3. The report must implement
		/// IHasNumberFormat and IPagingReport, or the casts throw InvalidCastException.
		/// </summary>
		protected TableDataList GetAcrossPeriodSpanningTables(IPimsTableReport pimsReport, int modelID) {
			lock (this) {
				// Unit labels for the header cells and the marginal value header, looked up per
				// model.
				string currTextMoneyStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
				string currTextVolStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string currTextWgtStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");

				// The report's format is cloned so that setting NumberDecimalDigits does not
				// change the report's own NumberFormat. A clone is writable even if the source is
				// read-only. Both "N" and "F" without a precision take their digit count from
				// NumberDecimalDigits, so the four clones give 0, 2, 3 and 4 decimals.
				NumberFormatInfo currNum0Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum0Format.NumberDecimalDigits = 0;
				NumberFormatInfo currNum2Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum2Format.NumberDecimalDigits = 2;
				NumberFormatInfo currNum3Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum3Format.NumberDecimalDigits = 3;
				NumberFormatInfo currNum4Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum4Format.NumberDecimalDigits = 4;

				// Spanning group rows for the node whose ID is the model ID. An empty result
				// produces an empty TableDataList and leaves both sources' key modes untouched.
				DataRow[] periodSpanGroupRows = DoNodeFiltering("PrGroupPeriodSpanning", modelID, null);

				DataRow[] groupInventoryRows = null;
				int groupID;
				int blendID = -1, streamID = -1, periodID = -1;

				GroupDataSrc groupDataSrcRef = (GroupDataSrc)dataSrcRefList[0];
				StreamDataSrc streamDataSrcRef = (StreamDataSrc)dataSrcRefList[1];
				// Maps GroupID to that group's first PrGroupInventoryQuantity row for period -999.
				// It is filled only when there are spanning groups.
				Hashtable groupTotalInvMap = new Hashtable(50);

				if (periodSpanGroupRows.Length > 0) {
					// The stream source is switched to spanning key mode before any lookups. The
					// restore at the end uses the same Length > 0 condition, so a switch is always
					// paired with a restore on normal return.
					streamDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(false);
					groupInventoryRows = DoNodeFiltering("PrGroupInventoryQuantity", modelID, "PeriodID=-999");
					foreach(DataRow groupInventoryRow in groupInventoryRows) {
						// Column 4 is GroupID. Rows with a null GroupID are ignored, and for
						// duplicate GroupIDs only the first row is kept.
						if (!groupInventoryRow.IsNull(4)) {
							groupID = (int)groupInventoryRow[4];
							if (!groupTotalInvMap.ContainsKey(groupID)) {
								groupTotalInvMap.Add(groupID, groupInventoryRow);							
							}
						}
					}
				}
				
				SpecificationBlendDataSrc specBlendDataSrcRef = (SpecificationBlendDataSrc)dataSrcRefList[2];

				// pre-read group qualities
				Hashtable groupQualityMap = null;
				// groupQualityMap stays null when there are no spanning rows. It is read only
				// inside the group loop, which then does not run.
				if (periodSpanGroupRows.Length > 0) {
					specBlendDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(false);
					// Fills groupQualityMap for period -999. The loop later reads each value as an
					// ArrayList of quality rows keyed by GroupID.
					specBlendDataSrcRef.GetPeriodSpanGroupQualityListMap(modelID, -999, ref groupQualityMap);
				}

				ArrayList periodSpanGroupMemberRows = null, groupQualityRows = null;
				
				TableDataList retTableDataList = new TableDataList();
				TableData tableData;
				
				int currPage = 1;

				string anchorNameStr = null;
				string textNameStr = null;

				string tmpStr;
				double tmpDouble = 0d;
				bool isTmpDoubleNull = false;
				string tmpDescriptor = "";

				// The anchor name is a fixed identifier for the table of contents, while the text
				// name is localized through GetResourceString.
				anchorNameStr = "Period_Spanning_Specification_Blend";
				textNameStr = GetResourceString("Period Spanning Specification Blend");

				string periodString = "";
				string periodDescr = "";
				double timeMultFactor = 0d;
				
				double groupTotalVol = 0d;
				bool isGroupTotalVolNull = false;

				// True until the first table is built, so only the first group's table carries the
				// table of contents entry.
				bool passFlag = true;
				foreach(DataRow dataRow in periodSpanGroupRows) {
					// Column 3 is GroupID. A null skips the row, and no table is made for it.
					if(dataRow.IsNull(3)) continue;
					groupID = (int)dataRow[3];

					// Seven fixed columns. Each spec's first number is the previous first number
					// plus its second number plus one, for example 6 + 21 + 1 = 28. Every row
					// below must cover exactly these seven columns, counting spans.
					FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[] {
						new FixPositionColumnSpec(1, 4),
						new FixPositionColumnSpec(6, 21),
						new FixPositionColumnSpec(28, 7),
						new FixPositionColumnSpec(36, 12),
						new FixPositionColumnSpec(49, 12),
						new FixPositionColumnSpec(62, 12),
						new FixPositionColumnSpec(75, 12)
					};

					// The table is added to the result before its rows are written; later AddRow
					// calls fill the same object.
					tableData = pimsReport.CreateTableData(columnSpecs);
					retTableDataList.AddExistedTable(tableData);

					// Title: localized section name, the localized "Group:" label, and the group's
					// name looked up by model and GroupID.
					tmpStr = textNameStr;
					tmpStr += " - " + GetResourceString("Group:") + " ";
					tmpStr += groupDataSrcRef.GetGroupNameByGroupID(modelID, groupID);

					tableData.Title = tmpStr;

					if (passFlag == true) {
						TocItem mainToc = new TocItem();
						mainToc.TextName = textNameStr;
						mainToc.AnchorName = anchorNameStr;
						// The page number is taken when the first table is built, and the TOC item
						// is attached to that table as its anchor.
						currPage = ((IPagingReport)pimsReport).GetCurrentPage();
						mainToc.PageNumber = currPage;

						tableData.Anchor = mainToc;
						passFlag = false;
					}

					// 1. header
					TableRow headerWRRow = tableData.AddRow();
					// Header layout: a product cell spanning two columns, then period, volume,
					// volume percent, weight and weight percent, seven columns in all.
					headerWRRow.AsHead = true;
					headerWRRow.AddCell(GetResourceString("Product to Blend"), CellAlignment.AlignLeft, 2);
					headerWRRow.AddCell(GetResourceString("Period"), CellAlignment.AlignLeft);
					headerWRRow.AddCell(currTextVolStr, CellAlignment.AlignRight);
					headerWRRow.AddCell(GetResourceString("Vol %"), CellAlignment.AlignRight);
					headerWRRow.AddCell(currTextWgtStr, CellAlignment.AlignRight);
					headerWRRow.AddCell(GetResourceString("Wt %"), CellAlignment.AlignRight);
						
					// 2.  totalInv
					bool isgroupTotalInvVolNull = false;
					// Per-group accumulators, reset for every group. A null flag turns true once
					// any contributing value is null, and then blanks every percentage and the
					// total cell for that column. The two maps link each percentage cell to its
					// raw value, because percentages can only be filled in once the whole group's
					// total is known.
					bool isgroupTotalInvWgtNull = false;
					double groupTotalInvVol = 0d;
					double groupTotalInvWgt = 0d;
					Hashtable groupTotalInvVolTableMap = new Hashtable(50);
					Hashtable groupTotalInvWgtTableMap = new Hashtable(50);

					TableCell volValWRCell, perVolValWRCell, wgtValWRCell, perWgtValWRCell;
					DoubleValue doubleTmpRef;
					// The Total Inventory row appears only when the group has an inventory row.
					// Its volume and weight count toward the group totals like any member.
					if (groupTotalInvMap.ContainsKey(groupID)) {

						DataRow currGroupTotalInvRow = (DataRow)groupTotalInvMap[groupID];

						// Three leading cells (blank, label, blank) line up with the header's
						// two-column product cell and the period column.
						TableRow currWRRow = tableData.AddRow();
						currWRRow.Bold = true;
						currWRRow.AddCell();
						currWRRow.AddCell(GetResourceString("Total Inventory"), CellAlignment.AlignLeft);
						currWRRow.AddCell();

						volValWRCell = currWRRow.AddCell();
						if (!currGroupTotalInvRow.IsNull(5)) {
							volValWRCell.Align = CellAlignment.AlignRight;

							// Display value is scaled by 1000; the total keeps the unscaled value.
							// For example, VolActivity 12.3456 shows as 12,346 in a culture with a
							// comma group separator and adds 12.3456 to groupTotalInvVol.
							tmpDouble = (double)currGroupTotalInvRow[5] * 1000d;
							volValWRCell.Text = tmpDouble.ToString("N", currNum0Format);

							groupTotalInvVol += (double)currGroupTotalInvRow[5];
						}
						else {
							isgroupTotalInvVolNull = true;
						}

						// The percentage cell is left empty for now; it is filled in after every
						// member has been added to the total.
						perVolValWRCell = currWRRow.AddCell();
						if (!currGroupTotalInvRow.IsNull(5)) {
							doubleTmpRef = new DoubleValue();
							doubleTmpRef.Val = (double)currGroupTotalInvRow[5];
							groupTotalInvVolTableMap.Add(perVolValWRCell, doubleTmpRef);
						}
						
						wgtValWRCell = currWRRow.AddCell();
						if (!currGroupTotalInvRow.IsNull(6)) {
							wgtValWRCell.Align = CellAlignment.AlignRight;

							tmpDouble = (double)currGroupTotalInvRow[6] * 1000d;
							wgtValWRCell.Text = tmpDouble.ToString("N", currNum0Format);

							groupTotalInvWgt += (double)currGroupTotalInvRow[6];
						}
						else {
							isgroupTotalInvWgtNull = true;
						}

						perWgtValWRCell = currWRRow.AddCell();
						if (!currGroupTotalInvRow.IsNull(6)) {
							doubleTmpRef = new DoubleValue();
							doubleTmpRef.Val = (double)currGroupTotalInvRow[6];
							groupTotalInvWgtTableMap.Add(perWgtValWRCell, doubleTmpRef);
						}
					}

					// 3. stream(periodSpanMember)
					groupDataSrcRef.GetPeriodSpanGroupMembers(modelID, groupID, -999, false, ref periodSpanGroupMemberRows);

					// Members come from the group source for period -999, with false as the flag;
					// the builders that use true are the plant ones. The list is returned through
					// the ref argument.
					foreach(DataRow periodSpanGroupMemberRow in periodSpanGroupMemberRows) {
						// Extracts the blend, period and stream IDs from the member row into the
						// ref variables for the two lookups below.
						groupDataSrcRef.GetPeriodSpanGroupMemberRowInfo(periodSpanGroupMemberRow, ref blendID, ref periodID, ref streamID);
						// A member row is written only when both lookups succeed. With && the
						// quantity lookup is skipped when the stream lookup fails. tmpStr and
						// tmpDescriptor receive the stream's text for the first two cells. The
						// quantity call returns a value and null flag shown in the volume column,
						// and a second pair, groupTotalVol and its flag, shown in the weight
						// column.
						if (streamDataSrcRef.GetStreamRowData(streamID, blendID, ref tmpStr, ref tmpDescriptor) == true &&
							specBlendDataSrcRef.GetBlendQuantityRowData(periodID, streamID, blendID,
							    ref tmpDouble, ref isTmpDoubleNull, ref groupTotalVol, ref isGroupTotalVolNull)) {
							TableRow currWRRow = tableData.AddRow();

							currWRRow.AddCell(tmpStr, CellAlignment.AlignLeft, 1, true);
							currWRRow.AddCell(tmpDescriptor, CellAlignment.AlignLeft, 1, true);

							// Yields the period label shown in the Period column and the
							// timeMultFactor applied to both quantities of this member.
							solutionInfo.GetPeriodInfoByPeriodID(solutionID, caseID, periodID,
								ref periodString, ref periodDescr, ref timeMultFactor);
							currWRRow.AddCell(periodString, CellAlignment.AlignRight);
							

							volValWRCell = currWRRow.AddCell();
							perVolValWRCell = currWRRow.AddCell();
							wgtValWRCell = currWRRow.AddCell();
							perWgtValWRCell = currWRRow.AddCell();

							// For example, quantity 2.5 with factor 30 displays as 75,000 and adds
							// 75 to the volume total; the percentage cell is mapped to 75.
							if (!isTmpDoubleNull) {
								volValWRCell.Align = CellAlignment.AlignRight;
								volValWRCell.Text = (tmpDouble * timeMultFactor * 1000d).ToString("N", currNum0Format);

								groupTotalInvVol += tmpDouble * timeMultFactor;

								doubleTmpRef = new DoubleValue();
								doubleTmpRef.Val = tmpDouble * timeMultFactor;
								groupTotalInvVolTableMap.Add(perVolValWRCell, doubleTmpRef);
							}
							else {
								// One null member volume marks the whole group's volume column as
								// null: values already shown stay, but no volume percentages and
								// no volume total are written.
								isgroupTotalInvVolNull = true;
							}

							if (!isGroupTotalVolNull) {
								wgtValWRCell.Align = CellAlignment.AlignRight;
								wgtValWRCell.Text = (groupTotalVol * timeMultFactor * 1000d).ToString("N", currNum0Format);

								groupTotalInvWgt += groupTotalVol * timeMultFactor;

								doubleTmpRef = new DoubleValue();
								doubleTmpRef.Val = groupTotalVol * timeMultFactor;
								groupTotalInvWgtTableMap.Add(perWgtValWRCell, doubleTmpRef);
							}
							else {
								isgroupTotalInvWgtNull = true;
							}
						}
					}

					// Second pass: percent = value / total × 100. With mapped values 75 and 25 and
					// a total of 100, the cells show 75.00 and 25.00. A zero total leaves the
					// cells empty instead of dividing by zero. Each cell is handled on its own, so
					// Hashtable key order does not matter.
					foreach (TableCell perCell in groupTotalInvVolTableMap.Keys) {
						doubleTmpRef = (DoubleValue)groupTotalInvVolTableMap[perCell];

						if (!isgroupTotalInvVolNull && groupTotalInvVol != 0) {
							perCell.Align = CellAlignment.AlignRight;
							perCell.Text = (doubleTmpRef.Val / groupTotalInvVol * 100d).ToString("F", currNum2Format);
						}
					}
					foreach (TableCell perCell in groupTotalInvWgtTableMap.Keys) {
						doubleTmpRef = (DoubleValue)groupTotalInvWgtTableMap[perCell];

						if (!isgroupTotalInvWgtNull && groupTotalInvWgt != 0) {
							perCell.Align = CellAlignment.AlignRight;
							perCell.Text = (doubleTmpRef.Val / groupTotalInvWgt * 100d).ToString("F", currNum2Format);
						}
					}

					// write total 
					if (!isgroupTotalInvVolNull || !isgroupTotalInvWgtNull) {
						// The Total row is written when at least one column had no nulls. Its
						// percentage cells always show 100.00, and a column that had a null stays
						// blank.
						TableRow currWRRow = tableData.AddRow();
						currWRRow.Bold = true;
						currWRRow.AddCell();
						currWRRow.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft, 1, true);
						currWRRow.AddCell();

						volValWRCell = currWRRow.AddCell();
						if (!isgroupTotalInvVolNull) {
							volValWRCell.Align = CellAlignment.AlignRight;
							volValWRCell.Text = (groupTotalInvVol * 1000d).ToString("N", currNum0Format);
						}

						perVolValWRCell = currWRRow.AddCell();
						if (!isgroupTotalInvVolNull) {
							perVolValWRCell.Align = CellAlignment.AlignRight;
							perVolValWRCell.Text = 100d.ToString("F", currNum2Format);
						}

						wgtValWRCell = currWRRow.AddCell();
						if (!isgroupTotalInvWgtNull) {
							wgtValWRCell.Align = CellAlignment.AlignRight;
							wgtValWRCell.Text = (groupTotalInvWgt * 1000d).ToString("N", currNum0Format);
						}

						perWgtValWRCell = currWRRow.AddCell();
						if (!isgroupTotalInvWgtNull) {
							perWgtValWRCell.Align = CellAlignment.AlignRight;
							perWgtValWRCell.Text = 100d.ToString("F", currNum2Format);
						}
					}
	
					// 4. group quality
					if (groupQualityMap.ContainsKey(groupID)) {
						// Qualities for this group come from the map read before the loop. An
						// empty list writes no quality section.
						groupQualityRows = (ArrayList)groupQualityMap[groupID];
						if (groupQualityRows.Count > 0) {
							int itemID = -1;
							string itemTag = "", itemName = "";
							double minVal = 0d;
							bool isMinValNull = false;
							double maxVal = 0d;
							bool isMaxValNull = false;
							double specVal = 0d;
							bool isSpecValNull = false;
							double marginVal = 0d;
							bool isMarginValNull = false;

							// A blank row spanning all seven columns separates the blend rows from
							// the quality section.
							TableRow currWRRow = tableData.AddRow();
							currWRRow.AddCell("", CellAlignment.AlignLeft, 7);
	
							currWRRow = tableData.AddRow();
							currWRRow.AsHead = true;
							currWRRow.AddCell(GetResourceString("Group Qualities"), CellAlignment.AlignLeft, 3);
							currWRRow.AddCell(GetResourceString("Minimum"), CellAlignment.AlignRight);
							currWRRow.AddCell(GetResourceString("Product"), CellAlignment.AlignRight);
							currWRRow.AddCell(GetResourceString("Maximum"), CellAlignment.AlignRight);
							// The marginal value unit (money/Unit/volume) goes into the cell's
							// second row here, while the plant builders put it in parentheses in
							// the same cell.
							TableCell tmpWRCell = currWRRow.AddCell(GetResourceString("Marg Val"), CellAlignment.AlignRight);
							tmpWRCell.SecondRowText = currTextMoneyStr + "/" + GetResourceString("Unit") + "/" + currTextVolStr;
	
							foreach (DataRow groupQualityRow in groupQualityRows) {
								// Each call overwrites every ref output and null flag, so a cell
								// is filled only from this row's values, never left over from the
								// previous row.
								specBlendDataSrcRef.GetGroupQualityRowData(groupQualityRow,
									ref itemID, ref itemTag, ref itemName,
									ref specVal, ref isSpecValNull, ref minVal, ref isMinValNull,
									ref maxVal, ref isMaxValNull, ref marginVal, ref isMarginValNull);

								currWRRow = tableData.AddRow();
								currWRRow.AddCell(itemTag, CellAlignment.AlignLeft, 1, true);
								currWRRow.AddCell(itemName, CellAlignment.AlignLeft, 2, true);

								TableCell currWRCell = currWRRow.AddCell();
								if (!isMinValNull) {
									currWRCell.Align = CellAlignment.AlignRight;
									// Minimum, product and maximum use 4 decimals; the marginal
									// value below uses 3.
									currWRCell.Text = minVal.ToString("F", currNum4Format);
								}
								currWRCell = currWRRow.AddCell();
								if (!isSpecValNull) {
									currWRCell.Align = CellAlignment.AlignRight;
									currWRCell.Text = specVal.ToString("F", currNum4Format);
								}
								currWRCell = currWRRow.AddCell();
								if (!isMaxValNull) {
									currWRCell.Align = CellAlignment.AlignRight;
									currWRCell.Text = maxVal.ToString("F", currNum4Format);
								}

								currWRCell = currWRRow.AddCell();
								if (!isMarginValNull) {
									currWRCell.Align = CellAlignment.AlignRight;
									currWRCell.Text = marginVal.ToString("F", currNum3Format);
								}
							}
						}
					}

				} // end of foreach
			
				// Returns both sources to their normal key mode under the same condition used for
				// the switches.
				if (periodSpanGroupRows.Length > 0) {
					specBlendDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(true);
					streamDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(true);
				}

				return(retTableDataList);
			}
		}

		/// <summary>
		/// Builds one table per period in periodIDs for each plant spanning group row, ordered by
		/// period first, then group. For example, 2 periods and 3 groups give 6 tables. Inventory,
		/// qualities and members are read for the current period ID, with true as the member flag.
		/// Quantities are shown per time unit without any time factor. The third column holds the
		/// stream's model tag.
		/// </summary>
		protected TableDataList GetPlantSpanningTables(IPimsTableReport pimsReport, int modelID) {
			lock (this) {
				string currTextMoneyStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
				string currTextTimeStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				string currTextVolStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string currTextWgtStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");

				NumberFormatInfo currNum0Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum0Format.NumberDecimalDigits = 0;
				NumberFormatInfo currNum2Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum2Format.NumberDecimalDigits = 2;
				NumberFormatInfo currNum3Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum3Format.NumberDecimalDigits = 3;
				NumberFormatInfo currNum4Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum4Format.NumberDecimalDigits = 4;

				DataRow[] plantSpanGroupRows = DoNodeFiltering("PrGroupPlantSpanning", modelID, null);
				
				DataRow[] groupInventoryRows = null;
				int groupID;
				int blendID = -1, streamID = -1, periodID = -1;
				int currPeriodID = -1;
				// Decides only whether each table gets a "Period:" subtitle.
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);

				GroupDataSrc groupDataSrcRef = (GroupDataSrc)dataSrcRefList[0];
				StreamDataSrc streamDataSrcRef = (StreamDataSrc)dataSrcRefList[1];
				SpecificationBlendDataSrc specBlendDataSrcRef = (SpecificationBlendDataSrc)dataSrcRefList[2];
				
				Hashtable groupQualityMap = null;
				DataRow groupTotalInvRow;
				ArrayList plantSpanGroupMemberRows = null, groupQualityRows = null;
				
				// Both sources are switched here, before any period is processed, and restored
				// together after the last one.
				if (plantSpanGroupRows.Length > 0) {
					specBlendDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(false);
					streamDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(false);
				}

				TableDataList retTableDataList = new TableDataList();
				TableData tableData;
				TableRow tableDataWRHeader;
				TableCell tableDataWRCell, volValWRCell, perVolValWRCell, wgtValWRCell, perWgtValWRCell;

				int currPage = 1;
				
				double tmpDouble = 0d;
				bool isTmpDoubleNull = false;

				string anchorNameStr = "Global_Specification_Blend";
				string textNameStr = GetResourceString("Global Specification Blend");
				string periodString;

				double groupTotalInvVol = 0d;
				double groupTotalInvWgt = 0d;
				double groupTotalVol = 0d;
				bool isGroupTotalInvVolNull = false;
				bool isGroupTotalInvWgtNull = false;
				bool isGroupTotalVolNull = false;

				int itemID = -1;
				string itemTag = "", itemName = "";
				double minVal = 0d;
				bool isMinValNull = false;
				double maxVal = 0d;
				bool isMaxValNull = false;
				double specVal = 0d;
				bool isSpecValNull = false;
				double marginVal = 0d;
				bool isMarginValNull = false;

				bool passFlag = true;

				for (int periodIndex = 0; periodIndex < periodIDs.Length; periodIndex++) {
					currPeriodID = periodIDs[periodIndex];

					// Inventory is re-read for each period, for example with the filter "NodeID=7
					// AND PeriodID=12", so each period's tables use that period's inventory rows.
					Hashtable groupTotalInvMap = new Hashtable(50);
					if (plantSpanGroupRows.Length > 0) {
						groupInventoryRows = DoNodeFiltering("PrGroupInventoryQuantity", modelID, "PeriodID=" + currPeriodID);
						foreach(DataRow groupInventoryRow in groupInventoryRows) {
							if (!groupInventoryRow.IsNull(4)) {
								groupID = (int)groupInventoryRow[4];
								if (!groupTotalInvMap.ContainsKey(groupID)) {
									groupTotalInvMap.Add(groupID, groupInventoryRow);
								}
							}
						}

						// groupQualityMap is replaced for each period; when there are no group
						// rows it stays null and the inner loop does not run.
						specBlendDataSrcRef.GetPeriodSpanGroupQualityListMap(modelID, currPeriodID, ref groupQualityMap);
					}

					foreach(DataRow plantSpanGroupRow in plantSpanGroupRows) {
						if (plantSpanGroupRow.IsNull(3)) continue;
						groupID = (int)plantSpanGroupRow[3];

						// Seven columns as in the across layout, but the third is 9 wide to hold
						// the plant code, which shifts the later starts by two.
						tableData = pimsReport.CreateTableData(new FixPositionColumnSpec[] {
								new FixPositionColumnSpec(1, 4),
								new FixPositionColumnSpec(6, 21),
								new FixPositionColumnSpec(28, 9),
								new FixPositionColumnSpec(38, 12),
								new FixPositionColumnSpec(51, 12),
								new FixPositionColumnSpec(64, 12),
								new FixPositionColumnSpec(77, 12)
							}
						);
						retTableDataList.AddExistedTable(tableData);

						string tmpStr = textNameStr;
						tmpStr += " - " + GetResourceString("Group:") + " ";
						tmpStr += groupDataSrcRef.GetGroupNameByGroupID(modelID, groupID);
						tableData.Title = tmpStr;

						if (isPeriodic) {
							// PeriodDescription is looked up by position in periodIDs, not by
							// period ID.
							tableData.AddSubTitle(GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, periodIndex));
						}

						// passFlag is method-wide, so across all periods only the very first table
						// gets the table of contents entry.
						if (passFlag == true) {
							TocItem mainToc = new TocItem();
							mainToc.TextName = textNameStr;
							mainToc.AnchorName = anchorNameStr;
							currPage = ((IPagingReport)pimsReport).GetCurrentPage();
							mainToc.PageNumber = currPage;

							tableData.Anchor = mainToc;
							passFlag = false;
						}

						// 1. header
						tableDataWRHeader = tableData.AddRow();
						tableDataWRHeader.AsHead = true;
						tableDataWRHeader.AddCell(GetResourceString("Product to Blend"), CellAlignment.AlignLeft, 2);
						tableDataWRHeader.AddCell(GetResourceString("Plant Code"), CellAlignment.AlignLeft);
						// Volume and weight headers carry a per-time unit, for example
						// volume/time.
						tableDataWRHeader.AddCell(currTextVolStr + "/" + currTextTimeStr, CellAlignment.AlignRight);
						tableDataWRHeader.AddCell(GetResourceString("Vol %"), CellAlignment.AlignRight);
						tableDataWRHeader.AddCell(currTextWgtStr + "/" + currTextTimeStr, CellAlignment.AlignRight);
						tableDataWRHeader.AddCell(GetResourceString("Wt %"), CellAlignment.AlignRight);
							
						// 2. totalInv
						isGroupTotalInvVolNull = false;
						isGroupTotalInvWgtNull = false;
						groupTotalInvVol = 0d;
						groupTotalInvWgt = 0d;
						Hashtable groupTotalInvVolTableMap = new Hashtable(50);
						Hashtable groupTotalInvWgtTableMap = new Hashtable(50);

						DoubleValue doubleTmpRef;

						// Lookup uses this period's inventory map, so a group can show Total
						// Inventory in one period and not in another.
						if (groupTotalInvMap.ContainsKey(groupID)) {
							groupTotalInvRow = (DataRow)groupTotalInvMap[groupID];

							TableRow currWRRow = tableData.AddRow();
							currWRRow.Bold = true;
							currWRRow.AddCell();
							currWRRow.AddCell(GetResourceString("Total Inventory"), CellAlignment.AlignLeft);
							currWRRow.AddCell();

							volValWRCell = currWRRow.AddCell();
							if (!groupTotalInvRow.IsNull(5)) {
								volValWRCell.Align = CellAlignment.AlignRight;

								tmpDouble = (double)groupTotalInvRow[5] * 1000d;
								volValWRCell.Text = tmpDouble.ToString("N", currNum0Format);

								groupTotalInvVol += (double)groupTotalInvRow[5];
							}
							else {
								isGroupTotalInvVolNull = true;
							}

							perVolValWRCell = currWRRow.AddCell();
							if (!groupTotalInvRow.IsNull(5)) {
								doubleTmpRef = new DoubleValue();
								doubleTmpRef.Val = (double)groupTotalInvRow[5];
								groupTotalInvVolTableMap.Add(perVolValWRCell, doubleTmpRef);
							}
							
							wgtValWRCell = currWRRow.AddCell();
							if (!groupTotalInvRow.IsNull(6)) {
								wgtValWRCell.Align = CellAlignment.AlignRight;

								tmpDouble = (double)groupTotalInvRow[6] * 1000d;
								wgtValWRCell.Text = tmpDouble.ToString("N", currNum0Format);

								groupTotalInvWgt += (double)groupTotalInvRow[6];
							}
							else {
								isGroupTotalInvWgtNull = true;
							}

							perWgtValWRCell = currWRRow.AddCell();
							if (!groupTotalInvRow.IsNull(6)) {
								doubleTmpRef = new DoubleValue();
								doubleTmpRef.Val = (double)groupTotalInvRow[6];
								groupTotalInvWgtTableMap.Add(perWgtValWRCell, doubleTmpRef);
							}
						}
						
						// 3. stream(plantSpanMember)
						groupDataSrcRef.GetPeriodSpanGroupMembers(modelID, groupID, currPeriodID, true, ref plantSpanGroupMemberRows);

						// Members are fetched for the current period with true as the flag and
						// returned through the ref list.
						foreach(DataRow plantSpanGroupMemberRow in plantSpanGroupMemberRows) {
							groupDataSrcRef.GetPeriodSpanGroupMemberRowInfo(plantSpanGroupMemberRow, ref blendID, ref periodID, ref streamID);
							// itemTag and itemName first hold the stream text for this row; the
							// quality section later reuses the same variables, and each use sets
							// them before reading.
							if (streamDataSrcRef.GetStreamRowData(streamID, blendID, ref itemTag, ref itemName) == true &&
								specBlendDataSrcRef.GetBlendQuantityRowData(periodID, streamID, blendID,
								    ref tmpDouble, ref isTmpDoubleNull, ref groupTotalVol, ref isGroupTotalVolNull)) {
								TableRow currWRRow = tableData.AddRow();

								currWRRow.AddCell(itemTag, CellAlignment.AlignLeft, 1, true);
								currWRRow.AddCell(itemName, CellAlignment.AlignLeft, 1, true);

								// The Plant Code column shows the model tag looked up by solution
								// and stream ID.
								periodString = solutionInfo.GetModelTag(solutionID, streamID);
								currWRRow.AddCell(periodString, CellAlignment.AlignRight);
								
								volValWRCell = currWRRow.AddCell();
								perVolValWRCell = currWRRow.AddCell();
								wgtValWRCell = currWRRow.AddCell();
								perWgtValWRCell = currWRRow.AddCell();

								// Unlike the period spanning builder, no time factor is applied:
								// the quantity is shown scaled by 1000 and summed as is.
								if (!isTmpDoubleNull) {
									volValWRCell.Align = CellAlignment.AlignRight;
									volValWRCell.Text = (tmpDouble * 1000d).ToString("N", currNum0Format);

									groupTotalInvVol += tmpDouble;

									doubleTmpRef = new DoubleValue();
									doubleTmpRef.Val = tmpDouble;
									groupTotalInvVolTableMap.Add(perVolValWRCell, doubleTmpRef);
								}
								else {
									isGroupTotalInvVolNull = true;
								}

								if (!isGroupTotalVolNull) {
									wgtValWRCell.Align = CellAlignment.AlignRight;
									wgtValWRCell.Text = (groupTotalVol * 1000d).ToString("N", currNum0Format);

									groupTotalInvWgt += groupTotalVol;

									doubleTmpRef = new DoubleValue();
									doubleTmpRef.Val = groupTotalVol;
									groupTotalInvWgtTableMap.Add(perWgtValWRCell, doubleTmpRef);
								}
								else {
									isGroupTotalInvWgtNull = true;
								}
							}
						}

						// Same percentage pass as the across builder: value / total × 100, skipped
						// when the column had a null or its total is zero.
						foreach (TableCell perCell in groupTotalInvVolTableMap.Keys) {
							doubleTmpRef = (DoubleValue)groupTotalInvVolTableMap[perCell];

							if (!isGroupTotalInvVolNull && groupTotalInvVol != 0) {
								perCell.Align = CellAlignment.AlignRight;
								perCell.Text = (doubleTmpRef.Val / groupTotalInvVol * 100d).ToString("F", currNum2Format);
							}
						}
						foreach (TableCell perCell in groupTotalInvWgtTableMap.Keys) {
							doubleTmpRef = (DoubleValue)groupTotalInvWgtTableMap[perCell];

							if (!isGroupTotalInvWgtNull && groupTotalInvWgt != 0) {
								perCell.Align = CellAlignment.AlignRight;
								perCell.Text = (doubleTmpRef.Val / groupTotalInvWgt * 100d).ToString("F", currNum2Format);
							}
						}

						// write total 
						if (!isGroupTotalInvVolNull || !isGroupTotalInvWgtNull) {
							// Same total row rules: written when either column is free of nulls,
							// with 100.00 in the percentage cell of each such column.
							TableRow currWRRow = tableData.AddRow();
							currWRRow.Bold = true;
							currWRRow.AddCell();
							currWRRow.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft, 1, true);
							currWRRow.AddCell();

							volValWRCell = currWRRow.AddCell();
							if (!isGroupTotalInvVolNull) {
								volValWRCell.Align = CellAlignment.AlignRight;
								volValWRCell.Text = (groupTotalInvVol * 1000d).ToString("N", currNum0Format);
							}

							perVolValWRCell = currWRRow.AddCell();
							if (!isGroupTotalInvVolNull) {
								perVolValWRCell.Align = CellAlignment.AlignRight;
								perVolValWRCell.Text = 100d.ToString("F", currNum2Format);
							}

							wgtValWRCell = currWRRow.AddCell();
							if (!isGroupTotalInvWgtNull) {
								wgtValWRCell.Align = CellAlignment.AlignRight;
								wgtValWRCell.Text = (groupTotalInvWgt * 1000d).ToString("N", currNum0Format);
							}

							perWgtValWRCell = currWRRow.AddCell();
							if (!isGroupTotalInvWgtNull) {
								perWgtValWRCell.Align = CellAlignment.AlignRight;
								perWgtValWRCell.Text = 100d.ToString("F", currNum2Format);
							}
						}
		
						// 4. group quality
						if (groupQualityMap.ContainsKey(groupID)) {
							// Quality rows for this group in the current period. An empty list
							// writes no section.
							groupQualityRows = (ArrayList)groupQualityMap[groupID];
							if (groupQualityRows.Count > 0) {
								tableDataWRHeader = tableData.AddRow();
								tableDataWRHeader.AddCell("", CellAlignment.AlignLeft, 7);
		
								tableDataWRHeader = tableData.AddRow();
								tableDataWRHeader.AsHead = true;
								tableDataWRHeader.AddCell(GetResourceString("Group Qualities"), CellAlignment.AlignLeft, 3);
								tableDataWRHeader.AddCell(GetResourceString("Minimum"), CellAlignment.AlignRight);
								tableDataWRHeader.AddCell(GetResourceString("Product"), CellAlignment.AlignRight);
								tableDataWRHeader.AddCell(GetResourceString("Maximum"), CellAlignment.AlignRight);
								// The marginal value unit is in parentheses in the same header
								// cell, giving a single header row.
								tableDataWRHeader.AddCell(GetResourceString("Marg Val") + "(" + currTextMoneyStr + "/" + GetResourceString("Unit") + "/" + currTextVolStr + ")", CellAlignment.AlignRight);
		
								foreach (DataRow groupRow in groupQualityRows) {
									// All ref outputs are overwritten per row, and the null flags
									// decide which of the four value cells get text.
									specBlendDataSrcRef.GetGroupQualityRowData(groupRow,
										ref itemID, ref itemTag, ref itemName,
										ref specVal, ref isSpecValNull, ref minVal, ref isMinValNull,
										ref maxVal, ref isMaxValNull, ref marginVal, ref isMarginValNull);
									
									tableDataWRHeader = tableData.AddRow();
									tableDataWRHeader.AddCell(itemTag, CellAlignment.AlignLeft, 1, true);
									tableDataWRHeader.AddCell(itemName, CellAlignment.AlignLeft, 2, true);

									tableDataWRCell = tableDataWRHeader.AddCell();
									if (!isMinValNull) {
										tableDataWRCell.Align = CellAlignment.AlignRight;
										tableDataWRCell.Text = minVal.ToString("F", currNum4Format);
									}

									tableDataWRCell = tableDataWRHeader.AddCell();
									if (!isSpecValNull) {
										tableDataWRCell.Align = CellAlignment.AlignRight;
										tableDataWRCell.Text = specVal.ToString("F", currNum4Format);
									}

									tableDataWRCell = tableDataWRHeader.AddCell();
									if (!isMaxValNull) {
										tableDataWRCell.Align = CellAlignment.AlignRight;
										tableDataWRCell.Text = maxVal.ToString("F", currNum4Format);
									}

									tableDataWRCell = tableDataWRHeader.AddCell();
									if (!isMarginValNull) {
										tableDataWRCell.Align = CellAlignment.AlignRight;
										tableDataWRCell.Text = marginVal.ToString("F", currNum3Format);
									}
								}
							}
						}
					} // end of foreach(plantSpanGroup)
				}
				
				// Restores both sources' key mode after every period, under the same condition as
				// the switch.
				if (plantSpanGroupRows.Length > 0) {
					specBlendDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(true);
					streamDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(true);
				}

				return(retTableDataList);
			}
		}
		/// <summary>
		/// Builds one table per plant-and-period spanning group row, using period value -999 for
		/// inventory, qualities and members, with true as the member flag. Rows have eight columns:
		/// both a Plant Code and a Period column, so every fixed row has one more blank cell and
		/// the quality section spans one more column. Quantities are shown and summed without a
		/// time factor.
		/// </summary>
		protected TableDataList GetPlantPeriodSpanningTables(IPimsTableReport pimsReport, int modelID) {
			lock (this) {
				string currTextMoneyStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
				string currTextTimeStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				string currTextVolStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string currTextWgtStr = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");

				NumberFormatInfo currNum0Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum0Format.NumberDecimalDigits = 0;
				NumberFormatInfo currNum2Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum2Format.NumberDecimalDigits = 2;
				NumberFormatInfo currNum3Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum3Format.NumberDecimalDigits = 3;
				NumberFormatInfo currNum4Format = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				currNum4Format.NumberDecimalDigits = 4;

				DataRow[] plantPeriodSpanGroupRows = DoNodeFiltering("PrGroupPlantPeriodSpanning", modelID, null);
				
				DataRow[] groupInventoryRows = null;
				int groupID;
				int blendID = -1, streamID = -1, periodID = -1;
				int spanPeriodID = -1;
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);

				GroupDataSrc groupDataSrcRef = (GroupDataSrc)dataSrcRefList[0];
				StreamDataSrc streamDataSrcRef = (StreamDataSrc)dataSrcRefList[1];
				SpecificationBlendDataSrc specBlendDataSrcRef = (SpecificationBlendDataSrc)dataSrcRefList[2];
				
				Hashtable groupQualityMap = null;
				DataRow groupTotalInvRow;
				ArrayList plantPeriodSpanGroupMemberRows = null, groupQualityRows = null;
				
				// Both sources are switched only when there are group rows, matching the restore
				// before the return.
				if (plantPeriodSpanGroupRows.Length > 0) {
					specBlendDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(false);
					streamDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(false);
				}

				TableDataList retTableDataList = new TableDataList();
				TableData tableData;
				TableRow tableDataWRHeader;
				TableCell tableDataWRCell, volValWRCell, perVolValWRCell, wgtValWRCell, perWgtValWRCell;

				int currPage = 1;
				
				double tmpDouble = 0d;
				bool isTmpDoubleNull = false;

				string anchorNameStr = "Global_Period_Spanning_Specification_Blend";
				string textNameStr = GetResourceString("Global Period Spanning Specification Blend");
				
				string periodString;
				string periodDescr = "";
				double timeMultFactor = 0d;

				double groupTotalInvVol = 0d;
				double groupTotalInvWgt = 0d;
				double groupTotalVol = 0d;
				bool isGroupTotalInvVolNull = false;
				bool isGroupTotalInvWgtNull = false;
				bool isGroupTotalVolNull = false;

				int itemID = -1;
				string itemTag = "", itemName = "";
				double minVal = 0d;
				bool isMinValNull = false;
				double maxVal = 0d;
				bool isMaxValNull = false;
				double specVal = 0d;
				bool isSpecValNull = false;
				double marginVal = 0d;
				bool isMarginValNull = false;

				bool passFlag = true;

				// One fixed period value for every lookup, so inventory and qualities are read
				// once, before the group loop.
				spanPeriodID = -999;

				// GroupID to first inventory row for period -999. Null GroupIDs are skipped, and
				// for duplicates the first row wins.
				Hashtable groupTotalInvMap = new Hashtable(50);
				if (plantPeriodSpanGroupRows.Length > 0) {
					groupInventoryRows = DoNodeFiltering("PrGroupInventoryQuantity", modelID, "PeriodID=" + spanPeriodID);
					foreach(DataRow groupInventoryRow in groupInventoryRows) {
						if (!groupInventoryRow.IsNull(4)) {
							groupID = (int)groupInventoryRow[4];
							if (!groupTotalInvMap.ContainsKey(groupID)) {
								groupTotalInvMap.Add(groupID, groupInventoryRow);							
							}
						}
					}

					// groupQualityMap stays null when there are no group rows; the group loop then
					// does not run.
					specBlendDataSrcRef.GetPeriodSpanGroupQualityListMap(modelID, spanPeriodID, ref groupQualityMap);
				}

				foreach(DataRow plantPeriodSpanGroupRow in plantPeriodSpanGroupRows) {
					if (plantPeriodSpanGroupRow.IsNull(3)) continue;
					groupID = (int)plantPeriodSpanGroupRow[3];

					// Eight columns: Plant Code and Period get 9 each, and each start is the
					// previous start plus width plus one, for example 28 + 9 + 1 = 38.
					tableData = pimsReport.CreateTableData(new FixPositionColumnSpec[] {
							new FixPositionColumnSpec(1, 4),
							new FixPositionColumnSpec(6, 21),
							new FixPositionColumnSpec(28, 9),
							new FixPositionColumnSpec(38, 9),
							new FixPositionColumnSpec(48, 12),
							new FixPositionColumnSpec(61, 12),
							new FixPositionColumnSpec(74, 12),
							new FixPositionColumnSpec(87, 12)
						}
					);
					retTableDataList.AddExistedTable(tableData);

					string tmpStr = textNameStr;
					tmpStr += " - " + GetResourceString("Group:") + " ";
					tmpStr += groupDataSrcRef.GetGroupNameByGroupID(modelID, groupID);
					tableData.Title = tmpStr;

					// Only the first table gets the table of contents anchor, with the page
					// current when it is built.
					if (passFlag == true) {
						TocItem mainToc = new TocItem();
						mainToc.TextName = textNameStr;
						mainToc.AnchorName = anchorNameStr;
						currPage = ((IPagingReport)pimsReport).GetCurrentPage();
						mainToc.PageNumber = currPage;

						tableData.Anchor = mainToc;
						passFlag = false;
					}

					// 1. header
					tableDataWRHeader = tableData.AddRow();
					tableDataWRHeader.AsHead = true;
					// Header: product (spanning two columns), plant code, period, then the four
					// value columns, eight columns in all.
					tableDataWRHeader.AddCell(GetResourceString("Product to Blend"), CellAlignment.AlignLeft, 2);
					tableDataWRHeader.AddCell(GetResourceString("Plant Code"), CellAlignment.AlignLeft);
					tableDataWRHeader.AddCell(GetResourceString("Period"), CellAlignment.AlignLeft);
					tableDataWRHeader.AddCell(currTextVolStr + "/" + currTextTimeStr, CellAlignment.AlignRight);
					tableDataWRHeader.AddCell(GetResourceString("Vol %"), CellAlignment.AlignRight);
					tableDataWRHeader.AddCell(currTextWgtStr + "/" + currTextTimeStr, CellAlignment.AlignRight);
					tableDataWRHeader.AddCell(GetResourceString("Wt %"), CellAlignment.AlignRight);
						
					// 2. totalInv
					isGroupTotalInvVolNull = false;
					// Reset per group; the flags and maps work as in the other builders.
					isGroupTotalInvWgtNull = false;
					groupTotalInvVol = 0d;
					groupTotalInvWgt = 0d;
					Hashtable groupTotalInvVolTableMap = new Hashtable(50);
					Hashtable groupTotalInvWgtTableMap = new Hashtable(50);

					DoubleValue doubleTmpRef;

					if (groupTotalInvMap.ContainsKey(groupID)) {
						groupTotalInvRow = (DataRow)groupTotalInvMap[groupID];

						TableRow currWRRow = tableData.AddRow();
						currWRRow.Bold = true;
						currWRRow.AddCell();
						currWRRow.AddCell(GetResourceString("Total Inventory"), CellAlignment.AlignLeft);
						currWRRow.AddCell();
						// The extra blank cell fills the Period column so the value cells line up
						// under the eight-column header.
						currWRRow.AddCell();

						volValWRCell = currWRRow.AddCell();
						if (!groupTotalInvRow.IsNull(5)) {
							volValWRCell.Align = CellAlignment.AlignRight;

							tmpDouble = (double)groupTotalInvRow[5] * 1000d;
							volValWRCell.Text = tmpDouble.ToString("N", currNum0Format);

							groupTotalInvVol += (double)groupTotalInvRow[5];
						}
						else {
							isGroupTotalInvVolNull = true;
						}

						perVolValWRCell = currWRRow.AddCell();
						if (!groupTotalInvRow.IsNull(5)) {
							doubleTmpRef = new DoubleValue();
							doubleTmpRef.Val = (double)groupTotalInvRow[5];
							groupTotalInvVolTableMap.Add(perVolValWRCell, doubleTmpRef);
						}
						
						wgtValWRCell = currWRRow.AddCell();
						if (!groupTotalInvRow.IsNull(6)) {
							wgtValWRCell.Align = CellAlignment.AlignRight;

							tmpDouble = (double)groupTotalInvRow[6] * 1000d;
							wgtValWRCell.Text = tmpDouble.ToString("N", currNum0Format);

							groupTotalInvWgt += (double)groupTotalInvRow[6];
						}
						else {
							isGroupTotalInvWgtNull = true;
						}

						perWgtValWRCell = currWRRow.AddCell();
						if (!groupTotalInvRow.IsNull(6)) {
							doubleTmpRef = new DoubleValue();
							doubleTmpRef.Val = (double)groupTotalInvRow[6];
							groupTotalInvWgtTableMap.Add(perWgtValWRCell, doubleTmpRef);
						}
					}
					
					// 3. stream(plantSpanMember)
					groupDataSrcRef.GetPeriodSpanGroupMembers(modelID, groupID, spanPeriodID, true, ref plantPeriodSpanGroupMemberRows);

					// Each member row yields blend, period and stream IDs. A row is written only
					// when both the stream lookup and the blend quantity lookup return true.
					foreach(DataRow plantPeriodSpanGroupMemberRow in plantPeriodSpanGroupMemberRows) {
						groupDataSrcRef.GetPeriodSpanGroupMemberRowInfo(plantPeriodSpanGroupMemberRow, ref blendID, ref periodID, ref streamID);
						if (streamDataSrcRef.GetStreamRowData(streamID, blendID, ref itemTag, ref itemName) == true &&
							specBlendDataSrcRef.GetBlendQuantityRowData(periodID, streamID, blendID,
							    ref tmpDouble, ref isTmpDoubleNull, ref groupTotalVol, ref isGroupTotalVolNull)) {
							TableRow currWRRow = tableData.AddRow();

							currWRRow.AddCell(itemTag, CellAlignment.AlignLeft, 1, true);
							currWRRow.AddCell(itemName, CellAlignment.AlignLeft, 1, true);

							// periodString holds the plant code first and is written to its cell.
							// It is then overwritten by GetPeriodInfoByPeriodID for the Period
							// column, so these steps must stay in this order.
							periodString = solutionInfo.GetModelTag(solutionID, streamID);
							currWRRow.AddCell(periodString, CellAlignment.AlignRight);

							solutionInfo.GetPeriodInfoByPeriodID(solutionID, caseID, periodID,
								ref periodString, ref periodDescr, ref timeMultFactor);
							currWRRow.AddCell(periodString, CellAlignment.AlignRight);
							
							volValWRCell = currWRRow.AddCell();
							perVolValWRCell = currWRRow.AddCell();
							wgtValWRCell = currWRRow.AddCell();
							perWgtValWRCell = currWRRow.AddCell();

							// Values are scaled by 1000 for display only, and the unscaled value
							// feeds the total and the percentage map.
							if (!isTmpDoubleNull) {
								volValWRCell.Align = CellAlignment.AlignRight;
								volValWRCell.Text = (tmpDouble * 1000d).ToString("N", currNum0Format);

								groupTotalInvVol += tmpDouble;

								doubleTmpRef = new DoubleValue();
								doubleTmpRef.Val = tmpDouble;
								groupTotalInvVolTableMap.Add(perVolValWRCell, doubleTmpRef);
							}
							else {
								isGroupTotalInvVolNull = true;
							}

							if (!isGroupTotalVolNull) {
								wgtValWRCell.Align = CellAlignment.AlignRight;
								wgtValWRCell.Text = (groupTotalVol * 1000d).ToString("N", currNum0Format);

								groupTotalInvWgt += groupTotalVol;

								doubleTmpRef = new DoubleValue();
								doubleTmpRef.Val = groupTotalVol;
								groupTotalInvWgtTableMap.Add(perWgtValWRCell, doubleTmpRef);
							}
							else {
								isGroupTotalInvWgtNull = true;
							}
						}
					}

					// Percentages are filled in only after every member has been added, so the
					// denominator is the final group total.
					foreach (TableCell perCell in groupTotalInvVolTableMap.Keys) {
						doubleTmpRef = (DoubleValue)groupTotalInvVolTableMap[perCell];

						if (!isGroupTotalInvVolNull && groupTotalInvVol != 0) {
							perCell.Align = CellAlignment.AlignRight;
							perCell.Text = (doubleTmpRef.Val / groupTotalInvVol * 100d).ToString("F", currNum2Format);
						}
					}
					foreach (TableCell perCell in groupTotalInvWgtTableMap.Keys) {
						doubleTmpRef = (DoubleValue)groupTotalInvWgtTableMap[perCell];

						if (!isGroupTotalInvWgtNull && groupTotalInvWgt != 0) {
							perCell.Align = CellAlignment.AlignRight;
							perCell.Text = (doubleTmpRef.Val / groupTotalInvWgt * 100d).ToString("F", currNum2Format);
						}
					}

					// write total 
					if (!isGroupTotalInvVolNull || !isGroupTotalInvWgtNull) {
						// The Total row also carries two blank cells after its label so the values
						// line up with the eight-column header.
						TableRow currWRRow = tableData.AddRow();
						currWRRow.Bold = true;
						currWRRow.AddCell();
						currWRRow.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft, 1, true);
						currWRRow.AddCell();
						currWRRow.AddCell();

						volValWRCell = currWRRow.AddCell();
						if (!isGroupTotalInvVolNull) {
							volValWRCell.Align = CellAlignment.AlignRight;
							volValWRCell.Text = (groupTotalInvVol * 1000d).ToString("N", currNum0Format);
						}

						perVolValWRCell = currWRRow.AddCell();
						if (!isGroupTotalInvVolNull) {
							perVolValWRCell.Align = CellAlignment.AlignRight;
							perVolValWRCell.Text = 100d.ToString("F", currNum2Format);
						}

						wgtValWRCell = currWRRow.AddCell();
						if (!isGroupTotalInvWgtNull) {
							wgtValWRCell.Align = CellAlignment.AlignRight;
							wgtValWRCell.Text = (groupTotalInvWgt * 1000d).ToString("N", currNum0Format);
						}

						perWgtValWRCell = currWRRow.AddCell();
						if (!isGroupTotalInvWgtNull) {
							perWgtValWRCell.Align = CellAlignment.AlignRight;
							perWgtValWRCell.Text = 100d.ToString("F", currNum2Format);
						}
					}
	
					// 4. group quality
					if (groupQualityMap.ContainsKey(groupID)) {
						// Quality rows for this group for period -999; an empty list adds no
						// section.
						groupQualityRows = (ArrayList)groupQualityMap[groupID];
						if (groupQualityRows.Count > 0) {
							tableDataWRHeader = tableData.AddRow();
							tableDataWRHeader.AddCell("", CellAlignment.AlignLeft, 7);
	
							tableDataWRHeader = tableData.AddRow();
							tableDataWRHeader.AsHead = true;
							// The label spans four columns to cover product, plant code and
							// period, so the four value headers sit over the value columns.
							tableDataWRHeader.AddCell(GetResourceString("Group Qualities"), CellAlignment.AlignLeft, 4);
							tableDataWRHeader.AddCell(GetResourceString("Minimum"), CellAlignment.AlignRight);
							tableDataWRHeader.AddCell(GetResourceString("Product"), CellAlignment.AlignRight);
							tableDataWRHeader.AddCell(GetResourceString("Maximum"), CellAlignment.AlignRight);
							tableDataWRHeader.AddCell(GetResourceString("Marg Val") + "(" + currTextMoneyStr + "/" + GetResourceString("Unit") + "/" + currTextVolStr + ")", CellAlignment.AlignRight);
	
							foreach (DataRow groupRow in groupQualityRows) {
								specBlendDataSrcRef.GetGroupQualityRowData(groupRow,
									ref itemID, ref itemTag, ref itemName,
									ref specVal, ref isSpecValNull, ref minVal, ref isMinValNull,
									ref maxVal, ref isMaxValNull, ref marginVal, ref isMarginValNull);
								
								tableDataWRHeader = tableData.AddRow();
								tableDataWRHeader.AddCell(itemTag, CellAlignment.AlignLeft, 1, true);
								// The quality name spans three columns so that, after the tag, the
								// four value cells line up with the header.
								tableDataWRHeader.AddCell(itemName, CellAlignment.AlignLeft, 3, true);

								tableDataWRCell = tableDataWRHeader.AddCell();
								if (!isMinValNull) {
									tableDataWRCell.Align = CellAlignment.AlignRight;
									tableDataWRCell.Text = minVal.ToString("F", currNum4Format);
								}

								tableDataWRCell = tableDataWRHeader.AddCell();
								if (!isSpecValNull) {
									tableDataWRCell.Align = CellAlignment.AlignRight;
									tableDataWRCell.Text = specVal.ToString("F", currNum4Format);
								}

								tableDataWRCell = tableDataWRHeader.AddCell();
								if (!isMaxValNull) {
									tableDataWRCell.Align = CellAlignment.AlignRight;
									tableDataWRCell.Text = maxVal.ToString("F", currNum4Format);
								}

								tableDataWRCell = tableDataWRHeader.AddCell();
								if (!isMarginValNull) {
									tableDataWRCell.Align = CellAlignment.AlignRight;
									tableDataWRCell.Text = marginVal.ToString("F", currNum3Format);
								}
							}
						}
					}
				} // end of foreach(plantSpanGroup)
				
				// Restores both sources' normal key mode before returning the tables.
				if (plantPeriodSpanGroupRows.Length > 0) {
					specBlendDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(true);
					streamDataSrcRef.SetPrimaryKeyForSpanningSpecBlend(true);
				}

				return(retTableDataList);
			}
		}
	}
}
