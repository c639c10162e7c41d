/*
 * Lays out the down-format HTML report one section at a time. For each section name,
 * WriteSectionTables first runs that section's queries through RunSectionQueries and then lets
 * ModelSolutionReport write the tables. GetDataSourceType picks the data source class through
 * SectionDataSourceType. The two switches and the static section list all name the same 23
 * sections, and several sections share one data source class. A section's queries decide which
 * results that shared class holds. GetSectionName and GetReportSectionName turn an index into a
 * name from the list.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// HTML model solution report of one model in down format: each section lists the items down
    /// the page. The section list, data sources and queries are shared with DownTextReport.
    /// </summary>
    public class DownReport : ModelSolutionReport
    {
        public DownReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public DownReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "DownReport"; }
        }

        /// <summary>
        /// The queries run before the base call, which lays out the tables from what the data
        /// source has loaded.
        /// </summary>
        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // A name that RunSectionQueries does not match still reaches the base call, but no
            // query has run for it.
            RunSectionQueries(sectionName, dataSource);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        /// <summary>
        /// The mapping ignores instance state, so a section gets the same class whatever solution,
        /// model or case the report holds.
        /// </summary>
        public override Type GetDataSourceType(string reportSection)
        {
            return SectionDataSourceType(reportSection);
        }

        /// <summary>
        /// A group query runs before its member query, as in the across reports.
        /// </summary>
        internal static void RunSectionQueries(string sectionName, IPimsTableReportDataSrc dataSource)
        {
            // Names are matched exactly and case-sensitively, unlike the case comparison helpers,
            // so "materialpurchases" would match no case and run no query.
            switch (sectionName)
            {
                // Each purchase or sale pair asks for the same group query and differs only in its
                // second query. For example, MaterialPurchases adds the purchase rows and
                // GroupPurchases adds the member rows.
                case "MaterialPurchases":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrPurchase");
                    break;
                case "GroupPurchases":
                    dataSource.DoQuery("PrGroupPurchase");
                    dataSource.DoQuery("PrGroupMemberPurch");
                    break;
                case "MaterialSales":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrSale");
                    break;
                case "GroupSales":
                    dataSource.DoQuery("PrGroupSale");
                    dataSource.DoQuery("PrGroupMemberSale");
                    break;
                case "UtilityPurchases":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrUtilityPurchase");
                    break;
                case "GroupUtilityPurchases":
                    dataSource.DoQuery("PrGroupUtilityPurchase");
                    dataSource.DoQuery("PrGroupUtilityMemberPurch");
                    break;
                case "UtilitySales":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrUtilitySale");
                    break;
                case "GroupUtilitySales":
                    dataSource.DoQuery("PrGroupUtilitySale");
                    dataSource.DoQuery("PrGroupUtilityMemberSale");
                    break;
                case "PenaltyReport":
                    dataSource.DoQuery("PrPenalty");
                    dataSource.DoQuery("PrPenaltyType");
                    break;
                // The economic summary also loads fixed costs and transfers, so this one section
                // reads three result sets.
                case "EconomicSummary":
                    dataSource.DoQuery("PrEconomicSummary");
                    dataSource.DoQuery("PrFixedCost");
                    dataSource.DoQuery("PrTransfer");
                    break;
                case "BoundedVariableStatus":
                    dataSource.DoQuery("PrBound");
                    break;
                case "CapacityUtilization":
                    dataSource.DoQuery("PrCapacityLimit");
                    break;
                // ProcessCapacity loads the limits before the capacities, while
                // CapacityUtilization needs only PrCapacityLimit. Each maps to its own data source
                // class.
                case "ProcessCapacity":
                    dataSource.DoQuery("PrProcessCapacityLimit");
                    dataSource.DoQuery("PrProcessCapacity");
                    break;
                case "BlendingCapacitySummary":
                    dataSource.DoQuery("PrBlenderCapacity");
                    dataSource.DoQuery("PrBlenderBlendCapacity");
                    dataSource.DoQuery("PrPumpCapacityLimit");
                    break;
                case "RecursionLogReport":
                    dataSource.DoQuery("PrRecursionLog");
                    dataSource.DoQuery("PrRecursionLogModel");
                    dataSource.DoQuery("PrGeneralRecursion");
                    break;
                // The four blend sections share SpecificationBlendDataSrc and all start with
                // PrBlend. SpecificationBlend loads the most, seven queries. FormulaBlend loads
                // only the blend, recipe and quantity, and BlendTarget adds PrBlendTarget to
                // those. SpecificationGroup swaps recipe and quantity for group qualities and
                // members.
                case "SpecificationBlend":
                    dataSource.DoQuery("PrBlend");
                    dataSource.DoQuery("PrBlendRecipe");
                    dataSource.DoQuery("PrBlendQuantity");
                    dataSource.DoQuery("PrBlendQuality");
                    dataSource.DoQuery("PrBonusInteraction");
                    dataSource.DoQuery("PrRFGDescription");
                    dataSource.DoQuery("PrSusceptibility");
                    break;
                case "SpecificationGroup":
                    dataSource.DoQuery("PrBlend");
                    dataSource.DoQuery("PrGroupQuality");
                    dataSource.DoQuery("BlendGroupMember");
                    break;
                case "FormulaBlend":
                    dataSource.DoQuery("PrBlend");
                    dataSource.DoQuery("PrBlendRecipe");
                    dataSource.DoQuery("PrBlendQuantity");
                    break;
                case "BlendTarget":
                    dataSource.DoQuery("PrBlend");
                    dataSource.DoQuery("PrBlendRecipe");
                    dataSource.DoQuery("PrBlendQuantity");
                    dataSource.DoQuery("PrBlendTarget");
                    break;
                // Each unit query is followed by its group counterpart, for operations on
                // materials, utilities and capacities alike. PrUnitProcessLimit, PrPRow and
                // PrUnitQuality come last and have no group counterpart.
                case "ProcessSubmodel":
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
                    dataSource.DoQuery("PrUnitQuality");
                    break;
                // The disposition data sources query their references themselves; the summary's
                // own name makes the stream one load purchases, sales, blends, transfers and
                // inventory as well.
                case "StreamDispositionMap":
                case "StreamDispositionSummary":
                case "UtilityDispositionMap":
                    // The section name is passed on as the query name, so renaming one of these
                    // sections changes the query that is asked for.
                    dataSource.DoQuery(sectionName);
                    break;
            }
        }

        /// <summary>
        /// Returns null for an unknown section.
        /// </summary>
        internal static Type SectionDataSourceType(string reportSection)
        {
            // Sections map many to one. The four material purchase and sale sections all get
            // MaterialPurchaseSaleDataSrc, and the two stream disposition sections share
            // StreamDispositionDataSrc.
            switch (reportSection)
            {
                case "MaterialPurchases":
                case "GroupPurchases":
                case "MaterialSales":
                case "GroupSales":
                    return typeof(MaterialPurchaseSaleDataSrc);
                case "UtilityPurchases":
                case "GroupUtilityPurchases":
                case "UtilitySales":
                case "GroupUtilitySales":
                    return typeof(UtilityPurchaseSaleDataSrc);
                case "PenaltyReport":
                    return typeof(PenaltyDataSrc);
                case "EconomicSummary":
                    return typeof(EconomicSummaryDataSrc);
                case "BoundedVariableStatus":
                    return typeof(BoundVariableDataSrc);
                case "CapacityUtilization":
                    return typeof(CapacityDataSrc);
                case "ProcessCapacity":
                    return typeof(ProcessCapacityDataSrc);
                case "BlendingCapacitySummary":
                    return typeof(BlendCapacityDataSrc);
                case "RecursionLogReport":
                    return typeof(RecursionLogDataSrc);
                case "SpecificationBlend":
                case "SpecificationGroup":
                case "FormulaBlend":
                case "BlendTarget":
                    return typeof(SpecificationBlendDataSrc);
                case "ProcessSubmodel":
                    return typeof(ProcessSubmodelDataSrc);
                case "StreamDispositionMap":
                case "StreamDispositionSummary":
                    return typeof(StreamDispositionDataSrc);
                case "UtilityDispositionMap":
                    return typeof(UtilityDispositionDataSrc);
                // An unknown name falls through to null, so this lookup never throws.
                default:
                    return null;
            }
        }

        /// <summary>
        /// The count follows the list, so adding a name to sectionList grows it with no other
        /// change.
        /// </summary>
        public static int SectionCount { get { return sectionList.Length; } }

        public static string GetReportSectionName(int index)
        {
            // Valid indexes run from 0 to 22. For example, index 9 gives "EconomicSummary", and 23
            // throws ArgumentException rather than IndexOutOfRangeException.
            if (index >= sectionList.Length || index < 0)
            {
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }
            return sectionList[index];
        }

        /// <summary>
        /// The section at the index of the list above, as CreateValidationHtmlReport asks for
        /// the sections it writes.
        /// </summary>
        public override string GetSectionName(int reportIndex)
        {
            // It forwards to the static lookup, so an out-of-range index throws the same
            // ArgumentException.
            return GetReportSectionName(reportIndex);
        }

        /// <summary>
        /// The order here is the index order of GetReportSectionName. A name that misses a switch
        /// case would run no queries and get a null data source type.
        /// </summary>
        protected static string[] sectionList = new string[]{
            "MaterialPurchases", "GroupPurchases", "MaterialSales", "GroupSales",
            "UtilityPurchases", "GroupUtilityPurchases", "UtilitySales", "GroupUtilitySales",
            "PenaltyReport", "EconomicSummary", "BoundedVariableStatus",
            "CapacityUtilization", "ProcessCapacity", "BlendingCapacitySummary",
            "RecursionLogReport",
            "SpecificationBlend", "SpecificationGroup", "FormulaBlend", "BlendTarget",
            "ProcessSubmodel",
            "StreamDispositionMap", "StreamDispositionSummary", "UtilityDispositionMap"
        };
    }
}
