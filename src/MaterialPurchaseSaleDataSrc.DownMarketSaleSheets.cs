/*
 * Builds the product-sales-by-market report table from the PrSale data table. Rows of the global
 * model define, per market, groups of global streams in report order. Every other node's rows are
 * then attached to those groups as local streams by mapping each (node, stream) pair to its global
 * stream, and all rows are indexed per node by stream, market and node. The sheet is written
 * market by market: one line per local stream, then a total line from the global model's own row,
 * with zero-activity lines optionally dropped.
 */
using System;
using System.Collections;
using System.Data;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{	
						
		/// <summary>
		/// Returns one table whose first two rows are the header and the underline; if nothing
		/// follows them, an empty list is returned instead.
		/// </summary>
		protected TableDataList GetDownMarketSaleSheets(IPimsTableReport pimsReport)
		{
			// Held for the whole run because the shared resource manager's lookup option is
			// changed here and only restored at the end.
			lock(this)
			{
				// The current option is saved so it can be put back just before returning.
				StringLookupOptionType lookupOption = resManager.LookupOption;
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;

				int globalModelID = solutionInfo.GetGlobalModelID(solutionID);
				// A value of 1 turns on removal of stream and total lines whose activity is zero
				// or missing; any other value keeps them.
				int zerosOff = solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");

				// Eight columns: three text columns (group name, group description, source stream)
				// and five numbers taken from columns 5, 7, 8, 9 and 10 of each PrSale row.
				string[] colHeads = {GetResourceString("Product Sales") + " " + solutionInfo.UomRateText.ToUpper(), "", " ", GetResourceString("Activity"), GetResourceString("Price"), 
										GetResourceString("Min"), GetResourceString("Max"), GetResourceString("DJ")};
				CellAlignment[] colAligns = {	CellAlignment.AlignLeft, CellAlignment.AlignLeft, CellAlignment.AlignLeft,
											CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, 
											CellAlignment.AlignRight, CellAlignment.AlignRight};

				TableData sheet;
				TableRow row;
				TableCell cell;

				TableDataList result = new TableDataList();
				sheet = result.AddTable();
		
				row = sheet.AddRow();
				row.AsHead = true;
				row.AddHeads(colHeads, colAligns, true);

				row = sheet.AddRow();
				cell = CaseComparison.Util.StdUnderlineCell(row);
		
				// Entry 3 of the data source list supplies the mapping from a node's stream to its
				// global stream ID.
				StreamDataSrc dsID = ((StreamDataSrc) dataSrcRefList[3]);

				lock(dataSet)
				{
					DataTable myTable = dataSet.Tables["PrSale"];

					// Global-model rows define the stream groups; the full set, sorted by node
					// then report order, supplies the local streams and the printed values.
					DataRow[] mainStreamRows = myTable.Select("NodeID=" + globalModelID, "ReportOrder");
					DataRow[] allRows = myTable.Select(null, "NodeID, ReportOrder");
					Hashtable nodeDataLists = new Hashtable(50);
					MultiIntHashtable prStrmHash;
					StreamIdentity stream;
					// Market ID to the list of its GlobalStreamGroup objects, in the report order
					// of the global model's rows.
					Hashtable mktIDLists = new Hashtable();

					// Keyed by (market, global stream) so each group is created once per market
					// and can be found again when local streams are attached.
					MultiIntHashtable mktToStrmToGblStrmHash = new MultiIntHashtable(2);
					ArrayList gStrmList;
					GlobalStreamGroup gStrm;
					int stream1ID, nodeID1, marketID1, global1StreamID;
					int PerId = periodIDs[0];

					ArrayList	theList;
					MultipleIntegerKey cKey, bKey;
					MultiIntHashtable aHash;
					MultipleIntegerKey pKey;
					DataRow pRow;
					string strmDesc;
					double saleAct;

					foreach(DataRow iRow in mainStreamRows)
					{
						// Rows missing column 2, 4, 12 or 14 are ignored; in these rows column 4
						// is the global model's own stream ID and is used directly as the global
						// stream ID.
						if (!iRow.IsNull(2) && !iRow.IsNull(4) && !iRow.IsNull(12) && !iRow.IsNull(14))
						{
							global1StreamID = (int) iRow[4];
							marketID1 = (int) iRow[14];
							if (!mktIDLists.ContainsKey(marketID1))
							{
								gStrmList = new ArrayList(50);
								mktIDLists.Add(marketID1, gStrmList);
							}
							else
							{
								gStrmList = (ArrayList) mktIDLists[marketID1];
							}
																			
							// Get the stream from the GlobalStream for this market
							cKey = new MultipleIntegerKey(2);
							cKey.SetValue(0, marketID1);
							cKey.SetValue(1, global1StreamID);
							// A repeated (market, global stream) pair keeps the first row's name
							// and description, so the group is listed once under its market.
							if (!mktToStrmToGblStrmHash.ContainsKey(cKey))
							{
								gStrm = new GlobalStreamGroup();
								gStrm.GlobalStreamID = global1StreamID;
								gStrm.Name = (string) iRow[12];
								if(!iRow.IsNull(6))
								{
									gStrm.VWBasisID = (short) iRow[6];
								}
								if (!iRow.IsNull(13))
								{
									gStrm.Description = (string) iRow[13];
								}
								mktToStrmToGblStrmHash.Add(cKey, gStrm);
								
								gStrmList.Add(gStrm);
							}
						}
					}

					MultiIntHashtable doneHash = new MultiIntHashtable(3);

					foreach(DataRow drow in allRows)
					{
						// Column 3 is also required here because the node ID decides both the
						// local-stream link and which index the row goes into.
						if (!drow.IsNull(2) && !drow.IsNull(3) && !drow.IsNull(4) && !drow.IsNull(12) && !drow.IsNull(14))
						{
							stream1ID = (int) drow[4];
							nodeID1 = (int) drow[3];
							marketID1 = (int) drow[14];
							// Example: stream 5 on node 20 mapped to global stream 9 for market 3
							// joins group (3, 9) only if a global-model row created that group;
							// otherwise it is indexed below but never printed.
							global1StreamID = dsID.GetGlobalStreamID(nodeID1, stream1ID);

							if (nodeID1 != globalModelID)
							{
								// Need to add the local stream
								cKey = new MultipleIntegerKey(2);
								cKey.SetValue(0, marketID1);
								cKey.SetValue(1, global1StreamID);
								if (mktToStrmToGblStrmHash.ContainsKey(cKey))
								{
									gStrm = (GlobalStreamGroup) mktToStrmToGblStrmHash[cKey];
									bKey = new MultipleIntegerKey(3);
									bKey.SetValue(0, marketID1);
									bKey.SetValue(1, nodeID1);
									bKey.SetValue(2, stream1ID);

									// Keyed (market, node, stream) so a local stream is added to
									// its group only once when several rows share it.
									if (!doneHash.ContainsKey(bKey))
									{
										// Add the stream to the hash
										stream = new StreamIdentity();
										stream.ID = stream1ID;
										stream.NodeID = nodeID1;
										stream.Name = (string)(drow[12]);
										if (!drow.IsNull(13))
										{
											stream.Description = (string)drow[13];
										}
										if (!drow.IsNull(6))
										{
											stream.VWBasisID = (short) drow[6];
										}
										gStrm.AddLocalStream(stream);

										doneHash.Add(bKey, bKey);
									}
								}
							}

							// Save the details in the hash
							if (!nodeDataLists.ContainsKey(nodeID1))
							{
								// Need to add a hash as we haven't processed this node's details
								prStrmHash = new MultiIntHashtable(3);
								nodeDataLists.Add(nodeID1, prStrmHash);
							}
							else
							{
								// Node has been added
								prStrmHash = (MultiIntHashtable) nodeDataLists[nodeID1];
							}
							aHash = prStrmHash;
							pKey = new MultipleIntegerKey(3);
							pKey.SetValue(0, stream1ID);
							pKey.SetValue(1, marketID1);
							pKey.SetValue(2, nodeID1);
							// Only the first row for a key is kept; with allRows sorted by node
							// and report order, that is the one with the lowest ReportOrder.
							if (!aHash.ContainsKey(pKey))
							{
								aHash.Add(pKey, drow);
							}
						}
					}

					saleAct = 0.0;

					// Markets are written in marketIDList order; a market with no global-model
					// group produces no lines.
					foreach(int mkt in marketIDList)
					{
						if (mktIDLists.ContainsKey(mkt))
						{							
							row = sheet.AddRow();
							row.Bold = true;
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignLeft;
							// This heading stays even if zero suppression later removes every line
							// beneath it.
							cell.Text = GetResourceString("To Market:") + " " + GetMarketDescription(mkt); 

							theList = (ArrayList) mktIDLists[mkt];

							foreach(GlobalStreamGroup locStrm in theList)
							{
								ArrayList arl = locStrm.LocalStreamList;

								foreach(StreamIdentity strm in arl)
								{
									if (nodeDataLists.ContainsKey(strm.NodeID))
									{
										aHash = (MultiIntHashtable) nodeDataLists[strm.NodeID];

										cKey = new MultipleIntegerKey(3);
										cKey.SetValue(0, strm.ID);
										cKey.SetValue(1, mkt);
										cKey.SetValue(2, strm.NodeID);
								
										if (aHash.ContainsKey(cKey))
										{
											pRow = (DataRow) aHash[cKey];
											row = sheet.AddRow();											
											cell = row.AddCell();
											cell.Align = CellAlignment.AlignLeft;
											cell.Bold = true;
											cell.Text = locStrm.Name;
											cell = row.AddCell();
											cell.Align = CellAlignment.AlignLeft;
											cell.Bold = true;
											cell.Text = locStrm.Description;

											// A model node is named by its model name, any other
											// node by its depot description.
											bool isLocal = solutionInfo.IsModelID(solutionID, strm.NodeID);

											if (isLocal)
											{
												strmDesc = strm.Name + " " + GetResourceString("from") + " " + solutionInfo.GetModelName(solutionID, strm.NodeID);
											}
											else
											{
												strmDesc = strm.Name + " " + GetResourceString("from") + " " + solutionInfo.GetDepotDescription(solutionID, strm.NodeID);
											}

											cell = row.AddCell();
											cell.Align = CellAlignment.AlignLeft;
											cell.Bold = true;
											cell.Text = strmDesc;

											cell = row.AddCell();
											cell.Align = CellAlignment.AlignRight;
											// Reset for each line so a missing activity counts as
											// zero in the suppression check below.
											saleAct = 0.0;
											if (!pRow.IsNull(5))
											{
												saleAct = (double) pRow[5];
												cell.Value = saleAct;
												cell.DecimalPoint = 4;
											}

											cell = row.AddCell();
											cell.Align = CellAlignment.AlignRight;
											if (!pRow.IsNull(7))
											{
												cell.Value = (double) pRow[7];
												cell.DecimalPoint = 4;											
											}

											cell = row.AddCell();
											cell.Align = CellAlignment.AlignRight;
											if (!pRow.IsNull(8))
											{
												cell.Value = (double) pRow[8];
												cell.DecimalPoint = 4;											
											}
											
											cell = row.AddCell();
											cell.Align = CellAlignment.AlignRight;
											if (!pRow.IsNull(9))
											{
												cell.Value = (double) pRow[9];
												cell.DecimalPoint = 4;											
											}

											cell = row.AddCell();
											cell.Align = CellAlignment.AlignRight;
											if (!pRow.IsNull(10))
											{
												cell.Value = (double) pRow[10];
												cell.DecimalPoint = 4;											
											}
											
											// The line just added is the sheet's last row, so
											// removing Count - 1 undoes it; with the setting at 1,
											// a null or 0.0 activity drops the line.
											if (zerosOff == 1)
											{
												// Check for a zero
												if (saleAct == 0.0)
												{
													// Zero section has been found. Remove it
													sheet.RemoveRow(sheet.Count - 1);
												}
											}
										}
									}
								}

								// The total comes from the global model's own row for this group,
								// looked up with (global stream, market, global model ID).
								if (nodeDataLists.ContainsKey(globalModelID))
								{
									// Add the totals
									aHash = (MultiIntHashtable) nodeDataLists[globalModelID];

									cKey = new MultipleIntegerKey(3);
									cKey.SetValue(0, locStrm.GlobalStreamID);
									cKey.SetValue(1, mkt);
									cKey.SetValue(2, globalModelID);

									if (aHash.ContainsKey(cKey))
									{
										pRow = (DataRow) aHash[cKey];
										row = sheet.AddRow();
										cell = row.AddCell();
										cell.Bold = true;
                                        cell.Align = CellAlignment.AlignLeft;
										cell.Text = locStrm.Name;
										cell = row.AddCell();
										cell.Bold = true;
										cell.Align = CellAlignment.AlignLeft;
										cell.Text = locStrm.Description;
										cell = row.AddCell();
										cell.Align = CellAlignment.AlignLeft;
										cell.Bold = true;
										cell.Text = GetResourceString("Total");

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										saleAct = 0.0;
										if (!pRow.IsNull(5))
										{
											saleAct = (double) pRow[5];
											cell.Value = (double) pRow[5];
											cell.DecimalPoint = 4;
										}

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if (!pRow.IsNull(7))
										{
											cell.Value = (double) pRow[7];
											cell.DecimalPoint = 4;											
										}

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if (!pRow.IsNull(8))
										{
											cell.Value = (double) pRow[8];
											cell.DecimalPoint = 4;											
										}
											
										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if (!pRow.IsNull(9))
										{
											cell.Value = (double) pRow[9];
											cell.DecimalPoint = 4;											
										}

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if (!pRow.IsNull(10))
										{
											cell.Value = (double) pRow[10];
											cell.DecimalPoint = 4;											
										}

										// Same rule as for stream lines: a zero or missing total
										// activity removes the total line when the setting is 1.
										if (zerosOff == 1)
										{
											// Check for a zero
											if (saleAct == 0.0)
											{
												// Zero section has been found. Remove it
												sheet.RemoveRow(sheet.Count - 1);
											}
										}
									}
								}
							}
							
							// Put in a blank line between markets
							row = sheet.AddRow();
						}
					}

					// The separator row added after the last market has no cells and is dropped
					// here.
					TableRow tableRow = (TableRow) sheet.Rows[sheet.Rows.Count - 1];
					if (tableRow != null && tableRow.Cells.Count == 0)
					{
						sheet.RemoveRow(sheet.Rows.Count - 1);
					}

					// Only header and underline left means no market was written, so the caller
					// gets an empty list; a market heading whose lines were all removed still
					// keeps the table.
					if (result.Count == 1 && result.GetTable(0).Count == 2)
					{
						result.Clear();
					}

					// Puts back the lookup option saved at the start.
					resManager.LookupOption = lookupOption;
					return result;
				}
			}		
		}


	}
}
