/*
 * Builds the specification blend report tables for one model, either as per-day rates with an
 * average column or as period totals with a total column. Settings and five filtered row sets are
 * read first and indexed by period, blend and quality keys. The valid blends are then walked in
 * the order they were first seen. Each blend whose quantity passes the report value filter in some
 * period gets a quantity grid, a component percent grid and, when quality rows exist, a separate
 * quality grid. These grids share the header arrays and per-blend accumulators, so the sections
 * must run in this order.
 */
#region File Description - declarations for SpecificationBlendDataSrc class
#define SyncReport
#define TraceOn
#define TraceVerbose
//-----------------------------------------------------------------------------
// FILE:		SpecificationBlendDataSrc.cs
//-----------------------------------------------------------------------------
#endregion

using System;
using System.Collections;
using System.Data;
using System.Globalization;

using PimsReporting;


namespace PimsReporting
{
	/// <summary>
	/// Summary description for SpecificationBlendDataSrc.
	/// </summary>
	public partial class SpecificationBlendDataSrc : PimsTableReportDataSrc
	{
        /// <summary>
        /// Returns the report tables in the order they are created. For each reported blend that is
        /// a combined quantity and percent table, followed by the quality table when there is one.
        /// The result is empty when no blend passes the checks.
        /// </summary>
        protected TableDataList GetAcrossSpecificationBlendTables(IPimsTableReport pimsReport, int modelID, AcrossReportType acrossReportType)
        {
			// The whole build runs under a lock on this instance. This keeps two calls from
			// interleaving while they read the shared solution, case and period fields.
			lock (this)
			{
                       
                // The model basis ID is used only to resolve the Both report basis further down.
                int modelTypeID = solutionInfo.GetVWBasisID (solutionID, modelID); 
                string timeUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
                string volUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
                string wgtUnit  = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");   
                // Only the value 2 changes the output. It adds an opening inventory row to both
                // the quantity grid and the percent grid.
                int invBaseType = solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "XDR_InventorySpecBlendsInRecursedPools");   // 1 - Daily 2- Cumulative
                // This is the base factor for converting opening inventory between volume and
                // weight. When a matching quality value is found it is multiplied by that value;
                // otherwise it is used as is.
                double CurvyValue = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "VTW"); // VTW for Curvy QUALITY
                // The filter is compared with the absolute blend quantity to decide whether a
                // blend is reported at all. It is also compared with the summed per-period totals
                // to decide whether percent and quality cells get a value.
                double volReportValueFilter = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "BlendSpecReportValueFilter");
                // Each format is cloned from the report's format so that changing its decimal
                // digits leaves the report's own format alone. intNFI gives whole numbers, numeNFI
                // gives two decimals for percents and nfiQ gives four decimals for qualities.
                NumberFormatInfo intNFI = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                intNFI.NumberDecimalDigits = 0;

                NumberFormatInfo numeNFI = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				numeNFI.NumberDecimalDigits = 2;

                NumberFormatInfo nfiQ = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfiQ.NumberDecimalDigits = 4;
                
