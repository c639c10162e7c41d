/*
 * Builds the Plant Capacities comparison table. GetQueryString supplies SQL that returns capacity
 * limits for the solution's non-global models, ordered by model, report order, period and case.
 * PopulateTableData then walks the filled data table one model at a time. For each model it writes
 * an "AT PLANT:" header row and then one row per capacity tag through AddCapacityRow. Tags are
 * taken in report-order sequence, and any tag whose report order breaks the sequence is held back
 * until the end of that model's block. Both methods use the shared solutionInfo field, which
 * PopulateTableData resets to the first solution in the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;


namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Report data for Plant Capacities
    /// </summary>
    class CCPlantCapacities : CaseComparisonDataSrcCommon
    {

        public CCPlantCapacities(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs)
        {
        }

        /// <summary>
        /// For plant capacities, this function will populate data table in order to generate tables on
        /// Plant Capacities page.
        /// </summary>
        /// <param name="pimsReport">PimsReport object</param>
        /// <param name="sectionName">section(page) name</param>
        /// <param name="tableDataList">Table list object that will be updated with table data</param>
        public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
        {
            // Only the first table in the list is filled; if it is missing, nothing is written.
            TableData td = tableDataList.GetTable(0);
            if (td == null)
                return;

            // From here on, the shared solutionInfo field and SolutionID refer to the first
            // solution in the list, even when several solutions are compared.
            solutionInfo = solutionInfoList[0];
            SolutionID = solutionInfo.SolutionID;

            // The format is cloned so that setting three decimal places leaves the report's own
            // number format unchanged; only nf is passed on to the row builder.
            NumberFormatInfo nf = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            nf.NumberDecimalDigits = 3;
            NumberFormatInfo nfPct = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            nfPct.NumberDecimalDigits = 3;

            TableRow tr;
            TableCell tc;

            bool bFirstModel = true;
            string modelName = string.Empty;
            string tag = string.Empty;
            List<string> distinctTags = new List<string>();
            List<string> ignoredTags = new List<string>();
            List<string> distinctModels = new List<string>();

            int lastCaseID = 0;
            int lastReportOrder = 0;
            // numCases totals the case IDs of every solution in the list (two solutions with 3 and
            // 2 cases give 5) and is handed to every AddCapacityRow call.
            int numCases = 0;
            foreach (PimsSolutionInfo info in solutionInfoList)
            {
                numCases += info.SolutionCaseIds.Length;
            }

            DataTable dt = this.dataSet.Tables[GetTableName(sectionName)];
            if (dt != null)
            {
                // Makes the Select filters below compare ModelName and Tag with exact letter case,
                // so names that differ only in case are treated as different.
                dt.CaseSensitive = true;
                foreach (DataRow dr in dt.Rows)
                {
                    string modelnm = dr["ModelName"].ToString();
                    // Only the first row seen for a model triggers work, because all of that
                    // model's rows are processed together. Later rows of the same model in dt are
                    // skipped once it is in distinctModels.
                    if (!distinctModels.Contains(modelnm))
                    {
                        // Single quotes in the name are doubled so that it stays a valid string
                        // literal inside the filter expression.
                        DataRow[] filtRows = dt.Select("ModelName = '" + modelnm.Replace("'", "''") + "'");

                        DataTable childTable = null;
                        if (filtRows.Length > 0)
                        {
                            // The copy holds only this model's rows, and it is what AddCapacityRow
                            // receives, so the row builder sees one plant at a time.
                            childTable = filtRows.CopyToDataTable();
                            foreach (DataRow childRow in childTable.Rows)
                            {
                                // lastCaseID is taken from the first row whose CaseID parses to a
                                // nonzero value and is never reset. Every later sequence check, in
                                // every model, compares against that one case.
                                if (lastCaseID == 0)
                                    int.TryParse(childRow["CaseID"].ToString(), out lastCaseID);

                                // TryParse leaves these values at 0 when a cell is null or not
                                // numeric.
                                int reportOrder = 0;
                                int.TryParse(childRow["ReportOrder"].ToString(), out reportOrder);

                                int rptflg = 0;
                                int.TryParse(childRow["ReportFlag"].ToString(), out rptflg);

                                int caseId = 0;
                                int.TryParse(childRow["CaseID"].ToString(), out caseId);

                                string currentTag = childRow["Tag"].ToString();
                                // A row is considered only if its tag has not yet been placed for
                                // this model or the row starts a new model. Further rows of a
                                // placed tag (its other periods and cases) are skipped.
                                if (!distinctTags.Contains(currentTag) || !modelnm.Equals(modelName))
                                {
                                    if (modelnm.Equals(modelName))
                                    {
                                        // A tag is placed now only if it is the first after a
                                        // reset, or if its report order is exactly one more than
                                        // the last placed tag and its case equals lastCaseID.
                                        // Example: after tag A with ReportOrder 1, a row for B
                                        // with ReportOrder 2 and that case is placed, and
                                        // lastReportOrder becomes 2. A row for C with ReportOrder
                                        // 4 fails, and since lastReportOrder stays 2, the tags
                                        // after it fail too.
                                        if ((lastReportOrder == 0) || (reportOrder == (lastReportOrder + 1) && lastCaseID == caseId))
                                        {
                                            distinctTags.Add(currentTag);
                                            lastReportOrder = reportOrder;
                                            if (ignoredTags.Contains(currentTag))
                                            {
                                                // A tag that failed on an earlier row but passes on
                                                // a later one (for example a row with the matching
                                                // case) is placed normally, so it comes off the
                                                // deferred list.
                                                ignoredTags.Remove(currentTag);
                                            }
                                        }
                                        else
                                        {
                                            // Each deferred tag is listed once; continue skips
                                            // creating its row for now.
                                            if (!ignoredTags.Contains(currentTag))
                                            {
                                                ignoredTags.Add(currentTag);
                                            }
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (distinctModels.Contains(modelnm))
                                            continue;

                                        // First row of a new model: tag tracking restarts so that
                                        // tags are checked per model, and this row's report order
                                        // becomes the start of the sequence whatever its value.
                                        distinctModels.Add(modelnm);
                                        lastReportOrder = reportOrder;
                                        distinctTags.Clear();
                                        distinctTags.Add(currentTag);
                                    }

                                    if (!modelnm.Equals(modelName))
                                    {
                                        modelName = modelnm;
                                        // A blank row separates each plant block from the previous
                                        // one, but none is written before the first block.
                                        if (!bFirstModel)
                                        {
                                            AddEmptyRowTo(ref td);
                                        }

                                        // create model header
                                        tr = td.AddRow();
                                        tc = tr.AddCell();
                                        tc.Bold = true;
                                        tc.Align = CellAlignment.AlignLeft;
                                        tc.Text = "AT PLANT: " + childRow["ModelName"].ToString();
                                        // The header row gets a second, empty cell and is then
                                        // padded with empty data cells.
                                        tc = tr.AddCell();
                                        AddEmptyDataCellsTo(ref tr);
                                        bFirstModel = false;
                                    }
                                    tag = currentTag;

                                    // create row
                                    AddCapacityRow(currentTag, childRow.IsNull("Description") ? "" : childRow["Description"].ToString(),
                                        rptflg, modelnm, ref childTable, ref td, ref pimsReport, ref nf, numCases);
                                }
                            }
                            // Deferred tags are written after this plant's in-sequence rows,
                            // inside the same block. Each uses its first row in childTable for the
                            // description and report flag. The list is then cleared so it does not
                            // carry over into the next model.
                            if (ignoredTags.Count > 0)
                            {
                                foreach (string ignTag in ignoredTags)
                                {
                                    StringBuilder sb = new StringBuilder("(Tag = '" + ignTag.Replace("'", "''") + "')");
                                    sb.Append(" AND (ModelName = '" + modelName.Replace("'", "''") + "')");
                                    DataRow[] filtRows1 = childTable.Select(sb.ToString());

                                    if (filtRows1.Length > 0)
                                    {
                                        int rptflg = 0;
                                        int.TryParse(filtRows1[0]["ReportFlag"].ToString(), out rptflg);
                                        AddCapacityRow(ignTag, filtRows1[0].IsNull("Description") ? "" : filtRows1[0]["Description"].ToString(),
                                            rptflg, modelName, ref childTable, ref td, ref pimsReport, ref nf, numCases);
                                    }
                                }
                                ignoredTags.Clear();
                            }
                        }
                    }
                }

                if (ignoredTags.Count > 0)
                {
                    foreach (string ignTag in ignoredTags)
                    {
                        StringBuilder sb = new StringBuilder("(Tag = '" + ignTag.Replace("'", "''") + "')");
                        sb.Append(" AND (ModelName = '" + modelName.Replace("'", "''") + "')");
                        DataRow[] filtRows1 = dt.Select(sb.ToString());

                        if (filtRows1.Length > 0)
                        {
                            int rptflg = 0;
                            int.TryParse(filtRows1[0]["ReportFlag"].ToString(), out rptflg);
                            AddCapacityRow(ignTag, filtRows1[0].IsNull("Description") ? "" : filtRows1[0]["Description"].ToString(),
                                rptflg, modelName, ref dt, ref td, ref pimsReport, ref nf, numCases);
                        }
                    }
                    ignoredTags.Clear();
                }

            }
        }

        /// <summary>
        /// Function override in order to provide data to the PimsReport.GetTableData() function while it is filling data table
        /// </summary>
        /// <param name="queryName">PimsReport query name</param>
        /// <returns>Query string for a given queryName parameter</returns>
        protected override string GetQueryString(string queryName)
        {
            // When the model IDs come back null, the method returns an empty string instead of
            // SQL.
            StringBuilder sb = new StringBuilder(string.Empty);

            //get the model IDs for the separated (by commas, and parenthesized) model IDs
            // This approach is taken to enable sending all of the models in a single SQL call
            int[] ids = solutionInfo.GetSolutionModelIDs(solutionID);

            if (ids != null)
            {
                // Builds a parenthesised list of the non-global model IDs so that all models fit
                // in one query. Example: with IDs 3, 7 and 9, where 7 is global, the loop yields
                // "(3,9,", Substring drops the trailing comma, and the closing parenthesis gives
                // "(3,9)".
                string modelIdList = "(";
                for (int i = 0; i < ids.Length; i++)
                {

                    // Only get local data
                    if (!solutionInfo.IsGlobal(solutionID, ids[i]))
                    {
                        modelIdList += ids[i].ToString() + ",";
                    }
                }
                modelIdList = modelIdList.Substring(0, modelIdList.Length - 1);
                modelIdList += ")";

                sb.Append("SELECT ");
                sb.Append("PrCapacityLimit.SolutionID as SolutionID,  ");
                sb.Append("PrCapacityLimit.ModelID as ModelID,   ");
                sb.Append("PrCapacityLimit.CaseID as CaseID,  ");
                sb.Append("PrCapacityLimit.CapacityID as CapacityID,  ");
                sb.Append("PrCapacityLimit.PeriodID as PeriodID,  ");
                sb.Append("PrCapacity.Tag as Tag ,   ");
                sb.Append("PrCapacity.Description as Description,  ");
                sb.Append("PrCapacityLimit.Activity as Activity,    ");
                sb.Append("PrCapacity.ReportOrder, ");
                sb.Append("PrCapacity.ReportFlag as ReportFlag, ");
                sb.Append("PrModel.ModelName as ModelName ");
                sb.Append("\nFROM PrCapacityLimit, PrCapacity, PrPeriod, PrModel    ");
                sb.Append("\nWHERE PrCapacityLimit.SolutionID=PrCapacity.SolutionID    ");
                sb.Append("AND PrCapacityLimit.CaseID=PrCapacity.CaseID   ");
                sb.Append("AND PrCapacityLimit.ModelID=PrCapacity.ModelID   ");
                sb.Append("AND PrCapacityLimit.CapacityID=PrCapacity.CapacityID  ");
                // PrPeriod is joined only to keep limits whose period exists, with a nonnegative
                // ID, for the same solution and case.
                sb.Append("AND PrPeriod.PeriodID >= 0  ");
                sb.Append("AND PrPeriod.SolutionID = PrCapacityLimit.SolutionID  ");
                sb.Append("AND PrPeriod.CaseID = PrCapacityLimit.CaseID  ");
                sb.Append("AND PrPeriod.PeriodID = PrCapacityLimit.PeriodID  ");
                // With several solutions, the base class builds the combined solution and case
                // filter, and the leading " AND " is added here because that clause is appended
                // bare. Otherwise the solution ID is a positional ? parameter and the case list
                // comes from CaseIdClausePart.
                if (this.solutionInfo.IsMultipleSolution)
                {
                    sb.Append(" AND ");
                    sb.Append(SolnCaseClause("PrCapacityLimit", "PrCapacityLimit"));
                }
                else
                {
                    sb.Append("AND PrCapacityLimit.SolutionID = ?    ");
                    sb.Append("AND PrCapacityLimit.CaseID in " + CaseIdClausePart(solutionID));
                }

                // Restricts rows to the local models listed above. PrModel is joined to supply the
                // ModelName that PopulateTableData groups by.
                sb.Append("AND PrCapacityLimit.ModelID in " + modelIdList + "  ");
                sb.Append("AND PrModel.ModelID = PrCapacityLimit.ModelID ");
                sb.Append("AND PrModel.SolutionID = PrCapacityLimit.SolutionID ");
                sb.Append("\nGROUP BY  PrCapacityLimit.SolutionID,    ");
                sb.Append("PrCapacityLimit.PeriodID,    ");
                sb.Append("PrCapacityLimit.CaseID,    ");
                sb.Append("PrCapacityLimit.ModelID,   ");
                sb.Append("PrModel.ModelName, ");
                sb.Append("PrCapacityLimit.CapacityID,  ");
                sb.Append("PrCapacityLimit.Activity,   ");
                sb.Append("PrCapacity.ReportOrder,  ");
                sb.Append("PrCapacity.ReportFlag,  ");
                sb.Append("PrCapacity.Description,  ");
                sb.Append("PrCapacity.Tag   ");
                // PopulateTableData's report-order sequence check relies on this order: model,
                // report order, period, case. Changing it changes which tags are deferred.
                sb.Append("\nORDER BY  ");
                sb.Append("PrCapacityLimit.ModelID, PrCapacity.ReportOrder,    ");
                sb.Append("PrCapacityLimit.PeriodID, PrCapacityLimit.CaseID  ");
            }

            string Msg = "[" + this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "]" +
                            (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";

            return sb.ToString();
        }
    }
}
