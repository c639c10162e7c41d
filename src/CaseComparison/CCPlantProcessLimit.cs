/*
 * Builds a case-comparison table of process capacity limits, with one header block per plant
 * model. GetQueryString produces the SQL, and PopulateTableData reads its result from the
 * inherited data set under the section's table name. PopulateTableData walks the result model by
 * model and writes each tag and quality pair once through AddProcessLimitRow. Pairs whose report
 * order breaks the running sequence are held back and written after the rest of their model. The
 * sequential check depends on the query's row order: model, then report order, then period, then
 * case.
 */
using System;
using System.Data;
using System.Text;

namespace PimsReporting.CaseComparison
{
    internal class CCPlantProcessLimit : CaseComparisonDataSrcCommon
    {
        public CCPlantProcessLimit(System.Collections.Generic.List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs)
        { }

        public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
        {
            // Only the first table of the list is filled; if it is missing there is nowhere to
            // write, so nothing is done.
            TableData table = tableDataList.GetTable(0);
            if (table == null)
                return;

            // The first solution supplies SolutionID and the solutionInfo that GetQueryString also
            // reads to choose its WHERE clause.
            solutionInfo = solutionInfoList[0];
            SolutionID = solutionInfo.SolutionID;
            // Each row gets a private copy of the report's number format set to three decimals, so
            // the report's own format is left unchanged; the cast requires the report to implement
            // IHasNumberFormat.
            System.Globalization.NumberFormatInfo nfiInt = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            nfiInt.NumberDecimalDigits = 3;

            TableRow row;
            TableCell cell;
            bool doHeader = true;
            string modelName = string.Empty;
            // Tag-QualityID keys already written for the current model; cleared when a new model
            // starts.
            System.Collections.Generic.List<string> keys = new System.Collections.Generic.List<string>();
            // Keys whose report order broke the sequence; they are written after the model's
            // in-sequence rows.
            System.Collections.Generic.List<string> unusedRows = new System.Collections.Generic.List<string>();
            // Models already given a header and rows, so each model is handled once even though
            // the outer loop visits every one of its rows.
            System.Collections.Generic.List<string> reportedModels = new System.Collections.Generic.List<string>();
            // Taken from the very first row processed and not reset between models, so rows of any
            // other case fail the sequential check below.
            int prevCaseID = 0;
            int prevReportOrder = 0;

            // Total number of cases across all solutions, passed to AddProcessLimitRow with every
            // row.
            int caseCount = 0;
            foreach (PimsSolutionInfo pimsSolutionInfo in solutionInfoList)
                caseCount += pimsSolutionInfo.SolutionCaseIds.Length;

            DataTable dataTable = this.dataSet.Tables[this.GetTableName(sectionName)];
            if (dataTable != null)
            {
                // Makes Select compare ModelName and Tag case-sensitively, so models whose names
                // differ only in case stay apart.
                dataTable.CaseSensitive = true;
                foreach (DataRow dr in dataTable.Rows)
                {
                    String model = dr["ModelName"].ToString();
                    if (!reportedModels.Contains(model))
                    {
                        // Gathers every row of this model; a single quote in the name is doubled
                        // so the filter literal stays valid, e.g. A'B becomes 'A''B'.
                        DataRow[] rows = dataTable.Select("ModelName = '" + model.Replace("'", "''") + "'");
                        DataTable modelSectionTable = null;
                        if (rows.Length > 0)
                        {
                            // The model's rows get their own table, which AddProcessLimitRow and
                            // the deferred lookup below search.
                            modelSectionTable = rows.CopyToDataTable();
                            foreach (DataRow aRow in modelSectionTable.Rows)
                            {
                                if (prevCaseID == 0)
                                    int.TryParse(aRow["CaseID"].ToString(), out prevCaseID);

                                int nReportOrder = 0;
                                // A missing or unparsable number becomes 0 through TryParse.
                                int.TryParse(aRow["ReportOrder"].ToString(), out nReportOrder);
                                int nReportFlag = 0;
                                int.TryParse(aRow["ReportFlag"].ToString(), out nReportFlag);
                                int nCaseID = 0;
                                int.TryParse(aRow["CaseID"].ToString(), out nCaseID);
                                // QualityID is cast directly, so the column must hold int values;
                                // a null quality counts as 0.
                                int nQualityID = aRow.IsNull("QualityID") ? 0 : (int)aRow["QualityID"];
                                string sTag = aRow.IsNull("Tag") ? "" : aRow["Tag"].ToString();
                                string sQualityTag = aRow.IsNull("QualityTag") ? "" : aRow["QualityTag"].ToString();
                                // One key per tag and quality, e.g. tag CAP1 with no quality gives
                                // CAP1-0; the query returns a row per period and case, so the same
                                // key repeats.
                                string sKey = sTag + "-" + nQualityID.ToString();

                                // Repeats of a key already written for the current model are
                                // skipped.
                                if (!(keys.Contains(sKey) && model.Equals(modelName)))
                                {
                                    if (model.Equals(modelName))
                                    {
                                        // A row is written in place only if no sequence has
                                        // started, or if its report order is exactly one above the
                                        // last written and its case is the starting case. Example:
                                        // orders 1, 2, 4, 5 write 1 and 2 here and defer 4 and 5.
                                        // Because prevReportOrder stops advancing after a gap,
                                        // every later key of the model is deferred. A deferred key
                                        // that later passes is written here and removed from the
                                        // deferred list.
                                        if (prevReportOrder == 0 || (nReportOrder == prevReportOrder + 1 && prevCaseID == nCaseID))
                                        {
                                            keys.Add(sKey);
                                            prevReportOrder = nReportOrder;
                                            if (unusedRows.Contains(sKey))
                                                unusedRows.Remove(sKey);
                                        }
                                        else
                                        {
                                            if (!unusedRows.Contains(sKey))
                                                unusedRows.Add(sKey);

                                            // A deferred row gets no output at this point.
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // First row of a new model: record the model, start the
                                        // sequence at its report order and drop the previous
                                        // model's keys.
                                        if (!reportedModels.Contains(model))
                                        {
                                            reportedModels.Add(model);
                                            prevReportOrder = nReportOrder;
                                            keys.Clear();
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                        keys.Add(sKey);
                                    }

                                    if (!model.Equals(modelName))
                                    {
                                        // A blank row separates each plant block from the one
                                        // before it; the first block gets none.
                                        if (!doHeader)
                                            AddEmptyRowTo(ref table);

                                        // Header row: the model name in bold, left-aligned,
                                        // followed by one empty cell and the empty data cells from
                                        // AddEmptyDataCellsTo.
                                        row = table.AddRow();
                                        cell = row.AddCell();
                                        cell.Bold = true;
                                        cell.Align = CellAlignment.AlignLeft;
                                        cell.Text = "AT PLANT: " + model;
                                        row.AddCell();
                                        this.AddEmptyDataCellsTo(ref row);
                                        doHeader = false;
                                    }
                                    // The branches above compare each row against modelName, so it
                                    // must be updated here before the next row.
                                    modelName = model;
                                    AddProcessLimitRow(sTag, sQualityTag, aRow.IsNull("Description") ? "" : aRow["Description"].ToString(), nReportFlag,
                                                        model, ref modelSectionTable, ref table, ref pimsReport, ref nfiInt, caseCount);
                                }
                            }
                            // The deferred keys are written after the model's in-sequence rows, in
                            // the order they were first deferred.
                            if (unusedRows.Count > 0)
                            {
                                foreach (string keyIndex in unusedRows)
                                {
                                    // The key is split at its first hyphen back into tag and
                                    // quality ID.
                                    string sTag = keyIndex.Substring(0, keyIndex.IndexOf("-"));
                                    string sQualityID = keyIndex.Substring(keyIndex.IndexOf("-") + 1);
                                    StringBuilder sb = new StringBuilder("(Tag = '");
                                    sb.Append(sTag.Replace("'", "''"));
                                    sb.Append("')");
                                    sb.Append(" AND (ModelName = '");
                                    sb.Append(modelName.Replace("'", "''"));
                                    sb.Append("')");
                                    // A key ending in 0 came from a null QualityID, so the quality
                                    // condition is left out and any row with that tag and model
                                    // matches.
                                    if (!sQualityID.Equals("0"))
                                    {
                                        sb.Append(" AND (QualityID = ");
                                        sb.Append(sQualityID);
                                        sb.Append(")");
                                    }

                                    DataRow[] rows1 = modelSectionTable.Select(sb.ToString());
                                    if (rows1.Length > 0)
                                    {
                                        // Only the first matching row supplies the quality tag,
                                        // report flag and description.
                                        string sQualityTag = rows1[0].IsNull("QualityTag") ? "" : rows1[0]["QualityTag"].ToString();
                                        int nReportFlag1 = 0;
                                        int.TryParse(rows1[0]["ReportFlag"].ToString(), out nReportFlag1);
                                        AddProcessLimitRow(sTag, sQualityTag, rows1[0].IsNull("Description") ? "" : rows1[0]["Description"].ToString(), nReportFlag1,
                                                            modelName, ref modelSectionTable, ref table, ref pimsReport, ref nfiInt, caseCount);
                                    }
                                }
                                // Cleared so the next model starts with no deferred keys.
                                unusedRows.Clear();
                            }
                        }
                    }
                }
                // Same deferred lookup as the per-model pass, but it searches the whole result
                // table and uses the last model name processed.
                if (unusedRows.Count > 0)
                {
                    foreach (string keyIndex in unusedRows)
                    {
                        string sTag = keyIndex.Substring(0, keyIndex.IndexOf("-"));
                        string sQualityID = keyIndex.Substring(keyIndex.IndexOf("-") + 1);
                        StringBuilder sb = new StringBuilder("(Tag = '" + sTag.Replace("'", "''") + "')");
                        sb.Append(" AND (ModelName = '" + modelName.Replace("'", "''") + "')");
                        if (!sQualityID.Equals("0"))
                        {
                            sb.Append(" AND (QualityID = " + sQualityID + ")");
                        }

                        DataRow[] rows1 = dataTable.Select(sb.ToString());
                        if (rows1.Length > 0)
                        {
                            string sQualityTag = rows1[0].IsNull("QualityTag") ? "" : rows1[0]["QualityTag"].ToString();
                            int nReportFlag1 = 0;
                            int.TryParse(rows1[0]["ReportFlag"].ToString(), out nReportFlag1);
                            AddProcessLimitRow(sTag, sQualityTag, rows1[0].IsNull("Description") ? "" : rows1[0]["Description"].ToString(), nReportFlag1,
                                                modelName, ref dataTable, ref table, ref pimsReport, ref nfiInt, caseCount);
                        }
                    }
                    unusedRows.Clear();
                }
            }
        }

        protected override String GetQueryString(String queryName)
        {
            StringBuilder SQLBuffer = new StringBuilder(string.Empty);
            SQLBuffer.Append("SELECT ");
            SQLBuffer.Append("pc.SolutionID as SolutionID,  ");
            SQLBuffer.Append("pc.CaseID as CaseID,   ");
            SQLBuffer.Append("pc.ModelID as ModelID,  ");
            SQLBuffer.Append("m.ModelName as ModelName,  ");
            SQLBuffer.Append("pcl.PeriodID as PeriodID,  ");
            SQLBuffer.Append("pc.Tag as Tag,  ");
            SQLBuffer.Append("pc.Description as Description,  ");
            SQLBuffer.Append("pc.QualityID as QualityID,   ");
            SQLBuffer.Append("q.ReportTag as QualityTag, ");
            SQLBuffer.Append("pc.ReportFlag, ");
            SQLBuffer.Append("pc.ReportOrder, ");
            SQLBuffer.Append("pcl.Activity as Activity ");
            SQLBuffer.Append("\nFROM ((( ");
            // Each capacity is joined to its limit rows by solution, case, model and capacity ID;
            // the limit rows carry the period and activity.
            SQLBuffer.Append("PrProcessCapacity as pc inner join PrProcessCapacityLimit as pcl ");
            SQLBuffer.Append("on pc.SolutionID = pcl.SolutionID ");
            SQLBuffer.Append("AND pc.CaseID = pcl.CaseID ");
            SQLBuffer.Append("AND pc.ModelID = pcl.ModelID ");
            SQLBuffer.Append("AND pc.ProcessCapacityID = pcl.ProcessCapacityID) ");
            SQLBuffer.Append("inner join PrModel as m ");
            SQLBuffer.Append("on pc.SolutionID = m.SolutionID ");
            SQLBuffer.Append("AND pc.ModelID = m.ModelID) ");
            // The left outer join keeps capacities that have no quality; their QualityTag comes
            // back null, and PopulateTableData turns that into an empty string.
            SQLBuffer.Append("left outer join PrQuality as q ");
            SQLBuffer.Append("on pc.SolutionID = q.SolutionID ");
            SQLBuffer.Append("AND pc.CaseID = q.CaseID ");
            SQLBuffer.Append("AND pc.ModelID = q.ModelID ");
            SQLBuffer.Append("AND pc.QualityID = q.QualityID) ");
            SQLBuffer.Append("WHERE ");
            if (solutionInfo.IsMultipleSolution)
            {
                SQLBuffer.Append(SolnCaseClause("pc", "pc"));
            }
            else
            { //single or multiple case
                // The ? is a positional OLE DB parameter that has to be supplied with the solution
                // ID when the query runs.
                SQLBuffer.Append(" pc.SolutionID = ?    ");
                SQLBuffer.Append("AND pc.CaseID in " + CaseIdClausePart(solutionID));
            }

            // Grouping by every selected column collapses identical rows, as DISTINCT would.
            SQLBuffer.Append("\nGROUP BY  pc.SolutionID,    ");
            SQLBuffer.Append("pc.CaseID,    ");
            SQLBuffer.Append("m.ModelName,    ");
            SQLBuffer.Append("pc.ModelID,    ");
            SQLBuffer.Append("pcl.PeriodID,   ");
            SQLBuffer.Append("pc.Tag,  ");
            SQLBuffer.Append("pc.Description,  ");
            SQLBuffer.Append("pc.QualityID,   ");
            SQLBuffer.Append("q.ReportTag, ");
            SQLBuffer.Append("pc.ReportFlag, ");
            SQLBuffer.Append("pc.ReportOrder, ");
            SQLBuffer.Append("pcl.Activity ");
            // PopulateTableData relies on this order: a model's rows arrive together with report
            // order ascending, and the period and case repeats of one tag sit next to each other.
            SQLBuffer.Append("\nORDER BY pc.ModelID, pc.ReportOrder, pcl.PeriodID, pc.CaseID  ");

            return SQLBuffer.ToString();
        }
    }
}
