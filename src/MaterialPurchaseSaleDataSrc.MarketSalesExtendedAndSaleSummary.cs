/*
 * Builds two fixed-position report tables from the "PrSale" table of the data set: an expanded
 * per-market, per-period sales listing and a summary of sales per source node. Both methods start
 * from the global model ID in yfld. They turn node-local stream IDs into global ones through the
 * StreamDataSrc at dataSrcRefList[3] and read units from the UnitOfMeasureInfo at
 * dataSrcRefList[1]. The expanded table groups the global model's own streams per market, attaches
 * matching streams from other nodes, then indexes every row by node, stream, market and period
 * before emitting rows. The summary adds up activity per stream and node over all rows and
 * converts between volume and weight bases where they differ.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;

using Microsoft.Win32;

namespace PimsReporting
{
	/// <summary>
	/// for data displaying in Master Template
	/// </summary>
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{

		/// <summary>
		/// Returns a list holding one table, or an empty list when no market produced a heading.
		/// For each market, each global stream group first lists the matching streams of other
		/// nodes and then the global model's own stream. Each of these shows six rows: activity,
		/// minimum, maximum, unit price, price and marginal value. Each row has one column per
		/// period.
		/// </summary>
		protected TableDataList GetMarketSaleExtendedTables(IPimsTableReport pimsReport)
		{
			// Locking the instance serialises concurrent report builds on the same data source,
			// since the method reads shared fields such as periodIDs and marketIDList.
			lock(this)
			{
				int i, k;
				int n;
				int yfld = solutionInfo.GetGlobalModelID(solutionID);

				// The report's format is cloned so that setting zero decimals here does not change
				// the format the report itself keeps using.
				NumberFormatInfo nf0 = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
				nf0.NumberDecimalDigits = 0;

				NumberFormatInfo nf3 = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
				nf3.NumberDecimalDigits = 3;

				// K is the period count. The table has three label columns (tag, description,
				// unit) followed by one value column per period.
				int K = solutionInfo.PeriodNumber(solutionID, caseID);
				string[] colHeads = new string[K+3];
				CellAlignment[] colAligns = new CellAlignment[K+3];

				string title = "";

				FixPositionColumnSpec[] colSpec = new FixPositionColumnSpec[3+K];
				colSpec[0] = new FixPositionColumnSpec(2, 4);
				colSpec[1] = new FixPositionColumnSpec(7, 21);
				colSpec[2] = new FixPositionColumnSpec(29, 12);
				int position = 42;
				for(n=0;n<K;n++)
				{
					// Period columns start at 42 and step by 12 with width 11. For example, K = 3
					// gives columns at 42, 54 and 66.
					colSpec[3+n] = new FixPositionColumnSpec(position+n*12, 11);
				}

				TableData tableData = (TableData)pimsReport.CreateTableData(colSpec);
				TableDataList tableDataList = new TableDataList();
				tableDataList.AddExistedTable(tableData);

				title = this.GetResourceString("Product Sales") + " -- " + this.GetResourceString("Expanded");
				tableData.Title = title;
				TocItem tocItem = new TocItem();
				tocItem.TextName = title;
				// The anchor name and current page become the table-of-contents entry for this
				// table.
				tocItem.AnchorName = "Product_Sales_Expanded";
				tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				tableData.Anchor = tocItem;

				colHeads[0] = this.GetResourceString("Product Sales");
				colHeads[1] = this.GetResourceString("Product Sales");
				colAligns[0] = CellAlignment.AlignLeft;
				colAligns[1] = CellAlignment.AlignLeft;
				colAligns[2] = CellAlignment.AlignLeft;
				colHeads[2] = "";

				int h = 3;
				// Period headings follow the period index n, which matches the periodIDs[i] order
				// used to fill the value cells below.
				for(n=0;n<K;n++)
				{
					colAligns[h+n] = CellAlignment.AlignRight;
					colHeads[h+n] = solutionInfo.PeriodDescription(solutionID, caseID, n);
				}

				TableRow row = tableData.AddRow();
				row.AsHead = true;
				row.AddHeads(colHeads, colAligns, true);

				// These are unboxing casts by list position, so the entries at indexes 1 and 3
				// must be exactly these types or an InvalidCastException is thrown.
				UnitOfMeasureInfo uomInfoSrc = (UnitOfMeasureInfo)dataSrcRefList[1];
				StreamDataSrc strmDataSrc = (StreamDataSrc)dataSrcRefList[3];

				lock(this.dataSet)
				{
					DataTable tPrSale = this.dataSet.Tables["PrSale"];
					// datarowList holds only the global model's own rows in ReportOrder, and
					// allrows holds every row sorted by NodeID then ReportOrder. The filter string
					// is built by appending the integer yfld.
					DataRow[] datarowList = tPrSale.Select("NodeID=" + yfld, "ReportOrder");
					DataRow[] allrows = tPrSale.Select(null, "NodeID, ReportOrder");

					// key : int sourceNodeID
					// value : MultiIntHashtable
					//          key : int streamID, int marketID, int sourceNodeID
					//          value : Hashtable (key : int period ID, value : DataRow)
					Hashtable nodesStreamsMap = new Hashtable(50);

					// key : int marketID
					// value : List<GlobalStreamGroup>
					Hashtable marketStrmGroupsMap = new Hashtable();
					// key : int marketID, int globalStreamID
					// value : GlobalStreamGroup
					MultiIntHashtable marketToGlobalStreamGroup = new MultiIntHashtable(2); // multi key

					// First pass: this builds one GlobalStreamGroup per distinct (market, own
					// stream) pair and keeps the groups in ReportOrder within each market's list.
					foreach(DataRow aRow in datarowList)
					{
						// A row missing any key column is dropped here and never starts a group.
						if(aRow.IsNull("PeriodID") || aRow.IsNull("StreamID") || aRow.IsNull("ReportTag") 
							|| aRow.IsNull("MarketID")) continue;

						int globalStreamID = (int)aRow["StreamID"];
						int marketID = (int)aRow["MarketID"];

						ArrayList aGlobalStreams = (ArrayList)marketStrmGroupsMap[marketID];
						if(aGlobalStreams == null)
						{
							aGlobalStreams = new ArrayList(50);
							marketStrmGroupsMap.Add(marketID, aGlobalStreams);
						}

						MultipleIntegerKey mKey = new MultipleIntegerKey(2);
						mKey.SetValue(0, marketID);
						mKey.SetValue(1, globalStreamID);

						// Later rows for an already seen pair are ignored, so the group's name,
						// basis and description come from the row with the earliest ReportOrder.
						if(marketToGlobalStreamGroup.ContainsKey(mKey)) continue;
					
						// a new group
						GlobalStreamGroup newGroup = new GlobalStreamGroup();
						newGroup.GlobalStreamID = globalStreamID;
						newGroup.Name = (string)aRow["ReportTag"];
						if(!aRow.IsNull("VWBasisID"))
						{
							// VWBasisID is unboxed as short, so that column must hold Int16
							// values.
							newGroup.VWBasisID = (short)aRow["VWBasisID"];
						}
						if(!aRow.IsNull("Description"))
						{
							newGroup.Description = (string)aRow["Description"];
						}

						marketToGlobalStreamGroup.Add(mKey, newGroup);
						aGlobalStreams.Add(newGroup);
					}


					// this could be done through nested loops on rows and columns
					// but this implementation ensures referential integrity
					MultiIntHashtable marketCombStrmMap = new MultiIntHashtable(3);
					// Second pass: this attaches streams of other nodes to the own groups and
					// indexes every usable row, own rows included, for the period lookups during
					// rendering.
					foreach(DataRow aRow in allrows)
					{
						if(aRow.IsNull("PeriodID") || aRow.IsNull("NodeID") || aRow.IsNull("StreamID")
							|| aRow.IsNull("ReportTag") || aRow.IsNull("MarketID"))
							continue;

						int idNumber = (int)aRow["PeriodID"];
						int globalStreamID = (int)aRow["StreamID"];
						int sourceNodeID = (int)aRow["NodeID"];
						int marketID = (int)aRow["MarketID"];
						// The row's StreamID is local to its node. Its global equivalent decides
						// which own group the stream belongs to.
						int globalStreamID2 = strmDataSrc.GetGlobalStreamID(sourceNodeID, globalStreamID);
						
						// Own-model rows skip the grouping step, because their groups already
						// exist from the first pass.
						if(sourceNodeID != yfld) // if external
						{
							MultipleIntegerKey mKey = new MultipleIntegerKey(2);
							mKey.SetValue(0, marketID);
							mKey.SetValue(1, globalStreamID2);
							
							// A stream of another node whose global ID has no own group in this
							// market is still indexed below, but no rendering path reaches it.
							if(marketToGlobalStreamGroup.ContainsKey(mKey))
							{
								GlobalStreamGroup aGroup = (GlobalStreamGroup)marketToGlobalStreamGroup[mKey];
								MultipleIntegerKey mKey2 = new MultipleIntegerKey(3);
								mKey2.SetValue(0, marketID);
								mKey2.SetValue(1, sourceNodeID);
								mKey2.SetValue(2, globalStreamID);
								// marketCombStrmMap is used as a set of (market, node, local
								// stream), so each source stream is added to a group once even
								// though it has one row per period.
								if(!marketCombStrmMap.ContainsKey(mKey2))
								{
									StreamIdentity aStrmIdnt = new StreamIdentity();
									aStrmIdnt.ID = globalStreamID;
									// The local ID and node are kept because the rendering lookup
									// key (local stream, market, node) must match the index key
									// built below.
									aStrmIdnt.NodeID = sourceNodeID; // store original
									aStrmIdnt.Name = (string)aRow["ReportTag"];
									if(!aRow.IsNull("Description"))
										aStrmIdnt.Description = (string)aRow["Description"]; 
									if(!aRow.IsNull("VWBasisID"))
										aStrmIdnt.VWBasisID = (short)aRow["VWBasisID"];

									aGroup.AddLocalStream(aStrmIdnt);
									marketCombStrmMap.Add(mKey2, mKey2);
								}
							}
						}

						MultiIntHashtable aStrmValueMap;
						// nodesStreamsMap goes node, then (stream, market, node), then period ID,
						// then DataRow. The inner maps are created lazily on the first row for
						// each key.
						if(!nodesStreamsMap.ContainsKey(sourceNodeID))
						{
							aStrmValueMap = new MultiIntHashtable(2); // multi-key
							nodesStreamsMap.Add(sourceNodeID, aStrmValueMap);
						}
						else
						{
							aStrmValueMap = (MultiIntHashtable)nodesStreamsMap[sourceNodeID];
						}

						MultipleIntegerKey mkey = new MultipleIntegerKey(3);
						mkey.SetValue(0, globalStreamID);
						mkey.SetValue(1, marketID); 
						mkey.SetValue(2, sourceNodeID);
						Hashtable strmValuesMap;
						if(!aStrmValueMap.ContainsKey(mkey))
						{
							strmValuesMap = new Hashtable(50);
							aStrmValueMap.Add(mkey, strmValuesMap);
						}
						else
						{
							strmValuesMap = (Hashtable)aStrmValueMap[mkey];
						}

						// The inner map is keyed by the row's PeriodID and later looked up with
						// periodIDs entries. On duplicates the first row wins.
						if(!strmValuesMap.ContainsKey(idNumber))
						strmValuesMap.Add(idNumber, aRow);
					}

					double priceScale = 1;
					string moneyText = "";
					string priceText = "";

					// Rendering follows marketIDList order. Every market gets a bold heading
					// spanning all K+3 columns, even when it has no sales.
					foreach(int marketID in this.marketIDList)
					{
						// sale to 
						row = tableData.AddRow();
						row.Bold = true;
						TableCell cell = row.AddCell();
						cell.Span = 3+K;
						cell.Align = CellAlignment.AlignLeft;
						cell.Text = this.GetResourceString("Sales to:") + " " + this.GetMarketDescription(marketID);

						// A market with no own groups keeps only its heading row.
						if(!marketStrmGroupsMap.ContainsKey(marketID))
						{
							continue;
						}

						ArrayList stmGroupList = (ArrayList)marketStrmGroupsMap[marketID];

						// Each group first lists the other nodes' streams in the order they were
						// attached, then the own-sales block for the group's global stream.
						foreach(GlobalStreamGroup aStmGroup in stmGroupList)
						{
							ArrayList strmIndlist = aStmGroup.LocalStreamList;

							foreach(StreamIdentity aStrmIdnt in strmIndlist)
							{
								if(!nodesStreamsMap.ContainsKey(aStrmIdnt.NodeID))
								{
									continue;

								}

								int xNodeID = 0;
								string fromCaption;
								// A model node supplies its own units and settings. For a depot,
								// settings are taken from the global model yfld while the caption
								// uses the depot description.
								if(solutionInfo.IsModelID(solutionID, aStrmIdnt.NodeID)) 
								{
									xNodeID = aStrmIdnt.NodeID;
									fromCaption = this.GetResourceString("from") + " " 
										+ solutionInfo.GetModelName(solutionID, xNodeID);
								}
								else
								{
									xNodeID = yfld;
									fromCaption = this.GetResourceString("from") + " " 
										+ solutionInfo.GetDepotDescription(solutionID, aStrmIdnt.NodeID);
								}

								

								MultiIntHashtable aStrmValueMap = (MultiIntHashtable)nodesStreamsMap[aStrmIdnt.NodeID];
								MultipleIntegerKey mkey = new MultipleIntegerKey(3);
								mkey.SetValue(0, aStrmIdnt.ID);
								mkey.SetValue(1, marketID); 
								mkey.SetValue(2, aStrmIdnt.NodeID);

								// A stream with no rows for this market produces no rows at all.
								if(!aStrmValueMap.ContainsKey(mkey))
								{
									continue;
								}

								Hashtable strmValueMap = (Hashtable)aStrmValueMap[mkey];
								DataRow dRow;

								// from row
								row = tableData.AddRow();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = aStrmIdnt.Name;

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = aStrmIdnt.Description;

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								
								// The unit label combines the stream's unit of measure with the
								// node's TIME text, for example a unit followed by "/" and the
								// time text.
								title = uomInfoSrc.GetUOM(xNodeID, aStrmIdnt.ID, aStrmIdnt.VWBasisID);				
								string uomTime = solutionInfo.GetTextSetting(solutionID, caseID, xNodeID, "TIME");
								title += "/" + uomTime;
								cell.Text = title;
								for(i=0;i<K;i++)
								{
									// periodIDs[i] maps column i to the period ID stored as the
									// inner map key, so periodIDs needs at least K entries.
									k = periodIDs[i];

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									// The cell is added before the lookup, so a missing period or
									// a null value (the continue) leaves an empty cell and later
									// columns keep their positions.
									if(strmValueMap.ContainsKey(k))
									{
										dRow = (DataRow)strmValueMap[k];
										if(dRow.IsNull("Activity")) continue;
										
										// Activity is scaled by 1000 and shown with zero decimals.
										// For example, 1.2345 becomes 1235, with the format's
										// group separator where needed.
										cell.Text = (((double)(dRow["Activity"])*1000))
											.ToString("N", nf0);
									}
								}

								// minmax row
								row = tableData.AddRow();
								// The first cell is left blank and the source caption ("from" plus
								// model or depot name) goes under the description column.
								row.AddCell();

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = fromCaption;

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								title = this.GetResourceString("Minimum");
								cell.Text = title;
								for(i=0;i<K;i++)
								{
									k = periodIDs[i];

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if(strmValueMap.ContainsKey(k))
									{
										dRow = (DataRow)strmValueMap[k];
										if(dRow.IsNull("MinValue")) continue;
										
										cell.Text = (((double)(dRow["MinValue"])*1000))
											.ToString("N", nf0);
									}
								}

								row = tableData.AddRow();
								row.AddCell();
								row.AddCell();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								title = this.GetResourceString("Maximum");
								cell.Text = title;
								for(i=0;i<K;i++)
								{
									k = periodIDs[i];

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if(strmValueMap.ContainsKey(k))
									{
										dRow = (DataRow)strmValueMap[k];
										if(dRow.IsNull("MaxValue")) continue;
										
										cell.Text = (((double)(dRow["MaxValue"])*1000))
											.ToString("N", nf0);
									}
								}

								// unit price row
								row = tableData.AddRow();
								row.AddCell();
								row.AddCell();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								moneyText = solutionInfo.GetTextSetting(solutionID, caseID, xNodeID, "MONEY");
								title = moneyText + '/' + this.GetResourceString("Unit");
								cell.Text = title;
								for(i=0;i<K;i++)
								{
									k = periodIDs[i];

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if(strmValueMap.ContainsKey(k))
									{
										dRow = (DataRow)strmValueMap[k];
										if(dRow.IsNull("Price")) continue;
										// Prices are shown with "F" at three decimals and no
										// scaling, so 12.5 shows as 12.500.
										cell.Text = ((double)(dRow["Price"])).ToString("F",
											nf3);
									}
								}

								// price row
								row = tableData.AddRow();
								row.AddCell();
								row.AddCell();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								
								// When MSCALE is 1 the price label falls back to the plain money
								// text, otherwise the MSCALETEXT label is used.
								priceScale = solutionInfo.GetDoubleSetting(solutionID, caseID, xNodeID, "MSCALE");
								priceText = solutionInfo.GetTextSetting(solutionID, caseID, xNodeID, "MSCALETEXT");
								if(priceScale == 1) priceText = moneyText;

								title = priceText + '/' + uomTime;
								cell.Text = title;
								for(i=0;i<K;i++)
								{
									k = periodIDs[i];

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if(strmValueMap.ContainsKey(k))
									{
										dRow = (DataRow)strmValueMap[k];
										if(dRow.IsNull("Activity") || dRow.IsNull("Price")) continue;
										// Price value = Activity × Price × priceScale × 1000. For
										// example, 2 × 3 × 0.001 × 1000 gives 6. Both Activity and
										// Price must be non-null.
										cell.Text = (((double)(dRow["Activity"])*((double)(dRow["Price"]))*priceScale*1000))
											.ToString("N", nf0);
									}
								}

								// marginal value row
								row = tableData.AddRow();
								row.AddCell();
								row.AddCell();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								title = this.GetResourceString("Marg Value");
								cell.Text = title;
								for(i=0;i<K;i++)
								{
									k = periodIDs[i];

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if(strmValueMap.ContainsKey(k))
									{
										dRow = (DataRow)strmValueMap[k];
										if(dRow.IsNull("MarginalValue")) continue;
										// Marginal value is shown unscaled with three decimals,
										// like the unit price.
										cell.Text = ((double)(dRow["MarginalValue"])).ToString("F",
											nf3);
									}
								}
							}
					
							// separate own sales
							if(nodesStreamsMap.ContainsKey(yfld)) // has own sales
							{
								// The own-sales block always takes its money, scale and time
								// settings from the global model yfld. This also overwrites
								// priceScale for the note check after the loop.
								moneyText = solutionInfo.GetTextSetting(solutionID, caseID, yfld, "MONEY");
								priceScale = solutionInfo.GetDoubleSetting(solutionID, caseID, yfld, "MSCALE");
								priceText = solutionInfo.GetTextSetting(solutionID, caseID, yfld, "MSCALETEXT");
								if(priceScale == 1) priceText = moneyText;

								MultiIntHashtable aStrmValueMap =  (MultiIntHashtable)nodesStreamsMap[yfld];
								MultipleIntegerKey mkey = new MultipleIntegerKey(3);
								// Own rows are looked up by the group's global stream ID directly,
								// because the first pass used the own StreamID as the global ID.
								mkey.SetValue(0, aStmGroup.GlobalStreamID);
								mkey.SetValue(1, marketID); 
								mkey.SetValue(2, yfld); 
								if(aStrmValueMap.ContainsKey(mkey))
								{
									Hashtable strmValueMap = (Hashtable)aStrmValueMap[mkey];
									DataRow dRow;

									// activity row
									row = tableData.AddRow();
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;
									cell.Text = aStmGroup.Name;

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;
									cell.Text = aStmGroup.Description;

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;
									title = uomInfoSrc.GetUOM(yfld, 
										aStmGroup.GlobalStreamID, aStmGroup.VWBasisID);	
									string uomTime = solutionInfo.GetTextSetting(solutionID, caseID, yfld, "TIME");
									title += "/" + uomTime;
									cell.Text = title;
									for(i=0;i<K;i++)
									{
										k = periodIDs[i];

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if(strmValueMap.ContainsKey(k))
										{
											dRow = (DataRow)strmValueMap[k];
											if(dRow.IsNull("Activity")) continue;
											
											cell.Text = (((double)(dRow["Activity"])*1000))
												.ToString("N", nf0);
										}
									}

									// total minmax
									row = tableData.AddRow();
									row.AddCell();

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;
									// In the own block the second column reads "Total" where the
									// source blocks show their "from" caption.
									cell.Text = this.GetResourceString("Total");
									cell = row.AddCell();

									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;
									title = this.GetResourceString("Minimum");
									cell.Text = title;
									for(i=0;i<K;i++)
									{
										k = periodIDs[i];

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if(strmValueMap.ContainsKey(k))
										{
											dRow = (DataRow)strmValueMap[k];
											if(dRow.IsNull("MinValue")) continue;
											
											cell.Text = (((double)(dRow["MinValue"])*1000))
												.ToString("N", nf0);
										}
									}

									row = tableData.AddRow();
									row.AddCell();
									row.AddCell();
									cell = row.AddCell();

									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;
									title = this.GetResourceString("Maximum");
									cell.Text = title;
									for(i=0;i<K;i++)
									{
										k = periodIDs[i];

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if(strmValueMap.ContainsKey(k))
										{
											dRow = (DataRow)strmValueMap[k];
											if(dRow.IsNull("MaxValue")) continue;
											
											cell.Text = (((double)(dRow["MaxValue"])*1000))
												.ToString("N", nf0);
										}
									}

									// unit price row
									row = tableData.AddRow();
									row.AddCell();
									row.AddCell();
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;
									title = moneyText + '/' + this.GetResourceString("Unit");
									cell.Text = title;
									for(i=0;i<K;i++)
									{
										k = periodIDs[i];

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if(strmValueMap.ContainsKey(k))
										{
											dRow = (DataRow)strmValueMap[k];
											if(dRow.IsNull("Price")) continue;
											cell.Text = ((double)(dRow["Price"])).ToString("F",
												nf3);
										}
									}

									// price row
									row = tableData.AddRow();
									row.AddCell();
									row.AddCell();
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;

									title = priceText + '/' + uomTime;
									cell.Text = title;
									for(i=0;i<K;i++)
									{
										k = periodIDs[i];

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if(strmValueMap.ContainsKey(k))
										{
											dRow = (DataRow)strmValueMap[k];
											if(dRow.IsNull("Activity") || dRow.IsNull("Price")) continue;
											cell.Text = (((double)(dRow["Activity"])*((double)(dRow["Price"]))*priceScale*1000))
												.ToString("N", nf0);
										}
									}

									// marginal value row
									row = tableData.AddRow();
									row.AddCell();
									row.AddCell();
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignLeft;
									cell.Bold = true;
									title = this.GetResourceString("Marg Value");
									cell.Text = title;
									for(i=0;i<K;i++)
									{
										k = periodIDs[i];

										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if(strmValueMap.ContainsKey(k))
										{
											dRow = (DataRow)strmValueMap[k];
											if(dRow.IsNull("MarginalValue")) continue;
											cell.Text = ((double)(dRow["MarginalValue"])).ToString("F",
												nf3);
										}
									}
								}
							}
						}
					}
					
					// Count > 1 means at least one row beyond the heading. The note depends on the
					// priceScale last assigned in the loop, so it reflects the final block
					// rendered.
					if(tableData.Count>1 && priceScale != 1)
					{
						string factorDefinition = resManager.GetString("IDS_MSCALE_FACTOR");
						string note = this.GetResourceString("Note:") + " " + factorDefinition;
						tableData.AddNote("!", note);
						tableData.AddActiveFlag("!");
					}

					// fix empty table
					if(tableDataList.Count == 1 && tableDataList.GetTable(0).Count == 1)
					{
						// A count of 1 means only the heading row was added. Since every market
						// adds its own heading row, this happens only when marketIDList is empty,
						// and the caller then gets an empty list.
						tableDataList.Clear();
					}

					return tableDataList;
				}
			}
		}


		/// <summary>
		/// Returns a single table with one row per own stream of the global model and one column
		/// per other model or depot. Each cell holds that node's summed activity for the stream,
		/// converted to the own stream's basis. A closing total column shows the own model's summed
		/// activity. The table is returned even when it holds only its heading.
		/// </summary>
		protected TableDataList GetSaleSummaryTables(IPimsTableReport pimsReport)
		{
			lock(this)
			{
				int yfld = solutionInfo.GetGlobalModelID(solutionID);
				
				int[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int[] depotIDs = solutionInfo.GetSolutionDepotIDs(solutionID);
				// allNodes lists models first and then depots. The header loop relies on this
				// order, using x < modelIDs.Length to choose between model name and depot
				// description.
				int[] allNodes = new int[modelIDs.Length+depotIDs.Length];
				Array.Copy(modelIDs, allNodes, modelIDs.Length);
				Array.Copy(depotIDs, 0, allNodes, modelIDs.Length, depotIDs.Length);

				NumberFormatInfo nf0 = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
				nf0.NumberDecimalDigits = 0;

				string[] colHeads = new string[allNodes.Length+3];
				CellAlignment[] colAligns = new CellAlignment[allNodes.Length+3];

				string title = "";

				FixPositionColumnSpec[] colSpec = new FixPositionColumnSpec[3+allNodes.Length];
				colSpec[0] = new FixPositionColumnSpec(2, 4);
				colSpec[1] = new FixPositionColumnSpec(7, 21);
				colSpec[2] = new FixPositionColumnSpec(29, 10);
				int position = 40;
				for(int x=0;x<allNodes.Length;x++)
				{
					// Node columns start at 40 and step by 14 with width 13. For example, three
					// nodes give columns at 40, 54 and 68.
					colSpec[3+x] = new FixPositionColumnSpec(position+x*14, 13);
				}

				TableData tableData = (TableData)pimsReport.CreateTableData(colSpec);
				TableDataList tableDataList = new TableDataList();
				tableDataList.AddExistedTable(tableData);

				title = this.GetResourceString("Product Sales Summary");
				tableData.Title = title;
				TocItem tocItem = new TocItem();
				tocItem.TextName = title;
				tocItem.AnchorName = "Product_Sales_Summary";
				tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				tableData.Anchor = tocItem;

				colHeads[0] = "";
				colHeads[1] = "";
				colAligns[0] = CellAlignment.AlignLeft;
				colAligns[1] = CellAlignment.AlignLeft;
				colHeads[2] = this.GetResourceString("Units");
				colAligns[2] = CellAlignment.AlignLeft;

				int h = 3;
				int j = 0;
				// j counts only the columns actually filled, so skipping yfld closes the gap and
				// the next node takes the freed slot.
				for(int x=0;x<allNodes.Length;x++)
				{
					int xNodeID = allNodes[x];
					if(xNodeID == yfld)	continue; 

					colAligns[h+j] = CellAlignment.AlignRight;
					if(x<modelIDs.Length)
					{
						colHeads[h+j] = solutionInfo.GetModelName(solutionID, xNodeID);
					}
					else
					{
						colHeads[h+j] = solutionInfo.GetDepotDescription(solutionID, xNodeID);
					}
					j++;
				}
				// The total heading goes in the array's last slot. When yfld occurs once in
				// allNodes, the node headings fill exactly the slots before it.
				colHeads[h+allNodes.Length-1] = this.GetResourceString("Total");
				colAligns[h+allNodes.Length-1] = CellAlignment.AlignRight;

				TableRow row = tableData.AddRow();
				row.AsHead = true;
				row.AddHeads(colHeads, colAligns, true);

				UnitOfMeasureInfo uomInfoSrc = (UnitOfMeasureInfo)dataSrcRefList[1];
				StreamDataSrc strmDataSrc = (StreamDataSrc)dataSrcRefList[3];

				DataTable tPrSale = dataSet.Tables["PrSale"];
				DataRow[] datarowList = tPrSale.Select("NodeID=" + yfld, "ReportOrder");

				// key : local strmID to convert to global, myID
				// value : activityValue
				MultiIntHashtable myStreamActivity = new MultiIntHashtable(2);

				ArrayList globalOwnStreamValueList = new ArrayList(100);
				Hashtable ownStreamPresentMap = new Hashtable(100);
				MultiIntHashtable localToGlobalStreamMap = new MultiIntHashtable(2);

				// Own streams are collected in ReportOrder, one entry per StreamID. Name, basis
				// and description come from the first row seen.
				foreach (DataRow aRow in datarowList)
				{
					// get already sorted streams
					if(aRow.IsNull("StreamID") || aRow.IsNull("ReportTag")) continue;

					int globalStreamID = (int)aRow["StreamID"];
					if(!ownStreamPresentMap.ContainsKey(globalStreamID))
					{
						StreamIdentity strmIdntNew = new StreamIdentity();
						strmIdntNew.ID = globalStreamID;
						strmIdntNew.Name = (string)aRow["ReportTag"];
						if(!aRow.IsNull("VWBasisID"))
							strmIdntNew.VWBasisID = (short)aRow["VWBasisID"];
						if(!aRow.IsNull("Description"))
							strmIdntNew.Description = (string)aRow["Description"];

						globalOwnStreamValueList.Add(strmIdntNew);
						ownStreamPresentMap.Add(globalStreamID, globalStreamID);
					}
				}

				// This pass runs over every row regardless of PeriodID or MarketID, so each
				// activity sum covers all periods and markets for its (local stream, node) key.
				foreach (DataRow aRow in tPrSale.Rows)
				{
					if(aRow.IsNull("StreamID") || aRow.IsNull("ReportTag") || 
						aRow.IsNull("NodeID") || aRow.IsNull("Activity")) continue;

					int nodeID = (int)aRow["NodeID"];
					int strmID = (int)aRow["StreamID"];
					MultipleIntegerKey mKey = new MultipleIntegerKey(2);
					mKey.SetValue(0, strmID);
					mKey.SetValue(1, nodeID);
					ActivityValue actValue;
					if(!myStreamActivity.ContainsKey(mKey))
					{
						actValue = new ActivityValue();
						myStreamActivity.Add(mKey, actValue);
					}
					else
					{
						actValue = (ActivityValue)myStreamActivity[mKey];
					}
					actValue.Activity += (double)(aRow["Activity"]);

					mKey = new MultipleIntegerKey(2);
					// localToGlobalStreamMap lets the rendering step go from (global stream, node)
					// back to that node's local stream ID and basis. The first row seen for a key
					// supplies them.
					int globalStreamID = strmDataSrc.GetGlobalStreamID(nodeID, strmID);
					mKey.SetValue(0, globalStreamID);
					mKey.SetValue(1, nodeID);

					if(!localToGlobalStreamMap.ContainsKey(mKey))
					{
						StreamIdentity strmIdntNew = new StreamIdentity();
						strmIdntNew.ID = strmID;
						if(!aRow.IsNull("VWBasisID"))
							strmIdntNew.VWBasisID = (short)aRow["VWBasisID"];

						localToGlobalStreamMap.Add(mKey, strmIdntNew);
					}
					
				}
				
				// yyy is periodIDs[0], so periodIDs must not be empty. The conversion factor of
				// every cell is read at this single period.
				int yyy = periodIDs[0];
				foreach(StreamIdentity aStrmIdnt in globalOwnStreamValueList)
				{
					row = tableData.AddRow();

					TableCell cell = row.AddCell();
					cell.Bold = true;
					cell.Align = CellAlignment.AlignLeft;
					cell.Text = aStrmIdnt.Name;

					cell = row.AddCell();
					cell.Bold = true;
					cell.Align = CellAlignment.AlignLeft;
					cell.Text = aStrmIdnt.Description;

					cell = row.AddCell();
					cell.Bold = true;
					cell.Align = CellAlignment.AlignLeft;
					title = uomInfoSrc.GetUOM(yfld, aStrmIdnt.ID, aStrmIdnt.VWBasisID);				
					cell.Text = title;

					// One cell is added per non-own node in heading order, even when no value is
					// found, so the values stay under their headings.
					for(int x=0;x<allNodes.Length;x++)
					{
						int xNodeID = allNodes[x];
						if(xNodeID == yfld)	continue; 

						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;

						MultipleIntegerKey mKey = new MultipleIntegerKey(2);
						mKey.SetValue(0, aStrmIdnt.ID);
						mKey.SetValue(1, xNodeID);

						// The lookup takes two steps: the global ID and node find the local
						// stream, then the local ID and node find the summed activity.
						if(localToGlobalStreamMap.ContainsKey(mKey))
						{
							StreamIdentity localStrmIdnt = (StreamIdentity)localToGlobalStreamMap[mKey];							
							mKey = new MultipleIntegerKey(2);
							mKey.SetValue(0, localStrmIdnt.ID);
							mKey.SetValue(1, xNodeID);

							if(myStreamActivity.ContainsKey(mKey))
							{
								ActivityValue actValue = (ActivityValue)myStreamActivity[mKey];
						
								// When the source stream has the same basis as the own stream, the
								// sum is shown directly, scaled by 1000.
								if(aStrmIdnt.VWBasisID == localStrmIdnt.VWBasisID)
								{
									cell.Text = (((double)(actValue.Activity*1000))).ToString("N", nf0);
								}
								else
								{
									// Otherwise the sum is converted with the source node's VTW
									// factor. For example, an activity of 5 with vtw 0.8 gives 5 /
									// 0.8 × 1000 = 6250 when the own basis ID is 1, and 5 × 0.8 ×
									// 1000 = 4000 otherwise.
									double vtw = uomInfoSrc.GetVTW(xNodeID, yyy, localStrmIdnt.ID);
									if(aStrmIdnt.VWBasisID == 1) // source is in tons
									{
										cell.Text = (((double)(actValue.Activity/vtw*1000))).ToString("N", nf0);
									}
									else // source is in volume 
									{
										cell.Text = (((double)(actValue.Activity*vtw*1000))).ToString("N", nf0);
									}
								}
							}
						}
					}

					// show total
					cell = row.AddCell();
					cell.Align = CellAlignment.AlignRight;

					// The total cell is not computed from the node cells. It shows the own model's
					// summed activity under its own stream ID, and stays empty if that key is
					// missing.
					MultipleIntegerKey mKey2 = new MultipleIntegerKey(2);
					mKey2.SetValue(0, aStrmIdnt.ID);
					mKey2.SetValue(1, yfld);
					if(myStreamActivity.ContainsKey(mKey2))
					{
						ActivityValue actValue = (ActivityValue)myStreamActivity[mKey2];
						cell.Text = (((double)(actValue.Activity*1000))).ToString("N", nf0);
					}
				}
				
				return tableDataList;
			}
		}

	}
}
