/*
 * Builds the expanded feedstock purchases report table, with three label columns followed by one
 * column per period. It reads the PrPurchase data table under a lock on the shared data set. A
 * first pass collects the global model's streams in report order. A second pass indexes every row
 * by node, stream and period, and registers each local stream once under the global stream that
 * streamInfo maps it to. Each group then gets a seven-row block per local stream: quantity,
 * minimum, maximum, price, cost, marginal value and a blank spacer. A named group also gets the
 * same block for the global model's own total row. The list comes back empty when nothing but the
 * heading row was written.
 */
using System.Text;
using System.Collections;


namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
	    protected TableDataList GetGlobalPurchaseExpandedTables(IPimsTableReport pimsReport)
		{
			// Serializes calls on this instance, because the method uses instance state such as
			// solutionID, caseID and periodIDs; the data set gets its own lock further down.
			lock (this)
			{
				// number formats
				System.Globalization.NumberFormatInfo numberFormat1 = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				numberFormat1.NumberDecimalDigits = 0;		// mass tons
				System.Globalization.NumberFormatInfo numberFormat2 = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				numberFormat2.NumberDecimalDigits = 3;		// prices

				int periodNum = solutionInfo.PeriodNumber(solutionID, caseID);
				// Holds one cell per column: three leading label columns plus one per period, so
				// three periods give six cells.
				string[] rowData = new string[periodNum+3];
				CellAlignment[] cellAlign = new CellAlignment[periodNum+3];
				string tableTitleStr = "";

				// table list
				TocItem tocItemRef;
				TableData table;
				TableRow row;
				TableCell cell;
				TableDataList tableList = new TableDataList();

				// column setup
				FixPositionColumnSpec[] colspecs = new FixPositionColumnSpec[3+periodNum];
				// Fixed positions use a start and a width; each period column starts 12 after the
				// previous one and is 11 wide, so with three periods they start at 42, 54 and 66
				// and leave a one-character gap.
				colspecs[0] = new FixPositionColumnSpec(2, 4);
				colspecs[1] = new FixPositionColumnSpec(7, 21);
				colspecs[2] = new FixPositionColumnSpec(29, 12);
				int colPosition = 42;
				int colWidth = 11;
				int offsetStep = 12;
				for (int i=0; i<periodNum; i++)
				{
					colspecs[3+i] = new FixPositionColumnSpec(colPosition+i*offsetStep, colWidth);
				}

				// table creation
				table = pimsReport.CreateTableData(colspecs);
				tableList.AddExistedTable(table);

				// setup table header
				tableTitleStr = GetResourceString("Feedstock Purchases") + " -- " + GetResourceString("Expanded");
				table.Title = tableTitleStr;

				// anchor table
				tocItemRef = new TocItem();
				tocItemRef.TextName = tableTitleStr;
				tocItemRef.AnchorName = "Feedstock_Purchases_Expanded";
				// The page number is taken when the table is created, so the table of contents
				// points at the page current at that moment.
				tocItemRef.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				table.Anchor = tocItemRef;

				// column headings
				rowData[0] = GetResourceString("Feedstock Purchases");
				rowData[1] = GetResourceString("Feedstock Purchases");
				cellAlign[0] = CellAlignment.AlignLeft;
				cellAlign[1] = CellAlignment.AlignLeft;
				rowData[2] = "";
				cellAlign[2] = CellAlignment.AlignLeft;
				int offset = 3;
				for (int i=0; i<periodNum; i++)
				{
					cellAlign[offset+i] = CellAlignment.AlignRight;
					rowData[offset+i] = solutionInfo.PeriodDescription(solutionID, caseID, i);
				}
				row = table.AddRow();
				row.AsHead= true;
				row.AddHeads(rowData, cellAlign, true);

				// The entries at positions 1 and 3 of dataSrcRefList are cast to the unit lookup
				// and the stream lookup; a different type at either position throws
				// InvalidCastException here.
				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
				StreamDataSrc streamInfo = (StreamDataSrc)dataSrcRefList[3];

				// streamDataTable maps (node, stream, period) to a row, globalDataTable maps a
				// global stream ID to its group, and localFlags records which (node, stream) pairs
				// are already registered.
				MultiIntHashtable streamDataTable = new MultiIntHashtable(3);
				Hashtable globalDataTable = new Hashtable(100);
				MultiIntHashtable localFlags = new MultiIntHashtable(2);
				int globalModelID = solutionInfo.GetGlobalModelID(solutionID);
				ArrayList globalStreamIDList = new ArrayList(100);			// list of global streams

				lock (dataSet)
				{
					System.Data.DataTable dataTable = dataSet.Tables["PrPurchase"];
					// rowList holds every row sorted by NodeID and then ReportOrder, while
					// refRowList holds only the global model's rows in ReportOrder; that order
					// decides the order of the groups.
					System.Data.DataRow[] rowList = dataTable.Select(null, "NodeID, ReportOrder");
					System.Data.DataRow[] refRowList = dataTable.Select("NodeID="+globalModelID, "ReportOrder");

					// get a sorted list of global stream IDVals, one for each group item

					int globalStreamID;
					GlobalStreamGroup globalGroupItem;
					foreach (System.Data.DataRow itemRow in refRowList)
					{
						// A row with no value in column 2 (period), 3 (node), 4 (stream) or 12
						// (name) is skipped here and again in the second pass, so it never shows
						// up in the report.
						if (!itemRow.IsNull(2) && !itemRow.IsNull(4) && !itemRow.IsNull(3) && !itemRow.IsNull(12))
						{
							globalStreamID = (int)itemRow[4];
							// The global model has one row per period for each stream, so only the
							// first row in ReportOrder sets the group's name, description and VW
							// basis.
							if (!globalDataTable.ContainsKey(globalStreamID))
							{
								globalGroupItem = new GlobalStreamGroup();
								globalGroupItem.GlobalStreamID = globalStreamID;
								globalGroupItem.Name = (string)itemRow[12];
								if (!itemRow.IsNull(13))
								{
									globalGroupItem.Description = (string)itemRow[13];
								}
								if (!itemRow.IsNull(6))
								{
									globalGroupItem.VWBasisID = (short)itemRow[6];
								}

								globalDataTable.Add(globalStreamID, globalGroupItem);
								// globalStreamIDList keeps insertion order, which the Hashtable
								// does not, and the output loop walks this list.
								globalStreamIDList.Add(globalStreamID);
							}
						}
					}

					// store all model data
					int streamID, nodeID, periodID;

					MultipleIntegerKey mik;
					foreach (System.Data.DataRow itemRow in rowList)
					{
						if (!itemRow.IsNull(2) && !itemRow.IsNull(4) && !itemRow.IsNull(3) && !itemRow.IsNull(12))
						{
							// read data
							periodID = (int)itemRow[2];
							streamID = (int)itemRow[4];
							nodeID = (int)itemRow[3];

							// store data by model+streamID+periodID
							mik = new MultipleIntegerKey(3);
							mik.SetValue(0, nodeID);
							mik.SetValue(1, streamID);
							mik.SetValue(2, periodID);

							// Every valid row is indexed, including the global model's own rows;
							// the total block later reads those back with the key (globalModelID,
							// global stream ID, period).
							streamDataTable.Add(mik, itemRow);

							// create a new entry in the globalData table (StreamGroup object) if it does
							// not already exist
							globalStreamID = streamInfo.GetGlobalStreamID(nodeID, streamID);
							// A global stream that only local rows map to gets a new group at the
							// end of the list. That group gets no Name here, so it follows the
							// global model's streams in the output.
							if (!globalDataTable.ContainsKey(globalStreamID))
							{
								globalGroupItem = new GlobalStreamGroup();
								globalGroupItem.GlobalStreamID = globalStreamID;

								// Make sure the order of streams is preserved, var items are appended to the end of the list
								globalDataTable.Add(globalStreamID, globalGroupItem);
								globalStreamIDList.Add(globalStreamID);
							}
							else
							{
								globalGroupItem = (GlobalStreamGroup)globalDataTable[globalStreamID];
							}

							// register each local stream once with its global group
							if (nodeID != globalModelID)
							{
								MultipleIntegerKey flagIndex = new MultipleIntegerKey(2);
								flagIndex.SetValue(0, nodeID);
								flagIndex.SetValue(1, streamID);
								// A local stream has one row per period, so this check registers
								// it only once, with the name, description and VW basis from its
								// first row in NodeID/ReportOrder order.
								if (!localFlags.ContainsKey(flagIndex))
								{
									StreamIdentity localObj = new StreamIdentity();
									localObj.ID = streamID;
									localObj.NodeID = nodeID;
									localObj.Name = (string)itemRow[12];
									if (!itemRow.IsNull(6))
									{
										localObj.VWBasisID = (short)itemRow[6];
									}
									if (!itemRow.IsNull(13))
									{
										localObj.Description = (string)itemRow[13];
									}
									globalGroupItem.AddLocalStream(localObj);
									localFlags.Add(flagIndex, flagIndex);
								}
							}
						}
					}

					// Mscale retrieval
					double mscale = 1.0;
				
					// calculations
					int refNodeID = 0;

					// Walks the groups in list order: first the global model's streams in
					// ReportOrder, then the groups added during the second pass.
					for (int streamListIndex = 0; streamListIndex < globalStreamIDList.Count; streamListIndex++)
					{
						globalStreamID = (int)globalStreamIDList[streamListIndex];
						if (globalDataTable.ContainsKey(globalStreamID))
						{
							globalGroupItem = (GlobalStreamGroup)globalDataTable[globalStreamID];

							string nameText;
							for (int localStreamIndex = 0; localStreamIndex < globalGroupItem.LocalStreamList.Count; localStreamIndex++)
							{
								StreamIdentity localObj = (StreamIdentity)globalGroupItem.LocalStreamList[localStreamIndex];
								// A model node supplies its own units, time, money and scale
								// settings. Any other node falls back to the global model's
								// settings and is labelled with its depot description.
								if (solutionInfo.IsModelID(solutionID, localObj.NodeID))
								{
									refNodeID = localObj.NodeID;
									nameText = GetResourceString("At Plant:") + " " + solutionInfo.GetModelName(solutionID, refNodeID);
								}
								else
								{
									refNodeID = globalModelID;
									nameText = GetResourceString("At Plant:") + " " + solutionInfo.GetDepotDescription(solutionID, localObj.NodeID);
								}

								// The first row of a local block holds the stream name, the
								// description and the units in the form UOM/time.
								row = table.AddRow();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = localObj.Name;

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = localObj.Description;

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;

								string uomText, timeText, mscaleText;
								// For a node that is not a model, refNodeID is the global model,
								// so the unit lookup combines the global model ID with the local
								// stream ID.
								uomText = uomInfo.GetUOM(refNodeID, localObj.ID, localObj.VWBasisID);
								timeText = solutionInfo.GetTextSetting(solutionID, caseID, refNodeID, "TIME");

								uomText = uomText + "/" + timeText;
								cell.Text = uomText;

								for (int i=0; i<periodNum; i++)
								{
									// periodIDs maps column index i to the period value kept in
									// column 2 of the rows, so the columns follow the order of the
									// period headings.
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, localObj.NodeID);
									mik.SetValue(1, localObj.ID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									// When there is no row for this node, stream and period, or
									// the value is null, the cell is added but left empty, so
									// later columns stay aligned.
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(5))
										{
											// The quantity in column 5 is multiplied by 1000 and
											// formatted with no decimals, so 2.5 becomes 2500 and
											// is shown as "2,500" with the report's group
											// separator.
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[5]*1000)).ToString("N", numberFormat1);
										}
									}
								}

								// Later rows leave the name cell blank. On the minimum row the
								// description column holds the plant or depot label, and the units
								// column holds the row label.
								row = table.AddRow();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = nameText;
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = GetResourceString("Minimum");

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, localObj.NodeID);
									mik.SetValue(1, localObj.ID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(8))
										{
											// Column 8 is the minimum and column 9 is the maximum;
											// both are scaled by 1000 just like the quantity.
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[8]*1000)).ToString("N", numberFormat1);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = GetResourceString("Maximum");
								
								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, localObj.NodeID);
									mik.SetValue(1, localObj.ID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(9))
										{
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[9]*1000)).ToString("N", numberFormat1);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								string tempText = solutionInfo.GetTextSetting(solutionID, caseID, refNodeID, "MONEY");
								// The price row is labelled with the node's MONEY text followed by
								// "/" and the "Unit" string.
								cell.Text = tempText + "/" + GetResourceString("Unit");

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, localObj.NodeID);
									mik.SetValue(1, localObj.ID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(7))
										{
											// The price in column 7 is not scaled and uses
											// fixed-point format with 3 decimals, so 12.3456 is
											// shown as "12.346" without group separators.
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[7])).ToString("F", numberFormat2);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								// MSCALE and MSCALETEXT are read per node; when the scale is
								// exactly 1.0, the label uses the money text instead of the scale
								// text.
								mscale = solutionInfo.GetDoubleSetting(solutionID, caseID, refNodeID, "MSCALE");
								mscaleText = solutionInfo.GetTextSetting(solutionID, caseID, refNodeID, "MSCALETEXT");
								if (mscale == 1.0)
								{
									mscaleText = tempText;
								}
								cell.Text = mscaleText + "/" + timeText;

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, localObj.NodeID);
									mik.SetValue(1, localObj.ID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(5) && !((System.Data.DataRow)quantity).IsNull(7))
										{
											// Cost is quantity times price times the scale factor,
											// then times 1000; for example 2.5 × 40 × 1.0 × 1000 =
											// 100000, shown as "100,000". A null quantity or price
											// leaves the cell empty.
											double rowVal = ((double)((System.Data.DataRow)quantity)[5]) * ((double)((System.Data.DataRow)quantity)[7]) * mscale;
											cell.Text = ((double)(rowVal*1000)).ToString("N", numberFormat1);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = GetResourceString("Marg Value");

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, localObj.NodeID);
									mik.SetValue(1, localObj.ID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(10))
										{
											// The marginal value in column 10 is formatted like
											// the price, with 3 decimals and no scaling.
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[10])).ToString("F", numberFormat2);
										}
									}
								}

								row = table.AddRow();
								// The spacer row is a single empty cell that spans all 3 +
								// periodNum columns and separates one block from the next.
								row.AddCell("", CellAlignment.AlignLeft, 3+periodNum);
							}

							// if local streams exists and it is not blank then produce a total line
							if (globalGroupItem.Name != "" && globalGroupItem.Name != null)
							{
								row = table.AddRow();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = globalGroupItem.Name;

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = globalGroupItem.Description;

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								// The total always uses the global model's settings. It also keys
								// on the global stream ID under that model, which is the ID the
								// first pass read from column 4.
								refNodeID = globalModelID;
								string uomText, timeText, mscaleText;
								uomText = uomInfo.GetUOM(refNodeID, globalGroupItem.GlobalStreamID, globalGroupItem.VWBasisID);
								timeText = solutionInfo.GetTextSetting(solutionID, caseID, refNodeID, "TIME");

								uomText = uomText + "/" + timeText;
								cell.Text = uomText;

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, refNodeID);
									mik.SetValue(1, globalGroupItem.GlobalStreamID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(5))
										{
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[5]*1000)).ToString("N", numberFormat1);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								// On the total block's minimum row, the description column holds
								// "Total" instead of a plant label.
								cell.Text = GetResourceString("Total");

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = GetResourceString("Minimum");

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, refNodeID);
									mik.SetValue(1, globalGroupItem.GlobalStreamID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(8))
										{
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[8]*1000)).ToString("N", numberFormat1);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = GetResourceString("Maximum");
								
								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, refNodeID);
									mik.SetValue(1, globalGroupItem.GlobalStreamID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(9))
										{
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[9]*1000)).ToString("N", numberFormat1);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								string tempText = solutionInfo.GetTextSetting(solutionID, caseID, refNodeID, "MONEY");
								cell.Text = tempText + "/" + GetResourceString("Unit");

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, refNodeID);
									mik.SetValue(1, globalGroupItem.GlobalStreamID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(7))
										{
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[7])).ToString("F", numberFormat2);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								// The scale is read again for the global model, so the total's
								// cost row can use a different factor from the local rows above
								// it.
								mscale = solutionInfo.GetDoubleSetting(solutionID, caseID, refNodeID, "MSCALE");
								mscaleText = solutionInfo.GetTextSetting(solutionID, caseID, refNodeID, "MSCALETEXT");
								if (mscale == 1.0)
								{
									mscaleText = tempText;
								}
								cell.Text = mscaleText + "/" + timeText;

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, refNodeID);
									mik.SetValue(1, globalGroupItem.GlobalStreamID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(5) && !((System.Data.DataRow)quantity).IsNull(7))
										{
											double rowVal = ((double)((System.Data.DataRow)quantity)[5])*((double)((System.Data.DataRow)quantity)[7]) * mscale;
											cell.Text = ((double)(rowVal*1000)).ToString("N", numberFormat1);
										}
									}
								}

								row = table.AddRow();
								row.AddCell();
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = GetResourceString("Marg Value");

								for (int i=0; i<periodNum; i++)
								{
									periodID = periodIDs[i];

									mik = new MultipleIntegerKey(3);
									mik.SetValue(0, refNodeID);
									mik.SetValue(1, globalGroupItem.GlobalStreamID);
									mik.SetValue(2, periodID);

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (streamDataTable.ContainsKey(mik))
									{
										object quantity = (System.Data.DataRow)streamDataTable[mik];
										if (!((System.Data.DataRow)quantity).IsNull(10))
										{
											cell.Text = ((double)((double)((System.Data.DataRow)quantity)[10])).ToString("F", numberFormat2);
										}
									}
								}

								row = table.AddRow();
								row.AddCell("", CellAlignment.AlignLeft, 3+periodNum);
							}
						}
					}

					// add mscale note if report content is available (and mscale != 1.0)
					if (table.Count > 1)
					{
						// mscale holds whatever factor was read for the last block written, so the
						// note depends on that block alone; with no blocks it keeps its initial
						// 1.0.
						if (mscale != 1.0)
						{
							string mscaleStr = resManager.GetString("IDS_MSCALE_FACTOR");
							string noteStr = GetResourceString("Note:") + " " + mscaleStr;
							// The note is registered under the "!" flag, and the flag is then
							// activated so the note is shown with the table.
							table.AddNote("!", noteStr);
							table.AddActiveFlag("!");
						}
					}

					// flush tableList if there are no more tables
					if ((tableList.Count == 1) && (tableList.GetTable(0).Count == 1))
					{
						// A single table whose only row is the column heading means no data was
						// written, and the caller receives an empty list instead of an empty
						// table.
						tableList.Clear();
					}
				}

				// The list holds either the one table or nothing, and the lock on this instance is
				// released on return.
				return tableList;
			}
		}
	}
}
