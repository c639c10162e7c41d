/*
 * Builds the across-period table of material purchases or sales for a node, with one column per
 * period and a final average or total column, and for multi-plant models adds a transfer table
 * after it. Detail rows are first grouped by feedstock and market into per-period maps, and each
 * pair is kept in the order it first appears. That order sets the row order of the table. While
 * rows are written, per-period running sums feed three levels of subtotal: a feedstock across all
 * its markets, its group, and the grand total. Quantity reports leave gas rows, and rows in a unit
 * other than the reference unit, out of the totals; dollar reports multiply quantity by price and
 * the money scale. The list that comes back is empty when nothing but a header row is left.
 */
using PimsReporting; 
using System;
using System.Data;
using System.Collections;
using System.Runtime;

using TableTreeNode = System.Windows.Forms.TreeNode;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc: PimsTableReportDataSrc
	{

		// forSale = true; sale
		//         = false; purchase
		protected TableDataList GetAcrossMatPurchaseSaleTables(IPimsTableReport pimsReport, int nodeID, AcrossReportType acrossReportType, bool forSale, bool forGlobal, bool forLocal)
		{
			// Locking the instance serializes calls, since they share its solution, case and
			// period fields such as solutionID, caseID and periodIDs.
			lock(this)
			{
				// Settings are read from the node only when it is a model; any other node falls
				// back to the global model, and npID is used in place of nodeID for all settings,
				// unit and gas lookups below.
				int npID, globalModelID = solutionInfo.GetGlobalModelID(solutionID);
				if(!solutionInfo.IsModelID(solutionID, nodeID))
					npID = globalModelID;
				else
					npID = nodeID;
				int ZeroPSSectionOn = solutionInfo.GetIntegerSetting(solutionID, caseID, npID, "ZeroPSSectionOn");
				string dollarTag = solutionInfo.GetTextSetting(solutionID, caseID, npID, "MONEY");
				string timeTag = solutionInfo.GetTextSetting(solutionID, caseID, npID, "TIME");
				string volTag = solutionInfo.GetTextSetting(solutionID, caseID, npID, "VOL");
				string wgtTag = solutionInfo.GetTextSetting(solutionID, caseID, npID, "WGT");
				double mScale = solutionInfo.GetDoubleSetting(solutionID, caseID, npID, "MSCALE");
				string smallDollarTag = solutionInfo.GetTextSetting(solutionID, caseID, npID, "MSCALETEXT");
				// A money scale of 1 means no scaling, so the plain money tag titles the
				// dollar-rate table instead of the scaled tag.
				if(mScale == 1)
					smallDollarTag = dollarTag;

				
				// The clone lets the digit count change without touching the report's own format;
				// every value cell below is written with "N" and this zero-decimal copy.
				System.Globalization.NumberFormatInfo unFormat = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				unFormat.NumberDecimalDigits = 0;

				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				string tableTitle = "";
				string uomDescription = "";
				string uomTag;

				TocItem aTocItem;

				TableData aTableData;
				
				TableRow aRow;
				TableCell aCell;
				TableDataList tableDataList = new TableDataList();
				// last columns for feedstock name, vol flow and UOM columns

				FixPositionColumnSpec[] colSpecs = new FixPositionColumnSpec[4 + periodCount];
				// Fixed positions: number at 1, description at 6, units at 43, then 11-wide period
				// columns every 12 characters from 54, and one last column after them. With 3
				// periods the period columns start at 54, 66 and 78 and the last at 90.
				colSpecs[0] = new FixPositionColumnSpec(1, 4);
				colSpecs[1] = new FixPositionColumnSpec(6, 36);
				colSpecs[2] = new FixPositionColumnSpec(43, 10);
				int firstPeriodColumn = 54;
				for(int i = 0; i < periodCount; i++)
					colSpecs[3+i] = new FixPositionColumnSpec(firstPeriodColumn+i*12, 11);
				colSpecs[3+periodCount] = new FixPositionColumnSpec(firstPeriodColumn+periodCount*12, 11);

				// The table goes into the list before any rows are added, so the header-only
				// checks at the end can find it.
				aTableData = pimsReport.CreateTableData(colSpecs);

				tableDataList.AddExistedTable(aTableData);

				// The title depends on sale or purchase and on the report type; global wording
				// appears only for purchase rate and period-total tables, and an unmatched type
				// leaves the title empty.
				if(!forSale)
				{
					if(acrossReportType == AcrossReportType.Rate)
						if(forGlobal)
							tableTitle = GetResourceString("Global Purchases")+" -- "+GetResourceString("Units")+"/"+timeTag;
						else
							tableTitle = GetResourceString("Material Purchases")+" -- "+GetResourceString("Units")+"/"+timeTag;
					else if(acrossReportType == AcrossReportType.PeriodTotal)
						if(forGlobal)
							tableTitle = GetResourceString("Global Purchases")+" -- "+GetResourceString("Period Totals");
						else
							tableTitle = GetResourceString("Material Purchases")+" -- "+GetResourceString("Period Totals");
					else if(acrossReportType == AcrossReportType.DollarRate)
						tableTitle = GetResourceString("Material Purchases")+" -- "+smallDollarTag+"/"+timeTag;
					else if(acrossReportType == AcrossReportType.DollarTotal)
						tableTitle = GetResourceString("Material Purchases")+" -- "+GetResourceString("Totals");
				}
				else
				{
					if(acrossReportType == AcrossReportType.Rate)
						tableTitle = GetResourceString("Material Sales")+" -- "+GetResourceString("Units")+"/"+timeTag;
					else if(acrossReportType == AcrossReportType.PeriodTotal)
						tableTitle = GetResourceString("Material Sales")+" -- "+GetResourceString("Period Totals");
					else if(acrossReportType == AcrossReportType.DollarRate)
						tableTitle = GetResourceString("Material Sales")+" -- "+smallDollarTag+"/"+timeTag;
					else if(acrossReportType == AcrossReportType.DollarTotal)
						tableTitle = GetResourceString("Material Sales")+" -- "+GetResourceString("Totals");
				}
				aTableData.Title = tableTitle;
				string anchorTitle = tableTitle;

				aTocItem = new TocItem();
				aTocItem.TextName = tableTitle; 
				if(!forSale)
				{
					if(acrossReportType == AcrossReportType.Rate)
						aTocItem.AnchorName = "Material_Purchases_Rate";
					else if(acrossReportType == AcrossReportType.PeriodTotal)
						aTocItem.AnchorName = "Material_Purchases_PeriodTotal";
					else if(acrossReportType == AcrossReportType.DollarRate)
						aTocItem.AnchorName = "Material_Purchases_DollarRate";
					else if(acrossReportType == AcrossReportType.DollarTotal)
						aTocItem.AnchorName = "Material_Purchases_DollarTotal";
				}
				else
				{
					if(acrossReportType == AcrossReportType.Rate)
						aTocItem.AnchorName = "Material_Sales_Rate";
					else if(acrossReportType == AcrossReportType.PeriodTotal)
						aTocItem.AnchorName = "Material_Sales_PeriodTotal";
					else if(acrossReportType == AcrossReportType.DollarRate)
						aTocItem.AnchorName = "Material_Sales_DollarRate";
					else if(acrossReportType == AcrossReportType.DollarTotal)
						aTocItem.AnchorName = "Material_Sales_DollarTotal";
				}
				// The contents entry takes the page current at build time and may later be moved
				// onto the transfer table if this table ends up empty.
				aTocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				aTableData.Anchor = aTocItem;

				// The first header cell spans the number and description columns.
				aRow = aTableData.AddRow();
				aRow.AsHead = true;
				if(!forSale)
				{
					if(acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal)
						aRow.AddCell(GetResourceString("Feedstock Purchases Cost"), CellAlignment.AlignLeft, 2, columnWidthPct);
					else
						aRow.AddCell(GetResourceString("Feedstock Purchases"), CellAlignment.AlignLeft, 2, columnWidthPct);
				}
				else
					if(acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal)
						aRow.AddCell(GetResourceString("Product Sales Revenue"), CellAlignment.AlignLeft, 2, columnWidthPct);
					else
						aRow.AddCell(GetResourceString("Product Sales"), CellAlignment.AlignLeft, 2, columnWidthPct);
				

				// startColumn counts the leading non-period columns: number and description, plus
				// units in quantity reports. It later sets the width of the blank spacer row.
				int startColumn = 2;

				if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
				{
					aRow.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);
					startColumn = 3;
				}

				// Period lengths come from PeriodDays and weight every total and average below;
				// totalAvailableHours is their sum over all periods.
				double totalAvailableHours = 0;
				double[] periodAvailableHours = new double[periodCount];
				for(int j = 0; j < periodCount; j++)
				{
					periodAvailableHours[j] = solutionInfo.PeriodDays(solutionID, caseID, j); 
					totalAvailableHours += periodAvailableHours[j];
					aCell = aRow.AddCell(solutionInfo.PeriodDescription(solutionID, caseID, j), CellAlignment.AlignRight);
					// Total reports show each period's length, cut to an integer, as a second
					// header line.
					if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
						aCell.SecondRowText = ((int)periodAvailableHours[j]).ToString()+" "+timeTag;
				}
				// Rate reports end with a weighted average column. Total reports end with a sum
				// column whose second line is the whole horizon length.
				if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
					aRow.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
				else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
				{
					aCell = aRow.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
					aCell.SecondRowText = ((int)totalAvailableHours).ToString()+" "+timeTag;
				}
				else
				{
					aCell = aRow.AddCell("", CellAlignment.AlignRight);
				}

				// The referenced data sources must be registered in this order: groups, units of
				// measure, transfers, streams.
				GroupDataSrc groupDataSrc = (GroupDataSrc)dataSrcRefList[0];
				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
				TransferDataSrc materialTransferDataSrc = (TransferDataSrc)dataSrcRefList[2];
				StreamDataSrc streamDataSrc = (StreamDataSrc)dataSrcRefList[3];

				// Detail rows for the node come from the purchase or the sale table; the column
				// numbers read below refer to these rows.
				DataRow[] detailRows;
				if(!forSale)
					detailRows = DoNodeFiltering("PrPurchase", nodeID, null);
				else
					detailRows = DoNodeFiltering("PrSale", nodeID, null);

				// feedstockID and marketID are the key. Hashtable stores the row of each period
				MultiIntHashtable purchaseSaleTable = new MultiIntHashtable(2);
				// streamList holds each feedstock-market pair once, in order of first appearance,
				// so rows of one feedstock or group sit together only if the source rows do.
				ArrayList streamList = new ArrayList(100);
				foreach(DataRow aRow1 in detailRows)
				{
					// Rows without a period (2), feedstock (4) or name (12) are skipped entirely.
					if(!aRow1.IsNull(2) && !aRow1.IsNull(4) && !aRow1.IsNull(12))
					{	
						int feedStockID = (int)aRow1[4];
						int periodID = (int)aRow1[2];
						// Purchases have no market, and a sale with a null market column gets -1
						// as well, so each such feedstock maps to a single key.
						int marketID;
						if(forSale)
							if(!aRow1.IsNull(14))
								marketID = (int)aRow1[14];
							else
								marketID = -1;
						else
							marketID = -1;

						MultipleIntegerKey  fsAndMarketMapKey = new MultipleIntegerKey(2);
						fsAndMarketMapKey.SetValue(0, feedStockID);
						fsAndMarketMapKey.SetValue(1, marketID);
						Hashtable fsAndMarketMap;
						// The first row seen for a key creates both its period map and its
						// StreamIdentity, so name, description, basis and group come from that row
						// only.
						if(!purchaseSaleTable.ContainsKey(fsAndMarketMapKey))
						{
							fsAndMarketMap = new Hashtable(50);
							purchaseSaleTable.Add(fsAndMarketMapKey, fsAndMarketMap);
							StreamIdentity aStream = new StreamIdentity();
							aStream.ID = feedStockID;
							aStream.MarketID = marketID;
							aStream.Name = (string)aRow1[12];
							// The description comes from column 16 for global purchase tables and
							// from column 13 for sale or local tables.
							int nameDescIndex = 16;
							if(forLocal || forSale)
								nameDescIndex = 13;
							if(!aRow1.IsNull(nameDescIndex))
								aStream.Description = (string)aRow1[nameDescIndex];
							if(!aRow1.IsNull(6))
								aStream.VWBasisID = (short)aRow1[6];
							if(!aRow1.IsNull(11))
								aStream.GroupID = (short)aRow1[11];
							streamList.Add(aStream);
						}
						else
						{
							fsAndMarketMap = (Hashtable)purchaseSaleTable[fsAndMarketMapKey];
						}
						// When two rows share a key and a period, only the first one is kept.
						if(!fsAndMarketMap.ContainsKey(periodID))
						{
							fsAndMarketMap.Add(periodID, aRow1);
						}
					}
				}

				// currentUOM is the reference unit for totals; the first qualifying stream sets it
				// and it is never reset. currentStatusString is the first excluded unit in the
				// current group, and activeFlag2 records that the group showed a row in the
				// reference unit.
				string currentUOM = "";
				string currentStatusString = "";
				// this is used to indicate there are two uoms used
				bool differentStatusFlag = false;
				bool activeFlag2 = false;
				// Per-period running sums: totalQty for the current group, currentGroupQty for the
				// current feedstock across markets, totalCurrentGroupQtyNotIn for excluded rows in
				// the group's first excluded unit, and totalCurrentGroupQty for the grand total.
				double[] totalCurrentGroupQty = new double[periodCount];
				double[] currentGroupQty = new double[periodCount];
				double[] totalQty = new double[periodCount];
				double[] totalCurrentGroupQtyNotIn = new double[periodCount];
				for(int i = 0; i < periodCount; i++)
				{
					totalCurrentGroupQty[i] = 0;
					totalQty[i] = 0;
					currentGroupQty[i] = 0;
					totalCurrentGroupQtyNotIn[i] = 0;
				}
				int cGroupID = -1;
				int nextGroupID = -1;
				// consecutiveMarketStreams counts adjacent list entries with the same feedstock
				// ID, that is, one feedstock with several markets.
				int consecutiveMarketStreams = 1;
				for(int numberingIndex = 0; numberingIndex < streamList.Count; numberingIndex++)
				{
					StreamIdentity streamID = (StreamIdentity)streamList[numberingIndex];
					MultipleIntegerKey  fsAndMarketMapKey = new MultipleIntegerKey(2);
					fsAndMarketMapKey.SetValue(0, streamID.ID);
					fsAndMarketMapKey.SetValue(1, streamID.MarketID);
					if(purchaseSaleTable.ContainsKey(fsAndMarketMapKey))
					{
						Hashtable fsAndMarketMap = (Hashtable)purchaseSaleTable[fsAndMarketMapKey];
						aRow = aTableData.AddRow();
						
						aCell = aRow.AddCell();
						aCell.Align = CellAlignment.AlignLeft;
						aCell.Bold = true;
						aCell.Text = streamID.Name;

						aCell = aRow.AddCell();
						aCell.Align = CellAlignment.AlignLeft;
						aCell.Bold = true;
						// The market is added as "to <market>" only when the market tag is not
						// empty.
						if(streamID.MarketID >= 0)
							uomTag = GetMarketTag(streamID.MarketID);
						else
							uomTag = "";
						// If there is no market, add message to the local variable 'uomTag' for market name, so suppress the second 'to' not to be shown
						if (uomTag != "")
							aCell.Text = streamID.Description + " " + GetResourceString("to") +" "+ uomTag;
						else
							aCell.Text = streamID.Description;
						
						// do uom and all checking
						bool includeFlag = true;
						// Unit checks run only for quantity reports; dollar reports keep
						// includeFlag true, so every row adds to the money totals.
						if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
						{
							aCell = aRow.AddCell();
							aCell.Align = CellAlignment.AlignLeft;
							aCell.Bold = true;
							// Basis 1 picks the volume tag and any other basis the weight tag. The
							// reference unit is taken from the first non-gas stream whose unit
							// matches that tag.
							uomDescription = uomInfo.GetUOM(npID, streamID.ID, streamID.VWBasisID);
							aCell.Text = uomDescription;
							if(streamID.VWBasisID == 1)
								uomTag = volTag;
							else
								uomTag = wgtTag;
							// Get first uom that does not contain gas words from the the first row
							if(currentUOM == "" && !streamDataSrc.IsStreamGas(npID, streamID.ID) && uomDescription.Equals(uomTag))
								// if vol UOM and current flow is gas, should skip the first gas flow
								currentUOM = uomDescription;
							// A row counts toward the totals only if its unit equals the reference
							// unit and it is not gas. While currentUOM is still empty, every row
							// fails this test unless that row has just become the reference.
							// Excluded rows get "*" on the unit cell and the matching note.
							if(!currentUOM.Equals(uomDescription) || streamDataSrc.IsStreamGas(npID, streamID.ID))
							{
								// Only the first excluded unit in a group is recorded; a later
								// excluded row in a different unit sets differentStatusFlag, which
								// makes the group row show zeros.
								if(currentStatusString == "")
									currentStatusString = uomDescription;

								if(!currentStatusString.Equals(uomDescription))
									differentStatusFlag = true;
								aCell.FlagText = "*";
								aTableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
								includeFlag = false;
							}
						}

						// totalVolume sums each period's value times its length. isHourMissing
						// hides the row's last cell when a present period has a null quantity or a
						// length of zero or less. Periods missing from the map leave a blank cell
						// and count as zero.
						double totalVolume = 0;
						bool isHourMissing = false;
						double rateFactor = 1;
						for(int j = 0; j < periodCount; j++)
						{
							// periodIDs[j] gives the period ID for column j, which is matched
							// against the column 2 keys stored in the stream's period map.
							int periodID = periodIDs[j];
							aCell = aRow.AddCell();
							aCell.Align = CellAlignment.AlignRight;
							if(fsAndMarketMap.ContainsKey(periodID))
							{
								DataRow dataRow = (DataRow)fsAndMarketMap[periodID];
								// A period with no price adds nothing to the money.
								rateFactor = dataRow.IsNull(7) ? 0 : (double)dataRow[7];
								// if there is qty
								if(!dataRow.IsNull(5))
								{
									double volume;
									// Quantity reports use column 5 as it is; dollar reports
									// multiply it by the price and the money scale. For example,
									// quantity 2, price 30 and scale 0.001 give 0.06.
									if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
										volume = (double)dataRow[5];
									else
										volume = (double)dataRow[5]*rateFactor*mScale;
									// Included rows add to both the group sum and the feedstock
									// sum. An excluded row adds to the not-included sum only when
									// its unit is the group's first excluded unit.
									if(includeFlag)
									{
										totalQty[j] += volume;
										currentGroupQty[j] += volume;
									}
									else if(uomDescription == currentStatusString)
									{
										totalCurrentGroupQtyNotIn[j] += volume;
									}
								
									// Cells show the value times 1000 for rate reports, and the
									// value times the period length times 1000 for total reports.
									// Because && binds before ||, the inner test reads "quantity
									// report, or dollar report with a price", so a dollar cell
									// with a null price stays blank.
									if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
									{
										if(acrossReportType == AcrossReportType.Rate || !dataRow.IsNull(7) && acrossReportType == AcrossReportType.DollarRate)
											aCell.Text = ((volume)*1000).ToString("N", unFormat);
									}
									else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
									{
										if(acrossReportType == AcrossReportType.PeriodTotal || !dataRow.IsNull(7) && acrossReportType == AcrossReportType.DollarTotal)
											aCell.Text = ((volume)*(periodAvailableHours[j])*1000).ToString("N", unFormat);
									}

									if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
									{
										// Column 8 is compared as the lower bound and column 9 as
										// the upper, with column 10's sign choosing which applies:
										// the lower bound with a negative sign gives ">", the
										// upper with a positive sign gives "<". If both match, "<"
										// replaces ">".
										if(!dataRow.IsNull(8) && (volume == (double)dataRow[8] && (double)dataRow[10]<0))
										{
											aCell.FlagText = ">";
											aTableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
										}
									}

									if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
									{
										if(!dataRow.IsNull(9) && volume == (double)dataRow[9] && (double)dataRow[10]>0)
										{
											aCell.FlagText = "<";
											aTableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
										}
									}

									// Example: lengths 10 and 20 with values 1 and 4 give
									// totalVolume 10 + 80 = 90.
									if(periodAvailableHours[j] > 0)
										totalVolume += volume * periodAvailableHours[j];
									else
										isHourMissing = true;
								}
								else
								{
									// A period row that is present but has a null quantity also
									// hides the row's average or total.
									isHourMissing = true;
								}

								// cGroupID ends up as the group of the last period row read, and
								// the group-boundary test below compares against it.
								if(!dataRow.IsNull(11))
									cGroupID = (short)dataRow[11];
							}
						}
						aCell = aRow.AddCell();
						aCell.Align = CellAlignment.AlignRight;
						// The average divides by the whole horizon length: in the example, 90 / 30
						// = 3, shown as 3,000; the total cell would show 90,000.
						if(!isHourMissing)
						{
							if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
								aCell.Text = ((totalVolume/totalAvailableHours)*1000).ToString("N", unFormat);
							else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
								aCell.Text = ((totalVolume)*1000).ToString("N", unFormat);
						}

						// Check whether to add a zero section
						if(ZeroPSSectionOn == (int)AnswerOption.NO && totalVolume == 0)
						{
							// With zero sections turned off, the stream row just built is removed
							// when its weighted total is zero; what it added to the running sums
							// stays.
							aTableData.RemoveRow(aTableData.Count-1);
						}
						else
						{
							// A shown row in the reference unit marks the group as active. In
							// dollar reports both strings stay empty, so any shown row does this.
							if(currentUOM == uomDescription)
								activeFlag2 = true;
						}

						// An "all markets" subtotal is written when a run of adjacent entries with
						// the same feedstock ID ends after more than one entry. A run of one just
						// clears currentGroupQty.
						bool end_of_model = false; 
						if(numberingIndex < streamList.Count-1)
						{
							StreamIdentity  nextStreamID = (StreamIdentity)streamList[numberingIndex+1];
							if(nextStreamID.ID == streamID.ID)
							{
								consecutiveMarketStreams++;
							}
							else
							{
								if(consecutiveMarketStreams > 1)
									end_of_model = true;
								else
									for(int k = 0; k < periodCount; k++)
										currentGroupQty[k] = 0;
								consecutiveMarketStreams = 1;
							}
						}
						else if(consecutiveMarketStreams > 1)
							end_of_model = true;

						// The subtotal row follows the stream row layout: blank number,
						// description, a blank unit cell in quantity reports, the period cells,
						// then the average or total.
						if(end_of_model)
						{
							aRow = aTableData.AddRow();
							aRow.Bold = true;
							aRow.AddCell();
							aCell = aRow.AddCell();
							aCell.Align = CellAlignment.AlignLeft;
							aCell.Text = streamID.Description + " " + GetResourceString("to") + " " + GetResourceString("All Markets");;
			
							if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
								aRow.AddCell();
							double totalUOMTotal = 0;
							for(int j = 0; j < periodCount; j++)
							{
								aCell = aRow.AddCell();
								aCell.Align = CellAlignment.AlignRight;
								if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
									aCell.Text = ((currentGroupQty[j])*1000).ToString("N", unFormat);
								else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
									aCell.Text = ((currentGroupQty[j])*(periodAvailableHours[j])*1000).ToString("N", unFormat);

								if(periodAvailableHours[j] > 0)
									totalUOMTotal += currentGroupQty[j] * periodAvailableHours[j];
							}
							aCell = aRow.AddCell();
							aCell.Align = CellAlignment.AlignRight;
							if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
								aCell.Text = ((totalUOMTotal/totalAvailableHours)*1000).ToString("N", unFormat);
							else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
								aCell.Text = ((totalUOMTotal)*1000).ToString("N", unFormat);
							// The zero-section rule also removes an all-zero subtotal;
							// currentGroupQty is cleared in either case.
							if(ZeroPSSectionOn == (int)AnswerOption.NO && totalUOMTotal == 0)
							{
								aTableData.RemoveRow(aTableData.Count-1);
							}
							for(int k = 0; k < periodCount; k++)
								currentGroupQty[k] = 0;
						}

						// nextGroupID comes from the next stream's first row, while cGroupID comes
						// from this stream's last period row. A group row is written at the end of
						// the list or whenever the two differ.
						if(numberingIndex < streamList.Count-1)
							nextGroupID = ((StreamIdentity)streamList[numberingIndex+1]).GroupID;
						
						if(numberingIndex == streamList.Count-1 || nextGroupID != cGroupID)
						{
							aRow = aTableData.AddRow();
							aRow.Bold = true;
							aCell = aRow.AddCell();
							aCell = aRow.AddCell();
							aCell.Align = CellAlignment.AlignLeft;
							aCell.Text = groupDataSrc.GetGroupDescription(nodeID, cGroupID);
							
							// put the group total row here
							if(!activeFlag2)
							{
								// A group that showed no row in the reference unit is flagged as
								// not included in the total.
								aCell.FlagText = "*";
								aTableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
							}
							
							if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
								aCell = aRow.AddCell();

							double totalUOMTotal = 0;

							double currentGroupQtyTemp;
							// An active group shows its included sums. An inactive group shows the
							// not-included sum of its single excluded unit, or zeros when excluded
							// units were mixed. Only included sums pass on to the grand total, and
							// the group sums and flags reset afterward.
							for(int j = 0; j < periodCount; j++)
							{
								if(!activeFlag2)
								{
									if(differentStatusFlag)
										currentGroupQtyTemp = 0;
									else
										currentGroupQtyTemp = totalCurrentGroupQtyNotIn[j];
								}
								else
									currentGroupQtyTemp = totalQty[j];

								aCell = aRow.AddCell();
								aCell.Align = CellAlignment.AlignRight;
								if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
									aCell.Text = ((currentGroupQtyTemp)*1000).ToString("N", unFormat);
								else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
									aCell.Text = ((currentGroupQtyTemp)*(periodAvailableHours[j])*1000).ToString("N", unFormat);

								if(periodAvailableHours[j] > 0)
									totalUOMTotal += currentGroupQtyTemp * periodAvailableHours[j];
								// this is grand total
								totalCurrentGroupQty[j] += totalQty[j];
								totalQty[j] = 0;
								totalCurrentGroupQtyNotIn[j] = 0;
							}
							activeFlag2 = false;
							currentStatusString = "";
							differentStatusFlag = false;
							aCell = aRow.AddCell();
							aCell.Align = CellAlignment.AlignRight;
							if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
								aCell.Text = ((totalUOMTotal/totalAvailableHours)*1000).ToString("N", unFormat);
							else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
								aCell.Text = ((totalUOMTotal)*1000).ToString("N", unFormat);

							aRow = aTableData.AddRow();
							aCell = aRow.AddCell();
							// This blank spacer row spans every column: for a rate report with 3
							// periods it is 3 + 1 + 3 = 7 cells wide.
							aCell.Span = startColumn+1+periodCount;
						}

						// After the last stream, the grand total row adds up the included sums of
						// every group.
						if(numberingIndex == streamList.Count-1)
						{
							// Material total row
							aRow = aTableData.AddRow();
							aRow.Bold = true;
							aCell = aRow.AddCell();
							aCell = aRow.AddCell();
							if(forSale)
								aCell.Text = GetResourceString("Total Products");
							else
								aCell.Text = GetResourceString("Total Feedstocks");
							aCell.Align = CellAlignment.AlignLeft;

							if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
								aCell = aRow.AddCell();

							double totalSum = 0;
							for(int j = 0; j < periodCount; j++)
							{
								aCell = aRow.AddCell();
								aCell.Align = CellAlignment.AlignRight;
								if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
									aCell.Text = ((totalCurrentGroupQty[j])*1000).ToString("N", unFormat);
								else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
									aCell.Text = ((totalCurrentGroupQty[j])*(periodAvailableHours[j])*1000).ToString("N", unFormat);
								
								if(periodAvailableHours[j] > 0)
									totalSum += totalCurrentGroupQty[j] * periodAvailableHours[j];
							}

							aCell = aRow.AddCell();
							aCell.Align = CellAlignment.AlignRight;
							if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
								aCell.Text = ((totalSum/totalAvailableHours)*1000).ToString("N", unFormat);
							else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
                                aCell.Text = ((totalSum)*1000).ToString("N", unFormat);
						}
					}
				}
				// The scale note is added only when the table has rows past the header, the scale
				// is not 1, and the report is a dollar or rate report; period-total reports never
				// get it.
				if(aTableData.Count > 1)
					if(mScale != 1)
						if(acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal || acrossReportType == AcrossReportType.Rate)
						{
							string noteString = resManager.GetString("IDS_MSCALE_FACTOR");
							string noteWithPrefix = GetResourceString("Note:")+" "+ noteString;
							aTableData.AddNote("!", noteWithPrefix);
							aTableData.AddActiveFlag("!");
						}

				bool stayWithOriginalTD = false;
				// A table holding only its header row is dropped, and its title and anchor then
				// pass to the transfer table so the section keeps a heading and a contents entry.
				if(tableDataList.Count == 1 && tableDataList.GetTable(0).Count == 1)
				{
					tableDataList.Clear();
					stayWithOriginalTD = true;
				}
				// Multi-plant models also report transfers, but global tables skip them.
				if((solutionInfo.GetModelType(solutionID) == ModelType.MultiPlant || solutionInfo.GetModelType(solutionID) == ModelType.MultiPeriodPlant))
				{
					if(!forGlobal)
					{
						aTableData = materialTransferDataSrc.GetAcrossPurchSaleTransferTableData(pimsReport, nodeID, acrossReportType, forSale);
						// When the purchase or sale table is kept, the transfer table continues on
						// the same page rather than starting a new one.
						if(stayWithOriginalTD)
						{
							aTableData.Title = anchorTitle;
							aTableData.Anchor = aTocItem;
						}
						else
							aTableData.StartNewPage = false;
						
						tableDataList.AddExistedTable(aTableData);
						
						// A combined total row goes at the end of the transfer table.
						aRow = aTableData.AddRow();
						aRow.Bold = true;
						aRow.AddCell();
						aCell = aRow.AddCell();
						if(forSale)
							aCell.Text = GetResourceString("Total Products");
						else
							aCell.Text = GetResourceString("Total Feedstocks");
						aCell.Align = CellAlignment.AlignLeft;

						if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
							aRow.AddCell();

						double totalSum = 0;
						double totalUOMTotal = 0;

						for(int j = 0; j < periodCount; j++)
						{
							// Transfers join the total for dollar reports, or for quantity reports
							// whose transfer unit equals the reference unit. Otherwise the cell
							// shows purchases or sales alone and is flagged "+". The && binds
							// before both || operators.
							aCell = aRow.AddCell();
							aCell.Align = CellAlignment.AlignRight;
							// add the last transfer qty to total when uoms are the same
							if((acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal) && materialTransferDataSrc.GetTotalTransferActivityUOM.Equals(currentUOM) || acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal)
								totalUOMTotal = totalCurrentGroupQty[j]+materialTransferDataSrc.GetLastPeriodicTotalTransfer(j);
							else
							{
								totalUOMTotal = totalCurrentGroupQty[j];
								aCell.FlagText = "+";
								aTableData.AddNote("+", "IDS_TOTAL_DOESNOT_INCLUDE_TRANSFERS");
							}

							if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
								aCell.Text = ((totalUOMTotal)*1000).ToString("N", unFormat);
							else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
								aCell.Text = ((totalUOMTotal)*(periodAvailableHours[j])*1000).ToString("N", unFormat);

							// totalSum weights each period's combined value by that period's
							// length, for the last average or total cell.
							totalSum += totalUOMTotal*periodAvailableHours[j];
						}

						aCell = aRow.AddCell();
						aCell.Align = CellAlignment.AlignRight;
						if(acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
							aCell.Text = ((totalSum/totalAvailableHours)*1000).ToString("N", unFormat);
						else if(acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
							aCell.Text = ((totalSum)*1000).ToString("N", unFormat);
					}
				}
				// If only one table is left and it holds just a header row, an empty list is
				// returned.
				if(tableDataList.Count == 1 && tableDataList.GetTable(0).Count == 1)
				{
					tableDataList.Clear();
				}
				return tableDataList;
			}
		}
	}
}
