/*
 * A summary report sheet over a fixed list of fifteen sections. For each section, "-Pricing" is
 * stripped from the name and the rest picks both the queries to run and the data source type. A
 * pricing section therefore shares its base section's source and queries. WriteSectionTables runs
 * the chosen queries on the given source and then calls the base method. GetDataSourceType is the
 * other half of the same name mapping, so a section added to the list needs a case in both
 * switches.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Summary workbook of one model: purchases, sales, capacities, inventory, the economic
    /// summary and the costs and prices. The builders pick the across or down layout by whether
    /// the solution is periodic.
    /// </summary>
    public class SummarySolutionExcelSheet : ExcelReportSheet
    {
        public SummarySolutionExcelSheet(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public SummarySolutionExcelSheet(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            // The title comes from the text report's TitleText, given this sheet's resManager and
            // User.
            return SummarySolutionTextReport.TitleText(resManager, User);
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "SummarySolutionExcelSheet"; }
        }

        /// <summary>
        /// A -Pricing section loads the queries of the section it prices; PricingTitle loads none.
        /// </summary>
        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // Replace removes every "-Pricing" from the name. For example, "ProductSales-Pricing"
            // becomes "ProductSales" and runs PrSale. PricingTitle and any unknown name match no
            // case, so no query runs.
            switch (sectionName.Replace("-Pricing", ""))
            {
                case "MaterialPurchases":
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "ProductSales":
                    dataSource.DoQuery("PrSale");
                    break;
                case "UtilityPurchases":
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;
                case "UtilitySales":
                    dataSource.DoQuery("PrUtilitySale");
                    break;
                case "CapacityUtilization":
                    dataSource.DoQuery("PrCapacityLimit");
                    break;
                case "ProcessCapacity":
                    dataSource.DoQuery("PrProcessCapacityLimit");
                    // This section needs two tables, so both queries run before the tables are
                    // written.
                    dataSource.DoQuery("PrProcessCapacity");
                    break;
                case "BlendingCapacitySummary":
                    dataSource.DoQuery("PrBlenderCapacity");
                    dataSource.DoQuery("PrBlenderBlendCapacity");
                    break;
                case "InventoryReport":
                    dataSource.DoQuery("PrInventory");
                    break;
                // The economic summary draws on three tables: the summary itself, fixed costs and
                // transfers.
                case "EconomicSummary":
                    dataSource.DoQuery("PrEconomicSummary");
                    dataSource.DoQuery("PrFixedCost");
                    dataSource.DoQuery("PrTransfer");
                    break;
                case "MaterialOutOfBalance":
                    dataSource.DoQuery("PrMaterialBalance");
                    break;
            }
            // Reached for every section, including PricingTitle and names with no queries, so the
            // base method writes whatever the source already holds.
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        /// <summary>
        /// Returns null for an unknown section.
        /// </summary>
        public override Type GetDataSourceType(string reportSection)
        {
            // Uses the same stripping as WriteSectionTables, so a pricing section gets the type of
            // the section it prices.
            switch (reportSection.Replace("-Pricing", ""))
            {
                case "MaterialPurchases":
                case "ProductSales":
                // PricingTitle runs no query of its own but still needs a source, and it shares
                // the purchase and sale type.
                case "PricingTitle":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "UtilityPurchases":
                case "UtilitySales":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "CapacityUtilization":
                    return typeof(CapacityDataSrc);
                case "ProcessCapacity":
                    return typeof(ProcessCapacityDataSrc);
                case "BlendingCapacitySummary":
                    return typeof(BlendCapacityDataSrc);
                case "InventoryReport":
                    return typeof(InventoryDataSrc);
                case "EconomicSummary":
                    return typeof(EconomicSummaryDataSrc);
                case "MaterialOutOfBalance":
                    return typeof(MaterialBalanceDataSrc);
                // An unrecognized name, after "-Pricing" is removed, gets null rather than an
                // exception.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Fifteen, counting PricingTitle and the four pricing sections.
        /// </summary>
        public static int SectionCount { get { return sectionList.Length; } }

        public static string GetReportSectionName(int index)
        {
            // Valid indexes run from 0 to 14. For example, 15 or -1 throws an ArgumentException.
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
            "MaterialPurchases", "ProductSales", "UtilityPurchases", "UtilitySales",
            "CapacityUtilization", "ProcessCapacity", "BlendingCapacitySummary",
            "InventoryReport", "EconomicSummary", "MaterialOutOfBalance",
            "PricingTitle",
            "MaterialPurchases-Pricing", "ProductSales-Pricing", "UtilityPurchases-Pricing", "UtilitySales-Pricing"
        };
    }
}
