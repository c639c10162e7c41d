// Codes and column names of the results database, as the data sources read them.
namespace PimsReporting
{
    /// <summary>Unit types of the flowsheet's source and destination units.</summary>
    public enum UnitTypes
    {
        PR_UNITTYPE_PROCESS = 1,
        PR_UNITTYPE_BUY = 2,
        PR_UNITTYPE_SELL = 3,
        PR_UNITTYPE_RECIPE = 4,
        PR_UNITTYPE_INVENTORY = 5,
    }

    /// <summary>Stream types; the flowsheet leaves diesel streams out of its stream list.</summary>
    public enum StreamProperties
    {
        PR_STREAMTYPE_DIESEL = 3,
    }

    /// <summary>Units of measure; a barrel UOM is marked "V" (volume) in the flowsheet.</summary>
    public enum UOMProperties
    {
        PR_UOM_BARREL = 0,
    }

    /// <summary>
    /// The volume/weight basis of a stream: 0 is volume, 1 is weight (tons), as the inventory
    /// and purchase tables read VWBasisID.
    /// </summary>
    public enum VWTypeEnum
    {
        VolumeFlow = 0,
    }

    /// <summary>The volume basis of a model function; the same VWBasisID codes.</summary>
    public enum ModelFunctionBasisType
    {
        Volume = 0,
    }

    /// <summary>The volume basis of a unit of measure; the same VWBasisID codes.</summary>
    public enum VolumeBasisRef
    {
        Volumetric = 0,
    }

    /// <summary>UOM types that convert at 1.0: barrels and engineering units.</summary>
    public enum UOMTypeRef
    {
        BBL = 0,
        EngrUnits = 1,
    }

    /// <summary>
    /// The answer of the ZeroPSSectionOn setting that hides the zero rows: 1, as the other
    /// purchase and sale sections read it.
    /// </summary>
    public enum AnswerOption
    {
        NO = 1,
    }

    /// <summary>How a blend quality is bounded.</summary>
    public enum GapMode
    {
        MinimumMaximum = 0,
        MinimumProperty = 1,
        MaximumProperty = 2,
    }

    /// <summary>The basis of a specification blend; only exact-amount blends are reported.</summary>
    public enum SpecBlend
    {
        ExactAmount = 2,
    }

    /// <summary>The slots of SpecificationBlendDataSrc's data source references.</summary>
    public enum SpecificationBlendDataSource
    {
        StreamQualityDataSrc = 0,
        UtilityPsDataSrc = 1,
        GroupDataSrc = 2,
        PenaltyDataSrc = 3,
        UnitOfMeasureInfo = 4,
        DataSourceRefCount = 5,
    }

    /// <summary>The columns of the PrSale query that the global product sale tables read.</summary>
    public static class PrSaleFields
    {
        public const string PeriodID = "PeriodID";
        /// <summary>The stream sold (the global stream on the global model's rows).</summary>
        public const string ToNodeID = "StreamID";
        /// <summary>The node (plant or depot) that sells it.</summary>
        public const string FromNodeID = "NodeID";
        public const string PS_Name = "ReportTag";
        public const string PS_Desc = "Description";
        public const string MktID = "MarketID";
        public const string VWBasisID = "VWBasisID";
        public const string ValuePerPeriod = "Activity";
        public const string ValMin = "MinValue";
        public const string ValMax = "MaxValue";
    }
}
