/*
 * Builds one "Formula Blend" table per blend of a model, with one column per period plus a final
 * Average or Total column, and returns them as a TableDataList. It first reads the unit texts and
 * the volume/weight basis from solutionInfo. It then loads three row sets from DoNodeFiltering and
 * indexes them into hashtables keyed by period, blend and component. For each kept blend it writes
 * a quantity section (component rates and a Total row from the blend quantity rows), then a
 * formula section giving each component's share of the blend quantity per period. The heads, units
 * and aligns arrays are shared by every table and rewritten between sections, so the order in
 * which they are reset matters.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections;

namespace PimsReporting
{
	public partial class SpecificationBlendDataSrc : PimsTableReportDataSrc
	{
        /// <summary>
        /// Rate mode prints per-time-unit values with a day-weighted Average column, and
        /// PeriodTotal multiplies by period days and sums them into a Total column. The returned
        /// list is empty when no blend passes the filters below.
        /// </summary>
        protected TableDataList GetAcrossFormulaBlendTables(IPimsTableReport pimsReport, int modelID, AcrossReportType acrossReportType)
        {
            // The whole build runs under a lock on this instance, so two calls on the same data
            // source run one after the other instead of interleaving over its fields.
            lock (this)
            {
                int vwBasisID = this.solutionInfo.GetVWBasisID(this.solutionID, modelID);
                string timeUnitText = this.solutionInfo.GetTextSetting(this.solutionID, this.caseID, modelID, "TIME");
                string volUnitText = this.solutionInfo.GetTextSetting(this.solutionID, this.caseID, modelID, "VOL");
                string wgtUnitText = this.solutionInfo.GetTextSetting(this.solutionID, this.caseID, modelID, "WGT");
                // Two clones of the report's number format keep the digit changes local: nfi0
                // prints quantities with no decimals, and nfi4 prints formula fractions with four.
                NumberFormatInfo nfi0 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfi0.NumberDecimalDigits = 0;
                NumberFormatInfo nfi4 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfi4.NumberDecimalDigits = 4;

                // BLNREP chooses whether volume or weight columns are read. Both is narrowed to a
                // single basis by the model's VW basis id: 1 selects volume and any other value
                // selects weight.
                ReportBaseType baseType = (ReportBaseType)this.solutionInfo.GetIntegerSetting(this.solutionID, this.caseID, modelID, "BLNREP");
                if (baseType == ReportBaseType.Both)
                {
                    if (vwBasisID == 1)
                        baseType = ReportBaseType.Volumn;
                    else
                        baseType = ReportBaseType.Weight;
                }

                // blendIDs keeps blends in first-seen order for output, while blendTable looks
                // them up by id. The two multi-key tables index quantity rows by (period, blend)
                // and recipe rows by (period, blend, component). bldCompTable lists each blend's
                // component rows, and bldCompTableCrossBld records which (blend, component) pairs
                // are already listed.
                ArrayList blendIDs = new ArrayList(30);
                Hashtable blendTable = new Hashtable(30);
                MultiIntHashtable bldQuantityTable = new MultiIntHashtable(2);
                MultiIntHashtable bldRecipeTable = new MultiIntHashtable(3);
                Hashtable bldCompTable = new Hashtable(50);
                MultiIntHashtable bldCompTableCrossBld = new MultiIntHashtable(2);

                ArrayList compRows;

                MultipleIntegerKey key, key1, key2;
                int blendID, blendType, componentID, periodID;
                int numPeriod = this.periodIDs.Length;
                string blendIndex, productName;
                double rate = 0.0, volume, weight;

                TableDataList tableDataList = new TableDataList();
                TableData tableData;
                TableRow tableRow;
                TableCell tableCell;

                TocItem tocItem;
                int i, pageNo = 1;
                // The layout has four fixed slots plus one per period: two component text columns,
                // a unit column, the period columns, and a final Average or Total column.
                string[] heads = new string[4 + numPeriod];
                string[] units = new string[4 + numPeriod];
                CellAlignment[] aligns = new CellAlignment[4 + numPeriod];

                string tableID;
                string reportName = GetResourceString("Formula Blend"), productNameTitle = GetResourceString("Product:") + " ";
                string anchorName = null;

                heads[0] = heads[1] = GetResourceString("Blend Component");
                units[0] = units[1] = units[2] = "";
                if (baseType == ReportBaseType.Volumn)
                    heads[2] = volUnitText + "/" + timeUnitText;
                else
                    heads[2] = wgtUnitText + "/" + timeUnitText;

                aligns[0] = aligns[1] = aligns[2] = CellAlignment.AlignLeft;

                double periodTotalDays;
                double[]  periodDays;

                // Period days are read by position 0..numPeriod-1 and summed into periodTotalDays,
                // the divisor for every Average value below.
                for (periodID = 0, periodTotalDays = 0, periodDays = new double[numPeriod]; periodID < numPeriod; periodID++)
                {
                    aligns[3 + periodID] = CellAlignment.AlignRight;

                    periodDays[periodID] = this.solutionInfo.PeriodDays(this.solutionID, this.caseID, periodID);
                    periodTotalDays += periodDays[periodID];
                    heads[3 + periodID] = this.solutionInfo.PeriodDescription(this.solutionID, this.caseID, periodID);
                    units[3 + periodID] = "";
                    // In PeriodTotal mode each period header shows its day count truncated to an
                    // integer, so 30.5 days shows as 30 followed by the time unit.
                    if (acrossReportType == AcrossReportType.PeriodTotal)
                        units[3 + periodID] = ((int)(periodDays[periodID])).ToString() + " " + timeUnitText;
                }

                if (acrossReportType == AcrossReportType.Rate)
                {
                    heads[3 + numPeriod] = GetResourceString("Average");
                    units[3 + numPeriod] = "";
                }
                else if (acrossReportType == AcrossReportType.PeriodTotal)
                {
                    heads[3 + numPeriod] = GetResourceString("Total");
                    units[3 + numPeriod] = ((int)(periodTotalDays)).ToString() + " " + timeUnitText;
                }
                else
                {
                    // Any mode other than Rate or PeriodTotal leaves the last header blank and
                    // takes the PeriodTotal anchor and table id below.
                    heads[3 + numPeriod] = "";
                    units[3 + numPeriod] = "";
                }

                aligns[3 + numPeriod] = CellAlignment.AlignRight;

                if (acrossReportType == AcrossReportType.Rate)
                {
                    anchorName = "Formula_Blend_Rate";
                    // tableID is joined to each blend's index text to form that blend's sub-anchor
                    // name, e.g. "FormBlend_Rate_" with index "B1" gives "FormBlend_Rate_B1".
                    tableID = "FormBlend_Rate_";
                }
                else
                {
                    anchorName = "Formula_Blend_PeriodTotal";
                    tableID = "FormBlend_Total_";
                }

                DataRow[] blendRows = this.DoNodeFiltering("PrBlend", modelID, null);
                DataRow[] bldQuantityRows = this.DoNodeFiltering("PrBlendQuantity", modelID, null);
                DataRow[] bldRecipeRows = this.DoNodeFiltering("PrBlendRecipe", modelID, null);

				// Quantity rows without a period (column 2) or blend (column 4) are skipped. The
				// rest are keyed by (period, blend) for the per-period lookup in the blend loop.
				foreach (DataRow row in bldQuantityRows)
				{
					if (row[2].GetType().Name != "DBNull" && row[4].GetType().Name != "DBNull")
					{
						periodID = (int) row[2];
						blendID = (int) row[4];
						key = new MultipleIntegerKey(2);
						key.SetValue(0, periodID);
						key.SetValue(1, blendID);
						bldQuantityTable.Add(key, row);
					}
				}
            
				// Only blend rows whose type in column 6 equals 1 are kept. A repeated blend id
				// keeps its first row, and the ContainsKey check is needed because Hashtable.Add
				// throws on a duplicate key.
				foreach (DataRow row in blendRows)
				{
					if (row[3].GetType().Name != "DBNull" && row[4].GetType().Name != "DBNull" && row[6].GetType().Name != "DBNull")
					{
						blendType = (short) row[6];
						if (blendType != 1)
							continue;
						blendID = (int) row[4];
						if (!blendTable.ContainsKey(blendID))
						{
							blendIDs.Add(blendID);
							blendTable.Add(blendID, row);
						}
					}
				}

				// Recipe rows need period, blend, component, column 6 and column 9 present. Column
				// 7 may still be DBNull and is checked later, when the weight basis reads it.
				foreach (DataRow row in bldRecipeRows)
				{
					if (row[3].GetType().Name != "DBNull" && row[4].GetType().Name != "DBNull"  && row[5].GetType().Name != "DBNull"  && row[6].GetType().Name != "DBNull"  && row[9].GetType().Name != "DBNull")
					{
						periodID = (int) row[3];
						blendID = (int) row[4];
						componentID = (int) row[5];
						rate = (double) row[6];
						key1 = new MultipleIntegerKey(3);
						key1.SetValue(0, periodID);
						key1.SetValue(1, blendID);
						key1.SetValue(2, componentID);
						bldRecipeTable.Add(key1, row);
						// Every valid recipe row ensures the blend has a component list, so a
						// blend can end up with an empty list if none of its rates is positive.
						if (!bldCompTable.ContainsKey(blendID))
						{
							compRows = new ArrayList(50);
							bldCompTable.Add(blendID, compRows);
						}
						else
						{
							compRows = (ArrayList)bldCompTable[blendID];
						}

						key2 = new MultipleIntegerKey(2);
						key2.SetValue(0, blendID);
						key2.SetValue(1, componentID);

						// A component is listed once per blend, from the first recipe row whose
						// column 6 is positive; this test reads column 6 even on a weight basis.
						// Rows for the same pair in other periods are reached later through
						// bldRecipeTable.
						if (rate > 0 && !bldCompTableCrossBld.ContainsKey(key2))
						{
							compRows.Add(row);
							bldCompTableCrossBld.Add(key2, key2);
						}
					}
				}

                bool first = true;
                // A blend produces no table when it has no component list, no index text, or no
                // nonzero quantity in any period.
                for (i = 0; i < blendIDs.Count; i++)
                {
                    blendID = (int) blendIDs[i];
                    if (!bldCompTable.ContainsKey(blendID))
                        continue;

                    DataRow blendRow = (DataRow) blendTable[blendID];
                    if (blendRow[3].GetType().Name == "DBNull")
                        continue;

                    // perTotal holds the blend quantity per period, and missingDataPerTotal flags
                    // periods without a usable quantity. Together they drive both Total rows and
                    // the formula divisors.
                    double[]	perTotal = new double[numPeriod];    
                    bool[] missingDataPerTotal = new bool[numPeriod];
                    for (int per = 0; per < numPeriod; per++)
                    {
                        perTotal[per] = 0.0;
                        missingDataPerTotal[per] = false;
                    }
                    bool hasData = false;
                    // Column 5 (volume) or 6 (weight) of the (period, blend) quantity row goes
                    // into perTotal. A missing row, a DBNull, or a magnitude at or below
                    // DEFAULT_PRECISION marks the period missing and leaves perTotal at zero.
                    for (int per = 0; per < numPeriod; per++)
                    {
                        periodID = this.periodIDs[per];
                        key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, blendID);
                        if (!bldQuantityTable.ContainsKey(key))
                        {
                            missingDataPerTotal[per] = true;
                            continue;
                        }

                        DataRow row = (DataRow) bldQuantityTable[key];
                        if (baseType == ReportBaseType.Volumn)
                        {
                            if (row[5].GetType().Name == "DBNull")
                            {
                                missingDataPerTotal[per] = true;
                                continue;
                            }
                            volume = (double) row[5];
                            if (Math.Abs(volume) > PimsDataSource.DEFAULT_PRECISION)
                            {
                                hasData = true;
                                perTotal[per] = volume;
                            }
                            else
                                missingDataPerTotal[per] = true;
                        }
                        else
                        {
                            if (row[6].GetType().Name == "DBNull")
                            {
                                missingDataPerTotal[per] = true;
                                continue;
                            }

                            weight = (double) row[6];
                            if (Math.Abs(weight) > PimsDataSource.DEFAULT_PRECISION)
                            {
                                hasData = true;
                                perTotal[per] = weight;
                            }
                            else
                                missingDataPerTotal[per] = true;
                        }
                    }
                    if (!hasData)
                        continue;

                    blendIndex = (string) blendRow[3];
                    string blendName;
                    if (blendRow[5].GetType().Name == "DBNull")
                        blendName = "";
                    else
                        blendName = (string) blendRow[5];

                    // Columns start at 1, 6 and 28, and period columns step by 13 from 40. With
                    // three periods they start at 40, 53 and 66 and the last column at 79, each 12
                    // wide.
                    FixPositionColumnSpec[] specs = new FixPositionColumnSpec[4+numPeriod];
                    specs[0] = new FixPositionColumnSpec(1, 4);
                    specs[1] = new FixPositionColumnSpec(6, 21);
                    specs[2] = new FixPositionColumnSpec(28, 11);
                    int baseColumnIndent = 40;
                    for (periodID = 0; periodID < numPeriod; periodID++)
                    {
                        specs[3+periodID] = new FixPositionColumnSpec(baseColumnIndent + periodID * 13, 12);
                    }
                    specs[3+numPeriod] = new FixPositionColumnSpec(baseColumnIndent+numPeriod*13, 12);

                    tableData = pimsReport.CreateTableData(specs);
                    tableDataList.AddExistedTable(tableData);

                    if (acrossReportType == AcrossReportType.Rate)
                        tableData.Title = reportName + " -- " + GetResourceString("Unit") + "/" + timeUnitText;
                    else
                        tableData.Title = reportName + " -- " + GetResourceString("Period Totals");

                    productName = productNameTitle + " " + blendIndex + " " + blendName;
                    tableData.AddSubTitle(productName);

                    // Only the first table emitted carries the main table-of-contents anchor,
                    // stamped with the report's current page; every table also gets an indented
                    // sub-anchor for its blend.
                    if (first)
                    {
                        tocItem = new TocItem();
                        tocItem.TextName = tableData.Title;
                        tocItem.AnchorName = anchorName;
                        pageNo = ((IPagingReport)pimsReport).GetCurrentPage();
                        tocItem.PageNumber = pageNo;
                        tableData.Anchor = tocItem;
                        first = false;
                    }

                    tocItem = new TocItem();
                    productName = blendIndex + " " + blendName;
                    tocItem.TextName = productName;
                    productName = tableID;
                    productName = productName + blendIndex;
                    tocItem.AnchorName = productName;
                    tocItem.PageNumber = pageNo;
                    tocItem.Indent = 4;
                    tableData.SubAnchor = tocItem;
                    // Later page numbers are not read from the report: pageNo grows by one per
                    // blend table. The first blend's sub-anchor shares the main anchor's page, and
                    // each later one is one page further on.
                    pageNo++;

                    compRows = (ArrayList)bldCompTable[blendID];

                    // The headers are restored here because the formula section of the previous
                    // pass overwrote heads[0] and heads[1] with "Blend Formula" and blanked
                    // heads[2].
                    heads[0] = heads[1] = GetResourceString("Blend Component");
                    units[0] = units[1] = units[2] = "";
                    if (baseType == ReportBaseType.Volumn)
                        heads[2] = volUnitText + "/" + timeUnitText;
                    else
                        heads[2] = wgtUnitText + "/" + timeUnitText;

                    tableRow = tableData.AddRow();
                    tableRow.AsHead = true;
                    tableRow.AddHeads(heads, units, aligns, true);

                    // Each listed component gets one row: columns 9 and 10 of its recipe row fill
                    // the two text cells, the unit cell stays empty, then come one cell per period
                    // and a final cell.
                    foreach (DataRow row in compRows)
                    {
                        componentID = (int) row[5];
                        tableRow = tableData.AddRow();
                        tableRow.AddCell((string) row[9], CellAlignment.AlignLeft, 1, true);
                        if (row[10].GetType().Name == "DBNull")
                            productName = "";
                        else
                            productName = (string) row[10];
                        tableRow.AddCell(productName, CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();

                        weight = 0.0;
                        bool missing = false;
                        for (int j = 0; j < numPeriod; j++)
                        {
                            tableCell = tableRow.AddCell();
                            tableCell.Align = CellAlignment.AlignRight;
                            periodID = this.periodIDs[j];
                            key = new MultipleIntegerKey(3);
                            key.SetValue(0, periodID);
                            key.SetValue(1, blendID);
                            key.SetValue(2, componentID);
                            // A period with no recipe row for this component leaves its cell empty
                            // but does not set missing, so the final cell is still filled from the
                            // other periods.
                            if (!bldRecipeTable.ContainsKey(key))
                                continue;
                            DataRow row1 = (DataRow) bldRecipeTable[key];
                            if (baseType == ReportBaseType.Volumn)
                            {
                                if (row1[6].GetType().Name == "DBNull")
                                {
                                    missing = true;
                                    continue;
                                }
                                // In PeriodTotal mode a rate of 0.5 over a 30-day period prints
                                // 0.5 × 30 × 1000 = 15,000; in Rate mode it prints 500. In both
                                // modes rate × days accumulates for the final cell.
                                rate = (double) row1[6];
                                if (acrossReportType == AcrossReportType.Rate)
                                    tableCell.Text = (rate * 1000.0).ToString("N", nfi0);
                                else
                                    tableCell.Text = (rate * periodDays[j] * 1000.0).ToString("N", nfi0);
                                weight += rate * periodDays[j];
                            }
                            else
                            {
                                if (row1[7].GetType().Name == "DBNull")
                                {
                                    missing = true;
                                    continue;
                                }
                                // The weight basis follows the volume branch exactly but reads the
                                // rate from column 7.
                                rate = (double) row1[7] ;
                                if (acrossReportType == AcrossReportType.Rate)
                                    tableCell.Text = (rate * 1000.0).ToString("N", nfi0);
                                else
                                    tableCell.Text = (rate * periodDays[j] * 1000.0).ToString("N", nfi0);
                                weight += rate * periodDays[j];
                            }
                        }
                        tableCell = tableRow.AddCell();
                        tableCell.Align = CellAlignment.AlignRight;
                        // Any DBNull rate leaves the final cell blank. In Rate mode it is the
                        // day-weighted average: rates 0.5 and 0.6 over 30 and 31 days give (15 +
                        // 18.6) / 61 × 1000, about 551, while PeriodTotal prints the sum, 33,600.
                        if (!missing)
                        {
                            if (acrossReportType == AcrossReportType.Rate)
                                tableCell.Text = (weight / periodTotalDays * 1000.0).ToString("N", nfi0);
                            else if (acrossReportType == AcrossReportType.PeriodTotal)
                                tableCell.Text = (weight * 1000.0).ToString("N", nfi0);
                        }
                    }

                    // The quantity Total row is read from the blend quantities gathered in
                    // perTotal, not summed from the component rows above.
                    tableRow = tableData.AddRow();
                    tableRow.Bold = true;
                    tableRow.AddCell();
                    tableRow.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
                    tableRow.AddCell();
                    bool missingPerTotal = false;
                    double perTransTotal = 0.0;
                    for (int j=0; j<numPeriod; j++)
                    {
                        tableCell = tableRow.AddCell();
                        tableCell.Align = CellAlignment.AlignRight;
                        // A period marked missing leaves its cell empty and also blanks the final
                        // Average or Total cell of this row.
                        if (!missingDataPerTotal[j])
                        {
							if (acrossReportType == AcrossReportType.Rate)
                                tableCell.Text = (perTotal[j] * 1000.0).ToString("N", nfi0);
                            else
                                tableCell.Text = (perTotal[j] * periodDays[j] * 1000.0).ToString("N", nfi0);
                            perTransTotal += perTotal[j] * periodDays[j];
                        }
                        else
                        {
                            missingPerTotal = true;
                        }
                    }
                    tableCell = tableRow.AddCell();
                    tableCell.Align = CellAlignment.AlignRight;
                    if (!missingPerTotal)
                    {
                        if (acrossReportType == AcrossReportType.Rate)
                            tableCell.Text = (perTransTotal / periodTotalDays * 1000.0).ToString("N", nfi0);
                        else if (acrossReportType == AcrossReportType.PeriodTotal)
                            tableCell.Text = (perTransTotal * 1000.0).ToString("N", nfi0);
                    }
                    // A single cell spanning all 4 + numPeriod columns acts as an empty separator
                    // row before the formula section.
                    tableRow = tableData.AddRow();
                    tableCell = tableRow.AddCell();
                    tableCell.Span = 4 + numPeriod;

                    heads[0] = heads[1] = GetResourceString("Blend Formula");
                    units[0] = units[1] = units[2] = "";
                    heads[2] = "";
                    tableRow = tableData.AddRow();
                    tableRow.AsHead = true;
                    tableRow.AddHeads(heads, units, aligns, true);

                    foreach (DataRow row in compRows)
                    {
                        componentID = (int) row[5];
                        tableRow = tableData.AddRow();
                        tableRow.AddCell((string) row[9], CellAlignment.AlignLeft, 1, true);
                        if (row[10].GetType().Name == "DBNull")
                            productName = "";
                        else
                            productName = (string) row[10];
                        tableRow.AddCell(productName, CellAlignment.AlignLeft, 1, true);
                        tableRow.AddCell();

                        // Formula cells give each component's share of the blend quantity for the
                        // period; for example, a rate of 0.2 against a blend quantity of 0.5
                        // prints 0.4000.
                        double baseValue = 0.0;
                        bool missing = false;
                        for (int j = 0; j < numPeriod; j++)
                        {
                            tableCell = tableRow.AddCell();
                            tableCell.Align = CellAlignment.AlignRight;
                            periodID = this.periodIDs[j];
                            key = new MultipleIntegerKey(3);
                            key.SetValue(0, periodID);
                            key.SetValue(1, blendID);
                            key.SetValue(2, componentID);
                            if (!bldRecipeTable.ContainsKey(key))
                                continue;
                            DataRow row1 = (DataRow) bldRecipeTable[key];
                            if (baseType == ReportBaseType.Volumn)
                            {
                                if (row1[6].GetType().Name == "DBNull")
                                {
                                    missing = true;
                                    continue;
                                }
                                rate = (double) row1[6];
                                // The missing-period check runs before the division, so a zero or
                                // near-zero perTotal is never used as a divisor.
                                if (missingDataPerTotal[j])
                                {
                                    missing = true;
                                    continue;
                                }
                                tableCell.Text = (rate / perTotal[j]).ToString("F", nfi4);
                                baseValue += rate * periodDays[j] / perTotal[j];
                            }
                            else
                            {
                                if (row1[7].GetType().Name == "DBNull")
                                {
                                    missing = true;
                                    continue;
                                }
                                rate = (double) row1[7] ;
                                if (missingDataPerTotal[j])
                                {
                                    missing = true;
                                    continue;
                                }
                                tableCell.Text = (rate / perTotal[j]).ToString("F", nfi4);
                                baseValue += rate * periodDays[j] / perTotal[j];
                            }
                        }
                        tableCell = tableRow.AddCell();
                        tableCell.Align = CellAlignment.AlignRight;
                        // Only Rate mode fills the final formula cell, with shares averaged by
                        // days. baseValue sums rate × days / quantity over the periods and is
                        // divided by periodTotalDays, while PeriodTotal leaves the cell empty.
                        if (!missing && acrossReportType == AcrossReportType.Rate)
                        {
                            tableCell.Text = (baseValue / periodTotalDays).ToString("F", nfi4);
                        }
                    }

                    // The formula Total row prints a constant 1.0000 for each period that has a
                    // blend quantity, without summing the shares above.
                    tableRow = tableData.AddRow();
                    tableRow.Bold = true;
                    tableRow.AddCell();
                    tableRow.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
                    tableRow.AddCell();
                    missingPerTotal = false;
                    for (int j=0; j<numPeriod; j++)
                    {
                        tableCell = tableRow.AddCell();
                        tableCell.Align = CellAlignment.AlignRight;
                        if (!missingDataPerTotal[j])
                            tableCell.Text = (1.0).ToString("F", nfi4);
                        else
                        {
                            missingPerTotal = true;
                        }
                    }
                    tableCell = tableRow.AddCell();
                    tableCell.Align = CellAlignment.AlignRight;
                    // The final cell of this row shows 1.0000 only in Rate mode and only when no
                    // period is missing.
                    if (!missingPerTotal && acrossReportType == AcrossReportType.Rate)
                    {
                        tableCell.Text = (1.0).ToString("F", nfi4);
                    }
                }
                // The list holds the tables in first-seen blend order, each added through
                // AddExistedTable when it was created.
                return tableDataList;
            }
        }
    }
}
