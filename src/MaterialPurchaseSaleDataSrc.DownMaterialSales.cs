/*
 * Builds the material sales section of a report: one table per period that lists each product sale
 * row with its unit, volume, bounds, price, value, marginal value and weight. Each table then adds
 * per-stream and per-report-group subtotals, a grand total and two recovery percentages.
 * GetDownMatSaleTables reads case settings for the plant model and pulls period-filtered sale rows
 * through DoNodeFiltering. It writes stream and group subtotals whenever the stream or group
 * changes from one row to the next, so it depends on row order. Group limits come from the
 * nodeGroupSales hashtable and recovery denominators from periodLiqInpTot, which is cleared when
 * the method finishes. For multi-plant models each period also gets a transfer table from the
 * TransferDataSrc, ending in a combined product total row.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Globalization;
using System.Windows.Forms;


namespace PimsReporting
{
	#region MaterialPurchaseSaleDataSrc

	//'This class is for gathering Material Purchase and Sale Data Source
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{

		#region Public Methods

		#region Getting Down Material Sales Tables
		//'This function is for down Material Sales Tables
        protected TableDataList GetDownMatSaleTables(IPimsTableReport pimsReport, int nodeID)
        {
            // Serializes calls on this instance, since the method reads shared fields such as
            // nodeGroupSales and periodLiqInpTot and clears periodLiqInpTot before returning.
            lock (this)
            {

                // Settings come from the node's own model when nodeID is a model ID, otherwise
                // from the solution's global model, so planttt is the model used for every setting
                // and for the plant unit lookup below.
                bool ipresent = solutionInfo.IsModelID(solutionID, nodeID);
                int planttt;
                if (!ipresent)
                {
                    planttt = solutionInfo.GetGlobalModelID(solutionID);
                }
                else
                {
                    planttt = nodeID;
                }

                // Multi-plant and multi-period-plant models get a sorted sale query and an extra
                // transfer table per period; the same test is repeated near the end of the period
                // loop.
                bool isMP = solutionInfo.GetModelType(solutionID) == ModelType.MultiPlant || solutionInfo.GetModelType(solutionID) == ModelType.MultiPeriodPlant;

                // When ZeroPSSectionOn is 1, rows, stream summaries, group subtotals and the grand
                // total whose checked quantities are zero are removed right after being added.
                int zeroPS = solutionInfo.GetIntegerSetting(solutionID, caseID, planttt, "ZeroPSSectionOn");

                // VTW is multiplied by a stream's specific gravity when the stream has no VTW of
                // its own; see the weight factor lookup in the row loop.
                double vtw = solutionInfo.GetDoubleSetting(solutionID, caseID, planttt, "VTW");
                string mLabel = solutionInfo.GetTextSetting(solutionID, caseID, planttt, "MONEY");
                string tm = solutionInfo.GetTextSetting(solutionID, caseID, planttt, "TIME");
                string vol = solutionInfo.GetTextSetting(solutionID, caseID, planttt, "VOL");
                string wght = solutionInfo.GetTextSetting(solutionID, caseID, planttt, "WGT");
                // The plant-level VOLBASIS picks the base label: 1 selects the VOL text, any other
                // value the WGT text. The same variable is later reused per row with the row's own
                // basis.
                int VOLBASIS = 1;
                VOLBASIS = solutionInfo.GetIntegerSetting(solutionID, caseID, planttt, "VOLBASIS");
                string baseLabel;
                if (VOLBASIS == 1)
                {
                    baseLabel = vol;
                }
                else
                {
                    baseLabel = wght;
                }
                // MSCALE multiplies every sale value; when it is exactly 1 the value column header
                // uses the money label instead of MSCALETEXT, and the scale footnote is not added.
                double mScale = solutionInfo.GetDoubleSetting(solutionID, caseID, planttt, "MSCALE");
                string mScType = solutionInfo.GetTextSetting(solutionID, caseID, planttt, "MSCALETEXT");
                if (mScale == 1)
                {
                    mScType = mLabel;
                }

                //'build column heads
                string[] headLabels = new string[] { GetResourceString("Product Sales"),
                                                 GetResourceString("Product Sales"),
                                                 GetResourceString("Units"),
                                                 GetResourceString("Units") + "/" + tm,
                                                 GetResourceString("Minimum"),
                                                 GetResourceString("Maximum"),
                                                 mLabel + "/" + GetResourceString("Unit"),
                                                 mScType + "/" + tm,
                                                 GetResourceString("Marg Val"),
                                                 GetResourceString("Weight") };
                // One alignment per header label, index for index; both arrays have ten entries,
                // matching the ten column specs and the ten cells added to every data, subtotal
                // and total row.
                CellAlignment[] headAligns = new CellAlignment[] { CellAlignment.AlignLeft,
                                                               CellAlignment.AlignLeft,
                                                               CellAlignment.AlignLeft,
                                                               CellAlignment.AlignRight,
                                                               CellAlignment.AlignRight,
                                                               CellAlignment.AlignRight,
                                                               CellAlignment.AlignRight,
                                                               CellAlignment.AlignRight,
                                                               CellAlignment.AlignRight,
                                                               CellAlignment.AlignRight };

                // The report's number format is cloned before its digits are changed, so the
                // report's own format stays as it is. nfZero prints scaled quantities with no
                // decimals, nfThree prices and marginal values with three, nfPercent recovery
                // ratios with one.
                NumberFormatInfo nfZero = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
                nfZero.NumberDecimalDigits = 0;

                NumberFormatInfo nfThree = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
                nfThree.NumberDecimalDigits = 3;

                NumberFormatInfo nfPercent = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
                nfPercent.PercentDecimalDigits = 1;

                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                // The loop below builds one table per index from 0 to periodNum - 1, and each
                // index is mapped to a period ID through periodIDs.
                int periodNum = solutionInfo.PeriodNumber(solutionID, caseID);
                string title;
                TocItem tocItem;

                TableDataList tableDataList = new TableDataList();
                TableData tableData;
                TableRow tabRow;
                TableCell tabCell;
                GroupDataSrc groupDataSrc;
                // Helper data sources are taken from fixed slots of dataSrcRefList; the casts
                // require the list to hold these types in these slots.
                groupDataSrc = (GroupDataSrc)dataSrcRefList[0];
                UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
                TransferDataSrc transDataSrc = (TransferDataSrc)dataSrcRefList[2];
                StreamDataSrc streamDataSrc = (StreamDataSrc)dataSrcRefList[3];
                StreamQualityDataSrc sqDataSrc = (StreamQualityDataSrc)dataSrcRefList[5];

                // Unit of the plant model at basis 0; a row whose stream unit at basis 0 differs
                // from it is converted with GetSTDCONV in the weight column.
                string EARLUOM = uomInfo.GetUOM(planttt, 0);

                DataRow[] dataRows = null;

                // Each pass builds a complete table for one period: rows, subtotals, recovery
                // lines and, for multi-plant models, a transfer table. All running totals are
                // declared inside the loop, so they start fresh for each period.
                for (int cnt = 0; cnt < periodNum; cnt++)
                {
                    //'If this case is periodic, set the title using the description for the current period
                    if (isPeriodic)
                    {
                        // Periodic cases add the period description to the title so the tables of
                        // different periods can be told apart.
                        title = GetResourceString("Material Sales") + " -- " + GetResourceString("Period:")
                                                                + " " + solutionInfo.PeriodDescription(solutionID, caseID, cnt);
                    }
                    else
                    {
                        title = GetResourceString("Material Sales");
                    }

                    // Fixed character positions: the tag column starts at 2 (width 4), the
                    // description at 7 (width 26), the unit at 34 (width 10), and the seven
                    // numeric columns start at 45 every 12 characters with width 11, so the last
                    // one starts at 117.
                    FixPositionColumnSpec[] colSpecs = new FixPositionColumnSpec[10];
                    //'build colspect
                    //'create TableData Object
                    colSpecs[0] = new FixPositionColumnSpec(2, 4);
                    colSpecs[1] = new FixPositionColumnSpec(7, 26);
                    colSpecs[2] = new FixPositionColumnSpec(34, 10);
                    int firstJust = 45;
                    for (int C = 0; C < 7; C++)
                    {
                        colSpecs[3 + C] = new FixPositionColumnSpec(firstJust + C * 12, 11);
                    }

                    // The table joins the list before it is filled; all later rows are added to
                    // the same object.
                    tableData = pimsReport.CreateTableData(colSpecs);
                    tableDataList.AddExistedTable(tableData);

                    tableData.Title = title;

                    // Only the first period's table gets the Material_Sales anchor, taking the
                    // page the report is currently on.
                    if (cnt == 0)
                    {
                        //'set TOC for the first material balance table
                        tocItem = new TocItem();
                        tocItem.AnchorName = "Material_Sales";
                        tocItem.TextName = GetResourceString("Material Sales");
                        tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                        tableData.Anchor = tocItem;
                    }

                    tabRow = tableData.AddRow();
                    tabRow.AsHead = true;
                    // Header row; the true argument is passed to AddHeads along with the ten
                    // labels and alignments.
                    tabRow.AddHeads(headLabels, headAligns, true);

                    // start of a period, the cnt value corresponds to the rw PeriodID
                    int perIDee = periodIDs[cnt];
                    LiquidTotal totInput;
                    // The period's liquid input totals supply the two recovery denominators; with
                    // no entry for this period both recovery cells stay blank.
                    if (periodLiqInpTot.ContainsKey(perIDee))
                    {
                        totInput = (LiquidTotal)periodLiqInpTot[perIDee];
                    }
                    else
                    {
                        totInput = null;
                    }


                    // Multi-plant rows are sorted by ReportGroup, StreamID and ReportOrder, which
                    // keeps rows of one group and one stream next to each other as the subtotal
                    // logic needs; otherwise the rows keep the order DoNodeFiltering returns.
                    if (isMP)
                    {
                        dataRows = DoNodeFiltering("PrSale", nodeID, "PeriodID=" + perIDee, "ReportGroup ASC, StreamID ASC, ReportOrder ASC");
                    }
                    else
                    {
                        dataRows = DoNodeFiltering("PrSale", nodeID, "PeriodID=" + perIDee);
                    }

                    int groupID;
                    int reportGp;
                    int reportGpPrev;
                    double volBasis;
                    double mscale;
                    string tsalmarker;
                    string strmUOM;
                    string tsalmarker2;
                    string prmUOM;
                    double uomconv;
                    // Per-period state. tsalmarker is the unit counted in the volume total and,
                    // once set, stays for the rest of the period; tsalmarker2 is the first
                    // excluded unit seen in the current group.
                    groupID = -1;
                    reportGpPrev = -1;
                    reportGp = -1;
                    volBasis = 0;
                    mscale = 1;
                    tsalmarker = "";
                    strmUOM = "";
                    tsalmarker2 = "";
                    prmUOM = "";
                    uomconv = 1;
                    // Group subtotals and their Bad flags, cleared after each group row; a Bad
                    // flag blanks its subtotal when any row lacked the needed value. volSum, doSum
                    // and wtSum with their TotBad flags carry the grand total across groups.
                    double volUnitsSubTotal = 0;
                    double dollarUnitsSubTotal = 0;
                    double weightSubTotal = 0;
                    double otherVolSubTotal = 0;
                    bool vuBad = false;
                    bool doBad = false;
                    bool wtBad = false;
                    double volSum = 0;
                    double doSum = 0;
                    double wtSum = 0;
                    bool volUnBad = false;
                    bool doTotBad = false;
                    bool wtTotBad = false;
                    // SubGroupHaveTSale records whether the group kept a row in the counted unit;
                    // if not, its subtotal shows the excluded-unit volume instead. vbSafe marks a
                    // group whose excluded rows use mixed units, which makes that fallback show
                    // zero.
                    bool SubGroupHaveTSale = false;
                    bool vbSafe = false;
                    DataRow drDataRow = null;
                    DataRow drNextRow = null;
                    // vuWBase and vuBaseTotal collect the numerators of the two recovery
                    // percentages over the rows of the period; nRows counts consecutive rows with
                    // the same stream ID, and the stream sums feed the "to All Markets" line.
                    double vuWBase = 0;
                    double vuBaseTotal = 0;
                    int nRows = 1;
                    double streamVolSum = 0;
                    double streamDollarSum = 0;
                    double streamWeightSum = 0;
                    for (int c = 0; c < dataRows.Length; c++)
                    {
                        // Loop over each row in an DS

                        bool LOS = false;
                        drDataRow = dataRows[c];
                        // uomconv is 1 for each row and is replaced only when the weight column
                        // needs GetSTDCONV.
                        uomconv = 1;

                        // A row is displayed only when report group, tag and stream ID are
                        // present. Rows failing this still reach the recovery accumulation at the
                        // end of the loop body, but no group subtotal or grand total is written
                        // for them, even when one is the last row.
                        if (!drDataRow.IsNull(11) && !drDataRow.IsNull(12) && !drDataRow.IsNull(4))
                        {
                            tabRow = tableData.AddRow();
                            tabCell = tabRow.AddCell();
                            tabCell.Bold = true;
                            tabCell.Align = CellAlignment.AlignLeft;
                            if (!drDataRow.IsNull(12))
                            {
                                tabCell.Text = (string)drDataRow[12];
                            }

                            // A tag of LOS makes the weight cell show 0 and keeps the row out of
                            // the weight subtotal and out of vuBaseTotal.
                            if (tabCell.Text == "LOS")
                                LOS = true;

                            tabCell = tabRow.AddCell();
                            tabCell.Bold = true;
                            tabCell.Align = CellAlignment.AlignLeft;
                            // When a destination node is given and GetMarketTag returns a
                            // non-empty tag, the description becomes the row's text followed by
                            // the localized "to" and that tag.
                            if (!drDataRow.IsNull(13))
                            {
                                var endUserName = "";
                                if (!drDataRow.IsNull(14))
                                {
                                    var destNodeID = (int)drDataRow[14];
                                    endUserName = GetMarketTag(destNodeID);
                                }
                                if (endUserName == "")
                                {
                                    tabCell.Text = (string)drDataRow[13];
                                } else
                                {
                                    tabCell.Text = (string)drDataRow[13] + " " + GetResourceString("to") + " " + endUserName;
                                }
                            }

                            tabCell = tabRow.AddCell();
                            tabCell.Bold = true;
                            tabCell.Align = CellAlignment.AlignLeft;
                            // VOLBASIS is set to 1 for each row and replaced by the row's basis
                            // column when present; it drives this row's unit lookup, weight branch
                            // and recovery branch.
                            VOLBASIS = 1;
                            int stream = (int)drDataRow[4];
                            bool inTotal = true;

                            // The first non-gas row whose unit equals the plant base label fixes
                            // tsalmarker. Later rows with another unit, and gas rows, get the "*"
                            // flag and stay out of the volume total. With base label X and rows X,
                            // Y, X: the first X sets the marker, Y is flagged, the second X is
                            // counted.
                            if (!drDataRow.IsNull(6))
                            {
                                VOLBASIS = (short)drDataRow[6];

                                prmUOM = uomInfo.GetUOM(nodeID, stream, VOLBASIS);
                                tabCell.Text = prmUOM;
                                strmUOM = uomInfo.GetUOM(nodeID, stream, 0);
                                if (tsalmarker == "" && !streamDataSrc.IsStreamGas(nodeID, stream) && prmUOM.Equals(baseLabel))
                                {
                                    tsalmarker = prmUOM;
                                }
                                if (prmUOM != tsalmarker || streamDataSrc.IsStreamGas(nodeID, stream))
                                {
                                    if (tsalmarker2 == "")
                                    {
                                        tsalmarker2 = prmUOM;
                                    }
                                    // A second distinct excluded unit with positive volume marks
                                    // the group as mixed, which later zeroes the fallback
                                    // subtotal.
                                    if (!tsalmarker2.Equals(prmUOM) && !drDataRow.IsNull(5) && (double)drDataRow[5] > 0)
                                    {
                                        vbSafe = true;
                                    }

                                    tabCell.FlagText = "*";
                                    tableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
                                    inTotal = false;
                                }
                                else if (drDataRow.IsNull(15) || (double)drDataRow[15] == 0)
                                {
                                    // A counted row with a null or zero value in column 15 adds
                                    // nothing to vuWBase, which the "+" note points out.
                                    tabCell.FlagText = "+";
                                    tableData.AddNote("+", "IDS_NOT_INCLUDED_RECOVERY");
                                }
                            }
                            else
                            {
                                // Without a basis column the unit is not looked up, so the row is
                                // flagged and left out of the total; prmUOM keeps the previous
                                // row's value.
                                tabCell.FlagText = "*";
                                tableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
                                inTotal = false;
                            }

                            tabCell = tabRow.AddCell();
                            tabCell.Align = CellAlignment.AlignRight;
                            mscale = 1;
                            volBasis = 0;

                            if (!drDataRow.IsNull(5))
                            {
                                double volume = (double)drDataRow[5];
                                volBasis = volume;
                                if (inTotal)
                                {
                                    // Counted rows feed the group volume subtotal; excluded rows
                                    // feed otherVolSubTotal only when their unit matches the
                                    // group's first excluded unit.
                                    volUnitsSubTotal += volume;
                                }
                                else if (prmUOM == tsalmarker2)
                                {
                                    otherVolSubTotal += volume;
                                }

                                // Weight factor for the row: the stream's VTW for this period or,
                                // when that is 0, the VTW setting times the stream's specific
                                // gravity quality. If the quality is missing or null, mscale stays
                                // 0 and the row is skipped in recovery.
                                mscale = uomInfo.GetVTW(nodeID, perIDee, stream);
                                if (mscale == 0)
                                {
                                    bool spgIsNull = false;
                                    bool spgAltIsNull = false;
                                    double spgValue = 0;
                                    double spgAltValue = 0;
                                    if (sqDataSrc.GetQualityValue(nodeID, stream, sqDataSrc.GetSPGID(), perIDee, ref spgValue, ref spgIsNull, ref spgAltValue, ref spgAltIsNull) && !spgIsNull)
                                    {
                                        mscale = vtw * spgValue;
                                    }
                                }

                                // Quantities are multiplied by 1000 for display and printed with
                                // no decimals, so a volume of 12.3456 shows as 12346 with group
                                // separators.
                                tabCell.Text = (volume * 1000).ToString("N", nfZero);
                            }
                            else
                            {
                                // A missing volume blanks this group's volume subtotal and,
                                // through volUnBad, the period's grand volume total.
                                vuBad = true;
                            }

                            tabCell = tabRow.AddCell();
                            tabCell.Align = CellAlignment.AlignRight;

                            if (!drDataRow.IsNull(8))
                            {
                                double Minvol = (double)drDataRow[8];
                                // A minimum at or below -1e30 is left blank; the maximum has no
                                // such check.
                                if (Minvol > -1e30)
                                {
                                    tabCell.Text = (Minvol * 1000).ToString("N", nfZero);
                                }
                            }

                            tabCell = tabRow.AddCell();
                            tabCell.Align = CellAlignment.AlignRight;

                            if (!drDataRow.IsNull(9))
                            {
                                double maxVol = (double)drDataRow[9];
                                tabCell.Text = (maxVol * 1000).ToString("N", nfZero);
                            }


                            tabCell = tabRow.AddCell();
                            tabCell.Align = CellAlignment.AlignRight;

                            // Column 17 takes precedence over column 7 for the shown price and
                            // adds the "**" note; the value column below always uses column 7. A
                            // price of 1.23456 prints as 1.235.
                            if (!drDataRow.IsNull(17))
                            {
                                double DefaultPrice = (double)drDataRow[17];
                                tabCell.Text = DefaultPrice.ToString("F", nfThree);

                                tabCell.FlagText = "**";
                                tableData.AddNote("**", "IDS_VOLUME_BASIS_PRICING");
                            }
                            else if (!drDataRow.IsNull(7))
                            {
                                double DPrice = (double)drDataRow[7];
                                tabCell.Text = DPrice.ToString("F", nfThree);
                            }

                            tabCell = tabRow.AddCell();
                            tabCell.Align = CellAlignment.AlignRight;

                            if (!drDataRow.IsNull(5) && !drDataRow.IsNull(7))
                            {
                                // Value is volume × price × MSCALE; volume 2, price 3.5 and MSCALE
                                // 0.001 give 0.007, shown as 7. Only rows with both inputs add to
                                // the value subtotal; otherwise doBad blanks it.
                                double DefaultPrice = (double)drDataRow[5] * (double)drDataRow[7] * mScale;
                                dollarUnitsSubTotal += DefaultPrice;
                                tabCell.Text = (DefaultPrice * 1000).ToString("N", nfZero);
                            }
                            else
                            {
                                doBad = true;
                            }

                            tabCell = tabRow.AddCell();
                            tabCell.Align = CellAlignment.AlignRight;

                            if (!drDataRow.IsNull(10))
                            {
                                double dd = (double)drDataRow[10];
                                // A zero marginal value is left blank.
                                if (dd != 0)
                                {
                                    tabCell.Text = dd.ToString("F", nfThree);
                                }
                            }

                            tabCell = tabRow.AddCell();
                            tabCell.Align = CellAlignment.AlignRight;
                            // LOS rows show 0. Volume basis multiplies by mscale (2.5 × 0.8 = 2.0,
                            // shown as 2000). Other bases convert with GetSTDCONV when the stream
                            // unit differs from the plant unit, or else use the quantity as is.
                            // Each non-LOS branch adds to the weight subtotal.
                            if (!drDataRow.IsNull(5) && !drDataRow.IsNull(6))
                            {
                                if (LOS)
                                {
                                    tabCell.Text = "0";
                                }
                                else if (VOLBASIS == 1)
                                {
                                    tabCell.Text = ((double)(volBasis * mscale * 1000)).ToString("N", nfZero);
                                    weightSubTotal += volBasis * mscale;
                                }
                                else if (EARLUOM != strmUOM)
                                {
                                    uomconv = uomInfo.GetSTDCONV(planttt, stream, 0);
                                    tabCell.Text = ((double)(volBasis * uomconv * 1000)).ToString("N", nfZero);
                                    weightSubTotal += volBasis * uomconv;
                                }
                                else
                                {
                                    tabCell.Text = ((double)(volBasis * 1000)).ToString("N", nfZero);
                                    weightSubTotal += volBasis;
                                }
                            }
                            else
                            {
                                wtBad = true;
                            }

                            //Hiding zero product
                            if ((zeroPS == 1) && (volBasis == 0))
                            {
                                // With zero hiding on, a zero-volume row is removed right after it
                                // was built; its volume, value and weight were zero, so the
                                // subtotals are unchanged.
                                tableData.RemoveRow(tableData.Count - 1);
                            }
                            else if (prmUOM == tsalmarker)
                            {
                                // Only a kept row in the counted unit lets the group subtotal show
                                // the counted volume.
                                SubGroupHaveTSale = true;
                            }

                            bool tooManyRows = false;

                            // Stream sums gather every row of one stream for the "to All Markets"
                            // line. They mirror the volume, value (with the money scale) and
                            // weight of each row.
                            streamVolSum += volBasis;
                            if (!drDataRow.IsNull(5) && !drDataRow.IsNull(7))
                            {
                                streamDollarSum += (double)drDataRow[5] * (double)drDataRow[7] * mScale;
                            }
                            // The stream weight follows the same branches as the weight cell and
                            // uses this row's uomconv, but it has no LOS case.
                            if (!drDataRow.IsNull(5) && !drDataRow.IsNull(6))
                            {
                                if (VOLBASIS == 1)
                                {
                                    streamWeightSum += volBasis * mscale;
                                }
                                else if (EARLUOM != strmUOM)
                                {
                                    streamWeightSum += volBasis * uomconv;
                                }
                                else
                                {
                                    streamWeightSum += volBasis;
                                }
                            }

                            // When the next row has another stream, a run of two or more rows gets
                            // a summary line, while a single row just drops its sums. For streams
                            // A, A, B: at the first A nRows becomes 2, at the second A the summary
                            // is written and nRows is 1 again. If the next row has no stream ID,
                            // neither happens and the sums carry on.
                            if (c + 1 < dataRows.Length)
                            {
                                DataRow drDataRowNext = dataRows[c + 1];
                                if (!drDataRowNext.IsNull(4))
                                {
                                    int nextStreamID = (int)drDataRowNext[4];
                                    //2 or more rows with the same streamID
                                    if (nextStreamID == stream)
                                    {
                                        nRows += 1;
                                    }
                                    else
                                    {
                                        //2 or more rows with different streamID
                                        if (nRows > 1)
                                        {
                                            tooManyRows = true;
                                        }
                                        else
                                        {
                                            streamVolSum = 0;
                                            streamDollarSum = 0;
                                            streamWeightSum = 0;
                                        }
                                        nRows = 1;
                                    }
                                }
                            }
                            else
                            {
                                //last row of the table
                                if (nRows > 1)
                                {
                                    // At the last row a run of two or more still gets its summary.
                                    tooManyRows = true;
                                }
                            }

                            if (tooManyRows)
                            {
                                // Summary line for one stream sold to several markets: ten cells
                                // with volume, value and weight in the fourth, eighth and tenth
                                // places, labelled with the row's tag and an untranslated " to All
                                // Markets".
                                tabRow = tableData.AddRow();
                                tabRow.Bold = true;
                                tabRow.AddCell();
                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignLeft;
                                tabCell.Text = (string)drDataRow[12] + " to All Markets";

                                tabRow.AddCell(); //default cell

                                //Adding production volume to the total
                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignRight;
                                tabCell.Text = ((double)(streamVolSum * 1000)).ToString("N", nfZero);
                                tabRow.AddCell(); //default cell
                                tabRow.AddCell(); //default cell
                                tabRow.AddCell(); //default cell

                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignRight;
                                tabCell.Text = ((double)(streamDollarSum * 1000)).ToString("N", nfZero);

                                tabRow.AddCell(); //default cell

                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignRight;
                                tabCell.Text = ((double)(streamWeightSum * 1000)).ToString("N", nfZero);

                                if ((zeroPS == 1) && (streamVolSum == 0) && (streamWeightSum == 0))
                                {
                                    // Removed with zero hiding when both volume and weight are
                                    // zero; the stream sums are reset either way.
                                    tableData.RemoveRow(tableData.Count - 1);
                                }

                                streamVolSum = 0;
                                streamDollarSum = 0;
                                streamWeightSum = 0;
                            }

                            // reportGp is the next row's group, or the current one when the next
                            // group is null; on the last row the group row is written regardless.
                            reportGpPrev = (short)drDataRow[11];
                            if (c + 1 < dataRows.Length)
                            {
                                drNextRow = dataRows[c + 1];
                                if (drNextRow.IsNull(11))
                                {
                                    reportGp = reportGpPrev;
                                }
                                else
                                {
                                    reportGp = (short)drNextRow[11];
                                }
                            }

                            if ((c == dataRows.Length - 1) || (reportGp != reportGpPrev))
                            {
                                // Group subtotal row with ten cells: description, volume, group
                                // minimum and maximum, value, group marginal value and weight.
                                tabRow = tableData.AddRow();
                                tabRow.Bold = true;

                                tabCell = tabRow.AddCell();          //default Cell
                                tabCell = tabRow.AddCell();

                                tabCell.Align = CellAlignment.AlignLeft;
                                tabCell.Text = groupDataSrc.GetGroupDescription(nodeID, reportGpPrev);

                                tabCell = tabRow.AddCell();          //default Cell
                                tabCell = tabRow.AddCell();

                                tabCell.Align = CellAlignment.AlignRight;

                                // If any row lacked a volume the cell stays blank. Otherwise a
                                // group with a kept row in the counted unit shows the counted
                                // volume, and a group without one shows the excluded-unit volume
                                // with a "*" flag, or 0 when its excluded units were mixed.
                                if (!vuBad)
                                {
                                    if (SubGroupHaveTSale)
                                    {
                                        tabCell.Text = ((double)(volUnitsSubTotal * 1000)).ToString("N", nfZero);
                                    }
                                    else
                                    {
                                        if (vbSafe)
                                        {
                                            otherVolSubTotal = 0;
                                        }
                                        tabCell.Text = ((double)(otherVolSubTotal * 1000)).ToString("N", nfZero);
                                        tabCell.FlagText = "*";
                                        tableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
                                    }
                                }

                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignRight;

                                DataRow sdg = null;

                                // Group limits come from nodeGroupSales, keyed by node, then by
                                // the group ID found from the report group, then by period ID; a
                                // missing level leaves sdg null and the minimum, maximum and
                                // marginal value cells blank.
                                if (nodeGroupSales.ContainsKey(nodeID))
                                {
                                    Hashtable nodeSales = (Hashtable)nodeGroupSales[nodeID];
                                    groupID = groupDataSrc.GetGroupID(nodeID, reportGpPrev);

                                    if (nodeSales.ContainsKey(groupID))
                                    {
                                        Hashtable groupSales = (Hashtable)nodeSales[groupID];
                                        if (groupSales.ContainsKey(perIDee))
                                        {
                                            sdg = (DataRow)groupSales[perIDee];

                                            if (!sdg.IsNull(5))
                                            {
                                                tabCell.Text = ((double)((double)sdg[5] * 1000)).ToString("N", nfZero);
                                            }
                                        }

                                    }
                                }

                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignRight;
                                if (!(sdg == null))
                                {
                                    if (!sdg.IsNull(6))
                                    {
                                        tabCell.Text = ((double)((double)sdg[6] * 1000)).ToString("N", nfZero);
                                    }
                                }

                                tabCell = tabRow.AddCell();          //default Cell

                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignRight;
                                if (!doBad)
                                {
                                    tabCell.Text = ((double)(dollarUnitsSubTotal * 1000)).ToString("N", nfZero);
                                }

                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignRight;
                                if (!(sdg == null))
                                {
                                    if (!sdg.IsNull(7))
                                    {
                                        if ((double)sdg[7] != 0)
                                        {
                                            tabCell.Text = ((double)sdg[7]).ToString("F", nfThree);
                                        }
                                    }
                                }

                                tabCell = tabRow.AddCell();
                                tabCell.Align = CellAlignment.AlignRight;
                                if (!wtBad)
                                {
                                    tabCell.Text = ((double)(weightSubTotal * 1000)).ToString("N", nfZero);
                                }

                                // When the subtotal row is removed, the spacer row that follows it
                                // is skipped too; its subtotals still roll into the period totals
                                // below.
                                bool showTotalRow = true;
                                //'Hiding zero product
                                if ((zeroPS == 1) && (volUnitsSubTotal == 0) && (weightSubTotal == 0))
                                {
                                    showTotalRow = false;
                                    tableData.RemoveRow(tableData.Count - 1);
                                }

                                // A Bad flag in any group blanks that grand-total cell for the
                                // whole period, while good groups still add to the sum that the
                                // transfer total may use.
                                if (vuBad)
                                {
                                    volUnBad = true;
                                }
                                else
                                {
                                    volSum += volUnitsSubTotal;
                                }

                                if (doBad)
                                {
                                    doTotBad = true;
                                }
                                else
                                {
                                    doSum += dollarUnitsSubTotal;
                                }

                                if (wtBad)
                                {
                                    wtTotBad = true;
                                }
                                else
                                {
                                    wtSum += weightSubTotal;
                                }

                                //'clear
                                volUnitsSubTotal = 0;
                                dollarUnitsSubTotal = 0;
                                weightSubTotal = 0;
                                otherVolSubTotal = 0;
                                vuBad = false;
                                doBad = false;
                                wtBad = false;
                                SubGroupHaveTSale = false;
                                vbSafe = false;
                                // tsalmarker2 restarts with each group, but tsalmarker is kept for
                                // the whole period, so the counted unit fixed in the first group
                                // applies to later groups.
                                tsalmarker2 = "";
                                if (showTotalRow)
                                {
                                    tabRow = tableData.AddRow();
                                    tabCell = tabRow.AddCell();
                                    // Spacer row: a single cell spanning all ten columns.
                                    tabCell.Span = headLabels.Length;
                                }

                                // The grand total follows the last group's subtotal and is written
                                // only when the period's final row is displayed.
                                if (c == dataRows.Length - 1)
                                {
                                    tabRow = tableData.AddRow();
                                    tabRow.Bold = true;

                                    tabCell = tabRow.AddCell();        //default Cell

                                    tabCell = tabRow.AddCell();
                                    tabCell.Text = GetResourceString("Total Sales");
                                    tabCell.Align = CellAlignment.AlignLeft;

                                    tabCell = tabRow.AddCell();         //default Cell

                                    tabCell = tabRow.AddCell();
                                    if (!volUnBad)
                                    {
                                        tabCell.Align = CellAlignment.AlignRight;
                                        tabCell.Text = ((double)(volSum * 1000)).ToString("N", nfZero);
                                    }

                                    tabCell = tabRow.AddCell();        //default Cell

                                    tabCell = tabRow.AddCell();        //default Cell

                                    tabCell = tabRow.AddCell();        //default Cell

                                    tabCell = tabRow.AddCell();
                                    if (!doTotBad)
                                    {
                                        tabCell.Align = CellAlignment.AlignRight;
                                        tabCell.Text = ((double)(doSum * 1000)).ToString("N", nfZero);
                                    }

                                    tabCell = tabRow.AddCell();        //default Cell

                                    tabCell = tabRow.AddCell();
                                    if (!wtTotBad)
                                    {
                                        tabCell.Align = CellAlignment.AlignRight;
                                        tabCell.Text = ((double)(wtSum * 1000)).ToString("N", nfZero);
                                    }

                                    //'Hiding zero product
                                    if ((zeroPS == 1) && (volSum == 0) && (wtSum == 0))
                                    {
                                        // With zero hiding on, the grand total is removed when
                                        // both the total volume and the total weight are zero.
                                        tableData.RemoveRow(tableData.Count - 1);
                                    }
                                }
                            }
                        }

                        // Runs for each row, displayed or not, when volume, column 15 and a
                        // nonzero mscale exist; the nonzero test also guards the division. Volume
                        // basis adds volume × col15 to vuWBase and volume × mscale to vuBaseTotal;
                        // other bases add volume × col15 / mscale and volume × uomconv. LOS rows
                        // skip vuBaseTotal.
                        if (!drDataRow.IsNull(5) && !drDataRow.IsNull(15) && mscale != 0)
                        {
                            if (VOLBASIS == 1)
                            {
                                vuWBase += (double)drDataRow[5] * (double)drDataRow[15];
                                if (!LOS)
                                {
                                    vuBaseTotal += (double)drDataRow[5] * mscale;
                                }
                            }
                            else
                            {
                                vuWBase += (double)drDataRow[5] * (double)drDataRow[15] / mscale;
                                if (!LOS)
                                {
                                    vuBaseTotal += (double)drDataRow[5] * uomconv;
                                }
                            }
                        }
                    }

                    tabRow = tableData.AddRow();
                    tabCell = tabRow.AddCell();
                    // Spacer row between the sales rows and the two recovery lines.
                    tabCell.Span = headLabels.Length;

                    //'Vol Rec Node
                    tabRow = tableData.AddRow();          //Total Recovery (Vol)
                    tabRow.Bold = true;
                    tabRow.AddCell(); //default cell
                    tabCell = tabRow.AddCell();
                    tabCell.Align = CellAlignment.AlignLeft;
                    tabCell.Text = GetResourceString("Total Recovery (Vol)");
                    tabRow.AddCell();
                    //default cell
                    tabCell = tabRow.AddCell();
                    tabCell.Align = CellAlignment.AlignRight;

                    //Total Recovery vol based
                    if ((totInput != null) && totInput.VolumeBaseTotal != 0)
                    {
                        // Volume recovery is vuWBase over the period's VolumeBaseTotal as a
                        // percentage with one decimal, so 0.8534 prints as 85.3 %; a missing total
                        // or a zero denominator leaves the cell blank.
                        tabCell.Text = (vuWBase / (double)totInput.VolumeBaseTotal).ToString("P", nfPercent);
                    }

                    // The remaining six cells pad the row to ten columns.
                    tabRow.AddCell();
                    //default cell
                    tabRow.AddCell();
                    //default cell
                    tabRow.AddCell();
                    //default cell
                    tabRow.AddCell();
                    //default cell
                    tabRow.AddCell();
                    //default cell
                    tabRow.AddCell();
                    //default cell

                    //'Total Recovery wgt based
                    tabRow = tableData.AddRow();        //Total Recovery (Wgt)
                    tabRow.Bold = true;
                    tabRow.AddCell(); //default cell
                    tabCell = tabRow.AddCell();
                    tabCell.Align = CellAlignment.AlignLeft;
                    tabCell.Text = GetResourceString("Total Recovery (Wgt)");

                    tabRow.AddCell(); //default cell

                    tabCell = tabRow.AddCell();
                    tabCell.Align = CellAlignment.AlignRight;
                    if ((totInput != null) && totInput.WeightBaseTotal != 0)
                    {
                        // Weight recovery divides vuBaseTotal by WeightBaseTotal the same way,
                        // blank when the denominator is zero or missing.
                        tabCell.Text = (vuBaseTotal / (double)totInput.WeightBaseTotal).ToString("P", nfPercent);
                    }

                    tabRow.AddCell(); //default cell

                    tabRow.AddCell(); //default cell

                    tabRow.AddCell(); //default cell

                    tabRow.AddCell(); //default cell
                    tabRow.AddCell(); //default cell
                    tabRow.AddCell(); //default cell

                    //'footnote
                    if (tableData.Count > 1 && mScale != 1)
                    {
                        string formulaStr;
                        // The MSCALE footnote is added when the table holds more than its header
                        // row and the scale is not 1; no cell sets FlagText to "!", so the flag is
                        // activated directly.
                        string SubTitle = resManager.GetString("IDS_MSCALE_FACTOR");
                        formulaStr = GetResourceString("Note:") + " " + SubTitle;
                        tableData.AddNote("!", formulaStr);
                        tableData.AddActiveFlag("!");
                    }

                    if (this.solutionInfo.GetModelType(this.solutionID) == ModelType.MultiPlant || this.solutionInfo.GetModelType(this.solutionID) == ModelType.MultiPeriodPlant)
                    {
                        // The transfer table for this period is kept on the same page and added
                        // after the sales table; tableData now points to it, so the Total Products
                        // row goes at its end.
                        tableData = transDataSrc.GetDownPurchSaleTransferTableData(pimsReport, perIDee, nodeID, true);
                        tableData.StartNewPage = false;

                        tableDataList.AddExistedTable(tableData);

                        tabRow = tableData.AddRow();
                        tabRow.Bold = true;
                        tabRow.AddCell(); //default cell
                        tabCell = tabRow.AddCell();
                        tabCell.Text = GetResourceString("Total Products");
                        tabCell.Align = CellAlignment.AlignLeft;

                        tabRow.AddCell(); //default cell

                        tabCell = tabRow.AddCell();
                        tabCell.Align = CellAlignment.AlignRight;

                        // Transfer volume joins the product total only when its unit equals the
                        // period's counted unit; otherwise the total shows sales alone with a "+"
                        // note. The transfer totals are read after the transfer table for this
                        // period has been built.
                        if ((!volUnBad) && (!transDataSrc.IsLastTotalTransferActivityBad))
                        {
                            if (transDataSrc.GetTotalTransferActivityUOM.Equals(tsalmarker))
                            {
                                volSum += transDataSrc.GetLastTotalTransferActivity;
                            }
                            else
                            {
                                tabCell.FlagText = "+";
                                tableData.AddNote("+", "IDS_TOTAL_DOESNOT_INCLUDE_TRANSFERS");
                            }

                            tabCell.Text = ((double)(volSum * 1000)).ToString("N", nfZero);
                        }

                        tabRow.AddCell();
                        //default cell
                        tabRow.AddCell();
                        //default cell
                        tabRow.AddCell();
                        //default cell

                        tabCell = tabRow.AddCell();
                        tabCell.Align = CellAlignment.AlignRight;
                        if (!doTotBad)
                        {
                            // Transfer value is added when its own Bad flag is clear; otherwise
                            // the sales-only sum is shown. The weight cell below works the same
                            // way.
                            if (!transDataSrc.IsLastTotalTransferDollarBad)
                            {
                                doSum += transDataSrc.GetLastTotalTransferDollar;
                            }

                            tabCell.Text = ((double)(doSum * 1000)).ToString("N", nfZero);
                        }

                        tabRow.AddCell();
                        //default cell


                        tabCell = tabRow.AddCell();
                        tabCell.Align = CellAlignment.AlignRight;
                        if (!wtTotBad)
                        {
                            if (!transDataSrc.IsLastTotalTransferWeightBad)
                            {
                                wtSum += transDataSrc.GetLastTotalTransferWeight;
                            }

                            tabCell.Text = ((double)(wtSum * 1000)).ToString("N", nfZero);
                        }
                    }
                }

                // periodLiqInpTot is cleared after all periods, so a later call finds no
                // denominators and shows blank recovery cells unless the totals are filled again
                // first.
                periodLiqInpTot.Clear();
                return tableDataList;
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
