/*
 * Builds report tables for local purchases and for product sales across markets. Three builders
 * loop over the node IDs of a solution, skipping the report's own model. For each node they fetch
 * that node's purchase tables from other builders and add a bold "Purchased at:" caption row. Two
 * of them merge every later table into the first one; the sheet builder instead returns the tables
 * in a list. The market-sales builder first indexes the "PrSale" rows of the shared data set by
 * market, global stream, node and period. It then writes one section per market, with per-stream
 * rows, product totals, market totals and a grand total. Every builder takes the instance lock for
 * its whole run, so they never interleave on one instance.
 */
using System;
using System.Collections;
using System.Data;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{

		#region General

		/// <summary>
		/// Returns the across (period-column) local purchase tables, with all nodes' tables merged
		/// into the first non-empty one. The merged list is the list that was fetched for that
		/// first node. If every fetched list is empty, the last fetched list comes back. If no node
		/// differs from the report's model, the result is null.
		/// </summary>
		protected TableDataList GetAcrossLocalPurchaseTables(IPimsTableReport pimsReport, 
			AcrossReportType acrossReportType, bool forGroup)
		{
			// Takes the instance lock for the whole build, because solutionInfo and the other
			// members are used throughout.
			lock(this)
			{
				// The array named depotIDs comes first in allNodeIDs and modelIDs follows it, so
				// nodes are visited in that order. For example, two and three IDs give a five-slot
				// array with the second array starting at index 2.
				int[]	depotIDs	= solutionInfo.GetSolutionModelIDs(solutionID);
				int[]	modelIDs	= solutionInfo.GetSolutionDepotIDs(solutionID);
				int[]	allNodeIDs	= new int[depotIDs.Length+modelIDs.Length];
				Array.Copy(depotIDs, allNodeIDs, depotIDs.Length);
				Array.Copy(modelIDs, 0, allNodeIDs, depotIDs.Length, modelIDs.Length);
				int		globalModelID = pimsReport.ModelID;
				string	uomTimeText, textValue;
            TableDataList   tableDataList, retTableDataList = null;
            TableData       firstTableData = null, tableData;
            TableRow        tableRow;
            TableCell       tableCell, firstCell;
            TableRow        firstRow = null, firstPgRow;
				// periodCount sets the span of the caption cells: 4 fixed columns plus one column
				// per period.
				int		periodCount	= solutionInfo.PeriodNumber(solutionID, caseID);
						
				foreach(int nodeID in allNodeIDs)
				{
					// The report's own model is skipped, so only the other nodes' purchases are
					// listed.
					if(nodeID!=globalModelID)
					{
						// isModelID is true when solutionInfo.IsModelID returns false. In that
						// case the TIME unit is read from the global model; otherwise it is read
						// from the node itself.
						bool isModelID	= !solutionInfo.IsModelID(solutionID, nodeID);
						int localModelID;
						
						if(isModelID)
							localModelID	= globalModelID;
						else
							localModelID	= nodeID;
                        // The material variant passes an extra true flag that the group variant
                        // does not take.
                        if (!forGroup)
                            tableDataList = GetAcrossMatPurchaseSaleTables(pimsReport, nodeID, acrossReportType, false, true, true);
                        else
						    tableDataList	= GetAcrossGrpPurchaseSaleTables(pimsReport, 
							    nodeID, acrossReportType, false, true);

						// retTableDataList keeps being reassigned until a node supplies a table.
						// From then on it holds the list whose first table collects all the
						// others.
						if(firstTableData==null)
							retTableDataList	= tableDataList;

						// Nodes with no tables add nothing, and a later node can still become the
						// first table.
						if(tableDataList.Count>0)
						{
							// Only the first node's time unit reaches the title, because the title
							// is written just once.
							uomTimeText		= solutionInfo.GetTextSetting(solutionID, caseID, localModelID, "TIME");
							if(firstTableData==null)
							{
								// The first non-empty table becomes the merged table. Its title
								// and table-of-contents anchor depend on the report type and on
								// the material or group variant.
								firstTableData	= tableDataList.GetTable(0);

                                if (!forGroup)
                                {
                                    if (acrossReportType == AcrossReportType.Rate)
                                        firstTableData.Title = GetResourceString("Local Purchases") + " -- " + GetResourceString("Units") + "/" + uomTimeText;
                                    else if (acrossReportType == AcrossReportType.PeriodTotal)
                                        firstTableData.Title = GetResourceString("Local Purchases") + " -- " + GetResourceString("Period Total");
                                    // The anchor text copies the title. For a report type other
                                    // than Rate or PeriodTotal, the title stays as fetched.
                                    firstTableData.Anchor.TextName = firstTableData.Title;
                                    if (acrossReportType == AcrossReportType.Rate)
                                        firstTableData.Anchor.AnchorName = "Local_Purchases_Rate";
                                    else if (acrossReportType == AcrossReportType.PeriodTotal)
                                        firstTableData.Anchor.AnchorName = "Local_Purchases_PeriodTotal";
                                }
                                else
                                {
                                    if (acrossReportType == AcrossReportType.Rate)
                                        firstTableData.Title = GetResourceString("Local Group Purchases") + " -- " + GetResourceString("Units") + "/" + uomTimeText;
                                    else if (acrossReportType == AcrossReportType.PeriodTotal)
                                        firstTableData.Title = GetResourceString("Local Group Purchases") + " -- " + GetResourceString("Period Total");
                                    firstTableData.Anchor.TextName = firstTableData.Title;
                                    if (acrossReportType == AcrossReportType.Rate)
                                        firstTableData.Anchor.AnchorName = "Local_Group_Purchases_Rate";
                                    else if (acrossReportType == AcrossReportType.PeriodTotal)
                                        firstTableData.Anchor.AnchorName = "Local_Group_Purchases_PeriodTotal";
                                }

                                // For material tables, firstRow is this table's last row. Its
                                // second cell is relabelled "Total <node>" further down; group
                                // tables have no such relabelling.
                                if (!forGroup)
								    firstRow	= firstTableData.GetRow(firstTableData.Count-1);
								// The row added through AddRow(1) becomes the bold "Purchased at:"
								// caption for this node.
								tableRow		= firstTableData.AddRow(1);
							}
							else 
							{
								// Each later node's table is trimmed and appended to the first
								// table, so the report shows one continuous table.
								tableData			= tableDataList.GetTable(0);
								tableRow			= tableData.AddRow(1);
								firstPgRow	        = tableData.GetRow(0);
								// Row 0 is emptied and demoted from a heading, so the appended
								// table does not repeat the column headings. One cell spanning the
								// full width is left in its place.
								firstPgRow.Clear();
								firstPgRow.AsHead = false;
								firstCell			= firstPgRow.AddCell();
								firstCell.Span		= 4 + periodCount;
                                if (!forGroup)
								    firstRow			= tableData.GetRow(tableData.Count-1);
								// Append happens after the edits above, so the changed rows are
								// what the merged table receives.
								firstTableData.AppendTable(tableData);
							}

							tableRow.Bold		= true;
							tableCell		= tableRow.AddCell();
							tableCell.Span	= 4 + periodCount;

							// When IsModelID is true for the node, the model name is shown;
							// otherwise the depot description is shown.
							if(!isModelID)
								textValue	= solutionInfo.GetModelName(solutionID, nodeID);
							else
								textValue = solutionInfo.GetDepotDescription(solutionID, nodeID);

							tableCell.Text	= GetResourceString("Purchased at:") + " " + textValue;
							tableCell.Align	= CellAlignment.AlignLeft;

							// Only the second cell is relabelled, and only when the row has more
							// than one cell.
							if(!forGroup && firstRow.Count>1)
								firstRow.GetCell(1).Text = GetResourceString("Total")+ " " + textValue;
						}
					}
				}
				// Returned while still under the lock. The result can be null or empty as
				// described above.
				return retTableDataList;
			}
		}

		/// <summary>
		/// Returns one sheet per node with purchase data: across layout when periodic is true, down
		/// layout otherwise. Each sheet gets a "Purchased at:" caption row. Only the first sheet
		/// keeps a heading, which is relabelled "Local Purchases", plus the upper-cased rate unit
		/// unless forPricing is set.
		/// </summary>
		protected TableDataList GetLocalPurchaseSheets(IPimsTableReport pimsReport, 
                                                                        bool periodic, bool forPricing)
		{
			lock(this)
			{
				// The resource lookup option is switched to the upper-case converter for the whole
				// build and restored at the end. Strings fetched here come back through that
				// converter.
				StringLookupOptionType	backLookupOption	= resManager.LookupOption;
				resManager.LookupOption	= StringLookupOptionType.UPPERCASE_CONVERTER;

				int[]					depotIDs	= solutionInfo.GetSolutionModelIDs(solutionID);
				int[]					modelIDs	= solutionInfo.GetSolutionDepotIDs(solutionID);
				int[]					allNodeIDs	= new int[depotIDs.Length+modelIDs.Length];
				Array.Copy(depotIDs, allNodeIDs, depotIDs.Length);
				Array.Copy(modelIDs, 0, allNodeIDs, depotIDs.Length, modelIDs.Length);
				int						globalModelID	= pimsReport.ModelID;
				TableDataList		retDataList		= new TableDataList();
				TableDataList		theDataList;
				TableData			theData			= null;
				TableRow			theRow;
				TableCell			theCell;
				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				string				nodeText;
				bool				isFirstData	= true;

				foreach(int nodeID in allNodeIDs)
				{
					if(nodeID!=globalModelID)
					{
						bool isModelID	= !solutionInfo.IsModelID(solutionID, nodeID);
						int	localModelID;

						if(isModelID)
							localModelID	= globalModelID;
						else
							localModelID	= nodeID;
						// Both layouts are asked for the "MaterialPurchases" data of the current
						// node with the same flag values.
						if(periodic)
							theDataList=GetAcrossPurchaseSaleSheets(pimsReport, "MaterialPurchases",
								nodeID, false, true,false, forPricing);
						else
							theDataList=GetDownPurchaseSaleSheets(pimsReport, "MaterialPurchases",
								nodeID, false, true,false, forPricing);

						// Sheets for nodes with no tables are left out.
						if(theDataList.Count>0)
						{
							theData		= theDataList.GetTable(0);
							// The row added through AddRow(2) later receives the caption cell.
							theRow		= theData.AddRow(2);

							if(isFirstData)
							{
								// The first sheet keeps its heading row: cell 0 gets the title and
								// every other heading cell is blanked.
								theData.GetRow(0).GetCell(0).Text	= GetResourceString("Local Purchases") +
                                    (forPricing ? "" : " " + solutionInfo.UomRateText.ToUpper());
								for(int cellCounter=1; cellCounter<theData.GetRow(0).Count; cellCounter++)
									theData.GetRow(0).GetCell(cellCounter).Text	= "";
								isFirstData	= false;
							}
							else if(theData.Count>2)
							{
								// Row 1 is removed before row 0 so that row 0 still refers to the
								// original first row. Removing 0 first would shift the rows and
								// delete the original rows 0 and 2. These two rows are dropped
								// only on later sheets with more than two rows.
								theData.RemoveRow(1);
								theData.RemoveRow(0);
							}

							// See if there is any data in the data table
							if(theData.Rows.Count>1)
							{
								// A sheet is kept only if it still has more than one row after
								// trimming. A sheet left with just the caption row is dropped.
								retDataList.AddExistedTable(theData);
								theRow.Bold				= true;
								theCell		= theRow.AddCell();

								if(!isModelID)
									nodeText	= solutionInfo.GetModelName(solutionID, nodeID);
								else
									nodeText = solutionInfo.GetDepotDescription(solutionID, nodeID);

								theCell.Text			= GetResourceString("Purchased at:") +
									" " + nodeText;
								theCell.Align			= CellAlignment.AlignLeft;
							}
						}		
					}
				}
				// The caller's lookup option is put back before returning.
				resManager.LookupOption	= backLookupOption;
				return retDataList;
			}
		}

		#endregion

		#region Down
		/// <summary>
		/// Down-layout counterpart of GetAcrossLocalPurchaseTables: same merging, same null or
		/// empty result, same naming. Its caption cells use a fixed span of 10 instead of depending
		/// on periodCount.
		/// </summary>
		protected TableDataList GetDownLocalPurchaseTables(IPimsTableReport pimsReport, bool forGroup)
		{
			lock(this)
			{
				int[]		depotIDs		= solutionInfo.GetSolutionModelIDs(solutionID);
				int[]		modelIDs		= solutionInfo.GetSolutionDepotIDs(solutionID);
				int[]		allNodeIDs	= new int[depotIDs.Length+modelIDs.Length];
				Array.Copy(depotIDs, allNodeIDs, depotIDs.Length);
				Array.Copy(modelIDs, 0, allNodeIDs, depotIDs.Length, modelIDs.Length);
				int			globalModelID	= pimsReport.ModelID;
				string		uomTimeText, textValue;
				TableDataList		retTableDataList = null, tableDataList;
				TableData			firstTableData = null, tableData;
				TableRow			tableRow, firstRow = null, extraRow;
				TableCell			tableCell, firstCell;
						
				foreach(int nodeID in allNodeIDs)
				{
					if(nodeID!=globalModelID)
					{
						bool isModelID	= !solutionInfo.IsModelID(solutionID, nodeID);
						int localModelID;
						
						if(isModelID)
							localModelID	= globalModelID;
						else
							localModelID	= nodeID;
                        if (!forGroup)
						    tableDataList	= GetDownMatPurchaseTables(pimsReport, nodeID, true);
                        else
						    tableDataList	= GetDownGrpPurchaseTables(pimsReport, nodeID, true);

						// As in the across version, the returned list is the one whose first table
						// absorbs the later nodes' tables.
						if(firstTableData==null)
							retTableDataList	= tableDataList;

						if(tableDataList.Count>0)
						{
							uomTimeText		= solutionInfo.GetTextSetting(solutionID, caseID, localModelID, "TIME");
							if(firstTableData==null)
							{
								firstTableData	= tableDataList.GetTable(0);
                                if (!forGroup)
								{
									// The down layout uses one title and one anchor per variant,
									// with no unit or period wording.
									firstTableData.Title			= GetResourceString("Local Purchases");
									firstTableData.Anchor.TextName	= firstTableData.Title;
									firstTableData.Anchor.AnchorName = "Local_Purchases";
								}
                                else
								{
									firstTableData.Title			= GetResourceString("Local Group Purchases");
									firstTableData.Anchor.TextName	= firstTableData.Title;
									firstTableData.Anchor.AnchorName = "Local_Group_Purchases";
								}

                                if (!forGroup)
								    firstRow						= firstTableData.GetRow(firstTableData.Count-1);
								tableRow						= firstTableData.AddRow(1);
							}
							else 
							{
								tableData						= tableDataList.GetTable(0);
								tableRow						= tableData.AddRow(1);
								extraRow						= tableData.GetRow(0);
								extraRow.Clear();
								extraRow.AsHead					= false;
								firstCell						= extraRow.AddCell();
								// The span is fixed at 10 because the down layout does not get one
								// column per period.
								firstCell.Span					= 10;
                                if (!forGroup)
								    firstRow						= tableData.GetRow(tableData.Count-1);
								firstTableData.AppendTable(tableData);
							}

							tableRow.Bold		= true;
							tableCell		= tableRow.AddCell();
							tableCell.Span	= 10;

							if(!isModelID)
								textValue	= solutionInfo.GetModelName(solutionID, nodeID);
							else
								textValue = solutionInfo.GetDepotDescription(solutionID, nodeID);

							tableCell.Text	= GetResourceString("Purchased at:") + " " + textValue;
							tableCell.Align	= CellAlignment.AlignLeft;

							// Only material tables relabel the second cell of their last row to
							// "Total <node>".
							if(!forGroup && firstRow.Count>1)
								firstRow.GetCell(1).Text	= GetResourceString("Total")+ " " + textValue;
						}
					}
				}
				return retTableDataList;
			}
		}
		#endregion

		#region PreProcess

		/// <summary>
		/// Builds one table of product sales by market, with one column per period plus an Average
		/// (Rate) or Total (PeriodTotal) column. Values are read from the "PrSale" table. The
		/// result is an empty list when the table ends with only its heading row.
		/// </summary>
		protected TableDataList GetAcrossMarketSaleTables(IPimsTableReport pimsReport, AcrossReportType acrossReportType)
		{
			lock(this)
			{
				// This method reads the global model ID from solutionInfo rather than from
				// pimsReport.ModelID. That ID is used for the unit settings, for the group rows
				// and for the product-total rows.
				int						globalModelID	= solutionInfo.GetGlobalModelID(solutionID);
				// When ZeroPSSectionOn is 1, stream, product-total and market-total rows whose
				// total is exactly zero are removed after being built.
				int						zero	= solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");
				string					uomTimeText		= solutionInfo.GetTextSetting(solutionID, 
					caseID, globalModelID, "TIME");
				string					uomVolText		= solutionInfo.GetTextSetting(solutionID, 
					caseID, globalModelID, "VOL");
				string					uomWgtText		= solutionInfo.GetTextSetting(solutionID, 
					caseID, globalModelID, "WGT");
				// The report's number format is cloned, so setting zero decimal digits changes
				// only this table's numbers.
				System.Globalization.NumberFormatInfo	numberFormat	=
					(System.Globalization.NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
				numberFormat.NumberDecimalDigits	= 0;
				int						periodCount	= solutionInfo.PeriodNumber(solutionID, caseID);
				string					tableTitle="";
				string					uomText = "";
				string					baseUomText;
                TocItem tocItem;
                TableData           tableData;
                TableRow            tableRow;
                TableCell           tableCell;
                TableDataList retTableDataList = new TableDataList();

				// 0-3, category, product, blank, uom, then period values and one average
				FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[5+periodCount];
				// Columns 0 to 2 hold the group name, the description and the stream text; column
				// 3 holds the unit.
				columnSpecs[0]	= new FixPositionColumnSpec(2, 4);// first level title
				columnSpecs[1]	= new FixPositionColumnSpec(7,21);// second level title
				columnSpecs[2]	= new FixPositionColumnSpec(29,21);// third level title
				columnSpecs[3]	= new FixPositionColumnSpec(51,10);// UOM
				// Period columns start at position 62 and step by 12 with width 11. For example,
				// with three periods they sit at 62, 74 and 86.
				int	widthPosition	= 62;
				for(int periodCounter=0; periodCounter<periodCount; periodCounter++)
					columnSpecs[4+periodCounter]	= new FixPositionColumnSpec(widthPosition+periodCounter*12,11);
				// The last column follows the period columns. With three periods it sits at 98.
				columnSpecs[4+periodCount]	= new FixPositionColumnSpec(widthPosition+periodCount*12,11);

				tableData					= pimsReport.CreateTableData(columnSpecs);
				retTableDataList.AddExistedTable(tableData);

                // The title and anchor name depend on the report type. Any other type leaves the
                // title empty and sets no anchor name.
                if (acrossReportType == AcrossReportType.Rate)
                    tableTitle = GetResourceString("Product Sales") + " -- " + GetResourceString("Units") + "/" + uomTimeText;
                else if (acrossReportType == AcrossReportType.PeriodTotal)
                    tableTitle = GetResourceString("Product Sales") + " -- " + GetResourceString("Period Totals");
				tableData.Title					= tableTitle;
				tocItem							= new TocItem();
				tocItem.TextName				= tableTitle;
                if (acrossReportType == AcrossReportType.Rate)
				    tocItem.AnchorName				= "Product_Sales_Rate";
                else if (acrossReportType == AcrossReportType.PeriodTotal)
                    tocItem.AnchorName = "Product_Sales_PeriodTotal";
				// The anchor records the report's current page when the table is created.
				tocItem.PageNumber				= ((IPagingReport)pimsReport).GetCurrentPage();
				tableData.Anchor				= tocItem;
				// The heading row has "Product Sales" spanning three columns, then Units, then one
				// cell per period.
				tableRow						= tableData.AddRow();
				tableRow.AsHead					= true;
				tableRow.AddCell(GetResourceString("Product Sales"), CellAlignment.AlignLeft, 3, columnWidthPct);
				tableRow.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);

				double totalPeriodDays = 0;
			
				// Period lengths are stored once and reused to scale every row. Their sum,
				// totalPeriodDays, is the divisor for the Rate averages.
				double[] periodDays = new double[periodCount];
				for(int periodCounter=0; periodCounter<periodCount; periodCounter++)
				{
					periodDays[periodCounter] = solutionInfo.PeriodDays(solutionID, 
						caseID, periodCounter);
					totalPeriodDays += periodDays[periodCounter];
					tableCell		= tableRow.AddCell(solutionInfo.PeriodDescription(solutionID, 
						caseID, periodCounter), CellAlignment.AlignRight);
                    // For PeriodTotal, each period heading shows a second line with its whole
                    // number of days and the time unit.
                    if (acrossReportType==AcrossReportType.PeriodTotal)
                        tableCell.SecondRowText   = ((int)periodDays[periodCounter]).ToString() + " " + uomTimeText;
				}
                // The last heading cell is Average for Rate, Total with the summed days for
                // PeriodTotal, and empty for any other type.
                if (acrossReportType == AcrossReportType.Rate)
				    tableRow.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
                else if (acrossReportType == AcrossReportType.PeriodTotal)
                {
                    tableCell = tableRow.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
                    tableCell.SecondRowText = ((int)totalPeriodDays).ToString() + " " + uomTimeText;
                }
                else
                    tableCell = tableRow.AddCell("", CellAlignment.AlignRight);

				// begin to read data for content
                UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
                // Fixed slots of dataSrcRefList give the unit lookup (slot 1) and the stream
                // lookup (slot 3).
                StreamDataSrc     strInfo = (StreamDataSrc)dataSrcRefList[3];

				// The data set is locked while its PrSale rows are read and indexed.
				lock(this.dataSet)
                {
                    // streamGroupRows holds only the global model's rows in ReportOrder.
                    // detailRows holds every row, ordered by NodeID and then ReportOrder.
                    System.Data.DataTable psTable = this.dataSet.Tables["PrSale"];
					// extract needed tables
					// We need all streams' information for a market
					System.Data.DataRow[] streamGroupRows = psTable.Select("NodeID="+((int)globalModelID).ToString(), "ReportOrder");
                    System.Data.DataRow[] detailRows = psTable.Select(null, "NodeID, ReportOrder");
					// We need all local streams' information that are associated with 
					// a market, prepare for later
                    Hashtable valByNodeTable = new Hashtable(50);
                    // valByNodeTable maps a node ID to a MultiIntHashtable. That table is keyed by
                    // (stream, market, node) and leads to a Hashtable from PeriodID to DataRow.
                    MultiIntHashtable valByStreamTable;
					// We need all stream's information with the correspoindent market ID, prepare for later

                    Hashtable valByPeriodsTable;
                    StreamIdentity stream;
					// We need all streams groups' information with the corresponding market ID, prepare for later

                    Hashtable valByMarketIDTable = new Hashtable();
					// marketStreamFilter, keyed by (market, global stream), lets each global
					// stream form one group per market even though there is one row per period.
					MultiIntHashtable	marketStreamFilter	= new MultiIntHashtable(2);
					ArrayList	glbStreamGroups;
					GlobalStreamGroup	globalStreamGroup;

                    int periodID, depotID, marketID, streamID, globalStreamID;
					ArrayList		localStreams;
					MultipleIntegerKey	key, filterKey;
					MultipleIntegerKey	groupStreamFilterKey;
					DataRow				theRow;
					double				value;
					string				tempString;
					string				commonUomText;
					int					streamCounter;

					// Pre process ****************
					// Gets all global stream groups by processing "may be mulitple local streams"
					foreach (System.Data.DataRow r1 in streamGroupRows)
					{
						// the data row should contain period (PeriodID), global stream (ToNodeID),
						// name (PS_Name) and market (MktID).
						if(!r1.IsNull(PrSaleFields.PeriodID)&&
							!r1.IsNull(PrSaleFields.ToNodeID)&&
							!r1.IsNull(PrSaleFields.PS_Name)&&
							!r1.IsNull(PrSaleFields.MktID))
						{

							// Only rows with period, stream, name and market all set form groups.
							// Name, description and VWBasis are taken from the first such row in
							// ReportOrder.
							globalStreamID	= (int)r1[PrSaleFields.ToNodeID];
							marketID			= (int)r1[PrSaleFields.MktID];

							// valByMarketIDTable keeps each market's groups in first-seen order,
							// and that order is the display order.
							if(!valByMarketIDTable.ContainsKey(marketID))
							{
								glbStreamGroups	= new ArrayList(50);
								valByMarketIDTable.Add(marketID, glbStreamGroups);
							}
							else
								glbStreamGroups	= (ArrayList)valByMarketIDTable[marketID];

							groupStreamFilterKey	= new MultipleIntegerKey(2);
							groupStreamFilterKey.SetValue(0, marketID);
							groupStreamFilterKey.SetValue(1, globalStreamID);
							
							if(!marketStreamFilter.ContainsKey(groupStreamFilterKey))
							{
								globalStreamGroup					= new GlobalStreamGroup();
								globalStreamGroup.GlobalStreamID	= globalStreamID;
								globalStreamGroup.Name				= (string)r1[PrSaleFields.PS_Name];
								if(!r1.IsNull(PrSaleFields.VWBasisID))
									globalStreamGroup.VWBasisID		= (short)r1[PrSaleFields.VWBasisID];
								if(!r1.IsNull(PrSaleFields.PS_Desc))
									globalStreamGroup.Description	= (string)r1[PrSaleFields.PS_Desc];

								marketStreamFilter.Add(groupStreamFilterKey, globalStreamGroup);

								glbStreamGroups.Add(globalStreamGroup);
							}
						}
					}

					// Pre process ****************
					// Gets all local streams by market IDs ( keyed by market ID)
					MultiIntHashtable	streamFilter	= new MultiIntHashtable(3);
					foreach (System.Data.DataRow r1 in detailRows)
					{

						// the data row should contain depot (FromNodeID), stream (ToNodeID), name (PS_Name),
						// period (PeriodID) and market (MktID).
						if(!r1.IsNull(PrSaleFields.FromNodeID)&&
							!r1.IsNull(PrSaleFields.ToNodeID)&&
							!r1.IsNull(PrSaleFields.PS_Name)&&
							!r1.IsNull(PrSaleFields.PeriodID)&&
							!r1.IsNull(PrSaleFields.MktID))
						{
							periodID			= (int)r1[PrSaleFields.PeriodID];
							streamID			= (int)r1[PrSaleFields.ToNodeID];
							depotID				= (int)r1[PrSaleFields.FromNodeID];
							marketID			= (int)r1[PrSaleFields.MktID];

							// to give stream information for later use
							globalStreamID			= strInfo.GetGlobalStreamID(depotID, streamID);
							// filter for native stream
							if(depotID != globalModelID)
							{
								// Rows from nodes other than the global model are attached to the
								// group of their global stream, found through strInfo, within the
								// same market. A row whose market has no such group is still
								// indexed below but never shown as a local stream.
								groupStreamFilterKey	= new MultipleIntegerKey(2);
								groupStreamFilterKey.SetValue(0, marketID);
								groupStreamFilterKey.SetValue(1, globalStreamID);
								if(marketStreamFilter.ContainsKey(groupStreamFilterKey))
								{
									globalStreamGroup = (GlobalStreamGroup)marketStreamFilter[groupStreamFilterKey];
									filterKey		= new MultipleIntegerKey(3);
									filterKey.SetValue(0, marketID);
									filterKey.SetValue(1, depotID);
									filterKey.SetValue(2, streamID);
									// streamFilter keeps one StreamIdentity per (market, node,
									// stream), so the period rows don't add the same local stream
									// twice.
									if(!streamFilter.ContainsKey(filterKey))
									{
										stream					= new StreamIdentity();
										stream.ID				= streamID;
										stream.NodeID			= depotID;
										stream.Name				= (string)r1[PrSaleFields.PS_Name];
										if(!r1.IsNull(PrSaleFields.PS_Desc))
											stream.Description	= (string)r1[PrSaleFields.PS_Desc];
										if(!r1.IsNull(PrSaleFields.VWBasisID))
											stream.VWBasisID	= (short)r1[PrSaleFields.VWBasisID];
										globalStreamGroup.AddLocalStream(stream);
										streamFilter.Add(filterKey, filterKey);
									}
								}
							}

							// Every complete row is indexed, including the global model's own
							// rows. The product-total rows read those global-model rows.
							if(!valByNodeTable.ContainsKey(depotID))
							{
								valByStreamTable		= new MultiIntHashtable(3);
								valByNodeTable.Add(depotID, valByStreamTable);
							}
							else
								valByStreamTable	= (MultiIntHashtable)valByNodeTable[depotID];

							// store value by keys of stream ID, market ID and node ID (depot/model ID)
							key				= new MultipleIntegerKey(3);
							key.SetValue(0, streamID);
							key.SetValue(1, marketID);
							key.SetValue(2, depotID);
							
							// Only the first row seen for a given (stream, market, node) and
							// period is kept; later duplicates are ignored.
							if(!valByStreamTable.ContainsKey(key))
							{
								valByPeriodsTable	= new Hashtable(50);
								valByStreamTable.Add(key, valByPeriodsTable);
							}
							else
								valByPeriodsTable	= (Hashtable)valByStreamTable[key];
							// store data row, keyed by stream ID and PeriodID
							if(!valByPeriodsTable.ContainsKey(periodID))
								valByPeriodsTable.Add(periodID, r1);

						}
					}

					// display data
					double[] perProductTotals	= new double[periodCount];
					// perProductTotals runs across all markets for the final Total Sales row.
					// perMarketTotals is cleared after each market's total row.
					double[] perMarketTotals	= new double[periodCount];
					for(int periodCounter=0; periodCounter<periodCount; periodCounter++)
					{
						perProductTotals[periodCounter]	= 0;
						perMarketTotals[periodCounter]	= 0;
					}
					int marketCounter = 0;
                    // Every market in marketIDList gets a caption row, even a market with no
                    // groups; such a market then shows only a total row.
                    foreach(int currMarketID in marketIDList)
					{
						marketCounter++;
						tableRow		= tableData.AddRow();
						tableRow.Bold		= true;
						tableCell		= tableRow.AddCell();
						tableCell.Span	= 5+periodCount;
						tableCell.Align	= CellAlignment.AlignLeft;
						tableCell.Text= GetResourceString("Sales to:") + " "+ GetMarketDescription(currMarketID);
                        if (valByMarketIDTable.ContainsKey(currMarketID))
						{
							// Now this market ID has local streams used, then for display
							// to display the UOM first, otherwise, chain product totals
							glbStreamGroups				= (ArrayList)valByMarketIDTable[currMarketID];
							// commonUomText is reset for each market. It is set by the first
							// non-gas product total in that market whose unit matches the volume
							// or weight base unit.
							commonUomText			= "";
							foreach(GlobalStreamGroup gsg in glbStreamGroups)
							{
								streamCounter	= 0;
								localStreams	= gsg.LocalStreamList;
								bool useGroupName	= false;
								foreach(StreamIdentity sid in localStreams)
								{
									// A local stream is shown only when rows were indexed for its
									// node, its ID and the current market.
									if(valByNodeTable.ContainsKey(sid.NodeID))
									{
										valByStreamTable	= (MultiIntHashtable)valByNodeTable[sid.NodeID];

										key					= new MultipleIntegerKey(3);
										key.SetValue(0, sid.ID);
										key.SetValue(1, currMarketID);
										key.SetValue(2, sid.NodeID);
										// if there's valid data in the data set in the data table, then show it
										if(valByStreamTable.ContainsKey(key))
										{
											// streamCounter counts the rows shown for this group.
											// The first shown row carries the group name and
											// description.
											streamCounter++;

											valByPeriodsTable		= (Hashtable)valByStreamTable[key];
											

											// start ...  display data ---
											tableRow				= tableData.AddRow();
											tableCell				= tableRow.AddCell();
											tableCell.Align			= CellAlignment.AlignLeft;
											tableCell.Bold			= true;
											if(streamCounter==1)
											{
												tableCell.Text		= gsg.Name;
												useGroupName		= true;
											}
											tableCell				= tableRow.AddCell();
											tableCell.Align			= CellAlignment.AlignLeft;
											tableCell.Bold			= true;
											if(streamCounter==1)
												tableCell.Text		= gsg.Description;
											
											
											// The stream text reads "<name> from" plus the model
											// name when the node is a model, or the depot
											// description otherwise.
											bool isModelID	= solutionInfo.IsModelID(solutionID, sid.NodeID);
											if(isModelID)
												tempString	= sid.Name + " " + GetResourceString("from")+ " "+ 
													solutionInfo.GetModelName(solutionID, sid.NodeID) ;
											else
												tempString = sid.Name + " " + GetResourceString("from")+ " "+ 
													solutionInfo.GetDepotDescription(solutionID, sid.NodeID) ;


											tableCell				= tableRow.AddCell();
											tableCell.Align			= CellAlignment.AlignLeft;
											tableCell.Bold			= true;
											tableCell.Text			= tempString;

											tableCell				= tableRow.AddCell();
											tableCell.Align			= CellAlignment.AlignLeft;
											tableCell.Bold			= true;

											// For a node that is not a model, the unit is looked
											// up under the global model; for a model, under the
											// node itself.
											if(!isModelID)
												uomText	= uomInfo.GetUOM(globalModelID, sid.ID, sid.VWBasisID);
											else
												uomText	= uomInfo.GetUOM(sid.NodeID, sid.ID, sid.VWBasisID);

											tableCell.Text			= uomText;

											// streamTotal sums value times days. bGotNull blanks
											// the last cell if any stored period has a null value
											// or a period length of zero or less.
											double streamTotal = 0;
											bool bGotNull			= false;
											for(int periodCounter=0; periodCounter<periodCount; periodCounter++)
											{
												periodID				= periodIDs[periodCounter];
												tableCell				= tableRow.AddCell();
												tableCell.Align			= CellAlignment.AlignRight;

												// A period with no stored row leaves its cell blank
												// but does not set bGotNull.
												if(valByPeriodsTable.ContainsKey(periodID))
												{
													theRow		= (System.Data.DataRow)valByPeriodsTable[periodID];
													if(!theRow.IsNull(PrSaleFields.ValuePerPeriod))
													{
														value			= (double)theRow[PrSaleFields.ValuePerPeriod];
                                                        
                                                        // Rate shows the value scaled by 1000. PeriodTotal
                                                        // also multiplies by the period's days; for example,
                                                        // 2.5 over 30 days shows 75,000.
                                                        if (acrossReportType == AcrossReportType.Rate)
														    tableCell.Text = (value*1000f).ToString("N", numberFormat);
                                                        else if (acrossReportType == AcrossReportType.PeriodTotal)
                                                            tableCell.Text = (value * periodDays[periodCounter] * 1000d).ToString("N", numberFormat);

														// ">" marks a value equal to ValMin and "<" a value
														// equal to ValMax. If both match, "<" overwrites the
														// flag text, but both notes are added.
														if(!theRow.IsNull(PrSaleFields.ValMin) && value==(double)theRow[PrSaleFields.ValMin])
														{
															tableCell.FlagText	= ">";
															tableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
														}
										
														if(!theRow.IsNull(PrSaleFields.ValMax) && value==(double)theRow[PrSaleFields.ValMax])
														{
															tableCell.FlagText	= "<";
															tableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
														}

                                                        // Only periods with positive length add to the
                                                        // total. For example, values 2 and 4 over 10 and 30
                                                        // days give streamTotal 140, a Rate average of 3,500
                                                        // and a PeriodTotal of 140,000.
                                                        if (periodDays[periodCounter] > 0)
                                                            streamTotal += value * periodDays[periodCounter];
														else
															bGotNull	= true;
													}
													else
														bGotNull	= true;
												}
											}
											tableCell				= tableRow.AddCell();
											tableCell.Align			= CellAlignment.AlignRight;
											// The Average divides by totalPeriodDays, which
											// includes every period.
											if(!bGotNull)
                                                if (acrossReportType == AcrossReportType.Rate)
												    tableCell.Text			= ((streamTotal/totalPeriodDays)*1000f).ToString("N", numberFormat);
                                                else if (acrossReportType == AcrossReportType.PeriodTotal)
                                                    tableCell.Text = ((streamTotal) * 1000f).ToString("N", numberFormat);

											// When a zero-total row is removed and it was the
											// first shown row, streamCounter is reset. The next
											// shown row then carries the group name again.
											if(zero==1&&streamTotal==0d)
											{
												tableData.RemoveRow(tableData.Count-1);
												if(streamCounter==1)
												{
													streamCounter		= 0;
												}
											}
										}
									}
								}
								// product total
								if(valByNodeTable.ContainsKey(globalModelID))
								{
									// The product total comes from the global model's own row for
									// the group's global stream in this market. Its name and
									// description are repeated only if no local row showed them.
									valByStreamTable		= (MultiIntHashtable)valByNodeTable[globalModelID];
									key						= new MultipleIntegerKey(3);
									key.SetValue(0, gsg.GlobalStreamID);
									key.SetValue(1, currMarketID);
									key.SetValue(2, globalModelID);
									if(valByStreamTable.ContainsKey(key))
									{
										valByPeriodsTable		= (Hashtable)valByStreamTable[key];

										tableRow				= tableData.AddRow();
										

										// start ...  display data ---
										tableCell				= tableRow.AddCell();
										tableCell.Bold			= true;
										tableCell.Align			= CellAlignment.AlignLeft;
										if(!useGroupName)
											tableCell.Text		= gsg.Name;
										tableCell				= tableRow.AddCell();
										tableCell.Bold			= true;
										tableCell.Align			= CellAlignment.AlignLeft;
										if(!useGroupName)
											tableCell.Text		= gsg.Description;
										tableCell				= tableRow.AddCell();
										tableCell.Align			= CellAlignment.AlignLeft;
										tableCell.Bold			= true;
										
										tableCell.Text = GetResourceString("Total");
										tableCell				= tableRow.AddCell();
										tableCell.Align			= CellAlignment.AlignLeft;
										tableCell.Bold			= true;

										uomText	= uomInfo.GetUOM(globalModelID, gsg.GlobalStreamID, 
											gsg.VWBasisID);
										tableCell.Text			= uomText;
										// The base unit is the VOL setting for volume-flow streams
										// and the WGT setting for any other basis.
										if(gsg.VWBasisID == (short)VWTypeEnum.VolumeFlow)
											baseUomText	= uomVolText;
										else
											baseUomText = uomWgtText;


										// The first product total that is not gas and whose unit
										// equals the base unit fixes commonUomText for the rest of
										// the market.
										if(commonUomText==""&&!strInfo.IsStreamGas(globalModelID, gsg.GlobalStreamID)&&
											uomText.Equals(baseUomText))
											commonUomText	= uomText;

										// notIncluededInTotal stays true while the row counts
										// toward the market and product totals. Gas streams and
										// rows whose unit differs from commonUomText set it false
										// and get the "*" note.
										bool notIncluededInTotal = true;

										if(uomText!=commonUomText || strInfo.IsStreamGas(globalModelID, gsg.GlobalStreamID))
										{
											tableCell.FlagText	= "*";
											tableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
											notIncluededInTotal = false;
										}
										double total	= 0;
										bool bGotNull	= false;

										
										for(int periodCounter=0; periodCounter<periodCount; periodCounter++)
										{
											periodID				= periodIDs[periodCounter];
											tableCell				= tableRow.AddCell();
											tableCell.Bold			= true;
											tableCell.Align			= CellAlignment.AlignRight;


											if(valByPeriodsTable.ContainsKey(periodID))
											{
												theRow					= (System.Data.DataRow)valByPeriodsTable[periodID];

												if(!theRow.IsNull(PrSaleFields.ValuePerPeriod))
												{
													// Counted rows add their raw per-period values;
													// scaling by days and by 1000 happens only when the
													// total rows are displayed.
													value			= (double)theRow[PrSaleFields.ValuePerPeriod];
													if(notIncluededInTotal)
													{
														// data for using in product total
														perProductTotals[periodCounter]	+= value;
														// data for using in market total
														perMarketTotals[periodCounter]	+= value;
													}
                                                    if(acrossReportType == AcrossReportType.Rate)
														tableCell.Text	= (value*1000f).ToString("N", numberFormat);
                                                    else if (acrossReportType == AcrossReportType.PeriodTotal)
                                                        tableCell.Text = (value * periodDays[periodCounter] * 1000d).ToString("N", numberFormat);

													if(!theRow.IsNull(PrSaleFields.ValMin) && value==(double)theRow[PrSaleFields.ValMin])
													{
														tableCell.FlagText	= ">";
														tableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
													}
									
													if(!theRow.IsNull(PrSaleFields.ValMax) && value==(double)theRow[PrSaleFields.ValMax])
													{
														tableCell.FlagText	= "<";
														tableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
													}

                                                    if (periodDays[periodCounter] > 0)
                                                        total += value * periodDays[periodCounter];
                                                    else 
														bGotNull	= true;
												}
												else
													bGotNull	= true;
											}
										}
										tableCell				= tableRow.AddCell();
										tableCell.Bold			= true;
										tableCell.Align			= CellAlignment.AlignRight;
										// As in the stream rows, the Average divides by
										// totalPeriodDays and stays blank after a null value or a
										// period length of zero or less.
										if(!bGotNull)
                                            if (acrossReportType == AcrossReportType.Rate)
										        tableCell.Text	= ((total/totalPeriodDays)*1000f).ToString("N", numberFormat);
                                            else if (acrossReportType == AcrossReportType.PeriodTotal)
                                                tableCell.Text = ((total) * 1000f).ToString("N", numberFormat);

										// A zero product-total row is removed when the zero
										// setting is on. Otherwise a blank spacer row follows it.
										if(zero==1&&total==0d)
											tableData.RemoveRow(tableData.Count-1);

										if(zero!=1 || zero==1&&total!=0d)
										{
											tableRow					= tableData.AddRow();
											tableCell					= tableRow.AddCell();
										}
									}
								}
							}
							
						}
						// end of this market
						tableRow		= tableData.AddRow();
						// The market total row has four empty leading cells, so its label column
						// stays empty.
						tableRow.Bold	= true;
						tableRow.AddCell();
						tableRow.AddCell();
						tableRow.AddCell();
						tableRow.AddCell();
                        double theMaretTotal = 0;
						for(int periodCounter=0; periodCounter<periodCount; periodCounter++)
						{
							tableCell				= tableRow.AddCell();
							tableCell.Align			= CellAlignment.AlignRight;
                            if (acrossReportType == AcrossReportType.Rate)
							    tableCell.Text			= (perMarketTotals[periodCounter]*1000f).ToString("N", numberFormat);
                            else if (acrossReportType == AcrossReportType.PeriodTotal)
                                tableCell.Text = (perMarketTotals[periodCounter] * periodDays[periodCounter] * 1000f).ToString("N", numberFormat);

                            // theMaretTotal sums only periods of positive length. Rate divides it
                            // by totalPeriodDays; PeriodTotal shows it scaled by 1000.
                            if (periodDays[periodCounter] > 0)
                                theMaretTotal += perMarketTotals[periodCounter] * periodDays[periodCounter];

							// Clearing after display lets the next market start from zero, while
							// perProductTotals keeps accumulating.
							perMarketTotals[periodCounter]	= 0;// for request of next market total
						}
						tableCell				= tableRow.AddCell();
						tableCell.Align			= CellAlignment.AlignRight;
                        if (acrossReportType == AcrossReportType.Rate)
						    tableCell.Text				= ((theMaretTotal/totalPeriodDays)*1000f).ToString("N", numberFormat);
                        else if (acrossReportType == AcrossReportType.PeriodTotal)
                            tableCell.Text = ((theMaretTotal) * 1000f).ToString("N", numberFormat);

						// When the zero setting is on, a zero market total removes only this total
						// row; the market's caption and stream rows stay.
						if(zero==1&&theMaretTotal==0d)
							tableData.RemoveRow(tableData.Count-1);

						// for all market total
						if(marketCounter==marketIDList.Count)
						{
							// After the last market, the Total Sales row shows the product totals
							// of every market, scaled the same way as the market totals.
							tableRow		= tableData.AddRow();
							tableRow.Bold	= true;
							tableCell		= tableRow.AddCell();
							tableRow.AddCell();
							tableCell		= tableRow.AddCell();
							tableCell.Text	= GetResourceString("Total Sales");
							tableCell.Align	= CellAlignment.AlignLeft;
							tableCell		= tableRow.AddCell();
							double theArrowTotal = 0;
							for(int periodCounter=0; periodCounter<periodCount; periodCounter++)
							{
								tableCell				= tableRow.AddCell();
								tableCell.Align			= CellAlignment.AlignRight;
                                if (acrossReportType == AcrossReportType.Rate)
								    tableCell.Text = (perProductTotals[periodCounter]*1000f).ToString("N", numberFormat);
                                else if (acrossReportType == AcrossReportType.PeriodTotal)
                                    tableCell.Text = (perProductTotals[periodCounter] * periodDays[periodCounter] * 1000f).ToString("N", numberFormat);

                                if (periodDays[periodCounter] > 0)
                                    theArrowTotal += perProductTotals[periodCounter] * periodDays[periodCounter];
							}
							tableCell				= tableRow.AddCell();
							tableCell.Align			= CellAlignment.AlignRight;
                            if (acrossReportType == AcrossReportType.Rate)
                                tableCell.Text = ((theArrowTotal / totalPeriodDays) * 1000f).ToString("N", numberFormat);
                            else if (acrossReportType == AcrossReportType.PeriodTotal)
                                tableCell.Text = ((theArrowTotal) * 1000f).ToString("N", numberFormat);
						}
						else
						{
							// Between markets, a full-width empty row separates the sections.
							tableRow	= tableData.AddRow();
							tableCell	= tableRow.AddCell();
							tableCell.Span	= 5+periodCount;
						}
					}

					// If no market added rows, the table holds only its heading row, and the list
					// is cleared so the caller gets an empty list.
					if(retTableDataList.Count==1 && retTableDataList.GetTable(0).Count == 1)
						retTableDataList.Clear();

					return retTableDataList;
				}
			}

		}

		// End of Across in division
		#endregion
	}
}
