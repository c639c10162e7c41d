-- The results database's tables, in the SQLite form that the OLE DB stand-in (stubs/OleDb) reads.
-- Each column is declared so that Mono.Data.Sqlite hands back the .NET type the library casts to:
-- INT gives Int32, SMALLINT Int16, DOUBLE Double, VARCHAR String, DATETIME DateTime.
CREATE TABLE PrAlternateStream (SolutionID INT, CaseID INT, AlternateNodeID INT,
    AlternateStreamID INT, NodeID INT, StreamID INT);
CREATE TABLE PrAlternateUtility (SolutionID INT, CaseID INT, AlternateUtilityID INT, ModelID INT,
    UtilityID INT);
CREATE TABLE PrBlend (SolutionID INT, CaseID INT, BlendID INT, BlendTypeID SMALLINT, NodeID INT,
    ReportOrder SMALLINT);
CREATE TABLE PrBlendQuality (SolutionID INT, CaseID INT, BlendID INT, BlendValue DOUBLE,
    InitialValue DOUBLE, MarginalValue DOUBLE, MaxValue DOUBLE, MinValue DOUBLE, NodeID INT,
    OriginID SMALLINT, PeriodID INT, QualityID INT, ReportOrder SMALLINT, Value DOUBLE);
CREATE TABLE PrBlendQuantity (SolutionID INT, CaseID INT, BlendID INT, NodeID INT, PeriodID INT,
    VolActivity DOUBLE, WgtActivity DOUBLE);
CREATE TABLE PrBlendRecipe (SolutionID INT, CaseID INT, BlendID INT, NodeID INT, PeriodID INT,
    StreamID INT, VolActivity DOUBLE, VolMarginalValue DOUBLE, WgtActivity DOUBLE);
CREATE TABLE PrBlendTarget (SolutionID INT, CaseID INT, BlendID INT, ModelID INT, StreamID INT,
    Value DOUBLE);
CREATE TABLE PrBlenderBlendQuantity (SolutionID INT, CaseID INT, Activity DOUBLE, BlendID INT,
    BlenderCapacityID INT, ModelID INT, PeriodID INT);
CREATE TABLE PrBlenderCapacity (SolutionID INT, CaseID INT, BlenderCapacityID INT,
    Description VARCHAR(255), ModelID INT, ReportOrder SMALLINT, Tag VARCHAR(255));
CREATE TABLE PrBlenderCapacityLimit (SolutionID INT, CaseID INT, Activity DOUBLE,
    BlenderCapacityID INT, MarginalValue DOUBLE, MaxValue DOUBLE, MinValue DOUBLE, ModelID INT,
    PeriodID INT, UOMTypeID SMALLINT);
CREATE TABLE PrBlenderCapacityMember (SolutionID INT, CaseID INT, BlendID INT,
    BlenderCapacityID INT, ModelID INT);
CREATE TABLE PrBonusInteraction (SolutionID INT, CaseID INT, Activity DOUBLE, BlendID INT,
    InteractionTypeID INT, NodeID INT, PeriodID INT, QualityID INT, StreamID INT);
CREATE TABLE PrBound (SolutionID INT, CaseID INT, Activity DOUBLE, Description VARCHAR(255),
    LPColumnName VARCHAR(255), MarginalValue DOUBLE, MaxValue DOUBLE, MinValue DOUBLE, ModelID INT,
    PeriodID INT, SequenceID INT);
CREATE TABLE PrCapacity (SolutionID INT, CaseID INT, CapacityID INT, Description VARCHAR(255),
    ModelID INT, ReportFlag SMALLINT, ReportOrder SMALLINT, Tag VARCHAR(255));
CREATE TABLE PrCapacityLimit (SolutionID INT, CaseID INT, Activity DOUBLE, CapacityID INT,
    MarginalValue DOUBLE, MaxValue DOUBLE, MinValue DOUBLE, ModelID INT, PeriodID INT);
