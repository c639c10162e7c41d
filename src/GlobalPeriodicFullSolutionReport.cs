/*
 * Lists the global sections once per view, each as a base name with a suffix such as -Rate,
 * -PeriodTotal, -DollarRate, -DollarTotal or -Expanded. It has no switches of its own. Both the
 * queries and the data source type come from GlobalFullSolutionReport, which matches only the text
 * before the first "-".
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// HTML model solution report of the global model of a periodic multi-plant solution. Its
    /// sections are those of GlobalFullSolutionReport per period, and they share its data
    /// sources and queries.
    /// </summary>
    public class GlobalPeriodicFullSolutionReport : ModelSolutionReport
    {
        public GlobalPeriodicFullSolutionReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public GlobalPeriodicFullSolutionReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "GlobalPeriodicFullSolutionReport"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The queries come from GlobalFullSolutionReport and must run before the base call
            // writes the section.
            GlobalFullSolutionReport.RunSectionQueries(sectionName, dataSource);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return GlobalFullSolutionReport.SectionDataSourceType(reportSection);
        }

        public static int SectionCount { get { return sectionList.Length; } }

        public static string GetReportSectionName(int index)
        {
            // A negative index, or one at or past the list's length, throws.
            if (index >= sectionList.Length || index < 0)
            {
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }
            return sectionList[index];
        }

        /// <summary>
        /// "ProductSales-Expanded" splits to "ProductSales", which runs PrMarket and PrSale and is
        /// served by MaterialPurchaseSaleDataSrc. GlobalBoundedVariableStatus, the two inventory
        /// sections and the two blend sections have no suffix and are matched whole.
        /// </summary>
        protected static string[] sectionList = new string[]{
            "GlobalPurchases-Rate", "GlobalPurchases-PeriodTotal", "GlobalGroupPurchases-Rate", "GlobalGroupPurchases-PeriodTotal",
            "LocalPurchases-Rate", "LocalPurchases-PeriodTotal", "LocalGroupPurchases-Rate", "LocalGroupPurchases-PeriodTotal",
            "ProductSales-Rate", "ProductSales-PeriodTotal", "FeedstockPurchases-Expanded", "ProductSales-Expanded",
            "MarketGroups-Rate", "MarketGroups-PeriodTotal", "PlantGroups-Rate", "PlantGroups-PeriodTotal",
            "InterPlantTransfers-Rate", "InterPlantTransfers-PeriodTotal",
            "GlobalEconomicSummary-DollarRate", "GlobalEconomicSummary-DollarTotal",
            "LocalEconomicSummary-DollarRate", "LocalEconomicSummary-DollarTotal",
            "PenaltyReport-DollarRate", "PenaltyReport-DollarTotal",
            "GlobalBoundedVariableStatus",
            "CapacityUtilization-Rate", "CapacityUtilization-PeriodTotal",
            "ProcessCapacity-Rate", "ProcessCapacity-PeriodTotal",
            "InventoryReport", "DepotInventoryReport",
            "PlantSpanningSpecificationBlend", "PlantPeriodSpanningSpecificationBlend"
        };
    }
}
