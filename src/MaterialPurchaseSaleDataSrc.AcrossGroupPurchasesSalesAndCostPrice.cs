/*
 * Builds period-across report tables for group purchases and sales, and for feedstock cost and
 * product price. Both methods hold a lock on the instance while they read its shared fields
 * (solutionID, caseID, periodIDs, dataSrcRefList) and settings from solutionInfo. Each method
 * first lays out fixed-position columns and a titled, anchored header row. It then filters source
 * rows with DoNodeFiltering and indexes them into nested Hashtables keyed by stream or group and
 * by period. Finally it walks those indexes in first-seen order to emit rows. A table that ends
 * with only its header row is returned as an empty TableDataList.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.Globalization;
using System.Collections;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		// 1. Check if there is purchase or sale data
		// 2. If so, set the period ID array, and dataSrcRefList (array), and columnWidthpct (string)
		protected TableDataList GetAcrossGrpPurchaseSaleTables(IPimsTableReport pimsReport, int nodeID, AcrossReportType acrossReportType, bool forSale, bool forGlobal)
		{
			// The lock serializes calls on this instance, so the shared fields used below
			// (solutionID, caseID, periodIDs, dataSrcRefList, columnWidthPct) are read
			// consistently for the whole table build.
			lock (this)
			{
				int modelID;
				// nodeIDIsModel is true when IsModelID returns false for nodeID. In that case the
				// settings below are read from the global model; otherwise they are read from
				// nodeID itself.
				bool nodeIDIsModel = !solutionInfo.IsModelID(solutionID, nodeID);

				// if nodedID is not ModelID, get the global model, which is the first node in the tree
				if (nodeIDIsModel)
				{
					modelID = solutionInfo.GetGlobalModelID(solutionID);
				}
				else 
				{
					modelID = nodeID; //will get settings related to nodeID
				}

				// All settings are read against modelID, not nodeID. A zeroPSSectionOn value of 1
				// later drops member rows whose summed quantity is zero.
				int zeroPSSectionOn = solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "ZeroPSSectionOn");
				string costUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
				string timeUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				double scaleFactor = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "MSCALE");
				string scaleTxt = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MSCALETEXT");
				// With a scale factor of exactly 1.0 the money amounts are unscaled, so the
				// dollar-rate titles use the plain money unit instead of the scale text.
				if (scaleFactor == 1.0)
				{
					scaleTxt = costUnit;
				}
			
				// The report's number format is cloned so that setting zero decimal digits affects
				// only this table; every quantity below is formatted with "N" and no decimals.
				NumberFormatInfo defFmt = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				defFmt.NumberDecimalDigits = 0;

				// periods sizes every per-period array and column set below. With zero periods
				// only the fixed columns and the last column remain.
				int periods = solutionInfo.PeriodNumber(solutionID, caseID);
				string titleText = "";

				TocItem toc;
				TableData rateTableData;
				TableRow row;
				TableCell cell;
	
				TableDataList tableDataList = new TableDataList();

				// Column layout is name, description, units, one column per period, and a final
				// average or total column, giving 4+periods specs; the numbers read as start and
				// width with one position between columns. Example with 3 periods: period columns
				// start at 54, 66 and 78, and the last column starts at 90.
				FixPositionColumnSpec [] columnSpec = new FixPositionColumnSpec[4+periods];  //4 constant columns
				columnSpec[0] = new FixPositionColumnSpec(1, 4);
				columnSpec[1] = new FixPositionColumnSpec(6, 36);
				columnSpec[2] = new FixPositionColumnSpec(43, 10);
				int basicLength = 54;  

				for (int i = 0; i<periods; ++i)
				{
					columnSpec[3+i] = new FixPositionColumnSpec(basicLength + i*12, 11);
				}
				columnSpec[3+periods] = new FixPositionColumnSpec(basicLength + periods*12, 11); //for last column

				// The table is added to the list before it is filled; the check near the end
				// clears the list if nothing but the header row was added.
				rateTableData = pimsReport.CreateTableData(columnSpec);
				tableDataList.AddExistedTable(rateTableData);

				// Only the purchase titles for Rate and PeriodTotal vary with forGlobal; sale
				// titles and dollar titles ignore it. A report type outside the four handled here
				// leaves the title empty.
				if (!forSale)
				{
					if (acrossReportType == AcrossReportType.Rate)
					{
						if (forGlobal)
						{
                            titleText = GetResourceString("Global Group Purchases") + " -- " + GetResourceString("Units") + "/" + timeUnit;
						}
						else
						{
                            titleText = GetResourceString("Group Purchases") + " -- " + GetResourceString("Units") + "/" + timeUnit;
						}
					}
					else if (acrossReportType == AcrossReportType.PeriodTotal)
					{
						if (forGlobal)
						{
							titleText = GetResourceString("Global Group Purchases") + " -- " + GetResourceString("Period Totals");
						}
						else
						{
							titleText = GetResourceString("Group Purchases") + " -- " + GetResourceString("Period Totals");
						}
					}
					else if (acrossReportType == AcrossReportType.DollarRate)
					{
						titleText = GetResourceString("Group Purchases") + " -- " + scaleTxt + "/" +  timeUnit;
					}
					else if (acrossReportType == AcrossReportType.DollarTotal)
					{
						titleText = GetResourceString("Group Purchases") + " -- " + GetResourceString("Totals");   
					}
				}
				else
				{
					if (acrossReportType == AcrossReportType.Rate)
					{
						titleText = GetResourceString("Group Sales") + " -- " + GetResourceString("Units") + "/" + timeUnit;
					}
					else if (acrossReportType == AcrossReportType.PeriodTotal)
					{
						titleText = GetResourceString("Group Sales") + " -- " + GetResourceString("Period Totals");
					}
					else if (acrossReportType == AcrossReportType.DollarRate)
					{
						titleText = GetResourceString("Group Sales") + " -- " + scaleTxt + "/" +  timeUnit;
					}
					else if (acrossReportType == AcrossReportType.DollarTotal)
					{
						titleText = GetResourceString("Group Sales") + " -- " + GetResourceString("Totals");  
					}
				}

				rateTableData.Title = titleText;

				// The anchor name pairs purchase or sale with the report type, so each of the
				// eight tables gets its own table-of-contents target; the page number is taken at
				// the moment the table is built.
				toc = new TocItem();
				toc.TextName = titleText;
				if (!forSale)
				{
					if (acrossReportType == AcrossReportType.Rate)
					{
						toc.AnchorName = "Group_Purchases_Rate";
					}
					else if (acrossReportType == AcrossReportType.PeriodTotal)
					{
						toc.AnchorName = "Group_Purchases_PeriodTotal";
					}
					else if (acrossReportType == AcrossReportType.DollarRate)
					{
						toc.AnchorName = "Group_Purchases_DollarRate";
					}
					else if (acrossReportType == AcrossReportType.DollarTotal)
					{
						toc.AnchorName = "Group_Purchases_DollarTotal";
					}
				}
				else
				{
					if (acrossReportType == AcrossReportType.Rate)
					{
						toc.AnchorName = "Group_Sales_Rate";
					}
					else if (acrossReportType == AcrossReportType.PeriodTotal)
					{
						toc.AnchorName = "Group_Sales_PeriodTotal";
					}
					else if (acrossReportType == AcrossReportType.DollarRate)
					{
						toc.AnchorName = "Group_Sales_DollarRate";
					}
					else if (acrossReportType == AcrossReportType.DollarTotal)
					{
						toc.AnchorName = "Group_Sales_DollarTotal";
					}
				}

				toc.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage(); 
				rateTableData.Anchor = toc;

				// The first header cell spans two columns (name and description) and takes its
				// width from the columnWidthPct field.
				row = rateTableData.AddRow();
				row.AsHead = true;
				if (!forSale)
				{
                    
                    if(acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal)
                    {
                        row.AddCell(GetResourceString("Feedstock Purchases Cost"), CellAlignment.AlignLeft, 2, columnWidthPct); 
                    }
                    else
                    {
                        row.AddCell(GetResourceString("Feedstock Purchases"), CellAlignment.AlignLeft, 2, columnWidthPct);
                    }
                    
				}
				else
				{
                    if (acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal)
                    {
                        row.AddCell(GetResourceString("Product Sales Revenue"), CellAlignment.AlignLeft, 2, columnWidthPct);
                    }
                    else
                    {
                        row.AddCell(GetResourceString("Product Sales"), CellAlignment.AlignLeft, 2, columnWidthPct);
                    }
				}

                // firstSShift counts the leading columns before the periods: 2 for name and
                // description, or 3 when the Units column is present. It sizes the spacer row
                // between groups.
                int firstSShift = 2; //One shift for period columns
                if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
                {
                    row.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);
                    firstSShift += 1; //Plus 1 for a Units Column
                }

				// Period lengths are cached here because every total multiplies a daily figure by
				// its period's days. The sum of those days is the divisor for the day-weighted
				// average column.
				double accumulatedDays = 0;  //accumulated days for all periods in the case
				double[] periodDays = new double[periods]; //used to calculate daily quantity

				for (int i = 0; i<periods; ++i)
				{
					periodDays[i] = solutionInfo.PeriodDays(solutionID, caseID, i);
					accumulatedDays += periodDays[i];

					cell = row.AddCell(solutionInfo.PeriodDescription(solutionID, caseID, i), CellAlignment.AlignRight);
					// Total tables show each period's day count, truncated to an integer, as a
					// second header line under the period name.
					if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
					{
						cell.SecondRowText = ((int)periodDays[i]).ToString() + " " + timeUnit;
					}
				}

				// The last column is an average for rate tables and a total, labelled with the
				// summed days, for total tables.
				if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
				{
					row.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
				}
				else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
				{
					cell = row.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
					cell.SecondRowText = ((int)(accumulatedDays)).ToString() + " " + timeUnit;
				}
				else
				{
					cell = row.AddCell("", CellAlignment.AlignRight);
				}

				// These casts fix the layout of dataSrcRefList: index 1 must hold the
				// UnitOfMeasureInfo and index 3 the StreamDataSrc.
				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
				StreamDataSrc streamDataSrc = (StreamDataSrc)dataSrcRefList[3];
				DataRow [] dataRows; 
				string streamMemberTableName; 
				
				// Purchase and sale use parallel group and group-member tables;
				// streamMemberTableName is queried once for each group row below.
				if (!forSale)
				{
					dataRows = DoNodeFiltering("PrGroupPurchase", nodeID, null); 
					streamMemberTableName = "PrGroupMemberPurch";
				}
				else
				{
					dataRows = DoNodeFiltering("PrGroupSale", nodeID, null); 
					streamMemberTableName = "PrGroupMemberSale";
				}

				//hashtable used to build a most recent record list
				Hashtable groupTreeHashTable = new Hashtable(100);
				// Index shapes: groupTreeHashTable, declared just above, maps group ID to a
				// Hashtable of period ID to group row. memberTreeHashTable maps group ID to a
				// Hashtable of stream ID to a Hashtable of period ID to member row.
				// memberPeriodListHT maps group ID to an ArrayList of member StreamIdentity
				// objects in first-seen order.
				Hashtable memberTreeHashTable = new Hashtable(100);
				Hashtable groupPeriodListHT = new Hashtable(100);  //group ID as key, period list as entry
				Hashtable memberPeriodListHT = new Hashtable(100); //member ID as key

				//to store stream ID/name order
				ArrayList groupIdList = new ArrayList(100);

				//Only keep theone record with latest date for each period
				foreach (DataRow itemRow in dataRows)
				{
					// Group rows need column 2 (period), column 4 (group ID) and column 9 (name);
					// other rows are skipped. For each group and period only the first row met is
					// kept, so the order DoNodeFiltering returns decides which row wins among
					// duplicates.
					if (!itemRow.IsNull(2) && !itemRow.IsNull(4) && !itemRow.IsNull(9))  //period, stream, name
					{
						int periodID = (int)itemRow[2];
						int groupID = (int)itemRow[4];

						//construct a tree for group name and description
						Hashtable memberHT;
						// A group is added to groupIdList the first time it is seen, which fixes
						// the order of groups in the output.
						if (!groupTreeHashTable.ContainsKey(groupID))
						{
							memberHT = new Hashtable(50);
							groupTreeHashTable.Add(groupID, memberHT); 

							StreamIdentity groupIdent = new StreamIdentity();
							groupIdent.ID = groupID;
							groupIdent.Name = (string)itemRow[9];
							if (!itemRow.IsNull(8))
							{
								groupIdent.Description = (string)itemRow[8];
							}

							groupIdList.Add(groupIdent);
						}
						else
						{
							memberHT =  (Hashtable)groupTreeHashTable[groupID];
						}

						if (!memberHT.ContainsKey(periodID))
						{
							memberHT.Add(periodID, itemRow);
						}

						//construct a tree for member
						ArrayList memberList;
						Hashtable itemPeriodHT;
						// memberPeriodListHT and memberTreeHashTable are always created together
						// for a group, so a lookup of one by group ID can rely on the other
						// existing.
						if (!memberPeriodListHT.ContainsKey(groupID))
						{
							memberList = new ArrayList(100);
							memberPeriodListHT.Add(groupID, memberList);
							itemPeriodHT = new Hashtable(100);
							memberTreeHashTable.Add(groupID, itemPeriodHT);
						}
						else
						{
							memberList = (ArrayList)memberPeriodListHT[groupID];
							itemPeriodHT = (Hashtable)memberTreeHashTable[groupID];
						}

						// Members are fetched for each group row with a filter on GroupID and
						// GroupPeriodID, so a member's rows are stored under the group row's
						// period ID. A repeated group/period row repeats this query, but the
						// ContainsKey checks keep only the first member row.
						DataRow [] dataRows2 = DoNodeFiltering(streamMemberTableName, nodeID, "GroupID=" + groupID.ToString() + " AND GroupPeriodID=" + periodID.ToString());
						foreach (DataRow itemRow2 in dataRows2)
						{
							// Member rows need column 4 (stream ID) and column 11 (name). Column
							// 12 is the description, and column 6 is the VW basis ID used to pick
							// the unit of measure.
							if (!itemRow2.IsNull(4) && !itemRow2.IsNull(11))  //stream, name
							{
								int streamID = (int)itemRow2[4];
								Hashtable itemHT;
									
								if (!itemPeriodHT.ContainsKey(streamID))
								{
									itemHT = new Hashtable(50);
									itemPeriodHT.Add(streamID, itemHT);

									StreamIdentity itemIdent = new StreamIdentity();
									itemIdent.ID = streamID;
									itemIdent.Name = (string)itemRow2[11];
									if (!itemRow2.IsNull(12))
									{
										itemIdent.Description = (string)itemRow2[12];
									}
									if (!itemRow2.IsNull(6))
									{
										itemIdent.VWBasisID = (short)itemRow2[6];
									}

									memberList.Add(itemIdent);
								}
								else
								{
									itemHT = (Hashtable)itemPeriodHT[streamID];
								}

								if (!itemHT.ContainsKey(periodID))
								{
									itemHT.Add(periodID, itemRow2);
								}
							}
						}
					}
				}

				// In Rate and PeriodTotal tables, innerKeyUOM is set once from the first non-gas
				// member. It is not reset between groups, so it serves as the reference unit for
				// the whole table.
				string innerKeyUOM = "";
				
				// memberTotalQty holds per-period sums for the current group's included members;
				// each period slot is set back to zero when the group's total line is written.
				double[] memberTotalQty = new double[periods];
				for (int i = 0; i<periods; ++i)
				{
					memberTotalQty[i] = 0;
				}

				for (int i = 0; i<groupIdList.Count; ++i)
				{
					StreamIdentity groupIdent = (StreamIdentity)groupIdList[i];

					if (groupTreeHashTable.ContainsKey(groupIdent.ID))
					{
						Hashtable memberHT = (Hashtable)groupTreeHashTable[groupIdent.ID];

						// Each group after the first is preceded by a spacer row whose single cell
						// spans every column. For a Rate table with 3 periods that span is 3 + 1 +
						// 3 = 7.
						if (i > 0)
						{
							row = rateTableData.AddRow();
							cell = row.AddCell();
							cell.Span = firstSShift + 1 + periods;
						}

						if (memberPeriodListHT.ContainsKey(groupIdent.ID))
						{
							ArrayList memberList = (ArrayList)memberPeriodListHT[groupIdent.ID];
							Hashtable itemPeriodHT = (Hashtable)memberTreeHashTable[groupIdent.ID];

							foreach (StreamIdentity itemIdent in memberList)
							{
								row = rateTableData.AddRow();
								cell = row.AddCell();
                                cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = itemIdent.Name;

								cell = row.AddCell();
                                cell.Align = CellAlignment.AlignLeft;
								cell.Bold = true;
								cell.Text = itemIdent.Description;

                                // flagged marks whether this member's quantities go into the group
                                // totals. Only Rate and PeriodTotal tables can clear it, so dollar
                                // tables sum every member.
                                bool flagged = true;

                                if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
                                {
                                    cell = row.AddCell();
                                    cell.Align = CellAlignment.AlignLeft;
                                    cell.Bold = true;

    								// titleText is reused here to hold the member's unit of
    								// measure.
    								titleText = uomInfo.GetUOM(nodeID, itemIdent.ID, itemIdent.VWBasisID);
	    							cell.Text = titleText;

		    						if (innerKeyUOM == "" && !streamDataSrc.IsStreamGas(nodeID, itemIdent.ID))
			    					{
				    					innerKeyUOM = titleText;
					    			}

						    		// A member whose unit differs from the reference unit, or
						    		// which is a gas stream, gets a "*" flag and note and is left
						    		// out of the group totals.
						    		if (titleText != innerKeyUOM || streamDataSrc.IsStreamGas(nodeID, itemIdent.ID))
                                    {
                                        cell.FlagText = "*"; 
					    				rateTableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
					    				flagged = false;
                                    }
								}
					
                                // accumulatedMemberQty collects quantity times period days across
                                // the periods. anyPeroidsWithNoDays records whether a period
                                // without positive days carried data.
                                double accumulatedMemberQty = 0.0;
								bool anyPeroidsWithNoDays = false;

								Hashtable itemHT = (Hashtable)itemPeriodHT[itemIdent.ID];

						
								//one member has several periods, loop through a given periods
								for (int j = 0; j<periods; ++j)
								{
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									// periodIDs maps column position j to the period ID used as
									// the key in the indexes. A period with no member row leaves
									// its cell empty.
									int periodID = periodIDs[j];

									if (itemHT.ContainsKey(periodID))
									{
										DataRow groupRow = (DataRow)itemHT[periodID];
										double actualScale = 0;

										// Column 7 is the scale used for dollar amounts. When it
										// is null, actualScale stays 0, so a dollar-mode quantity
										// is 0 and its cell stays blank, although that 0 still
										// counts as data.
										if (!groupRow.IsNull(7))
											actualScale = (double)groupRow[7];

										if (!groupRow.IsNull(5))
										{
											double qty;

                                            // Unit tables use column 5 directly; dollar tables
                                            // multiply it by column 7 and by the MSCALE factor.
                                            if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal) //for unit/day and period total
                                            {
    	    									qty = (double)groupRow[5];
                                            }
                                            else //in dollar amount
                                            {
                                                qty = (double)groupRow[5] * actualScale *  scaleFactor;
                                            }

											if (flagged)
											{
												memberTotalQty[j] += qty;
											}

                                            // Displayed values are multiplied by 1000, and total
                                            // tables also multiply by the period's days. Example:
                                            // a value of 0.25 over 30 days shows as 250 in a rate
                                            // table and as 7,500 in a total table, with grouping
                                            // set by defFmt.
                                            if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
											{                                   
												if (acrossReportType == AcrossReportType.Rate || (!groupRow.IsNull(7) && acrossReportType == AcrossReportType.DollarRate)) 
                                                    cell.Text = (qty * 1000).ToString("N", defFmt); 
					    					} 
                                            else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
                                            {
                                                if (acrossReportType == AcrossReportType.PeriodTotal || (!groupRow.IsNull(7) && acrossReportType == AcrossReportType.DollarTotal)) 
                                                    cell.Text = (qty * periodDays[j] * 1000).ToString("N", defFmt); 
                                            }

                                            // Limit flags compare the member quantity exactly with
                                            // column 8 (lower) and column 9 (upper). If both
                                            // match, the upper-limit "<" replaces ">" on the cell,
                                            // and both notes are added.
                                            if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal) 
                                            {                                                   
										        if (!groupRow.IsNull(8) && qty == (double)groupRow[8])
										        {
											        cell.FlagText = ">"; 
											        rateTableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
										        }
                                                if (!groupRow.IsNull(9) && qty == (double)groupRow[9])
										        {
											        cell.FlagText = "<";      
											        rateTableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
										        }
                                            }                                                         

											// Only periods with positive days feed the row's
											// average or total. A data-bearing period without
											// positive days sets the flag that blanks the last
											// column.
											if (periodDays[j] > 0)
											{
												accumulatedMemberQty += qty * periodDays[j];
											}
											else
											{
												anyPeroidsWithNoDays = true;
											}
										}
									}
								}  //end of j loop, last j column: Totals

								// For rate tables the last column is the day-weighted average:
								// with 0.2 over 30 days and 0.3 over 31 days it is (6 + 9.3) / 61
								// × 1000 ≈ 251. The divisor covers every period in the case,
								// including periods where this member has no row. For total tables
								// it is the summed total times 1000.
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (!anyPeroidsWithNoDays)  //if a member's period has 0 days, cannot calculate global rate, just leave it empty
								{
                                    if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate) 
                                        
                                        cell.Text = ((double)(accumulatedMemberQty/accumulatedDays * 1000)).ToString("N", defFmt);
                                    else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal) 
                                        cell.Text = ((double)(accumulatedMemberQty * 1000)).ToString("N", defFmt);
								}

								// With zeroPSSectionOn equal to 1, the member row just built is
								// removed when its summed quantity is zero. Its quantities were
								// already added to memberTotalQty, so the group line is not
								// affected.
								if (zeroPSSectionOn == 1 && accumulatedMemberQty == 0.0)
								{
									rateTableData.RemoveRow(rateTableData.Count - 1);
								}
					
							}  //end of itemIdent loop
                        }  

						////now a group total line
						row = rateTableData.AddRow();
						// The group total line is bold and repeats the group name and description.
						// It adds an empty cell under Units when that column exists, so the period
						// cells line up.
						row.Bold = true;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Text = groupIdent.Name;

						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Text = groupIdent.Description;
						if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal) 
						{
							cell = row.AddCell();
						}
                        
						double accumulatedQty = 0;
						bool anyPeroidsWithNoDays2 = false;

						//now a total amount for the group
						for (int j = 0; j<periods; ++j)
						{
							// The group row for a period decides whether a cell is written. The
							// cell's value comes from memberTotalQty and is scaled the same way as
							// member cells.
							int periodID = periodIDs[j];
							if (memberHT.ContainsKey(periodID))
							{
								DataRow groupRow = (DataRow)memberHT[periodID];
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
                                if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate) 
    							    cell.Text = (memberTotalQty[j]*1000).ToString("N", defFmt);
                                else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal) 
                                    cell.Text = (memberTotalQty[j] * periodDays[j] * 1000).ToString("N", defFmt);

                                // Group limit flags compare the member sum exactly with column 5
                                // (lower) and column 6 (upper) of the group row, and they apply
                                // only to unit tables.
                                if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal) 
                                {

                                   if (!groupRow.IsNull(5) && memberTotalQty[j] == (double)groupRow[5])
								   {
									   cell.FlagText = ">";
									   rateTableData.AddNote(">", "IDS_AT_LOWER_LIMIT");  
								   }
								   if (!groupRow.IsNull(6) && memberTotalQty[j] == (double)groupRow[6])
								   {
									   cell.FlagText = "<";
									   rateTableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
								   }
                                }

								if (periodDays[j] > 0)
								{
									accumulatedQty += memberTotalQty[j]*periodDays[j];
								}
								else
								{
									anyPeroidsWithNoDays2 = true;
								}
								// Resetting the slot here lets the next group start its sums from
								// zero.
								memberTotalQty[j] = 0;
							}
						}  //end of j loop

						// The group's last column is computed as for members, from the included
						// members' sums.
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						if (!anyPeroidsWithNoDays2)  //see comments similar above
						{
                            if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)  
							    cell.Text = ((double)(accumulatedQty/accumulatedDays*1000)).ToString("N", defFmt);
                            else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
                                cell.Text = ((double)(accumulatedQty * 1000)).ToString("N", defFmt);
						}
					}   //end of group exist
				}   //end of groupID loop


                // The scale note applies only to dollar tables that have a data row and a scale
                // factor other than 1. No cell here carries "!", and the note is registered
                // through AddActiveFlag as well as AddNote.
                if (rateTableData.Count > 1 && scaleFactor != 1) // add footer for money
                {
                    if (acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal)
                    {
                        string footer = resManager.GetString("IDS_MSCALE_FACTOR");
                        string footerNote = GetResourceString("Note:") + " " + footer;
                        rateTableData.AddNote("!", footerNote);
                        rateTableData.AddActiveFlag("!");
                    }
                }

				// Remove the particular table if it only has the header row
				if (tableDataList.GetTable(0).Count == 1)
					tableDataList.Clear();

				// The list holds at most this one table, so an empty list means no data rows were
				// produced.
				return tableDataList;
			}

		}



		/// <summary>
		/// Builds one table of per-period cost (purchases) or price (sales) per unit for each
		/// stream at nodeID. Each stream and period value is a quantity-weighted average of its
		/// price rows, with a fallback to a single price when no quantity is available.
		/// </summary>
		protected TableDataList GetAcrossMatCostPriceTables(IPimsTableReport pimsReport, int nodeID, bool forPrice)
		{ //getAcrossFeedPurchaseCostTables and GetAcrossProdSalePriceTables
			// Locked for the same reason as the group method, since this method also reads
			// periodIDs and dataSrcRefList.
			lock (this)
			{
				// The money unit is read for nodeID directly; unlike the group method, no
				// global-model substitution happens here.
				string costUnit = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "MONEY");

				// Prices show three decimals with the "F" format, which has no group separators.
				NumberFormatInfo defFmt = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				defFmt.NumberDecimalDigits = 3;

				int periods = solutionInfo.PeriodNumber(solutionID, caseID);
				string[] rowData = new string[periods+3];
				CellAlignment[] rowAlignment = new CellAlignment[periods+3];
	
				string     titleText = "";

				TocItem toc;
				TableData tableData;
				TableRow row;
				TableCell cell, cell2;
	
				TableDataList tableDataList = new TableDataList();

				// Layout is name, description, units, then one 11-wide column per period, starting
				// at 41 with a step of 12; there is no average or total column. With 3 periods the
				// period columns start at 41, 53 and 65.
				FixPositionColumnSpec [] columnSpec = new FixPositionColumnSpec[3+periods];
				columnSpec[0] = new FixPositionColumnSpec(1, 4);
				columnSpec[1] = new FixPositionColumnSpec(6, 21);
				columnSpec[2] = new FixPositionColumnSpec(28, 12);
				int basicLength = 41;  

				for (int i = 0; i<periods; ++i)
				{
					columnSpec[3+i] = new FixPositionColumnSpec(basicLength + i*12, 11);
				}

				tableData = pimsReport.CreateTableData(columnSpec);
				tableDataList.AddExistedTable(tableData);

				if (!forPrice)
				{
					titleText = GetResourceString("Feedstock Cost") + " -- " + costUnit + "/" + GetResourceString("Unit"); 
				}
				else
				{
					titleText = GetResourceString("Product Price") + " -- " + costUnit + "/" + GetResourceString("Unit"); 
				}
				tableData.Title = titleText;

				toc = new TocItem();
				toc.TextName = titleText;
				if (!forPrice) 
				{
					toc.AnchorName = "Feedstock_Cost";
				}
				else
				{
					toc.AnchorName = "Product_Price";
				}

				toc.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage(); 
				tableData.Anchor = toc;

				// The header is built as arrays and added in one call. The two leading cells are
				// blank, and uomIndex (3) is where the period headers begin.
				rowData[0] = "";  
				rowData[1] = "";
				rowAlignment[0] = CellAlignment.AlignLeft;
				rowAlignment[1] = CellAlignment.AlignLeft;
				int uomIndex = 3;  
				rowData[2] = GetResourceString("Units");
				rowAlignment[2] = CellAlignment.AlignLeft;

				for (int i = 0; i<periods; ++i)
				{
					rowAlignment[uomIndex+i] = CellAlignment.AlignRight;
					rowData[uomIndex+i] = solutionInfo.PeriodDescription(solutionID, caseID, i);
				}

				row = tableData.AddRow();
				row.AsHead = true;
				row.AddHeads(rowData, rowAlignment, true);

				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
				DataRow [] dataRows; 

				if (!forPrice)
				{
					dataRows = DoNodeFiltering("PrPurchase", nodeID, null);
				}
				else
				{
					dataRows = DoNodeFiltering("PrSale", nodeID, null);
				}

				//hashtable used to build a most recent record list
				Hashtable streamTreeHashTable = new Hashtable(100);

				//to store stream ID/name order
				ArrayList streamList = new ArrayList(100);

				//Only keep theone record with latest date for each period
				foreach (DataRow itemRow in dataRows)
				{
					// Rows need column 2 (period), column 4 (stream ID) and column 12 (name). For
					// sales, column 14 is the price ID. Purchase rows, and sale rows without a
					// price ID, share -1, so only the first such row per stream and period is
					// kept.
					if (!itemRow.IsNull(2) && !itemRow.IsNull(4) && !itemRow.IsNull(12))  //period, stream, name
					{
						int periodID = (int)itemRow[2];
						int streamID = (int)itemRow[4];
                        int priceID = -1;
                        if (forPrice)
                        {
                            if (!itemRow.IsNull(14))
                                priceID = (int)itemRow[14];
                        }

						Hashtable periodHT, innerHT;
						// The first row seen for a stream records its name (12), description (13),
						// VW basis ID (6) and group ID (11), and fixes the stream's output
						// position in streamList.
						if (!streamTreeHashTable.ContainsKey(streamID))
						{
							periodHT = new Hashtable(50);
							streamTreeHashTable.Add(streamID, periodHT);

							StreamIdentity itemIdent = new StreamIdentity();
							itemIdent.ID = streamID;
							itemIdent.Name = (string)itemRow[12];
							if (!itemRow.IsNull(13))
							{
								itemIdent.Description = (string)itemRow[13];
							}
							//Add UOM
							if (!itemRow.IsNull(6))
							{
								itemIdent.VWBasisID = (short)itemRow[6];
							}
							if (!itemRow.IsNull(11))
							{
								itemIdent.GroupID = (short)itemRow[11];
							}
							
							streamList.Add(itemIdent);
						}
						else
						{
							periodHT = (Hashtable)streamTreeHashTable[streamID];
						}

						// streamTreeHashTable nests stream ID → period ID → price ID → first row.
						// A sale with several price IDs in one period therefore keeps one row per
						// price ID.
						if (!periodHT.ContainsKey(periodID))
						{
                            innerHT = new Hashtable();
                            periodHT.Add(periodID, innerHT);
						}
						else
						{
							innerHT =  (Hashtable)periodHT[periodID];
						}

                        if (!innerHT.ContainsKey(priceID))
						{
							innerHT.Add(priceID, itemRow);
						}
					}
				}

				for (int i = 0; i<streamList.Count; ++i)
				{
					StreamIdentity itemIdent = (StreamIdentity)streamList[i];

					if (streamTreeHashTable.ContainsKey(itemIdent.ID))
					{
						Hashtable periodHT = (Hashtable)streamTreeHashTable[itemIdent.ID];

						row = tableData.AddRow();
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = itemIdent.Name;

						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = itemIdent.Description;

						cell2 = row.AddCell();
						cell2.Align = CellAlignment.AlignLeft;
						cell2.Bold = true;
						// The unit cell starts with the stream's own basis. Volume-basis pricing
						// below can overwrite it with the basis-1 unit, and that change then
						// applies to the whole row.
						titleText = uomInfo.GetUOM(nodeID, itemIdent.ID, itemIdent.VWBasisID);
						cell2.Text = titleText;

						for (int j = 0; j<periods; ++j)
						{
							int periodID = periodIDs[j];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;

							if (periodHT.ContainsKey(periodID))
							{
								Hashtable innerHT = (Hashtable)periodHT[periodID];
								double totalQty = 0;
								double totalAmount = 0;
								DataRow lastPricedRow = null;

								// Purchases, and sales with more than one price entry in the
								// period, use the quantity-weighted average of column 7 over rows
								// that have both quantity (5) and price (7). Example: 100 at 2.5
								// and 300 at 3.0 give (250 + 900) / 400 = 2.875.
								if (innerHT.Values.Count > 1 || !forPrice)
								{
									foreach (DataRow priceRow in innerHT.Values)
									{
										if (!priceRow.IsNull(5) && !priceRow.IsNull(7))
										{
											totalQty += (double)priceRow[5];
											totalAmount += (double)priceRow[5] * (double)priceRow[7];
										}
										// lastPricedRow ends as whichever priced row the Hashtable
										// enumerates last; Hashtable enumeration order is not
										// guaranteed to follow insertion order.
										if (!priceRow.IsNull(7))
										{
											lastPricedRow = priceRow;
										}
									}
								}
								else
								{
									// A sale with a single price entry may carry a volume-basis
									// price in column 17. When present, it takes precedence over
									// column 7, and the cell gets the "*" flag, the volume-basis
									// note and the basis-1 unit.
									foreach (DataRow priceRow in innerHT.Values)
									{
										if (!priceRow.IsNull(5))
										{
											if (!priceRow.IsNull(7) || !priceRow.IsNull(17))
											{
												totalQty += (double)priceRow[5];
												if (!priceRow.IsNull(17))
												{
													//volume basis price
													totalAmount += (double)priceRow[5] * (double)priceRow[17];
													titleText = uomInfo.GetUOM(nodeID, itemIdent.ID, 1);
													cell2.Text = titleText;
													cell.FlagText = "*";
													tableData.AddNote("*", "IDS_VOLUME_BASIS_PRICING");
												}
												else
												{
													totalAmount += (double)priceRow[5] * (double)priceRow[7];
												}
											}
										}
										if (!priceRow.IsNull(7))
										{
											lastPricedRow = priceRow;
										}
									}
								}

								//quantity weighted average of the prices
								if (totalQty != 0)
								{
									// This branch is reached only with a non-zero total quantity,
									// so the division is defined. A zero total, including the case
									// where no row had a quantity, falls back to lastPricedRow.
									cell.Text = (totalAmount / totalQty).ToString("F", defFmt);
								}
								else if (lastPricedRow != null)
								{
									// Without quantities, the price of the last priced row is
									// shown, and for sales a column-17 volume-basis price takes
									// precedence. lastPricedRow requires column 7, so a row priced
									// only in column 17 never reaches this branch. If no row had a
									// price, the cell stays empty.
									if (forPrice && !lastPricedRow.IsNull(17))
									{
										cell.Text = ((double)lastPricedRow[17]).ToString("F", defFmt);
										titleText = uomInfo.GetUOM(nodeID, itemIdent.ID, 1);
										cell2.Text = titleText;
										cell.FlagText = "*";
										tableData.AddNote("*", "IDS_VOLUME_BASIS_PRICING");
									}
									else
									{
										cell.Text = ((double)lastPricedRow[7]).ToString("F", defFmt);
									}
								}
							}
						}
					}
				}

				// Remove the table if it only has the header row
				if (tableDataList.Count == 1 && tableDataList.GetTable(0).Count == 1)
					tableDataList.Clear();

				// The list is empty when only the header row was added, as with the group tables.
				return tableDataList;
			}
		}
	}
}