                // After this block reportBaseType is only Volumn or Weight. Every later branch
                // tests just those two values.
                ReportBaseType reportBaseType = (ReportBaseType)solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "BLNREP");
                if (reportBaseType == ReportBaseType.Both) // if "Potential Offspec Report Basis" in GSM is set to "Volume AND Weight", use the model's basis in this report
                {
                    if (modelTypeID == 1)
                    {
                        reportBaseType = ReportBaseType.Volumn;
                    }
                    else
                    {
                        reportBaseType = ReportBaseType.Weight;
                    }
                }
 
                // define fill artitray list and hashtable
                ArrayList blendIDs = new ArrayList(30);
				// Maps a blend ID to the first valid PrBlend row seen for it. blendIDs holds the
				// same IDs in first-seen order, and that order sets the order of the blends in the
				// report.
				Hashtable blendPrBlendTable = new Hashtable(30);
                // Quantity and inventory rows are keyed by (period ID, blend ID). Recipe and
                // quality rows are keyed by (period ID, blend ID, quality index).
                MultiIntHashtable blendQuantityTable = new MultiIntHashtable(2);
                MultiIntHashtable recipeTable = new MultiIntHashtable(3);
                MultiIntHashtable blendQualityTable = new MultiIntHashtable(3);
                MultiIntHashtable openInventoryTable = new MultiIntHashtable(2);
                
                // Map a blend ID to its list of recipe rows or quality rows, one row per quality
                // index. The two key tables next to them record which (blend ID, quality index)
                // pairs are already in a list, so later rows for the same pair are skipped.
                Hashtable recipeSortTable = new Hashtable (50);
                Hashtable qualitySortTable = new Hashtable(50);
                MultiIntHashtable recipeSortTableKey = new MultiIntHashtable(2);
                MultiIntHashtable qualitySortTableKey = new MultiIntHashtable(2);

                ArrayList recipeIndexList;
                ArrayList qualityIndexList;
                
                // len is the number of period columns. Every header, alignment and per-period
                // array below is sized from it.
                int[] periods = periodIDs;
                int len = periods.Length;
                
                MultipleIntegerKey quantityKey, recipeKey, blendQualityKey, recipeSortKey, qualitySortKey;

                int blendID, periodIndex, blendValidState, qualityIndex;
                // blendState starts at 1 and is only reassigned from non-null state columns. An
                // inventory row with a null state column therefore reuses whatever value the
                // previous row left.
                int blendState = 1;
                string blendName, blendClass, qualityName;

                double quantity = 0.0;
                double prodQuality;                

                TableDataList tableData = new TableDataList();
                TableData table;
                TableRow row;
                TableCell cell, cell1; 

                TocItem toc;
                int pgNum = 1;
                

                // With three periods the quantity header arrays have 7 slots: name, class and unit
                // at 0 to 2, periods at 3 to 5, and the total or average at 6.
                string[] reportHeads = new string[4 + len];			// 4 : 2 for heads, 1 for unit column, 1 for total column
                string[] unitHeads = new string[4 + len];
                CellAlignment[] aligns1 = new CellAlignment[4 + len];

                // The quality header arrays have one slot fewer, because the quality grid has no
                // unit column. With three periods the periods sit at 2 to 4 and the total at 5.
                string[] qualityHeads = new string[3 + len];			// 3: 2 for quality heads, 1 for total column
                string[] qualityUnitHeads = new string[3 + len];
                CellAlignment[] aligns2 = new CellAlignment[3 + len];

                string reportTitle = GetResourceString("Specification Blend");
                
                string productLabel = GetResourceString("Product:") + " ";
                string productName;
                string xmlElmName = null;
                string anchorTagName = null;

                // define remaining strings
                if (reportBaseType == ReportBaseType.Volumn)
                {
                    // These first three quantity heads are filled here for the first blend. They
                    // are written again inside the blend loop, because the percent grid overwrites
                    // them.
                    reportHeads[0] = reportHeads[1] = GetResourceString("Blend Volumes");
                    unitHeads[0] = unitHeads[1] = "";

                    reportHeads[2] = volUnit + "/" + timeUnit;
                    unitHeads[2] = "";
                }
                else
                {
                    reportHeads[0] = reportHeads[1] = GetResourceString("Blend Weights");
                    unitHeads[0] = unitHeads[1] = "";

                    reportHeads[2] = wgtUnit + "/" + timeUnit;
                    unitHeads[2] = "";
                }
                
                qualityHeads[0] = qualityHeads[1] = GetResourceString("Product Qualities");
                qualityUnitHeads[0] = qualityUnitHeads[1] = "";

                aligns1[0] = aligns1[1] = aligns1[2] = aligns2[0] = aligns2[1] = CellAlignment.AlignLeft;

               // days is the sum of all period lengths. It is the divisor that turns day-weighted
               // totals into the Average column of the rate report.
               double days = 0d;

                // set period strings, units and total var
                double[] days1 = new double[len];
                // For each period column this sets right alignment, stores the period length in
                // days1 and fills the period description heads. days1 later turns per-day rates
                // into period amounts and back.
                for (int i = 0; i < len; i++)
                {
                    aligns1[3 + i] = CellAlignment.AlignRight;
                    aligns2[2 + i] = CellAlignment.AlignRight;

                    days1[i] = solutionInfo.PeriodDays(solutionID, caseID, i);
                    days += days1[i];
                    reportHeads[3 + i] = solutionInfo.PeriodDescription(solutionID, caseID, i);
                    unitHeads[3 + i] = "";
                    qualityHeads[2 + i] = solutionInfo.PeriodDescription(solutionID, caseID, i);
                    qualityUnitHeads[2 + i] = "";

                    if (acrossReportType == AcrossReportType.PeriodTotal)
                    {
                        // In the period total report the unit head shows the period length
                        // truncated to whole days. For example, 30.5 days with time unit "DAY"
                        // shows "30 DAY".
                        unitHeads[3 + i] = ((int)days1[i]).ToString() + " " + timeUnit;
                        qualityUnitHeads[2 + i] = ((int)days1[i]).ToString() + " " + timeUnit;
                    }
                }
                // The last column is headed Average for the rate report and Total for the period
                // total report. For any other report type it has an empty head.
                if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                {
                    reportHeads[3 + len] = GetResourceString("Average");
                    unitHeads[3 + len] = "";
                    qualityHeads[2 + len] = GetResourceString("Average");
                    qualityUnitHeads[2 + len] = "";
                }
                else if (acrossReportType == AcrossReportType.PeriodTotal)
                {
                    reportHeads[3 + len] = GetResourceString("Total");
                    unitHeads[3 + len] = ((int)days).ToString() + " " + timeUnit;
                    qualityHeads[2 + len] = GetResourceString("Total");
                    qualityUnitHeads[2 + len] = ((int)days).ToString() + " " + timeUnit;
                }
                else
                {
                    reportHeads[3 + len] = "";
                    unitHeads[3 + len] = "";
                    qualityHeads[2 + len] = "";
                    qualityUnitHeads[2 + len] = "";
                }
                aligns1[3 + len] = CellAlignment.AlignRight;

                aligns2[2 + len] = CellAlignment.AlignRight;

                // These names are used for table of contents anchors. xmlElmName anchors the first
                // table, and anchorTagName is the prefix of each blend's sub-anchor.
                if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                {
                    xmlElmName = "Specification_Blend_Rate";
                    anchorTagName = "SpecBlend_Rate_";
                }
                else
                {
                    xmlElmName = "Specification_Blend_PeriodTotal";
                    anchorTagName = "SpecBlend_Total_";
                }
               

                // Each call passes a null filter string, so these row sets hold every row of the
                // named node that DoNodeFiltering returns for this model.
                DataRow[] blendRows = DoNodeFiltering("PrBlend", modelID, null);
                DataRow[] quantityRows = DoNodeFiltering("PrBlendQuantity", modelID, null);
                DataRow[] recipeRows = DoNodeFiltering("PrBlendRecipe", modelID, null);    // recipeIndices
                DataRow[] qualityRows = DoNodeFiltering("PrBlendQuality", modelID, null);    // recipeQualityIndices
                DataRow[] openInventoryRows = DoNodeFiltering("PrInventory", modelID, null);

                // The first referenced data source is cast to StreamQualityDataSrc. Its GetSPGID
                // value is the quality ID used in the filter strings that look up inventory
                // conversion factors.
                StreamQualityDataSrc streamQualityDataSrc = (StreamQualityDataSrc)dataSrcRefList[0];
                int blendingPolQuality = streamQualityDataSrc.GetSPGID();

                // fill table cache with data retrieved from DV
                #region fill table cache with data retrieved from DV
                foreach (DataRow quantityRow in quantityRows)
                {
                    // Quantity rows need a period ID in column 2 and a blend ID in column 4. Rows
                    // missing either are skipped and never found by the later key lookups.
                    if (!quantityRow.IsNull(2) && !quantityRow.IsNull(4))
                    {
                        periodIndex = (int)quantityRow[2];
                        blendID = (int)quantityRow[4];
                        quantityKey = new MultipleIntegerKey(2);
                        quantityKey.SetValue(0, periodIndex);
                        quantityKey.SetValue(1, blendID);
                        blendQuantityTable.Add(quantityKey, quantityRow);
                    }
                }
                // A blend is kept only when its name, ID and state columns are set and the state
                // in column 6 equals 2. The first such row per blend ID wins, and later rows for
                // the same blend are ignored.
                foreach (DataRow quantityRow in blendRows)
                {
                    if (!quantityRow.IsNull(3) && !quantityRow.IsNull(4) && !quantityRow.IsNull(6))
                    {
                        blendValidState = (short)quantityRow[6];
                        if (blendValidState == 2)  // blend was marked valid
                        {
                            blendID = (int)quantityRow[4];
                            if (!blendPrBlendTable.ContainsKey(blendID))
                            {
                                blendIDs.Add(blendID);
                                blendPrBlendTable.Add(blendID, quantityRow);
                            }
                        }
                    }
                    
                }
                foreach (DataRow quantityRow in recipeRows)
                {
                    // Recipe rows need period, blend, quality index, quantity and name. The name
                    // in column 9 is later cast to string without a null check.
                    if (!quantityRow.IsNull(3) && !quantityRow.IsNull(4) && !quantityRow.IsNull(5) && !quantityRow.IsNull(6) && !quantityRow.IsNull(9))
                    {
                        periodIndex = (int)quantityRow[3];
                        blendID = (int)quantityRow[4];
                        qualityIndex = (int)quantityRow[5];
                        quantity = (double)quantityRow[6];
                        recipeKey = new MultipleIntegerKey(3);
                        recipeKey.SetValue(0, periodIndex);
                        recipeKey.SetValue(1, blendID);
                        recipeKey.SetValue(2, qualityIndex);
                        recipeTable.Add(recipeKey, quantityRow);
                        // The blend's list is created before the quantity check. A blend whose
                        // recipe quantities are all zero or negative still passes the ContainsKey
                        // test below, but it gets no component rows.
                        if (!recipeSortTable.ContainsKey(blendID))
                        {
                            recipeIndexList = new ArrayList(50);
                            recipeSortTable.Add(blendID, recipeIndexList);
                        }
                        else
                        {
                            recipeIndexList = (ArrayList)recipeSortTable[blendID];
                        }
                        recipeSortKey = new MultipleIntegerKey(2);
                        recipeSortKey.SetValue(0, blendID);
                        recipeSortKey.SetValue(1, qualityIndex);
                        // A component is listed once per blend. It is taken from the first row
                        // that has a positive quantity in column 6, whatever the period. That row
                        // supplies the name, class and quality index used in every period column.
                        if (quantity > 0.0 && !recipeSortTableKey.ContainsKey(recipeSortKey))
                        {
                            recipeIndexList.Add(quantityRow);
                            recipeSortTableKey.Add(recipeSortKey, recipeSortKey);
                        }
                    }
                }
                // Quality rows need period, blend, quality index and the quality name in column
                // 13. Unlike recipe rows, the first row per (blend, quality index) is listed
                // whatever its value.
                foreach (DataRow quantityRow in qualityRows)
                {
                    if (!quantityRow.IsNull(2) && !quantityRow.IsNull(4) && !quantityRow.IsNull(5) && !quantityRow.IsNull(13))
                    {
                        periodIndex = (int)quantityRow[2];
                        blendID = (int)quantityRow[4];
                        qualityIndex = (int)quantityRow[5];
                        blendQualityKey = new MultipleIntegerKey(3);
                        blendQualityKey.SetValue(0, periodIndex);
                        blendQualityKey.SetValue(1, blendID);
                        blendQualityKey.SetValue(2, qualityIndex);
                        blendQualityTable.Add(blendQualityKey, quantityRow);
                        if (!qualitySortTable.ContainsKey(blendID))
                        {
                            qualityIndexList = new ArrayList(100);
                            qualitySortTable.Add(blendID, qualityIndexList);
                        }
                        else
                        {
                            qualityIndexList = (ArrayList)qualitySortTable[blendID];
                        }
                        qualitySortKey = new MultipleIntegerKey(2);
                        qualitySortKey.SetValue(0, blendID);
                        qualitySortKey.SetValue(1, qualityIndex);
                        if (!qualitySortTableKey.ContainsKey(qualitySortKey))
                        {
                            qualityIndexList.Add(quantityRow);
                            qualitySortTableKey.Add(qualitySortKey, qualitySortKey);
                        }
                    }
                }
                // Inventory rows use the same (period ID, blend ID) key as blend quantities. They
                // are only read when invBaseType is 2.
                foreach (DataRow quantityRow in openInventoryRows)
                {
                    if (!quantityRow.IsNull(2) && !quantityRow.IsNull(4))
                    {
                    
                        periodIndex = (int)quantityRow[2];
                        blendID = (int)quantityRow[4];
                        quantityKey = new MultipleIntegerKey(2);
                        quantityKey.SetValue(0, periodIndex);
                        quantityKey.SetValue(1, blendID);
                        openInventoryTable.Add(quantityKey, quantityRow);
                    }
                }
                #endregion

                // Only the first reported blend's table gets the top-level table of contents
                // entry. Every reported blend gets its own sub-entry.
                bool isFirstBlend = true;
               
                for (int i = 0; i < blendIDs.Count; i++)
                {
                    blendID = (int)blendIDs[i];

                    // Blends with no recipe rows at all produce no tables, even when they were
                    // marked valid.
                    if (recipeSortTable.ContainsKey(blendID))
                    {
                        DataRow blendRow = (DataRow)blendPrBlendTable[blendID];
                        double[] recipeTotQuantity = new double[len];

                        // A missing blend name skips the blend, because the name is needed for the
                        // subtitle and the anchor.
                        if (!blendRow.IsNull(3))
                        {
                        // check if total recipe value of the blend is greater than filter for all periods
                        #region check if total recipe value of the blend is greater than filter for all periods
                        bool isGt = false;
                        // The blend is reported when any period's quantity from column 6 exceeds
                        // the filter in absolute value. For example, with filter 0.001 and
                        // quantities 0, 0.0005 and 0.2, only the last period passes, and that is
                        // enough. recipeTotQuantity keeps each period's value, so component cells
                        // can be gated per period later.
                        for (int j = 0; j < len; j++)
                        {
                            periodIndex = periodIDs[j];
                            recipeTotQuantity[j] = 0.0;
                            quantityKey = new MultipleIntegerKey(2);
                            quantityKey.SetValue(0, periodIndex);
                            quantityKey.SetValue(1, blendID);
                            if (blendQuantityTable.ContainsKey(quantityKey))
                            {
                                DataRow quantityRow = (DataRow)blendQuantityTable[quantityKey];
                                if (!quantityRow.IsNull(6))
                                {
                                    recipeTotQuantity[j] = (double)quantityRow[6];
                                    if (Math.Abs(recipeTotQuantity[j]) > volReportValueFilter)
                                    {
                                        isGt = true;
                                    }
                                }
                            }
                        }
                        #endregion
                        if (isGt)
                        {
                            // The first argument of each spec grows by 13 per period from 40. For
                            // example, with three periods the period specs start at 40, 53 and 66,
                            // and the total column starts at 79.
                            FixPositionColumnSpec[] headColumnSpec = new FixPositionColumnSpec[4 + len];

                            blendName = (string)blendRow[3];
                            if (!blendRow.IsNull(5))
                            {
                                blendClass = (string)blendRow[5];
                            }
                            else
                            {
                                blendClass = "";
                            }
                            headColumnSpec[0] = new FixPositionColumnSpec(1, 4);
                            headColumnSpec[1] = new FixPositionColumnSpec(6, 21);
                            headColumnSpec[2] = new FixPositionColumnSpec(28, 11);
                            int colIndex = 40;
                            for (int j = 0; j < len; j++)
                            {
                                headColumnSpec[3 + j] = new FixPositionColumnSpec(colIndex + j *13, 12);
                            }
                            headColumnSpec[3 + len] = new FixPositionColumnSpec(colIndex + len * 13, 12);
                                
                            // The table is added to the result right away, and the rows appended
                            // below fill it in place.
                            table = pimsReport.CreateTableData(headColumnSpec);
                            tableData.AddExistedTable(table);
                            if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                            {
                                table.Title = reportTitle + " -- " + GetResourceString("Unit") + "/" + timeUnit;
                            }
                            else
                            {
                                table.Title = reportTitle + " -- " + GetResourceString("Period Totals");
                            }
                            productName = productLabel + " " + blendName + " " + blendClass;
                            table.AddSubTitle(productName);
                          

                            // add toc
                            if (isFirstBlend)
                            {
                                // The page number comes from the report once, for the first blend.
                                // Later blends get that number plus one for each blend before
                                // them.
                                toc = new TocItem();
                                toc.TextName = table.Title;
                                toc.AnchorName = xmlElmName;
                                pgNum = ((IPagingReport)pimsReport).GetCurrentPage ();
                                toc.PageNumber = pgNum;

                                table.Anchor = toc;
                                isFirstBlend = false;
                            }
                            // Each blend's sub-entry is indented 4 and anchored as the prefix plus
                            // the blend name. For example, a blend named "PG" in the rate report
                            // gets the anchor "SpecBlend_Rate_PG".
                            toc = new TocItem();
                            productName = blendName + " " + blendClass;
                            toc.TextName = productName;
                            productName = anchorTagName;
                            productName += blendName;
                            toc.AnchorName = productName;
                            toc.PageNumber = pgNum;
                            toc.Indent = 4;
                            table.SubAnchor = toc;    // one per Product grid
                            pgNum ++;

							// volume section initialization

                            recipeIndexList = (ArrayList)recipeSortTable[blendID];
 
                            // productTotQuantity gathers each period's blend total as a per-day
                            // quantity. Both the component and inventory rows add to it. The total
                            // row, the percent grid and the quality grid all read it.
                            double[] productTotQuantity = new double[len];
                            bool[] isRecipeTotQuantityNulls = new bool[len];
                            for (int j = 0; j < len; j++)
                            {
                                productTotQuantity[j] = 0.0;
                                isRecipeTotQuantityNulls[j] = false;
                            }


							//weight section
                            double[] prodTotWgt = new double[len];
                            // prodTotWgt sums the recipe quantity of the other basis, column 7 for
                            // volume reports and column 6 for weight reports. The quality grid
                            // uses it to weight qualities whose state does not match the report
                            // basis.
                            bool[] isTotWgtNull = new bool[len];
                            for (int j = 0; j < len; j++)
                            {
                                prodTotWgt[j] = 0.0;
                                isTotWgtNull[j] = false;
                            }
                            
                            // The heads are reset for every blend, because the percent grid of the
                            // previous blend replaced them with the percent heading.
                            if (reportBaseType == ReportBaseType.Volumn)
                            {
                                reportHeads[0] = reportHeads[1] = GetResourceString("Blend Volumes");
                                unitHeads[0] = unitHeads[1] = "";

                                reportHeads[2] = volUnit + "/" + timeUnit;
                                unitHeads[2] = "";
                            }
                            else
                            {
                                reportHeads[0] = reportHeads[1] = GetResourceString("Blend Weights");
                                unitHeads[0] = unitHeads[1] = "";

                                reportHeads[2] = wgtUnit + "/" + timeUnit;
                                unitHeads[2] = "";
                            }
                            
                            row = table.AddRow();
                            row.AsHead = true;
                            row.AddHeads(reportHeads, unitHeads, aligns1, true);

                            // The opening inventory row shows the inventory from column 5 for each
                            // period. The quantity is converted to the report basis when the row's
                            // state is the opposite basis.
                            if (invBaseType == 2)
                            {
                                row = table.AddRow();
                                row.AddCell(blendName, CellAlignment.AlignLeft, 1, true);
                                row.AddCell(GetResourceString("Opening Inventory"), CellAlignment.AlignLeft, 1, true);
                                row.AddCell();
                                double totInvQuantity = 0.0;
                                for (int j = 0; j < len; j++)
                                {
                                    cell = row.AddCell();
                                    cell.Align = CellAlignment.AlignRight;
                                    // The inventory table is keyed by the period ID, so the lookup
                                    // uses periodIDs[j], not j.
                                    periodIndex = periodIDs[j];					// period id stored in quantityRow[2], compare with it insteaf of period index

                                    quantityKey = new MultipleIntegerKey(2);
                                    quantityKey.SetValue(0, periodIndex);
                                    quantityKey.SetValue(1, blendID);
                                    if (openInventoryTable.ContainsKey(quantityKey))
                                    {
                                        DataRow inventoryRow = (DataRow)openInventoryTable[quantityKey];
                                        // When the inventory row has no quantity, the cell shows 0
                                        // but still adds nothing to the totals.
                                        quantity = 0.0;
                                        if (!inventoryRow.IsNull(5))
                                        {
                                            quantity = (double)inventoryRow[5];
                                        }
                                        if (!inventoryRow.IsNull(8))
                                        {
                                            blendState = (short)inventoryRow[8];
                                        }
                                        // Conversion happens only when the stored state differs
                                        // from the report basis: state 0 in a volume report, or
                                        // state 1 in a weight report.
                                        if ((reportBaseType == ReportBaseType.Volumn && blendState == 0) ||
                                            (reportBaseType == ReportBaseType.Weight && blendState == 1))
                                        {
                                            double inventoryPropertyVTW = CurvyValue;
                                            if (j == 0)
                                            {
                                                // For the first period the factor comes from column
                                                // 8 of the blend's open inventory quality row for
                                                // the quality ID found above. If no such row or
                                                // value exists, CurvyValue is used alone.
                                                DataRow[] openInventoryQualities = DoNodeFiltering("PrOpenInventoryQuality", modelID, (string)"StreamID=" + blendID + " AND QualityID=" + blendingPolQuality);
                                                if (openInventoryQualities != null && openInventoryQualities.Length > 0)
                                                {
                                                    if (!openInventoryQualities[0].IsNull(8))
                                                    {
                                                        inventoryPropertyVTW = (double)openInventoryQualities[0][8] * CurvyValue;
                                                    }
                                                }
                                            }
                                            else
                                            {

                                                // For later periods the factor comes from column 6
                                                // of the blend quality row of the previous period in
                                                // periodIDs, filtered by blend and quality ID.
                                                DataRow[] blendQualityRows = DoNodeFiltering("PrBlendQuality", modelID, (string)"PeriodID=" + periodIDs[j - 1] + "AND BlendID=" + blendID + " AND QualityID=" + blendingPolQuality);
                                                if (blendQualityRows != null && blendQualityRows.Length > 0)
                                                {
                                                    if (!blendQualityRows[0].IsNull(6))
                                                    {
                                                        inventoryPropertyVTW = (double)blendQualityRows[0][6] * CurvyValue;
                                                    }
                                                }
                                            }
                                            // For example, a quantity of 100 with a factor of 0.8
                                            // becomes 125 in a volume report and 80 in a weight
                                            // report.
                                            if (reportBaseType == ReportBaseType.Volumn) // if report base = volume
                                            {
                                                quantity /= inventoryPropertyVTW;
                                            }
                                            else
                                            {
                                                quantity *= inventoryPropertyVTW;
                                            }
                                        }
                                        // The rate report divides the inventory by the period
                                        // length, while the period total report shows it whole.
                                        // Both are scaled by 1000.
                                        if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                        {
                                            cell.Text = (quantity * 1000.0 / days1[j]).ToString("N", intNFI);
                                        }
                                        else
                                        {
                                            cell.Text = (quantity * 1000.0).ToString("N", intNFI);
                                        }
                                        totInvQuantity += quantity;
                                        // The inventory is added to the period's blend total as a
                                        // per-day amount, the same unit the recipe quantities use.
                                        // This keeps the total row and the percents consistent.
                                        productTotQuantity[j] = productTotQuantity[j] + quantity / days1[j];
                                    }
                                }
                                // The last inventory cell is the summed inventory. In the rate
                                // report it is divided by all days, and in the period total report
                                // it is shown whole. Any other report type leaves it blank.
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;

                                if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                {
                                    cell.Text = ((totInvQuantity / days * 1000.0)).ToString("N", intNFI);

                                }
                                else if (acrossReportType == AcrossReportType.PeriodTotal)
                                {
                                    cell.Text = ((totInvQuantity * 1000.0)).ToString("N", intNFI);
                                }
                            }
                            
                            // Each component row reads one recipe row per period by (period ID,
                            // blend ID, quality index). Periods with no recipe row leave the cell
                            // blank and add nothing to the totals.
                            foreach (DataRow recipeindexRow in recipeIndexList)
                            {
                                // Column 5 of the listed row gives the quality index that
                                // identifies this component in the recipe keys.
                                qualityIndex = (int)recipeindexRow[5];

                                row = table.AddRow();
                                row.AddCell((string)recipeindexRow[9], CellAlignment.AlignLeft, 1, true); // Product Name
                                if (!recipeindexRow.IsNull(10))			// Product Class
                                {
                                    productName = (string)recipeindexRow[10];
                                }
                                else
                                {
                                    productName = "";
                                }
                                row.AddCell(productName, CellAlignment.AlignLeft, 1, true);
                                row.AddCell();
                                // totQuantity sums rate times period days, so it holds the
                                // component's amount over all periods. isRecipeNull blanks the
                                // total cell if any period had a recipe row with no quantity.
                                double totQuantity = 0.0;
                                bool isRecipeNull = false;
                                for (int j = 0; j < len; j++)
                                {
                                    cell = row.AddCell();
                                    cell.Align = CellAlignment.AlignRight;
                                    periodIndex = periodIDs[j];					// period id stored in quantityRow[2], compare with it insteaf of period index
                                    recipeKey = new MultipleIntegerKey(3);
                                    recipeKey.SetValue(0, periodIndex);
                                    recipeKey.SetValue(1, blendID);
                                    recipeKey.SetValue(2, qualityIndex);
                                    if (recipeTable.ContainsKey(recipeKey))
                                    {
                                        DataRow quantityRow = (DataRow)recipeTable[recipeKey];
                                        // The report basis picks which recipe column is shown,
                                        // column 6 for volume and column 7 for weight. The other
                                        // column is summed into prodTotWgt for the quality
                                        // weighting.
                                        if (reportBaseType == ReportBaseType.Volumn)
                                        {
                                            if (!quantityRow.IsNull(6))	// pm VOL_QUANTITY
                                            {
                                                // The per-period gate uses the blend quantity from
                                                // the filter check. A component in a period whose
                                                // blend quantity failed the filter shows 0 and adds
                                                // nothing.
                                                if (Math.Abs(recipeTotQuantity[j]) > volReportValueFilter)
                                                {
                                                    quantity = (double)quantityRow[6];
                                                    // Recipe quantities are per-day rates. The rate
                                                    // report shows them scaled by 1000, and the period
                                                    // total report first multiplies by the period
                                                    // length.
                                                    if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                                    {
                                                        cell.Text = (quantity * 1000.0).ToString("N", intNFI);
                                                    }
                                                    else
                                                    {
                                                        cell.Text = (quantity * days1[j]*1000.0).ToString("N", intNFI);
                                                    }
                                                    totQuantity += quantity * days1[j];
                                                    productTotQuantity[j] = productTotQuantity[j] + quantity;
                                                     
                                                }
                                                else
                                                {
                                                    cell.Text = ((double)0.0).ToString("N", intNFI);
                                                }
                                            }
                                            else
                                            {
                                                // A null quantity leaves the cell blank. It also
                                                // marks the period so the total row skips it and the
                                                // grand total is blanked.
                                                isRecipeNull = true;
                                                isRecipeTotQuantityNulls[j] = true;
                                            }
                                            if (!quantityRow.IsNull(7))	// pm WGT_QUANTITY
                                            {
                                                prodTotWgt[j] += (double)quantityRow[7];
                                            }
                                            else
                                            {
                                                isTotWgtNull[j] = true;
                                            }
                                        }
                                        else
                                        {
                                            // This is the weight report branch, with the roles of
                                            // columns 6 and 7 swapped.
                                            if (!quantityRow.IsNull(7))	// pm WGT_QUANTITY
                                            {
                                                if (Math.Abs(recipeTotQuantity[j]) > volReportValueFilter)
                                                {
                                                    quantity = (double)quantityRow[7];
                                                    if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                                    {
                                                        cell.Text = (quantity * 1000.0).ToString("N", intNFI);
                                                    }
                                                    else
                                                    {
                                                        cell.Text = (quantity * days1[j] * 1000.0).ToString("N", intNFI);
                                                    }
                                                    totQuantity += quantity * days1[j];
                                                    productTotQuantity[j] = productTotQuantity[j] + quantity;

                                                }
                                                else
                                                {
                                                    cell.Text = ((double)0.0).ToString("N", intNFI);
                                                }
                                            }
                                            else
                                            {
                                                isRecipeNull = true;
                                                isRecipeTotQuantityNulls[j] = true;
                                            }
                                            if (!quantityRow.IsNull(6))	// pm VOL_QUANTITY
                                            {
                                                prodTotWgt[j] += (double)quantityRow[6];
                                            }
                                            else
                                            {
                                                isTotWgtNull[j] = true;
                                            }
                                        }
                                    }
								}
								// In the rate report the component total is the day-weighted
								// average. For example, rates 2 and 4 over periods of 10 and 30
								// days give (20 + 120) / 40 = 3.5, shown as 3,500.
								cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                if (!isRecipeNull)
                                {
                                    if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                    {
                                        cell.Text = (totQuantity / days * 1000.0).ToString("N", intNFI);
                                    }
                                    else if (acrossReportType == AcrossReportType.PeriodTotal)
                                    {
                                        cell.Text = (totQuantity * 1000.0).ToString("N", intNFI);
                                    }
                                }
                            }

                            // The bold total row shows each period's summed blend total.
                            // productTotal and prodTot collect those totals and prodTotWgt times
                            // the period days.
                            row = table.AddRow(); // Blend Total
                            row.Bold = true;
                            row.AddCell();
                            row.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
                            row.AddCell();
                            bool isProdQuantityNull = false;
                            double productTotal = 0.0;
                            bool isProductTotalNull = false;
                            double prodTot = 0.0;
                            for (int j = 0; j < len; j++)
                            {
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                // A period marked null by any component shows a blank total. It
                                // also blanks the grand total and the quality averages that divide
                                // by productTotal or prodTot.
                                if (!isRecipeTotQuantityNulls[j])
                                {
                                    if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                    {
                                        cell.Text = (productTotQuantity[j] *1000.0).ToString("N", intNFI);
                                    }
                                    else
                                    {
                                        cell.Text = (productTotQuantity[j] * days1[j] * 1000.0).ToString("N", intNFI);
                                    }
                                    productTotal += productTotQuantity[j] * days1[j];
                                    prodTot += prodTotWgt[j] * days1[j];
                                }
                                else
                                {
                                    isProdQuantityNull = true;
                                    isProductTotalNull = true;
                                }
                            }
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            if (!isProdQuantityNull)
                            {
                                // The grand total uses the same day-weighted average as the
                                // component rows in the rate report, and the plain sum in the
                                // period total report.
                                if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                {
                                    cell.Text = (productTotal / days * 1000.0).ToString("N", intNFI);
                                }
                                else if (acrossReportType == AcrossReportType.PeriodTotal)
                                {
                                    cell.Text = (productTotal * 1000.0).ToString("N", intNFI);
                                }
                            }


							// blend component percent section
                            row = table.AddRow();
                            // A single cell spanning every column of the quantity grid separates
                            // it from the percent grid.
                            cell = row.AddCell();
                            cell.Span = 4 + len;

                            // Both branches set the same percent heading and clear the unit head.
                            // The period and total heads stay as set for the quantity grid.
                            if (reportBaseType == ReportBaseType.Volumn)
                            {
                                reportHeads[0] = reportHeads[1] = GetResourceString("Blend Component %");
                                unitHeads[0] = unitHeads[1] = "";

                                reportHeads[2] = "" ;
                                unitHeads[2] = "";
                            }
                            else
                            {
                                reportHeads[0] = reportHeads[1] = GetResourceString("Blend Component %");
                                unitHeads[0] = unitHeads[1] = "";

                                reportHeads[2] = "";
                                unitHeads[2] = "";
                            }

                            row = table.AddRow();
                            row.AsHead = true;
                            row.AddHeads(reportHeads, unitHeads, aligns1, true);

                            // prodTotal sums the rows' total percents in the rate report. totWgt
                            // sums each period's percents, so the total row can show how close the
                            // column comes to 100.
                            double prodTotal = 0.0;
                            double[] totWgt = new double[len];	// weight spedific
                            bool[] isTotWgtNull1 = new bool[len];
                            for (int j = 0; j < len; j++)
                            {
                                totWgt[j] = 0.0;
                                isTotWgtNull1[j] = false;
                            }

                            // The inventory percent row repeats the lookup and conversion of the
                            // quantity grid. It then divides the converted inventory by the
                            // period's blend total.
                            if (invBaseType == 2)
                            {
                                row = table.AddRow();
                                row.AddCell(blendName, CellAlignment.AlignLeft, 1, true);
                                row.AddCell(GetResourceString("Opening Inventory"), CellAlignment.AlignLeft, 1, true);
                                row.AddCell();
                                double totInvQuantity = 0.0;
                                for (int j = 0; j < len; j++)
                                {
                                    cell = row.AddCell();
                                    cell.Align = CellAlignment.AlignRight;
                                    periodIndex = periodIDs[j];					// period id stored in quantityRow[2], compare with it insteaf of period index

                                    quantityKey = new MultipleIntegerKey(2);
                                    quantityKey.SetValue(0, periodIndex);
                                    quantityKey.SetValue(1, blendID);
                                    if (openInventoryTable.ContainsKey(quantityKey))
                                    {
                                        DataRow inventoryRow = (DataRow)openInventoryTable[quantityKey];
                                        quantity = 0.0;
                                        if (!inventoryRow.IsNull(5))
                                        {
                                            quantity = (double)inventoryRow[5];
                                        }
                                        if (!inventoryRow.IsNull(8))
                                        {
                                            blendState = (short)inventoryRow[8];
                                        }
                                        if ((reportBaseType == ReportBaseType.Volumn && blendState == 0) ||
                                            (reportBaseType == ReportBaseType.Weight && blendState == 1))
                                        {
                                            double inventoryPropertyVTW = CurvyValue;
                                            if (j == 0)
                                            {
                                                DataRow[] openInventoryQualities = DoNodeFiltering("PrOpenInventoryQuality", modelID, (string)"StreamID=" + blendID + " AND QualityID=" + blendingPolQuality);
                                                if (openInventoryQualities != null && openInventoryQualities.Length > 0)
                                                {
                                                    if (!openInventoryQualities[0].IsNull(8))
                                                    {
                                                        inventoryPropertyVTW = (double)openInventoryQualities[0][8] * CurvyValue;
                                                    }
                                                }
                                            }
                                            else
                                            {

                                                DataRow[] blendQualityRows = DoNodeFiltering("PrBlendQuality", modelID, (string)"PeriodID=" + periodIDs[j - 1] + "AND BlendID=" + blendID + " AND QualityID=" + blendingPolQuality);
                                                if (blendQualityRows != null && blendQualityRows.Length > 0)
                                                {
                                                    if (!blendQualityRows[0].IsNull(6))
                                                    {
                                                        inventoryPropertyVTW = (double)blendQualityRows[0][6] * CurvyValue;
                                                    }
                                                }
                                            }

                                            if (reportBaseType == ReportBaseType.Volumn) // if report base = volume
                                            {
                                                quantity /= inventoryPropertyVTW;
                                            }
                                            else
                                            {
                                                quantity *= inventoryPropertyVTW;
                                            }
                                        }
                                        // A zero blend total shows 0.00, which avoids dividing by
                                        // zero. That period's inventory still counts toward the
                                        // row total.
                                        if (productTotQuantity[j] == 0.0)
                                        {
                                            cell.Text = ((double)0.0).ToString("F", numeNFI);
                                        }
                                        else if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                        {
                                            // Inventory percent of the blend, using the per-day
                                            // inventory over the per-day blend total. For example,
                                            // 3 over 30 days against a total of 0.5 gives 20.00.
                                            // A zero productTotQuantity shows 0.00 instead.
                                            cell.Text = ((quantity / days1[j] / productTotQuantity[j]) * 100.0).ToString("F", numeNFI);
                                            totWgt[j] += (double)(quantity / days1[j] / productTotQuantity[j] * 100.0);
                                        }
                                        else
                                        {
                                            // The period total branch divides the whole inventory
                                            // by the period amount, which is the per-day total
                                            // times the days. Dividing it per day as in the rate
                                            // branch gives the same ratio.
                                            cell.Text = ((quantity / (productTotQuantity[j] * days1[j])) * 100.0).ToString("F", numeNFI);
                                            totWgt[j] += (double)(quantity / (productTotQuantity[j] * days1[j]) * 100.0);
                                        }
                                        totInvQuantity += quantity;
                                    }
                                }
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                // Only the rate report fills the inventory total percent. It uses
                                // productTotal from the quantity grid as the divisor.
                                if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                {
                                    cell.Text = ((totInvQuantity / productTotal * 100.0)).ToString("N", numeNFI);
                                    prodTotal += (double)((totInvQuantity / productTotal * 100.0));
                                }
                            }

                            // Each component percent is its per-day quantity over the period's
                            // blend total. Cells are blank where the recipe row is missing and
                            // 0.00 where the total is zero, null or not above the filter.
                            foreach (DataRow recipeindexRow in recipeIndexList)
                            {
                                qualityIndex = (int)recipeindexRow[5];

                                row = table.AddRow();
                                row.AddCell((string)recipeindexRow[9], CellAlignment.AlignLeft, 1, true); // Product Name
                                if (!recipeindexRow.IsNull(10))			// Product Class
                                {
                                    productName = (string)recipeindexRow[10];
                                }
                                else
                                {
                                    productName = "";
                                }
                                row.AddCell(productName, CellAlignment.AlignLeft, 1, true);
                                row.AddCell();
                                double totQuantity = 0.0;
                                bool isRecipeNull = false;
                                for (int j = 0; j < len; j++)
                                {
                                    cell = row.AddCell();
                                    cell.Align = CellAlignment.AlignRight;
                                    periodIndex = periodIDs[j];					// period id stored in quantityRow[2], compare with it insteaf of period index
                                    recipeKey = new MultipleIntegerKey(3);
                                    recipeKey.SetValue(0, periodIndex);
                                    recipeKey.SetValue(1, blendID);
                                    recipeKey.SetValue(2, qualityIndex);
                                    if (recipeTable.ContainsKey(recipeKey))
                                    {
                                        DataRow quantityRow = (DataRow)recipeTable[recipeKey];
                                        if (reportBaseType == ReportBaseType.Volumn)
                                        {
                                            if (!quantityRow.IsNull(6))	// pm VOL_QUANTITY
                                            {
                                                quantity = (double)quantityRow[6];
                                                // The filter here is compared with the summed
                                                // per-period total itself, not its absolute value. A
                                                // negative or tiny total therefore shows 0.00.
                                                if (productTotQuantity[j] != 0.0 && !isRecipeTotQuantityNulls[j]
                                                    && productTotQuantity[j] > volReportValueFilter)
                                                {
                                                    cell.Text = ((quantity / productTotQuantity[j]) * 100.0).ToString("F", numeNFI);
                                                    // This term reduces to quantity times the period
                                                    // days. Divided by productTotal it gives the
                                                    // component's day-weighted share of the whole blend.
                                                    totQuantity += (double)(quantity / productTotQuantity[j]
                                                                                    * days1[j] * productTotQuantity[j]);

                                                    totWgt[j] += (double)((quantity / productTotQuantity[j]) * 100.0);
                                                }
                                                else
                                                {
                                                    cell.Text = ((double)0.0).ToString("F", numeNFI);
                                                }
                                            }
                                            else
                                            {
                                                isRecipeNull = true;
                                                isTotWgtNull1[j] = true;
                                            }
                                        }
                                        else
                                        {
                                            if (!quantityRow.IsNull(7))	// pm WGT_QUANTITY
                                            {
                                                quantity = (double)quantityRow[7];
                                                if ((productTotQuantity[j] != 0.0) && !isRecipeTotQuantityNulls[j]
                                                                            && productTotQuantity[j] > volReportValueFilter)
                                                {
                                                    cell.Text = ((quantity / productTotQuantity[j]) * 100.0).ToString("F", numeNFI);
                                                    totQuantity += (double)(quantity / productTotQuantity[j]
                                                                                    * days1[j] * productTotQuantity[j]);

                                                    totWgt[j] += (double)((quantity / productTotQuantity[j]) * 100.0);
                                                }
                                                else
                                                {
                                                    cell.Text = ((double)0.0).ToString("F", numeNFI);
                                                }
                                            }
                                            else
                                            {
                                                isRecipeNull = true;
                                                isTotWgtNull1[j] = true;
                                            }
                                        }
                                    }
                                }
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                // The total percent is filled only in the rate report and only
                                // when no period of this component had a null quantity.
                                if (!isRecipeNull)
                                {
                                    if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                    {
                                        // For example, a component amount of 20 against a
                                        // productTotal of 50 gives 40.00. That value is also added
                                        // to prodTotal for the grand total cell.
                                        cell.Text = (totQuantity / productTotal * 100.0).ToString("F", numeNFI);
                                        prodTotal += (double)(totQuantity / productTotal * 100.0);
                                    }
                                }
                            }

                            // Blend Total
                            row = table.AddRow();
                            // The percent total row sums each period's percents. It is blank for
                            // periods where the quantity grid or the percent grid found a null.
                            row.Bold = true;
                            row.AddCell();
                            row.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
                            row.AddCell();
                            bool isTotalWgtNull = false;
                            for (int j = 0; j < len; j++)
                            {
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                
                                // A period needs both flags clear. A null found in either grid
                                // blanks the cell and the grand total.
                                if (!isRecipeTotQuantityNulls[j] && !isTotWgtNull1[j])
                                {
                                    cell.Text = ((double)totWgt[j]).ToString("F", numeNFI);
                                }
                                else
                                {
                                    isTotalWgtNull = true;
                                }
                            }
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            if (!isTotalWgtNull)
                            {
                                // Only the rate report shows the summed total percent. In the
                                // period total report the cell stays blank.
                                if (acrossReportType == AcrossReportType.RShowBlendSpecRateReport)
                                {
                                    cell.Text = ((double)prodTotal).ToString("F", numeNFI);
                                }
                            }


                            // The quality grid is added only when the blend has listed quality
                            // rows. It is a separate table with no unit column.
                            if (qualitySortTable.ContainsKey(blendID))
                            {
                                qualityIndexList = (ArrayList)qualitySortTable[blendID];

                                if (qualityIndexList.Count > 0)
                                {
                                    // define custom column spec for quality grid
                                    headColumnSpec = new FixPositionColumnSpec[3 + len];

                                    // The name spec is wider here, 33 instead of 21, and the
                                    // period specs keep the same 40 and 13 step as the quantity
                                    // grid. This keeps period columns aligned between the two
                                    // tables.
                                    headColumnSpec[0] = new FixPositionColumnSpec(1, 4);
                                    headColumnSpec[1] = new FixPositionColumnSpec(6, 33);
                                    colIndex = 40;
                                    for (int j = 0; j < len; j++)
                                    {
                                        headColumnSpec[2 + j] = new FixPositionColumnSpec(colIndex + j * 13, 12);
                                    }
                                    headColumnSpec[2 + len] = new FixPositionColumnSpec(colIndex + len * 13, 12);

                                    table = pimsReport.CreateTableData(headColumnSpec);
                                    tableData.AddExistedTable(table);
                                    // The quality table continues on the same page as the blend's
                                    // quantity table.
                                    table.StartNewPage = false;
                                    row = table.AddRow();
                                    row.AsHead = true;
                                    row.AddHeads(qualityHeads, qualityUnitHeads, aligns2, true);

                                    // Each listed quality gets one row, and its per-period values
                                    // are looked up by (period ID, blend ID, quality index).
                                    foreach (DataRow qualityindexRow in qualityIndexList)
                                    {
                                        qualityIndex = (int)qualityindexRow[5];

                                        row = table.AddRow();
                                        qualityName = (string)qualityindexRow[13];  // Quality Name
                                        cell = row.AddCell(qualityName, CellAlignment.AlignLeft, 1, true);
                                        if (!qualityindexRow.IsNull(14))			// Quality Class
                                        {
                                            productName = (string)qualityindexRow[14];
                                        }
                                        else
                                        {
                                            productName = "";
                                        }
                                        row.AddCell(productName, CellAlignment.AlignLeft, 1, true);
                                        // totQuantity collects quality times the period amount of
                                        // the blend. Divided by the matching total this gives a
                                        // quantity-weighted average quality.
                                        double totQuantity = 0.0; // total of blend volumes/weights
                                        bool isQualityNull = false;
                                        bool isFirstProduct = true;
                                        
                                        for (int j = 0; j < len; j++)
                                        {
                                            periodIndex = periodIDs[j];	
                                            
                                            cell1 = row.AddCell();
                                            cell1.Align = CellAlignment.AlignRight;
                                            blendQualityKey = new MultipleIntegerKey(3);
                                            blendQualityKey.SetValue(0, periodIndex);
                                            blendQualityKey.SetValue(1, blendID);
                                            blendQualityKey.SetValue(2, qualityIndex);
                                            if (blendQualityTable.ContainsKey(blendQualityKey))
                                            {
                                                DataRow qualityRow = (DataRow)blendQualityTable[blendQualityKey]; 
                                                // The state defaults to 1 for every period's quality
                                                // row when column 16 is null.
                                                blendState = 1;
                                                if (!qualityRow.IsNull(16))
                                                {
                                                    blendState = (short)qualityRow[16];
                                                }
                                                // A quality is shown only when it has a value and
                                                // the period's blend total is above the filter.
                                                // Otherwise the cell stays blank.
                                                if (!qualityRow.IsNull(6) && productTotQuantity[j] > volReportValueFilter)
                                                {
                                                    prodQuality = (double)qualityRow[6];
                                                    cell1.Text = prodQuality.ToString("F", nfiQ);
                                                    // When the quality's state matches the report basis,
                                                    // it is weighted by the report-basis total.
                                                    // Otherwise it is weighted by prodTotWgt, the total
                                                    // from the other recipe column.
                                                    if ((reportBaseType == ReportBaseType.Volumn && blendState == 1) ||
                                                        (reportBaseType == ReportBaseType.Weight && blendState == 0))
                                                    {
                                                        if (!isRecipeTotQuantityNulls[j])
                                                        {
                                                            // Blend product quality calculations
                                                            totQuantity += prodQuality * days1[j] * productTotQuantity[j];
                                                        }
                                                        else
                                                        {
                                                            isQualityNull = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (!isTotWgtNull[j])
                                                        {
                                                            // Blend product quality calculations
                                                            totQuantity +=  prodQuality * days1[j] * prodTotWgt[j];
                                                        }
                                                        else
                                                        {
                                                            isQualityNull = true;
                                                        }
                                                    }
                                                    // Only the first period with a source code in column
                                                    // 12 is checked. Codes 4 and 5 put a "*" on the
                                                    // quality name cell and add the matching note.
                                                    if (isFirstProduct && !qualityRow.IsNull(12))
                                                    {
                                                        isFirstProduct = false;
                                                        short qsourced = (short)qualityRow[12];
                                                        if (qsourced == 4 || qsourced == 5)
                                                        {
                                                            cell.FlagText = "*";
                                                            table.AddNote("*", "IDS_QUALITY_FROM_BLEND_INDEX");
                                                        }

                                                    }
                                                    // A value at or below column 9 is flagged ">", and
                                                    // one at or above column 10 is flagged "<". If both
                                                    // hold, "<" replaces ">" on the cell.
                                                    if (!qualityRow.IsNull(9) && (prodQuality <= (double)qualityRow[9]))
                                                    {
                                                        cell1.FlagText = ">";
                                                        table.AddNote(">", "IDS_AT_LOWER_LIMIT");
                                                    }
                                                    if (!qualityRow.IsNull(10) && prodQuality >= (double)qualityRow[10])
                                                    {
                                                        cell1.FlagText = "<";
                                                        table.AddNote("<", "IDS_AT_UPPER_LIMIT");
                                                    }
                                                }
                                            }
                                        }
                                        // The Average cell is filled only in the rate report when
                                        // no period hit a null weight. blendState here holds the
                                        // value from the last period that had a quality row.
                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignRight;
                                        if (!isQualityNull && (acrossReportType == AcrossReportType.RShowBlendSpecRateReport))
                                        {
                                            if ((reportBaseType == ReportBaseType.Volumn && blendState == 1) ||
                                                (reportBaseType == ReportBaseType.Weight && blendState == 0))
                                            {
                                                if (!isProdQuantityNull && productTotal != 0.0)
                                                {
                                                    // For example, qualities 90 and 94 with per-day
                                                    // totals 2 and 3 over 10 days each give (1800 +
                                                    // 2820) / 50 = 92.4000.
                                                    cell.Text = ((totQuantity / productTotal)).ToString("F", nfiQ);
                                                }
                                            }
                                            else
                                            {
                                                if (!isProductTotalNull && prodTot != 0.0)
                                                {
                                                    cell.Text = ((totQuantity / prodTot)).ToString("F", nfiQ);
                                                }
                                            }
                                        }
                                    }
                                } 
                            }
                        }
                        }
					}
                }
                // The list holds the tables in the order they were created, one or two per
                // reported blend.
                return tableData;
			}
		}

        
    }
}
