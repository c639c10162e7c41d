/*
 * Builds report tables for product demand groups. One kind is a "down" table listing each plant
 * group's members for the first period. The other kind is an "across" table listing each market or
 * plant group's members with one column per period, shown as rates or as period totals. Each
 * builder walks a group table in the shared data set, creates one table per row that has a group
 * ID, and fills member rows from a node-filtered member-demand query. Each table closes with bold
 * group rows read from the nodeGroupSales nested hashtables, which are keyed by global model,
 * group and period. Quantities are scaled by 1000 and printed with no decimals, while marginal
 * values print unscaled with three decimals; each builder holds the lock on this object and then
 * on the data set while it reads.
 */
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing.Printing;
using System.Globalization;
using System.Resources;
using PimsReporting;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		#region Member Variables

		
		#endregion

		#region Grouped Plant Table Methods

		/// <summary>
		/// Builds one table per row of PrGroupDemandPlant that has a group ID. Each table lists
		/// that group's member streams with plant, market, units, value, limits and marginal value
		/// for the first entry of periodIDs only. A bold total row follows when nodeGroupSales
		/// holds the group for that period. The list holds no tables when no row has a group ID.
		/// </summary>
		protected TableDataList GetDownPlantGroupsTable(IPimsTableReport pimsReport)
		{
			lock (this)
			{
				// Group names, descriptions and the sales lookup are all keyed by the global model
				// ID, not by a plant's own model.
				int		globalModelID = this.solutionInfo.GetGlobalModelID(solutionID);
				// The TIME text setting supplies the time unit word shown after "Units/" in the
				// rate column heading.
				string	timeDescrription = this.solutionInfo.GetTextSetting(solutionID, caseID,
					globalModelID, "TIME");
				// The first two heads repeat the same text for the ID and description columns; the
				// nine heads match the nine alignments and the nine column specs below position by
				// position.
				string[]	heads = new string[]{GetResourceString("Products in Group"), GetResourceString("Products in Group"),
					GetResourceString("Plant"), GetResourceString("Market"), GetResourceString("Units"),
					GetResourceString("Units") + "/" + timeDescrription, GetResourceString("Minimum"),
					GetResourceString("Maximum"), GetResourceString("Marg Val")};
				CellAlignment[]	alignments = new CellAlignment[]{CellAlignment.AlignLeft, CellAlignment.AlignLeft,
					CellAlignment.AlignLeft, CellAlignment.AlignLeft, CellAlignment.AlignLeft,
					CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight,
					CellAlignment.AlignRight};
                // Clones of the report's number format, so changing the decimal digits leaves the
                // report's own format untouched: zero digits for scaled quantities, three for
                // marginal values.
                NumberFormatInfo numberFormatInfo2 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numberFormatInfo2.NumberDecimalDigits = 0;
                NumberFormatInfo numberFormatInfo3 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numberFormatInfo3.NumberDecimalDigits = 3;
				
				TableDataList tableDataList = new TableDataList();
				// The data set lock is held while the group table and the member rows are read and
				// turned into cells.
				lock (dataSet)
				{
					DataTable table = dataSet.Tables["PrGroupDemandPlant"];
					// Position in dataSrcRefList matters: index 0 is cast to the group source and
					// index 1 to the unit-of-measure source, and any other order fails the casts.
					GroupDataSrc groupDataSrc = (GroupDataSrc)dataSrcRefList[0];
					UnitOfMeasureInfo unitOfMeasureInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
					// Only the first period is reported in this table; the across builders cover
					// every period.
					int periodID = this.periodIDs[0];

					string		caption = "", text;
					TableData	tableData;
					TableRow	tableRow;
					TableCell	tableCell;
					TocItem		toc;
					DataRow		dr;
					DataRow[]	rows;
					int			i, j, groupID, modelID, nodeID, marketID, groupProdID, basisID;
					Hashtable	ht, ht2;
					DataRow		drGroup;
					bool		showGroupTotal;
					double		groupTotal;
					string		oldText;

					// Fixed character start and width for each column; each start is the previous
					// start plus its width plus one, for example 7 + 21 + 1 = 29.
					FixPositionColumnSpec[]	columns = new FixPositionColumnSpec[]{
												new FixPositionColumnSpec(2, 4),	// ID
												new FixPositionColumnSpec(7, 21),	// Description
												new FixPositionColumnSpec(29, 21),	// Plant
												new FixPositionColumnSpec(51, 21),	// Market
												new FixPositionColumnSpec(73, 10),	// UOM
												new FixPositionColumnSpec(84, 11),	// Value
												new FixPositionColumnSpec(96, 11),	// Minimum
												new FixPositionColumnSpec(108, 11),	// Maximum
												new FixPositionColumnSpec(120, 11)};// Margin

					for (i = 0; i < table.Rows.Count; i++)
					{
						dr = table.Rows[i];
						// Rows without a group ID are skipped and produce no table.
						if (!dr.IsNull(3))
						{
							groupID = (int)dr[3];
							tableData = pimsReport.CreateTableData(columns);
							tableDataList.AddExistedTable(tableData);

							tableData.Title = GetResourceString("Plant Groups");
							caption = GetResourceString("Group:") + " "
								+ groupDataSrc.GetGroupNameByGroupID(globalModelID, groupID);
							caption += " " + groupDataSrc.GetGroupDescByGroupID(globalModelID, groupID);
							tableData.AddSubTitle(caption);

							// Only the table built from the group table's first row gets the
							// contents anchor; if that row has no group ID, no anchor is added.
							if (i == 0)
							{
								toc = new TocItem();
								toc.AnchorName = "Plant_Groups";
								toc.TextName = GetResourceString("Plant Groups");
								toc.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
								tableData.Anchor = toc;
							}

							tableRow = tableData.AddRow();
							tableRow.AsHead = true;
							tableRow.AddHeads(heads, alignments, true);

							// Member rows for this group only, selected by the GroupID filter
							// expression; the check below keeps rows that have plant, product,
							// basis, market and ID columns.
							rows = DoNodeFiltering("PlantGroupMemberDemand", globalModelID, "GroupID=" + groupID);
							groupTotal = 0.0;
							showGroupTotal = false;
							// oldText holds the first non-empty unit text of the group's members
							// and is compared with every later member's units.
							oldText = "";
							for (j = 0; j < rows.Length; j++)
							{
								dr = rows[j];
								if (!dr.IsNull(3) && !dr.IsNull(4) && !dr.IsNull(6) && !dr.IsNull(11) && !dr.IsNull(12))
								{
									tableRow = tableData.AddRow();
									// ID
									tableRow.AddCell((string)dr[12], CellAlignment.AlignLeft, 1, true);
									// Description
									if (!dr.IsNull(13))
										text = (string)dr[13];
									else
										text = "";
									tableRow.AddCell(text, CellAlignment.AlignLeft, 1, true);
									// Plant
									nodeID = (int)dr[3];
									// A node that is a model is shown by model name, and its own
									// ID is used for the unit lookup. Any other node is shown by
									// depot description, and units are looked up in the global
									// model.
									if (solutionInfo.IsModelID(solutionID, nodeID))
									{
										text = solutionInfo.GetModelName(solutionID, nodeID);
										modelID = nodeID;
									}
									else
									{
										text = solutionInfo.GetDepotDescription(solutionID, nodeID);
										modelID = globalModelID;
									}
									tableRow.AddCell(text, CellAlignment.AlignLeft, 1, true);
									// Market
									marketID = (int)dr[11];
									text = GetMarketDescription(marketID);
									tableRow.AddCell(text, CellAlignment.AlignLeft, 1, true);
									// UOM
									groupProdID = (int)dr[4];
									// The basis column is unboxed as a short, so the column must
									// hold that type or the cast throws.
									basisID = (short)dr[6];
									text = unitOfMeasureInfo.GetUOM(modelID, groupProdID, basisID);
									tableRow.AddCell(text, CellAlignment.AlignLeft, 1, true);
									// Once two members report different units, their values cannot
									// be summed meaningfully, so showGroupTotal is set, which
									// leaves the group total cell blank below.
									if (oldText == "")
										oldText = text;
									else
										if (oldText != text)
											showGroupTotal = true;
									// Value
									tableCell = tableRow.AddCell();
									// A member without a value also blanks the group total, since
									// the sum would be incomplete.
									if (!dr.IsNull(5))
									{
										tableCell.Align = CellAlignment.AlignRight;
										// The displayed value is scaled by 1000 while the unscaled
										// value is summed; for example 0.01234 prints as 12 and
										// adds 0.01234 to groupTotal.
										tableCell.Text = ((double)dr[5] * 1000.0).ToString("N", numberFormatInfo2);
										groupTotal += (double)dr[5];
									}
									else
										showGroupTotal = true;
									// Minimum
									tableCell = tableRow.AddCell();
									if (!dr.IsNull(8))
									{
										tableCell.Align = CellAlignment.AlignRight;
										tableCell.Text = ((double)dr[8] * 1000.0).ToString("N", numberFormatInfo2);
									}
									// Maximum
									tableCell = tableRow.AddCell();
									if (!dr.IsNull(9))
									{
										tableCell.Align = CellAlignment.AlignRight;
										tableCell.Text = ((double)dr[9] * 1000.0).ToString("N", numberFormatInfo2);
									}
									// Margin
									tableCell = tableRow.AddCell();
									if (!dr.IsNull(10))
									{
										tableCell.Align = CellAlignment.AlignRight;
										// Marginal value is printed as stored, without the 1000
										// scale, to three decimals.
										tableCell.Text = ((double)dr[10]).ToString("F", numberFormatInfo3);
									}
								}
							}

							// The total row appears only when nodeGroupSales has an entry for the
							// global model, then the group, then the first period; a missing level
							// at any step leaves the table without a total row.
							if (this.nodeGroupSales.ContainsKey(globalModelID))
							{
								ht = (Hashtable)this.nodeGroupSales[globalModelID];
								if (ht.ContainsKey(groupID))
								{
									ht2 = (Hashtable)ht[groupID];
									if (ht2.ContainsKey(periodID))
									{
										drGroup = (DataRow)ht2[periodID];
										tableRow = tableData.AddRow();
										tableRow.Bold = true;
										tableRow.AddCell(groupDataSrc.GetGroupNameByGroupID(globalModelID,
											groupID), CellAlignment.AlignLeft);
										tableRow.AddCell(groupDataSrc.GetGroupDescByGroupID(globalModelID,
											groupID), CellAlignment.AlignLeft);
										// Three empty cells fill the plant, market and units
										// columns so the total lands under Value.
										tableRow.AddCell();
										tableRow.AddCell();
										tableRow.AddCell();
										tableCell = tableRow.AddCell();
										tableCell.Align = CellAlignment.AlignRight;
										// groupTotal is scaled by 1000 only here, matching the
										// scaling of the member values.
										if (!showGroupTotal)
											tableCell.Text = (groupTotal * 1000.0).ToString("N", numberFormatInfo2);
										tableCell = tableRow.AddCell();
										tableCell.Align = CellAlignment.AlignRight;
										// In the group sales row, columns 5, 6 and 7 hold the
										// group minimum, maximum and marginal value, printed with
										// the same scaling as the member rows.
										if (!drGroup.IsNull(5))
											tableCell.Text = ((double)drGroup[5] * 1000.0).ToString("N", numberFormatInfo2);
										tableCell = tableRow.AddCell();
										tableCell.Align = CellAlignment.AlignRight;
										if (!drGroup.IsNull(6))
											tableCell.Text = ((double)drGroup[6] * 1000.0).ToString("N", numberFormatInfo2);
										tableCell = tableRow.AddCell();
										tableCell.Align = CellAlignment.AlignRight;
										if (!drGroup.IsNull(7))
											tableCell.Text = ((double)drGroup[7]).ToString("F", numberFormatInfo3);
									}
								}
							}
						}
					}
				}
				
				return tableDataList;
			}
		}

		#endregion

		#region Across Market and Plant Groups Table Methods

		/// <summary>
		/// Market-group form of the across table: it reads PrGroupDemandMarket and
		/// MarketGroupMemberDemand and puts the Market column before the Plant column.
		/// </summary>
		protected TableDataList GetAcrossMarketGroupsTable(IPimsTableReport pimsReport,
			AcrossReportType acrossReportType)
		{
			return GetAcrossDemandGroupsTable(pimsReport, acrossReportType, false);
		}

		/// <summary>
		/// The plant-group form of GetAcrossMarketGroupsTable: one table per non-null group ID in
		/// PrGroupDemandPlant, members from PlantGroupMemberDemand, Plant column before Market.
		/// </summary>
		protected TableDataList GetAcrossPlantGroupsTable(IPimsTableReport pimsReport,
			AcrossReportType acrossReportType)
		{
			return GetAcrossDemandGroupsTable(pimsReport, acrossReportType, true);
		}

		/// <summary>
		/// Shared body of the two across demand-group builders. forPlant picks the plant-group
		/// tables, title and anchors and puts the Plant column before the Market column, as the
		/// down plant-group table does.
		/// </summary>
		private TableDataList GetAcrossDemandGroupsTable(IPimsTableReport pimsReport,
			AcrossReportType acrossReportType, bool forPlant)
		{
			lock (this)
			{
				// forPlant chooses the localized title text and the anchor prefix that the _Rate
				// or _PeriodTotal suffix is appended to.
				string groupsText = GetResourceString(forPlant ? "Plant Groups" : "Market Groups");
				string anchorPrefix = forPlant ? "Plant_Groups" : "Market_Groups";
                NumberFormatInfo numberFormatInfo2 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				numberFormatInfo2.NumberDecimalDigits = 0;
				NumberFormatInfo numberFormatInfo3 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				numberFormatInfo3.NumberDecimalDigits = 3;
				GroupDataSrc groupDataSrc = (GroupDataSrc)dataSrcRefList[0];
				UnitOfMeasureInfo unitOfMeasureInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
				int		globalModelID = this.solutionInfo.GetGlobalModelID(solutionID);
				string	caption = "";
				string	timeDescrription = this.solutionInfo.GetTextSetting(solutionID, caseID,
					globalModelID, "TIME");
				// One data column per entry in periodIDs, plus a final Average or Total column.
				int		colCount = this.periodIDs.Length;

				TableDataList tableDataList = new TableDataList();
				lock (dataSet)
				{
					DataTable		table = dataSet.Tables[forPlant ? "PrGroupDemandPlant" : "PrGroupDemandMarket"];
					DataRow			dr, dr2;
					DataRow[]		rows;
					StreamIdentity	item;
					int				i, j, k, groupID, nodeID, modelID, marketID, periodID, groupProdID;
					Hashtable		htGroup = new Hashtable(20), ht2, ht3;
					// htGroupStreamSet works as a set of (group, node, market, product) keys, so
					// each stream is listed once per group even though it has one member row per
					// period.
					MultiIntHashtable	htGroupStreamSet = new MultiIntHashtable(4);
					MultipleIntegerKey	key;
					ArrayList		streams;
					// htStreamPeriodRows maps (group, node, market, product, period) to a member
					// row; it is the lookup used when filling each period cell.
					MultiIntHashtable	htStreamPeriodRows = new MultiIntHashtable(5);
					MultipleIntegerKey	planetModel;

					// A null filter reads the members of every group at once, so grouping is done
					// here in memory instead of one query per table.
					rows = DoNodeFiltering(forPlant ? "PlantGroupMemberDemand" : "MarketGroupMemberDemand", globalModelID, null);
					foreach (DataRow dr3 in rows)
					{
						// Rows missing period, node, product, basis, name, group or market are
						// dropped before indexing; the description column may be null.
						if (!dr3.IsNull(2) && !dr3.IsNull(3) && !dr3.IsNull(4) && !dr3.IsNull(6) && !dr3.IsNull(12) && !dr3.IsNull(14) && !dr3.IsNull(11))
						{
							groupProdID = (int)dr3[4];
							groupID = (int)dr3[14];
							periodID = (int)dr3[2];
							marketID = (int)dr3[11];
							nodeID = (int)dr3[3];

							// Streams keep the order in which they first appear in the member
							// rows, and that order becomes the row order of each group's table.
							if (!htGroup.ContainsKey(groupID))
							{
								streams = new ArrayList(100);
								htGroup.Add(groupID, streams);
							}
							else
								streams = (ArrayList)htGroup[groupID];

							key = new MultipleIntegerKey(4);
							key.SetValue(0, groupID);
							key.SetValue(1, nodeID);
							key.SetValue(2, marketID);
							key.SetValue(3, groupProdID);
							if (!htGroupStreamSet.ContainsKey(key))
							{
								htGroupStreamSet.Add(key, key);
								item = new StreamIdentity();
								item.ID = groupProdID;
								item.MarketID = marketID;
								item.GroupID = groupID;
								item.NodeID = nodeID;
								item.Name = (string)dr3[12];
								item.VWBasisID = (short)dr3[6];
								if (!dr3.IsNull(13))
									item.Description = (string)dr3[13];
								streams.Add(item);
							}

							planetModel = new MultipleIntegerKey(5);
							planetModel.SetValue(0, groupID);
							planetModel.SetValue(1, nodeID);
							planetModel.SetValue(2, marketID);
							planetModel.SetValue(3, groupProdID);
							planetModel.SetValue(4, periodID);
							// A later row with the same five keys is ignored, so the first
							// matching row is the one displayed.
							if (!htStreamPeriodRows.ContainsKey(planetModel))
								htStreamPeriodRows.Add(planetModel, dr3);
						}
					}

					for (i = 0; i < table.Rows.Count; i++)
					{
						dr = table.Rows[i];
						// Second pass: one table per group row with a group ID. A group with no
						// indexed members still gets its headings and possibly its bold group
						// rows.
						if (!dr.IsNull(3))
						{
							groupID = (int)dr[3];
							// Five fixed columns, then periods 12 characters apart with width 11,
							// then the average column; with three periods they start at 84, 96 and
							// 108 and the average at 120.
							FixPositionColumnSpec[]	columns = new FixPositionColumnSpec[6 + colCount];
							columns[0]	= new FixPositionColumnSpec(2, 4);		// ID
							columns[1]	= new FixPositionColumnSpec(7, 21);		// Description
							columns[2]	= new FixPositionColumnSpec(29, 21);	// Market (Plant for plant groups)
							columns[3]	= new FixPositionColumnSpec(51, 21);	// Plant (Market for plant groups)
							columns[4]	= new FixPositionColumnSpec(73, 10);	// UOM
							int start = 84;
							for (j = 0; j < colCount; j++)						// Periods
								columns[5 + j] = new FixPositionColumnSpec(start + j * 12, 11);
							columns[5 + colCount] = new FixPositionColumnSpec(start + colCount * 12, 11);//Average
							
							TableData tableData = pimsReport.CreateTableData(columns);
							tableDataList.AddExistedTable(tableData);
						
							// Only Rate and PeriodTotal assign a caption here.
							if (acrossReportType == AcrossReportType.Rate)
								caption = groupsText + " -- "
									+ GetResourceString("Units") + "/" + timeDescrription;
							else if (acrossReportType == AcrossReportType.PeriodTotal)
								caption = groupsText + " -- "
									+ GetResourceString("Period Totals");

							tableData.Title = caption;
							// As in the down table, only the table from the group table's first
							// row gets a contents anchor, with a suffix naming the report type.
							if (i == 0)
							{
								TocItem	toc = new TocItem();
								toc.TextName = caption;
								if (acrossReportType == AcrossReportType.Rate)
									toc.AnchorName = anchorPrefix + "_Rate";
								else if (acrossReportType == AcrossReportType.PeriodTotal)
									toc.AnchorName = anchorPrefix + "_PeriodTotal";
								toc.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
								tableData.Anchor = toc;
							}

							TableRow	tableRow = tableData.AddRow();
							tableRow.AsHead = true;
							// The product heading spans two columns, covering ID and Description.
							tableRow.AddCell(GetResourceString("Products in Group"),
								CellAlignment.AlignLeft, 2, this.columnWidthPct);
							tableRow.AddCell(GetResourceString(forPlant ? "Plant" : "Market"), CellAlignment.AlignLeft);
							tableRow.AddCell(GetResourceString(forPlant ? "Market" : "Plant"), CellAlignment.AlignLeft);
							tableRow.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);
							double	daysTotal = 0.0;
							double[] days = new double[colCount];
							for (j = 0; j < colCount; j++)
							{
								// Period length and description are fetched by column position j,
								// while values below are looked up by periodIDs[k], so the two are
								// matched only by position.
								days[j] = this.solutionInfo.PeriodDays(solutionID, caseID, j);
								daysTotal += days[j];
								TableCell tableCell = tableRow.AddCell(
									this.solutionInfo.PeriodDescription(solutionID, caseID, j),
									CellAlignment.AlignRight);
								// For period totals, a second heading line shows the period length
								// truncated to whole units by the int cast; for example 30.5 shows
								// as 30.
								if (acrossReportType == AcrossReportType.PeriodTotal)
									tableCell.SecondRowText = ((int)days[j]).ToString() + " " + timeDescrription;
							}
							if (acrossReportType == AcrossReportType.Rate)
								tableRow.AddCell(GetResourceString("Average"),
									CellAlignment.AlignRight);
							else if (acrossReportType == AcrossReportType.PeriodTotal)
							{
								TableCell tableCell = tableRow.AddCell(GetResourceString("Total"),
									CellAlignment.AlignRight);
								// The Total heading shows the summed period lengths, truncated the
								// same way.
								tableCell.SecondRowText = ((int)daysTotal).ToString() + " " + timeDescrription;
							}
							else
								tableRow.AddCell("", CellAlignment.AlignRight);

							caption = GetResourceString("Group:") + " "
								+ groupDataSrc.GetGroupNameByGroupID(globalModelID, groupID);
							caption += " " + groupDataSrc.GetGroupDescByGroupID(globalModelID,
								groupID);
							tableData.AddSubTitle(caption);

							// Per-period running sums of member rates for the bold group row, and
							// flags that blank a period's group figures when units differ or a
							// value is missing.
							double[] columnTotals = new double[colCount];
							bool[] columnMixedFlag = new bool[colCount];
							for (j = 0; j < colCount; j++)
							{
								columnTotals[j] = 0.0;
								columnMixedFlag[j] = false;
							}
							string oldText = "";
							if (htGroup.ContainsKey(groupID))
							{
								streams = (ArrayList)htGroup[groupID];
								for (j = 0; j < streams.Count; j++)
								{
									item = (StreamIdentity)streams[j];

									tableRow = tableData.AddRow();

									// ID
									tableRow.AddCell(item.Name, CellAlignment.AlignLeft, 1, true);
									// Description
									tableRow.AddCell(item.Description, CellAlignment.AlignLeft, 1, true);
									// Market, written after Plant for plant groups
									string marketText = GetMarketDescription(item.MarketID);
									if (!forPlant)
										tableRow.AddCell(marketText, CellAlignment.AlignLeft, 1, true);
									// Plant
									nodeID = item.NodeID;
									if (solutionInfo.IsModelID(solutionID, nodeID))
									{
										caption = solutionInfo.GetModelName(solutionID, nodeID);
										modelID = nodeID;
									}
									else
									{
										caption = solutionInfo.GetDepotDescription(solutionID, nodeID);
										modelID = globalModelID;
									}
									tableRow.AddCell(caption, CellAlignment.AlignLeft, 1, true);
									if (forPlant)
										tableRow.AddCell(marketText, CellAlignment.AlignLeft, 1, true);
									// UOM
									caption = unitOfMeasureInfo.GetUOM(modelID, item.ID, item.VWBasisID);
									tableRow.AddCell(caption, CellAlignment.AlignLeft, 1, true);
									// A member whose units differ from the first non-empty units
									// marks every period column as mixed, so no group totals print
									// in the bold rows.
									if (oldText == "")
										oldText = caption;
									else
										if (oldText != caption)
									{
										for (k = 0; k < colCount; k++)
											columnMixedFlag[k] = true;
									}

									// sumFlag blanks this row's final cell when any period has a
									// row without a value; a period with no row at all just stays
									// empty and does not set it.
									bool	sumFlag = false;
									double	rowSum = 0.0;
									for (k = 0; k < colCount; k++)
									{
										periodID = this.periodIDs[k];
										TableCell tableCell = tableRow.AddCell();
										MultipleIntegerKey k2 = new MultipleIntegerKey(5);
										k2.SetValue(0, groupID);
										k2.SetValue(1, item.NodeID);
										k2.SetValue(2, item.MarketID);
										k2.SetValue(3, item.ID);
										k2.SetValue(4, periodID);
										if (htStreamPeriodRows.ContainsKey(k2))
										{
											dr2 = (DataRow)htStreamPeriodRows[k2];
											if (!dr2.IsNull(5))
											{
												tableCell.Align = CellAlignment.AlignRight;
												double	value = (double)dr2[5];
												// Rate shows the stored value scaled by 1000, while
												// PeriodTotal first multiplies by the period length.
												// For example, 0.010 over 30 days prints as 10 for
												// Rate and as 300 for PeriodTotal.
												if (acrossReportType == AcrossReportType.Rate)
													tableCell.Text = ((double)(value * 1000.0)).ToString("N",
														numberFormatInfo2);
												else if (acrossReportType == AcrossReportType.PeriodTotal)
													tableCell.Text = ((double)(value * days[k] * 1000.0)).ToString("N",
														numberFormatInfo2);
												// Column total
												columnTotals[k] += (double)dr2[5];
												// Row total
												rowSum += (double)dr2[5] * days[k];
											}
											else
											{
												columnMixedFlag[k] = true;
												sumFlag = true;
											}
											// Member columns 8 and 9 are the lower and upper
											// bounds, and only an exact double match with the
											// value flags the cell. When both match, "<" replaces
											// ">" in FlagText, but both notes are added.
											if (!dr2.IsNull(8) && !dr2.IsNull(5) && (double)dr2[8] == (double)dr2[5])
											{
												tableCell.FlagText = ">";
												tableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
											}
											if (!dr2.IsNull(9) && !dr2.IsNull(5) && (double)dr2[9] == (double)dr2[5])
											{
												tableCell.FlagText = "<";
												tableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
											}
										}
									}

									TableCell tableCell2 = tableRow.AddCell();
									tableCell2.Align = CellAlignment.AlignRight;
									// For Rate, the final cell is a day-weighted average. With
									// 0.010 over 30 days and 0.020 over 31 days, rowSum is 0.92
									// and 0.92 / 61 * 1000 prints 15, while PeriodTotal prints
									// 920. daysTotal includes periods where the stream had no row.
									if (!sumFlag)
									{
										if (acrossReportType == AcrossReportType.Rate)
											tableCell2.Text = ((double)(rowSum / daysTotal * 1000.0)).ToString(
												"N", numberFormatInfo2);
										else if (acrossReportType == AcrossReportType.PeriodTotal)
											tableCell2.Text = ((double)(rowSum * 1000.0)).ToString(
												"N", numberFormatInfo2);
									}
								}
							}

							// The bold block needs nodeGroupSales entries for the global model and
							// the group; ht3 then maps period IDs to the group's sales row.
							if (this.nodeGroupSales.ContainsKey(globalModelID))
							{
								ht2 = (Hashtable)this.nodeGroupSales[globalModelID];
								if (ht2.ContainsKey(groupID))
								{
									ht3 = (Hashtable)ht2[groupID];
									
									// GroupName
									tableRow = tableData.AddRow();
									tableRow.Bold = true;
									TableRow tableRow3 = tableData.AddRow();
									tableRow3.Bold = true;
									TableRow tableRow5 = tableData.AddRow();
									tableRow5.Bold = true;
									TableRow tableRow7 = null;
									if (acrossReportType == AcrossReportType.Rate)
									{
										tableRow7 = tableData.AddRow();
										tableRow7.Bold = true;
									}
									tableRow.AddCell(groupDataSrc.GetGroupNameByGroupID(globalModelID, groupID),
										CellAlignment.AlignLeft);
									// The Minimum, Maximum and Marg Val rows start with an empty
									// cell, so their labels fall in the Description column.
									tableRow3.AddCell();
									tableRow5.AddCell();
									if (acrossReportType == AcrossReportType.Rate)
										tableRow7.AddCell();

									// Description
									tableRow.AddCell(groupDataSrc.GetGroupDescByGroupID(globalModelID, groupID),
										CellAlignment.AlignLeft);
									tableRow3.AddCell(GetResourceString("Minimum"), CellAlignment.AlignLeft);
									tableRow5.AddCell(GetResourceString("Maximum"), CellAlignment.AlignLeft);
									if (acrossReportType == AcrossReportType.Rate)
										tableRow7.AddCell(GetResourceString("Marg Val"), CellAlignment.AlignLeft);

									// Market
									tableRow.AddCell();
									tableRow3.AddCell();
									tableRow5.AddCell();
									if (acrossReportType == AcrossReportType.Rate)
										tableRow7.AddCell();

									// Plant
									tableRow.AddCell();
									tableRow3.AddCell();
									tableRow5.AddCell();
									if (acrossReportType == AcrossReportType.Rate)
										tableRow7.AddCell();
									
									// UOM
									tableRow.AddCell();
									tableRow3.AddCell();
									tableRow5.AddCell();
									if (acrossReportType == AcrossReportType.Rate)
										tableRow7.AddCell();

									bool		sumFlag = false;
									double		sum2 = 0.0;
									for (k = 0; k < colCount; k++)
									{
										periodID = this.periodIDs[k];
										TableCell tableCell = tableRow.AddCell();
										TableCell tableCell2 = tableRow3.AddCell();
										TableCell tableCell3 = tableRow5.AddCell();
										TableCell tableCell4 = null;
										if (acrossReportType == AcrossReportType.Rate)
											tableCell4 = tableRow7.AddCell();
										
										// A period missing from ht3 leaves all its cells empty and
										// does not set sumFlag.
										if (ht3.ContainsKey(periodID))
										{
											dr2 = (DataRow)ht3[periodID];
											
											tableCell.Align = CellAlignment.AlignRight;
											// The total and the period's Minimum, Maximum and Marg
											// Val cells are filled only when every member shares
											// units and had a value for this period; otherwise
											// sumFlag blanks the final cell.
											if (!columnMixedFlag[k])
											{
												double value = (double)columnTotals[k];
												if (acrossReportType == AcrossReportType.Rate)
													tableCell.Text = ((double)(value * 1000.0)).ToString("N",
														numberFormatInfo2);
												else if (acrossReportType == AcrossReportType.PeriodTotal)
													tableCell.Text = ((double)(value * days[k] * 1000.0)).ToString("N",
														numberFormatInfo2);
												// sum2 is day-weighted like rowSum, so the final
												// Rate cell is a day-weighted average of the column
												// totals.
												sum2 += (double)columnTotals[k] * days[k];

												// Average
												if (!dr2.IsNull(5))
												{
													// In the group sales row, column 5 is the minimum
													// and column 6 the maximum. The column total is
													// flagged on an exact match with a bound, and "<"
													// replaces ">" when both match.
													if ((double)dr2[5] == (double)columnTotals[k])
													{
														tableCell.FlagText = ">";
														tableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
													}
													// Bounds are stored as rates, so PeriodTotal
													// multiplies them by the period length, as it does
													// for member values.
													if (acrossReportType == AcrossReportType.Rate)
														tableCell2.Text = ((double)((double)dr2[5] * 1000.0)).ToString("N",
															numberFormatInfo2);
													else if (acrossReportType == AcrossReportType.PeriodTotal)
														tableCell2.Text = ((double)((double)dr2[5] * days[k] * 1000.0)).ToString("N",
															numberFormatInfo2);
												}
												if (!dr2.IsNull(6))
												{
													if ((double)dr2[6] == (double)columnTotals[k])
													{
														tableCell.FlagText = "<";
														tableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
													}
													if (acrossReportType == AcrossReportType.Rate)
														tableCell3.Text = ((double)((double)dr2[6] * 1000.0)).ToString("N",
															numberFormatInfo2);
													else if (acrossReportType == AcrossReportType.PeriodTotal)
														tableCell3.Text = ((double)((double)dr2[6] * days[k] * 1000.0)).ToString("N",
															numberFormatInfo2);
													
												}
												// Marginal value appears only in Rate reports,
												// unscaled and with three decimals.
												if (acrossReportType == AcrossReportType.Rate && !dr2.IsNull(7))
													tableCell4.Text = ((double)dr2[7]).ToString("F",
														numberFormatInfo3);
											}
											else
												sumFlag = true;
										}
									}
									
									// Final Average or Total cell for the group; the Minimum and
									// Maximum rows each get an empty cell in the same column.
									TableCell tableCell5 = tableRow.AddCell();
									tableRow3.AddCell();
									tableRow5.AddCell();
									tableCell5.Align = CellAlignment.AlignRight;
									// Rate divides the day-weighted sum by daysTotal, while
									// PeriodTotal prints that sum scaled by 1000.
									if (!sumFlag)
									{
										if (acrossReportType == AcrossReportType.Rate)
											tableCell5.Text = ((double)(sum2 / daysTotal * 1000.0)).ToString(
												"N", numberFormatInfo2);
										else if (acrossReportType == AcrossReportType.PeriodTotal)
											tableCell5.Text = ((double)(sum2 * 1000.0)).ToString(
												"N", numberFormatInfo2);
									}
								}
							}
						}
					}
				}
				// The list holds one table per group row that has a group ID, and is empty when
				// there is none.
				return tableDataList;
			}
		}

		#endregion
	}
}
