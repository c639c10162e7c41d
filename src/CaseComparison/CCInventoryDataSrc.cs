/*
 * Builds the case comparison queries for inventory. The query name decides whether the opening,
 * closing or target inventory is returned as Activity, alongside each stream's report tag,
 * description and report order. Inventory rows are joined to streams on solution, case, node and
 * stream IDs. They are then filtered to the selected solutions and cases, either through
 * SolnCaseClause or through a positional SolutionID parameter plus a case list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace PimsReporting.CaseComparison
{
    internal class CCInventoryDataSrc : CaseComparisonDataSrcCommon
    {
        /// <summary>
        /// Unlike the purchase sources, this constructor leaves IsZeroPSAllowedForSection at the
        /// base class default.
        /// </summary>
        public CCInventoryDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs) {}


        protected override string GetQueryString(string queryName)
        {
            StringBuilder query = new StringBuilder(string.Empty);
            string sqlActivityField = string.Empty;
            string sqlActivityGroupField = string.Empty;

            #region Specific Queries

            // Names are matched exactly and case-sensitively. Any other name leaves both fragments
            // empty, so the query then has no Activity column and no matching GROUP BY term.
            if (queryName == "Opening")
            {
                // Each fragment ends in a comma because ReportOrder is appended straight after it,
                // in both the SELECT and the GROUP BY.
                sqlActivityField = "PrInventory.Opening as Activity,  ";
                sqlActivityGroupField = "PrInventory.Opening,  ";
            }
            else if (queryName == "Closing")
            {
                sqlActivityField = "PrInventory.Closing as Activity,  ";
                sqlActivityGroupField = "PrInventory.Closing,  ";
            }
            else if (queryName == "Target")
            {
                sqlActivityField = "PrInventory.Target as Activity,  ";
                sqlActivityGroupField = "PrInventory.Target,  ";
            }

            #endregion

            query.Append("SELECT ");
            query.Append("PrInventory.SolutionID as SolutionID,  ");
            query.Append("PrInventory.NodeID as NodeID, ");
            query.Append("PrInventory.PeriodID as PeriodID, ");
            query.Append("PrInventory.CaseID as CaseID,  ");
            query.Append("PrStream.ReportTag as Tag, ");
            query.Append("PrStream.Description as Description, ");
            // The chosen inventory column is aliased as Activity, so the three query names share
            // one column name in their results.
            query.Append(sqlActivityField);
            query.Append("PrInventory.ReportOrder as ReportOrder");
            query.Append("\nFROM ");
            query.Append("PrInventory, PrStream ");
            query.Append("\nWHERE  ");
            query.Append("PrInventory.SolutionID=PrStream.SolutionID  ");
            query.Append("AND PrInventory.CaseID=PrStream.CaseID  ");
            query.Append("AND PrInventory.NodeID=PrStream.NodeID  ");
            query.Append("AND PrInventory.StreamID=PrStream.StreamID  ");

            // With several solutions, SolnCaseClause supplies the filter; otherwise SolutionID is
            // a '?' parameter to bind, and cases come from CaseIdClausePart.
            if (solutionInfo.IsMultipleSolution)
            {
                query.Append(" AND ");
                query.Append(SolnCaseClause("PrInventory", "PrInventory"));
            }
            else 
            {
                query.Append("AND PrInventory.SolutionID=?  ");
                query.Append("AND PrInventory.CaseID in " + CaseIdClausePart(solutionID));
            }
            // Grouping on all selected columns collapses identical result rows into one.
            query.Append("\nGROUP BY ");
            query.Append("PrInventory.SolutionID,  ");
            query.Append("PrInventory.NodeID, ");
            query.Append("PrInventory.PeriodID, ");
            query.Append("PrInventory.CaseID, ");
            query.Append("PrStream.ReportTag, ");
            query.Append("PrStream.Description, ");
            query.Append(sqlActivityGroupField);
            query.Append("PrInventory.ReportOrder ");
            // Rows sharing a ReportOrder are then sorted by period and case.
            query.Append("\nORDER BY ");
            query.Append("PrInventory.ReportOrder, ");
            query.Append("PrInventory.PeriodID, PrInventory.CaseID ");

            string m = "[" + GetType().Name + "." + MethodBase.GetCurrentMethod().Name + "]" +
                            (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";
            String strQuery = query.ToString();

            return strQuery;
        }
    }
}
