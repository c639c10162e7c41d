/*
 * Builds the "Blend Target" report tables for one model. It first loads four filtered row sets
 * into lookup tables: quantity rows and recipe rows, both keyed by an integer pair, and target
 * rows grouped by blend and then by quality. It also keeps the PrBlend rows of type 2 that have
 * targets. Then, for each kept blend and each entry of periodIDs, it emits one six-column table,
 * but only where a quantity row and recipe rows share the key (period ID, blend ID) and the
 * quantity row's column 5 is not near zero. The whole build runs under lock(this) and reads the
 * shared solutionInfo, solutionID, caseID, periodIDs and dataSrcRefList.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Data;


namespace PimsReporting
{
	public partial class SpecificationBlendDataSrc : PimsTableReportDataSrc
	{
		protected TableDataList GetDownBlendTargetTables( IPimsTableReport pimsReport, int modelID )
		{
			lock (this)
			{
				string timeUnit = solutionInfo.GetTextSetting( solutionID ,caseID, modelID, "TIME");
				string moneyUnit = solutionInfo.GetTextSetting( solutionID, caseID, modelID, "MONEY");
				string volUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");

				// Each format is a separate clone of the report's number format, so setting the
				// decimal digits here does not change pimsReport's own format.
				NumberFormatInfo nfi0 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nfi0.NumberDecimalDigits = 0;
				NumberFormatInfo nfi2 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nfi2.NumberDecimalDigits = 2;
				NumberFormatInfo nfi3 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nfi3.NumberDecimalDigits = 3;

				bool bPeriodic = solutionInfo.IsPeriodic(solutionID);
				TableDataList tableDataList = new TableDataList();
				int reportPageCountID = 1;

				ArrayList blendCompIDs = new ArrayList(30);
				Hashtable blendDataHash = new Hashtable(30);
				// Keyed by column 2 and column 4 of each PrBlendQuantity row; the report loop
				// later looks rows up with the pair (period ID, blend ID).
				MultiIntHashtable blendQuantityHash = new MultiIntHashtable( 2 );
				MultiIntHashtable blendRecipeHash = new MultiIntHashtable( 2 );
				Hashtable targetBlendingHash = new Hashtable( 50 );

				// Get Blend Recipe information
				DataRow[] rows3 = DoNodeFiltering("PrBlendQuantity", modelID, null);
				foreach (DataRow row3 in rows3)
				{
					if (!row3.IsNull( 2 )  &&  !row3.IsNull( 4 ))
					{
						int blendID = (int)row3[2];
						int componentID = (int)row3[4];
						MultipleIntegerKey key2 = new MultipleIntegerKey( 2 );
						key2.SetValue( 0, blendID );
						key2.SetValue( 1, componentID );
						blendQuantityHash.Add( key2, row3 );
					}
				}

				DataRow[] rows4 = DoNodeFiltering("PrBlendTarget", modelID, null);
				foreach (DataRow row4 in rows4)
				{
					// Groups targets by column 3, then by quality ID in column 4. Hashtable.Add
					// throws if the same quality appears twice under one column-3 value.
					if (!row4.IsNull( 3 )  &&  !row4.IsNull( 4 ) &&  !row4.IsNull( 5 ))
					{
						int componentID = (int)row4[3];
						int qualityID = (int)row4[4];

						Hashtable hashtable;
						if (!targetBlendingHash.ContainsKey( componentID ))
						{
							hashtable = new Hashtable(50);
							targetBlendingHash.Add( componentID, hashtable );
						}
						else
						{
							hashtable = (Hashtable)targetBlendingHash[componentID];
						}
						hashtable.Add( qualityID, row4 );
					}
				}

				DataRow[] rows = DoNodeFiltering("PrBlend", modelID, null);
				foreach (DataRow row in rows)
				{
					if (!row.IsNull( 3 ) && !row.IsNull( 4 ) && !row.IsNull( 6 ))
					{
						short blendTypeID = (short)row[6];
						// Only blends of type 2 that also have target rows are reported. The first
						// row seen for each ID wins, and blendCompIDs keeps that first-seen order,
						// which becomes the order of the blends in the report.
						if (blendTypeID == 2)
						{
							int blendID = (int)row[4];
							if (targetBlendingHash.ContainsKey( blendID ))
							{
								if (!blendDataHash.ContainsKey( blendID ))
								{
									blendCompIDs.Add(blendID);
									blendDataHash.Add( blendID, row );
								}
							}
						}
					}
				}

				DataRow[] rows2 = DoNodeFiltering("PrBlendRecipe", modelID, null);
				foreach (DataRow row2 in rows2)
				{
					// Unlike the quantity rows, several recipe rows can share one key, so each key
					// holds a list in the order the rows arrive; this list order becomes the order
					// of the quality lines in the table.
					if (!row2.IsNull( 3 )  &&  !row2.IsNull( 4 ) &&  !row2.IsNull( 5 ))
					{
						int blendID = (int)row2[3];
						int componentID = (int)row2[4];
						MultipleIntegerKey key = new MultipleIntegerKey( 2 );
						key.SetValue( 0, blendID );
						key.SetValue( 1, componentID );

						ArrayList list;
						if (!blendRecipeHash.ContainsKey( key ))
						{
							list = new ArrayList(50);
							blendRecipeHash.Add( key, list );
						}
						else
						{
							list = (ArrayList)blendRecipeHash[key];
						}
						list.Add( row2 );
					}
				}

				//Get Targt Quality Penalty
				Hashtable targetBlendPenaltiesHash = null;
				Hashtable periodTargetBlendPenaltiesHash = null;
				Hashtable blendPenaltiesHash = null;
				PenaltyDataSrc penaltyDataSrc = (PenaltyDataSrc) dataSrcRefList[3];
				// The result is read as nested tables: period ID, then the blend name string, then
				// quality name, giving a DoubleValue penalty.
				penaltyDataSrc.GetTargetBlendingPenalties(modelID, ref targetBlendPenaltiesHash);

				UnitOfMeasureInfo uomInfoDataSrc = (UnitOfMeasureInfo)dataSrcRefList[4];

				bool bFirstTime = true;
				foreach (int componentID in blendCompIDs)
				{
					DataRow compData = (DataRow) blendDataHash[componentID];
					if (targetBlendingHash.ContainsKey( componentID ))
					{
						Hashtable targetHash = (Hashtable)targetBlendingHash[componentID];

						// This is the blend's name text from column 3, not the integer ID; it is
						// the key into the penalty tables and is used in titles and anchors. A
						// blend without a name is skipped entirely.
						string blendID;
						if (!compData.IsNull( 3 ))
						{
							blendID = (string)compData[3];
						}
						else
						{
							continue;
						}

						string description;
						if (!compData.IsNull( 5 ))
						{
							description = (string)compData[5];
						}
						else
						{
							description = "";
						}

						bool firstBlendComp = true;
						for (int i=0; i<periodIDs.Length; i++)
						{
							int periodID = periodIDs[i];

							//Get Data for target period
							blendPenaltiesHash = null;
							if (targetBlendPenaltiesHash.ContainsKey( periodID ))
							{
								periodTargetBlendPenaltiesHash = (Hashtable)targetBlendPenaltiesHash[periodID];

								if (periodTargetBlendPenaltiesHash.ContainsKey( blendID ))
								{
									blendPenaltiesHash = (Hashtable)periodTargetBlendPenaltiesHash[blendID];
								}
							}

							double periodDays = solutionInfo.PeriodDays(solutionID, caseID, i);
							MultipleIntegerKey key = new MultipleIntegerKey( 2 );
							key.SetValue( 0, periodID );
							key.SetValue( 1, componentID );

							if (blendQuantityHash.ContainsKey( key )  &&  blendRecipeHash.ContainsKey( key ))
							{
								DataRow row2 = (DataRow)blendQuantityHash[key];
								ArrayList list = (ArrayList)blendRecipeHash[key];

								if (!row2.IsNull( 5 ))
								{
									double totalRatio = (double)row2[5];
									// A total at or below DEFAULT_PRECISION in magnitude produces
									// no table at all for this blend and period.
									if (Math.Abs(totalRatio) > PimsDataSource.DEFAULT_PRECISION)
									{
										// Create 6 column table to store Blending Target Data
										FixPositionColumnSpec[] fixPosColSpec1 = new FixPositionColumnSpec[6];
										fixPosColSpec1[0] = new FixPositionColumnSpec(2,4);
										fixPosColSpec1[1] = new FixPositionColumnSpec(7,21);
										fixPosColSpec1[2] = new FixPositionColumnSpec(29,17);
										fixPosColSpec1[3] = new FixPositionColumnSpec(47,13);
										fixPosColSpec1[4] = new FixPositionColumnSpec(61,11);
										fixPosColSpec1[5] = new FixPositionColumnSpec(73,15);
										TableData tableData= pimsReport.CreateTableData(fixPosColSpec1);
										tableDataList.AddExistedTable(tableData);

										string title;
										if (bPeriodic)
										{
											title = GetResourceString("Blend Target") + " -- " + GetResourceString("Period:") + " "
												+ solutionInfo.PeriodDescription(solutionID, caseID, i);
										}
										else
										{
											title = GetResourceString("Blend Target");
										}
										tableData.Title = title;

										title = GetResourceString("Product:") + " " + " " + blendID + " " + description;
										tableData.AddSubTitle(title);

										// Only the very first table in the whole report gets the
										// top-level contents anchor, and its page becomes the
										// start of the page counter.
										if (bFirstTime)
										{
											TocItem toc = new TocItem();
											toc.TextName = GetResourceString("Blend Target");
											toc.AnchorName = "Blend_Target";
											reportPageCountID = ((IPagingReport)pimsReport).GetCurrentPage();
											toc.PageNumber = reportPageCountID;
											tableData.Anchor = toc;
											bFirstTime = false;
										}

										// The first table of each blend gets an indented
										// sub-entry. Its page is the running counter, which grows
										// by one per table emitted, so every table after the first
										// is counted as one page further on.
										if (firstBlendComp)
										{
											TocItem toc = new TocItem();
											string val = blendID + " " + description;
											toc.TextName = val;

											val = "BlendTarget_";
											val += blendID;
											toc.AnchorName = val;
											toc.PageNumber = reportPageCountID;
											toc.Indent = 4;
											tableData.SubAnchor = toc;

											firstBlendComp = false;
										}
										reportPageCountID++;

										// The two header rows are filled in turn so that their
										// columns line up: row01 has "Component to Blend" spanning
										// 2, then 1, then 2, then 1 cells, and row02 has six
										// single cells in the same six columns.
										TableRow row01 = tableData.AddRow();
										row01.AsHead = true;		// Print this row in each page
										row01.AddCell(GetResourceString("Component to Blend"), CellAlignment.AlignLeft, 2, true);

										TableRow row02 = tableData.AddRow();
										row02.AsHead = true;		// Print this row in each page
										row02.AddCell("", CellAlignment.AlignLeft);
										row02.AddCell("", CellAlignment.AlignLeft);
										row01.AddCell(GetResourceString("Target Recipe"), CellAlignment.AlignCenter);
										row02.AddCell(GetResourceString("Vol%"), CellAlignment.AlignRight);
										row01.AddCell(GetResourceString("Actual Recipe"), CellAlignment.AlignCenter,2);

										string compVolUnit = volUnit;
										// A unit set for this blend overrides the model's VOL unit
										// in the quantity header; a null or empty result keeps the
										// model unit.
										string custVolUnit = uomInfoDataSrc.GetUOM(modelID, componentID, 1);
										if (!string.IsNullOrEmpty(custVolUnit))
										{
											compVolUnit = custVolUnit;
										}
										row02.AddCell(compVolUnit + "/" + timeUnit, CellAlignment.AlignRight);
										row02.AddCell(GetResourceString("Vol%"), CellAlignment.AlignRight,1,true);
										row01.AddCell(GetResourceString("Penalties"), CellAlignment.AlignCenter);
										row02.AddCell(moneyUnit + "/" + timeUnit, CellAlignment.AlignRight);

										TableRow otherRow;
										TableCell otherCell;
										double percentValue;

										//Variables to store Block Total Info
										double totalProduction = 0;
										double totalPercentValue = 0;
										double totalPenalty = 0;

										ArrayList penaltyCellList = new ArrayList();
										Hashtable penaltyCellHash = new Hashtable();

										foreach (DataRow row3 in list)
										{
											if (!row3.IsNull( 6 ) && !row3.IsNull( 9 ))
											{
												int qualityID = (int)row3[5];
												double quantity = (double)row3[6];
												// A quality line with zero quantity is still shown
												// when it has a target, so that missing components
												// stay visible against their target.
												if (quantity != 0 || targetHash.ContainsKey( qualityID ))
												{
													totalProduction += quantity;

													var qualityName = (string)row3[9];

													DoubleValue penaltyValue = null;
													if ((blendPenaltiesHash != null) && (blendPenaltiesHash.ContainsKey( qualityName )))
													{
														penaltyValue = (DoubleValue)blendPenaltiesHash[qualityName];
													}

													//Add to Quality name column
													otherRow = tableData.AddRow();
													otherRow.AddCell(qualityName, CellAlignment.AlignLeft, 1, true);

													string varValue;
													if (!row3.IsNull( 10 ))
													{
														varValue = (string)row3[10];
													}
													else
														varValue = "";

													otherRow.AddCell(varValue, CellAlignment.AlignLeft, 1, true);

													otherCell = otherRow.AddCell();
													otherCell.Align = CellAlignment.AlignRight;
													//Add target Recipe %
													if (targetHash.ContainsKey(qualityID))
													{
														var dataRow = (DataRow)targetHash[qualityID];
														// The target fraction is shown as a percent, so 0.25
														// is printed as "25.00". The sum goes into the Total
														// row and is not forced to 100.
														percentValue = ((double)dataRow[5]) * 100;

														totalPercentValue += percentValue;

														otherCell.Text = percentValue.ToString("F", nfi2);
													}

													//Add Quantity  Column
													otherCell = otherRow.AddCell();
													otherCell.Align = CellAlignment.AlignRight;
													// Quantities are shown times 1000 with no decimals;
													// for example, 0.0124 is printed as "12".
													otherCell.Text = (quantity * 1000).ToString("N", nfi0);

													//Add Recipe column
													otherCell = otherRow.AddCell();
													otherCell.Align = CellAlignment.AlignRight;
													// The actual-recipe percent needs the block's total
													// production, which is only known after every line
													// is read, so the cell is kept here with its
													// quantity and filled in the loop below.
													penaltyCellList.Add(otherCell);
													var penalty = new DoubleValue
													{
														Val = quantity
													};
													penaltyCellHash.Add(otherCell, penalty);

													//Add Penalty Column
													otherCell = otherRow.AddCell();
													otherCell.Align = CellAlignment.AlignRight;
													// Only penalties that were found and not flagged bad
													// are printed and added to the total. Lines with no
													// penalty stay blank and add nothing.
													if ((penaltyValue != null) && (!penaltyValue.BadValue))
													{
														otherCell.Text = penaltyValue.Val.ToString("F", nfi3);
														totalPenalty += penaltyValue.Val;
													}
												}
											}
										}

										// Set Percent for Recipe
										foreach (TableCell cell in penaltyCellList)
										{
											if (penaltyCellHash.ContainsKey(cell))
											{
												var penalty = (DoubleValue)penaltyCellHash[cell];
												// Each share is its quantity over the block total.
												// For example, quantities 0.03 and 0.01 give a total
												// of 0.04 and shares of 75.00 and 25.00. If the
												// total is zero, every cell stays blank.
												if (totalProduction != 0 && (!penalty.BadValue))
												{
													percentValue = penalty.Val / totalProduction;
													cell.Text = (percentValue * 100).ToString("F", nfi2);
												}
											}
										}

										otherRow = tableData.AddRow();
										otherRow.Bold = true;
										otherRow.AddCell();
										otherRow.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);

										//Print Total Pct%
										otherCell = otherRow.AddCell();
										otherCell.Align = CellAlignment.AlignRight;
										otherCell.Text = totalPercentValue.ToString("F", nfi2);

										//Print quantity
										otherCell = otherRow.AddCell();
										otherCell.Align = CellAlignment.AlignRight;
										otherCell.Text = (totalProduction * 1000).ToString("N", nfi0);

										//Print Pct
										otherCell = otherRow.AddCell();
										otherCell.Align = CellAlignment.AlignRight;
										// The actual-recipe total is always printed as 100.00,
										// since the shares were taken from the same total, even
										// when the cells above were left blank.
										otherCell.Text = (100d).ToString("F", nfi2);

										//Print Total penalty
										otherCell = otherRow.AddCell();
										otherCell.Align = CellAlignment.AlignRight;
										otherCell.Text = totalPenalty.ToString("F", nfi3);
									}
								}
							}
						}
					}
				}
				// Tables are added to the list as soon as they are created, so it holds them in
				// blend order, then period order. It is empty when no blend and period passed
				// every check.
				return tableDataList;
			}
		}
	}

}
