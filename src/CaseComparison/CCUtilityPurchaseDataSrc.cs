/*
 * Supplies the SQL text for the Utility Purchases comparison report: utility purchase rows joined
 * to their utility tag and description, limited to the solutions and cases being compared. The
 * constructor sets IsZeroPSAllowedForSection, and the query's filter depends on whether the
 * solution info holds several solutions.
 */
using System.Collections.Generic;
using System.Text;

namespace PimsReporting.CaseComparison {
	/// <summary>
	/// Data source class specific to Utility Purchases report.
	/// </summary>
	class CCUtilityPurchaseDataSrc : CaseComparisonDataSrcCommon {
		public CCUtilityPurchaseDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
			: base(solutionInfos, solutionID, caseIDs) {
			IsZeroPSAllowedForSection = true;
		}

		/// <summary>
		/// The same SQL text is returned whatever queryName is passed.
		/// </summary>
		protected override string GetQueryString(string queryName) {
			StringBuilder sb = new StringBuilder(string.Empty);

			sb.Append("SELECT ");
			sb.Append("PrUtilityPurchase.SolutionID as SolutionID,  ");
			sb.Append("PrUtilityPurchase.NodeID as NodeID,  ");
			sb.Append("PrUtilityPurchase.PeriodID as PeriodID,  ");
			sb.Append("PrUtilityPurchase.CaseID as CaseID,  ");
			sb.Append("PrUtility.Tag as Tag,  ");
			sb.Append("PrUtility.Description as Description,  ");
			sb.Append("PrUtilityPurchase.Activity as Activity, ");
			sb.Append("PrUtilityPurchase.Cost as Cost,  ");
			sb.Append("PrUtilityPurchase.ReportOrder, ");
			sb.Append("PrUtilityPurchase.ReportGroup  ");

			sb.Append("\nFROM  ");
			sb.Append("PrUtilityPurchase,  ");
			sb.Append("PrUtility  ");

			sb.Append("\nWHERE  ");
			// A purchase matches its utility on solution, case and utility ID, with the purchase's
			// node matched to the utility's ModelID.
			sb.Append("PrUtilityPurchase.SolutionID=PrUtility.SolutionID  ");
			sb.Append("AND PrUtilityPurchase.CaseID=PrUtility.CaseID  ");
			sb.Append("AND PrUtilityPurchase.NodeID=PrUtility.ModelID  ");
			sb.Append("AND PrUtilityPurchase.UtilityID=PrUtility.UtilityID ");

			// Several solutions are filtered by SolnCaseClause; a single solution uses a
			// positional ? placeholder for its ID plus the case list from CaseIdClausePart.
			if (solutionInfo.IsMultipleSolution) {
				//multiple solution
				sb.Append(" AND ");
				sb.Append(SolnCaseClause("PrUtilityPurchase", "PrUtilityPurchase"));
			}
			else {
				//single solution
				sb.Append("AND PrUtilityPurchase.SolutionID=?  ");
				sb.Append("AND PrUtilityPurchase.CaseID in  " + CaseIdClausePart(solutionID));
			}

			// Grouping by every selected column with no aggregates collapses exact duplicate rows.
			sb.Append("\nGROUP BY   ");
			sb.Append("PrUtilityPurchase.SolutionID,  ");
			sb.Append("PrUtilityPurchase.NodeID,  ");
			sb.Append("PrUtilityPurchase.PeriodID,  ");
			sb.Append("PrUtilityPurchase.CaseID,  ");
			sb.Append("PrUtility.Tag,  ");
			sb.Append("PrUtility.Description,  ");
			sb.Append("PrUtilityPurchase.Activity, ");
			sb.Append("PrUtilityPurchase.Cost,  ");
			sb.Append("PrUtilityPurchase.ReportOrder, ");
			sb.Append("PrUtilityPurchase.ReportGroup  ");

			// Rows come out by report group and report order, then period, then case, so each
			// purchase's cases sit next to each other.
			sb.Append("\nORDER BY  ");
			sb.Append("PrUtilityPurchase.ReportGroup,  ");
			sb.Append("PrUtilityPurchase.ReportOrder,  ");
			sb.Append("PrUtilityPurchase.PeriodID, PrUtilityPurchase.CaseID");

			string qryHdr = string.Format("[{0}.{1}]{2}; qry: {3} ",
				this.GetType().Name,
				System.Reflection.MethodBase.GetCurrentMethod().Name,
				(solutionInfo.IsPeriodic(solutionID)) ? "PERIODIC" : "STD_PIMS",
				queryName
			);

			return sb.ToString();
		}
	}
}
