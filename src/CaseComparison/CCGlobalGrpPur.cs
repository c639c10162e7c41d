/*
 * Builds the case comparison table of global-model purchases, sorted into purchase groups with one
 * subtotal row per group. GetQueryString returns purchase rows joined to their stream, group
 * membership and group, limited to the global model node. PopulateTableData walks those rows in
 * query order and writes one row per stream tag, with one cell per period and solution case. It
 * adds the same values into columnSum, and each time GroupTag changes it writes a subtotal row
 * from the sums and clears them. The column loops reassign the shared solutionInfo, solutionID and
 * CurrentSolutionIdx fields as they move from one solution to the next.
 */
namespace PimsReporting.CaseComparison
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Reflection;


    internal class CCGlobalGrpPur : CaseComparisonDataSrcCommon
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="solutionID"></param>
        /// <param name="caseIDs"></param>
        public CCGlobalGrpPur(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs)
        {
            IsZeroPSAllowedForSection = true;
        }


        /// <summary>
        /// Table 0 of tableDataList must already exist with its header, because this method only
        /// appends rows. The rows are read from the DataTable named by GetTableName(sectionName),
        /// so the query results for that section must be loaded into dataSet first.
        /// </summary>
        public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
        {
            TableData tableData = tableDataList.GetTable(0);
            // Nothing is written when table 0 does not exist.
            if (tableData == null) return;

            // Starts from the first solution; the column loops below move these fields forward
            // through solutionInfoList.
            solutionInfo = solutionInfoList[0];
            SolutionID = solutionInfo.SolutionID;
            // A section name containing COST, in any letter case, counts as a cost section, and
            // its values are not scaled by period days.
            bool isCost = sectionName.ToUpper().IndexOf("COST") >= 0;
            int modelID = pimsReport.ModelID;
            bool specifiedModelIsGlobal = solutionInfo.IsModelID(solutionID, modelID);
            // Uses the report's ModelID when it is a model of this solution; otherwise uses the
            // solution's global model.
            int global_model_id = specifiedModelIsGlobal ? modelID : solutionInfo.GetGlobalModelID(solutionID);

            // A positive ZeroPSSectionOn value turns on the two zero-activity checks further down.
            int zeroPS = solutionInfo.GetIntegerSetting(solutionID, caseID, global_model_id, "ZeroPSSectionOn");
            ModelType modelType = solutionInfo.GetModelType(solutionID);
            bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
            bool isSimpleExcelReport = (pimsReport is CCSimpleExcelReport);
            String activityColumn = ActivityColumnName;
            int[][] loopCaseIds = solutionInfo.GetSolutionCaseIds();
            
            //Set up the precision (ex. 0.000, 0.00) and format display for the activity value(the colum of data) 
            System.Globalization.NumberFormatInfo nfiForACtivity = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            // Cloning lets the decimal count change without altering the report's own
            // NumberFormat.
            nfiForACtivity.NumberDecimalDigits = 3;

            //Set up the precision (ex. 0.000, 0.00) and format display for sub totals 
            System.Globalization.NumberFormatInfo nfiForSubtotalColumn = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            // Values and subtotals are all formatted with this three-decimal copy, so 1234.5
            // prints as 1,234.500 when the report's group separator is a comma.
            nfiForSubtotalColumn.NumberDecimalDigits = 3;
            /* create table and add column from the first case (creaed at header), every case from then on is one more column*/
            TableRow tableRow;
            TableCell tableCell;

            /* Reset Values for Footer Totals*/
            bool isFirstRow = true;
            // Holds the stream tags already handled in the current group. The query returns one
            // row per period and case, and this list lets a tag produce only one table row per
            // group.
            List<string> addedRowNames = new List<string>();

            // Counts the data columns across all solutions. For example, solutions with 2 and 3
            // cases give colDataLength 5, so each period spans five columns.
            int colDataLength = 0;
            foreach (PimsSolutionInfo solnInfo in solutionInfoList) 
            {
                colDataLength += solnInfo.SolutionCaseIds.Length;
            }

            string lastSubtotalName = string.Empty;
            string lastGrpDescripion = string.Empty;

            //Data for Footer Totals
            double[] columnSum = new double[(colDataLength) * solutionInfo.NumberOfPeriods];

            // columnSum has one slot per period and column, found at j * colDataLength + idx. With
            // 5 columns, period 1 column 3 is slot 8.
            for (int i = 0; i < (loopCaseIds.Length*solutionInfo.NumberOfPeriods); i++)
                columnSum[i] = 0;

            // If the section's table is missing, no rows are written, and neither is the final
            // subtotal.
            DataTable dataTable = dataSet.Tables[GetTableName(sectionName)];
            if (dataTable != null)
            {
                // Makes the string comparisons in the Select filters below case-sensitive, so tags
                // that differ only in case stay apart.
                dataTable.CaseSensitive = true;
                foreach (DataRow row in dataTable.Rows)
                {
                    string streamTag = row["Tag"].ToString();
                    string grpTag = row["GroupTag"].ToString();
                    // Single quotes are doubled so the tags can sit inside Select filter literals;
                    // a tag O'K becomes 'O''K'.
                    string grpTagFilter = grpTag.Replace("'", "''");
                    string streamTagFilter = streamTag.Replace("'", "''");

                    //Add Totals based on GroupTag
                    if (!grpTag.Equals(lastSubtotalName) && !isFirstRow)
                    {
                        // Rows arrive in the query's ORDER BY order. A subtotal for the previous
                        // group is written whenever GroupTag differs from the last row's, and the
                        // first row only records its group.
                        addedRowNames.Clear();
                        tableRow = tableData.AddRow();
                        tableCell = tableRow.AddCell();
                        tableCell.Bold = true;
                        tableCell.Align = CellAlignment.AlignLeft;
                        tableCell.Text = lastSubtotalName;

                        tableCell = tableRow.AddCell();
                        tableCell.Bold = true;
                        tableCell.Align = CellAlignment.AlignLeft;
                        tableCell.Text = lastGrpDescripion;

                        // For simple Excel output of a global model, a blank cell fills the sub
                        // total facility column so the data cells line up.
                        if ((isSimpleExcelReport) && solutionInfo.IsGlobal(solutionID, global_model_id))
                        {
                            tableRow.AddCell();         //column for sub total facility
                        }

                        //add data
                        for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                        {
                            // Each period restarts the column walk at the first solution. idx
                            // counts every column, while solnCaseIdx counts cases within the
                            // current solution.
                            CurrentSolutionIdx = 0;
                            int solnCaseIdx = 0;
                            solutionInfo = solutionInfoList[CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            loopCaseIds = solutionInfo.GetSolnCaseIds();
                            for (int idx = 0; idx < colDataLength; ++idx)
                            {
                                // When solnCaseIdx passes the current solution's case count, the
                                // walk moves on to the next solution. With 2 and 3 cases, idx 2
                                // switches to the second solution at its case 0.
                                if ((solnCaseIdx) >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                                {
                                    solnCaseIdx = 0;
                                    solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                    solutionID = solutionInfo.SolutionID;
                                    loopCaseIds = solutionInfo.GetSolnCaseIds();
                                }

                                bool isValid = true;
                                if (isPeriodic)
                                {
                                    // Each entry holds CaseID at [0] and SolutionID at [1]. An
                                    // empty period tag means this case has no such period, so no
                                    // cell is appended and the row ends up one cell shorter.
                                    String periodTag = solutionInfo.PeriodTag(loopCaseIds[solnCaseIdx][1], loopCaseIds[solnCaseIdx][0], j);
                                    if (String.IsNullOrEmpty(periodTag))
                                        isValid = false;
                                }
                                if (isValid)
                                {
                                    tableCell = tableRow.AddCell();
                                    tableCell.Align = CellAlignment.AlignRight;
                                    tableCell.DecimalPoint = nfiForSubtotalColumn.NumberDecimalDigits;
                                    tableCell.Text = string.Empty;
                                    // Simple Excel reports get the number as Value; other reports
                                    // get text formatted with three decimals.
                                    if (isSimpleExcelReport)
                                    {
                                        tableCell.Value = columnSum[(j * colDataLength) + idx];
                                    }
                                    else
                                    {
                                        tableCell.Text = columnSum[(j * colDataLength) + idx].ToString("N", nfiForSubtotalColumn);
                                    }
                                }
                                ++solnCaseIdx;
                            }
                        }
                        // A blank row follows each subtotal, and the sums are cleared so the next
                        // group starts from zero.
                        AddEmptyRow(ref tableData);
                        Array.Clear(columnSum, 0, columnSum.Length);

                    }//end add totals


                    //Add rows for current grptag and streamtag
                    isFirstRow = false;
                    // The group's tag and description are saved before the duplicate check, so the
                    // next subtotal row carries this group's labels.
                    lastGrpDescripion = row.IsNull("GroupDescription") ? "" : row["GroupDescription"].ToString();
                    lastSubtotalName = grpTag;
                    if (addedRowNames.Contains(streamTag))
                    {
                        // Later period or case rows of a stream already handled add nothing new,
                        // because their values were already fetched by the Select lookups.
                        continue;
                    }
                    else
                    {
                        // The tag is recorded before the zero checks, so a stream skipped by them
                        // is not checked again within this group.
                        addedRowNames.Add(streamTag);
                        #region Arbitrage-Check Exclusion
                        // Skips the stream when no row of its whole group has an activity outside
                        // ±1e-6.
                        if (zeroPS > 0)
                        {
                            StringBuilder zeroStrBuilder = new StringBuilder("(groupTag = '" + grpTagFilter + "')")
                                .Append(" AND ((Activity > 1e-6) OR (Activity < -1e-6))");

                            DataRow[] zeroPSRecords = dataTable.Select(zeroStrBuilder.ToString());
                            if (zeroPSRecords.Length == 0) continue;
                        }
                        #endregion Arbitrage
                        #region Arbitrage-Check Exclusion
                        // Skips the stream when none of its own rows in this group, across all
                        // periods and cases, has an activity outside ±1e-6.
                        if (zeroPS > 0)
                        {
                            StringBuilder zeroStrBuilder = new StringBuilder("(groupTag = '" + grpTagFilter + "')")
                                .Append(" AND (Tag = '" + streamTagFilter + "')")
                                .Append(" AND ((Activity > 1e-6) OR (Activity < -1e-6))");

                            DataRow[] zeroPSRecords = dataTable.Select(zeroStrBuilder.ToString());
                            if (zeroPSRecords.Length == 0) continue;
                        }
                        #endregion Arbitrage

                        tableRow = tableData.AddRow();
                        tableCell = tableRow.AddCell();
                        tableCell.Bold = true;
                        tableCell.Align = CellAlignment.AlignLeft;
                        tableCell.Text = streamTag;     //stream name

                        tableCell = tableRow.AddCell();
                        tableCell.Bold = true;
                        tableCell.Align = CellAlignment.AlignLeft;
                        tableCell.Text = row.IsNull("Description") ? "" : row["Description"].ToString();     //Description

                        // Adds the same blank sub total facility cell as the subtotal rows,
                        // keeping the columns aligned.
                        if ((isSimpleExcelReport) && solutionInfo.IsGlobal(solutionID, global_model_id))
                        {
                            tableRow.AddCell();         //column for sub total facility
                        }
                        //add a column per case
                        for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                        {
                            // Uses the same column walk as the subtotal rows, so each value is
                            // added to the columnSum slot its subtotal later reads.
                            CurrentSolutionIdx = 0;
                            int solnCaseIdx = 0;
                            solutionInfo = solutionInfoList[CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            loopCaseIds = solutionInfo.GetSolnCaseIds();
                            for (int idx = 0; idx < colDataLength; ++idx)
                            {
                                if ((solnCaseIdx) >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                                {
                                    solnCaseIdx = 0;
                                    solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                    solutionID = solutionInfo.SolutionID;
                                    loopCaseIds = solutionInfo.GetSolnCaseIds();
                                }

                                bool isValid = true;
                                if (isPeriodic)
                                {
                                    String periodTag = solutionInfo.PeriodTag(loopCaseIds[solnCaseIdx][1], loopCaseIds[solnCaseIdx][0], j);
                                    if (String.IsNullOrEmpty(periodTag))
                                        isValid = false;
                                }
                                if (isValid)
                                {
                                    double activityValue = 0;
                                    // The cell is appended before the lookup. A missing row, or a
                                    // null or unparseable activity, therefore leaves a blank cell
                                    // and adds nothing to the sums.
                                    tableCell = tableRow.AddCell();
                                    tableCell.Align = CellAlignment.AlignRight;
                                    tableCell.DecimalPoint = nfiForSubtotalColumn.NumberDecimalDigits;
                                    tableCell.Text = string.Empty;



                                    // Selects this stream's row for the current group, case,
                                    // solution and period; the PeriodID is looked up from
                                    // solutionInfo for period index j.
                                    StringBuilder strBuilder = new StringBuilder("(groupTag = '" + grpTagFilter + "')")
                                        .Append(string.Format(" AND (CaseID    = {0})", loopCaseIds[solnCaseIdx][0]))
                                        .Append(string.Format(" AND SolutionID = {0}", loopCaseIds[solnCaseIdx][1]))
                                        .Append(" AND (Tag       = '" + streamTagFilter + "')")
                                        .Append(string.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(loopCaseIds[solnCaseIdx][1], loopCaseIds[solnCaseIdx][0], j)));

                                    DataRow[] secondRows = dataTable.Select(strBuilder.ToString());

                                    // Only the first matching row is used. The value is read from
                                    // ActivityColumnName, whereas the zero checks above filter on
                                    // the Activity column.
                                    if ((secondRows.Length > 0) && (!secondRows[0].IsNull(activityColumn)))
                                    {
                                        string activityString = secondRows[0][activityColumn].ToString();
                                        if (Double.TryParse(activityString, out activityValue))
                                        {
                                            // For multi-period plant models with
                                            // CaseComparisonType 0, non-cost values are multiplied
                                            // by the period's days; activity 10 in a 30-day period
                                            // shows as 300. Days at or below zero count as 1.
                                            if ((modelType == ModelType.MultiPeriodPlant) && (solutionInfo.CaseComparisonType == 0) && !isCost)
                                            {
                                                double days = solutionInfo.PeriodDays(loopCaseIds[solnCaseIdx][1], loopCaseIds[solnCaseIdx][0], j);
                                                if (days <= 0)
                                                    days = 1;
                                                activityValue *= days;
                                            }
                                            // The scaled value is the one added to the subtotal.
                                            columnSum[(j * colDataLength) + idx] += activityValue;  //to update totals Footer

                                            if (isSimpleExcelReport)
                                            {
                                                tableCell.Value = activityValue;
                                            }
                                            else
                                            {
                                                tableCell.Text = activityValue.ToString("N", nfiForSubtotalColumn);;    // input into table and give apt.re decimal to display
                                            }
                                        }
                                    }
                                }
                                ++solnCaseIdx;
                            }
                        }

                    }// end of adding rows
                }//end of scanning
                
                //add last totals - footer
                tableRow = tableData.AddRow();
                // After the last row, the final group's subtotal is written. This also happens
                // when the table has no rows, giving a row with empty labels and zero sums.
                tableCell = tableRow.AddCell();
                tableCell.Bold = true;
                tableCell.Align = CellAlignment.AlignLeft ;
                tableCell.Text = lastSubtotalName;

                tableCell = tableRow.AddCell();
                tableCell.Bold = true;
                tableCell.Align = CellAlignment.AlignLeft;
                tableCell.Text = lastGrpDescripion;

                if ((isSimpleExcelReport) && solutionInfo.IsGlobal(solutionID, global_model_id))
                {
                    tableRow.AddCell();         //column for sub total facility
                }

                //add data
                for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                {
                    // Uses the same column walk and slot index as above, reading the sums left by
                    // the last group.
                    CurrentSolutionIdx = 0;
                    int solnCaseIdx = 0;
                    solutionInfo = solutionInfoList[CurrentSolutionIdx];
                    solutionID = solutionInfo.SolutionID;
                    loopCaseIds = solutionInfo.GetSolnCaseIds();
                    for (int idx = 0; idx < colDataLength; ++idx)
                    {
                        if ((solnCaseIdx) >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                        {
                            solnCaseIdx = 0;
                            solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            loopCaseIds = solutionInfo.GetSolnCaseIds();
                        }


                        bool isValid = true;
                        if (isPeriodic)
                        {
                            String periodTag = solutionInfo.PeriodTag(loopCaseIds[solnCaseIdx][1], loopCaseIds[solnCaseIdx][0], j);   
                            if (String.IsNullOrEmpty(periodTag))
                                isValid = false;
                        }
                        if (isValid)
                        {
                            tableCell = tableRow.AddCell();
                            tableCell.Align = CellAlignment.AlignRight;
                            tableCell.DecimalPoint = nfiForSubtotalColumn.NumberDecimalDigits;
                            tableCell.Text = string.Empty;
                            if (isSimpleExcelReport)
                            {
                                tableCell.Value = columnSum[(j * colDataLength) + idx];
                            }
                            else
                            {
                                tableCell.Text = columnSum[(j * colDataLength) + idx].ToString("N", nfiForSubtotalColumn);
                            }
                        }
                        ++solnCaseIdx;
                    }
                }
            }

        }

        /// <summary>
        /// Every name gets the same SQL. It returns the GroupTag, GroupDescription, Tag,
        /// Description, Activity, CaseID, SolutionID and PeriodID columns that PopulateTableData
        /// filters and reads.
        /// </summary>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder query = new StringBuilder(string.Empty);
            query.Append("SELECT  ");
            query.Append("PrPurchase.SolutionID as SolutionID,  ");
            query.Append("PrPurchase.CaseID as CaseID,    ");
            query.Append("PrPurchase.NodeID as NodeID,   ");
            query.Append("PrPurchase.PeriodID as PeriodID,   ");
            query.Append("PrStream.ReportTag as Tag,  ");
            query.Append("PrStream.Description as Description,  ");
            query.Append("PrPurchase.Activity as Activity,  ");
            query.Append("PrPurchase.ReportGroup, ");
            query.Append("PrPurchase.ReportOrder, ");
            query.Append("PrGroupPurchase.GroupID as GroupID, ");
            query.Append("PrGroup.Tag as GroupTag, ");
            query.Append("PrGroup.ReportTag, ");
            query.Append("PrGroup.Description as GroupDescription ");
            query.Append("\nFROM ");
            // PrGroupMember links each purchase stream to a group, and the inner join to
            // PrGroupPurchase keeps only groups that have a matching row there.
            query.Append("PrPurchase, PrStream, PrGroupPurchase, PrGroup, PrGroupMember ");
            query.Append("\nWHERE  ");
            query.Append("PrPurchase.SolutionID=PrStream.SolutionID  ");
            query.Append("AND PrPurchase.CaseID=PrStream.CaseID ");
            query.Append("AND PrPurchase.NodeID=PrStream.NodeID AND PrPurchase.StreamID=PrStream.StreamID ");
            query.Append("AND PrPurchase.SolutionID=PrGroupMember.SolutionID  ");
            query.Append("AND PrPurchase.CaseID=PrGroupMember.CaseID  ");
            query.Append("AND PrPurchase.NodeID=PrGroupMember.MemberNodeID  ");
            query.Append("AND PrPurchase.StreamID=PrGroupMember.MemberID  ");
            query.Append("AND PrGroupMember.SolutionID=PrGroup.SolutionID  ");
            query.Append("AND PrGroupMember.CaseID=PrGroup.CaseID  ");
            query.Append("AND PrGroupMember.GroupNodeID=PrGroup.NodeID  ");
            query.Append("AND PrGroupMember.GroupID=PrGroup.GroupID  ");
            query.Append("AND PrGroupPurchase.SolutionID=PrGroup.SolutionID  ");
            query.Append("AND PrGroupPurchase.CaseID=PrGroup.CaseID  ");
            query.Append("AND PrGroupPurchase.NodeID=PrGroup.NodeID  ");
            query.Append("AND PrGroupPurchase.GroupID=PrGroup.GroupID  ");
            // With several solutions, SolnCaseClause filters solutions and cases. Otherwise
            // SolutionID is a positional '?' parameter to be bound when the query runs.
            if (solutionInfo.IsMultipleSolution)
            {
                query.Append(" AND ");
                query.Append(SolnCaseClause("PrPurchase", "PrPurchase"));
            }
            else
            {
                query.Append("AND PrPurchase.SolutionID=?    ");
                query.Append("AND PrPurchase.CaseID in " + CaseIdClausePart(solutionID));
            }
            // Only purchases on the solution's global model node are returned; the node ID is
            // written directly into the SQL text.
            query.Append("AND PrPurchase.NodeID = " + solutionInfo.GetGlobalModelID(solutionID) + " ");
            // Grouping also covers StreamID and the stream's Tag, so rows that differ only in
            // those columns stay separate.
            query.Append("\nGROUP BY  PrPurchase.SolutionID,    ");
            query.Append("PrPurchase.PeriodID,    ");
            query.Append("PrPurchase.CaseID,    ");
            query.Append("PrPurchase.NodeID,   ");
            query.Append("PrPurchase.StreamID,  ");
            query.Append("PrPurchase.Activity,    ");
            query.Append("PrPurchase.ReportGroup,  ");
            query.Append("PrStream.ReportTag,  ");
            query.Append("PrStream.Tag,   ");
            query.Append("PrStream.Description,  ");
            query.Append("PrPurchase.ReportOrder,  ");
            query.Append("PrGroupPurchase.GroupID, ");
            query.Append("PrGroup.Tag, ");
            query.Append("PrGroup.ReportTag, ");
            query.Append("PrGroup.Description ");
            // This order decides when PopulateTableData sees a GroupTag change, so rows of one
            // group that are not adjacent here produce separate subtotal rows.
            query.Append("\nORDER BY  ");
            query.Append("PrPurchase.ReportGroup,    ");
            query.Append("PrPurchase.ReportOrder,   ");
            query.Append("PrPurchase.PeriodID,  ");
            query.Append("PrPurchase.CaseID   ");

            string m = "[" + GetType().Name + "." + MethodBase.GetCurrentMethod().Name + "]" +
                            (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";
            String strQuery = query.ToString();

            return strQuery;
        }
    }
}
