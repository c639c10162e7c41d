/*
 * Builds two kinds of down-report tables for one model: stock and quality tables for each
 * specification group, and component tables for each formula blend, each repeated per period. Both
 * methods follow the same path. They first index the model's filtered rows into hash tables keyed
 * by ID or by a (period, ID) pair. They then walk an ID list in first-seen order and, for each
 * period, create a table, add it to the returned list and fill header, detail and total rows. The
 * blending report setting picks the volume and/or weight columns. Table-of-contents anchors are
 * set on the first table overall and on the first table of each group or blend, using a page
 * counter that advances once per table.
 */
namespace PimsReporting
{
    using System;
    using System.Collections;
    using System.Data;

    public partial class SpecificationBlendDataSrc : PimsTableReportDataSrc
    {
        /// <summary>
        /// Get Specification Blend report tables for a given modelID.
        /// </summary>
        /// <param name="pimsReport">Instance of the report object where the tables are to be created.</param>
        /// <param name="modelID">Index of the modelID to report on.</param>
        /// <returns>The tables as TableDataList object.</returns>
        protected TableDataList GetDownSpecificationGroupTables(IPimsTableReport pimsReport, int modelID)
        {
            // Holds this instance's monitor for the whole build, so calls on the same instance
            // that also lock it run one at a time while the shared fields solutionID, caseID and
            // periodIDs are read.
            lock (this)
            {
                // These unit labels only go into header text: a rate header is built as the VOL or
                // WGT label, a slash, then the TIME label, and MONEY goes into the marginal value
                // header and the gravimetric note.
                string kwtText = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
                string moneyText = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
                string volText = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
                string wgtText = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");
                // Each format is cloned from the report's own number format so that changing its
                // decimal digits does not alter the report's shared instance. Both "N" and "F"
                // without a precision take NumberDecimalDigits, so these clones give 0 digits for
                // quantities, 2 for percentages, 4 for quality values and 3 for marginal values.
                System.Globalization.NumberFormatInfo nfInt = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfInt.NumberDecimalDigits = 0;
                System.Globalization.NumberFormatInfo nfPerc = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfPerc.NumberDecimalDigits = 2;
                System.Globalization.NumberFormatInfo nfQuality = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfQuality.NumberDecimalDigits = 4;
                System.Globalization.NumberFormatInfo nfVal = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfVal.NumberDecimalDigits = 3;
                // Blending report type
                ReportBaseType blnRep = (ReportBaseType)solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "BLNREP");
                // Both turns on the volume and weight column pairs together. Any value other than
                // Volumn, Weight or Both leaves both flags false.
                bool showVol = (blnRep == ReportBaseType.Volumn) || (blnRep == ReportBaseType.Both);
                bool showWgt = (blnRep == ReportBaseType.Weight) || (blnRep == ReportBaseType.Both);            // Check if any blending report requested
                // Returns null, not an empty list, when no blending report is wanted, so callers
                // must handle null. Past this point the result is always a list, which may be
                // empty.
                if (!showVol && !showWgt)
                {
                    return null;
                }

                // Group IDs go in here in the order they first appear among the member rows, and
                // this order drives the output loop. groupPrMemberHash keeps the first member row
                // seen for each group.
                ArrayList sortedGroupPrIDList = new ArrayList(20);              // Sorted group product list
                Hashtable formBlendMasterHash = new Hashtable(30);              // Formulation Blend Master hash list
                Hashtable groupPrMemberHash = new Hashtable(20);                // First member row of each group product
                Hashtable formBlendGroupPrHash = new Hashtable(20);             // Formulation Blend Group product hash list
                // Both multi-key tables map a (period, group) key to an ArrayList of rows. One
                // holds stock member rows and the other holds quality rows. Both are filled in the
                // indexing passes below.
                MultiIntHashtable stockByGroupPrPeriodHash = new MultiIntHashtable(2);       // one or more items with the same key, which is a multiple key: periodID, blendGroupPrID
                MultiIntHashtable groupTrPrRecipeByPeriodHash = new MultiIntHashtable(2);        // one or more items with the same key, which is a multiple key: periodID, groupTrPrID

                // One table per period is possible for each group, so the report can hold up to
                // groups × srcCount stock tables, each with an optional qualities table after it.
                int srcCount = periodIDs.Length;
                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                string caption;
                string rowTitle;                                                // row title aka heading
                string groupName, groupDesc;                                    // group name and description
                ArrayList rowList, formRowList;                                 // row Lists of blend rows
                MultipleIntegerKey mIntKey;                                     // multiple key: period ID, group product ID
                int blendPrID, productID, periodID, groupTrPrID;
                double formQty, stockVol, stockQty;                             // Specification blend Quantity field
                double totalVol, totalQty, percQty;                             // Specification Quantity
                bool isFirstDisplay;                                            // Specification table got displayed?

                TableDataList tdl = new TableDataList();
                TableData td;
                TableRow tr;
                TableCell tc, tcStockPerVolPerc, tcStockPerQtyPerc;
                TocItem toc;
                int nextPageNumber = 1;
                // Counts the columns placed so far in the stock table layout, so it is reset for
                // each table before the volume and weight columns are added.
                int mainGroupTblRow;
                int mainGroupTblSrcCnt;
                // Six header texts for the qualities table. The first two are the same because the
                // quality name and its description take separate columns. The alignment array
                // below must stay the same length and order.
                string[] groupTblHeadText = new string[] { GetResourceString("Group Qualities"), GetResourceString("Group Qualities"), GetResourceString("Minimum"), GetResourceString("Product"), GetResourceString("Maximum"), GetResourceString("Marg Val") };
                CellAlignment[] groupTblHeadAlignment = new CellAlignment[] { CellAlignment.AlignLeft, CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight };
                // Percent cells cannot be filled while rows are added, because the totals are not
                // known yet. Each percent cell is kept here in row order and mapped to its raw
                // volume or weight, and is filled once all rows of the table exist.
                ArrayList percCellList = new ArrayList(50);                     // Items are TableCell.
                Hashtable percCellStockSpecVolHash = new Hashtable(50);         // Items are DoubleValue.
                Hashtable percCellStockSpecQtyHash = new Hashtable(50);         // Items are DoubleValue.
                DoubleValue val;

                string specGroupHeadText = GetResourceString("Specification Group");
                string specGroupTxt = GetResourceString("Group:") + " ";
                string specGroupAnchorName = "Specification_Group";
                string specGroupSubAnchorName = "SpecGroup_";

                // Filtering Formulation Blend Master data by modelID
                DataRow[] formBlendRows = DoNodeFiltering("PrBlend", modelID, null);
                // Filtering Blend Stock Group data by modelID
                DataRow[] blendGroupMemberRows = DoNodeFiltering("BlendGroupMember", modelID, null);
                // Filtering Blend Stock Group Quality data by modelID
                DataRow[] blendGroupQualityRows = DoNodeFiltering("PrGroupQuality", modelID, null);
                // Holds the blend master row for the stock row being written. Its column 3 gives
                // the row title and column 5 the description.
                DataRow dr;                                                     // PR_BLEND

                // Slot 2 of the data source list must hold a GroupDataSrc, or the cast throws
                // InvalidCastException. It supplies the group name and description.
                GroupDataSrc grpDataSrc = (GroupDataSrc)dataSrcRefList[2];              // group data source

                // Create hash table of Formulation Blend Master data
                foreach (DataRow drFormBlend in formBlendRows)
                {
                    // Master rows missing column 3 or column 4 are ignored. The key is the blend
                    // product ID in column 4. For a repeated ID, only the first row is kept.
                    if (!drFormBlend.IsNull(3) && !drFormBlend.IsNull(4))
                    {
                        blendPrID = (int)drFormBlend[4];
                        if (!formBlendMasterHash.ContainsKey(blendPrID))
                        {
                            formBlendMasterHash.Add(blendPrID, drFormBlend);
                        }
                    }
                }

                // Find Formulation Blend Group qualities data and save it to data structure.
                foreach (DataRow drGroupQuality in blendGroupQualityRows)
                {
                    // Quality rows need columns 3, 4, 5 and 10. A group ID counts as reportable
                    // only if at least one such row names it, and that set later gates which
                    // member rows are indexed.
                    if (!drGroupQuality.IsNull(3) && !drGroupQuality.IsNull(4) && !drGroupQuality.IsNull(5) && !drGroupQuality.IsNull(10))
                    {
                        periodID = (int)drGroupQuality[3];
                        groupTrPrID = (int)drGroupQuality[4];
                        if (!formBlendGroupPrHash.ContainsKey(groupTrPrID))
                        {
                            formBlendGroupPrHash.Add(groupTrPrID, groupTrPrID);
                        }
                        // The key is (period, group). Rows are appended in input order, which
                        // becomes the row order of the qualities table.
                        mIntKey = new MultipleIntegerKey(2);
                        mIntKey.SetValue(0, periodID);
                        mIntKey.SetValue(1, groupTrPrID);
                        if (groupTrPrRecipeByPeriodHash.ContainsKey(mIntKey) == false)
                        {
                            formRowList = new ArrayList(50);
                            groupTrPrRecipeByPeriodHash.Add(mIntKey, formRowList);
                        }
                        else
                        {
                            formRowList = (ArrayList)groupTrPrRecipeByPeriodHash[mIntKey];
                        }
                        formRowList.Add(drGroupQuality);
                    }
                }

                // Loop through Specification Blend Group Member data
                foreach (DataRow drGroupMember in blendGroupMemberRows)
                {
                    // Member rows need period (3), group (4) and blend product (5). Volume and
                    // weight (6, 7) are checked later when the rows are written.
                    if (!drGroupMember.IsNull(3) && !drGroupMember.IsNull(4) && !drGroupMember.IsNull(5))
                    {
                        periodID = (int)drGroupMember[3];
                        groupTrPrID = (int)drGroupMember[4];

                        // Groups that have member rows but no usable quality rows are dropped
                        // here, so they never get a stock table.
                        if (formBlendGroupPrHash.ContainsKey(groupTrPrID))
                        {
                            if (!groupPrMemberHash.ContainsKey(groupTrPrID))
                            {
                                groupPrMemberHash.Add(groupTrPrID, drGroupMember);
                                sortedGroupPrIDList.Add(groupTrPrID);
                            }

                            // Groups the member rows by (period, group), so each list holds
                            // exactly the stock rows of one table.
                            mIntKey = new MultipleIntegerKey(2);
                            mIntKey.SetValue(0, periodID);
                            mIntKey.SetValue(1, groupTrPrID);
                            if (stockByGroupPrPeriodHash.ContainsKey(mIntKey) == false)
                            {
                                rowList = new ArrayList(20);
                                stockByGroupPrPeriodHash.Add(mIntKey, rowList);
                            }
                            else
                            {
                                rowList = (ArrayList)stockByGroupPrPeriodHash[mIntKey];
                            }
                            rowList.Add(drGroupMember);
                        }
                    }
                }

                // Loop through Formulation Blend Group products data
                isFirstDisplay = true;
                // Groups form the outer loop and periods the inner one, so a group's tables for
                // every period come out together, in the first-seen group order.
                for (int i = 0; i < sortedGroupPrIDList.Count; i++)
                {
                    groupTrPrID = (int)sortedGroupPrIDList[i];
                    if (formBlendGroupPrHash.ContainsKey(groupTrPrID))
                    {
                        // Create captions used for both main and subgroup table
                        groupName = grpDataSrc.GetGroupNameByGroupID(modelID, groupTrPrID);
                        // Name and description are fetched once per group and reused in each
                        // period's subtitle and table-of-contents text.
                        groupDesc = grpDataSrc.GetGroupDescByGroupID(modelID, groupTrPrID);

                        // Loop thru periods
                        bool isFirst = true;
                        for (int j = 0; j < srcCount; j++)
                        {
                            // The period loop runs in periodIDs order. Index j, not the ID, is
                            // what the caption passes to PeriodDescription.
                            periodID = periodIDs[j];
                            mIntKey = new MultipleIntegerKey(2);
                            mIntKey.SetValue(0, periodID);
                            mIntKey.SetValue(1, groupTrPrID);

                            // A period with no member rows for this group gets no table at all.
                            // The qualities table is nested inside this branch, so it is skipped
                            // too.
                            if (stockByGroupPrPeriodHash.ContainsKey(mIntKey))
                            {
                                rowList = (ArrayList)stockByGroupPrPeriodHash[mIntKey];

                                // Adds two columns (amount and percent) for each measure shown, so
                                // the value is 2 or 4 and the layout has 4 or 6 columns.
                                mainGroupTblSrcCnt = 0;
                                if (showVol)
                                {
                                    mainGroupTblSrcCnt += 2;
                                }
                                if (showWgt)
                                {
                                    mainGroupTblSrcCnt += 2;
                                }

                                // Two fixed text columns come first. The value columns then start
                                // at 29, and the position advances by 14 after each 13-wide amount
                                // column and by 12 after each 11-wide percent column. With both
                                // measures shown, the four value columns sit at 29, 43, 55 and 69.
                                // With one measure they sit at 29 and 43.
                                FixPositionColumnSpec[] Columns = new FixPositionColumnSpec[2 + mainGroupTblSrcCnt];
                                Columns[0] = new FixPositionColumnSpec(2, 4);
                                Columns[1] = new FixPositionColumnSpec(7, 21);
                                mainGroupTblRow = 0;
                                int startRowCalc = 29;
                                if (showVol)
                                {
                                    Columns[2 + mainGroupTblRow++] = new FixPositionColumnSpec(startRowCalc, 13);  // volume column
                                    startRowCalc += 14;
                                    Columns[2 + mainGroupTblRow++] = new FixPositionColumnSpec(startRowCalc, 11);  // volume %
                                    startRowCalc += 12;
                                }
                                if (showWgt)
                                {
                                    Columns[2 + mainGroupTblRow++] = new FixPositionColumnSpec(startRowCalc, 13);  // weight column
                                    startRowCalc += 14;
                                    Columns[2 + mainGroupTblRow++] = new FixPositionColumnSpec(startRowCalc, 11);  // weight %
                                    startRowCalc += 12;
                                }

                                // The table is added to the result list before any rows exist. The
                                // rows are added to it afterwards.
                                td = pimsReport.CreateTableData(Columns);
                                tdl.AddExistedTable(td);

                                // In a periodic solution the title names the period. Otherwise
                                // every period's table gets the same plain title.
                                if (isPeriodic)
                                {
                                    caption = specGroupHeadText + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, j);
                                }
                                else
                                {
                                    caption = specGroupHeadText;
                                }

                                td.Title = caption;

                                caption = specGroupTxt + " " + groupName + " " + groupDesc;
                                td.AddSubTitle(caption);

                                // Add a TOC item "Specification Blend Table"
                                if (isFirstDisplay)
                                {
                                    // Only the first table produced by this method gets the main
                                    // entry. Its page number is read from the report's current
                                    // page, which resets the page counter used for later sub
                                    // entries.
                                    toc = new TocItem();
                                    toc.TextName = specGroupHeadText;
                                    toc.AnchorName = specGroupAnchorName;
                                    // The report object must also implement IPagingReport, or this
                                    // cast throws.
                                    nextPageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                                    toc.PageNumber = nextPageNumber;
                                    td.Anchor = toc;
                                    isFirstDisplay = false;
                                }

                                // Add a TOC item "Specification Subgroup"
                                if (isFirst)
                                {
                                    // The sub entry is indented 4. Its anchor name is the fixed
                                    // prefix plus the group name, so two groups with the same name
                                    // get the same anchor name.
                                    toc = new TocItem();
                                    caption = groupName + " " + groupDesc;
                                    toc.TextName = caption;
                                    caption = specGroupSubAnchorName;
                                    caption += groupName;
                                    toc.AnchorName = caption;
                                    toc.PageNumber = nextPageNumber;
                                    toc.Indent = 4;
                                    td.SubAnchor = toc;
                                    isFirst = false;
                                }

                                // Advances once per table, so sub entry pages are an estimate of
                                // one page per table. Example: current page 5 and the first group
                                // has tables for two periods, so its entry shows 5, the counter
                                // reaches 7, and the next group's entry shows 7.
                                nextPageNumber++;

                                // The header's first cell spans two columns, covering the name and
                                // description columns. The measure headers follow in the same
                                // volume-then-weight order as the layout.
                                tr = td.AddRow();
                                tr.AsHead = true;
                                tr.AddCell(GetResourceString("Products in Group"), CellAlignment.AlignLeft, 2, true);
                                if (showVol)
                                {
                                    tr.AddCell(volText + "/" + kwtText, CellAlignment.AlignRight, 1, true);
                                    tr.AddCell(GetResourceString("Vol%"), CellAlignment.AlignRight, 1, true);
                                }
                                if (showWgt)
                                {
                                    tr.AddCell(wgtText + "/" + kwtText, CellAlignment.AlignRight, 1, true);
                                    tr.AddCell(GetResourceString("Wt%"), CellAlignment.AlignRight, 1, true);
                                }

                                // Reset Specification Blend Master vol and wgt quantity
                                totalVol = 0;
                                // Totals are per table, that is per group and period, and are
                                // summed from the rows below.
                                totalQty = 0;

                                // Clear hashtables
                                percCellList.Clear();
                                // These collections are reused for every table, so they are
                                // cleared to drop cells that belong to the previous table.
                                percCellStockSpecVolHash.Clear();
                                percCellStockSpecQtyHash.Clear();
                                foreach (DataRow dr1 in rowList)
                                {
                                    // Rows with a null volume (column 6) are skipped entirely,
                                    // including their weight. Every other row adds its volume to
                                    // totalVol before the master lookup, so a row whose blend
                                    // product has no master row still counts in the total but gets
                                    // no table row.
                                    if (!(dr1.IsNull(6)))
                                    {
                                        blendPrID = (int)dr1[5];
                                        formQty = (double)dr1[6];
                                        totalVol += formQty;
                                        if (formBlendMasterHash.ContainsKey(blendPrID))
                                        {
                                            dr = (DataRow)formBlendMasterHash[blendPrID];
                                            rowTitle = (string)dr[3];
                                            tr = td.AddRow();
                                            tr.AddCell(rowTitle, CellAlignment.AlignLeft, 1, true);
                                            if (!dr.IsNull(5))
                                            {
                                                rowTitle = (string)dr[5];
                                            }
                                            else
                                            {
                                                rowTitle = "";
                                            }
                                            tr.AddCell(rowTitle, CellAlignment.AlignLeft, 1, true);
                                            if (showVol)
                                            {
                                                tc = tr.AddCell();
                                                tc.Align = CellAlignment.AlignRight;
                                                // The amount is shown times 1000 with no decimals.
                                                // For example 0.0123 becomes 12.3 and prints as
                                                // "12".
                                                tc.Text = (formQty * 1000).ToString("N", nfInt);

                                                // The percent cell is left empty for now. Its raw
                                                // volume is stored against the cell so the fill pass
                                                // can compute its share once totalVol is final.
                                                tcStockPerVolPerc = tr.AddCell();
                                                tcStockPerVolPerc.Align = CellAlignment.AlignRight;

                                                percCellList.Add(tcStockPerVolPerc);
                                                val = new DoubleValue();
                                                val.Val = formQty;
                                                percCellStockSpecVolHash.Add(tcStockPerVolPerc, val);
                                            }
                                            if (showWgt)
                                            {
                                                tc = tr.AddCell();
                                                tc.Align = CellAlignment.AlignRight;
                                                val = new DoubleValue();
                                                // A null weight (column 7) leaves the weight cell
                                                // blank, keeps it out of totalQty, and marks its
                                                // percent entry bad so that percent cell stays blank
                                                // too.
                                                if (!dr1.IsNull(7))
                                                {
                                                    stockQty = (double)dr1[7];
                                                    totalQty += stockQty;
                                                    tc.Text = (stockQty * 1000).ToString("N", nfInt);
                                                    val.Val = stockQty;
                                                }
                                                else
                                                {
                                                    val.BadValue = true;
                                                }

                                                tcStockPerQtyPerc = tr.AddCell();
                                                tcStockPerQtyPerc.Align = CellAlignment.AlignRight;

                                                percCellList.Add(tcStockPerQtyPerc);
                                                percCellStockSpecQtyHash.Add(tcStockPerQtyPerc, val);
                                            }
                                        }
                                    }
                                }

                                // Calculate Specification Blend Master Percentage column
                                foreach (TableCell aPercCell in percCellList)
                                {
                                    // Each percent cell is either a volume or a weight cell, and
                                    // is divided by the matching total. Example: volumes 0.2 and
                                    // 0.6 give totalVol 0.8, so the cells show 25.00 and 75.00.
                                    if (percCellStockSpecVolHash.ContainsKey(aPercCell))
                                    {
                                        val = (DoubleValue)percCellStockSpecVolHash[aPercCell];
                                        // A zero total leaves every percent cell of that measure
                                        // blank instead of dividing by zero.
                                        if (totalVol != 0)
                                        {
                                            if (val.BadValue == false)
                                            {
                                                percQty = (val.Val / totalVol);
                                                aPercCell.Text = (percQty * 100).ToString("F", nfPerc);
                                            }
                                        }
                                    }
                                    // Weight shares use totalQty, which holds only non-null
                                    // weights, so they add up to 100 across the rows that show a
                                    // value.
                                    if (percCellStockSpecQtyHash.ContainsKey(aPercCell))
                                    {
                                        val = (DoubleValue)percCellStockSpecQtyHash[aPercCell];
                                        if (totalQty != 0)
                                        {
                                            if (val.BadValue == false)
                                            {
                                                percQty = (val.Val / totalQty);
                                                aPercCell.Text = (percQty * 100).ToString("F", nfPerc);
                                            }
                                        }
                                    }
                                }

                                // Add Total
                                tr = td.AddRow();
                                // The total row starts with an empty cell and a "Total" label,
                                // which lines up with the two name columns.
                                tr.Bold = true;
                                tr.AddCell();
                                tr.AddCell(GetResourceString("Total") , CellAlignment.AlignLeft);
                                if (showVol)
                                {
                                    tc = tr.AddCell();
                                    tc.Align = CellAlignment.AlignRight;
                                    tc.Text = (totalVol * 1000).ToString("N", nfInt);
                                    tc = tr.AddCell();
                                    tc.Align = CellAlignment.AlignRight;
                                    // The total percent is the constant 100. It is not summed from
                                    // the row cells, so rounded rows may not add up to it exactly.
                                    tc.Text = (100).ToString("F", nfPerc);
                                }
                                if (showWgt)
                                {
                                    tc = tr.AddCell();
                                    tc.Align = CellAlignment.AlignRight;
                                    tc.Text = (totalQty * 1000).ToString("N", nfInt);
                                    tc = tr.AddCell();
                                    tc.Align = CellAlignment.AlignRight;
                                    tc.Text = (100).ToString("F", nfPerc);
                                }

                                // Specification Group qualities table
                                if (groupTrPrRecipeByPeriodHash.ContainsKey(mIntKey))
                                {
                                    // mIntKey still holds this table's (period, group) key, so the
                                    // qualities shown are those of the same group and period as
                                    // the stock table above.
                                    formRowList = (ArrayList)groupTrPrRecipeByPeriodHash[mIntKey];
                                    if (formRowList.Count > 0)
                                    {
                                        // The qualities table always has six columns whatever the
                                        // volume or weight setting: the two text columns, then
                                        // four 13-wide value columns at 29, 43, 57 and 71.
                                        Columns = new FixPositionColumnSpec[6];
                                        Columns[0] = new FixPositionColumnSpec(2, 4);
                                        Columns[1] = new FixPositionColumnSpec(7, 21);
                                        startRowCalc = 29;
                                        for (int i1 = 0; i1 < 4; i1++)
                                        {
                                            Columns[2 + i1] = new FixPositionColumnSpec(startRowCalc, 13);
                                            startRowCalc += 14;
                                        }

                                        td = pimsReport.CreateTableData(Columns);
                                        tdl.AddExistedTable(td);
                                        // StartNewPage is cleared only on the qualities table, so
                                        // it can follow its stock table; the stock tables keep
                                        // their default.
                                        td.StartNewPage = false;
                                        tr = td.AddRow();
                                        tr.AsHead = true;
                                        // AddHeads takes the six texts and alignments together.
                                        // The header cell at index 4 then gets a second line
                                        // showing the money per unit per volume label.
                                        tr.AddHeads(groupTblHeadText, groupTblHeadAlignment, true);
                                        tr.GetCell(4).SecondRowText = moneyText + "/Unit/" + volText;

                                        foreach (DataRow dr1 in formRowList)
                                        {
                                            tr = td.AddRow();
                                            // Column 10 was checked as non-null when indexing, so
                                            // this cast to string gets a value.
                                            rowTitle = (string)dr1[10];
                                            tc = tr.AddCell(rowTitle, CellAlignment.AlignLeft, 1, true);
                                            // Column 12 is read as a 16-bit value. Zero flags the
                                            // quality name with "+" and adds the note that
                                            // explains the "+" flag for gravimetric qualities.
                                            productID = (Int16)dr1[12];
                                            if (productID == 0)
                                            {
                                                tc.FlagText = "+";
                                                td.AddNote("+", "For gravimetric qualities, marg value is " + moneyText + "/" + GetResourceString("Unit") + "/" + wgtText);
                                            }
                                            if (!dr1.IsNull(11))
                                            {
                                                rowTitle = (string)dr1[11];
                                            }
                                            else
                                            {
                                                rowTitle = "";
                                            }
                                            tr.AddCell(rowTitle, CellAlignment.AlignLeft, 1, true);                                        // Cell 2
                                            tc = tr.AddCell();
                                            tc.Align = CellAlignment.AlignRight;
                                            // The three middle cells show column 7 under Minimum,
                                            // column 6 under Product and column 8 under Maximum.
                                            // Each uses 4 decimals and stays blank when null.
                                            if (!dr1.IsNull(7))
                                            {
                                                stockQty = (double)dr1[7];
                                                tc.Text = stockQty.ToString("F", nfQuality);                                          // Cell 3
                                            }
                                            tc = tr.AddCell();
                                            tc.Align = CellAlignment.AlignRight;
                                            if (!dr1.IsNull(6))
                                            {
                                                stockQty = (double)dr1[6];
                                                tc.Text = stockQty.ToString("F", nfQuality);                                          // Cell 4
                                            }
                                            tc = tr.AddCell();
                                            tc.Align = CellAlignment.AlignRight;
                                            if (!dr1.IsNull(8))
                                            {
                                                stockQty = (double)dr1[8];
                                                tc.Text = stockQty.ToString("F", nfQuality);                                          // Cell 5
                                            }
                                            tc = tr.AddCell();
                                            tc.Align = CellAlignment.AlignRight;
                                            // The marginal value in column 9 uses 3 decimals. It
                                            // stays blank when null and also when exactly zero.
                                            if (!dr1.IsNull(9))
                                            {
                                                stockVol = (double)dr1[9];
                                                if (stockVol != 0)
                                                {
                                                    tc.Text = stockVol.ToString("F", nfVal);                                          // Cell 6
                                                }
                                            }
                                        }   // Loop to produce lines within a table
                                    }
                                }
                            }   // Group data was found?
                        }   // Loop thru periods
                    }   // Looking at GroupID
                }   // Looking at next GroupID

