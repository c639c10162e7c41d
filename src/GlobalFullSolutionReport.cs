/*
 * Maps each section name to the queries it needs and to the data source type that serves it, using
 * two internal static switches. The global text and periodic reports call these switches too, so a
 * change here affects all of them. WriteSectionTables runs the section's queries on the data
 * source before the base class writes the section. The section list holds only the non-periodic
 * sections. The switches also handle FeedstockPurchases, InventoryReport, DepotInventoryReport and
 * PlantPeriodSpanningSpecificationBlend, which appear only in the periodic report's list.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// HTML model solution report of the global model of a multi-plant solution that is not
    /// periodic. Its data sources and queries serve the other global reports too.
    /// </summary>
    public class GlobalFullSolutionReport : ModelSolutionReport
    {
        public GlobalFullSolutionReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public GlobalFullSolutionReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "GlobalFullSolutionReport"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The queries run first because the base call writes the section from what they load.
            RunSectionQueries(sectionName, dataSource);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return SectionDataSourceType(reportSection);
        }

        /// <summary>
        /// The name before the first "-" is matched, so the periodic report's -Rate, -PeriodTotal,
        /// -DollarRate, -DollarTotal and -Expanded sections run the queries of their base section.
        /// </summary>
        internal static void RunSectionQueries(string sectionName, IPimsTableReportDataSrc dataSource)
        {
            // "GlobalPurchases-Rate" splits to "GlobalPurchases". A name with no "-" is matched
            // whole. An unknown name matches no case, so no query runs and no error is raised. A
            // null name throws NullReferenceException.
            switch (sectionName.Split('-')[0])
            {
                case "GlobalPurchases":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "GlobalGroupPurchases":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                // The local purchase sections share one case, and each runs all three purchase
                // queries.
                case "LocalPurchases":
                case "LocalGroupPurchases":
                    dataSource.DoQuery("PrPurchase");
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                // No section in this report's own list reaches this case. The periodic report's
                // "FeedstockPurchases-Expanded" does.
                case "FeedstockPurchases":
                    dataSource.DoQuery("PrPurchase");
                    break;
                // The market list is filled by PrMarket; the sales builders walk it.
                case "ProductSales":
                    dataSource.DoQuery("PrMarket");
                    dataSource.DoQuery("PrSale");
                    break;
                case "ProductSalesSummary":
                    dataSource.DoQuery("PrSale");
                    break;
                case "MarketGroups":
                    dataSource.DoQuery("PrMarket");
                    dataSource.DoQuery("PrGroupDemandMarket");
                    dataSource.DoQuery("MarketGroupMemberDemand");
                    dataSource.DoQuery("PrGroupSale");
                    break;
                case "PlantGroups":
                    dataSource.DoQuery("PrMarket");
                    dataSource.DoQuery("PrGroupDemandPlant");
                    dataSource.DoQuery("PlantGroupMemberDemand");
                    dataSource.DoQuery("PrGroupSale");
                    break;
                case "InterPlantTransfers":
                    dataSource.DoQuery("PrTransfer");
                    break;
                // Both economic summaries also run PrTransfer, alongside the summary and
                // fixed-cost queries.
                case "GlobalEconomicSummary":
                case "LocalEconomicSummary":
                    dataSource.DoQuery("PrEconomicSummary");
                    dataSource.DoQuery("PrFixedCost");
                    dataSource.DoQuery("PrTransfer");
                    break;
                case "PenaltyReport":
                    dataSource.DoQuery("PrPenalty");
                    dataSource.DoQuery("PrPenaltyType");
                    break;
                case "GlobalBoundedVariableStatus":
                    dataSource.DoQuery("PrBound");
                    break;
                case "CapacityUtilization":
                    dataSource.DoQuery("PrCapacityLimit");
                    break;
                case "ProcessCapacity":
                    dataSource.DoQuery("PrProcessCapacityLimit");
                    dataSource.DoQuery("PrProcessCapacity");
                    break;
                // These inventory cases, like the period-spanning blend below, are reached only
                // from the periodic report's section list.
                case "InventoryReport":
                case "DepotInventoryReport":
                    dataSource.DoQuery("PrInventory");
                    dataSource.DoQuery("PrGroupInventory");
                    break;
                case "PlantSpanningSpecificationBlend":
                    dataSource.DoQuery("PrGroupPlantSpanning");
                    dataSource.DoQuery("PrGroupInventoryQuantity");
                    break;
                case "PlantPeriodSpanningSpecificationBlend":
                    dataSource.DoQuery("PrGroupPlantPeriodSpanning");
                    dataSource.DoQuery("PrGroupInventoryQuantity");
                    break;
            }
        }

        /// <summary>
        /// Matched as in RunSectionQueries; returns null for an unknown section.
        /// </summary>
        internal static Type SectionDataSourceType(string reportSection)
        {
            // The first "-" is split off here for the same reason as in RunSectionQueries. A
            // section must be handled in both switches, or it gets queries but no data source
            // type, or a data source type but no queries.
            switch (reportSection.Split('-')[0])
            {
                case "GlobalPurchases":
                case "GlobalGroupPurchases":
                case "LocalPurchases":
                case "LocalGroupPurchases":
                case "FeedstockPurchases":
                case "ProductSales":
                case "ProductSalesSummary":
                case "MarketGroups":
                case "PlantGroups":
                    // All nine purchase and sale sections share one data source type. Which tables
                    // it fills depends on the queries RunSectionQueries chose for the section.
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "InterPlantTransfers":
                    return typeof(TransferDataSrc);
                case "GlobalEconomicSummary":
                case "LocalEconomicSummary":
                    return typeof(EconomicSummaryDataSrc);
                case "PenaltyReport":
                    return typeof(PenaltyDataSrc);
                case "GlobalBoundedVariableStatus":
                    return typeof(BoundVariableDataSrc);
                case "CapacityUtilization":
                    return typeof(CapacityDataSrc);
                case "ProcessCapacity":
                    return typeof(ProcessCapacityDataSrc);
                case "InventoryReport":
                case "DepotInventoryReport":
                    return typeof(InventoryDataSrc);
                case "PlantSpanningSpecificationBlend":
                case "PlantPeriodSpanningSpecificationBlend":
                    return typeof(GroupPeriodSpanningDataSrc);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The count and the index check both follow sectionList, so adding a name there needs no
        /// other change to them.
        /// </summary>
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
        /// The order of this array is the order of the index that GetReportSectionName takes.
        /// </summary>
        protected static string[] sectionList = new string[]{
            "GlobalPurchases", "GlobalGroupPurchases", "LocalPurchases", "LocalGroupPurchases",
            "ProductSales", "ProductSalesSummary", "MarketGroups", "PlantGroups",
            "InterPlantTransfers", "GlobalEconomicSummary", "LocalEconomicSummary",
            "PenaltyReport", "GlobalBoundedVariableStatus",
            "CapacityUtilization", "ProcessCapacity",
            "PlantSpanningSpecificationBlend"
        };
    }
}
