/*
 * Builds the case comparison query for purchases. Purchase rows are joined to their stream for its
 * report tag and description. A row is kept only when its node is a model whose type matches the
 * solution's model type. The constructor turns on IsZeroPSAllowedForSection, and GetQueryString
 * chooses between the multi-solution and single-solution filters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace PimsReporting.CaseComparison
{
    internal class CCGlobalPurchases : CaseComparisonDataSrcCommon
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="solutionID"></param>
        /// <param name="caseIDs"></param>
        public CCGlobalPurchases(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs)
        {
            IsZeroPSAllowedForSection = true;
        }


        /// <summary>
        /// queryName only feeds a diagnostic string. Unlike the feedstock query, StreamID is also
        /// selected.
        /// </summary>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder query = new StringBuilder(string.Empty);
			// The solution's model type is written into the SQL as its integer value.
			int modelTypeId = (int)solutionInfo.GetModelType(solutionID);
            query.Append("SELECT  ");
            query.Append("PrPurchase.SolutionID as SolutionID,  ");
            query.Append("PrPurchase.NodeID as NodeID,   ");
            query.Append("PrPurchase.PeriodID as PeriodID,   ");
            query.Append("PrPurchase.CaseID as CaseID,    ");
            query.Append("PrStream.ReportTag as Tag ,   ");
            query.Append("PrStream.Description as Description,  ");
            query.Append("PrPurchase.Activity as Activity,   ");
            query.Append("PrPurchase.StreamID as StreamID,  ");
            query.Append("PrPurchase.Cost as Cost,    ");
            query.Append("PrPurchase.ReportGroup as ReportGroup,   ");
            query.Append("PrPurchase.ReportOrder as ReportOrder   ");
			query.Append("\nFROM PrPurchase, PrStream, PrModel  ");
			query.Append("\nWHERE PrPurchase.SolutionID=PrStream.SolutionID   ");
			query.Append("AND PrPurchase.CaseID=PrStream.CaseID  ");
			query.Append("AND PrPurchase.NodeID=PrStream.NodeID    ");
			query.Append("AND PrPurchase.StreamID=PrStream.StreamID   ");
            // With several solutions, SolnCaseClause supplies the filter; otherwise SolutionID is
            // a positional '?' parameter and the case list comes from CaseIdClausePart.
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
			// The PrModel join matches NodeID to a model ID in the same solution and filters on
			// model type. Purchases on nodes of any other model type are left out.
			query.Append("AND PrModel.SolutionID = PrPurchase.SolutionID ");
			query.Append(string.Format("AND PrModel.ModelTypeID = {0}  ", modelTypeId));
			query.Append("AND PrModel.ModelID = PrPurchase.NodeID ");
			// Grouping includes StreamID, so two streams that share a report tag remain separate
			// rows.
			query.Append("\nGROUP BY  PrPurchase.SolutionID,    ");
			query.Append("PrPurchase.PeriodID,    ");
			query.Append("PrPurchase.CaseID,    ");
			query.Append("PrPurchase.NodeID,   ");
			query.Append("PrPurchase.StreamID,  ");
			query.Append("PrPurchase.Activity,    ");
			query.Append("PrPurchase.Cost,  ");
			query.Append("PrPurchase.ReportGroup,  ");
			query.Append("PrStream.Description,  ");
			query.Append("PrPurchase.ReportOrder ,  ");
			query.Append("PrStream.ReportTag   ");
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
