/*
 * Supplies the SQL text for the Utility Sales comparison report, pulling each utility sale with
 * its utility tag and description for the solutions and cases being compared. The constructor sets
 * IsZeroPSAllowedForSection and names Price as the cost/price column, which matches the Price
 * column the query selects.
 */
using System.Collections.Generic;
using System.Text;

using PimsReporting;

namespace PimsReporting.CaseComparison {
	/// <summary>
	/// data source class specific to Utility Sales report.
	/// </summary>
	class CCUtilitySales : CaseComparisonDataSrcCommon {
		public CCUtilitySales(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
			: base(solutionInfos, solutionID, caseIDs) {
			IsZeroPSAllowedForSection = true;
			CostPriceColumnName = "Price";
		}

		protected override string GetQueryString(string queryName) {
			StringBuilder sb = new StringBuilder(string.Empty);

			sb.Append("SELECT  ");
			sb.Append("PrUtilitySale.SolutionID as SolutionID, ");
			sb.Append("PrUtilitySale.NodeID as NodeID, ");
			sb.Append("PrUtilitySale.PeriodID as PeriodID,  ");
			sb.Append("PrUtilitySale.CaseID as CaseID,");
			sb.Append("PrUtility.Tag as Tag, ");
			sb.Append("PrUtility.Description as Description, ");
			sb.Append("PrUtilitySale.Activity as Activity, ");
			sb.Append(" PrUtilitySale.Price as Price, ");
			sb.Append(" PrUtilitySale.ReportGroup, ");
			sb.Append("PrUtilitySale.ReportOrder ");

			sb.Append("\nFROM PrUtilitySale, PrUtility ");

			sb.Append("\nWHERE ");
			// A sale matches its utility on solution, case and utility ID, with the sale's node
			// matched to the utility's ModelID.
			sb.Append("PrUtilitySale.SolutionID=PrUtility.SolutionID ");
			sb.Append("AND PrUtilitySale.CaseID=PrUtility.CaseID ");
			sb.Append("AND PrUtilitySale.NodeID=PrUtility.ModelID ");
			sb.Append("AND PrUtilitySale.UtilityID=PrUtility.UtilityID ");

			// Multiple solutions are filtered by SolnCaseClause; one solution binds its ID to the
			// positional ? placeholder and limits cases with CaseIdClausePart.
			if (solutionInfo.IsMultipleSolution) {
				//multiple solution
				sb.Append(" AND ");
				sb.Append(SolnCaseClause("PrUtilitySale", "PrUtilitySale"));
			}
			else {
				//single solution
				sb.Append("AND PrUtilitySale.SolutionID=? ");
				sb.Append("AND PrUtilitySale.CaseID in" + CaseIdClausePart(solutionID) + " ");
			}

			// Grouping on all selected columns without aggregates drops exact duplicate rows.
			sb.Append("\nGROUP BY   ");
			sb.Append("PrUtilitySale.SolutionID, ");
			sb.Append("PrUtilitySale.NodeID, ");
			sb.Append("PrUtilitySale.PeriodID,  ");
			sb.Append("PrUtilitySale.CaseID,");
			sb.Append("PrUtility.Tag, ");
			sb.Append("PrUtility.Description, ");
			sb.Append("PrUtilitySale.Activity, ");
			sb.Append("PrUtilitySale.Price, ");
			sb.Append("PrUtilitySale.ReportGroup,  ");
			sb.Append("PrUtilitySale.ReportOrder ");

			// Ordered by report group and report order first, then period and case, so the cases
			// of the same sale are adjacent.
			sb.Append("\nORDER BY ");
			sb.Append("PrUtilitySale.ReportGroup, PrUtilitySale.ReportOrder, ");
			sb.Append("PrUtilitySale.PeriodID, PrUtilitySale.CaseID");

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
