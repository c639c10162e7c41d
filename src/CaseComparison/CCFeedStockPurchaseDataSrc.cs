/*
 * Builds the SQL for the case comparison feedstock purchase section. Each purchase row is joined
 * to its stream on solution, case, node and stream IDs, so the stream's report tag comes back as
 * Tag. The description is taken from PrPurchase. The constructor turns on
 * IsZeroPSAllowedForSection, and GetQueryString chooses between a multi-solution filter and a
 * single-solution filter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace PimsReporting.CaseComparison
{
    // CC Feedstock Purchases
    internal class CCFeedStockPurchaseDataSrc : CaseComparisonDataSrcCommon
    {
        public CCFeedStockPurchaseDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs) 
        {
            // Sets IsZeroPSAllowedForSection for every instance, as the two global purchase
            // sources also do.
            IsZeroPSAllowedForSection = true;
        }


        /// <summary>
        /// queryName only feeds a diagnostic string, so every name gets the same SQL.
        /// </summary>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder query = new StringBuilder(string.Empty);
            query.Append("SELECT ");
            query.Append("PrPurchase.SolutionID as SolutionID, ");
            query.Append("PrPurchase.NodeID as NodeID,  ");
            query.Append("PrPurchase.PeriodID as PeriodID,  ");
            query.Append("PrPurchase.CaseID as CaseID,   ");
            query.Append("PrStream.ReportTag as Tag ,  ");
            query.Append("PrPurchase.Description as Description,  ");
            query.Append("PrPurchase.Activity as Activity,  ");
            query.Append("PrPurchase.Cost as Cost,   ");
            query.Append("PrPurchase.ReportGroup as ReportGroup,  ");
            query.Append("PrPurchase.ReportOrder as ReportOrder  ");
			// The \n before each clause only breaks the text into lines; the trailing spaces on
			// each fragment are what keep tokens apart.
			query.Append("\nFROM PrPurchase, PrStream ");
			query.Append("\nWHERE PrPurchase.SolutionID=PrStream.SolutionID   ");
            query.Append("AND PrPurchase.CaseID=PrStream.CaseID  ");
			query.Append("AND PrPurchase.NodeID=PrStream.NodeID   ");
			query.Append("AND PrPurchase.StreamID=PrStream.StreamID   ");
            // With several solutions, SolnCaseClause supplies the solution and case filter.
            // Otherwise SolutionID is a positional '?' parameter that the executing code must
            // bind, and the case list comes from CaseIdClausePart.
            if (solutionInfo.IsMultipleSolution) 
            {
                query.Append(" AND ");
                query.Append(SolnCaseClause("PrPurchase", "PrPurchase"));
            }
            else
            {
                query.Append("AND PrPurchase.SolutionID=?   ");
				query.Append("AND PrPurchase.CaseID in " + CaseIdClausePart(solutionID));
            }
			// Grouping on every selected column collapses identical result rows into one.
			query.Append("\nGROUP BY  PrPurchase.SolutionID,   ");
			query.Append("PrPurchase.PeriodID,   ");
			query.Append("PrPurchase.CaseID,   ");
			query.Append("PrPurchase.NodeID,  ");
			query.Append("PrPurchase.Activity,   ");
			query.Append("PrPurchase.Cost, ");
			query.Append("PrPurchase.ReportGroup, ");
			query.Append("PrPurchase.ReportOrder, ");
			query.Append("PrStream.ReportTag,  ");
            query.Append("PrPurchase.Description ");
			// Rows sharing a report group and order are then sorted by period and case, so each
			// purchase's periods and cases arrive together.
			query.Append("\nORDER BY PrPurchase.ReportGroup,   ");
			query.Append("PrPurchase.ReportOrder, ");
			query.Append("PrPurchase.PeriodID, PrPurchase.CaseID  ");

            string m = "[" + GetType().Name + "." + MethodBase.GetCurrentMethod().Name + "]" +
                            (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";
            String strQuery = query.ToString();

            return strQuery;
        }
    }
}