CREATE TABLE PrCase (SolutionID INT, CaseID INT, Description VARCHAR(255), DistrOutofTolerance INT,
    LimitedByMinMax SMALLINT, NOTE01 VARCHAR(255), NOTE02 VARCHAR(255), NOTE03 VARCHAR(255),
    NOTE04 VARCHAR(255), NOTE05 VARCHAR(255), NOTE06 VARCHAR(255), NOTE07 VARCHAR(255),
    NOTE08 VARCHAR(255), NOTE09 VARCHAR(255), NOTE10 VARCHAR(255), NOTE11 VARCHAR(255),
    NOTE12 VARCHAR(255), NOTE13 VARCHAR(255), NOTE14 VARCHAR(255), NOTE15 VARCHAR(255),
    NOTE16 VARCHAR(255), NOTE17 VARCHAR(255), NOTE18 VARCHAR(255), NOTE19 VARCHAR(255),
    NOTE20 VARCHAR(255), ObjectiveFunction DOUBLE, OptimizerVersion VARCHAR(255), Passes INT,
    PropOutofTolerance INT, SolutionStatus SMALLINT);
CREATE TABLE PrDepot (SolutionID INT, DepotID INT, Description VARCHAR(255), Tag VARCHAR(255));
CREATE TABLE PrEconomicSummary (SolutionID INT, CaseID INT, Activity DOUBLE,
    EconomicSummaryTypeID SMALLINT, ModelID INT, PeriodID INT);
CREATE TABLE PrEconomicSummaryType (Description VARCHAR(255), EconomicSummaryTypeID SMALLINT);
CREATE TABLE PrFixedCost (SolutionID INT, CaseID INT, Description VARCHAR(255), ModelID INT,
    SequenceID INT, Value DOUBLE);
CREATE TABLE PrGasStream (SolutionID INT, CaseID INT, ModelID INT, StreamID INT);
CREATE TABLE PrGeneralRecursion (SolutionID INT, CaseID INT, CoefficientValue DOUBLE,
    DependentVar VARCHAR(255), IndependentVar VARCHAR(255), InitialValue DOUBLE, ModelID INT,
    PeriodID INT, SequenceID INT);
CREATE TABLE PrGlobalStreamLookup (SolutionID INT, CaseID INT, GlobalStreamID INT, ModelID INT,
    StreamID INT);
CREATE TABLE PrGroup (SolutionID INT, CaseID INT, Description VARCHAR(255), GroupID INT,
    GroupNumber SMALLINT, NodeID INT, ReportTag VARCHAR(255), Tag VARCHAR(255));
CREATE TABLE PrGroupDemandMarket (SolutionID INT, CaseID INT, GroupID INT, NodeID INT);
CREATE TABLE PrGroupDemandPlant (SolutionID INT, CaseID INT, GroupID INT, NodeID INT);
CREATE TABLE PrGroupInventory (SolutionID INT, CaseID INT, GroupID INT, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT, Target DOUBLE);
CREATE TABLE PrGroupInventoryQuantity (SolutionID INT, CaseID INT, GroupID INT, NodeID INT,
    PeriodID INT, VolActivity DOUBLE, WgtActivity DOUBLE);
CREATE TABLE PrGroupMember (SolutionID INT, CaseID INT, GroupID INT, GroupNodeID INT,
    GroupPeriodID INT, MarketID INT, MemberID INT, MemberNodeID INT, MemberPeriodID INT);
CREATE TABLE PrGroupPeriodSpanning (SolutionID INT, CaseID INT, GroupID INT, NodeID INT);
CREATE TABLE PrGroupPlantPeriodSpanning (SolutionID INT, CaseID INT, GroupID INT, NodeID INT);
CREATE TABLE PrGroupPlantSpanning (SolutionID INT, CaseID INT, GroupID INT, NodeID INT);
CREATE TABLE PrGroupPurchase (SolutionID INT, CaseID INT, GroupID INT, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT);
CREATE TABLE PrGroupQuality (SolutionID INT, CaseID INT, GroupID INT, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT, QualityID INT, Value DOUBLE);
CREATE TABLE PrGroupSale (SolutionID INT, CaseID INT, GroupID INT, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT);
CREATE TABLE PrGroupUnit (SolutionID INT, CaseID INT, Description VARCHAR(255),
    GroupNumber SMALLINT, GroupUnitID INT, ModelID INT, ReportTag VARCHAR(255));
CREATE TABLE PrGroupUnitCapacity (SolutionID INT, CaseID INT, Activity DOUBLE, CapacityID INT,
    FeedFlag SMALLINT, GroupUnitID INT, ModelID INT, PeriodID INT, ReportOrder SMALLINT);
