/*
 * Builds the product-sales table of a case comparison report, with one row per sales tag and
 * source node under each market, and one numeric column per period and compared case.
 * GetQueryString supplies SQL that joins sales to stream report tags, market descriptions and
 * model or depot names, ordered by market, report group and node. PopulateTableData then reads the
 * resulting DataTable for the section and groups its rows by market description. It skips
 * near-zero entries when the zero-activity setting asks for it and writes labels and values into
 * the first table of the list. A per-period, per-case totals array is flushed as a TOTAL row
 * whenever the tag or market changes, and once more at the end; cost sections read the Price
 * column instead of the activity column.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Sales data source for the comparison report; the inherited members solutionInfoList,
    /// dataSet, solutionInfo and solutionID are read here both by query building and by table
    /// filling.
    /// </summary>
    internal class CCProductSalesG : CaseComparisonDataSrcCommon
    {
        public CCProductSalesG(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs) : base(solutionInfos, solutionID, caseIDs)
        {
            // Turns on zero-activity filtering for this section and sets the cost column name to
            // the Price column that GetQueryString selects.
            IsZeroPSAllowedForSection = true;
            CostPriceColumnName  = "Price";
        }

        /// <summary>
        /// Fills the first table of tableDataList and returns without changes when that table is
        /// missing. Labels go in the first two cells (three for Excel), followed by one value cell
        /// per period and per compared case, walking every solution in solutionInfoList in order.
        /// </summary>
        public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
        {
            TableData tableData = tableDataList.GetTable(0);
            if (tableData == null)
            {
                return;
            }

            // Starts on the first solution; the period loop below reassigns solutionInfo and
            // solutionID while walking columns, so they do not stay on this value, and
            // GetQueryString also reads these members.
            solutionInfo = solutionInfoList[0];
            SolutionID = solutionInfo.SolutionID;
            // Any section name containing COST in any letter case, such as ProductCost, is treated
            // as a cost section.
            bool bIsCostSection = sectionName.ToUpper().IndexOf("COST") >= 0;
            int modelID = pimsReport.ModelID;
            // For a model or depot report the setting is read for that model; otherwise the
            // solution's global model ID is used.
            bool modelOrDepot = solutionInfo.IsModelID(solutionID, modelID);
            int globalModelId = (modelOrDepot) ? modelID : solutionInfo.GetGlobalModelID(solutionID);        
            // Compared below with IsZeroPSAllowed.AllowZeroPS: a larger value drops markets and
            // sources whose activity never leaves the band of plus or minus 1e-6.
            int IsZeroPSAllowedValue = solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelId, "ZeroPSSectionOn");

            // Held as the Periodic enum's integer value and compared against it in the value loop.
            int bIsPeriodic = solutionInfo.IsPeriodic(solutionID) ? (int)Periodic.IsPeriodic : (int)Periodic.NotPeriodic;
            // Excel output gets numeric cell values and a separate FROM label cell; text output
            // truncates the combined label instead.
            bool excelReport = false;
            if (pimsReport is CCSimpleExcelReport)
            {
                excelReport = true;
            }
            bool textReport = false;
            if (pimsReport is CCSimpleTextReport)
            {
                textReport = true;
            }

            int[][] solutionCaseIds = solutionInfo.GetSolutionCaseIds();
            // Cloned so that forcing three decimal places does not change the report's own format
            // object.
            NumberFormatInfo numberFormat = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            numberFormat.NumberDecimalDigits = 3;

            // A second three-decimal copy, passed to AddActivityRow for the TOTAL rows.
            NumberFormatInfo numberFormatActivity = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            numberFormatActivity.NumberDecimalDigits = 3;

            TableRow row;
            TableCell cell;

            bool first = true;
            string sCommodityShortName = ActivityColumnName;
            // Cost sections read the Price column; other sections read the column named by
            // ActivityColumnName.
            if (bIsCostSection) { sCommodityShortName = "Price"; };

            // tmpMarket and prevTag hold the market and tag of the last written row; comparing the
            // current row against them decides when TOTAL rows, blank rows and market headings are
            // emitted.
            string tmpMarket = String.Empty;

            // Keep track of TO MARKET names
            Dictionary<string, List<string>> mktNodesDic = new Dictionary<string, List<string>>();
            string prevTag = String.Empty;

            // Columns per period are the sum of case counts over all solutions; e.g. two solutions
            // with 2 and 1 cases give 3 columns, and with 4 periods the totals array has 12 slots.
            int solnAlternativeCount = 0;
            foreach (PimsSolutionInfo sInfo in solutionInfoList)
            {
                solnAlternativeCount += sInfo.SolutionCaseIds.Length;
            }
            double[] totalsAcrossAlternatives = new double[solnAlternativeCount * solutionInfo.NumberOfPeriods];
            // NaN marks a slot that has no parsed value yet, as distinct from a real total of
            // zero.
            for (int i = 0; i < solnAlternativeCount * solutionInfo.NumberOfPeriods; i++)
            {
                totalsAcrossAlternatives[i] = Double.NaN;
            }

            DataTable dataTable = dataSet.Tables[GetTableName(sectionName)];
            // Makes the string comparisons in the Select filters below case-sensitive, so tags or
            // markets that differ only in letter case stay separate.
            if (dataTable != null) { dataTable.CaseSensitive = true; }

            int CurrentCaseIdx = 0;

            // First, build a list of report groups
            List<string> reportGroups = new List<string>();
            // With no table for the section no data rows are written, but the final TOTAL row is
            // still added.
            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // A null market description is grouped under the empty string, which gets no
                    // TO MARKET heading.
                    string fromMarket = (dataRow.IsNull("MarketDescription")) ? "" : dataRow["MarketDescription"].ToString();
                    // Single quotes are doubled so the name can sit inside a quoted
                    // DataTable.Select filter literal.
                    string marketSearch = fromMarket.Replace("'", "''");

                    // Each distinct market is handled once, at its first row in table order; later
                    // rows of the same market do nothing.
                    if (!reportGroups.Contains(fromMarket))
                    {
                        // Add a new report group
                        reportGroups.Add(fromMarket);
                    
                        // Now select all Market Data
                        if (IsZeroPSAllowedValue > (int)IsZeroPSAllowed.AllowZeroPS)
                        {
                            // Skips the whole market when none of its rows has an activity outside
                            // plus or minus 1e-6; the market is already in reportGroups, so it is
                            // not reconsidered.
                            string zeroPSsearch = "(MarketDescription = '" + marketSearch + "') AND ((Activity > 1e-6) OR (Activity < -1e-6))";
                            DataRow[] zeroPSresult = dataTable.Select(zeroPSsearch);
                            if (zeroPSresult.Length == 0)
                            {
                                continue;
                            }
                        }
                        string search = "MarketDescription = '" + marketSearch + "'";
                        DataRow[] result = dataTable.Select(search);
                        DataTable dataTableOrdered = null;

                        if (result.Length != 0)
                        {
                            // Copy holding only this market's rows, used for every later per-tag
                            // and per-cell lookup.
                            dataTableOrdered = result.CopyToDataTable();
                            foreach (DataRow row1 in dataTableOrdered.Rows)
                            {
                                string currTag = row1["Tag"].ToString();
                                // Picks every row of this tag in the market; because the outer
                                // loop visits each row of the tag, the same set is seen repeatedly
                                // and the duplicate check below drops the repeats.
                                DataRow[] resultForEachCommodity = dataTableOrdered.Select("MarketDescription = '" + marketSearch + "' AND Tag='" + currTag.Replace("'", "''") + "'");
                                foreach (DataRow commodityRow in resultForEachCommodity)
                                {
                                    string repTag = commodityRow["Tag"].ToString();
                                    string repGroup = commodityRow.IsNull("Description") ? "" : commodityRow["Description"].ToString();
                                    string repSource = commodityRow["NodeToName"].ToString();
                                    string tagSearch = repTag.Replace("'", "''");
                                    string sourceSearch = repSource.Replace("'", "''");

                                    //In case UIOrder of Product has been modified
                                    if (mktNodesDic.ContainsKey(repTag) && fromMarket.Equals(tmpMarket))
                                    {
                                        // Check for duplicates
                                        List<string> lstmNodes = null;
                                        // A tag and source already written under the current
                                        // market is skipped, so the repeated passes add each
                                        // source row once.
                                        if (mktNodesDic.TryGetValue(repTag, out lstmNodes))
                                        {
                                            if (lstmNodes.Contains(repSource))
                                            {
                                                continue;
                                            }
                                        }
                                    }

                                    if (IsZeroPSAllowedValue > (int)IsZeroPSAllowed.AllowZeroPS)
                                    {
                                        // Skips just this tag and source when all of its period
                                        // and case rows have activity within plus or minus 1e-6.
                                        StringBuilder zeroPSsearch = new StringBuilder("(Tag = '" + tagSearch + "')");
                                        zeroPSsearch.Append(" AND (NodeToName = '" + sourceSearch + "')");
                                        zeroPSsearch.Append(" AND ((Activity > 1e-6) OR (Activity < -1e-6))");
                                        DataRow[] zeroPSresult = dataTableOrdered.Select(zeroPSsearch.ToString());
                                        if (zeroPSresult.Length == 0)
                                        {
                                            continue;
                                        }
                                    }

                                    // Closes the previous tag's block with its TOTAL row before a
                                    // new tag or new market starts, then resets the totals to NaN;
                                    // nothing is flushed before the first written row.
                                    if (!first && (!repTag.Equals(prevTag) || !fromMarket.Equals(tmpMarket)))
                                    {
                                        AddActivityRow(ref tableData, totalsAcrossAlternatives, "TOTAL ", excelReport, numberFormatActivity);

                                        for (int i = 0; i < solnAlternativeCount * solutionInfo.NumberOfPeriods; i++)
                                        {
                                            totalsAcrossAlternatives[i] = Double.NaN;
                                        }
                                    }

                                    // On a market change: a blank separator row (except before the
                                    // first block), a bold TO MARKET heading for a non-empty name,
                                    // and a fresh duplicate record.
                                    if (!fromMarket.Equals(tmpMarket))
                                    {
                                        tmpMarket = fromMarket;
                                        prevTag = String.Empty;
                                        if (!first)
                                        {
                                            AddEmptyRowTo(ref tableData);
                                        }

                                        //Add an mkt title
                                        if (!String.IsNullOrEmpty(fromMarket))
                                        {
                                            row = tableData.AddRow();
                                            cell = row.AddCell();
                                            cell.Bold = true;
                                            cell.Align = CellAlignment.AlignLeft;
                                            cell.Text = "TO MARKET: " + fromMarket;
                                            // The heading row gets an empty second label cell and
                                            // is then padded by AddEmptyDataCellsTo.
                                            row.AddCell();
                                            int currPeriodID = AddEmptyDataCellsTo(ref row);
                                        }
                                        // Clearing here keeps the duplicate check scoped to a
                                        // single market.
                                        mktNodesDic.Clear();
                                    }
                                    if (!mktNodesDic.ContainsKey(repTag))
                                    {
                                        // Start by adding a new repTag
                                        List<string> lstPurchs = new List<string>();
                                        mktNodesDic.Add(repTag, lstPurchs);
                                    }

                                    // Just add a repSource - it won't add  a repSource that is already there
                                    List<string> sourceNodes = null;
                                    if (mktNodesDic.TryGetValue(repTag, out sourceNodes) && !sourceNodes.Contains(repSource))
                                    {
                                        sourceNodes.Add(repSource);
                                    }

                                    row = tableData.AddRow();
                                    cell = row.AddCell();
                                    cell.Bold = true;
                                    cell.Align = CellAlignment.AlignLeft;
                                    // The tag label shows only on the first row of a run of the
                                    // same tag; the following source rows leave it blank.
                                    cell.Text = repTag.Equals(prevTag) ? String.Empty : repTag;

                                    cell = row.AddCell();
                                    cell.Bold = true;
                                    cell.Align = CellAlignment.AlignLeft;
                                    cell.Text = repGroup;
                                    first = false;

                                    prevTag = repTag;
                                    // Summarize FROM node
                                    string strFromDetails = String.Empty;
                                    // An empty NodeToName is labelled as coming from Export Depot.
                                    if (!String.IsNullOrEmpty(repSource))
                                    {
                                        strFromDetails = repTag + " FROM " + repSource; //repsrc can be null 
                                    }
                                    else
                                    {
                                        strFromDetails = repTag + " FROM Export Depot"; //repsrc can be null 
                                    }

                                    // Excel puts the FROM detail in its own third label cell; HTML
                                    // and text append it to the description cell as description :
                                    // tag FROM source.
                                    if (excelReport)
                                    {
                                        cell = row.AddCell();
                                        cell.Bold = true;
                                        cell.Align = CellAlignment.AlignLeft;
                                        cell.Text = strFromDetails;
                                    }
                                    else
                                    {
                                        if (!String.IsNullOrEmpty(strFromDetails))
                                        {
                                            string full = cell.Text + " : " + strFromDetails;
                                            if (textReport)
                                            {
                                                // Text reports keep at most the first 33 characters
                                                // of the combined label; e.g. a 40-character label
                                                // loses its last 7.
                                                full = full.Substring(0, full.Length < 33 ? full.Length : 33);
                                            }
                                            cell.Text = full;
                                        }
                                    }

                                    // For each period the columns run across every case of every
                                    // solution, restarting at the first solution.
                                    for (int currPeriodID = 0; currPeriodID < solutionInfo.NumberOfPeriods; currPeriodID++)
                                    {
                                        CurrentSolutionIdx = 0;
                                        CurrentCaseIdx = 0;
                                        solutionInfo = solutionInfoList[CurrentSolutionIdx];
                                        solutionID = solutionInfo.SolutionID;
                                        solutionCaseIds = solutionInfo.GetSolnCaseIds();
                                        for (int columnIdx = 0; columnIdx < solnAlternativeCount; columnIdx++)
                                        {
                                            // When the current solution's cases are used up, moves
                                            // to the next solution's first case; e.g. with 2 and 1
                                            // cases, columns 0 and 1 come from solution 0 and
                                            // column 2 from solution 1.
                                            if (CurrentCaseIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                                            {
                                                CurrentCaseIdx = 0;
                                                CurrentSolutionIdx = CurrentSolutionIdx + 1;
                                                solutionInfo = solutionInfoList[CurrentSolutionIdx];
                                                solutionID = solutionInfo.SolutionID;
                                                solutionCaseIds = solutionInfo.GetSolnCaseIds();
                                            }
                                            // A cell is added only when the report is not periodic
                                            // or the case has a tag for this period; otherwise the
                                            // row gets no cell for that column, but the case index
                                            // still advances.
                                            if ((bIsPeriodic == (int)Periodic.NotPeriodic) || (!String.IsNullOrEmpty(solutionInfo.PeriodTag(solutionCaseIds[CurrentCaseIdx][1], solutionCaseIds[CurrentCaseIdx][0], currPeriodID))))
                                            {
                                                double rowTotal = 0;
                                                cell = row.AddCell();
                                                cell.Align = CellAlignment.AlignRight;
                                                cell.DecimalPoint = numberFormat.NumberDecimalDigits;
                                                cell.Text = String.Empty;
                                                // Filters for this tag, source, solution, case and
                                                // period; index 1 of a solutionCaseIds entry is the
                                                // solution ID and index 0 the case ID, and PeriodID
                                                // maps the period index to that case's period ID.
                                                StringBuilder tmpSearch = new StringBuilder("(Tag = '" + tagSearch + "')");
                                                tmpSearch.Append(string.Format(" AND SolutionID = {0}", solutionCaseIds[CurrentCaseIdx][1]));
                                                tmpSearch.Append(string.Format(" AND (CaseID = {0})", solutionCaseIds[CurrentCaseIdx][0]));
                                                tmpSearch.Append(string.Format(" AND (PeriodID = {0})", solutionInfo.PeriodID(solutionCaseIds[CurrentCaseIdx][1], solutionCaseIds[CurrentCaseIdx][0], currPeriodID)));
                                                tmpSearch.Append(" AND (NodeToName = '" + sourceSearch + "')");
                                                DataRow[] selRows = dataTableOrdered.Select(tmpSearch.ToString());
                                                // Only the first matching row is read; a missing
                                                // row, a null value or a value that does not parse
                                                // leaves the cell empty and the totals unchanged.
                                                if ((selRows.Length > 0) && !selRows[0].IsNull(sCommodityShortName))
                                                {
                                                    string val = selRows[0][sCommodityShortName].ToString();
                                                    if (Double.TryParse(val, out rowTotal))
                                                    {
                                                        // For periodic, non-rigorous comparisons of non-cost
                                                        // sections the value is scaled by the period's days;
                                                        // e.g. 50 over a 30-day period becomes 1500.
                                                        if ((bIsPeriodic == (int)Periodic.IsPeriodic) && ((int)solutionInfo.CaseComparisonType == (int)CaseComparisonTypeEnum.NonRigorous) && !bIsCostSection)
                                                        {
                                                            double periodDays = solutionInfo.PeriodDays(solutionCaseIds[CurrentCaseIdx][1], solutionCaseIds[CurrentCaseIdx][0], currPeriodID);
                                                            if (periodDays <= 0)
                                                            {
                                                                periodDays = 1; // Don't want to multiply by zero days of a period
                                                            }
                                                            rowTotal *= periodDays;
                                                        }
                                                        // Totals are laid out period by period; e.g. with 3
                                                        // columns, period 2 and column 1 use slot 7.
                                                        int indexOfCurrentPeriodCase = (currPeriodID * solnAlternativeCount) + columnIdx;
                                                        // The first value for a slot replaces its NaN with 0
                                                        // before adding.
                                                        if (Double.IsNaN(totalsAcrossAlternatives[indexOfCurrentPeriodCase]))
                                                        {
                                                            totalsAcrossAlternatives[indexOfCurrentPeriodCase] = 0;
                                                        }
                                                        totalsAcrossAlternatives[indexOfCurrentPeriodCase] += rowTotal;
                                                        // Excel gets the number itself; other reports get
                                                        // text with three decimals and the report's
                                                        // separators.
                                                        if (excelReport)
                                                        {
                                                            cell.Value = rowTotal;
                                                        }
                                                        else
                                                        {
                                                            cell.Text = rowTotal.ToString("N", numberFormat);
                                                        }
                                                    }
                                                }
                                            }
                                            // Advances for every column, including those that got
                                            // no cell, keeping column and case in step.
                                            CurrentCaseIdx += 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Flushes the totals of the last block; it is added even when nothing was written
            // above.
            AddActivityRow(ref tableData, totalsAcrossAlternatives, "TOTAL ", excelReport, numberFormatActivity);
        }
        
        /// <summary>
        /// Adds a blank cell at index 1 of the first header row of the report table, matching the
        /// extra FROM label cell that Excel data rows receive in PopulateTableData.
        /// </summary>
        public override void AdjustTableListForExcel(TableDataList tableDataList)
        {
            TableData table = tableDataList.GetTable((int)CaseComparisonTableTypeEnum.PimsReportTable);
            TableRow row = table.GetRow((int)ReportRowType.Header1RowIndex); // Activity
            TableCell cell = row.AddCell(1);
            cell.Text = "";
        }

        /// <summary>
        /// True when every cell's trimmed text is empty, and also for a row with no cells.
        /// </summary>
        private bool IsBlankRow(TableRow row)
        {
            foreach (TableCell cell in row)
            {
                string value = cell.Text.Trim();
                if (value.Length > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when at least one cell parses as an int and every such cell is zero; text such
        /// as 0.000 or 1,234 does not parse as an int and is ignored, and a row with no parseable
        /// cell gives false.
        /// </summary>
        private bool IsZeroRow(TableRow row)
        {
            bool allZeros = true;
            bool someNumbers = false;
            foreach (TableCell cell in row)
            {
                string stringValue = cell.Text.Trim();
                if (stringValue.Trim().Length > 0)
                {
                    int value;
                    if (int.TryParse(stringValue, out value))
                    {
                        someNumbers = true;
                        if (value != 0)
                        {
                            allZeros = false;
                        }
                    }
                }
            }
            if (someNumbers)
            {
                return allZeros;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns SQL for the sale rows that PopulateTableData reads, with columns aliased to the
        /// names it uses (Tag, Description, Activity, MarketDescription, Price, NodeToName);
        /// returns an empty string when GetNodeIDs gives null.
        /// </summary>
        protected override string GetQueryString(String queryName)
        {
            StringBuilder query = new StringBuilder(String.Empty);

            int[] nodeIds = solutionInfo.GetNodeIDs(solutionID);
            if (nodeIds != null)
            {
                // Builds an IN list of the solution's non-global node IDs; e.g. nodes 3 and 5 plus
                // global node 7 give (3,5).
                string commaSep = "(";
                for (int i = 0; i < nodeIds.Length; i++)
                {
                    if (!solutionInfo.IsGlobal(solutionID, nodeIds[i]))
                    {
                        commaSep += nodeIds[i].ToString() + ",";
                    }
                }
                // Drops the trailing comma; when every node is global the cut removes the opening
                // parenthesis instead and the list becomes ().
                commaSep = commaSep.Substring(0, commaSep.Length - 1);
                commaSep += ")";

                query.Append("SELECT ");
                query.Append("PrSale.SolutionID as SolutionID, ");
                query.Append("PrSale.NodeID as NodeID, ");
                query.Append("PrSale.PeriodID as PeriodID, ");
                query.Append("PrSale.CaseID as CaseID,  ");
                query.Append("PrStream.ReportTag as Tag, ");
                query.Append("PrSale.Description as Description,");
                query.Append("PrSale.Activity as Activity, ");
                query.Append("PrMarket.Description as MarketDescription,");
                query.Append("PrSale.MarketID,");
                query.Append("PrSale.Price as Price,");
                query.Append("PrSale.ReportGroup,");
                query.Append("PrSale.ReportOrder,  ");
                query.Append("mt.NodeToName ");
                // mt unions model and depot names so each sale's NodeID resolves to a NodeToName
                // whether it is a model or a depot.
                query.Append("\nFROM PrSale, PrStream, PrMarket, ");
                query.Append(@"(SELECT PrModel.SolutionID, PrModel.ModelID, PrModel.ModelName as NodeToName FROM PrModel ");
                query.Append(@"UNION ");
                query.Append(@"SELECT PrDepot.SolutionID, PrDepot.DepotID, PrDepot.Description as NodeToName FROM PrDepot) mt ");
                query.Append("\nWHERE  ");

                // The stream join supplies ReportTag and the market join the market description;
                // both match on solution and case as well as on their own IDs.
                query.Append("PrSale.SolutionID=PrStream.SolutionID  ");
                query.Append("AND PrSale.CaseID=PrStream.CaseID  ");
                query.Append("AND PrSale.NodeID=PrStream.NodeID  ");
                query.Append("AND PrSale.StreamID=PrStream.StreamID  ");

                query.Append("AND PrSale.SolutionID=PrMarket.SolutionID  ");
                query.Append("AND PrSale.CaseID=PrMarket.CaseID  ");
                query.Append("AND PrSale.MarketID=PrMarket.MarketID  ");

                query.Append("AND PrSale.SolutionID = mt.SolutionID ");
                query.Append("AND PrSale.NodeID = mt.ModelID ");

                // Several solutions use SolnCaseClause for their solution and case pairs; a single
                // solution uses a positional ? parameter for its ID and CaseIdClausePart for its
                // cases.
                if (solutionInfo.IsMultipleSolution)
                {
                    query.Append(" AND ");
                    query.Append(SolnCaseClause("PrSale", "PrSale"));
                }
                else
                {
                    query.Append("AND PrSale.SolutionID=? ");
                    query.Append("AND PrSale.CaseID in " + CaseIdClausePart(solutionID));
                }

                query.Append("AND PrSale.NodeID IN " + commaSep + " ");
                // Grouping on every selected column collapses exact duplicate rows produced by the
                // joins.
                query.Append("\nGROUP BY   ");
                query.Append("PrSale.SolutionID,  ");
                query.Append("PrSale.NodeID,  ");
                query.Append("mt.NodeToName,  ");
                query.Append("PrSale.PeriodID,  ");
                query.Append("PrSale.CaseID,   ");

                query.Append("PrMarket.Description, ");
                query.Append("PrSale.MarketID, ");

                query.Append("PrStream.ReportTag, ");
                query.Append("PrSale.Description, ");
                query.Append("PrSale.Activity,  ");
                query.Append("PrSale.Price, ");
                query.Append("PrSale.ReportGroup, ");
                query.Append("PrSale.ReportOrder  ");

                // PopulateTableData walks rows in this order, so market blocks appear by MarketID
                // and, within a market, tags follow report group and report order.
                query.Append("\nORDER BY PrSale.MarketID, PrMarket.Description, PrSale.ReportGroup, PrSale.ReportOrder, PrSale.NodeID, mt.NodeToName, PrSale.PeriodID, PrSale.CaseID ");
            }

            string sMisc = "[" + this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + "]" + (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "NON_PERIODIC") + "; qry: " + queryName + " ";
            return query.ToString();
        }
    }
}
