using System;
using System.Globalization;

namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Helpers that the case comparison reports and the sheet tables share.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Adds the standard underline cell, a rule of dashes, to the row below a sheet heading.
        /// </summary>
        public static TableCell StdUnderlineCell(TableRow row)
        {
            return row.AddCell(new string('-', 20), CellAlignment.AlignLeft);
        }

        /// <summary>
        /// Section names are matched case-insensitively with en-US casing rules, the same way
        /// CaseComparisonDataSrcCommon matches them, whatever the thread culture.
        /// </summary>
        private static string SectionKey(string sectionName)
        {
            CultureInfo invariantCulture = new System.Globalization.CultureInfo("en-US");
            return sectionName.ToLower(invariantCulture).ToUpper(invariantCulture);
        }

        /// <summary>
        /// The data source class of a case comparison section. The report generator creates one
        /// instance per class and shares it between every section that maps to the class. An
        /// unknown name gives null, and the generator then skips the section.
        /// </summary>
        public static Type GetDataSourceType(string sectionName)
        {
            switch (SectionKey(sectionName))
            {
                case "SOLUTION_STATUS":
                    return typeof(CCStatusDataSrc);

                // The costs & prices banner has no table of its own; the common GetTableDataList
                // writes it for any case comparison data source. It goes with feedstock purchases,
                // as in the section headers.
                case "COSTS__AND__PRICES":
                case "FEEDSTOCK_PURCHASES":
                case "COSTS__AND__PRICES.FEEDSTOCK_PURCHASES":
                    return typeof(CCFeedStockPurchaseDataSrc);

                case "UTILITY_PURCHASES":
                case "COSTS__AND__PRICES.UTILITY_PURCHASES":
                    return typeof(CCUtilityPurchaseDataSrc);

                case "PRODUCT_SALES":
                case "COSTS__AND__PRICES.PRODUCT_SALES":
                    return typeof(CCProductSales);

                case "UTILITY_SALES":
                case "COSTS__AND__PRICES.UTILITY_SALES":
                    return typeof(CCUtilitySales);

                case "CAPACITY_UTILIZATION":
                    return typeof(CCCapacityUtilization);

                case "PROCESS_CAPACITY_LIMIT":
                    return typeof(CCProcessCapLimitDataSrc);

                case "MATERIALS_OUT_OF_BALANCE":
                    return typeof(CCMaterialOutBalDataSrc);

                case "ECONOMIC_SUMMARY_ANALYSIS":
                    return typeof(CCEcoSumyAnlysDataSrc);

                case "BLENDING_CAPACITY_SUMMARY":
                    return typeof(CCBlnCapSumDataSrc);

                // Global sections

                case "GLOBAL_PURCHASES":
                case "COSTS__AND__PRICES.GLOBAL_PURCHASES":
                    return typeof(CCGlobalPurchases);

                case "LOCAL_PURCHASES":
                case "COSTS__AND__PRICES.LOCAL_PURCHASES":
                    return typeof(CCLocalPurchases);

                case "PRODUCT_SALES_G":
                case "COSTS__AND__PRICES.PRODUCT_SALES_G":
                    return typeof(CCProductSalesG);

                case "MATERIAL_TRANSFERS":
                case "COSTS__AND__PRICES.MATERIAL_TRANSFERS":
                    return typeof(CCMaterialTransfers);

                case "PLANT_CAPACITIES":
                    return typeof(CCPlantCapacities);

                case "PLANT_PROCESS_LIMIT":
                    return typeof(CCPlantProcessLimit);

                case "GLOBAL_GROUP_PURCHASES":
                case "COSTS__AND__PRICES.GLOBAL_GROUP_PURCHASES":
                    return typeof(CCGlobalGrpPur);

                case "OPENING_INVENTORY":
                case "CLOSING_INVENTORY":
                case "TARGET_INVENTORY":
                    return typeof(CCInventoryDataSrc);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Loads the query results a section reads before the report writes it. Each query fills
        /// the data set table of the same name, which is the table GetTableName gives for the
        /// section, and runs once per data source however many sections ask for it. DoQuery walks
        /// every compared solution and sets the solution ID itself, so neither the report nor
        /// solutionID is needed here; the parameters match the report call sites.
        /// </summary>
        public static void WriteSectionTables(IPimsTableReport report, string sectionName,
            IPimsTableReportDataSrc dataSource, int solutionID)
        {
            switch (SectionKey(sectionName))
            {
                // The status rows come from the solution info and the banner has no rows, so
                // neither needs a query.
                case "SOLUTION_STATUS":
                case "COSTS__AND__PRICES":
                    break;

                case "FEEDSTOCK_PURCHASES":
                case "COSTS__AND__PRICES.FEEDSTOCK_PURCHASES":
                case "GLOBAL_PURCHASES":
                case "COSTS__AND__PRICES.GLOBAL_PURCHASES":
                case "LOCAL_PURCHASES":
                case "COSTS__AND__PRICES.LOCAL_PURCHASES":
                    dataSource.DoQuery("PrPurchase");
                    break;

                case "UTILITY_PURCHASES":
                case "COSTS__AND__PRICES.UTILITY_PURCHASES":
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;

                case "PRODUCT_SALES":
                case "COSTS__AND__PRICES.PRODUCT_SALES":
                case "PRODUCT_SALES_G":
                case "COSTS__AND__PRICES.PRODUCT_SALES_G":
                    dataSource.DoQuery("PrSale");
                    break;

                case "UTILITY_SALES":
                case "COSTS__AND__PRICES.UTILITY_SALES":
                    dataSource.DoQuery("PrUtilitySale");
                    break;

                case "CAPACITY_UTILIZATION":
                case "PLANT_CAPACITIES":
                    dataSource.DoQuery("PrCapacityLimit");
                    break;

                case "PROCESS_CAPACITY_LIMIT":
                    dataSource.DoQuery("PrProcessCapacityLimit");
                    break;

                case "PLANT_PROCESS_LIMIT":
                    dataSource.DoQuery("PrProcessCapacity");
                    break;

                case "MATERIALS_OUT_OF_BALANCE":
                    dataSource.DoQuery("PrMaterialBalance");
                    break;

                // The economic summary rows are read from each solution info, which loads them
                // when it is set up. The data source adds the fixed costs and, under any other
                // query name, the fixed-cost descriptions.
                case "ECONOMIC_SUMMARY_ANALYSIS":
                    dataSource.DoQuery("PrFixedCost");
                    dataSource.DoQuery("FixedCostDescriptions");
                    break;

                case "BLENDING_CAPACITY_SUMMARY":
                    dataSource.DoQuery("PrBlenderBlendQuantity");
                    break;

                case "MATERIAL_TRANSFERS":
                case "COSTS__AND__PRICES.MATERIAL_TRANSFERS":
                    dataSource.DoQuery("PrTransfer");
                    break;

                case "GLOBAL_GROUP_PURCHASES":
                case "COSTS__AND__PRICES.GLOBAL_GROUP_PURCHASES":
                    dataSource.DoQuery("PrGroupPurchase");
                    break;

                // The query name picks the inventory figure reported as Activity.
                case "OPENING_INVENTORY":
                    dataSource.DoQuery("Opening");
                    break;
                case "CLOSING_INVENTORY":
                    dataSource.DoQuery("Closing");
                    break;
                case "TARGET_INVENTORY":
                    dataSource.DoQuery("Target");
                    break;
            }
        }
    }
}