CREATE TABLE PrGroupUnitMaterial (SolutionID INT, CaseID INT, Activity DOUBLE, FeedFlag SMALLINT,
    GroupUnitID INT, ModelID INT, PeriodID INT, ReportOrder SMALLINT, StreamID INT);
CREATE TABLE PrGroupUnitMember (SolutionID INT, CaseID INT, GroupUnitID INT, ModelID INT,
    UnitID INT);
CREATE TABLE PrGroupUnitUtility (SolutionID INT, CaseID INT, Activity DOUBLE, FeedFlag SMALLINT,
    GroupUnitID INT, ModelID INT, PeriodID INT, ReportOrder SMALLINT, UtilityID INT);
CREATE TABLE PrGroupUtilityMember (SolutionID INT, CaseID INT, GroupID INT, ModelID INT,
    UtilityID INT);
CREATE TABLE PrGroupUtilityPurchase (SolutionID INT, CaseID INT, GroupID INT, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT);
CREATE TABLE PrGroupUtilitySale (SolutionID INT, CaseID INT, GroupID INT, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT);
CREATE TABLE PrInventory (SolutionID INT, CaseID INT, Closing DOUBLE, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, Opening DOUBLE, PeriodID INT,
    ReportOrder SMALLINT, StreamID INT, Target DOUBLE, VWBasisID SMALLINT);
CREATE TABLE PrLink (SolutionID INT, CaseID INT, DestinationID INT, DestinationUnitTypeID INT,
    FromValue DOUBLE, ModelID INT, PeriodID INT, SourceID INT, SourceUnitTypeID INT, StreamID INT,
    ToValue DOUBLE);
CREATE TABLE PrLocalCostPrice (SolutionID INT, CaseID INT, LocalCost DOUBLE, LocalPrice DOUBLE,
    ModelID INT, PeriodID INT, StreamID INT);
CREATE TABLE PrMarket (SolutionID INT, CaseID INT, Description VARCHAR(255), DummyFlag SMALLINT,
    MarketID INT, Tag VARCHAR(255));
CREATE TABLE PrMaterialBalance (SolutionID INT, CaseID INT, Activity DOUBLE, MarginalValue DOUBLE,
    ModelID INT, OutofBalanceFlag SMALLINT, PeriodID INT, Slack DOUBLE, StreamID INT,
    VWBasisConverted SMALLINT, VWBasisID SMALLINT);
CREATE TABLE PrMode (SolutionID INT, CaseID INT, Description VARCHAR(255), DummyFlag SMALLINT,
    ModeID INT, Tag VARCHAR(255));
CREATE TABLE PrModel (SolutionID INT, Description VARCHAR(255), HomeDirectory VARCHAR(255),
    ModelID INT, ModelName VARCHAR(255), ModelTypeID SMALLINT, ReportFlag SMALLINT,
    Tag VARCHAR(255));
CREATE TABLE PrNode (SolutionID INT, DummyFlag SMALLINT, NodeID INT, VWBasisID SMALLINT);
CREATE TABLE PrOpenInventoryQuality (SolutionID INT, CaseID INT, NodeID INT, QualityID INT,
    StreamID INT, Value DOUBLE);
CREATE TABLE PrPRow (SolutionID INT, CaseID INT, Activity DOUBLE, ModelID INT,
    NumberofDecimals SMALLINT, PRowID INT, PRowText VARCHAR(255), PRowTypeID SMALLINT, PeriodID INT,
    Tag VARCHAR(255), UnitID INT);
CREATE TABLE PrPenalty (SolutionID INT, CaseID INT, Activity DOUBLE, ModelID INT,
    PenaltyTypeID SMALLINT, PeriodID INT, Tag1 VARCHAR(255), Tag2 VARCHAR(255));
CREATE TABLE PrPenaltyType (Description VARCHAR(255), PenaltyTypeID SMALLINT, Tag1 VARCHAR(255),
    Tag2 VARCHAR(255));
CREATE TABLE PrPeriod (SolutionID INT, CaseID INT, Days DOUBLE, Description VARCHAR(255),
    PeriodID INT, ReportFlag SMALLINT, Tag VARCHAR(255));
CREATE TABLE PrProcessCapacity (SolutionID INT, CaseID INT, Description VARCHAR(255), ModelID INT,
    ProcessCapacityID INT, QualityID INT, ReportFlag SMALLINT, ReportOrder SMALLINT,
    Tag VARCHAR(255));
