/*
 * Builds the expanded purchase or sale tables of a report. In each table a material, or a group
 * with its member materials, gets a block of rows, and each period gets one column to the right of
 * fixed name, description and unit columns. Both methods follow the same path. They read the
 * money, time and money-scale settings and clone the report's number format into a zero-decimal
 * copy and a three-decimal copy. They then lay out fixed-position columns and a header row, and
 * group the filtered data rows into hashtables keyed by material or group and by period. Rows are
 * emitted in first-seen order, and each period cell is filled by looking up the matching entry of
 * the periodIDs field. Each method adds a scale-factor footnote when data rows were written and
 * returns an empty list when its table holds only the header. Both run under a lock on the
 * instance, so two calls on the same object cannot interleave their reads of the shared solution,
 * case and period fields.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;
using System.Resources;

namespace PimsReporting
{
    public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
    {
        /// <summary>
        /// Produces a one-table list for one node: purchases from the PrPurchase rows when forSale
        /// is false, sales from the PrSale rows otherwise. Each material gets six rows: volume,
        /// minimum, maximum, unit price, scaled money and marginal value. A blank spacer row
        /// follows each material, and every row carries one cell per period. The list comes back
        /// empty when no material row passed the filters, so a caller gets no table at all rather
        /// than a header with nothing under it.
        /// </summary>
        protected TableDataList GetAcrossMatExpandedTables(IPimsTableReport pimsReport, int nodeID, bool forSale)
        {
            // Another difference to the across-period reporting is that periods are arranged in a row,
            // instead of a column, which means that this reporting needs alternative report layouts.
            lock (this)
            {
                string moneyType;
                string timeType;

                // The money, time and scale settings are read for nodeID itself; the group variant
                // below resolves a model node first.
                moneyType = solutionInfo.GetTextSetting(
                    solutionID, caseID, nodeID, "MONEY");
                timeType = solutionInfo.GetTextSetting(
                    solutionID, caseID, nodeID, "TIME");

                double scaleFactor;
                string scaleFactorType;

                // MSCALE multiplies every value of the scaled money row, and MSCALETEXT becomes
                // that row's label in front of the time type.
                scaleFactor = solutionInfo.GetDoubleSetting(
                    solutionID, caseID, nodeID, "MSCALE");

                scaleFactorType = solutionInfo.GetTextSetting(
                    solutionID, caseID, nodeID, "MSCALETEXT");

                // The comparison is exact. A factor of exactly 1 swaps the scale label for the
                // plain money type and suppresses the footnote at the end, while any other value,
                // however close to 1, keeps both.
                if (scaleFactor == 1)
                {
                    scaleFactorType = moneyType;
                }

                // Get number format for this report, to format numbers in a better way.

                NumberFormatInfo nfi0, nfi3;

                // Clones are taken so that setting NumberDecimalDigits does not change the
                // report's own format object. nfi0 drives the whole-number "N" cells and nfi3 the
                // three-decimal "F" price cells. The cast throws InvalidCastException when the
                // report does not implement IHasNumberFormat.
                nfi0 = (NumberFormatInfo)((IHasNumberFormat)(pimsReport)).NumberFormat.Clone();
                nfi0.NumberDecimalDigits = 0;

                nfi3 = (NumberFormatInfo)((IHasNumberFormat)(pimsReport)).NumberFormat.Clone();
                nfi3.NumberDecimalDigits = 3;

                int pIDNum;

                // pIDNum sets the width of the header and the number of period cells in every row.
                // The row loops read periodIDs[0] up to periodIDs[pIDNum - 1], so that field must
                // hold at least pIDNum entries.
                pIDNum = this.solutionInfo.PeriodNumber(solutionID, caseID);

                string[] headerStrings;
                CellAlignment[] headerAligns;

                // The first column is for material name
                // The second column is for material description
                // The third column is for UOM
                // There are as many columns left for periods
                headerStrings = new string[pIDNum + 3];
                // Both arrays are handed to AddHeads as a parallel pair, so they must keep the
                // same length of 3 + pIDNum.
                headerAligns = new CellAlignment[pIDNum + 3];

                // tableTitle is reused further down as a scratch string for each material's unit
                // text, after the title has already been copied to the table and its anchor.
                string tableTitle = "";
                TocItem tableAnchor;

                TableData tableData;
                TableRow aRow;
                TableCell aCell;

                TableDataList expandedTables = new TableDataList();

                // Name starts at position 1 with width 4, description at 6 with width 21, and unit
                // at 28 with width 12. The period columns start at 41 and step by 12 with width
                // 11. With three periods they sit at 41, 53 and 65, leaving one blank position
                // between neighbouring columns.
                FixPositionColumnSpec[] colSpecs = new FixPositionColumnSpec[3 + pIDNum];
                colSpecs[0] = new FixPositionColumnSpec(1, 4);
                colSpecs[1] = new FixPositionColumnSpec(6, 21);
                colSpecs[2] = new FixPositionColumnSpec(28, 12);

                int pos = 40 + 1;
                for (int i = 0; i < pIDNum; i++)
                {
                    colSpecs[3 + i] = new FixPositionColumnSpec(pos + i * 12, 11);
                }

                // Create standard table format, with table title and header.

                // Create empty table
                tableData = pimsReport.CreateTableData(colSpecs);
                // The table joins the result list as soon as it exists; the empty-result check at
                // the end reads its row count back through the list.
                expandedTables.AddExistedTable(tableData);

                // Set table title
                if (!forSale)
                {
                    tableTitle = GetResourceString("Expanded Purchases");
                }
                else
                {
                    tableTitle = GetResourceString("Expanded Sales");
                }

                // The title is a localized resource string, while the anchor name is a fixed
                // identifier that differs between purchases and sales.
                tableData.Title = tableTitle;
                tableAnchor = new TocItem();
                tableAnchor.TextName = tableTitle;
                if (!forSale)
                {
                    tableAnchor.AnchorName = "Expanded_Purchases";
                }
                else
                {
                    tableAnchor.AnchorName = "Expanded_Sales";
                }
                // The anchor records the page the report is on while this table is being built.
                // The cast throws InvalidCastException when the report does not implement
                // IPagingReport.
                tableAnchor.PageNumber = ((IPagingReport)(pimsReport)).GetCurrentPage();

                // Add current tableData into hyper link
                tableData.Anchor = tableAnchor;

                // Set table headers
                if (!forSale)
                {
                    // The name and the description header carry the same caption; the unit
                    // column's header is set to an empty string.
                    headerStrings[0] = GetResourceString("Feedstock Purchases");
                    headerStrings[1] = GetResourceString("Feedstock Purchases");
                }
                else
                {
                    headerStrings[0] = GetResourceString("Product Sales");
                    headerStrings[1] = GetResourceString("Product Sales");
                }
                headerAligns[0] = CellAlignment.AlignLeft;
                headerAligns[1] = CellAlignment.AlignLeft;

                int offset;

                offset = 3;

                headerStrings[2] = "";
                headerAligns[2] = CellAlignment.AlignLeft;

                // Headings come from PeriodDescription by position 0 to pIDNum - 1, while the data
                // cells below are looked up through periodIDs[j]. Column j therefore pairs the
                // j-th description with the j-th period ID.
                for (int kk = 0; kk < pIDNum; kk++)
                {
                    headerAligns[offset + kk] = CellAlignment.AlignRight;
                    headerStrings[offset + kk] = solutionInfo.PeriodDescription(solutionID, caseID, kk);
                }

                // The header is always the first row. A table whose Count is 1 at the end
                // therefore has no data rows, and both the footnote check and the empty-result
                // check depend on this.
                aRow = tableData.AddRow();
                aRow.AsHead = true;
                aRow.AddHeads(headerStrings, headerAligns, true);

                UnitOfMeasureInfo uomInfo;
                // The second entry of dataSrcRefList must be a UnitOfMeasureInfo, or the cast
                // throws; it supplies the unit text shown in each material's first row.
                uomInfo = (UnitOfMeasureInfo)(this.dataSrcRefList[1]);

                DataRow[] matLst;
                if (!forSale)
                {
                    // No extra filter expression is passed here, unlike the member lookup in the
                    // group method, which narrows by group and period.
                    matLst = this.DoNodeFiltering("PrPurchase", nodeID, null);
                }
                else
                {
                    matLst = this.DoNodeFiltering("PrSale", nodeID, null);
                }

                // buyMats maps a material index to a table that maps a period index to a third
                // table. That third table is keyed by moneyValueIdx and holds the source DataRow.
                // matIDLst keeps each material's StreamIdentity in the order its first row
                // arrived, which fixes the output order.
                Hashtable buyMats;
                Hashtable values, values2;
                StreamIdentity matID;
                ArrayList matIDLst;

                int moneyValueIdx, periodIdx, matIdx, matNameIdx, matDescIdx;

                buyMats = new Hashtable(100);
                matIDLst = new ArrayList(100);

                foreach (DataRow aRecord in matLst)
                {
                    // Rows lacking a period (column 2), a material (column 4) or a name (column
                    // 12) are skipped entirely. Because the name is required here, matNameIdx
                    // below always ends up as 12.
                    if ((!aRecord.IsNull(2)) &&
                        (!aRecord.IsNull(4)) &&
                        (!aRecord.IsNull(12)))
                    {
                        // Columns 2 and 4 must hold boxed int values; a direct cast of any other
                        // numeric type throws InvalidCastException.
                        periodIdx = (int)aRecord[2];
                        matIdx = (int)aRecord[4];
                        // Notice that the money value indexe is used to get selling type
                        // for products, not volume.
                        if (forSale)
                        {
                            // For sales, column 14 tells apart several rows of one material in one
                            // period, so each distinct column-14 value keeps its own row. A null
                            // there is mapped to -1.
                            if (!aRecord.IsNull(14))
                            {
                                moneyValueIdx = (int)aRecord[14];
                            }
                            else
                            {
                                moneyValueIdx = -1;
                            }
                        }
                        else
                        {
                            // Purchases always use -1, so only the first row per material and
                            // period survives and later rows for the same pair are dropped.
                            moneyValueIdx = -1;
                        }

                        // The first accepted row of a material creates its period table and its
                        // identity. The identity is filled from that row only, so the description,
                        // VW basis and group of later rows for the same material are not read.
                        if (!buyMats.ContainsKey(matIdx))
                        {
                            values = new Hashtable(50);

                            buyMats.Add(matIdx, values);

                            matID = new StreamIdentity();

                            matID.ID = matIdx;

                            matNameIdx = -1;
                            matDescIdx = -1;
                            if (!aRecord.IsNull(12))
                            {
                                matNameIdx = 12;
                            }
                            if (!aRecord.IsNull(13))
                            {
                                matDescIdx = 13;
                            }

                            matID.Name = (string)aRecord[matNameIdx];
                            if (matDescIdx != -1)
                                matID.Description = (string)aRecord[matDescIdx];
                            // Columns 6 and 11 are cast straight to short, so when present they
                            // must hold Int16 values.
                            if (!aRecord.IsNull(6))
                                matID.VWBasisID = (short)aRecord[6];
                            if (!aRecord.IsNull(11))
                                matID.GroupID = (short)aRecord[11];

                            matIDLst.Add(matID);
                        }
                        else
                        {
                            values = (Hashtable)buyMats[matIdx];
                        }

                        // A material's period table gets a new key-by-moneyValueIdx table the
                        // first time that period appears for it.
                        if (!values.ContainsKey(periodIdx))
                        {
                            values2 = new Hashtable();

                            values.Add(periodIdx, values2);
                        }
                        else
                        {
                            values2 = (Hashtable)values[periodIdx];
                        }

                        // Only the first row for each combination of material, period and key is
                        // stored. For example, two purchase rows for material 7 in period 3 both
                        // have key -1, so the second is discarded and its volume never reaches the
                        // sums below.
                        if (!values2.ContainsKey(moneyValueIdx))
                        {
                            // Add this record. (Use moneyValueIdx as key now,
                            // since first key can be Material ID)
                            values2.Add(moneyValueIdx, aRecord);
                        }
                    }
                }

                int tmpMatIndex;

                // This time, periods are arranged in a row, instead of in the first column
                // Therefore, different report layout is used!
                for (int i = 0; i < matIDLst.Count; i++)
                {
                    matID = (StreamIdentity)matIDLst[i];

                    tmpMatIndex = matID.ID;

                    if (buyMats.ContainsKey(tmpMatIndex))
                    {
                        values = (Hashtable)buyMats[tmpMatIndex];

                        aRow = tableData.AddRow();
                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Bold = true;
                        aCell.Text = matID.Name;

                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Bold = true;
                        aCell.Text = matID.Description;

                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Bold = true;

                        // The unit cell joins the material's unit for its VW basis with the time
                        // type using a slash; GetUOM is asked with nodeID, the material ID and the
                        // VW basis.
                        tableTitle = uomInfo.GetUOM(nodeID,
                            matID.ID, matID.VWBasisID) + "/" + timeType;
                        aCell.Text = tableTitle;

                        // Buy first, then sales
                        double vol, moneyValue, valueSum, unitValue;
                        int valueCount;

                        // Volume row: for each period column, the column-5 volumes of all stored
                        // rows are summed, multiplied by 1000 and printed without decimals. Stored
                        // volumes 1.5 and 1.0 give 2.5 × 1000 = 2500. A period with no stored rows
                        // still gets a cell with no text, so every row keeps 3 + pIDNum cells.
                        for (int j = 0; j < pIDNum; j++)
                        {
                            // Despite its name, tmpMatIndex holds a period ID here. The period
                            // tables were keyed by column 2, so cells fill only where that column
                            // uses the same IDs as periodIDs.
                            tmpMatIndex = this.periodIDs[j];

                            aCell = aRow.AddCell();
                            aCell.Align = CellAlignment.AlignRight;

                            if (values.ContainsKey(tmpMatIndex))
                            {
                                values2 = (Hashtable)values[tmpMatIndex];

                                vol = 0;
                                foreach (DataRow aRecord in values2.Values)
                                {
                                    if (!aRecord.IsNull(5))
                                    {
                                        vol += (double)aRecord[5];
                                    }
                                }

                                // When every stored row has a null volume, the sum stays 0 and the
                                // cell shows 0 rather than staying blank.
                                aCell.Text = (vol * 1000).ToString("N", nfi0);
                            }
                        }

                        // Following are minmum, maximum, money value, and
                        // hopefully later marginal values

                        aRow = tableData.AddRow();
                        // Each value row leaves the name and description cells empty and puts its
                        // label in the third cell; this label is the literal text Minimum, not a
                        // resource string.
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Bold = true;
                        aCell.Text = "Minimum";

                        for (int j = 0; j < pIDNum; j++)
                        {
                            tmpMatIndex = this.periodIDs[j];

                            aCell = aRow.AddCell();
                            aCell.Align = CellAlignment.AlignRight;

                            if (values.ContainsKey(tmpMatIndex))
                            {
                                values2 = (Hashtable)values[tmpMatIndex];

                                // Minimum row: column 8 is summed over the stored rows. tmpVol
                                // turns non-empty only once a non-null value has been added, so
                                // the cell stays blank when every minimum is null. A real total of
                                // 0 is still printed as 0.
                                vol = 0; 
                                string tmpVol = "";
                                aCell.Text = "";
                                foreach (DataRow aRecord in values2.Values)
                                {
                                    if (!aRecord.IsNull(8))
                                    {
                                        vol += (double)aRecord[8];
                                        tmpVol = vol.ToString();
                                    }
                                }

                                if (tmpVol.Trim().Length > 0)
                                {
                                    aCell.Text = (vol * 1000).ToString("N", nfi0);
                                }
                            }
                        }

                        aRow = tableData.AddRow();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Bold = true;
                        // The Maximum label is likewise a literal, not a resource string.
                        aCell.Text = "Maximum";
                        for (int j = 0; j < pIDNum; j++)
                        {
                            tmpMatIndex = this.periodIDs[j];

                            aCell = aRow.AddCell();
                            aCell.Align = CellAlignment.AlignRight;

                            if (values.ContainsKey(tmpMatIndex))
                            {
                                values2 = (Hashtable)values[tmpMatIndex];

                                // The maximum row repeats the minimum logic on column 9, including
                                // the blank cell when every value is null.
                                vol = 0;
                                string tmpVol = "";
                                aCell.Text = "";
                                foreach (DataRow aRecord in values2.Values)
                                {
                                    if (!aRecord.IsNull(9))
                                    {
                                        vol += (double)aRecord[9];
                                        tmpVol = vol.ToString();
                                    }
                                }
                                
                                if (tmpVol.Trim().Length > 0)
                                {
                                    aCell.Text = (vol * 1000).ToString("N", nfi0);
                                }
                            }
                        }

                        aRow = tableData.AddRow();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Bold = true;
                        // The unit-price label is the money type followed by /Unit.
                        aCell.Text = moneyType + "/Unit";
                        for (int j = 0; j < pIDNum; j++)
                        {
                            tmpMatIndex = this.periodIDs[j];

                            aCell = aRow.AddCell();
                            aCell.Align = CellAlignment.AlignRight;

                            if (values.ContainsKey(tmpMatIndex))
                            {
                                values2 = (Hashtable)values[tmpMatIndex];

                                moneyValue = 0;
                                vol = 0;
                                valueSum = 0;
                                valueCount = 0;
                                // The unit price of all records for the period is their money
                                // over their volume, or the mean of their prices where they have
                                // no volume.
                                foreach (DataRow aRecord in values2.Values)
                                {
                                    if (!aRecord.IsNull(7))
                                    {
                                        valueSum += (double)aRecord[7];
                                        valueCount++;
                                    }
                                    if (!aRecord.IsNull(5) && !aRecord.IsNull(7))
                                    {
                                        moneyValue += (double)aRecord[5] * (double)aRecord[7];
                                        vol += (double)aRecord[5];
                                    }
                                }
                                // With rows (volume 2, price 10) and (volume 3, price 20), the
                                // weighted sum is 20 + 60 = 80 over a volume of 5, giving 16,
                                // which prints as 16.000. When the volumes are null or total
                                // exactly 0, for instance 3 and -3, the plain mean of the prices
                                // is used instead, so prices 10 and 20 give 15. With no prices at
                                // all the value is 0.
                                unitValue = vol != 0 ? moneyValue / vol : valueCount == 0 ? 0 : valueSum / valueCount;
                                // A result of exactly 0, whether computed or defaulted, leaves the
                                // cell blank; any other value gets three decimals from nfi3.
                                aCell.Text = (unitValue) == 0 ? "" : unitValue.ToString("F", nfi3);
                            }
                        }

                        aRow = tableData.AddRow();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Bold = true;
                        // Scaled money row: the label is the scale text, or the money type when
                        // the factor is 1, over the time type. Each period sums volume × price ×
                        // scaleFactor over the rows that have both, then multiplies by 1000 and
                        // prints without decimals. Volume 2, price 10 and factor 0.001 give 0.02 ×
                        // 1000 = 20.
                        aCell.Text = scaleFactorType + "/" + timeType;

                        for (int j = 0; j < pIDNum; j++)
                        {
                            tmpMatIndex = this.periodIDs[j];

                            aCell = aRow.AddCell();
                            aCell.Align = CellAlignment.AlignRight;

                            if (values.ContainsKey(tmpMatIndex))
                            {
                                values2 = (Hashtable)values[tmpMatIndex];

                                vol = 0;
                                foreach (DataRow aRecord in values2.Values)
                                {
                                    if (!aRecord.IsNull(5) &&
                                        !aRecord.IsNull(7))
                                    {
                                        vol += (double)aRecord[5] *
                                            (double)aRecord[7] *
                                            scaleFactor;
                                    }
                                }
                                // Unlike the unit-price row, a period whose rows all lack a volume
                                // or a price prints 0 here instead of a blank.
                                aCell.Text = (vol * 1000).ToString("N", nfi0);
                            }
                        }

                        aRow = tableData.AddRow();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Bold = true;
                        // The Marg Value label is also a literal rather than a resource string.
                        aCell.Text = "Marg Value";

                        for (int j = 0; j < pIDNum; j++)
                        {
                            tmpMatIndex = this.periodIDs[j];

                            aCell = aRow.AddCell();
                            aCell.Align = CellAlignment.AlignRight;

                            if (values.ContainsKey(tmpMatIndex))
                            {
                                values2 = (Hashtable)values[tmpMatIndex];

                                moneyValue = 0;
                                vol = 0;
                                valueSum = 0;
                                valueCount = 0;
                                foreach (DataRow aRecord in values2.Values)
                                {
                                    // Column 10 takes the place of column 7: weighted by volume
                                    // where the volumes total non-zero, otherwise the plain mean
                                    // of the non-null values, and 0 when none exist.
                                    if (!aRecord.IsNull(10))
                                    {
                                        valueSum += (double)aRecord[10];
                                        valueCount++;
                                    }
                                    if (!aRecord.IsNull(5) && !aRecord.IsNull(10))
                                    {
                                        moneyValue += (double)aRecord[5] * (double)aRecord[10];
                                        vol += (double)aRecord[5];
                                    }
                                }
                                // The same for the marginal value.
                                unitValue = vol != 0 ? moneyValue / vol : valueCount == 0 ? 0 : valueSum / valueCount;
                                // As with the price, a zero marginal value is shown as a blank
                                // cell.
                                aCell.Text = (unitValue) == 0 ? "" : unitValue.ToString("F", nfi3);
                            }
                        }

                        // Following adds an empty line between feedstocks
                        aRow = tableData.AddRow();
                        aCell = aRow.AddCell();
                        // The spacer is a single cell spanning all 3 + pIDNum columns, so it does
                        // not need one empty cell per column.
                        aCell.Span = 3 + pIDNum;
                    }// End if this is one entry
                }// End for each record for all products

                
                // Adding footnote indicating scale factor
                if (tableData.Count > 1)
                {
                    // The footnote is added only when at least one data row follows the header and
                    // the money row was actually scaled. Its text is the IDS_MSCALE_FACTOR
                    // resource with the localized Note: in front, and the "!" flag is registered
                    // as active so the note is shown.
                    if (scaleFactor != 1)
                    {
                        string tmpStr;

                        tmpStr = resManager.GetString("IDS_MSCALE_FACTOR");
                        tmpStr = GetResourceString("Note:") + " " + tmpStr;
                        tableData.AddNote("!", tmpStr);
                        tableData.AddActiveFlag("!");
                    }
                }

                // With the single table holding only its header row, the list is emptied, so the
                // caller receives no table instead of a bare header.
                if ((expandedTables.Count == 1) && (expandedTables.GetTable(0).Count == 1))
                {
                    expandedTables.Clear();
                }

                return (expandedTables);
            }
        }

        /// <summary>
        /// Group variant: reads the group rows of PrGroupPurchase or PrGroupSale and, for each
        /// accepted group row, the member rows of PrGroupMemberPurch or PrGroupMemberSale for that
        /// group and period. Each group gets three rows of group values, a spacer, then six rows
        /// and a spacer per member material. The list comes back empty when no group row passed the
        /// filters.
        /// </summary>
        protected TableDataList GetAcrossGrpExpandedTables(IPimsTableReport pimsReport, int nodeID, bool forSale)
        {
            // Another difference to the across-period reporting is that periods are arranged in a row,
            // instead of a column, which means that this reporting needs alternative report layouts.
            lock (this)
            {
                bool IsModelID;

                // Settings are read for a model node: nodeID itself when it is a model ID,
                // otherwise the solution's global model ID. Data filtering and unit lookups still
                // use nodeID.
                IsModelID = this.solutionInfo.IsModelID(this.solutionID, nodeID);

                int actualModelID;

                if (!IsModelID)
                {
                    actualModelID = this.solutionInfo.GetGlobalModelID(solutionID);
                }
                else
                {
                    actualModelID = nodeID;
                }

                string moneyType;
                string timeType;

                moneyType = solutionInfo.GetTextSetting(
                    solutionID, caseID, actualModelID, "MONEY");
                timeType = solutionInfo.GetTextSetting(
                    solutionID, caseID, actualModelID, "TIME");

                double scaleFactor;
                string scaleFactorType;

                scaleFactor = solutionInfo.GetDoubleSetting(
                    solutionID, caseID, actualModelID, "MSCALE");

                scaleFactorType = solutionInfo.GetTextSetting(
                    solutionID, caseID, actualModelID, "MSCALETEXT");

                // As in the material table, a factor of exactly 1 replaces the scale label with
                // the money type and suppresses the footnote.
                if (scaleFactor == 1)
                {
                    scaleFactorType = moneyType;
                }

                // Get number format for this report, to format numbers in a better way.

                NumberFormatInfo nfi0, nfi3;

                // The same two clones: no decimals for volumes and scaled money, three decimals
                // for prices and marginal values.
                nfi0 = (NumberFormatInfo)((IHasNumberFormat)(pimsReport)).NumberFormat.Clone();
                nfi0.NumberDecimalDigits = 0;

                nfi3 = (NumberFormatInfo)((IHasNumberFormat)(pimsReport)).NumberFormat.Clone();
                nfi3.NumberDecimalDigits = 3;

                int pIDNum;

                // The row loops below also read periodIDs[0] to periodIDs[pIDNum - 1], so that
                // field needs at least pIDNum entries.
                pIDNum = this.solutionInfo.PeriodNumber(solutionID, caseID);

                string[] headerStrings;
                CellAlignment[] headerAligns;

                // The first column is for material name
                // The second column is for material description
                // The third column is for UOM
                // There are as many columns left for periods
                headerStrings = new string[pIDNum + 3];
                headerAligns = new CellAlignment[pIDNum + 3];

                string tableTitle = "";
                TocItem tableAnchor;

                TableData tableData;
                TableRow aRow;
                TableCell aCell;

                TableDataList expandedTables = new TableDataList();

                FixPositionColumnSpec[] colSpecs = new FixPositionColumnSpec[3 + pIDNum];
                // The column layout matches the material table: three fixed columns, then period
                // columns from position 41 in steps of 12.
                colSpecs[0] = new FixPositionColumnSpec(1, 4);
                colSpecs[1] = new FixPositionColumnSpec(6, 21);
                colSpecs[2] = new FixPositionColumnSpec(28, 12);

                int pos = 40 + 1;
                for (int i = 0; i < pIDNum; i++)
                {
                    colSpecs[3 + i] = new FixPositionColumnSpec(pos + i * 12, 11);
                }

                // Create standard table format, with table title and header.

                // Create empty table
                tableData = pimsReport.CreateTableData(colSpecs);
                expandedTables.AddExistedTable(tableData);

                // Set table title
                if (!forSale)
                {
                    tableTitle = GetResourceString("Expanded Group Purchases");
                }
                else
                {
                    tableTitle = GetResourceString("Expanded Group Sales");
                }

                tableData.Title = tableTitle;
                tableAnchor = new TocItem();
                tableAnchor.TextName = tableTitle;
                if (!forSale)
                {
                    tableAnchor.AnchorName = "Expanded_Group_Purchases";
                }
                else
                {
                    tableAnchor.AnchorName = "Expanded_Group_Sales";
                }
                // The anchor takes the current page when this table is built, and its fixed name
                // differs from the material table's, so both tables can be linked separately.
                tableAnchor.PageNumber = ((IPagingReport)(pimsReport)).GetCurrentPage();

                // Add current tableData into hyper link
                tableData.Anchor = tableAnchor;

                // Set table headers
                if (!forSale)
                {
                    headerStrings[0] = GetResourceString("Feedstock Purchases");
                    headerStrings[1] = GetResourceString("Feedstock Purchases");
                }
                else
                {
                    headerStrings[0] = GetResourceString("Product Sales");
                    headerStrings[1] = GetResourceString("Product Sales");
                }
                headerAligns[0] = CellAlignment.AlignLeft;
                headerAligns[1] = CellAlignment.AlignLeft;

                int offset;

                

                headerStrings[2] = "";
                headerAligns[2] = CellAlignment.AlignLeft;

                offset = 3;

                for (int kk = 0; kk < pIDNum; kk++)
                {
                    headerAligns[offset + kk] = CellAlignment.AlignRight;
                    // Heading j is the j-th period description, while the data cells use
                    // periodIDs[j].
                    headerStrings[offset + kk] = solutionInfo.PeriodDescription(
                        solutionID, caseID, kk);
                }

                aRow = tableData.AddRow();
                aRow.AsHead = true;
                aRow.AddHeads(headerStrings, headerAligns, true);

                UnitOfMeasureInfo uomInfo;
                // The unit lookup for member materials uses the UnitOfMeasureInfo held as the
                // second entry of dataSrcRefList.
                uomInfo = (UnitOfMeasureInfo)(this.dataSrcRefList[1]);

                DataRow[] matLst;
                string tableName;
                if (!forSale)
                {
                    // The group table and its member table are chosen together, so purchase groups
                    // read only purchase members and sale groups only sale members.
                    matLst = this.DoNodeFiltering("PrGroupPurchase", nodeID, null);
                    tableName = "PrGroupMemberPurch";
                }
                else
                {
                    matLst = this.DoNodeFiltering("PrGroupSale", nodeID, null);
                    tableName = "PrGroupMemberSale";
                }

                // grpSets maps a group index to a table of period index → group DataRow. grpMats
                // maps a group index to its member identities in first-seen order. grpMatPeriods
                // maps a group index to a table of member material index → (period index → member
                // DataRow). grpIDLst keeps the groups in first-seen order.
                Hashtable grpSets;
                Hashtable periods;
                Hashtable grpMats;
                Hashtable grpMatPeriods;
                Hashtable matPeriods;
                Hashtable values;
                StreamIdentity grpID;
                StreamIdentity matTmp;
                ArrayList grpIDLst;
                ArrayList mats;

                grpSets = new Hashtable(100);
                grpMats = new Hashtable(100);
                grpMatPeriods = new Hashtable(100);
                matPeriods = new Hashtable(100);
                grpIDLst = new ArrayList(100);

                int periodIndex, vWBasisIdx, matNameIdx, matDescIdx, grpIdx;
                foreach (DataRow aRecord in matLst)
                {
                    // Group rows need a period (column 2), a group index (column 4) and a name
                    // (column 9). The group layout takes its name from column 9 and its
                    // description from column 8, unlike the material layout.
                    if ((!aRecord.IsNull(2)) &&
                        (!aRecord.IsNull(4)) &&
                        (!aRecord.IsNull(9)))
                    {
                        periodIndex = (int)aRecord[2];
                        grpIdx = (int)aRecord[4];

                        // The group's identity is built from its first accepted row only, and its
                        // name index always ends up as 9 because that column was required above.
                        if (!grpSets.ContainsKey(grpIdx))
                        {
                            periods = new Hashtable(50);

                            grpSets.Add(grpIdx, periods);

                            matNameIdx = -1;
                            matDescIdx = -1;
                            if (!aRecord.IsNull(9))
                            {
                                matNameIdx = 9;
                            }
                            if (!aRecord.IsNull(8))
                            {
                                matDescIdx = 8;
                            }

                            grpID = new StreamIdentity();
                            grpID.ID = grpIdx;
                            grpID.Name = (string)aRecord[matNameIdx];
                            if (matDescIdx != -1)
                                grpID.Description = (string)aRecord[matDescIdx];

                            grpIDLst.Add(grpID);
                        }
                        else
                        {
                            periods = (Hashtable)grpSets[grpIdx];
                        }

                        // Only the first group row for each group and period is stored; a later
                        // duplicate is ignored here but still triggers the member lookup below.
                        if (!periods.ContainsKey(periodIndex))
                        {
                            // Add this record. 
                            periods.Add(periodIndex, aRecord);
                        }

                        // Also handles members
                        if (!grpMatPeriods.ContainsKey(grpIdx))
                        {
                            // A group's member list and member table are created together on its
                            // first row, so a group key is present in grpMats exactly when it is
                            // present in grpMatPeriods.
                            mats = new ArrayList(100);
                            grpMats.Add(grpIdx, mats);

                            matPeriods = new Hashtable(100);
                            grpMatPeriods.Add(grpIdx, matPeriods);
                        }
                        else
                        {
                            mats = (ArrayList)grpMats[grpIdx];
                            matPeriods = (Hashtable)grpMatPeriods[grpIdx];
                        }

                        // Use a different variable name to prevent confusion!
                        DataRow[] mbrLst;

                        // Members are fetched once for every accepted group row, with a filter
                        // expression such as GroupID=5 AND GroupPeriodID=2 built from the group
                        // index and period.
                        mbrLst = this.DoNodeFiltering(tableName, nodeID,
                            "GroupID=" + grpIdx + " AND GroupPeriodID=" + periodIndex);

                        foreach (DataRow bRecord in mbrLst)
                        {
                            // Member rows need a material index (column 4) and a name (column 11);
                            // the description comes from column 12 and the VW basis from column 6.
                            if ((!bRecord.IsNull(4)) &&
                                (!bRecord.IsNull(11)))
                            {
                                int matIdx;
                                matIdx = (int)bRecord[4];
                                if (!matPeriods.ContainsKey(matIdx))
                                {
                                    values = new Hashtable(50);

                                    matPeriods.Add(matIdx, values);

                                    matNameIdx = -1;
                                    matDescIdx = -1;
                                    vWBasisIdx = -1;
                                    if (!bRecord.IsNull(11))
                                    {
                                        matNameIdx = 11;
                                    }
                                    if (!bRecord.IsNull(12))
                                    {
                                        matDescIdx = 12;
                                    }
                                    if (!bRecord.IsNull(6))
                                    {
                                        vWBasisIdx = 6;
                                    }

                                    matTmp = new StreamIdentity();
                                    matTmp.ID = matIdx;
                                    // Column 6 is cast to short, so the VW basis must be stored as
                                    // Int16 when present.
                                    matTmp.Name = (string)bRecord[matNameIdx];
                                    if (matDescIdx != -1)
                                        matTmp.Description = (string)bRecord[matDescIdx];
                                    if (vWBasisIdx != -1)
                                        matTmp.VWBasisID = (short)bRecord[vWBasisIdx];

                                    mats.Add(matTmp);
                                }
                                else
                                {
                                    values = (Hashtable)matPeriods[matIdx];
                                }

                                // Member rows are keyed by the period of the group row that found
                                // them, not by a column of the member row. Only the first row per
                                // material and period is kept, so repeated lookups for a duplicate
                                // group row add nothing.
                                if (!values.ContainsKey(periodIndex))
                                {
                                    // Add this record.
                                    values.Add(periodIndex, bRecord);
                                }
                            }// End if
                        }// End for all group members
                    }// End if
                }// End for each record for all products

                DataRow tmpRow;
                int tmpMatIndex;
                // This time, periods are arranged in a row, instead of periods in the first column

                for (int i = 0; i < grpIDLst.Count; i++)
                {
                    grpID = (StreamIdentity )grpIDLst[i];
                    if (grpSets.ContainsKey(grpID.ID))
                    {
                        periods = (Hashtable)grpSets[grpID.ID];

                        if (i > 0)
                        {
                            aRow = tableData.AddRow();
                            aCell = aRow.AddCell();
                            aCell.Span = 3 + pIDNum;
                        }

                        // The group's first row carries its name, its description and the
                        // localized Minimum label, followed by the minimum values; the whole row
                        // is bold.
                        aRow = tableData.AddRow();
                        aRow.Bold = true;

                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Text = grpID.Name;

                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Text = grpID.Description;

                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Text = GetResourceString("Minimum");

                        // A period cell is appended only when a group row is stored for that
                        // period ID. When a stored row has a null value, its cell is still added
                        // and stays empty.
                        for (int j = 0; j < pIDNum; j++)
                        {
                            tmpMatIndex = this.periodIDs[j];
                            if (periods.ContainsKey(tmpMatIndex))
                            {
                                tmpRow = (DataRow)periods[tmpMatIndex];

                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignRight;
                                if (!tmpRow.IsNull(5))
                                {
                                    // Column 5 of the group row is multiplied by 1000 and printed
                                    // without decimals, so 0.75 shows as 750.
                                    aCell.Text = (((double)tmpRow[5]) * 1000).ToString("N", nfi0);
                                }
                            }
                        }

                        // The maximum comes from column 6 of the group row, with the same ×1000
                        // scaling.
                        aRow = tableData.AddRow();
                        aRow.Bold = true;
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Text = GetResourceString("Maximum");

                        for (int j = 0; j < pIDNum; j++)
                        {
                            tmpMatIndex = this.periodIDs[j];
                            if (periods.ContainsKey(tmpMatIndex))
                            {
                                tmpRow = (DataRow)periods[tmpMatIndex];

                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignRight;
                                if (!tmpRow.IsNull(6))
                                {
                                    aCell.Text = (((double)tmpRow[6]) * 1000).ToString("N", nfi0);
                                }
                            }
                        }

                        // The group's marginal value from column 7 is shown as stored, with three
                        // decimals and no ×1000.
                        aRow = tableData.AddRow();
                        aRow.Bold = true;
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell = aRow.AddCell();
                        aCell.Align = CellAlignment.AlignLeft;
                        aCell.Text = GetResourceString("Marg Value");

                        for (int j = 0; j < pIDNum; j++)
                        {
                            tmpMatIndex = this.periodIDs[j];
                            if (periods.ContainsKey(tmpMatIndex))
                            {
                                tmpRow = (DataRow)periods[tmpMatIndex];

                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignRight;
                                if (!tmpRow.IsNull(7))
                                {
                                    aCell.Text = ((double)tmpRow[7]).ToString("F", nfi3);
                                }
                            }
                        }//End for

                        // A spacer separates the group's own rows from its member blocks.
                        aRow = tableData.AddRow();
                        aCell = aRow.AddCell();
                        aCell.Span = 3 + pIDNum;

                        if (grpMats.ContainsKey(grpID.ID))
                        {
                            mats = (ArrayList)grpMats[grpID.ID];
                            matPeriods = (Hashtable)grpMatPeriods[grpID.ID];

                            // Members appear in the order they were first found across the group's
                            // periods. Each member's period table exists, because it was created
                            // together with the identity.
                            foreach (StreamIdentity mat in mats)
                            {
                                aRow = tableData.AddRow();
                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignLeft;
                                aCell.Bold = true;
                                aCell.Text = mat.Name;

                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignLeft;
                                aCell.Bold = true;
                                aCell.Text = mat.Description;

                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignLeft;
                                aCell.Bold = true;

                                // The unit text uses nodeID and the member's VW basis, even when
                                // the settings above came from a different model node.
                                tableTitle = uomInfo.GetUOM(nodeID, mat.ID, mat.VWBasisID);

                                aCell.Text = tableTitle + "/" + timeType;

                                values = (Hashtable)matPeriods[mat.ID];
                                for (int j = 0; j < pIDNum; j++)
                                {
                                    tmpMatIndex = this.periodIDs[j];
                                    if (values.ContainsKey(tmpMatIndex))
                                    {
                                        tmpRow = (DataRow)values[tmpMatIndex];

                                        aCell = aRow.AddCell();
                                        aCell.Align = CellAlignment.AlignRight;
                                        if (!tmpRow.IsNull(5))
                                        {
                                            // A member's volume is column 5 of its one stored row,
                                            // scaled by 1000; it is not a sum, since only one row
                                            // per period is kept.
                                            aCell.Text = (((double)tmpRow[5]) * 1000).ToString("N", nfi0);
                                        }
                                    }
                                }// End for

                                aRow = tableData.AddRow();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignLeft;
                                aCell.Bold = true;
                                aCell.Text = GetResourceString("Minimum");

                                values = (Hashtable)matPeriods[mat.ID];
                                for (int j = 0; j < pIDNum; j++)
                                {
                                    tmpMatIndex = this.periodIDs[j];
                                    if (values.ContainsKey(tmpMatIndex))
                                    {
                                        tmpRow = (DataRow)values[tmpMatIndex];

                                        aCell = aRow.AddCell();
                                        aCell.Align = CellAlignment.AlignRight;
                                        // The member's minimum (column 8) and maximum (column 9)
                                        // are single stored values, both scaled by 1000 and left
                                        // blank when null.
                                        if (!tmpRow.IsNull(8))
                                        {
                                            aCell.Text = (((double)tmpRow[8]) * 1000).ToString("N", nfi0);
                                        }
                                    }
                                }// End for

                                aRow = tableData.AddRow();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignLeft;
                                aCell.Bold = true;
                                aCell.Text = GetResourceString("Maximum");

                                values = (Hashtable)matPeriods[mat.ID];
                                for (int j = 0; j < pIDNum; j++)
                                {
                                    tmpMatIndex = this.periodIDs[j];
                                    if (values.ContainsKey(tmpMatIndex))
                                    {
                                        tmpRow = (DataRow)values[tmpMatIndex];

                                        aCell = aRow.AddCell();
                                        aCell.Align = CellAlignment.AlignRight;
                                        if (!tmpRow.IsNull(9))
                                        {
                                            aCell.Text = (((double)tmpRow[9]) * 1000).ToString("N", nfi0);
                                        }
                                    }
                                }// End for

                                aRow = tableData.AddRow();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignLeft;
                                aCell.Bold = true;
                                // The price label uses the localized Units text. The value is
                                // column 7 of the stored member row with three decimals, taken
                                // directly without any weighting.
                                aCell.Text = moneyType + "/" + GetResourceString("Units");

                                values = (Hashtable)matPeriods[mat.ID];
                                for (int j = 0; j < pIDNum; j++)
                                {
                                    tmpMatIndex = this.periodIDs[j];
                                    if (values.ContainsKey(tmpMatIndex))
                                    {
                                        tmpRow = (DataRow)values[tmpMatIndex];

                                        aCell = aRow.AddCell();
                                        aCell.Align = CellAlignment.AlignRight;
                                        if (!tmpRow.IsNull(7))
                                        {
                                            aCell.Text = ((double)tmpRow[7]).ToString("F", nfi3);
                                        }
                                    }
                                }// End for

                                aRow = tableData.AddRow();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignLeft;
                                aCell.Bold = true;
                                aCell.Text = scaleFactorType + "/" + timeType;

                                values = (Hashtable)matPeriods[mat.ID];
                                for (int j = 0; j < pIDNum; j++)
                                {
                                    tmpMatIndex = this.periodIDs[j];
                                    if (values.ContainsKey(tmpMatIndex))
                                    {
                                        tmpRow = (DataRow)values[tmpMatIndex];

                                        aCell = aRow.AddCell();
                                        aCell.Align = CellAlignment.AlignRight;

                                        // Scaled money for one member and period is volume × price
                                        // × scaleFactor × 1000. Volume 4, price 2.5 and factor 1
                                        // give 10000, printed with the report's group separator.
                                        // The cell stays blank when either column is null.
                                        if ((!tmpRow.IsNull(5)) &&
                                            (!tmpRow.IsNull(7)))
                                        {
                                            double moneyValue;
                                            moneyValue = (double)tmpRow[5] *
                                                (double)tmpRow[7] * scaleFactor;
                                            aCell.Text = (moneyValue * 1000).ToString("N", nfi0);
                                        }
                                    }
                                }// End for

                                aRow = tableData.AddRow();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell = aRow.AddCell();
                                aCell.Align = CellAlignment.AlignLeft;
                                aCell.Bold = true;
                                // The member's marginal value comes from column 10 with three
                                // decimals and no scaling.
                                aCell.Text = GetResourceString("Marg Value");

                                values = (Hashtable)matPeriods[mat.ID];
                                for (int j = 0; j < pIDNum; j++)
                                {
                                    tmpMatIndex = this.periodIDs[j];
                                    if (values.ContainsKey(tmpMatIndex))
                                    {
                                        tmpRow = (DataRow)values[tmpMatIndex];

                                        aCell = aRow.AddCell();
                                        aCell.Align = CellAlignment.AlignRight;
                                        if (!tmpRow.IsNull(10))
                                        {
                                            aCell.Text = ((double)tmpRow[10]).ToString("F", nfi3);
                                        }
                                    }
                                }

                                // Following adds an empty line between feedstocks
                                aRow = tableData.AddRow();
                                aCell = aRow.AddCell();
                                // The spacer after each member spans all 3 + pIDNum columns,
                                // matching the one between groups.
                                aCell.Span = 3 + pIDNum;
                            }
                        }// End for all materials in current group
                    } // End if  
                }// End for each group

                
                // Adding footnote indicating scale factor
                if (tableData.Count > 1)
                {
                    // The footnote follows the same rule as the material table: data rows exist
                    // and the factor differs from 1.
                    if (scaleFactor != 1)
                    {
                        string tmpStr;

                        tmpStr = resManager.GetString("IDS_MSCALE_FACTOR");
                        tmpStr = GetResourceString("Note:") + " " + tmpStr;
                        tableData.AddNote("!", tmpStr);
                        tableData.AddActiveFlag("!");
                    }
                }

                // This method always adds exactly one table, so only that table's row count is
                // checked; a header-only table empties the list.
                if ((expandedTables.GetTable(0).Count == 1))
                {
                    expandedTables.Clear();
                }

                return (expandedTables);
            }
        }
    }
}
