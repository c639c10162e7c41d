/*
 * Produces the across-format text report for a periodic model solution. The constructor refuses to
 * build the report unless the first solution info says the solution is periodic. For each section,
 * WriteSectionTables first runs that section's named queries against the supplied data source and
 * then hands writing to the base class. SectionDataSourceType maps the same section names to the
 * data source class that owns those queries, so the two switches must be kept in step when a
 * section is added. The static section list gives the section order, and SectionCount and
 * GetReportSectionName expose it by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PimsReporting
{
    /// <summary>
    /// Generate text output using across format
    /// </summary>
	public class AcrossTextReport : ModelSolutionTextReport
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="solutionID">Solution ID of the solution this model belongs to</param>
        /// <param name="modelID">ID of the model</param>
        /// <param name="caseID">NO LONGER USED</param>
        /// <param name="solutionInfos">List of all the model/solutions used in across report</param>
        public AcrossTextReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
            // The base constructor has already run when this check executes, and only
            // solutionInfos[0] is asked whether the given solutionID is periodic; any other
            // entries in the list are not consulted here.
            if (solutionInfos[0].IsPeriodic(solutionID) == false)
            {
                // Throwing here means no AcrossTextReport instance reaches the caller for a
                // solution that the first solution info reports as not periodic.
                throw new System.Exception(Strings.CannotCreateAcrossReportForPeriodicModel);
            }
        }

        /// <summary>
        /// Discard Penalty Anchor variable in across report
        /// </summary>
        public override void WritePenaltyAnchor()
        {
        }

        /// <summary>
        /// Setting Report Name
        /// </summary>
        public override string SettingReportName
        {
            get
            {
                // The base name is kept as a prefix and "AcrossReport" is appended, so a base
                // value of "X" yields "XAcrossReport"; changing the suffix changes every setting
                // name derived from this property.
                return base.SettingReportName + "AcrossReport";
            }
        }

        /// <summary>
        /// Write a report section.
        /// </summary>
        /// <param name="sectionName">One of a list of standard SectionNames based on report type.</param>
        /// <param name="dataSource">DataSource which is used to execute queries that obtain data for the report writers.</param>
        /// <param name="reportWriter">IReportWriter associated with this output, e.g. FlexCelReportWriter.</param>
        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The queries must run before the base writer so that the tables it reads are already
            // loaded into the data source; reversing the two calls would leave the writer with
            // unfilled tables.
            RunSectionQueries(sectionName, dataSource);
            // The base writer runs for every section name, including unknown ones, after any
            // queries have filled the data source.
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        /// <summary>
        /// The queries of a section, shared with AcrossReport.
        /// </summary>
        internal static void RunSectionQueries(string sectionName, IPimsTableReportDataSrc dataSource)
        {
            // Each case issues DoQuery calls in a fixed order and ignores their bool results, so a
            // failed query does not stop the base writer from running. A name that matches no case
            // issues no queries at all.
            switch (sectionName)
            {
                // Material purchase sections load the group purchase table before the per-material
                // purchase table; the PeriodTotal, DollarRate and DollarTotal variants below
                // repeat this exact pair.
                case "MaterialPurchases-Rate":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrPurchase");
                    break;
                // Group sections pair the group table with its member table instead of the
                // per-material table, so a group report gets both the group rows and the rows for
                // each member.
                case "GroupPurchases-Rate":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                // Sales mirror purchases: the group sale table comes first, then the per-material
                // sale table.
                case "MaterialSales-Rate":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrSale");
                    break;
                case "GroupSales-Rate":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrGroupMemberSale");
                    break;
                // Utility sections follow the same group-then-detail pattern as the material
                // sections, using the utility purchase and sale tables.
                case "UtilityPurchases-Rate":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;
                case "GroupUtilityPurchases-Rate":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrGroupUtilityMemberPurch");
                    break;
                case "UtilitySales-Rate":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrUtilitySale");
                    break;
                case "GroupUtilitySales-Rate":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrGroupUtilityMemberSale");
                    break;
                // PeriodTotal sections issue the same queries as their Rate counterparts, so any
                // difference between the two outputs comes from how the base writer uses the data,
                // not from what is loaded.
                case "MaterialPurchases-PeriodTotal":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "GroupPurchases-PeriodTotal":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                case "MaterialSales-PeriodTotal":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrSale");
                    break;
                case "GroupSales-PeriodTotal":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrGroupMemberSale");
                    break;
                case "UtilityPurchases-PeriodTotal":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;
                case "GroupUtilityPurchases-PeriodTotal":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrGroupUtilityMemberPurch");
                    break;
                case "UtilitySales-PeriodTotal":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrUtilitySale");
                    break;
                case "GroupUtilitySales-PeriodTotal":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrGroupUtilityMemberSale");
                    break;
                // DollarRate sections again reuse the Rate query pairs unchanged.
                case "MaterialPurchases-DollarRate":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "GroupPurchases-DollarRate":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                case "MaterialSales-DollarRate":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrSale");
                    break;
                case "GroupSales-DollarRate":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrGroupMemberSale");
                    break;
                case "UtilityPurchases-DollarRate":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;
                case "GroupUtilityPurchases-DollarRate":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrGroupUtilityMemberPurch");
                    break;
                case "UtilitySales-DollarRate":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrUtilitySale");
                    break;
                case "GroupUtilitySales-DollarRate":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrGroupUtilityMemberSale");
                    break;
                // DollarTotal sections complete the fourth repetition of the same query pairs.
                case "MaterialPurchases-DollarTotal":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "GroupPurchases-DollarTotal":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                case "MaterialSales-DollarTotal":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrSale");
                    break;
                case "GroupSales-DollarTotal":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrGroupMemberSale");
                    break;
                case "UtilityPurchases-DollarTotal":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;
                case "GroupUtilityPurchases-DollarTotal":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrGroupUtilityMemberPurch");
                    break;
                case "UtilitySales-DollarTotal":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrUtilitySale");
                    break;
                case "GroupUtilitySales-DollarTotal":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrGroupUtilityMemberSale");
                    break;
                // Unlike the other material variants, the expanded per-material sections load only
                // the detail table and skip the group table. The group expanded sections below
                // still load the group and member pair.
                case "MaterialPurchases-Expanded":
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "MaterialSales-Expanded":
                    dataSource.DoQuery("PrSale");
                    break;
                case "GroupPurchases-Expanded":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                case "GroupSales-Expanded":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrGroupMemberSale");
                    break;
                case "UtilityPurchases-Expanded":
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;
                case "UtilitySales-Expanded":
                    dataSource.DoQuery("PrUtilitySale");
                    break;
                case "GroupUtilityPurchases-Expanded":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrGroupUtilityMemberPurch");
                    break;
                case "GroupUtilitySales-Expanded":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrGroupUtilityMemberSale");
                    break;
                // This section loads the same purchase table as MaterialPurchases-Expanded, with
                // no group table.
                case "Feedstock-Cost": // Specialized solution tack on
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "Product-Price": // Specialized solution tack on
                    dataSource.DoQuery("PrSale");
                    break;
                case "Utility-Cost": // Specialized solution tack on
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;
                case "Utility-Price": // Specialized solution tack on
                    dataSource.DoQuery("PrUtilitySale");
                    break;
                // Stacked case labels share one query list, so both economic summary variants load
                // the summary, fixed cost and transfer tables in that order.
                case "EconomicSummary-DollarRate":
                case "EconomicSummary-DollarTotal":
                    dataSource.DoQuery("PrEconomicSummary");
                    dataSource.DoQuery("PrFixedCost");
                    dataSource.DoQuery("PrTransfer");
                    break;
                // Bound status exists only in an expanded form and needs a single table.
                case "BoundedVariableStatus-Expanded":
                    dataSource.DoQuery("PrBound");
                    break;
                // Both penalty variants load the penalty rows and the penalty type table.
                case "PenaltyReport-DollarRate":
                case "PenaltyReport-DollarTotal":
                    dataSource.DoQuery("PrPenalty");
                    dataSource.DoQuery("PrPenaltyType");
                    break;
                // The Rate, PeriodTotal and Expanded capacity utilization sections each load only
                // the capacity limit table.
                case "CapacityUtilization-Rate":
                    dataSource.DoQuery("PrCapacityLimit");
                    break;
                case "CapacityUtilization-PeriodTotal":
                    dataSource.DoQuery("PrCapacityLimit");
                    break;
                // Process capacity loads its limit table before the capacity table for both
                // variants.
                case "ProcessCapacity-Rate":
                case "ProcessCapacity-PeriodTotal":
                    dataSource.DoQuery("PrProcessCapacityLimit");
                    dataSource.DoQuery("PrProcessCapacity");
                    break;
                case "CapacityUtilization-Expanded":
                    dataSource.DoQuery("PrCapacityLimit");
                    break;
                // Blending capacity needs three tables: blender capacity, blender blend capacity
                // and pump capacity limits.
                case "BlendingCapacitySummary-Rate":
                case "BlendingCapacitySummary-PeriodTotal":
                    dataSource.DoQuery("PrBlenderCapacity");
                    dataSource.DoQuery("PrBlenderBlendCapacity");
                    dataSource.DoQuery("PrPumpCapacityLimit");
                    break;
                // The recursion log report has no Rate or Total variant and loads the log, the
                // per-model log and the general recursion table.
                case "RecursionLogReport":
                    dataSource.DoQuery("PrRecursionLog");
                    dataSource.DoQuery("PrRecursionLogModel");
                    dataSource.DoQuery("PrGeneralRecursion");
                    break;
                // This is the largest blend query set. Besides the recipe, quantity and quality
                // tables, it loads inventory and opening inventory quality, which the
                // MaterialBalance section also loads.
                case "SpecificationBlend-Rate":
                case "SpecificationBlend-PeriodTotal":
                    dataSource.DoQuery("PrBlend");
                    dataSource.DoQuery("PrBlendRecipe");
                    dataSource.DoQuery("PrBlendQuantity");
                    dataSource.DoQuery("PrBlendQuality");
                    dataSource.DoQuery("PrBlendQualityRecursedValue");
                    dataSource.DoQuery("PrInventory");
                    dataSource.DoQuery("PrOpenInventoryQuality");
                    break;
                // Specification group sections share PrBlend with the blend sections, then add
                // group quality and the group member table.
                case "SpecificationGroup-Rate":
                case "SpecificationGroup-PeriodTotal":
                    dataSource.DoQuery("PrBlend");
                    dataSource.DoQuery("PrGroupQuality");
                    dataSource.DoQuery("BlendGroupMember");
                    break;
                // Formula blend loads only the first three tables of the specification blend list:
                // blend, recipe and quantity.
                case "FormulaBlend-Rate":
                case "FormulaBlend-PeriodTotal":
                    dataSource.DoQuery("PrBlend");
                    dataSource.DoQuery("PrBlendRecipe");
                    dataSource.DoQuery("PrBlendQuantity");
                    break;
                // Ten queries, mostly unit and group-unit pairs for materials, utilities and
                // capacities, followed by process limits and PrPRow.
                case "ProcessSubmodel-Rate":
                case "ProcessSubmodel-PeriodTotal":
                    dataSource.DoQuery("PrUnit");
                    dataSource.DoQuery("PrGroupUnitMember");
                    dataSource.DoQuery("PrUnitOperationMaterial");
                    dataSource.DoQuery("PrGroupUnitMaterial");
                    dataSource.DoQuery("PrUnitOperationUtility");
                    dataSource.DoQuery("PrGroupUnitUtility");
                    dataSource.DoQuery("PrUnitOperationCapacity");
                    dataSource.DoQuery("PrGroupUnitCapacity");
                    dataSource.DoQuery("PrUnitProcessLimit");
                    dataSource.DoQuery("PrPRow");
                    break;
                // The inventory report and the four weight-based sections below load the same two
                // inventory tables.
                case "InventoryReport":
                    dataSource.DoQuery("PrInventory");
                    dataSource.DoQuery("PrGroupInventory");
                    break;
                case "WeightBasedInventoryDraw-Rate":
                case "WeightBasedInventoryBuild-Rate":
                case "WeightBasedInventoryDraw-PeriodTotal":
                case "WeightBasedInventoryBuild-PeriodTotal":
                    dataSource.DoQuery("PrInventory");
                    dataSource.DoQuery("PrGroupInventory");
                    break;
                // The material balance loads its own table plus opening inventory quality.
                case "MaterialBalance":
                    dataSource.DoQuery("PrMaterialBalance");
                    dataSource.DoQuery("PrOpenInventoryQuality");
                    break;
                // The period spanning blend loads group period spanning rows and group inventory
                // quantities.
                case "PeriodSpanningSpecificationBlend":
                    dataSource.DoQuery("PrGroupPeriodSpanning");
                    dataSource.DoQuery("PrGroupInventoryQuantity");
                    break;
            }
        }

        /// <summary>
        /// Get datasource type. Dervied classes override this method and return the appropriate data source depdning on report section.
        /// </summary>
        /// <param name="reportSection">Name of the report section from sectionList</param>
        /// <returns>PimsDataSource type</returns>
        public override Type GetDataSourceType(string reportSection)
        {
            // Delegating to the static mapper lets code without an instance resolve the same
            // section-to-type mapping.
            return SectionDataSourceType(reportSection);
        }

        /// <summary>
        /// The data source type of a section, shared with AcrossReport.
        /// </summary>
        internal static Type SectionDataSourceType(string reportSection)
        {
            // Unrecognised names fall through to the default and produce null rather than an
            // exception.
            switch (reportSection)
            {
                // Every material purchase or sale section maps to MaterialPurchaseSaleDataSrc,
                // whatever its Rate, PeriodTotal, Dollar or Expanded suffix. Every utility section
                // maps to UtilityPurchaseSaleDataSrc.
                case "MaterialPurchases-Rate":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupPurchases-Rate":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "MaterialSales-Rate":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupSales-Rate":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "UtilityPurchases-Rate":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "UtilitySales-Rate":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilityPurchases-Rate":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilitySales-Rate":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "MaterialPurchases-PeriodTotal":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupPurchases-PeriodTotal":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "MaterialSales-PeriodTotal":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupSales-PeriodTotal":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "UtilityPurchases-PeriodTotal":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "UtilitySales-PeriodTotal":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilityPurchases-PeriodTotal":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilitySales-PeriodTotal":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "MaterialPurchases-DollarRate":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupPurchases-DollarRate":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "MaterialSales-DollarRate":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupSales-DollarRate":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "UtilityPurchases-DollarRate":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "UtilitySales-DollarRate":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilityPurchases-DollarRate":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilitySales-DollarRate":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "MaterialPurchases-DollarTotal":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupPurchases-DollarTotal":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "MaterialSales-DollarTotal":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupSales-DollarTotal":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "UtilityPurchases-DollarTotal":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "UtilitySales-DollarTotal":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilityPurchases-DollarTotal":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilitySales-DollarTotal":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "MaterialPurchases-Expanded":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupPurchases-Expanded":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "MaterialSales-Expanded":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "GroupSales-Expanded":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "UtilityPurchases-Expanded":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "UtilitySales-Expanded":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilityPurchases-Expanded":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "GroupUtilitySales-Expanded":
                    return typeof(UtilityPurchaseSaleDataSrc);
                // The specialized sections follow the same split: Feedstock-Cost and Product-Price
                // are material sections, while Utility-Cost and Utility-Price are utility
                // sections.
                case "Feedstock-Cost": // Specialized solution tack on
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "Product-Price": // Specialized solution tack on
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "Utility-Cost": // Specialized solution tack on
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "Utility-Price": // Specialized solution tack on
                    return typeof(UtilityPurchaseSaleDataSrc);
                // Each remaining section family maps to one dedicated data source class, and its
                // variants share it through stacked labels.
                case "PenaltyReport-DollarRate":
                case "PenaltyReport-DollarTotal":
                    return typeof(PenaltyDataSrc);
                case "EconomicSummary-DollarRate":
                case "EconomicSummary-DollarTotal":
                    return typeof(EconomicSummaryDataSrc);
                case "BoundedVariableStatus-Expanded":
                    return typeof(BoundVariableDataSrc);
                case "CapacityUtilization-Rate":
                    return typeof(CapacityDataSrc);
                case "CapacityUtilization-PeriodTotal":
                    return typeof(CapacityDataSrc);
                case "CapacityUtilization-Expanded":
                    return typeof(CapacityDataSrc);
                case "ProcessCapacity-Rate":
                case "ProcessCapacity-PeriodTotal":
                    return typeof(ProcessCapacityDataSrc);
                case "BlendingCapacitySummary-Rate":
                case "BlendingCapacitySummary-PeriodTotal":
                    return typeof(BlendCapacityDataSrc);
                case "RecursionLogReport":
                    return typeof(RecursionLogDataSrc);
                case "ProcessSubmodel-Rate":
                case "ProcessSubmodel-PeriodTotal":
                    return typeof(ProcessSubmodelDataSrc);
                // Specification blend, specification group and formula blend sections share one
                // data source type, even though RunSectionQueries issues a different query set for
                // each.
                case "SpecificationBlend-Rate":
                case "SpecificationBlend-PeriodTotal":
                case "SpecificationGroup-Rate":
                case "SpecificationGroup-PeriodTotal":
                case "FormulaBlend-Rate":
                case "FormulaBlend-PeriodTotal":
                    return typeof(SpecificationBlendDataSrc);
                // The inventory report and all four weight-based draw and build sections use the
                // inventory data source.
                case "InventoryReport":
                case "WeightBasedInventoryDraw-Rate":
                case "WeightBasedInventoryBuild-Rate":
                case "WeightBasedInventoryDraw-PeriodTotal":
                case "WeightBasedInventoryBuild-PeriodTotal":
                    return typeof(InventoryDataSrc);
                case "MaterialBalance":
                    return typeof(MaterialBalanceDataSrc);
                case "PeriodSpanningSpecificationBlend":
                    return typeof(GroupPeriodSpanningDataSrc);
                default:
                    // Callers receive null for any name not listed above and must check for it
                    // before using the type.
                    return null;
            }
        }
        /// <summary>
        /// SectionCount from sectionList
        /// </summary>
        public static int SectionCount { get { return sectionList.Length; } }

        /// <summary>
        /// Return section name from the Index in sectionList
        /// </summary>
        /// <param name="index">Index identifier in sectionList</param>
        /// <returns>Name of the section in List</returns>
        public static string GetReportSectionName(int index)
        {
            // Valid indexes run from 0 to Length - 1. With the initial list, index 0 returns
            // "MaterialPurchases-Rate" and index 70 returns "PeriodSpanningSpecificationBlend",
            // while -1 or 71 is rejected.
            if (index >= sectionList.Length || index < 0)
            {
                // An out-of-range index raises ArgumentException here instead of the
                // IndexOutOfRangeException the array access would throw.
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }

            // Entries come back in declaration order, which is the order callers get when they
            // walk indexes 0 to SectionCount - 1.
            return sectionList[index];
        }

        /// <summary>
        /// Section list
        /// </summary>
        protected static string[] sectionList = new string[]{
            "MaterialPurchases-Rate", "GroupPurchases-Rate", "MaterialSales-Rate", "GroupSales-Rate", 
            "MaterialPurchases-PeriodTotal", "GroupPurchases-PeriodTotal", "MaterialSales-PeriodTotal", "GroupSales-PeriodTotal", 
            "MaterialPurchases-Expanded", "GroupPurchases-Expanded", "MaterialSales-Expanded", "GroupSales-Expanded", 
            "MaterialPurchases-DollarRate", "GroupPurchases-DollarRate", "MaterialSales-DollarRate", "GroupSales-DollarRate",
            "MaterialPurchases-DollarTotal", "GroupPurchases-DollarTotal", "MaterialSales-DollarTotal", "GroupSales-DollarTotal", 
            "Feedstock-Cost", "Product-Price", // Specialized solution tack ons
            "UtilityPurchases-Rate", "GroupUtilityPurchases-Rate", "UtilitySales-Rate", "GroupUtilitySales-Rate", 
            "UtilityPurchases-PeriodTotal", "GroupUtilityPurchases-PeriodTotal", "UtilitySales-PeriodTotal", "GroupUtilitySales-PeriodTotal", 
            "UtilityPurchases-Expanded", "GroupUtilityPurchases-Expanded", "UtilitySales-Expanded", "GroupUtilitySales-Expanded", 
            "UtilityPurchases-DollarRate", "GroupUtilityPurchases-DollarRate", "UtilitySales-DollarRate", "GroupUtilitySales-DollarRate",
            "UtilityPurchases-DollarTotal", "GroupUtilityPurchases-DollarTotal", "UtilitySales-DollarTotal", "GroupUtilitySales-DollarTotal", 
            "Utility-Cost", "Utility-Price", // Specialized solution tack ons
            "PenaltyReport-DollarRate", "PenaltyReport-DollarTotal", 
            "EconomicSummary-DollarRate", "EconomicSummary-DollarTotal", 
            "BoundedVariableStatus-Expanded", 
            "CapacityUtilization-Rate", "CapacityUtilization-PeriodTotal", "CapacityUtilization-Expanded", 
            "ProcessCapacity-Rate", "BlendingCapacitySummary-Rate", "BlendingCapacitySummary-PeriodTotal",
            "RecursionLogReport", 
            "SpecificationBlend-Rate", "SpecificationBlend-PeriodTotal", 
            "SpecificationGroup-Rate", "SpecificationGroup-PeriodTotal", 
            "FormulaBlend-Rate", "FormulaBlend-PeriodTotal",
            "ProcessSubmodel-Rate", "ProcessSubmodel-PeriodTotal",
            "InventoryReport", 
            "WeightBasedInventoryDraw-Rate", "WeightBasedInventoryBuild-Rate", "WeightBasedInventoryDraw-PeriodTotal", "WeightBasedInventoryBuild-PeriodTotal",
            "MaterialBalance", 
            "PeriodSpanningSpecificationBlend"
        };
    }
}