CREATE TABLE PrProcessCapacityLimit (SolutionID INT, CaseID INT, Activity DOUBLE,
    MarginalValue DOUBLE, MaxValue DOUBLE, MinValue DOUBLE, ModelID INT, PeriodID INT,
    ProcessCapacityID INT);
CREATE TABLE PrPumpCapacityLimit (SolutionID INT, CaseID INT, Activity DOUBLE, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, ModelID INT, PeriodID INT, StreamID INT);
CREATE TABLE PrPurchase (SolutionID INT, CaseID INT, Activity DOUBLE, Cost DOUBLE,
    Description VARCHAR(255), MarginalValue DOUBLE, MaxValue DOUBLE, MinValue DOUBLE, NodeID INT,
    PeriodID INT, ReportGroup SMALLINT, ReportOrder SMALLINT, StreamID INT, VWBasisID SMALLINT);
CREATE TABLE PrQuality (SolutionID INT, CaseID INT, Description VARCHAR(255), ModelID INT,
    QualityID INT, ReportOrder SMALLINT, ReportTag VARCHAR(255), VWBasisID SMALLINT);
CREATE TABLE PrRFGArea (Description VARCHAR(255), RFGAreaID SMALLINT);
CREATE TABLE PrRFGBlend (SolutionID INT, CaseID INT, BlendID INT, NodeID INT, PeriodID SMALLINT,
    RFGAreaID SMALLINT, RFGBlendTypeID SMALLINT, RFGEquationID SMALLINT, RFGPhaseID SMALLINT,
    RFGSeasonID SMALLINT);
CREATE TABLE PrRFGBlendType (Description VARCHAR(255), RFGBlendTypeID SMALLINT);
CREATE TABLE PrRFGEquation (Description VARCHAR(255), RFGEquationID SMALLINT);
CREATE TABLE PrRFGPhase (Description VARCHAR(255), RFGPhaseID SMALLINT);
CREATE TABLE PrRFGSeason (Description VARCHAR(255), RFGSeasonID SMALLINT);
CREATE TABLE PrRecursionLog (SolutionID INT, CaseID INT, DistrOutofTolerance INT,
    LPIterations SMALLINT, ObjectiveFunction DOUBLE, PropOutofTolerance INT, RecursionTypeID INT,
    SequenceID INT, SolutionStatus SMALLINT);
CREATE TABLE PrRecursionLogModel (SolutionID INT, CaseID INT, DistrOutofTolerance INT, ModelID INT,
    PropOutofTolerance INT, SequenceID INT);
CREATE TABLE PrSale (SolutionID INT, CaseID INT, Activity DOUBLE, Description VARCHAR(255),
    MarginalValue DOUBLE, MarketID INT, MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT,
    Price DOUBLE, ReportGroup SMALLINT, ReportOrder SMALLINT, StreamID INT, VPRICE DOUBLE,
    VWBasisID SMALLINT);
CREATE TABLE PrSetting (SolutionID INT, CaseID INT, DateValue DATETIME, DoubleValue DOUBLE,
    IntegerValue INT, ModelID INT, SettingTypeID INT, TextValue VARCHAR(255));
CREATE TABLE PrSettingType (DataTypeID SMALLINT, Keyword VARCHAR(255), SettingTypeID INT);
CREATE TABLE PrSolution (SolutionID INT, CompanyName VARCHAR(255), DateTime DATETIME,
    Description VARCHAR(255), MachineName VARCHAR(255), ModelID INT, SystemVersion VARCHAR(255),
    UserName VARCHAR(255));
CREATE TABLE PrSolutionStatus (Description VARCHAR(255), StatusID INT);
CREATE TABLE PrStream (SolutionID INT, CaseID INT, Description VARCHAR(255), DomainTag VARCHAR(255),
    DummyFlag SMALLINT, GlobalReportOrder SMALLINT, LiquidConversion DOUBLE, NodeID INT,
    ReportOrder SMALLINT, ReportTag VARCHAR(255), StreamID INT, Tag VARCHAR(255),
    UserDefinedReportOrder SMALLINT);
CREATE TABLE PrStreamQuality (SolutionID INT, CaseID INT, InitialValue DOUBLE, NodeID INT,
    PeriodID INT, QualityID INT, StreamID INT, Value DOUBLE, OriginID SMALLINT);
