/*
 * Builds the downstream material purchase report for a node, one table per period, from purchase
 * stream rows filtered for that node and period. Each stream that has group and node fields
 * becomes a detail row. A contiguous run of streams with the same group number is closed by a
 * group summary row, and the last stream adds a grand total row. Flow sums count only streams in
 * the period's common unit, and other streams are marked with "*". Every stream also feeds the
 * period's LiquidTotal in periodLiqInpTot. For multi-plant models a transfer table is appended per
 * period, with a feedstock total that combines purchases and transfers.
 */
using System;
using System.Data;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// Returns the tables in period order, with a purchase table followed by a transfer table
		/// for multi-plant, non-global builds. A purchase table that holds only its header row is
		/// dropped from the list. dataSrcRefList must hold the group, unit-of-measure, transfer,
		/// stream and stream-quality sources at indexes 0, 1, 2, 3 and 5.
		/// </summary>
		protected TableDataList GetDownMatPurchaseTables(IPimsTableReport pimsReport, int nodeID, bool forGlobal)
		{
			// The lock serializes builds on one instance, because each build replaces LiquidTotal
			// entries in periodLiqInpTot, which the rest of the class shares.
			lock(this)
			{
				// Settings are read from the node itself when it is a model, otherwise from the
				// solution's global model.
				bool isModel = solutionInfo.IsModelID(solutionID, nodeID);
				int modelID;
				if (!isModel)
					modelID = solutionInfo.GetGlobalModelID(solutionID);
				else
					modelID = nodeID;

				// When ZeroPSSectionOn is 1, detail rows with zero flow are removed after being
				// built, and so are summary or total rows whose flow and weight are both zero.
				int ZeroPSSectionOn = solutionInfo.GetIntegerSetting(solutionID, caseID,  modelID, "ZeroPSSectionOn");
				// VTW multiplies a stream's SPG quality value to give a volume-to-weight factor
				// when the unit source returns zero for that stream.
				double VTW = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "VTW");
				string money = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");				
				string time = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				string vol = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string wgt = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");
				double mScale = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "MSCALE");
				string mScaleText = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MSCALETEXT");
				// mScale multiplies every stream cost; at 1 the cost column header reads
				// money/time instead of the scale text.
				if (mScale == 1)
					mScaleText = money; //mScale off == 1 so mScaleText should be set to money

				// The ten headers fix the column order that every detail, summary and total row
				// follows by adding exactly ten cells in turn: text, description, unit, flow,
				// minimum, maximum, price, cost, marginal value, weight.
				string[] columns = new string[] { 
					GetResourceString("Feedstock Purchases"),
					GetResourceString("Feedstock Purchases"),
					GetResourceString("Units"),
					GetResourceString("Units") + "/" + time,
					GetResourceString("Minimum"),
					GetResourceString("Maximum"),
					money + "/" + GetResourceString("Unit"),
					mScaleText + "/" + time,
					GetResourceString("Marg Val"),
					GetResourceString("Weight")};
				
				// One alignment per header, so this array must stay the same length as columns.
				CellAlignment[] aligns = new CellAlignment[] {
										   CellAlignment.AlignLeft,
										   CellAlignment.AlignLeft,
										   CellAlignment.AlignLeft,
										   CellAlignment.AlignRight,
										   CellAlignment.AlignRight,
										   CellAlignment.AlignRight,
										   CellAlignment.AlignRight,
										   CellAlignment.AlignRight,
										   CellAlignment.AlignRight,
										   CellAlignment.AlignRight};

				// Both formats are clones, so changing their decimal digits leaves the report's
				// own format untouched.
				System.Globalization.NumberFormatInfo nfi = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				// Most amounts are shown times 1000 with no decimals, so a flow of 1.2345 prints
				// as 1235, grouped by the report's separator; prices and marginal values keep
				// three decimals.
				nfi.NumberDecimalDigits = 0;
				
				System.Globalization.NumberFormatInfo nfi_flow = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nfi_flow.NumberDecimalDigits = 3;

				// A non-periodic solution gets titles without period text, but the loop still runs
				// once per period count.
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				int nPeriod = solutionInfo.PeriodNumber(solutionID, caseID);

				string title;
				string groupTitle;
				string unit = "";
				TocItem anchor = null;
				TableDataList tableDataList = new TableDataList();
				TableData tableData;
				TableRow tableRow;
				TableCell tableCell;
				GroupDataSrc gDataSrc = (GroupDataSrc) dataSrcRefList[0];
				UnitOfMeasureInfo umDataSrc = (UnitOfMeasureInfo) dataSrcRefList[1];
				TransferDataSrc trDataSrc = (TransferDataSrc) dataSrcRefList[2];
				StreamDataSrc sDataSrc = (StreamDataSrc) dataSrcRefList[3];
				StreamQualityDataSrc sQDataSrc = (StreamQualityDataSrc) dataSrcRefList[5];
				DataRow[] streams=null;
				DataRow drNodeGroupPurchase;
				System.Collections.Hashtable htPeriodGroupP;

				// This is the model-level unit for factor 0; a weight stream whose own factor-0
				// unit differs from it has its weight converted with GetSTDCONV.
				string smallestUOM = umDataSrc.GetUOM(modelID, 0);

				// Each pass builds an independent table, and all group and grand totals are
				// declared inside the loop, so they start at zero for every period.
				for (int pN = 0; pN < nPeriod; pN++)
				{
					if (!forGlobal)
					{
						if (isPeriodic)
						{
							title = GetResourceString("Material Purchases") + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, pN);
						}
						else
						{
							title = GetResourceString("Material Purchases");
						}
					}
					else
					{
						title = GetResourceString("Global Purchases");
					}

					// The three leading columns start at positions 2, 7 and 34, then seven numeric
					// columns 11 wide follow every 12 characters, so the weight column starts at
					// 45 + 6*12 = 117.
					FixPositionColumnSpec[] columnSpec = new FixPositionColumnSpec[10];
					columnSpec[0] = new FixPositionColumnSpec(2, 4);
					columnSpec[1] = new FixPositionColumnSpec(7, 26);
					columnSpec[2] = new FixPositionColumnSpec(34, 10);					

					int startAt = 45;
					for (int i=0; i<7; i++)
					{
						columnSpec[3+i] = new FixPositionColumnSpec(startAt + i*12, 11);
					}

					tableData = pimsReport.CreateTableData(columnSpec);
					tableDataList.AddExistedTable(tableData);

					tableData.Title = title;
					groupTitle = title;
					// Only the first period's table gets a table-of-contents anchor, which records
					// the page it starts on.
					if (pN == 0)
					{
						anchor = new TocItem();
						if (!forGlobal)
						{
							anchor.AnchorName = ("Material_Purchases");
							anchor.TextName = GetResourceString("Material Purchases");
						}
						else
						{
							anchor.AnchorName = "Global_Purchases";
							anchor.TextName = GetResourceString("Global Purchases");
						}
						anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
						tableData.Anchor = anchor;
					}

					tableRow = (TableRow) tableData.AddRow();
					tableRow.AsHead = true;
					tableRow.AddHeads(columns, aligns, true);

					// periodIDs and periodLiqInpTot come from the containing class. Each build
					// starts the period's totals afresh.
					int periodID = periodIDs[pN];

					LiquidTotal liqTot = new LiquidTotal();
					periodLiqInpTot[periodID] = liqTot;

					// In these rows, column 11 is the group number, 12 the text of the first cell,
					// 13 the description, 4 the stream ID, 5 the flow, 6 the unit factor, 7 the
					// price, 8 and 9 the limits, 10 the marginal value, and 14 a multiplier used
					// only in the liquid total.
					streams = DoNodeFiltering("PrPurchase", nodeID, "PeriodID=" + periodID);

					// The p_ sums belong to the current group and are reset after its summary row,
					// while the gt_ sums collect across groups for the period's grand total.
					int currentGroup = -1, nextGroup = -1;	
					double totalPrice = 0;
					int factor1 = 1;
					double vtw = 1;
					// stringValue becomes the period's common unit: the unit of the first non-gas
					// stream that matches the VOL or WGT setting for its factor. It is not reset
					// between groups.
					string stringValue = "";
					string unit1 = "";
					string unit2 = "";
					double displayedMScale = 1;
					double p_totalPrice = 0;
					double p_totalPriceM = 0;
					double p_totalFlow = 0;
					double p_totalFlowM = 0;
					double p_totalWgt=0;
					bool p_hasPriceNull = false;
					bool p_hasPriceMNull = false;
					bool p_hasFlowNull = false;
					bool p_hasWgtNull = false;
					double gt_totalPrice = 0;
					double gt_totalPriceM = 0;
					double gt_totalFlow = 0;
					bool gt_hasPriceNull = false;
					bool gt_hasPriceMNull = false;
					bool gt_hasFlowNull = false;
					bool gt_needComment=false;
					DataRow iStream = null;
					DataRow subNodeStream = null;

					for (int i=0; i<streams.Length; i++)
					{
						iStream = streams[i];
						// displayedMScale stays 1 unless a weight stream is converted below, and
						// the liquid total at the end of this pass reuses it.
						displayedMScale = 1;
						// Streams lacking a group or node get no row, but their unit factor and
						// volume-to-weight factor are still worked out here so they count in the
						// liquid total.
						if (iStream.IsNull(11) || iStream.IsNull(12))
						{
							// Column 6 is a short, and it picks volume (1) or weight for the
							// liquid total.
							factor1 = iStream.IsNull(6) ? 1 : (short) iStream[6];
							vtw = iStream.IsNull(5) ? 1 : umDataSrc.GetVTW(nodeID, periodID, (int) iStream[4]);
							double spgValue = 0, pSpgValue = 0;
							bool spgNull = false, pSpgNull = false;
							if (vtw == 0 && sQDataSrc.GetQualityValue(nodeID, (int) iStream[4], sQDataSrc.GetSPGID(), periodID, ref spgValue, ref spgNull, ref pSpgValue, ref pSpgNull) && !spgNull)
								vtw = VTW * spgValue;
						}
						if (!iStream.IsNull(11) && !iStream.IsNull(12))
						{
							tableRow = tableData.AddRow();

							tableCell = tableRow.AddCell();
							tableCell.Bold = true;
							tableCell.Align = CellAlignment.AlignLeft;
							if (!iStream.IsNull(12))
								tableCell.Text = (string) iStream[12];

							tableCell = tableRow.AddCell();
							tableCell.Bold = true;
							tableCell.Align = CellAlignment.AlignLeft;
							if (!iStream.IsNull(13))
								tableCell.Text = (string) iStream[13];

							tableCell = tableRow.AddCell();
							tableCell.Bold = true;
							tableCell.Align = CellAlignment.AlignLeft;

							string str;
							factor1 = 1;
							int streamID = (int) iStream[4];
							bool showTotal = true;
							// A stream with no unit factor is marked and kept out of the group
							// flow total.
							if (!iStream.IsNull(6))
							{
								factor1 = (short) iStream[6];
								unit = umDataSrc.GetUOM(nodeID, streamID, factor1);
								tableCell.Text = unit;
								unit1 = umDataSrc.GetUOM(nodeID, streamID, 0);
								if (factor1 == 1)
								{
									str = vol;
								}
								else
								{
									str = wgt;
								}
								// Once stringValue is set, it stays fixed for the rest of the
								// period.
								if (stringValue == "" && !sDataSrc.IsStreamGas(nodeID, streamID) && unit.Equals(str))
								{
									stringValue = unit;
								}

								// Gas streams, or streams in another unit, are left out of the
								// group flow. unit2 records the first such unit in the group, and
								// a later stream in a different unit with positive flow sets
								// gt_needComment, which forces the group's alternate flow sum to
								// show as 0.
								if (unit != stringValue || sDataSrc.IsStreamGas(nodeID, streamID))
								{
									if (unit2 == "")
										unit2 = unit;

									if (!unit2.Equals(unit) && !iStream.IsNull(5) && (double) iStream[5] > 0)
										gt_needComment = true;

									tableCell.FlagText = "*";
									tableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
									showTotal = false;
								}
							}
							else
							{
								tableCell.FlagText = "*";
								tableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
								showTotal = false;
							}

							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;						
							// vtw is reset for each stream and stays 1 when the flow is null.
							vtw = 1;
							p_totalFlow = 0;
							// Flow goes to p_totalPrice when it is in the common unit, or to
							// p_totalFlowM when it matches unit2. Flows of 2 (common unit) and 3
							// (unit2) give sums of 2 and 3.
							if (!iStream.IsNull(5))
							{
								totalPrice = (double) iStream[5];
								p_totalFlow = totalPrice;
								if (showTotal == true)
								{
									p_totalPrice = p_totalPrice + totalPrice;
								}
								else
								{
									if (unit == unit2)
									{
										p_totalFlowM = p_totalFlowM + totalPrice;
									}
								}
								vtw = umDataSrc.GetVTW(nodeID, periodID, streamID);
								// A zero factor from the unit source falls back to VTW times the
								// stream's SPG quality value, but only if that value is present.
								if (vtw == 0) //try to get VTW from the patch
								{
									bool isNull = false; bool pisNull = false;
									double qvalue = 0; double pqvalue = 0;
									if (sQDataSrc.GetQualityValue(nodeID, streamID, sQDataSrc.GetSPGID(), periodID, ref qvalue, ref isNull, ref pqvalue, ref pisNull))
									{
										if (!isNull)
											vtw = VTW * qvalue;
									}
								}
								tableCell.Text = (totalPrice*1000).ToString("N", nfi);
							}
							else
							{
								p_hasFlowNull = true;
							}

							tableCell = tableRow.AddCell();
							
							tableCell.Align = CellAlignment.AlignRight;
							if (!iStream.IsNull(8))
							{
								totalPrice = (double) iStream[8];
								tableCell.Text = (totalPrice*1000).ToString("N", nfi);
							}

							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if (!iStream.IsNull(9))
							{
								totalPrice = (double) iStream[9];
								tableCell.Text = (totalPrice*1000).ToString("N", nfi);
							}

							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if (!iStream.IsNull(7))
							{
								totalPrice = (double) iStream[7];
								tableCell.Text = totalPrice.ToString("F", nfi_flow);
							}

							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							// Cost is flow times price times mScale, so 2 × 40 × 0.001 = 0.08 is
							// displayed as 80.
							if (!iStream.IsNull(5) && !iStream.IsNull(7))
							{
								totalPrice = (double) iStream[5] * (double) iStream[7] * mScale;
								p_totalPriceM = p_totalPriceM + totalPrice;
								tableCell.Text = (totalPrice*1000).ToString("N", nfi);
							}
							else
							{
								p_hasPriceMNull = true;
							}

							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if (!iStream.IsNull(10))
							{
								totalPrice = (double) iStream[10];
								if (totalPrice != 0.0)
									tableCell.Text = totalPrice.ToString("F", nfi_flow);
							}

							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							// Volume streams weigh flow times vtw. Weight streams are converted
							// with GetSTDCONV only when their factor-0 unit differs from the
							// model's smallest unit; otherwise the flow is taken as the weight.
							if (!iStream.IsNull(5) && !iStream.IsNull(6))
							{
								if (factor1 == 1) //Volume
								{
									tableCell.Text = (p_totalFlow*vtw * 1000).ToString("N", nfi);
									p_totalWgt = p_totalWgt + (p_totalFlow*vtw);
								}
								else
								{
									if (smallestUOM != unit1)
									{
										// The conversion factor is kept in displayedMScale so the
										// liquid total below weighs this stream the same way.
										displayedMScale = umDataSrc.GetSTDCONV(modelID, streamID, 0);
										tableCell.Text = ((p_totalFlow*displayedMScale) * 1000).ToString("N", nfi);
										p_totalWgt = p_totalWgt + (p_totalFlow*displayedMScale);
									}
									else
									{
										tableCell.Text = (p_totalFlow * 1000).ToString("N", nfi);
										p_totalWgt = p_totalWgt + p_totalFlow;
									}
								}
							}
							else
							{
								p_hasWgtNull = true;
							}

							// The removal comes after this stream's sums and null flags were
							// updated, and it must run before any other row is added, since it
							// drops the last row.
							if (ZeroPSSectionOn == 1 && p_totalFlow == 0.0)
							{		
								tableData.RemoveRow(tableData.Count - 1);			
							}
							else
							{
								// p_hasPriceNull is set when a kept stream is in the common unit;
								// the summary row then shows p_totalPrice rather than the marked
								// p_totalFlowM.
								if (unit == stringValue)
								{
									p_hasPriceNull = true;
								}
							}
							// A group is a contiguous run of one group number, and a following
							// stream with no group number counts as the same group.
							currentGroup =(short) iStream[11];
							if (i < streams.Length-1)
							{
								subNodeStream = streams[i + 1];
								if (subNodeStream.IsNull(11))
									nextGroup = currentGroup;
								else
									nextGroup = (short) subNodeStream[11];
							}

							// The summary row for the group that ends here also adds its cells in
							// header order.
							if (i == streams.Length-1 || nextGroup != currentGroup) //Show summmary row
							{
								tableRow = tableData.AddRow();
								tableRow.Bold = true;
								tableCell = tableRow.AddCell(); // first blank cell

								tableCell = tableRow.AddCell();						
								tableCell.Align = CellAlignment.AlignLeft;
								tableCell.Text = gDataSrc.GetGroupDescription(nodeID, currentGroup);

								tableCell = tableRow.AddCell();

								tableCell = tableRow.AddCell();						
								tableCell.Align = CellAlignment.AlignRight;
								if(p_hasFlowNull == false)
								{
									if (p_hasPriceNull == true)
									{
										tableCell.Text = (p_totalPrice*1000).ToString("N", nfi);
									}
									else
									{
										// With more than one other unit in the group, the
										// alternate sum is shown as 0, still marked with "*".
										if (gt_needComment)//purchases in different units
											p_totalFlowM = 0;

										tableCell.Text = (p_totalFlowM*1000).ToString("N", nfi);
										tableCell.FlagText = "*";
										tableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
									}
								}

								tableCell = tableRow.AddCell();						
								tableCell.Align = CellAlignment.AlignRight;

								drNodeGroupPurchase = null;

								// The group's minimum and maximum come from nodeGroupPurchases,
								// keyed by node, then group ID, then period ID. If any key is
								// missing, both cells and the marginal value cell stay empty.
								if (nodeGroupPurchases.ContainsKey(nodeID))
								{
									htPeriodGroupP = (System.Collections.Hashtable) nodeGroupPurchases[nodeID];
									
									int gID = gDataSrc.GetGroupID(nodeID, currentGroup);
									if (htPeriodGroupP.ContainsKey(gID))
									{
										System.Collections.Hashtable htGroupPeriodPAct = (System.Collections.Hashtable) htPeriodGroupP[gID];
										if (htGroupPeriodPAct.ContainsKey(periodID))
										{
											drNodeGroupPurchase = (DataRow) htGroupPeriodPAct[periodID];
											if (!drNodeGroupPurchase.IsNull(5))
											{
												tableCell.Text = ((double)drNodeGroupPurchase[5] * 1000).ToString("N", nfi);
											}
										}
									}
								}

								tableCell = tableRow.AddCell();						
								tableCell.Align = CellAlignment.AlignRight;

								if (drNodeGroupPurchase != null && !drNodeGroupPurchase.IsNull(6))
								{
									tableCell.Text = ((double)drNodeGroupPurchase[6]*1000).ToString("N", nfi);
								}

								tableCell = tableRow.AddCell();	
						
								tableCell = tableRow.AddCell();						
								tableCell.Align = CellAlignment.AlignRight;
								if (p_hasPriceMNull == false)
								{
									tableCell.Text = (p_totalPriceM*1000).ToString("N", nfi);
								}
						
								tableCell = tableRow.AddCell();						
								tableCell.Align = CellAlignment.AlignRight;

								if (drNodeGroupPurchase!=null && !drNodeGroupPurchase.IsNull(7) && (double)drNodeGroupPurchase[7]!=0.0)
								{
									tableCell.Text = ((double)drNodeGroupPurchase[7]).ToString("F", nfi_flow);
								}
						
								tableCell = tableRow.AddCell();						
								tableCell.Align = CellAlignment.AlignRight;
								if (p_hasWgtNull == false)
								{
									tableCell.Text = (p_totalWgt*1000).ToString("N", nfi);
								}
						
								bool addRow = true;
								// An all-zero group drops its summary row and skips the spacer row
								// below it.
								if (ZeroPSSectionOn == 1 && p_totalPrice == 0 && p_totalWgt == 0)
								{ 
									addRow = false;
									tableData.RemoveRow(tableData.Count - 1);
								}

								// A null anywhere in a group blocks the matching grand total;
								// otherwise the group sum is added, so groups with flows 5 and 7
								// give 12.
								if (p_hasFlowNull)
									gt_hasPriceNull = true;
								else
									gt_totalPrice = gt_totalPrice + p_totalPrice;

								if (p_hasPriceMNull)
									gt_hasPriceMNull = true;
								else
									gt_totalPriceM += p_totalPriceM;

								if (p_hasWgtNull)
									gt_hasFlowNull = true;
								else
									gt_totalFlow = gt_totalFlow + p_totalWgt;

								//reset for next group
								p_totalPrice = 0;
								p_totalPriceM = 0;
								p_totalFlowM = 0;
								p_totalWgt = 0;
								p_hasPriceNull = false;
								p_hasFlowNull = false;
								p_hasPriceMNull = false;
								p_hasWgtNull = false;
								gt_needComment = false;
								// unit2 is reset for each group, while stringValue is kept for the
								// whole period.
								unit2 = "";

								if (addRow == true)
								{
									tableRow = tableData.AddRow(); //empty row
									tableCell = tableRow.AddCell();
									tableCell.Span = columns.Length;								
								}

								// The grand total fills only the flow, cost and weight columns,
								// using the same cell positions as the headers.
								if (i == streams.Length-1)//All streams done for this material purchase
								{
									tableRow = tableData.AddRow();
									tableRow.Bold = true;
									tableCell = tableRow.AddCell(); // first blank cell
									tableCell = tableRow.AddCell();
									tableCell.Text = "Total Purchases";
									tableCell.Align = CellAlignment.AlignLeft;

									tableCell = tableRow.AddCell();						
									tableCell = tableRow.AddCell();
									if (!gt_hasPriceNull)
									{
										tableCell.Align = CellAlignment.AlignRight;
										tableCell.Text = (gt_totalPrice*1000).ToString("N", nfi);
									}

									tableCell = tableRow.AddCell();
									tableCell = tableRow.AddCell();
									tableCell = tableRow.AddCell();
									tableCell = tableRow.AddCell();
									if (!gt_hasPriceMNull)
									{
										tableCell.Align = CellAlignment.AlignRight;
										tableCell.Text = (gt_totalPriceM*1000).ToString("N", nfi);
									}

									tableCell = tableRow.AddCell();
									tableCell = tableRow.AddCell();
									if (!gt_hasFlowNull)
									{
										tableCell.Align = CellAlignment.AlignRight;
										tableCell.Text = (gt_totalFlow*1000).ToString("N", nfi);
									}

									if (ZeroPSSectionOn == 1 && gt_totalPrice == 0 && gt_totalFlow == 0)
									{ 
										tableData.RemoveRow(tableData.Count - 1);
									}
								}
							}
						} //ignore streams with group/node null

						//add LiquidTotal irregardless
						if (!iStream.IsNull(5) && !iStream.IsNull(14) && vtw != 0.0)
						{
							// Every stream with flow, column 14 and a non-zero vtw adds to the
							// liquid total, grouped or not. For a volume stream with flow 2,
							// column 14 at 0.5 and vtw 0.8, the volume grows by 1.0 and the weight
							// by 1.6. The vtw check keeps the weight-stream division away from
							// zero.
							if (factor1 == 1)
							{
								liqTot.VolumeBaseTotal = liqTot.VolumeBaseTotal + (double)iStream[5] * (double)iStream[14];
								liqTot.WeightBaseTotal = liqTot.WeightBaseTotal + (double)iStream[5] * vtw;
							}
							else
							{
								// A weight stream with the same numbers adds 2 × 0.5 / 0.8 = 1.25
								// to the volume, and its flow times displayedMScale to the weight.
								liqTot.VolumeBaseTotal = liqTot.VolumeBaseTotal + (double)iStream[5] * (double)iStream[14] / vtw;
								liqTot.WeightBaseTotal = liqTot.WeightBaseTotal + (double)iStream[5] * displayedMScale;
							}
						}
					} //for each stream

					// A table with rows beyond its header gets a "!" note about the money scale
					// whenever mScale is not 1.
					if (tableData.Count > 1 && mScale != 1)
					{
						string mscaleFactor = resManager.GetString("IDS_MSCALE_FACTOR");
						string mNote = GetResourceString("Note:") + " " + mscaleFactor;
						tableData.AddNote("!", mNote);
						tableData.AddActiveFlag("!");
					}

					
					//Check to see if we need to hide pages-- this should remove the page since there is not need for it
					bool hidePage = false;
					anchor = null;
					// A table holding only its header row is removed from the list, but its anchor
					// is kept so the following transfer table can take over its title and link
					// target.
					if (tableData.Count == 1 && tableDataList.Count > 0)
					{
						anchor = (TocItem) tableData.Anchor;

						//Remove the page so that the linked feed tables dont"t 
						//get confused on where they need to link to
						tableDataList.RemoveTable(tableDataList.Count - 1);
						hidePage = true;
					}


					// Multi-plant models add this period's transfer table, except in the global
					// view.
					if (solutionInfo.GetModelType(solutionID) == ModelType.MultiPlant || solutionInfo.GetModelType(solutionID) == ModelType.MultiPeriodPlant)
					{
                        if (forGlobal == false)
                        {
							tableData = trDataSrc.GetDownPurchSaleTransferTableData(pimsReport, periodID, nodeID, false);
							if (!hidePage)
							{
								// When the purchase table stays, the transfer table continues on
								// the same page.
								tableData.StartNewPage = false;
							}
							else
							{
								tableData.Title = groupTitle;
								tableData.Anchor = anchor;
							}
							tableDataList.AddExistedTable(tableData);

							tableRow = tableData.AddRow();
							tableRow.Bold = true;							
							tableRow.AddCell(); // first blank cell
							tableCell = tableRow.AddCell();
							tableCell.Text = "Total Feedstocks";
							tableCell.Align = CellAlignment.AlignLeft;

							tableRow.AddCell();						
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;

							// Transfer activity joins the feedstock flow total only when its unit
							// equals the period's common unit; otherwise the purchase total is
							// shown alone with a "+" note. The cell stays empty if the purchase
							// total had a null or the transfer total is marked bad.
							if (!gt_hasPriceNull && !trDataSrc.IsLastTotalTransferActivityBad)
							{
								if (trDataSrc.GetTotalTransferActivityUOM.Equals(stringValue))
									gt_totalPrice += trDataSrc.GetLastTotalTransferActivity;
								else
								{
									tableCell.FlagText = "+";
									tableData.AddNote("+", "IDS_TOTAL_DOESNOT_INCLUDE_TRANSFERS");
								}
								tableCell.Text = (gt_totalPrice*1000).ToString("N", nfi);
							}

							tableRow.AddCell();
							tableRow.AddCell();
							tableRow.AddCell();

							tableCell = tableRow.AddCell();						
							tableCell.Align = CellAlignment.AlignRight;
							// Transfer cost and weight are added without a unit check, each only
							// when neither side is null or bad.
							if (!gt_hasPriceMNull && !trDataSrc.IsLastTotalTransferDollarBad)
							{
								gt_totalPriceM = gt_totalPriceM + trDataSrc.GetLastTotalTransferDollar;
								tableCell.Text = (gt_totalPriceM*1000).ToString("N", nfi);
							}
						
							tableRow.AddCell();

							tableCell = tableRow.AddCell();						
							tableCell.Align = CellAlignment.AlignRight;
							if (!gt_hasFlowNull && !trDataSrc.IsLastTotalTransferWeightBad)
							{
								gt_totalFlow = gt_totalFlow + trDataSrc.GetLastTotalTransferWeight;
								tableCell.Text = (gt_totalFlow*1000).ToString("N", nfi);
							}
						}
					}
				} // pN

				// The list holds the surviving tables in period order.
				return tableDataList;
			}
		}
	}
}
