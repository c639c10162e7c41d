/*
 * Builds the specification-group report for one model as a list of tables: a member table per
 * group, followed by a quality table when the group has qualities. Values are shown either as
 * per-day rates with a day-weighted Average column or as period totals. Three filtered row sets
 * are first indexed into hashtables keyed by single IDs or by multi-integer keys. Period titles
 * and settings then come from solutionInfo, and each group is rendered from those lookups.
 * Per-period member quantities, summed while the member table is written, feed the member Total
 * row and also weight the quality averages, so each group's member pass must run before its
 * quality pass.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;

namespace PimsReporting 
{
	/// <summary>
	/// Naming: [xxx]BlendDataSource.cs用于非表格报表[xxx]即报表名; [xxx]DataSrc.cs用于表格报表
	/// </summary>
	public partial class SpecificationBlendDataSrc : PimsTableReportDataSrc
	{

		#region "BlendQualities"

		/// <summary>
		/// Returns tables in groupArray order. acrossReportType Rate shows values times 1000 and a
		/// day-weighted Average; PeriodTotal multiplies by period days and shows a Total. Any other
		/// value gets period-total cell values and the PeriodTotal title and anchors, but a blank
		/// last column.
		/// </summary>
		protected TableDataList GetAcrossSpecificationGroupTables(
			IPimsTableReport pimsReport, int modelID, 
			AcrossReportType acrossReportType)
		{
			// Holds this instance's monitor for the whole build, so two threads cannot run this on
			// the same object at once; every lookup below is local.
			lock (this) 
			{
				// Group IDs in the order they are first met among member rows; this order decides
				// the order of the output tables.
				ArrayList groupArray = new ArrayList(20);
				// PrBlend rows keyed by their column 4; the member loop later resolves a member's
				// name and unit through it.
				Hashtable groupTable = new Hashtable(30);
				// Guards groupArray so each group ID is appended once.
				Hashtable groupExisted = new Hashtable(20);
				// Member rows keyed by (column 3, group, member); later lookups put periodIDs[l]
				// in slot 0, so column 3 is matched against period IDs.
				MultiIntHashtable blendTable = new MultiIntHashtable(3);

				// Group ID to the list of its distinct quality rows, one per (group, quality)
				// pair.
				Hashtable specGroupQuaTable = new Hashtable(20);
				// Quality rows keyed by (column 3, group, quality); queried per period with
				// periodIDs[l] in slot 0.
				MultiIntHashtable specGroupQuaRateTable = new MultiIntHashtable(3);
				// specGroupTable maps group ID to its distinct member rows; specGroupExisted
				// records groups having at least one usable quality row.
				Hashtable specGroupTable = new Hashtable(20);
				Hashtable specGroupExisted = new Hashtable(20);
				// These two sets keep the per-group lists free of repeated (group, quality) and
				// (group, member) pairs.
				MultiIntHashtable specGroupQuaExisted = new MultiIntHashtable(2);
				MultiIntHashtable specGroupMemberExisted = 
					new MultiIntHashtable(2);

				ArrayList specGroupQuaList, specGroupMemberList;
				MultipleIntegerKey key, specificationKey, 
					specGroupQuaRateKey, specGroupMemberKey;

				int bsProdID, memberID, specGroupQuaID, blendID;

				// Declared outside all loops, so its last value carries from one period and
				// quality row into the next until a rate row resets it.
				int useFlag = 1;

				DataRow[] blendRows = 
					this.DoNodeFiltering("PrBlend", modelID, null);
				DataRow[] blendGroupMemberRows = 
					this.DoNodeFiltering("BlendGroupMember", modelID, null);
				DataRow[] PrGroupQualityRows = 
					this.DoNodeFiltering("PrGroupQuality", modelID, null);

				DataRow specGroupQuaRateRow, bsProdRow;
				// Group names and descriptions come from the third referenced data source; the
				// cast throws if that entry is of another type.
				GroupDataSrc grpRef = (GroupDataSrc)dataSrcRefList[2];
				double blendQty, valueQua;

				//**********************************************************/ 
				// First, recognize the blends 
				//**********************************************************/ 
				foreach (DataRow aBlendRow in blendRows) 
				{
					// Rows without a name in column 3 or a key in column 4 cannot be shown or
					// looked up, so they are dropped.
					if (aBlendRow.IsNull(3) || aBlendRow.IsNull(4)) 
					{
						continue;
					}
					memberID = (int)aBlendRow[4];

					// Add a PrBlend into the blend table, in which the key is its blendID
					if (! 
						groupTable.ContainsKey(memberID)) 
					{
						// The first PrBlend row for a member ID wins; later rows with the same ID
						// are ignored.
						groupTable.Add(memberID, aBlendRow);
					}

				}// for BlendRow 

				//**********************************************************/ 
				// Second, recognize the group qualities. Note: filter 
				// those values which are belong to consGroups. 
				//**********************************************************/ 
				foreach (DataRow aGroupQualityRow in PrGroupQualityRows) 
				{
					// Column 10 is the quality name printed later, so rows without it are skipped
					// along with rows lacking any key column.
					if (aGroupQualityRow.IsNull(3) || aGroupQualityRow.IsNull(4) 
						|| aGroupQualityRow.IsNull(5) || aGroupQualityRow.IsNull(10)) 
					{
						continue;
					}

					bsProdID = (int)aGroupQualityRow[3];
					// Rows with -999 in column 3 contribute nothing; a group reaches the report
					// only if at least one of its quality rows passes this test.
					if (bsProdID != -999)
					{
						blendID = (int)aGroupQualityRow[4];
						specGroupQuaID = (int)aGroupQualityRow[5];

						if (! 
							specGroupExisted.ContainsKey(blendID)) 
						{
							specGroupExisted.Add(blendID, blendID);
						}

						// Add as a specGroupQualityRate
						specGroupQuaRateKey = new MultipleIntegerKey(3);
						specGroupQuaRateKey.SetValue(0, bsProdID);
						specGroupQuaRateKey.SetValue(1, blendID);
						specGroupQuaRateKey.SetValue(2, specGroupQuaID);
						specGroupQuaRateTable.Add(specGroupQuaRateKey, aGroupQualityRow);

						// Add as a blend object
						if (! 
							specGroupQuaTable.ContainsKey(blendID)) 
						{
							specGroupQuaList = new ArrayList(100);
							specGroupQuaTable.Add(blendID, specGroupQuaList);
						} 
						else 
						{
							specGroupQuaList = (ArrayList)specGroupQuaTable[blendID];
						}

						// The list keeps only the first row per (group, quality); the rate table
						// above still holds each period's row for the per-period cells.
						key = new MultipleIntegerKey(2);
						key.SetValue(0, blendID);
						key.SetValue(1, specGroupQuaID);

						// This piece of code is to make sure the existed parameter be 
						// reported only once.
						if (! 
							specGroupQuaExisted.ContainsKey(key)) 
						{
							specGroupQuaList.Add(aGroupQualityRow);
							specGroupQuaExisted.Add(key, key);
						}
					}

				}// for GroupQualityRows 

				//**********************************************************/ 
				// Finally, recognize the constituent members which belong 
				// to the group defined by the user
				//**********************************************************/ 
				foreach (DataRow blendGroupMemberRow in 
					blendGroupMemberRows) 
				{

					// Rows missing the period, group or member column are skipped.
					if (blendGroupMemberRow.IsNull(3) || 
						blendGroupMemberRow.IsNull(4) || 
						blendGroupMemberRow.IsNull(5)) 
					{
						continue;
					}

					bsProdID = (int)blendGroupMemberRow[3];
					blendID = (int)blendGroupMemberRow[4];
					memberID = (int)blendGroupMemberRow[5];

					// Members of groups with no usable quality row are ignored, so such groups
					// never get a table.
					if (! 
						specGroupExisted.ContainsKey(blendID)) 
					{
						continue;
					}

					// First sighting of a group appends it to groupArray, fixing its position in
					// the output.
					if (! 
						groupExisted.ContainsKey(blendID)) 
					{
						groupExisted.Add(blendID, blendGroupMemberRow);
						// Maintain an array list for the recording purpose
						groupArray.Add(blendID);
					}

					// Add as a BlendComp Object Rate
					specificationKey = new MultipleIntegerKey(3);
					specificationKey.SetValue(0, bsProdID);
					specificationKey.SetValue(1, blendID);
					specificationKey.SetValue(2, memberID);
					blendTable.Add(specificationKey, blendGroupMemberRow);

					// Add as a blend object
					if (! 
						specGroupTable.ContainsKey(blendID)) 
					{
						specGroupMemberList = new ArrayList(50);
						specGroupTable.Add(blendID, specGroupMemberList);
					} 
					else 
					{
						specGroupMemberList = 
							(ArrayList)specGroupTable[blendID];
					}

					// Members are listed once per group even when they have rows for several
					// periods; per-period values are read from blendTable.
					specGroupMemberKey = new MultipleIntegerKey(2);
					specGroupMemberKey.SetValue(0, blendID);
					specGroupMemberKey.SetValue(1, memberID);

					// This piece of code is to make sure the existed parameter be
					// reported only once.
					if (! 
						specGroupMemberExisted.ContainsKey(specGroupMemberKey)) 
					{
						specGroupMemberList.Add(blendGroupMemberRow);
						specGroupMemberExisted.Add(specGroupMemberKey, specGroupMemberKey);
					}
				}// for BlendCompRows 

				// The volume/weight basis is used only to settle the Both report type below.
				int vwBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);

				string strTime = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				string strVol = 
					solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string strWt = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");

				// Both formats are clones, so changing decimal digits here leaves the report's own
				// format untouched: rates get 0 decimals, qualities 4.
				NumberFormatInfo nfiRate =(NumberFormatInfo)
					((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nfiRate.NumberDecimalDigits = 0;

				NumberFormatInfo nfiPercentage =(NumberFormatInfo)
					((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nfiPercentage.NumberDecimalDigits = 4;

				// When generating the special reports, we need to add new methods of
				// making deciding the basic typed

				int repBasicType =(int)solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "BLNREP");
				ReportBaseType reportBasicType = (ReportBaseType)repBasicType;
				if (reportBasicType == ReportBaseType.Both) 
				{
					if (vwBasisID == 1) 
					{
						reportBasicType = ReportBaseType.Volumn;
					} 
					else 
					{
						reportBasicType = ReportBaseType.Weight;
					}
				}

				int periodCount = periodIDs.Length;
				double totalDays = 0;

				TableDataList tableDataList = new TableDataList();
				int curPageNumber = 1;

				#region Initialize a collection of column titles 

				// The quality table has two label columns plus one per period plus a last column;
				// the member table has three label columns, hence 3 + periodCount and 4 +
				// periodCount.
				string[] col1Titles = new string[3 + periodCount];
				string[] col2Titles = new string[3 + periodCount];
				CellAlignment[] alignment1Titles = new CellAlignment[3 + periodCount];

				string[] specCol1Titles = new string[4 + periodCount];
				string[] specCol2Titles = new string[4 + periodCount];
				CellAlignment[] alignmentt1Titles = new CellAlignment[4 + periodCount];

				#endregion

				string tableTitle = GetResourceString("Specification Group");
				string subTitle = GetResourceString("Group:") + " ";

				string anchorName = null;
				string subAnchorPrefix;

				if (acrossReportType == AcrossReportType.Rate) 
				{
					anchorName = "Specification_Group_Rate";
					subAnchorPrefix = "SpecGroup_Rate_";
				} 
				else 
				{
					anchorName = "Specification_Group_PeriodTotal";
					subAnchorPrefix = "SpecGroup_Total_";
				}

				specCol1Titles[0] = specCol1Titles[1] = 
					GetResourceString("Products in Group");
				specCol2Titles[0] = specCol2Titles[1] = specCol2Titles[2] = "";

				// The third member column title is the unit of the chosen basis per time unit.
				if (reportBasicType == ReportBaseType.Volumn) 
				{
					specCol1Titles[2] = strVol + "/" + strTime;
				} 
				else 
				{
					specCol1Titles[2] = strWt + "/" + strTime;
				}

				col1Titles[0] = col1Titles[1] = GetResourceString("Group Qualities");
				col2Titles[0] = col2Titles[1] = "";
				alignmentt1Titles[0] = alignmentt1Titles[1] = alignmentt1Titles[2] = CellAlignment.AlignLeft;
				alignment1Titles[0] = alignment1Titles[1] = CellAlignment.AlignLeft;
				// Period columns start at index 3 in member tables and 2 in quality tables.
				int iCol = 3;
				int iCol2 = 2;
				double[] periodDays = new double[periodCount];

				// totalDays sums every period's days and is the divisor of the Average column;
				// PeriodTotal headers show days truncated to int, so 30.5 days reads "30 " plus
				// the time unit.
				for (int k = 0; k < periodCount; k++) 
				{

					alignmentt1Titles[iCol + k] = CellAlignment.AlignRight;
					alignment1Titles[iCol2 + k] = CellAlignment.AlignRight;
					periodDays[k] = solutionInfo.PeriodDays(solutionID, caseID, k);
					totalDays += periodDays[k];

					specCol1Titles[iCol + k] = solutionInfo.PeriodDescription(solutionID, caseID, k);
					specCol2Titles[iCol + k] = "";

					col1Titles[iCol2 + k] = solutionInfo.PeriodDescription(solutionID, caseID, k);
					col2Titles[iCol2 + k] = "";
					if (acrossReportType == AcrossReportType.PeriodTotal) 
					{
						specCol2Titles[iCol + k] = ((int)periodDays[k]).ToString() 
							+ " " + strTime;
						col2Titles[iCol2 +k] = ((int)periodDays[k]).ToString() 
							+ " " + strTime;
					}
				}

				// The last column title depends on the report type; for other types it stays
				// blank.
				if (acrossReportType == AcrossReportType.Rate) 
				{
					specCol1Titles[iCol + periodCount] = GetResourceString("Average");
					specCol2Titles[iCol + periodCount] = "";

					col1Titles[iCol2 + periodCount] = GetResourceString("Average");
					col2Titles[iCol2 + periodCount] = "";
				}
				else if (acrossReportType == AcrossReportType.PeriodTotal) 
				{
					specCol1Titles[iCol + periodCount] = GetResourceString("Total");
					specCol2Titles[iCol + periodCount] = ((int)totalDays).ToString() 
						+ " " + strTime;

					col1Titles[iCol2 + periodCount] = GetResourceString("Total");
					col2Titles[iCol2 + periodCount] = ((int)totalDays).ToString() + " " + strTime;
				} 
				else 
				{
					specCol1Titles[iCol + periodCount] = "";
					specCol2Titles[iCol + periodCount] = "";

					col1Titles[iCol2 + periodCount] = "";
					col2Titles[iCol2 +periodCount] = "";
				}

				alignmentt1Titles[iCol + periodCount] = CellAlignment.AlignRight;
				alignment1Titles[iCol2 +periodCount] = CellAlignment.AlignRight;

				// Only the first group table carries the top-level table-of-contents anchor.
				bool firstSpecGroupDefinition = true;

				for (int i = 0; i < groupArray.Count; i++) 
				{

					blendID = (int)groupArray[i];

					if (specGroupExisted.ContainsKey(blendID) 
						&& specGroupTable.ContainsKey(blendID)) 
					{

						string blend = grpRef.GetGroupNameByGroupID(modelID
							, blendID);
						string blendDesc = grpRef.GetGroupDescByGroupID(modelID, blendID);

						/* Adjust the column widths */ 
						FixPositionColumnSpec[] columnSpecs = 
							new FixPositionColumnSpec[4 + periodCount];
						// Fixed text positions: label columns at 1, 6 and 28, then each period 13
						// characters apart from 40, width 12; with 3 periods they sit at 40, 53,
						// 66 and the last column at 79.
						columnSpecs[0] = new FixPositionColumnSpec(1, 4);
						columnSpecs[1] = new FixPositionColumnSpec(6, 21);
						columnSpecs[2] = new FixPositionColumnSpec(28, 11);
						int iStart = 40;
						for (int j = 0; 
							j <= periodCount - 1; j++) 
						{
							columnSpecs[j + 3] = new FixPositionColumnSpec(
								iStart + j * 13, 12);
						}
						columnSpecs[3 + periodCount] = 
							new FixPositionColumnSpec(
							iStart + periodCount * 13, 12);

						TableData table = pimsReport.CreateTableData(columnSpecs);
						tableDataList.AddExistedTable(table);

						if (acrossReportType == 
							AcrossReportType.Rate) 
						{
							table.Title = tableTitle + " -- " 
								+ GetResourceString("Unit") + "/" + strTime;
						} 
						else 
						{
							table.Title = tableTitle + " -- " 
								+ GetResourceString("Period Totals");
						}

						string captionString = subTitle + " " + blend + " " + 
							blendDesc;
						table.AddSubTitle(captionString);

						// The first table records the report's current page; later groups assume
						// one page each, so with current page 5 the sub-anchors read 5, 6, 7.
						if (firstSpecGroupDefinition) 
						{
							var tocItem = new TocItem();
							tocItem.TextName = table.Title;
							tocItem.AnchorName = anchorName;
							curPageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
							tocItem.PageNumber = curPageNumber;
							table.Anchor = tocItem;
							firstSpecGroupDefinition = false;
						}

						TocItem item2 = new TocItem();
						captionString = blend + " " + blendDesc;
						item2.TextName = captionString;
						captionString = subAnchorPrefix;
						captionString += blend;
						item2.AnchorName = captionString;
						item2.PageNumber = curPageNumber;
						item2.Indent = 4;
						table.SubAnchor = item2;
						curPageNumber++;

						// Member rows for this group, already free of repeated members.
						specGroupMemberList = (ArrayList)specGroupTable[blendID];

						/// Even though, the specific blend rate is not availble, 
						/// we can not consider the specificatoin 
						/// should be excluded, because we still need to count in the 
						/// model weith for that specfication 

						double[] blendQtyBasedOnWtVol = new double[periodCount];
						bool[] blendQtyFlags = new bool[periodCount];
						for (int ik = 0; ik < periodCount; ik++) 
						{
							blendQtyBasedOnWtVol[ik] = 0;
							blendQtyFlags[ik] = false;
						}

						double[] blendQtyBasedOnVal = new double[periodCount];
						bool[] blendValFlags = new bool[periodCount];
						for (int ij = 0; ij < periodCount; ij++) 
						{
							blendQtyBasedOnVal[ij] = 0;
							blendValFlags[ij] = false;
						}

						TableRow row;
						TableCell specGroupQuaCell;

						row = table.AddRow();
						row.AsHead = true;
						row.AddHeads(specCol1Titles,
							specCol2Titles, alignmentt1Titles, true);
						// 所有Title Row都要AsHead, for table is not available now, so 
						// just AsHead once for the first record

						foreach (DataRow specGroupMemberRow in 
							specGroupMemberList) 
						{
							// Members with no matching PrBlend row are left out of the table and
							// of every sum.
							memberID = (int)specGroupMemberRow[5];
							if (groupTable.ContainsKey(memberID))
							{
								bsProdRow = 
									(DataRow)groupTable[memberID];
								row = table.AddRow();

								specGroupQuaCell = row.AddCell((string)bsProdRow[3],
									CellAlignment.AlignLeft, 1, true);

								// 若单位为null，则置为""
								if (! bsProdRow.IsNull(5))
								{
									captionString = (string)bsProdRow[5];
								}
								else
								{
									captionString = "";
								}
                                row.AddCell(captionString,
									CellAlignment.AlignLeft, 1, true);

								// Empty cell under the basis-unit column, keeping period values
								// aligned with their titles.
								row.AddCell();

								// Day-weighted quantity for this member across periods; flagNry
								// marks any null quantity and suppresses the last cell.
								double totalBlending = 0;
								bool flagNry = false;

								for (int l = 0; 
									l <= periodCount - 1; l++) 
								{
									specGroupQuaCell = row.AddCell();
									specGroupQuaCell.Align = 
										CellAlignment.AlignRight;
									// bsProdID now holds the period ID, matching how the keys were
									// built from column 3.
									bsProdID = periodIDs[l];
									specificationKey = new 
										MultipleIntegerKey(
										3);
									specificationKey.SetValue(0, bsProdID);
									specificationKey.SetValue(1, blendID);
									specificationKey.SetValue(2, memberID);

									// With no row for this period the cell stays empty and adds
									// nothing, without setting any flag.
									if (blendTable
										.ContainsKey(specificationKey)) 
									{
										specGroupQuaRateRow = 
											(DataRow)blendTable[
											specificationKey];
										// Column 6 is the displayed quantity on the volume basis
										// and column 7 on the weight basis; the other column feeds
										// the alternate-basis sums used to weight qualities.
										if (reportBasicType == ReportBaseType.Volumn) 
										{

											if (! 
												specGroupQuaRateRow.IsNull(
												6)) 
											{
												blendQty = (double)specGroupQuaRateRow[6];

												if (acrossReportType == AcrossReportType.Rate) 
												{
													// Example: 0.25 shows as 250 in Rate mode; over a
													// 30-day period it shows as 7500 in total mode,
													// before number formatting.
													specGroupQuaCell.Text = (blendQty * 1000)
														.ToString("N", nfiRate);
												} 
												else 
												{
													specGroupQuaCell.Text = (blendQty * periodDays[l]
														* 1000).ToString("N", nfiRate);
												}

												// Weighting by days lets the last column become
												// either a day-weighted average or a plain total.
												totalBlending += 
													blendQty * periodDays[l];
												blendQtyBasedOnWtVol[l] = blendQtyBasedOnWtVol[l] + blendQty;
											} 
											else 
											{
												// A null quantity in any period blanks this member's
												// last cell and the group's Total for that period.
												flagNry = true;
												blendQtyFlags[l] = true;
											}

											if (! specGroupQuaRateRow.IsNull(7))
											{
												blendQtyBasedOnVal[l] = blendQtyBasedOnVal[l] 
													+ (double)specGroupQuaRateRow[7];
											}
											else
											{
												blendValFlags[l] = true;
											}
										}
										else
										{

											if (!specGroupQuaRateRow.IsNull(7))
											{
												blendQty = (double)specGroupQuaRateRow[7];

												if (acrossReportType == AcrossReportType.Rate) 
												{
													specGroupQuaCell.Text = (blendQty * 1000).ToString("N", nfiRate);
												} 
												else 
												{
													specGroupQuaCell.Text = (blendQty * periodDays[l]
														* 1000).ToString("N", nfiRate);
												}
												totalBlending += 
													blendQty * periodDays[l];
												blendQtyBasedOnWtVol[l] = blendQtyBasedOnWtVol[l] + blendQty;
											} 
											else 
											{
												flagNry = true;
												blendQtyFlags[l] = true;
											}

											if (!specGroupQuaRateRow.IsNull(6))
											{
												blendQtyBasedOnVal[l] = blendQtyBasedOnVal[l] 
													+ (double)specGroupQuaRateRow[6];
											}
											else
											{
												blendValFlags[l] = true;
											}

										}

									}

								}

								// Example: rates 0.2 and 0.3 over 30 and 31 days give 15.3
								// day-units; Average is 15.3 / 61 * 1000, about 251, and Total is
								// 15300.
								specGroupQuaCell = row.AddCell();
								specGroupQuaCell.Align = CellAlignment.AlignRight;

								// 存在不是null的数据
								if (! flagNry) 
								{
									if (acrossReportType == AcrossReportType.Rate) 
									{
										specGroupQuaCell.Text = (
											(totalBlending / totalDays) * 1000).ToString("N", nfiRate);
									} 
									else if (acrossReportType == AcrossReportType.PeriodTotal) 
									{
										specGroupQuaCell.Text = (totalBlending * 1000).ToString("N", nfiRate);
									}
								}

							}
						}

						/// the blend quality rate should be calculated using 
						/// the weights/vols of  each bases 
						row = table.AddRow();
						// Total row: its label sits in the second column, the first and third stay
						// empty.
						row.Bold = true;
						row.AddCell();
						row.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
						row.AddCell();

						bool flagCntTotal = false;
						double totalBlendRateVal = 0;
						bool flagHL = false;
						double totalBlendRateWtVol = 0;

						for (int l = 0; l <= periodCount - 1; l++) 
						{
							specGroupQuaCell = row.AddCell();
							specGroupQuaCell.Align = CellAlignment.AlignRight;

							// A period is totalled only if no member had a null quantity there;
							// otherwise its cell stays blank and both whole-row flags are set.
							if (! blendQtyFlags[l]) 
							{
								if (acrossReportType == AcrossReportType.Rate) 
								{
									specGroupQuaCell.Text = (
										blendQtyBasedOnWtVol[l] 
										* 1000).ToString("N", nfiRate);
								} 
								else 
								{
									specGroupQuaCell.Text = (blendQtyBasedOnWtVol
										[l] * periodDays[l] 
										* 1000).ToString("N", nfiRate);
								}

								// These day-weighted sums are also the denominators of the quality
								// averages below.
								totalBlendRateWtVol += 
									blendQtyBasedOnWtVol[l] * periodDays[l];
								totalBlendRateVal += blendQtyBasedOnVal[l] 
									* periodDays[l];

							} 
							else 
							{
								flagCntTotal = true;
								flagHL = true;
							}

						} // *Each Period **/ 

						specGroupQuaCell = row.AddCell();
						specGroupQuaCell.Align = CellAlignment.AlignRight;

						// 存在不为null的值
						if (! flagCntTotal) 
						{
							if (acrossReportType == AcrossReportType.Rate) 
							{
								// Same arithmetic as the member rows: Average divides by
								// totalDays, Total multiplies by 1000 only.
								specGroupQuaCell.Text = ((totalBlendRateWtVol / totalDays) 
									* 1000).ToString("N", nfiRate);
							} 
							else if (acrossReportType == AcrossReportType.PeriodTotal) 
							{
								specGroupQuaCell.Text = (totalBlendRateWtVol * 1000).ToString("N", nfiRate);
							}
						}

						// Groups whose quality list is empty get no second table.
						if (specGroupQuaTable.ContainsKey(blendID))
						{
							specGroupQuaList = (ArrayList)specGroupQuaTable[blendID];
							if (specGroupQuaList.Count > 0)
							{
								/* Adjust the column widths */ 
								columnSpecs = 
									new FixPositionColumnSpec[3 + periodCount];
								columnSpecs[0] = new FixPositionColumnSpec(1, 4);
								columnSpecs[1] = new FixPositionColumnSpec(6, 33);
								iStart = 40;
								for (int j = 0; j <= periodCount - 1; j++) 
								{
									columnSpecs[j + 2] = new FixPositionColumnSpec(iStart + 
										j * 13, 12);
								}
								columnSpecs[2 + periodCount] = new FixPositionColumnSpec(
									iStart + periodCount * 13, 12);

								table = pimsReport.CreateTableData(
									columnSpecs);
								tableDataList.AddExistedTable(table);
								// The quality table follows its member table on the same page.
								table.StartNewPage = false;

								row = table.AddRow();
								row.AsHead = true;
								row.AddHeads(col1Titles, col2Titles, alignment1Titles, true);

								foreach (DataRow blendQuaRow in specGroupQuaList)
								{
									// Column 5 is the quality ID, column 10 its name and column 11
									// its unit.
									specGroupQuaID = (int)blendQuaRow[5];
									row = table.AddRow();
									captionString = (string)blendQuaRow[10];
									specGroupQuaCell = row.AddCell(captionString,
										CellAlignment.AlignLeft, 1, true);

									// 若单位为null，则置为""
									if (! blendQuaRow.IsNull(11))
									{
										captionString = (string)blendQuaRow[11];
									}
									else
									{
										captionString = "";
									}
									row.AddCell(captionString,
										CellAlignment.AlignLeft, 1, true);

									// Numerator of the average: value times days times the
									// weighting quantity, summed over periods; flagHL2 blocks the
									// average.
									double totalBlendRateminus5Percent = 0;
									bool flagHL2 = false;

									for (int l = 0; 
										l <= periodCount - 1; l++) 
									{
										bsProdID = periodIDs[l];
										specGroupQuaCell = row.AddCell();
										specGroupQuaCell.Align = CellAlignment.AlignRight;

										specGroupQuaRateKey = 
											new MultipleIntegerKey(3);
										specGroupQuaRateKey.SetValue(0, bsProdID);
										specGroupQuaRateKey.SetValue(1, blendID);
										specGroupQuaRateKey.SetValue(2, specGroupQuaID);

										// A missing rate row for a period in which the group has
										// any quantity blocks the average, since that period's
										// weight would be unmatched.
										if (! specGroupQuaRateTable.ContainsKey(specGroupQuaRateKey) 
											&& (blendQtyBasedOnWtVol[l] != 0 || blendQtyBasedOnVal[l] != 0)) 
										{
											flagHL2 = true;
										}

										if (specGroupQuaRateTable.ContainsKey(specGroupQuaRateKey)) 
										{
											specGroupQuaRateRow = 
												(DataRow)specGroupQuaRateTable[
												specGroupQuaRateKey];

											// Column 12, read as short, chooses the weighting
											// basis; absent, it defaults to 1.
											useFlag = 1;
											if (! specGroupQuaRateRow
												.IsNull(12)) 
											{
												useFlag = (short)
													specGroupQuaRateRow[12];
											}

											// To set the product relative properties 
											if (! specGroupQuaRateRow.IsNull(6))
											{
												valueQua = (double)specGroupQuaRateRow[6];
												specGroupQuaCell.Text = valueQua.ToString("F", nfiPercentage);

												// && binds tighter than ||: volume basis with flag
												// 1, or weight basis with flag 0, weights by the
												// report-basis quantity; other combinations use the
												// other basis.
												if (reportBasicType == ReportBaseType.Volumn
													&& useFlag == 1 
													|| reportBasicType == ReportBaseType.Weight 
													&& useFlag == 0) 
												{

													// A period with a null member quantity cannot be
													// weighted, so it blocks the average.
													if (! blendQtyFlags[l]) 
													{
														totalBlendRateminus5Percent 
															+= valueQua * periodDays[l] 
															* blendQtyBasedOnWtVol[l];
													} 
													else 
													{
														flagHL2 = true;
													}

												} 
												else 
												{

													if (! blendValFlags[l]) 
													{
														totalBlendRateminus5Percent 
															+= valueQua * periodDays[l] 
															* blendQtyBasedOnVal[l];
													} 
													else 
													{
														flagHL2 = true;
													}

												}

												// A value equal to column 7 is marked ">" and the
												// table gets the lower-limit note.
												if (! 
													specGroupQuaRateRow
													.IsNull(7) 
													&& valueQua == 
													(double)specGroupQuaRateRow[7]) 
												{
													specGroupQuaCell.FlagText = ">";
													table.AddNote(">", "IDS_AT_LOWER_LIMIT");
												}

												// A value equal to column 8 is marked "<"; if it
												// also equals column 7 this flag text replaces ">",
												// though both notes are added.
												if (! 
													specGroupQuaRateRow
													.IsNull(8) 
													&& valueQua == 
													(double)specGroupQuaRateRow[8]) 
												{
													specGroupQuaCell.FlagText = "<";
													table.AddNote("<", "IDS_AT_UPPER_LIMIT");
												}

											}
											else
												flagHL2 = true;
										}// *BlendQua Rate 
									}// *Each periodID **/ 

									// Set the total info
									specGroupQuaCell = row.AddCell();
									specGroupQuaCell.Align = CellAlignment.AlignRight;

									// Quality averages appear only in Rate mode; in total mode the
									// last cell stays empty.
									if (! flagHL2 && 
										acrossReportType == AcrossReportType.Rate) 
									{
										if (reportBasicType == ReportBaseType.Volumn
											&& useFlag == 1 
											|| reportBasicType == ReportBaseType.Weight 
											&& useFlag == 0) 
										{
											// Example: values 90 and 92 over 30 and 31 days with
											// quantities 0.2 and 0.3 give 1395.6 / 15.3, about
											// 91.2157.
											if (! flagCntTotal && totalBlendRateWtVol 
												!= 0) 
											{
												specGroupQuaCell.Text = (
													totalBlendRateminus5Percent / 
													totalBlendRateWtVol).ToString("F", nfiPercentage);
											}
										}
										else if (! flagHL && 
											totalBlendRateVal != 0) 
										{
											// useFlag here is whatever the latest found rate row
											// set, possibly from an earlier quality, so it picks
											// which denominator applies.
											specGroupQuaCell.Text = (
												totalBlendRateminus5Percent 
												/ totalBlendRateVal).ToString("F", nfiPercentage);
										}
									}

								}// *Each BlendQualityRow 

							}
						}
					} // *blends 
				} // for groupArray 

				// The list holds every table built, in creation order; with no qualifying groups
				// it is empty.
				return tableDataList;

			}
		}

		#endregion

	}
}