CREATE TABLE PrSusceptibility (SolutionID INT, CaseID INT, BlendID INT, InitialValue DOUBLE,
    NodeID INT, PeriodID INT, QualityID INT, UtilityID INT, Value DOUBLE);
CREATE TABLE PrTransfer (SolutionID INT, CaseID INT, Activity DOUBLE, Cost DOUBLE, FromStreamID INT,
    MarginalValue DOUBLE, MaxValue DOUBLE, MinValue DOUBLE, ModeID INT, ModelID INT, NodeFrom INT,
    NodeTo INT, PeriodID INT, StreamID INT, ToStreamID INT, VWBasisID SMALLINT);
CREATE TABLE PrUOMType (SolutionID INT, CaseID INT, Description VARCHAR(255), ModelID INT,
    STDCONV DOUBLE, UOMTypeID SMALLINT);
CREATE TABLE PrUnit (SolutionID INT, CaseID INT, CrudeUnitFlag SMALLINT, Description VARCHAR(255),
    MarginalFlag SMALLINT, ModelID INT, ReportFlag SMALLINT, ReportOrder SMALLINT,
    SpecialUnitFlag SMALLINT, Tag VARCHAR(255), UnitID INT);
CREATE TABLE PrUnitOfMeasure (SolutionID INT, CaseID INT, ModelID INT, StreamID INT,
    UOMTypeID SMALLINT, VWBasisID SMALLINT);
CREATE TABLE PrUnitOperationCapacity (SolutionID INT, CaseID INT, Activity DOUBLE, CapacityID INT,
    FeedFlag SMALLINT, ModelID INT, PeriodID INT, ReportOrder SMALLINT, UnitID INT);
CREATE TABLE PrUnitOperationMaterial (SolutionID INT, CaseID INT, Activity DOUBLE,
    FeedFlag SMALLINT, ModelID INT, PeriodID INT, ReportOrder SMALLINT, StreamID INT, UnitID INT);
CREATE TABLE PrUnitOperationUtility (SolutionID INT, CaseID INT, Activity DOUBLE, FeedFlag SMALLINT,
    ModelID INT, PeriodID INT, ReportOrder SMALLINT, UnitID INT, UtilityID INT);
CREATE TABLE PrUnitProcessLimit (SolutionID INT, CaseID INT, ModelID INT, ProcessCapacityID INT,
    ReportOrder SMALLINT, UnitID INT);
CREATE TABLE PrUnitQuality (SolutionID INT, CaseID INT, ModelID INT, MultiplierValue DOUBLE,
    QualityFlag SMALLINT, QualityID INT, ReportOrder SMALLINT, UnitID INT);
CREATE TABLE PrUtility (SolutionID INT, CaseID INT, Description VARCHAR(255), ModelID INT,
    ReportOrder SMALLINT, Tag VARCHAR(255), UtilityID INT);
CREATE TABLE PrUtilityBalance (SolutionID INT, CaseID INT, Activity DOUBLE, MarginalValue DOUBLE,
    ModelID INT, OutofBalanceFlag SMALLINT, PeriodID INT, Slack DOUBLE, UtilityID INT,
    VWBasisID SMALLINT);
CREATE TABLE PrUtilityLink (SolutionID INT, CaseID INT, DestinationID INT,
    DestinationUnitTypeID INT, FromValue DOUBLE, ModelID INT, PeriodID INT, SourceID INT,
    SourceUnitTypeID INT, ToValue DOUBLE, UtilityID INT);
CREATE TABLE PrUtilityPurchase (SolutionID INT, CaseID INT, Activity DOUBLE, Cost DOUBLE,
    MarginalValue DOUBLE, MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT,
    ReportGroup SMALLINT, ReportOrder SMALLINT, ShadowPrice DOUBLE, UtilityID INT);
CREATE TABLE PrUtilitySale (SolutionID INT, CaseID INT, Activity DOUBLE, MarginalValue DOUBLE,
    MaxValue DOUBLE, MinValue DOUBLE, NodeID INT, PeriodID INT, Price DOUBLE, ReportGroup SMALLINT,
    ReportOrder SMALLINT, UtilityID INT);
CREATE TABLE PrVTW (SolutionID INT, CaseID INT, NodeID INT, PeriodID INT, StreamID INT,
    Value DOUBLE);
