/*
 * Writes a workbook whose title comes from SummarySolutionTextReport.TitleText, using this sheet's
 * resource manager and user. It has its own query and data source switches and does not use
 * GlobalFullSolutionReport's. Both switches strip "-Pricing", so each pricing section is served
 * and loaded like the section it prices. WriteSectionTables runs the queries and then lets the
 * base class write the section.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Summary workbook of the global model of a multi-plant solution: global and local
    /// purchases, sales by market, transfers, capacities, the economic summary and the costs and
    /// prices.
    /// </summary>
    public class GlobalSummarySolutionExcelSheet : ExcelReportSheet
    {
        public GlobalSummarySolutionExcelSheet(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public GlobalSummarySolutionExcelSheet(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            return SummarySolutionTextReport.TitleText(resManager, User);
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "GlobalSummarySolutionExcelSheet"; }
        }

        /// <summary>
        /// A -Pricing section loads the queries of the section it prices; PricingTitle loads none.
        /// </summary>
        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // Replace removes "-Pricing" wherever it appears, so "ProductSales-Pricing" becomes
            // "ProductSales" and runs PrMarket and PrSale. Other suffixes such as "-Rate" are not
            // stripped and match no case.
            switch (sectionName.Replace("-Pricing", ""))
            {
                // Here both purchase sections run only PrPurchase, unlike the global reports,
                // which also run group purchase queries for them.
                case "GlobalPurchases":
                case "LocalPurchases":
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "GlobalGroupPurchases":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                case "ProductSales":
                    dataSource.DoQuery("PrMarket");
                    dataSource.DoQuery("PrSale");
                    break;
                case "MaterialTransfers":
                    dataSource.DoQuery("PrTransfer");
                    break;
                case "CapacityUtilization":
                    dataSource.DoQuery("PrCapacityLimit");
                    break;
                case "ProcessCapacity":
                    dataSource.DoQuery("PrProcessCapacityLimit");
                    dataSource.DoQuery("PrProcessCapacity");
                    break;
                case "EconomicSummary":
                    dataSource.DoQuery("PrEconomicSummary");
                    dataSource.DoQuery("PrFixedCost");
                    dataSource.DoQuery("PrTransfer");
                    break;
            }
            // The base call runs for every section, including unknown ones and PricingTitle, after
            // whatever queries were run.
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        /// <summary>
        /// Returns null for an unknown section.
        /// </summary>
        public override Type GetDataSourceType(string reportSection)
        {
            // Each case here must stay in step with the query switch above.
            switch (reportSection.Replace("-Pricing", ""))
            {
                case "GlobalPurchases":
                case "GlobalGroupPurchases":
                case "LocalPurchases":
                case "ProductSales":
                // PricingTitle gets a data source type even though no query runs for it.
                case "PricingTitle":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "MaterialTransfers":
                    return typeof(TransferDataSrc);
                case "CapacityUtilization":
                    return typeof(CapacityDataSrc);
                case "ProcessCapacity":
                    return typeof(ProcessCapacityDataSrc);
                case "EconomicSummary":
                    return typeof(EconomicSummaryDataSrc);
                default:
                    return null;
            }
        }

        public static int SectionCount { get { return sectionList.Length; } }

        /// <summary>
        /// A negative index, or one at or past the list's length, throws.
        /// </summary>
        public static string GetReportSectionName(int index)
        {
            if (index >= sectionList.Length || index < 0)
            {
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }
            return sectionList[index];
        }

        /// <summary>
        /// PricingTitle heads the costs and prices that follow it.
        /// </summary>
        protected static string[] sectionList = new string[]{
            "GlobalPurchases", "GlobalGroupPurchases", "LocalPurchases", "ProductSales",
            "MaterialTransfers", "CapacityUtilization", "ProcessCapacity", "EconomicSummary",
            "PricingTitle",
            "GlobalPurchases-Pricing", "LocalPurchases-Pricing", "ProductSales-Pricing", "MaterialTransfers-Pricing"
        };
    }
}
