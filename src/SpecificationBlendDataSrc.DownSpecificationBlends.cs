/*
 * Builds the down-report Specification Blend section for one model: for each exact-amount product
 * blend and each period with a large enough blend quantity, it emits a component table, an
 * optional excluded-component table, a quality table, an additive usage table and a reformulated
 * gasoline table. All blend, recipe, quality, susceptibility, bonus-interaction and reformulation
 * rows are first indexed into hashtables keyed mostly by (period, blend). A single nested loop
 * over blends and periods then reads those indexes. Quality values, purchase activity and units of
 * measure come from the data sources held in dataSrcRefList at indexes 0, 1 and 4.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Data;

namespace PimsReporting
{
	public partial class SpecificationBlendDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// Returns null when the BLNREP setting selects neither volume nor weight. Otherwise it
		/// returns a list that may be empty when no blend and period passes the filters. Tables are
		/// appended in page order, and each follow-on table sets StartNewPage to false so it stays
		/// with the component table above it.
		/// </summary>
		protected TableDataList GetDownSpecificationBlendTables(IPimsTableReport pimsReport, int modelID)
		{
			// The whole build runs under a lock on this instance, so two reports cannot build from
			// the shared solution, case and period fields at the same time.
			lock(this)
			{
				int blendID;
				int periodID;
				int allocationID;
				int propertyID;
				int recipeID;
				int boundID;
				int qualityID;
				int prodStreamBlendBasisID;
				// These unit labels are model-level defaults. Later, vol and wt are overwritten by
				// any per-blend unit of measure, and the override stays in effect for the blends
				// that follow.
				string time = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				string money = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
				string vol = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string wt = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");
				// Blend and period pairs whose absolute allocated quantity is not greater than
				// this setting get no tables.
				double valueFilter = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "BlendSpecReportValueFilter");
				// Each copy of the report's number format differs only in decimal digits. nf0 is
				// for quantities, nf2 for percentages, nf3 for marginal values and nf4 for quality
				// values.
				NumberFormatInfo nf0 = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nf0.NumberDecimalDigits = 0;
				NumberFormatInfo nf2 = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nf2.NumberDecimalDigits = 2;
				NumberFormatInfo nf4 = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nf4.NumberDecimalDigits = 4;
				NumberFormatInfo nf3 = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nf3.NumberDecimalDigits = 3;

				// A value of 0 counts as volume, Weight adds weight columns and Both adds both.
				ReportBaseType reportType = (ReportBaseType) solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "BLNREP");
				bool forVolume = ((int)reportType == 0) || (reportType == ReportBaseType.Both);
				bool forWeight = (reportType == ReportBaseType.Weight) || (reportType == ReportBaseType.Both);
				// With neither basis there is no component column to show, so no tables are built.
				if (!forVolume && !forWeight)
					return null;

				// The list keeps blend IDs in first-seen order so the output order follows the
				// PrBlend rows, while the hashtable gives the row for each blend.
				ArrayList prodBlendList = new ArrayList(30);
				Hashtable prodBlendTable = new Hashtable(30);

				// The tables below are keyed by a two-slot MultipleIntegerKey. Every one except
				// ignoreSusceptibilityTable uses (period, blend). ignoreSusceptibilityTable uses
				// (blend, quality) and marks qualities that also appear as additives.
				MultiIntHashtable allocAmountTable = new MultiIntHashtable(2);
				MultiIntHashtable prodBlendRecipeTable = new MultiIntHashtable(2);
				MultiIntHashtable prodBlendQualityTable = new MultiIntHashtable(2);
				MultiIntHashtable qualityPropertyTable = new MultiIntHashtable(2);
				MultiIntHashtable prodBlendSusceptibilityTable = new MultiIntHashtable(2);
				MultiIntHashtable ignoreSusceptibilityTable = new MultiIntHashtable(2);

				// Maps a quality description to its quality ID. Only the first ID seen for a
				// description is kept.
				Hashtable atomicNumList = new Hashtable(100);
				Hashtable reformTable = new Hashtable(50);

				// reformTable holds the first reformulation description per blend.
				// reformulatedList keeps all of them, so a period-specific entry can be chosen
				// later.
				List<RFGDescription> reformulatedList = new List<RFGDescription>();
				Hashtable purchaseSaleRecord = null;

				Hashtable periodPurchaseSaleRecord;

				ArrayList subRows;
				ArrayList boundedPropList;
				ArrayList susceptibilityList;

				MultipleIntegerKey allocAmountKey, prodBlendRecipeKey, prodBlendQualityKey, prodBlendSusceptibilityKey, ignoreSusceptibilityKey;
				RFGDescription qualityDescTmp;
				
				int numPeriod = this.periodIDs.Length;
				bool isPeriodic = this.solutionInfo.IsPeriodic(solutionID);
				double amount = 0, value = 0;
				string tableTitle;
				double qualValMin, qualValProp = 0, qualValMax;
				
				bool matchFound = false;
				bool matchUFound = false;
				double periodDays;

				TableDataList resultTableList = new TableDataList();
				TableData table, tableData;
				TableRow fHeadRow, headRow, row;
				TableCell cell, valueCell;
				TocItem tocItem;

				int page = 1;
				// Index passed to GetCell on the quality table's heading row to attach the money
				// per unit per volume second-line text.
				int qualitySubColInd = 4;
				string[] specColumnTitles = 
				{
					GetResourceString("Product Qualities") ,
					GetResourceString("Product Qualities"),
					GetResourceString("Minimum") ,
					GetResourceString("Product") , 
					GetResourceString("Maximum"),
					GetResourceString("Marg Val")
				};
				CellAlignment[] specColAlignments =
				{
					CellAlignment.AlignLeft,
					CellAlignment.AlignLeft,
					CellAlignment.AlignRight,
					CellAlignment.AlignRight,
					CellAlignment.AlignRight,
					CellAlignment.AlignRight
				};
				// These are reused for every component table. valueCellList keeps the percentage
				// cells in row order, and the two hashtables hold the raw amount behind each cell
				// until the column total is known.
				ArrayList valueCellList = new ArrayList(50);
				Hashtable valueCellVolumeTable = new Hashtable(50);
				Hashtable valueCellWeightTable = new Hashtable(50);
				DoubleValue valueObj;



				string reportTableName = GetResourceString("Specification Blend");
				string blendNameHead = GetResourceString("Product:") + " ";
				string anchorNameStr = "Specification_Blend";
				string anchorNameHead = "SpecBlend_";
				string productStreamDescription, blendBasisDescription, additiveDescription, gasolineType, equation, area;

				// Each DoNodeFiltering call returns the rows of the named table for this model.
				// The loops below assume these arrays are non-null, while the bonus-interaction
				// arrays are null-checked.
				DataRow[] prodBlendRows = DoNodeFiltering("PrBlend", modelID, null);
				DataRow[] prodBlendAllocAmtRows = DoNodeFiltering("PrBlendQuantity", modelID, null);
				DataRow[] prodBlendRecipeRows = DoNodeFiltering("PrBlendRecipe", modelID, null);
				DataRow[] prodBlendQualityRows = DoNodeFiltering("PrBlendQuality", modelID, null);
				DataRow[] prodBlendSusceptibilityRows = DoNodeFiltering("PrSusceptibility", modelID, null);
				DataRow[] reformulatedRows = DoNodeFiltering("PrRFGDescription", modelID, null);
				DataRow cursor, currentRow;

				// The casts depend on the fixed order of dataSrcRefList: quality source at 0,
				// purchase and sale source at 1, unit-of-measure info at 4.
				StreamQualityDataSrc qualityDataSrc = (StreamQualityDataSrc)dataSrcRefList[0];
				UtilityPurchaseSaleDataSrc puSaDataSrc = (UtilityPurchaseSaleDataSrc)dataSrcRefList[1];
				// Fills purchaseSaleRecord with a hashtable keyed by period ID whose values are
				// hashtables keyed by allocation ID. The additive section tests these keys before
				// printing a row.
				puSaDataSrc.GetUtilityPurchaseActivity(modelID, ref purchaseSaleRecord);
				UnitOfMeasureInfo uom = (UnitOfMeasureInfo)dataSrcRefList[4];

				DataRow[] specBounds1Rows = DoNodeFiltering("PrBonusInteraction", modelID, "InteractionTypeID=1");
				DataRow[] specBounds2Rows = DoNodeFiltering("PrBonusInteraction", modelID, "InteractionTypeID=2");
				DataRow bcursor;
				// Bonus interaction rows of both interaction types are indexed by a four-slot key
				// built from columns 2, 4, 5 and 6. The inspection lookup fills slot 2 with the
				// quality ID and slot 3 with the recipe ID, so columns 5 and 6 are matched against
				// those.
				MultiIntHashtable propBoundTable = new MultiIntHashtable(4);
				MultipleIntegerKey propBoundKey;
				double origPropVal, tmpPropVal;
				bool firstTable;
				if (specBounds1Rows != null)
				foreach (DataRow row1 in specBounds1Rows)
				{
					// Rows missing any key column are skipped rather than indexed under a partial
					// key.
					if (!row1.IsNull(2) && !row1.IsNull(4) && !row1.IsNull(5) && !row1.IsNull(6))
					{
						periodID = (int)row1[2];
						blendID = (int)row1[4];
						propertyID = (int)row1[5];
						qualityID = (int)row1[6];
						MultipleIntegerKey propBndKey = new MultipleIntegerKey(4);
						propBndKey.SetValue(0, periodID);
						propBndKey.SetValue(1, blendID);
						propBndKey.SetValue(2, propertyID);
						propBndKey.SetValue(3, qualityID);
						propBoundTable.Add(propBndKey, row1);
					}
				}
				// Type 2 rows go into the same table as type 1 rows and use the same key layout.
				if (specBounds2Rows != null)
				foreach (DataRow row1 in specBounds2Rows)
				{
					if (!row1.IsNull(2) && !row1.IsNull(4) && !row1.IsNull(5) && !row1.IsNull(6))
					{
						periodID = (int)row1[2];
						blendID = (int)row1[4];
						propertyID = (int)row1[5];
						qualityID = (int)row1[6];
						MultipleIntegerKey propBndKey = new MultipleIntegerKey(4);
						propBndKey.SetValue(0, periodID);
						propBndKey.SetValue(1, blendID);
						propBndKey.SetValue(2, propertyID);
						propBndKey.SetValue(3, qualityID);
						propBoundTable.Add(propBndKey, row1);
					}
				}
				
				// Table: PrBlendQuantity
				// Mapping: allocAmountTable
				foreach (DataRow row1 in prodBlendAllocAmtRows)
				{
					// One allocated-quantity row is stored per (period, blend). Column 5 of that
					// row is the amount tested against valueFilter.
					if (!row1.IsNull(2) && !row1.IsNull(4))
					{
						periodID = (int)row1[2];
						blendID = (int)row1[4];
						allocAmountKey = new MultipleIntegerKey(2);
						allocAmountKey.SetValue(0, periodID);
						allocAmountKey.SetValue(1, blendID);
						allocAmountTable.Add(allocAmountKey, row1);
					}
				}

				// Table: PrBlend
				// Filter: prodStreamBlendBasisID = SpecBlend.ExactAmount
				// Mapping: prodBlendList
				foreach (DataRow row1 in prodBlendRows)
				{
					// Only blends whose basis in column 6 equals SpecBlend.ExactAmount are
					// reported. Column 6 is read as a short.
					if (!row1.IsNull(3) && !row1.IsNull(4) && !row1.IsNull(6))
					{
						prodStreamBlendBasisID = (short)row1[6];
						if (prodStreamBlendBasisID == (int)SpecBlend.ExactAmount)
						{
							blendID = (int)row1[4];
							// When a blend appears in several rows, the first row supplies its
							// description and basis text.
							if (!prodBlendTable.ContainsKey(blendID))
							{
								prodBlendList.Add(blendID);
								prodBlendTable.Add(blendID, row1);
							}
						}
					}
				}

				// Table: PrBlendRecipe
				// Mapping: prodBlendRecipeTable
				foreach (DataRow row1 in prodBlendRecipeRows)
				{
					// The period here comes from column 3, not column 2 as in the other tables,
					// and all recipe rows of one (period, blend) are collected into a list in row
					// order.
					if (!row1.IsNull(3) && !row1.IsNull(4) && !row1.IsNull(5))
					{
						periodID = (int)row1[3];
						blendID = (int)row1[4];
						prodBlendRecipeKey = new MultipleIntegerKey(2);
						prodBlendRecipeKey.SetValue(0, periodID);
						prodBlendRecipeKey.SetValue(1, blendID);;
						if (!prodBlendRecipeTable.ContainsKey(prodBlendRecipeKey))
						{
							subRows = new ArrayList(50);
							prodBlendRecipeTable.Add(prodBlendRecipeKey, subRows);
						}
						else
						{
							subRows = (ArrayList)prodBlendRecipeTable[prodBlendRecipeKey];
						}
						subRows.Add(row1);
					}
				}

				// Table: PrBlendQuality
				// Mapping: atomicNumList
				foreach (DataRow row1 in prodBlendQualityRows)
				{
					// This first pass over the quality rows only builds the description to quality
					// ID map. It must finish before the susceptibility loop, which looks additives
					// up by description.
					if (!row1.IsNull(5) && !row1.IsNull(13))
					{
						qualityID = (int)row1[5];
						productStreamDescription = (string)row1[13];
						if (!atomicNumList.ContainsKey(productStreamDescription))
						{
							atomicNumList.Add(productStreamDescription, qualityID);
						}
					}
				}

				// Table: PrSusceptibility
				// Mapping: prodBlendSusceptibilityTable
				// Mapping: ignoreSusceptibilityTable
				foreach (DataRow row1 in prodBlendSusceptibilityRows)
				{
					// Susceptibility rows are grouped per (period, blend) for the additive usage
					// table. Column 9 holds the additive description.
					if (!row1.IsNull(2) && !row1.IsNull(4) && !row1.IsNull(5) && !row1.IsNull(6) && !row1.IsNull(9))
					{
						periodID = (int)row1[2];
						blendID = (int)row1[4];
						productStreamDescription = (string)row1[9];
						prodBlendSusceptibilityKey = new MultipleIntegerKey(2);
						prodBlendSusceptibilityKey.SetValue(0, periodID);
						prodBlendSusceptibilityKey.SetValue(1, blendID);
						if (!prodBlendSusceptibilityTable.ContainsKey(prodBlendSusceptibilityKey))
						{
							susceptibilityList = new ArrayList(20);
							prodBlendSusceptibilityTable.Add(prodBlendSusceptibilityKey, susceptibilityList);
						}
						else
						{
							susceptibilityList = (ArrayList)prodBlendSusceptibilityTable[prodBlendSusceptibilityKey];
						}
						susceptibilityList.Add(row1);
						// An additive whose description is also a quality name marks that (blend,
						// quality). This keeps the quality out of the limiting-quality columns
						// built next, so this loop must run before the second quality pass.
						if (atomicNumList.ContainsKey(productStreamDescription))
						{
							qualityID = (int)atomicNumList[productStreamDescription];
							ignoreSusceptibilityKey = new MultipleIntegerKey(2);
							ignoreSusceptibilityKey.SetValue(0, blendID);
							ignoreSusceptibilityKey.SetValue(1, qualityID);
							ignoreSusceptibilityTable.Add(ignoreSusceptibilityKey, ignoreSusceptibilityKey);
						}
					}
				}

				// Table: PrBlendQuality
				// Mapping: prodBlendQualityTable
				// Mapping: qualityPropertyTable
				foreach (DataRow row1 in prodBlendQualityRows)
				{
					// The second pass groups every complete quality row per (period, blend) for
					// the quality table. It also collects the limiting qualities whose values are
					// shown per component.
					if (!row1.IsNull(2) && !row1.IsNull(4) && !row1.IsNull(5) && !row1.IsNull(13))
					{
						periodID = (int)row1[2];
						blendID = (int)row1[4];
						qualityID = (int)row1[5];
						prodBlendQualityKey = new MultipleIntegerKey(2);
						prodBlendQualityKey.SetValue(0, periodID);
						prodBlendQualityKey.SetValue(1, blendID);
						if (!prodBlendQualityTable.ContainsKey(prodBlendQualityKey))
						{
							subRows = new ArrayList(50);
							prodBlendQualityTable.Add(prodBlendQualityKey, subRows);
						}
						else
						{
							subRows = (ArrayList)prodBlendQualityTable[prodBlendQualityKey];
						}
						subRows.Add(row1);
						bool boundFound = false;
						// A quality counts as limiting only when all of these hold: its bound mode
						// in column 12 is MinimumMaximum, it is not marked as an additive, and its
						// marginal value in column 11 exceeds DEFAULT_PRECISION in magnitude.
						if (!row1.IsNull(6) && !row1.IsNull(12) && !row1.IsNull(11))
						{
							amount = (double)row1[6];
							boundID = (short)row1[12];
							// Column 12 is read as a short, as are the other small ID columns in
							// these tables.
							if (boundID == (int)GapMode.MinimumMaximum)
							{
								ignoreSusceptibilityKey = new MultipleIntegerKey(2);
								ignoreSusceptibilityKey.SetValue(0, blendID);
								ignoreSusceptibilityKey.SetValue(1, qualityID);
								if (!ignoreSusceptibilityTable.ContainsKey(ignoreSusceptibilityKey))
								{
									if (Math.Abs((double)row1[11]) > PimsDataSource.DEFAULT_PRECISION)
									{
										boundFound = true;
									}
									if (boundFound)
									{
										if (!qualityPropertyTable.ContainsKey(prodBlendQualityKey))
										{
											boundedPropList = new ArrayList(10);
											qualityPropertyTable.Add(prodBlendQualityKey, boundedPropList);
										}
										else
										{
											boundedPropList = (ArrayList)qualityPropertyTable[prodBlendQualityKey];
										}
										boundedPropList.Add(row1);
									}
								}
							}
						}
					}
				}

				// Table: PrRFGDescription
				// Mapping: reformtable
				foreach (DataRow row1 in reformulatedRows)
				{
					// Rows without a blend ID in column 3 are skipped. Every other field is
					// optional, and a null column leaves that field of the new description unset.
					if (!row1.IsNull(3))
					{
						blendID = (int)row1[3];
						qualityDescTmp = new RFGDescription();
						qualityDescTmp.blendID = blendID;
						if (!row1.IsNull(4))
							qualityDescTmp.blendTypeID = (short)row1[4];
						if (!row1.IsNull(5))
							qualityDescTmp.areaID = (short)row1[5];
						if (!row1.IsNull(6))
							qualityDescTmp.phaseID = (short)row1[6];
						if (!row1.IsNull(7))
							qualityDescTmp.seasonID = (short)row1[7];
						if (!row1.IsNull(8))
							qualityDescTmp.equationID = (short)row1[8];
						if (!row1.IsNull(9))
							qualityDescTmp.blendType = (string)row1[9];
						if (!row1.IsNull(10))
							qualityDescTmp.equation = (string)row1[10];
						if (!row1.IsNull(11))
							qualityDescTmp.area = (string)row1[11];
						if (!row1.IsNull(12))
							qualityDescTmp.phase = (string)row1[12];
						if (!row1.IsNull(13))
							qualityDescTmp.season = (string)row1[13];
						// If column 14 cannot be cast to a short, the exception is swallowed and
						// the description keeps its unset period, so it can only serve as the
						// blend-wide fallback.
						try
						{
							if (!row1.IsNull(14))
								qualityDescTmp.periodID = (short)row1[14];
						}
						catch
						{
						}

						// The first description per blend becomes that blend's default, and every
						// description still goes into reformulatedList for the period match later.
						if (!reformTable.ContainsKey(blendID))
						{
							reformTable.Add(blendID, qualityDescTmp);
						}

						reformulatedList.Add(qualityDescTmp);
					}
				}

				// Marks that the section-level table of contents anchor has not yet been attached.
				// Only the first table emitted for the whole report gets it.
				firstTable = true;
		
				// Blends are visited in PrBlend order and periods in periodIDs order, so tables
				// come out grouped by blend, then period.
				for(int i = 0; i < prodBlendList.Count; i++)
				{
					blendID = (int)prodBlendList[i];
					cursor = (DataRow)prodBlendTable[blendID];
					if (!cursor.IsNull(3))
						productStreamDescription = (string)cursor[3];
					else
						productStreamDescription = "";
					if (!cursor.IsNull(5))
						blendBasisDescription = (string)cursor[5];
					else
						blendBasisDescription = "";
					// Reset per blend so that only the blend's first emitted period table carries
					// the blend's table of contents entry.
					bool first = true;
					for(int j=0; j < numPeriod; j++)
					{
						periodID = periodIDs[j];
						// The period length is looked up by period index j, not by periodID. It is
						// used only to turn an excluded component's total marginal value into a
						// per-day value.
						periodDays = (double)solutionInfo.PeriodDays(solutionID, caseID, j);
						prodBlendRecipeKey = new MultipleIntegerKey(2);
						prodBlendRecipeKey.SetValue(0, periodID);
						prodBlendRecipeKey.SetValue(1, blendID);
						// A period gets tables only if allocation rows exist at all, the blend has
						// both an allocation row and recipe rows for that period, and the
						// allocated amount passes the value filter.
						if (prodBlendAllocAmtRows.Length>0)
						{
							if (allocAmountTable.ContainsKey(prodBlendRecipeKey))
							{
								if (prodBlendRecipeTable.ContainsKey(prodBlendRecipeKey))
								{
									currentRow  = (DataRow)allocAmountTable[prodBlendRecipeKey];
									subRows  = (ArrayList)prodBlendRecipeTable[prodBlendRecipeKey];

									// Here the (period, blend) recipe key is also used to look up
									// the limiting qualities, because all of these tables share
									// that key layout.
									if (qualityPropertyTable.ContainsKey(prodBlendRecipeKey))
									{
										boundedPropList = (ArrayList)qualityPropertyTable[prodBlendRecipeKey];
									}
									else
									{
										boundedPropList = null;
									}

									if (!currentRow.IsNull(5))
									{
										amount = (double)currentRow[5];
										if (Math.Abs(amount) > valueFilter)
										{
											// The column count is two for each active basis
											// (quantity and percentage) plus one per limiting
											// quality, on top of the two name columns.
											int countMainCol = 0;
											if (forVolume)
												countMainCol += 2;
											if (forWeight)
												countMainCol += 2;
											if (boundedPropList != null)
												countMainCol += boundedPropList.Count;
											FixPositionColumnSpec[] colSpec = new FixPositionColumnSpec[2 + countMainCol];
											colSpec[0] = new FixPositionColumnSpec(2, 4);
											colSpec[1] = new FixPositionColumnSpec(7, 21);
											int colSpecIndex = 0;
											// Column specs give a start position and a width, and
											// each column starts one past the previous end. With
											// both bases the spec columns are (29,13), (43,11),
											// (55,13), (69,11), and limiting-quality columns start
											// at 81.
											int pos = 29;
											if (forVolume)
											{
												colSpec[2 + colSpecIndex++] = new FixPositionColumnSpec(pos, 13);
												pos += 14;
												colSpec[2 + colSpecIndex++] = new FixPositionColumnSpec(pos, 11);
												pos += 12;
											}
											if (forWeight)
											{
												colSpec[2 + colSpecIndex++] = new FixPositionColumnSpec(pos, 13);
												pos += 14;
												colSpec[2 + colSpecIndex++] = new FixPositionColumnSpec(pos, 11);
												pos += 12;
											}
											if (boundedPropList != null)
											{
												// Limiting-quality column width shrinks as their
												// number grows. One column is 36 wide, two are 17
												// each (positions 81 and 99 with both bases), and
												// three or more are 12 each.
												int countBound = 12;
												if (boundedPropList.Count < 2) 
													countBound *= 3;
												else if(boundedPropList.Count == 2)
													countBound = 17;
												for(int k=0; k < boundedPropList.Count; k++)
												{
													colSpec[2 + colSpecIndex++] = new FixPositionColumnSpec(pos, countBound);
													pos += countBound + 1;
												}
											}
											table = pimsReport.CreateTableData(colSpec);
											resultTableList.AddExistedTable(table);
		
											// Periodic solutions add the period description to the
											// title, for example "Specification Blend -- Period: "
											// followed by that text.
											if (isPeriodic)
											{
												tableTitle = reportTableName + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, j);
											}
											else
											{
												tableTitle = reportTableName;
											}
											table.Title = tableTitle;
											tableTitle = blendNameHead + " " + productStreamDescription + " " + blendBasisDescription;
											table.AddSubTitle(tableTitle);
											// The section anchor uses the paging report's current
											// page, read once, when the first table is created.
											if(firstTable)
											{
												tocItem = new TocItem();
												tocItem.TextName = reportTableName;
												tocItem.AnchorName = anchorNameStr;
												page = ((IPagingReport)pimsReport).GetCurrentPage();
												tocItem.PageNumber = page;
												table.Anchor = tocItem;
												firstTable = false;
											} 

											// The blend's sub-anchor reuses the page counter.
											// Because that counter only advances by one per
											// component table, later blends get page numbers
											// estimated from the number of tables emitted so far.
											if(first)
											{
												tocItem = new TocItem();
												tableTitle = productStreamDescription + " " + blendBasisDescription;
												tocItem.TextName = tableTitle;
												tableTitle = anchorNameHead;
												tableTitle += productStreamDescription;
												tocItem.AnchorName = tableTitle;
												tocItem.PageNumber = page;
												tocItem.Indent = 4;
												table.SubAnchor = tocItem;
												first = false;
											}
											page++;
											headRow = table.AddRow();
											headRow.AsHead = true;
											// Two heading rows are built side by side. headRow
											// holds the column titles, and fHeadRow is a second
											// line that stays blank except for the
											// limiting-quality names.
											headRow.AddCell(GetResourceString("Component to Blend"), CellAlignment.AlignLeft, 2, true);
											fHeadRow = table.AddRow();
											fHeadRow.AsHead = true;
											fHeadRow.AddCell("", CellAlignment.AlignLeft, 1);
											fHeadRow.AddCell("", CellAlignment.AlignLeft, 1);
											if (forVolume)
											{
												// A non-empty per-blend unit of measure (code 1 for
												// volume, 0 for weight) replaces the default label
												// for this and all later headings in the call.
												string volText = uom.GetUOM(modelID, blendID, 1);
												if (!String.IsNullOrEmpty(volText))
													vol = volText;
												headRow.AddCell(vol + "/" + time, CellAlignment.AlignRight, 1, true);
												headRow.AddCell(GetResourceString("Vol%"), CellAlignment.AlignRight, 1, true);
												fHeadRow.AddCell("", CellAlignment.AlignRight, 1, true);
												fHeadRow.AddCell("", CellAlignment.AlignRight, 1, true);
											}
											if (forWeight)
											{
												string wtText = uom.GetUOM(modelID, blendID, 0);
												if (!String.IsNullOrEmpty(wtText))
													wt = wtText;
												headRow.AddCell(wt + "/" + time, CellAlignment.AlignRight, 1, true);
												headRow.AddCell(GetResourceString("Wt%"), CellAlignment.AlignRight, 1, true);
												fHeadRow.AddCell("", CellAlignment.AlignRight, 1, true);
												fHeadRow.AddCell("", CellAlignment.AlignRight, 1, true);
											}
											
											if (boundedPropList != null && boundedPropList.Count > 0)
											{
												headRow.AddCell(GetResourceString("Inspections for Limiting Qualities"), CellAlignment.AlignCenter, boundedPropList.Count);
												for(int k=0; k < boundedPropList.Count; k++)
												{
													cursor = (DataRow)boundedPropList[k];
													tableTitle = (string)cursor[13];
													fHeadRow.AddCell(tableTitle, CellAlignment.AlignRight, 1, true);
												}
											}

											// Per-table totals start from zero. The excluded table
											// is created only when the first zero-amount component
											// is met, so blends without such components get none.
											TableData excludedTable = null;
											double valueVol = 0;
											double valueWgt = 0;
											valueCellList.Clear();
											valueCellVolumeTable.Clear();
											valueCellWeightTable.Clear();
											foreach(DataRow recipeRow  in subRows) 
											{
												// Components need a volume amount in column 6 and a
												// name in column 9. The volume total includes every
												// such row, zero amounts included, though those add
												// nothing.
												if (!recipeRow.IsNull(6) && !recipeRow.IsNull(9))
												{
													recipeID = (int)recipeRow[5];;
													amount = (double)recipeRow[6];
													valueVol += amount;
													// Components with a non-zero volume amount get a row
													// in the main table. Zero-amount components go to
													// the excluded table instead, with their marginal
													// values.
													if (Math.Abs(amount) > 0.0)
													{
														tableTitle = (string)recipeRow[9];
														row = table.AddRow();
														row.AddCell(tableTitle, CellAlignment.AlignLeft, 1, true);
														if (!recipeRow.IsNull(10))
															tableTitle = (string)recipeRow[10];
														else
															tableTitle = "";
														row.AddCell(tableTitle, CellAlignment.AlignLeft, 1, true);
														if (forVolume)
														{
															cell = row.AddCell();
															cell.Align = CellAlignment.AlignRight;
															// Amounts are shown scaled by 1000 with group
															// separators and no decimals. For example, 0.6 shows
															// as 600.
															cell.Text = (amount * 1000.0).ToString("N", nf0);
															// The percentage cell is left empty for now and
															// filled after the loop, once valueVol holds the
															// full total.
															valueCell = row.AddCell();
															valueCell.Align = CellAlignment.AlignRight;
															valueCellList.Add(valueCell);
															valueObj = new DoubleValue();
															valueObj.Val = amount;
															valueCellVolumeTable.Add(valueCell, valueObj);
														}
														if (forWeight)
														{
															cell = row.AddCell();
															cell.Align = CellAlignment.AlignRight;
															valueObj = new DoubleValue();
															// A missing weight in column 7 leaves the quantity
															// cell blank and flags the entry as bad, so its
															// weight percentage also stays blank. The weight
															// total only sums rows that have a weight.
															if (!recipeRow.IsNull(7))
															{
																double weightAmount = (double)recipeRow[7];
																valueWgt += weightAmount;
																cell.Text = (weightAmount * 1000.0).ToString("N", nf0);
																valueObj.Val = weightAmount;
															}
															else
															{
																valueObj.BadValue = true;
															}
															valueCell = row.AddCell();
															valueCell.Align = CellAlignment.AlignRight;
															valueCellList.Add(valueCell);
															valueCellWeightTable.Add(valueCell, valueObj);
														}
														if (boundedPropList != null && boundedPropList.Count > 0)
														{
															for(int k=0; k < boundedPropList.Count; k++)
															{
																cursor = (DataRow)boundedPropList[k];
																qualityID = (int)cursor[5];
																cell = row.AddCell();
																cell.Align = CellAlignment.AlignRight;
																// The component's own quality value is written only
																// when GetQualityValue returns true and reports no
																// match through matchFound. Otherwise the cell stays
																// blank.
																if (qualityDataSrc.GetQualityValue(modelID, recipeID, qualityID, periodID, ref value, ref matchFound, ref qualValProp, ref matchUFound))
																{
																	if (!matchFound)
																	{
																		origPropVal = value;
																		// A bonus interaction for this period, blend,
																		// quality and component adds its column 7 amount to
																		// the quality value. For example, 90.0 plus 1.5
																		// shows as 91.5000.
																		propBoundKey = new MultipleIntegerKey(4);
																		propBoundKey.SetValue(0, periodID);
																		propBoundKey.SetValue(1, blendID);
																		propBoundKey.SetValue(2, qualityID);
																		propBoundKey.SetValue(3, recipeID);
																		if (propBoundTable.ContainsKey(propBoundKey))
																		{
																			bcursor = (DataRow)propBoundTable[propBoundKey];
																			if (!bcursor.IsNull(7))
																			{
																				tmpPropVal = (double)bcursor[7];
																				origPropVal += tmpPropVal;
																			}
																		}
																		cell.Text = origPropVal.ToString("F", nf4);
																	}
																}
															}
														}
													}
													else
													{
														// The excluded table is built lazily under the
														// component table. Its third column is 25 wide at
														// position 29.
														if (excludedTable == null)
														{
															countMainCol = 0;
															if (boundedPropList != null)
																countMainCol += boundedPropList.Count;
															colSpec = new FixPositionColumnSpec[3 + countMainCol];
															colSpec[0] = new FixPositionColumnSpec(2, 4);
															colSpec[1] = new FixPositionColumnSpec(7, 21);
															pos = 29;
															// The offset moves the limiting-quality columns to
															// the same positions as in the component table: 29 +
															// 25 + 1 = 55 with one basis, and 29 + 51 + 1 = 81
															// with both.
															int pos2 = 25;
															if (forVolume & forWeight)
																pos2 = 25 + 26;
															colSpec[2] = new FixPositionColumnSpec(pos, 25);
															pos += pos2 + 1;
															colSpecIndex = 0;
															if (boundedPropList != null)
															{
																int countBound = 12;
																if (boundedPropList.Count < 2) 
																	countBound *= 3;
																else if(boundedPropList.Count == 2)
																	countBound = 17;
																for(int k=0; k < boundedPropList.Count; k++)
																{
																	colSpec[3 + colSpecIndex++] = new FixPositionColumnSpec(pos, countBound);
																	pos += countBound + 1;
																}
															}
															excludedTable = pimsReport.CreateTableData(colSpec);
															resultTableList.AddExistedTable(excludedTable);
															// StartNewPage is false, so the excluded list
															// follows the component table instead of opening a
															// new page.
															excludedTable.StartNewPage = false;
															row = excludedTable.AddRow();
															row.AsHead = true;
															row.AddCell(GetResourceString("Component Excluded"), CellAlignment.AlignLeft, 2, true);
															row.AddCell(GetResourceString("Marg Val"), CellAlignment.AlignRight, 1, true);
															fHeadRow = excludedTable.AddRow();
															fHeadRow.AsHead = true;
															fHeadRow.AddCell("", CellAlignment.AlignLeft, 1);
															fHeadRow.AddCell("", CellAlignment.AlignLeft, 1);
															fHeadRow.AddCell(money + "/" + GetResourceString("Units"), CellAlignment.AlignRight, 1, true);
															if (boundedPropList != null && boundedPropList.Count > 0)
															{
																row.AddCell(GetResourceString("Inspections for Limiting Qualities"), CellAlignment.AlignCenter, boundedPropList.Count);
																for(int k=0; k < boundedPropList.Count; k++)
																{
																	cursor = (DataRow)boundedPropList[k];
																	tableTitle = (string)cursor[13];
																	fHeadRow.AddCell(tableTitle, CellAlignment.AlignRight, 1, true);
																}
															}
														}
														row = excludedTable.AddRow();
														tableTitle = (string)recipeRow[9];
														row.AddCell(tableTitle, CellAlignment.AlignLeft, 1, true);
														if (!recipeRow.IsNull(10))
															tableTitle = (string)recipeRow[10];
														else
															tableTitle = "";
														row.AddCell(tableTitle, CellAlignment.AlignLeft, 1, true);
														cell = row.AddCell();
														cell.Align = CellAlignment.AlignRight;
														// The marginal value in column 8 is shown with three
														// decimals, divided by the period's days for
														// periodic solutions. For example, 30 over a 10-day
														// period shows 3.000.
														if (!recipeRow.IsNull(8))
														{
															amount = (double)recipeRow[8];
															if (this.solutionInfo.IsPeriodic(solutionID))
															{
																cell.Text = (amount/periodDays).ToString("F", nf3);
															}
															else
															{
																cell.Text = amount.ToString("F", nf3);
															}
														}
														if (boundedPropList != null && boundedPropList.Count > 0)
														{
															for(int k=0; k < boundedPropList.Count; k++)
															{
																cursor = (DataRow)boundedPropList[k];
																qualityID = (int)cursor[5];
																cell = row.AddCell();
																cell.Align = CellAlignment.AlignRight;
																// Excluded components show the raw quality value
																// without any bonus-interaction adjustment.
																if (qualityDataSrc.GetQualityValue(modelID, recipeID, qualityID, periodID, ref value, ref matchFound, ref qualValProp, ref matchUFound))
																{
																	if (!matchFound)
																	{
																		cell.Text = value.ToString("F", nf4);
																	}
																}
															}
														}
													}
												}
											}

											// Second pass over the percentage cells in row order.
											// Each cell's amount is divided by its column total,
											// for example 0.6 over a total of 1.0 shows 60.00.
											foreach (TableCell thisCell in valueCellList)
											{
												if (valueCellVolumeTable.ContainsKey(thisCell))
												{
													valueObj = (DoubleValue)valueCellVolumeTable[thisCell];
													// A zero total leaves every percentage cell of that
													// basis blank instead of dividing by zero.
													if (valueVol != 0.0 && !valueObj.BadValue)
													{
														value = valueObj.Val/valueVol;
														thisCell.Text = (value * 100.0).ToString("F", nf2);;
													}
												}
												if (valueCellWeightTable.ContainsKey(thisCell))
												{
													valueObj = (DoubleValue)valueCellWeightTable[thisCell];
													if (valueWgt != 0.0 && !valueObj.BadValue)
													{
														value = valueObj.Val / valueWgt;
														thisCell.Text = (value * 100.0).ToString("F", nf2);
													}
												}
											}

											// The bold total row shows each basis total scaled by
											// 1000. Its percentage is always written as 100.00,
											// whatever the sum of the rounded component
											// percentages.
											row = table.AddRow();
											row.Bold = true;
											row.AddCell();
											row.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
											if (forVolume)
											{
												cell = row.AddCell();
												cell.Align = CellAlignment.AlignRight;
												cell.Text = (valueVol * 1000.0).ToString("N", nf0);
												cell = row.AddCell();
												cell.Align = CellAlignment.AlignRight;
												cell.Text = (100.0).ToString("F", nf2);
											}
											if (forWeight)
											{
												cell = row.AddCell();
												cell.Align = CellAlignment.AlignRight;
												cell.Text = (valueWgt * 1000.0).ToString("N", nf0);
												cell = row.AddCell();
												cell.Align = CellAlignment.AlignRight;
												cell.Text = (100.0).ToString("F", nf2);
											}
											// Empty cells pad the total row under the
											// limiting-quality columns.
											if (boundedPropList != null && boundedPropList.Count > 0)
											{
												for(int k=0; k < boundedPropList.Count; k++)
												{
													row.AddCell();
												}
											}

											// The quality table lists every quality row of this
											// (period, blend), not just the limiting ones. It uses
											// four 13-wide value columns at positions 29, 43, 57
											// and 71.
											if (prodBlendQualityTable.ContainsKey(prodBlendRecipeKey))
											{
												subRows = (ArrayList)prodBlendQualityTable[prodBlendRecipeKey];
												if (subRows.Count > 0)
												{
													colSpec = new FixPositionColumnSpec[2 + 4];
													colSpec[0] = new FixPositionColumnSpec(2, 4);
													colSpec[1] = new FixPositionColumnSpec(7, 21);
													pos = 29;
													for(int k=0; k < 4; k++)
													{
														colSpec[2 + k] = new FixPositionColumnSpec(pos, 13);
														pos += 14;
													}
													tableData = pimsReport.CreateTableData(colSpec);
													resultTableList.AddExistedTable(tableData);
													tableData.StartNewPage = false;
													row = tableData.AddRow();
													row.AsHead = true;
													
													row.AddHeads(specColumnTitles, specColAlignments, true);
													// The second heading line reads money per unit per
													// volume label, using the volume label as possibly
													// overridden by the blend's unit of measure.
													row.GetCell(qualitySubColInd).SecondRowText = money + "/" + GetResourceString("Unit") + "/" + vol;

													foreach(DataRow qualityRow in subRows)
													{
														if (!qualityRow.IsNull(13))
														{
															row = tableData.AddRow();
															tableTitle = (string)qualityRow[13];
															cell = row.AddCell(tableTitle, CellAlignment.AlignLeft, 1, true);
															if (!qualityRow.IsNull(12))
															{
																boundID = (short)qualityRow[12];
																// Qualities bounded through MinimumProperty or
																// MaximumProperty are flagged with an asterisk and a
																// note about the blend index.
																if (boundID == (int)GapMode.MinimumProperty || boundID == (int)GapMode.MaximumProperty)
																{
																	cell.FlagText = "*";
																	tableData.AddNote("*", "IDS_QUALITY_FROM_BLEND_INDEX");
																}
															}
															// A type of 0 in column 16 flags the quality with a
															// plus sign and a note that its marginal value is
															// per weight unit rather than per volume unit.
															Int32 type = (Int16)qualityRow[16];
															if (type == 0)
															{
																cell.FlagText = "+";
																tableData.AddNote("+", "For gravimetric qualities, marg value is " + money + "/" + GetResourceString("Unit") + "/" + wt);
															}
															if (!qualityRow.IsNull(14))
																tableTitle = (string)qualityRow[14];
															else
																tableTitle = "";
															row.AddCell(tableTitle, CellAlignment.AlignLeft, 1, true);
															cell = row.AddCell();
															cell.Align = CellAlignment.AlignRight;
															// The minimum, product value and maximum come from
															// columns 9, 7 and 10 and are shown with four
															// decimals. A null leaves the cell blank.
															if (!qualityRow.IsNull(9))
															{
																qualValMin = (double)qualityRow[9];
																cell.Text = qualValMin.ToString("F", nf4);
															}
															cell = row.AddCell();
															cell.Align = CellAlignment.AlignRight;
															if (!qualityRow.IsNull(7))
															{
																value = (double)qualityRow[7];
																cell.Text = value.ToString("F", nf4);
															}
															cell = row.AddCell();
															cell.Align = CellAlignment.AlignRight;
															if (!qualityRow.IsNull(10))
															{
																qualValMax = (double)qualityRow[10];
																cell.Text = qualValMax.ToString("F", nf4);
															}
															cell = row.AddCell();
															cell.Align = CellAlignment.AlignRight;
															if (!qualityRow.IsNull(11))
															{
																value = (double)qualityRow[11];
																// A marginal value of exactly zero is left blank
																// rather than printed as 0.000.
																if (value != 0.0)
																	cell.Text = value.ToString("F", nf3);
															}
														}
													}
												}

											}

											// Show the additives usage:
											if (prodBlendSusceptibilityTable.ContainsKey(prodBlendRecipeKey))
											{
												// Maps each quality ID to the index of its first row
												// in the whole quality row array for this model.
												// That row supplies the additive's per-unit amount.
												Hashtable atomicNumIndexTable = new Hashtable();
												for(int k=0; k < prodBlendQualityRows.Length; k++)
												{
													if (!atomicNumIndexTable.Contains(prodBlendQualityRows[k][5]))
													{
														atomicNumIndexTable.Add(prodBlendQualityRows[k][5], k);
													}
												}
												// An additive table is built only when the blend has
												// susceptibility rows for this period.
												susceptibilityList = (ArrayList)prodBlendSusceptibilityTable[prodBlendRecipeKey];
												if (susceptibilityList.Count > 0)
												{
													colSpec = new FixPositionColumnSpec[2 + 1];
													colSpec[0] = new FixPositionColumnSpec(2, 4);
													colSpec[1] = new FixPositionColumnSpec(7, 21);
													pos = 29;
													colSpec[2] = new FixPositionColumnSpec(pos, 13);
													tableData = pimsReport.CreateTableData(colSpec);
													resultTableList.AddExistedTable(tableData);
													tableData.StartNewPage = false;
													row = tableData.AddRow();
													row.AsHead = true;
													row.Bold = true;
													row.AddCell(GetResourceString("Additive Usage"), CellAlignment.AlignLeft, 2);
													row.AddCell("", CellAlignment.AlignRight);
													foreach(DataRow subRow in susceptibilityList)
													{
														if (!subRow.IsNull(6) && !subRow.IsNull(9))
														{
															allocationID = (int)subRow[6];;
															additiveDescription = (string)subRow[9];;
															// An additive row is printed only when the purchase
															// activity holds an entry for this period and for
															// the additive's allocation ID.
															if ( purchaseSaleRecord.ContainsKey(periodID) )
															{
																periodPurchaseSaleRecord = (Hashtable)purchaseSaleRecord[periodID];
																if (periodPurchaseSaleRecord.ContainsKey(allocationID))
																{
																	// Any failure inside this block skips the additive
																	// silently. That includes an additive description
																	// with no matching quality or a missing index.
																	try
																	{
																		valueObj = new DoubleValue();
																		int descriptionID = (int)atomicNumList[additiveDescription];
																		int propertyIndex = (int)atomicNumIndexTable[descriptionID];
																		double conversion = this.solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "GALS");
																		// Usage equals the quality row's column 6 value ×
																		// the blend's volume total × 1000 × the GALS
																		// setting. For example, 0.002 × 1.0 × 1000 × 1 gives
																		// 2.0000.
																		valueObj.Val = (double)prodBlendQualityRows[propertyIndex][6] * valueVol * 1000.0 * conversion;
																		if (!valueObj.BadValue)
																		{
																			row = tableData.AddRow();
																			row.AddCell(additiveDescription,  CellAlignment.AlignLeft, 1, true);
																			if (!subRow.IsNull(10))
																				tableTitle = (string)subRow[10];
																			else
																				tableTitle = "";
																			row.AddCell(tableTitle, CellAlignment.AlignLeft);
																			cell = row.AddCell();
																			cell.Align = CellAlignment.AlignRight;
																			cell.Text = valueObj.Val.ToString("F", nf4);
																		}
																	}
																	catch
																	{
																	}
																}
															}
														}
													}
													// If only the heading row remains, no additive
													// produced a row. The table is the last one added,
													// so it is removed from the end of the list.
													if (tableData.Count == 1)
													{
														resultTableList.RemoveTable(resultTableList.Count-1);
													}
												}
											}
			
											if (reformTable.ContainsKey(blendID))
											{
												qualityDescTmp = (RFGDescription)reformTable[blendID];
												// A description whose period matches the current
												// period replaces the blend's default. Otherwise the
												// first description for the blend is used.
												RFGDescription qualityDescTmp1 = reformulatedList.Find(delegate(RFGDescription rfg) { return rfg.blendID == blendID && rfg.periodID == periodID; });
												if (qualityDescTmp1 != null && !qualityDescTmp.Equals(qualityDescTmp1))
													qualityDescTmp = qualityDescTmp1;

												// A two-column table of label and value, each 21
												// wide, lists gasoline type, equation, area class,
												// phase and season.
												colSpec = new FixPositionColumnSpec[2];
												colSpec[0] = new FixPositionColumnSpec(2, 21);
												colSpec[1] = new FixPositionColumnSpec(24, 21);
												tableData = pimsReport.CreateTableData(colSpec);
												resultTableList.AddExistedTable(tableData);
												tableData.StartNewPage = false;
												row = tableData.AddRow();
												row.AsHead = true;
												row.AddCell(GetResourceString("Reformulated Gasoline Options"), CellAlignment.AlignLeft, 2, true);
		
												row = tableData.AddRow();
												row.Bold = true;
												row.AddCell(GetResourceString("Gasoline Type"), CellAlignment.AlignLeft);
												gasolineType = qualityDescTmp.blendType;
												row.AddCell(gasolineType, CellAlignment.AlignLeft);
		
												row = tableData.AddRow();
												row.Bold = true;
												row.AddCell(GetResourceString("Equation Used"), CellAlignment.AlignLeft);
												equation = qualityDescTmp.equation;
												row.AddCell(equation, CellAlignment.AlignLeft);
		
												row = tableData.AddRow();
												row.Bold = true;
												row.AddCell(GetResourceString("Area Class"), CellAlignment.AlignLeft);
												area = qualityDescTmp.area;
												row.AddCell(area, CellAlignment.AlignLeft);
		
												row = tableData.AddRow();
												row.Bold = true;
												row.AddCell(GetResourceString("Phase"), CellAlignment.AlignLeft);
												row.AddCell(qualityDescTmp.phase, CellAlignment.AlignLeft);
		
												row = tableData.AddRow();
												row.Bold = true;
												row.AddCell(GetResourceString("Season"), CellAlignment.AlignLeft);
												row.AddCell(qualityDescTmp.season, CellAlignment.AlignLeft);
											}
										}
									}
								}
							}
						}
					}
				}
				// Tables appear in the order they were added: for each emitted period, the
				// component table first, then its optional excluded, quality, additive and
				// reformulation tables.
				return resultTableList;
			}
		}

	}
}
