/*
 * Supplies the Process Capacity Limits comparison. GetQueryString returns SQL listing each
 * reported process capacity limit with its activity, description, report flag and report order per
 * period and case. PopulateTableData turns the filled table into one row per tag through
 * AddProcessLimitRow. Tags are written in report-order sequence as in the plant capacities report,
 * but over the whole table with no per-model blocks. Tags that break the sequence are written
 * after all the others. PopulateTableData resets the shared solutionInfo field to the first
 * solution in the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;


namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Report data for Process Capacity Limits
    /// </summary>
    class CCProcessCapLimitDataSrc : CaseComparisonDataSrcCommon
    {

        public CCProcessCapLimitDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs)
        {
        }

        /// <summary>
        /// Report query for Process Capacity Limits
        /// Note: the WHERE clause for the two tables PRQuality and PRProcessCapacity joined together in a single expression.
        /// </summary>
        /// <param name="queryName">query name</param>
        /// <returns>Query string</returns>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder sb = new StringBuilder(string.Empty);

            sb.Append("SELECT pcl.SolutionID as SolutionID, pcl.CaseID as CaseID,  pcl.PeriodID as PeriodID, pcl.ModelID as ModelID, ");
            sb.Append("pcl.Activity as Activity, ");
            // Jet connections need iif/isnull, while other providers get the standard CASE. Both
            // produce "ReportTag in Tag" when the capacity has a quality with a report tag, and
            // the plain capacity tag otherwise; for example, quality tag SUL on capacity CAP1
            // gives "SUL in CAP1".
            if (solutionInfo.PimsDataReader.ConnectString.Contains("Microsoft.Jet"))
            {
                sb.Append("iif(isnull(q.ReportTag),pc.Tag, q.ReportTag + ' in ' +  pc.Tag) as Tag,");
            }
            else
            {
                sb.Append("(CASE WHEN q.ReportTag is null THEN pc.Tag else q.ReportTag + ' in ' +  pc.Tag  END) as Tag,");
            }
            sb.Append("pc.Description as Description,  pc.ReportFlag as ReportFlag, pc.ReportOrder as ReportOrder");
            // The RIGHT JOIN keeps capacities that have no matching quality; their q.ReportTag is
            // null, so the plain tag is used.
            sb.Append("\nFROM ((PrQuality q RIGHT JOIN PrProcessCapacity pc ON q.QualityID=pc.QualityID ");
            sb.Append("AND q.ModelID=pc.ModelID  AND q.CaseID=pc.CaseID AND q.SolutionID=pc.SolutionID) ");
            sb.Append("INNER JOIN PrProcessCapacityLimit pcl ON pcl.SolutionID=pc.SolutionID ");
            sb.Append("AND pcl.CaseID=pc.CaseID AND pcl.ModelID=pc.ModelID AND pcl.ProcessCapacityID=pc.ProcessCapacityID ) ");
            sb.Append("\nWHERE ");
            if (this.solutionInfo.IsMultipleSolution)
            {
                sb.Append(SolnCaseClause("pc", "pcl"));
            }
            else
            {
                sb.Append(" pc.SolutionID=? ");
                sb.Append(" AND pcl.CaseID in " + CaseIdClausePart(solutionID));
            }
            // Capacities with ReportFlag 0 are left out of the report entirely.
            sb.Append(" AND pc.ReportFlag <> 0");
            sb.Append("\nGROUP BY pc.ReportOrder, pcl.SolutionID, pcl.ModelID, pcl.PeriodID, pcl.CaseID, ");
            // GROUP BY repeats the whole tag expression because the Tag alias cannot be used
            // there, so it must stay identical to the SELECT expression.
            if (solutionInfo.PimsDataReader.ConnectString.Contains("Microsoft.Jet"))
            {
                sb.Append("iif(isnull(q.ReportTag),pc.Tag, q.ReportTag + ' in ' +  pc.Tag),");
            }
            else
            {
                sb.Append("(CASE WHEN q.ReportTag is null THEN pc.Tag else q.ReportTag + ' in ' +  pc.Tag  END),");
            }
            sb.Append("pc.Description, pcl.Activity, pc.ReportFlag, pc.ReportOrder ");
            // The sequence check in PopulateTableData depends on this order: report order first,
            // then period and case.
            sb.Append("\nORDER BY pc.ReportOrder, pcl.PeriodID, pcl.CaseID ");

            string Msg = "[" + this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "]" +
                            (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";

            return sb.ToString();
        }

        /// <summary>
        /// For process capacity limits, this function will populate data table in order to generate tables on
        /// Process Capacity Limits page.
        /// </summary>
        /// <param name="pimsReport">PimsReport object</param>
        /// <param name="sectionName">section(page) name</param>
        /// <param name="tableDataList">Table list object that will be updated with table data</param>
        public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
        {
            TableData td = tableDataList.GetTable(0);
            if (td == null)
                return;

            solutionInfo = solutionInfoList[0];
            SolutionID = solutionInfo.SolutionID;

            // The format is cloned so the report's own format stays unchanged; only nf goes to the
            // row builder.
            NumberFormatInfo nf = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            nf.NumberDecimalDigits = 3;
            NumberFormatInfo nfPct = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            nfPct.NumberDecimalDigits = 3;

            List<string> distinctTags = new List<string>();
            List<string> ignoredTags = new List<string>();

            int lastCaseID = 0;
            int lastReportOrder = 0;
            // Total case count over all solutions in the list, passed to every AddProcessLimitRow
            // call.
            int numCases = 0;
            foreach (PimsSolutionInfo info in solutionInfoList)
            {
                numCases += info.SolutionCaseIds.Length;
            }

            DataTable dt = this.dataSet.Tables[GetTableName(sectionName)];
            if (dt != null)
            {
                // Case-sensitive so that the Tag filter below matches exact letter case.
                dt.CaseSensitive = true;
                foreach (DataRow dr in dt.Rows)
                {
                    // Set once, from the first row whose CaseID parses to a nonzero value, and
                    // kept for the whole table.
                    if (lastCaseID == 0)
                        int.TryParse(dr["CaseID"].ToString(), out lastCaseID);

                    int reportOrder = 0;
                    int.TryParse(dr["ReportOrder"].ToString(), out reportOrder);

                    int rptflg = 0;
                    int.TryParse(dr["ReportFlag"].ToString(), out rptflg);

                    int caseId = 0;
                    int.TryParse(dr["CaseID"].ToString(), out caseId);

                    string currentTag = dr["Tag"].ToString();
                    // Later rows of a tag already written (its other periods and cases) are
                    // skipped.
                    if (!distinctTags.Contains(currentTag))
                    {
                        // While lastReportOrder is 0, the first tag is accepted. After that, a tag
                        // needs a report order exactly one more than the last written one and a
                        // case equal to lastCaseID. Example: with orders 1, 2 and 5, tags 1 and 2
                        // are written and 5 is deferred, and so is every tag after it, because
                        // lastReportOrder stays 2.
                        if ((lastReportOrder == 0) || (reportOrder == (lastReportOrder + 1) && lastCaseID == caseId))
                        {
                            distinctTags.Add(currentTag);
                            lastReportOrder = reportOrder;
                            if (ignoredTags.Contains(currentTag))
                            {
                                // A tag deferred on an earlier row but accepted on a later one is
                                // written now, so it leaves the deferred list.
                                ignoredTags.Remove(currentTag);
                            }
                        }
                        else
                        {
                            if (!ignoredTags.Contains(currentTag))
                            {
                                ignoredTags.Add(currentTag);
                            }
                            continue;
                        }

                        // create row
                        AddProcessLimitRow(currentTag, null, dr.IsNull("Description") ? "" : dr["Description"].ToString(),
                            rptflg, string.Empty, ref dt, ref td, ref pimsReport, ref nf, numCases);
                    }
                }

                // Deferred tags are appended after all in-sequence rows. Each takes its
                // description and flag from its first row in dt; because the filter has no model
                // part, that can be the first matching row of any model.
                foreach (string ignTag in ignoredTags)
                {
                    StringBuilder sb = new StringBuilder("(Tag = '" + ignTag.Replace("'", "''") + "')");
                    DataRow[] filtRows1 = dt.Select(sb.ToString());

                    if (filtRows1.Length > 0)
                    {
                        int rptflg = 0;
                        int.TryParse(filtRows1[0]["ReportFlag"].ToString(), out rptflg);
                        AddProcessLimitRow(ignTag, null, filtRows1[0].IsNull("Description") ? "" : filtRows1[0]["Description"].ToString(),
                            rptflg, string.Empty, ref dt, ref td, ref pimsReport, ref nf, numCases);
                    }

                }
            }
        }

    }
}