                // The list may be empty when no group has both quality and member rows for a
                // reported period.
                return tdl;
            }   // lock
        }

        /// <summary>
        /// Get Formula Blend report tables for a given modelID.
        /// </summary>
        /// <param name="pimsReport">Instance of the report object where the tables are to be created.</param>
        /// <param name="modelID">Index of the modelID to report on.</param>
        /// <returns>The tables as TableDataList object.</returns>
        protected TableDataList GetDownFormulaBlendTables(IPimsTableReport pimsReport, int modelID)
        {
            // Locks the same instance monitor as the group method, so the two builds never run at
            // once on one instance.
            lock (this)
            {
                // Only the time, volume and weight labels are needed here, since this table has no
                // marginal value column.
                string kwtText = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
                string volText = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
                string wgtText = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");
                // Two formats are used: 0 digits for scaled amounts and 4 digits for formula
                // fractions.
                System.Globalization.NumberFormatInfo nfInt = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfInt.NumberDecimalDigits = 0;
                System.Globalization.NumberFormatInfo nfQuality = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfQuality.NumberDecimalDigits = 4;
                // Blending report type
                ReportBaseType blnRep = (ReportBaseType)solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "BLNREP");
                // Same rule as the group tables: Both enables the volume and weight pairs
                // together, and anything else outside Volumn and Weight produces no tables.
                bool showVol = (blnRep == ReportBaseType.Volumn) || (blnRep == ReportBaseType.Both);
                bool showWgt = (blnRep == ReportBaseType.Weight) || (blnRep == ReportBaseType.Both);

                // Check if any blending report requested
                if (!showVol && !showWgt)
                {
                    // As in the group method, null tells the caller that no blending report was
                    // requested.
                    return null;
                }

                // Blend IDs go in here in master row order, keeping only the first row with
                // position 1 for each ID. This list drives the output loop.
                ArrayList sortedFormBlendList = new ArrayList(30);              // Sorted Formulation Blend Master List
                Hashtable formBlendMasterHash = new Hashtable(30);              // Formulation Blend Master hash list
                // Maps (period, blend) to the single quantity row that holds the blend totals. It
                // is read with the indexer and cast to DataRow.
                MultiIntHashtable formulationByPeriodBlendHash = new MultiIntHashtable(2);   // one or more items with the same key, which is a multiple key: PeriodID, blendID
                // Maps (period, blend) to an ArrayList of recipe component rows, kept in input
                // order.
                MultiIntHashtable formulationCompByPeriodBlendHash = new MultiIntHashtable(2);       // one or more items with the same key, which is a multiple key: PeriodID, blendPrID
                ArrayList rowList;                                              // rowList
                MultipleIntegerKey mIntKeyBlend, mIntKeyFormBlend;              // mIntKeyTotalBlend and mIntKeyFormBlend
                int blendID, blendPrID, periodID, productID, pos;               // productID you can also think as components ID
                int srcCount = periodIDs.Length;
                string caption;
                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                double totalVol, totalQty;                                      // Formulation Blend Master totals
                double formBlendCompVol;                                        // Formulation Blend data
                double formBlendCompQty;                                        // Formulation Blend data Qty

                TableDataList tdl = new TableDataList();
                TableData td;
                TableRow tr;
                TableCell tc;
                TocItem toc;
                int nextPageNumber = 1;
                string specFormBlendHeadText = GetResourceString("Formula Blend");
                string formBlendTxt = GetResourceString("Product:") + " ";
                string formBlendAnchorName = "Formula_Blend";
                string formBlendSubAnchorName = "FormBlend_";
                bool isFirstDisplay;

                // Filtering Formulation Blend Coefficient data by modelID
                DataRow[] formulationBlendQtyRows = DoNodeFiltering("PrBlendQuantity", modelID, null);
                // Master rows are refiltered here for this method: their IDs pick which blends are
                // reported, their column 3 gives the product name and their column 5 the
                // description.
                DataRow[] formBlendRows = DoNodeFiltering("PrBlend", modelID, null);
                // Filtering Formulation Blend Component data by modelID
                DataRow[] formBlendCompRows = DoNodeFiltering("PrBlendRecipe", modelID, null);

                // Slot 4 of the data source list must hold a UnitOfMeasureInfo, or the cast
                // throws. It can override the default volume and weight unit labels per blend.
                UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[4];               // unit of measure

                // Create hash table of Formulation Blend Coefficient data --> (TotalBlendVol, TotalBlendWgt)
                foreach (DataRow drFormBlendQty in formulationBlendQtyRows)
                {
                    // Quantity rows need period (2) and blend (4). Column 5 is the blend's total
                    // volume and column 6 its total weight.
                    if (!drFormBlendQty.IsNull(2) && !drFormBlendQty.IsNull(4))
                    {
                        periodID = (int)drFormBlendQty[2];
                        blendPrID = (int)drFormBlendQty[4];
                        mIntKeyBlend = new MultipleIntegerKey(2);
                        mIntKeyBlend.SetValue(0, periodID);
                        mIntKeyBlend.SetValue(1, blendPrID);
                        formulationByPeriodBlendHash.Add(mIntKeyBlend, drFormBlendQty);
                    }
                }

                // Check Formulation Blend Master data, and format Sort list
                foreach (DataRow drFormBlend in formBlendRows)
                {
                    // Only master rows with column 6 equal to 1 are used, and only the first such
                    // row per blend ID. Rows missing column 3, 4 or 6 are ignored.
                    if (!drFormBlend.IsNull(3) && !drFormBlend.IsNull(4) && !drFormBlend.IsNull(6))
                    {
                        pos = (short)drFormBlend[6];
                        if (pos == 1)
                        {
                            blendPrID = (int)drFormBlend[4];
                            if (!formBlendMasterHash.ContainsKey(blendPrID))
                            {
                                sortedFormBlendList.Add(blendPrID);
                                formBlendMasterHash.Add(blendPrID, drFormBlend);
                            }
                        }
                    }
                }

                // Loop through Specification Blend Component data
                foreach (DataRow drFormComp in formBlendCompRows)
                {
                    // Recipe rows need period (3), blend (4) and component (5). Volume (6) and
                    // name (9) are checked later when rows are written.
                    if (!drFormComp.IsNull(3) && !drFormComp.IsNull(4) && !drFormComp.IsNull(5))
                    {
                        periodID = (int)drFormComp[3];
                        blendID = (int)drFormComp[4];
                        mIntKeyFormBlend = new MultipleIntegerKey(2);
                        mIntKeyFormBlend.SetValue(0, periodID);
                        mIntKeyFormBlend.SetValue(1, blendID);
                        if (formulationCompByPeriodBlendHash.ContainsKey(mIntKeyFormBlend) == false)
                        {
                            rowList = new ArrayList(50);
                            formulationCompByPeriodBlendHash.Add(mIntKeyFormBlend, rowList);
                        }
                        else
                        {
                            rowList = (ArrayList)formulationCompByPeriodBlendHash[mIntKeyFormBlend];
                        }
                        rowList.Add(drFormComp);
                    }
                }

                // Display all Formula Blend data sheets
                isFirstDisplay = true;
                // Blends form the outer loop and periods the inner one, so each blend's period
                // tables come out together in master row order.
                for (int i = 0; i < sortedFormBlendList.Count; i++)
                {
                    blendID = (int)sortedFormBlendList[i];
                    // Every listed ID has a hash entry, because both were added together. Column 3
                    // was already required non-null, so this check always passes for listed IDs.
                    DataRow drFormBlend = (DataRow)formBlendMasterHash[blendID];
                    if (!drFormBlend.IsNull(3))
                    {
                        string caption1 = (string)drFormBlend[3];
                        string description;
                        // A null description becomes an empty string so the subtitle and
                        // table-of-contents text still build.
                        if (!drFormBlend.IsNull(5))
                        {
                            description = (string)drFormBlend[5];
                        }
                        else
                        {
                            description = "";
                        }

                        // Marks that the blend's sub entry is still pending. It is cleared only
                        // when a table is actually produced, so a period skipped for zero volume
                        // does not use it up.
                        bool isFirst = true;
                        for (int j = 0; j < srcCount; j++)
                        {
                            periodID = periodIDs[j];
                            mIntKeyBlend = new MultipleIntegerKey(2);
                            mIntKeyBlend.SetValue(0, periodID);
                            mIntKeyBlend.SetValue(1, blendID);

                            // A period gets a table only when it has both a totals row and at
                            // least one component row.
                            if (formulationByPeriodBlendHash.ContainsKey(mIntKeyBlend) && formulationCompByPeriodBlendHash.ContainsKey(mIntKeyBlend))
                            {
                                DataRow dr = (DataRow)formulationByPeriodBlendHash[mIntKeyBlend];
                                rowList = (ArrayList)formulationCompByPeriodBlendHash[mIntKeyBlend];

                                // A null total volume skips the period, since the volume fractions
                                // below are taken relative to it.
                                if (!dr.IsNull(5))
                                {
                                    totalVol = (double)dr[5];

                                    // totalQty falls to 0 when weight is hidden or the total
                                    // weight is null. A value at or below DEFAULT_PRECISION then
                                    // hides the weight header, component cells and total cells
                                    // alike, so the row width stays consistent.
                                    if (showWgt && !dr.IsNull(6))
                                    {
                                        totalQty = (double)dr[6];
                                    }
                                    else
                                    {
                                        totalQty = 0;
                                    }

                                    // A total volume within DEFAULT_PRECISION of zero produces no
                                    // table. This also keeps the fraction below from dividing by a
                                    // near-zero total.
                                    if (Math.Abs(totalVol) > PimsDataSource.DEFAULT_PRECISION)
                                    {
                                        // Display Column Layout
                                        FixPositionColumnSpec[] Columns = new FixPositionColumnSpec[6];
                                        // The layout always has six columns, even when only one
                                        // measure is shown. The four value columns are 13 wide at
                                        // 29, 43, 57 and 71.
                                        Columns[0] = new FixPositionColumnSpec(2, 4);
                                        Columns[1] = new FixPositionColumnSpec(7, 21);
                                        int startRow = 29;
                                        for (int k = 0; k < 4; k++)
                                        {
                                            Columns[2 + k] = new FixPositionColumnSpec(startRow, 13);
                                            startRow += 14;
                                        }

                                        td = pimsReport.CreateTableData(Columns);
                                        tdl.AddExistedTable(td);

                                        // In a periodic solution the title adds the description
                                        // for period index j. Otherwise every period's table gets
                                        // the same plain title.
                                        if (isPeriodic)
                                        {
                                            caption = specFormBlendHeadText + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, j);
                                        }
                                        else
                                        {
                                            caption = specFormBlendHeadText;
                                        }

                                        td.Title = caption;

                                        caption = formBlendTxt + " " + caption1 + " " + description;
                                        td.AddSubTitle(caption);

                                        // Add a TOC item "Formulation Blend Table"
                                        if (isFirstDisplay)
                                        {
                                            // Only the first formula blend table produced gets the
                                            // main entry. Its page is read from the report, which
                                            // resets the counter used for sub entries.
                                            toc = new TocItem();
                                            toc.TextName = specFormBlendHeadText;
                                            toc.AnchorName = formBlendAnchorName;
                                            nextPageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                                            toc.PageNumber = nextPageNumber;
                                            td.Anchor = toc;
                                            isFirstDisplay = false;
                                        }

                                        // Add a TOC item "Formulation Blend Subgroup"
                                        if (isFirst)
                                        {
                                            // The sub entry is indented 4. Its anchor is the fixed
                                            // prefix plus the product name from column 3, and it
                                            // uses the running page estimate.
                                            toc = new TocItem();
                                            caption = caption1 + " " + description;
                                            toc.TextName = caption;
                                            caption = formBlendSubAnchorName;
                                            caption += caption1;
                                            toc.AnchorName = caption;
                                            toc.PageNumber = nextPageNumber;
                                            toc.Indent = 4;
                                            td.SubAnchor = toc;
                                            isFirst = false;
                                        }
                                        // Advances once per table produced, so later sub entries
                                        // assume one page per table.
                                        nextPageNumber++;

                                        // The first header cell spans the two name columns. Each
                                        // measure then adds an amount header and a formula
                                        // fraction header.
                                        tr = td.AddRow();
                                        tr.AsHead = true;
                                        tr.AddCell(GetResourceString("Component to Blend"), CellAlignment.AlignLeft, 2, true);
                                        if (showVol)
                                        {
                                            string volUnitText = volText;
                                            // GetUOM is called with 1 for the volume unit and 0
                                            // for the weight unit. An empty or null result falls
                                            // back to the model's VOL or WGT label.
                                            string tmpStr = uomInfo.GetUOM(modelID, blendID, 1);
                                            if (!string.IsNullOrEmpty(tmpStr))
                                            {
                                                volUnitText = tmpStr;
                                            }
                                            tr.AddCell(volUnitText + "/" + kwtText, CellAlignment.AlignRight, 1, true);
                                            tr.AddCell(GetResourceString("Vol Formula"), CellAlignment.AlignRight, 1, true);
                                        }

                                        // This is the same test used for the component and total
                                        // weight cells, so the header, rows and total agree on
                                        // whether weight columns appear.
                                        if (showWgt && totalQty > PimsDataSource.DEFAULT_PRECISION)
                                        {
                                            string wgtUnitText = wgtText;
                                            string tmpStr = uomInfo.GetUOM(modelID, blendID, 0);
                                            if (!string.IsNullOrEmpty(tmpStr))
                                            {
                                                wgtUnitText = tmpStr;
                                            }
                                            tr.AddCell(wgtUnitText + "/" + kwtText, CellAlignment.AlignRight, 1, true);
                                            tr.AddCell(GetResourceString("Wgt Formula"), CellAlignment.AlignRight, 1, true);
                                        }

                                        foreach (DataRow dr1 in rowList)
                                        {
                                            // Components with a null volume or null name are
                                            // skipped. Column 5 is read into productID but not
                                            // used for output.
                                            if (!dr1.IsNull(6) && !dr1.IsNull(9))
                                            {
                                                productID = (int)dr1[5];
                                                formBlendCompVol = (double)dr1[6];
                                                // Only an exact zero volume is skipped, so negative
                                                // components are still shown.
                                                if (Math.Abs(formBlendCompVol) > 0)
                                                {
                                                    caption = (string)dr1[9];
                                                    tr = td.AddRow();
                                                    tr.AddCell(caption, CellAlignment.AlignLeft, 1, true);          // Cell 1
                                                    if (!dr1.IsNull(10))
                                                    {
                                                        caption = (string)dr1[10];
                                                    }
                                                    else
                                                    {
                                                        caption = "";
                                                    }
                                                    tr.AddCell(caption, CellAlignment.AlignLeft, 1, true);        // Cell 2

                                                    if (showVol)
                                                    {
                                                        tc = tr.AddCell();
                                                        tc.Align = CellAlignment.AlignRight;
                                                        // The amount is scaled by 1000 with no decimals. For
                                                        // example 0.0123 prints as "12".
                                                        tc.Text = (formBlendCompVol * 1000).ToString("N", nfInt);     // Cell 3
                                                        tc = tr.AddCell();
                                                        tc.Align = CellAlignment.AlignRight;
                                                        // The fraction of the blend total uses 4 decimals.
                                                        // Example: component 0.25 of total 2.0 gives
                                                        // "0.1250". totalVol is non-zero here because of the
                                                        // check at the start of the table.
                                                        tc.Text = (formBlendCompVol / totalVol).ToString("F", nfQuality);   // Cell 4
                                                    }

                                                    if (showWgt && totalQty > PimsDataSource.DEFAULT_PRECISION)
                                                    {
                                                        tc = tr.AddCell();
                                                        tc.Align = CellAlignment.AlignRight;
                                                        // A null weight leaves both weight cells blank, but
                                                        // both cells are still added so the row keeps the
                                                        // header's column count.
                                                        formBlendCompQty = 0;
                                                        if (!dr1.IsNull(7))
                                                        {
                                                            formBlendCompQty = (double)dr1[7];
                                                            tc.Text = (formBlendCompQty * 1000).ToString("N", nfInt);       // Cell 5
                                                        }

                                                        tc = tr.AddCell();
                                                        tc.Align = CellAlignment.AlignRight;
                                                        if (!dr1.IsNull(7))
                                                        {
                                                            // Weight fractions divide by totalQty, which is
                                                            // above DEFAULT_PRECISION whenever this branch runs.
                                                            tc.Text = (formBlendCompQty / totalQty).ToString("F", nfQuality);  // Cell 6
                                                        }
                                                    }
                                                }
                                            }
                                        }   // Loop to produce lines within a table

                                        // Add Total
                                        tr = td.AddRow();
                                        // The total row starts with an empty cell and a label,
                                        // which lines up with the two name columns.
                                        tr.Bold = true;
                                        tr.AddCell();
                                        tr.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
                                        if (showVol)
                                        {
                                            tc = tr.AddCell();
                                            tc.Align = CellAlignment.AlignRight;
                                            tc.Text = (totalVol * 1000).ToString("N", nfInt);
                                            tc = tr.AddCell();
                                            tc.Align = CellAlignment.AlignRight;
                                            // The total fraction is the constant 1.0000, not a sum
                                            // of the component fractions, so rounded rows may not
                                            // add up to it exactly.
                                            tc.Text = (1).ToString("F", nfQuality);
                                        }
                                        if (showWgt && totalQty > PimsDataSource.DEFAULT_PRECISION)
                                        {
                                            tc = tr.AddCell();
                                            tc.Align = CellAlignment.AlignRight;
                                            tc.Text = (totalQty * 1000).ToString("N", nfInt);
                                            tc = tr.AddCell();
                                            tc.Align = CellAlignment.AlignRight;
                                            tc.Text = (1).ToString("F", nfQuality);
                                        }
                                    }   // Skip data if total volume = 0
                                }   // Check for both HashTables
                            }   // Loop thru Period
                        }
                    }
                }

                // The list may be empty when no listed blend has data with non-zero volume in any
                // reported period.
                return tdl;
            }   // lock
        }
    }
}
