/*
 * Supplies the product sales comparison data. The constructor sets base-class options for this
 * section, and GetQueryString returns SQL listing each sale's description, activity and price per
 * period and case, using the stream's report tag as its tag. No PopulateTableData override is
 * given here, so the inherited one builds the table.
 */
using System.Collections.Generic;
using System.Text;


namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Report data for product sales
    /// </summary>
    class CCProductSales : CaseComparisonDataSrcCommon
    {

        public CCProductSales(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs)
        {
            IsZeroPSAllowedForSection = true;
            // CostPriceColumnName must match the Price alias returned by GetQueryString.
            CostPriceColumnName = "Price";
        }

        /// <summary>
        /// Function override in order to provide data to the PimsReport.GetTableData() function while it is filling data table
        /// </summary>
        /// <param name="queryName">PimsReport query name</param>
        /// <returns>Query string for a given queryName parameter</returns>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder sb = new StringBuilder(string.Empty);

            sb.Append("SELECT ");
            sb.Append("PrSale.SolutionID as SolutionID, ");
            sb.Append("PrSale.NodeID as NodeID, ");
            sb.Append("PrSale.PeriodID as PeriodID, ");
            sb.Append("PrSale.CaseID as CaseID,  ");
            sb.Append("PrStream.ReportTag as Tag, ");
            sb.Append("PrSale.Description as Description, ");
            sb.Append("PrSale.Activity as Activity, ");
            sb.Append("PrSale.Price as Price,");
            sb.Append("PrSale.ReportGroup,");
            sb.Append("PrSale.ReportOrder ");
            sb.Append("\nFROM PrSale, PrStream ");
            sb.Append("\nWHERE ");
            // Each sale is joined to its stream on solution, case, node and stream so that the
            // stream's ReportTag can serve as Tag.
            sb.Append("PrSale.SolutionID=PrStream.SolutionID ");
            sb.Append("AND PrSale.CaseID=PrStream.CaseID ");
            sb.Append("AND PrSale.NodeID=PrStream.NodeID ");
            sb.Append("AND PrSale.StreamID=PrStream.StreamID ");
            // With several solutions, the base class's combined solution and case clause is used.
            // Otherwise the solution ID is a positional ? parameter and the case list comes from
            // CaseIdClausePart.
            if (this.solutionInfo.IsMultipleSolution)
            {
                sb.Append(" AND ");
                sb.Append(SolnCaseClause("PrSale", "PrSale"));
            }
            else
            {
                sb.Append("AND PrSale.SolutionID=? ");
                sb.Append("AND PrSale.CaseID in " + CaseIdClausePart(solutionID) + " ");
            }

            sb.Append("\nGROUP BY   ");
            sb.Append("PrSale.SolutionID, ");
            sb.Append("PrSale.NodeID, ");
            sb.Append("PrSale.PeriodID, ");
            sb.Append("PrSale.CaseID,  ");
            sb.Append("PrStream.ReportTag, ");
            sb.Append("PrSale.Description, ");
            sb.Append("PrSale.Activity, ");
            sb.Append("PrSale.Price,");
            sb.Append("PrSale.ReportGroup,");
            sb.Append("PrSale.ReportOrder ");
            // Rows are sorted by ReportGroup and then ReportOrder, with period and case last, so
            // all periods and cases of one sale line sit next to each other.
            sb.Append("\nORDER BY  ");
            sb.Append("PrSale.ReportGroup, ");
            sb.Append("PrSale.ReportOrder, ");
            sb.Append("PrSale.PeriodID, PrSale.CaseID");

            string Msg = "[" + this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "]" +
                            (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";

            return sb.ToString();
        }
    }
}
