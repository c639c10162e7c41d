-- Sample results, run after schema.sql: what a host writes into the results database when it has
-- solved two models. Case 1 of each solution is written out; case 2 is case 1 with other
-- activities (the copies at the end). HomeDirectory is set by the host (examples/ReportHost).
--
-- Solution 1: a single-plant multi-period model, GULF (model 1), three periods.
-- Solution 2: a multi-plant multi-period model: the global model GLOBAL (10), the local models
--   NORTH (11) and SOUTH (12), the depot DEPOT (20) and the markets EAST (1) and WEST (2); two
--   periods.
-- Solution 3: solution 2 as a multi-plant model of one period, its first (the copies before case 2).

INSERT INTO PrSolutionStatus (StatusID, Description) VALUES (1, 'Optimal'), (2, 'Infeasible');

INSERT INTO PrSolution (SolutionID, SystemVersion, DateTime, Description, ModelID, CompanyName, UserName, MachineName)
VALUES (1, '14.05', '2026-12-01 08:30:00', 'Gulf refinery, quarter plan', 1, 'Gulf Refining', 'planner', 'PLANHOST'),
       (2, '14.05', '2026-12-02 09:15:00', 'North and south plants, two months', 10, 'Gulf Refining', 'planner', 'PLANHOST'),
       (3, '14.05', '2026-12-03 10:40:00', 'North and south plants, one month', 10, 'Gulf Refining', 'planner', 'PLANHOST');

INSERT INTO PrModel (SolutionID, ModelID, ModelName, HomeDirectory, ModelTypeID, Tag, Description, ReportFlag)
VALUES (1, 1, 'GULF', '', 1, 'GULF', 'Gulf refinery', 1),
       (2, 10, 'GLOBAL', '', 3, 'GLOBAL', 'Two-plant network', 1),
       (2, 11, 'NORTH', '', 0, 'NORTH', 'North refinery', 1),
       (2, 12, 'SOUTH', '', 0, 'SOUTH', 'South refinery', 1),
       (3, 10, 'GLOBAL', '', 2, 'GLOBAL', 'Two-plant network', 1),
       (3, 11, 'NORTH', '', 0, 'NORTH', 'North refinery', 1),
       (3, 12, 'SOUTH', '', 0, 'SOUTH', 'South refinery', 1);

INSERT INTO PrNode (SolutionID, NodeID, VWBasisID, DummyFlag)
VALUES (1, 1, 1, 0), (2, 10, 1, 0), (2, 11, 1, 0), (2, 12, 1, 0), (2, 20, 1, 1);

INSERT INTO PrDepot (SolutionID, DepotID, Tag, Description) VALUES (2, 20, 'DEPOT', 'Coastal depot');

INSERT INTO PrCase (SolutionID, CaseID, Description, ObjectiveFunction, SolutionStatus, Passes,
    PropOutofTolerance, DistrOutofTolerance, OptimizerVersion, NOTE01, NOTE02, LimitedByMinMax)
VALUES (1, 1, 'Base plan', 27682.48, 1, 6, 0, 0, '14.05', 'Crude slate as contracted', 'Fuel oil and naphtha balances relaxed by penalties', 0),
       (1, 2, 'High diesel demand', 30450.73, 1, 7, 0, 0, '14.05', 'Diesel demand up ten percent', 'Brent limited', 0),
       (2, 1, 'Base plan', 2410.50, 1, 8, 0, 0, '14.05', 'Both plants running', NULL, 0),
       (2, 2, 'North turnaround', 2105.10, 1, 9, 0, 0, '14.05', 'North crude unit at half rate', NULL, 0);

INSERT INTO PrMarket (SolutionID, CaseID, MarketID, Tag, Description, DummyFlag)
VALUES (2, 1, 1, 'EAST', 'East market', 0), (2, 1, 2, 'WEST', 'West market', 0);

INSERT INTO PrPeriod (SolutionID, CaseID, PeriodID, Tag, Description, Days, ReportFlag)
VALUES (1, 1, 1, 'JAN', 'January', 31, 1), (1, 1, 2, 'FEB', 'February', 28, 1), (1, 1, 3, 'MAR', 'March', 31, 1),
       (2, 1, 1, 'JAN', 'January', 31, 1), (2, 1, 2, 'FEB', 'February', 28, 1);

-- Streams: crudes bought, products sold. Each node has its own stream list.
INSERT INTO PrStream (SolutionID, CaseID, NodeID, StreamID, Tag, ReportTag, Description, DomainTag,
    DummyFlag, ReportOrder, GlobalReportOrder, UserDefinedReportOrder, LiquidConversion)
VALUES (1, 1, 1, 1, 'ANS', 'ANS', 'Alaska North Slope crude', 'ANS', 0, 1, 1, 1, 6.29),
       (1, 1, 1, 2, 'BRT', 'BRT', 'Brent crude', 'BRT', 0, 2, 2, 2, 6.29),
       (1, 1, 1, 3, 'NAP', 'NAP', 'Naphtha', 'NAP', 0, 3, 3, 3, 6.29),
       (1, 1, 1, 4, 'DSL', 'DSL', 'Diesel', 'DSL', 0, 4, 4, 4, 6.29),
       (1, 1, 1, 5, 'FO', 'FO', 'Fuel oil', 'FO', 0, 5, 5, 5, 6.29),
       (2, 1, 10, 1, 'ANS', 'ANS', 'Alaska North Slope crude', 'ANS', 0, 1, 1, 1, 6.29),
       (2, 1, 10, 4, 'DSL', 'DSL', 'Diesel', 'DSL', 0, 4, 4, 4, 6.29),
       (2, 1, 11, 1, 'ANS', 'ANS', 'Alaska North Slope crude', 'ANS', 0, 1, 1, 1, 6.29),
       (2, 1, 11, 3, 'NAP', 'NAP', 'Naphtha', 'NAP', 0, 3, 3, 3, 6.29),
       (2, 1, 11, 4, 'DSL', 'DSL', 'Diesel', 'DSL', 0, 4, 4, 4, 6.29),
       (2, 1, 12, 1, 'ANS', 'ANS', 'Alaska North Slope crude', 'ANS', 0, 1, 1, 1, 6.29),
       (2, 1, 12, 3, 'NAP', 'NAP', 'Naphtha', 'NAP', 0, 3, 3, 3, 6.29),
       (2, 1, 12, 4, 'DSL', 'DSL', 'Diesel', 'DSL', 0, 4, 4, 4, 6.29),
       (2, 1, 20, 4, 'DSL', 'DSL', 'Diesel', 'DSL', 0, 4, 4, 4, 6.29);

INSERT INTO PrPurchase (SolutionID, CaseID, NodeID, PeriodID, StreamID, Activity, Cost, MinValue,
    MaxValue, MarginalValue, Description, ReportGroup, ReportOrder, VWBasisID)
VALUES (1, 1, 1, 1, 1, 100.0, 62.50, 0, 150, 0, 'Alaska North Slope crude', 1, 1, 1),
       (1, 1, 1, 2, 1, 110.0, 63.00, 0, 150, 0, 'Alaska North Slope crude', 1, 1, 1),
       (1, 1, 1, 3, 1, 95.0, 61.75, 0, 150, 0, 'Alaska North Slope crude', 1, 1, 1),
       (1, 1, 1, 1, 2, 40.0, 66.10, 0, 40, 1.25, 'Brent crude', 1, 2, 1),
       (1, 1, 1, 2, 2, 40.0, 66.40, 0, 40, 1.10, 'Brent crude', 1, 2, 1),
       (1, 1, 1, 3, 2, 35.5, 65.90, 0, 40, 0, 'Brent crude', 1, 2, 1),
       (2, 1, 11, 1, 1, 80.0, 62.50, 0, 120, 0, 'Alaska North Slope crude', 1, 1, 1),
       (2, 1, 11, 2, 1, 85.0, 63.00, 0, 120, 0, 'Alaska North Slope crude', 1, 1, 1),
       (2, 1, 12, 1, 1, 60.0, 62.80, 0, 90, 0, 'Alaska North Slope crude', 1, 1, 1),
       (2, 1, 12, 2, 1, 65.0, 63.20, 0, 90, 0, 'Alaska North Slope crude', 1, 1, 1);

INSERT INTO PrSale (SolutionID, CaseID, NodeID, PeriodID, StreamID, MarketID, Activity, Price, VPRICE,
    MinValue, MaxValue, MarginalValue, Description, ReportGroup, ReportOrder, VWBasisID)
VALUES (1, 1, 1, 1, 3, 0, 30.0, 58.20, 58.20, 0, 60, 0, 'Naphtha', 3, 3, 1),
       (1, 1, 1, 2, 3, 0, 33.0, 58.60, 58.60, 0, 60, 0, 'Naphtha', 3, 3, 1),
       (1, 1, 1, 3, 3, 0, 29.5, 57.90, 57.90, 0, 60, 0, 'Naphtha', 3, 3, 1),
       (1, 1, 1, 1, 4, 0, 70.0, 78.40, 78.40, 0, 80, 0, 'Diesel', 3, 4, 1),
       (1, 1, 1, 2, 4, 0, 75.0, 79.10, 79.10, 0, 80, 0, 'Diesel', 3, 4, 1),
       (1, 1, 1, 3, 4, 0, 66.0, 77.80, 77.80, 0, 80, 0, 'Diesel', 3, 4, 1),
       (1, 1, 1, 1, 5, 0, 40.0, 48.00, 48.00, 0, 50, 0, 'Fuel oil', 3, 5, 1),
       (1, 1, 1, 2, 5, 0, 42.0, 48.30, 48.30, 0, 50, 0, 'Fuel oil', 3, 5, 1),
       (1, 1, 1, 3, 5, 0, 35.0, 47.60, 47.60, 0, 50, 0, 'Fuel oil', 3, 5, 1),
       (2, 1, 11, 1, 4, 1, 50.0, 78.40, 78.40, 0, 70, 0, 'Diesel', 1, 4, 1),
       (2, 1, 11, 2, 4, 1, 52.0, 79.10, 79.10, 0, 70, 0, 'Diesel', 1, 4, 1),
       (2, 1, 12, 1, 4, 2, 38.0, 78.90, 78.90, 0, 50, 0, 'Diesel', 1, 4, 1),
       (2, 1, 12, 2, 4, 2, 41.0, 79.50, 79.50, 0, 50, 0, 'Diesel', 1, 4, 1),
       (2, 1, 11, 1, 3, 1, 25.0, 58.20, 58.20, 0, 40, 0, 'Naphtha', 1, 3, 1),
       (2, 1, 12, 1, 3, 2, 18.0, 58.40, 58.40, 0, 40, 0, 'Naphtha', 1, 3, 1);

-- Material balance rows: Activity is the row's imbalance (0 when balanced), MarginalValue the
-- stream's value; OutofBalanceFlag 1 marks a stream left out of balance.
INSERT INTO PrMaterialBalance (SolutionID, CaseID, ModelID, PeriodID, StreamID, Activity, Slack,
    MarginalValue, VWBasisID, VWBasisConverted, OutofBalanceFlag)
VALUES (1, 1, 1, 1, 1, 0, 0, 62.50, 1, 0, 0), (1, 1, 1, 1, 2, 0, 0, 67.35, 1, 0, 0),
       (1, 1, 1, 1, 3, 0, 0, 58.20, 1, 0, 0), (1, 1, 1, 1, 4, 0, 0, 78.40, 1, 0, 0),
       (1, 1, 1, 1, 5, 0.35, -0.35, 48.00, 1, 0, 1),
       (1, 1, 1, 2, 1, 0, 0, 63.00, 1, 0, 0), (1, 1, 1, 2, 2, 0, 0, 67.50, 1, 0, 0),
       (1, 1, 1, 2, 3, 0, 0, 58.60, 1, 0, 0), (1, 1, 1, 2, 4, 0, 0, 79.10, 1, 0, 0),
       (1, 1, 1, 2, 5, 0, 0, 48.30, 1, 0, 0),
       (1, 1, 1, 3, 1, 0, 0, 61.75, 1, 0, 0), (1, 1, 1, 3, 2, 0, 0, 65.90, 1, 0, 0),
       (1, 1, 1, 3, 3, -0.12, 0.12, 57.90, 1, 0, 1), (1, 1, 1, 3, 4, 0, 0, 77.80, 1, 0, 0),
       (1, 1, 1, 3, 5, 0, 0, 47.60, 1, 0, 0),
       (2, 1, 11, 1, 1, 80.0, 0, 62.50, 1, 0, 0), (2, 1, 12, 1, 1, 60.0, 0, 62.80, 1, 0, 0);

-- Process units and what they take in (FeedFlag 1) and give out.
INSERT INTO PrUnit (SolutionID, CaseID, ModelID, UnitID, Tag, Description, ReportFlag, ReportOrder,
    MarginalFlag, SpecialUnitFlag, CrudeUnitFlag)
VALUES (1, 1, 1, 1, 'CDU', 'Crude distillation', 1, 1, 1, 0, 1),
       (1, 1, 1, 2, 'HDS', 'Diesel hydrotreater', 1, 2, 0, 0, 0),
       (2, 1, 11, 1, 'CDU', 'Crude distillation', 1, 1, 0, 0, 1),
       (2, 1, 12, 1, 'CDU', 'Crude distillation', 1, 1, 0, 0, 1);

INSERT INTO PrUnitOperationMaterial (SolutionID, CaseID, ModelID, PeriodID, UnitID, StreamID, Activity,
    FeedFlag, ReportOrder)
VALUES (2, 1, 11, 1, 1, 1, 80.0, 1, 1), (2, 1, 12, 1, 1, 1, 60.0, 1, 1);

INSERT INTO PrUtility (SolutionID, CaseID, ModelID, UtilityID, Tag, Description, ReportOrder)
VALUES (1, 1, 1, 1, 'KWH', 'Electric power', 1), (1, 1, 1, 2, 'FUL', 'Fuel', 2),
       (2, 1, 11, 1, 'KWH', 'Electric power', 1), (2, 1, 12, 1, 'KWH', 'Electric power', 1);

INSERT INTO PrUtilityPurchase (SolutionID, CaseID, NodeID, PeriodID, UtilityID, Activity, Cost, MinValue,
    MaxValue, MarginalValue, ShadowPrice, ReportGroup, ReportOrder)
VALUES (1, 1, 1, 1, 1, 1200.0, 0.08, 0, 5000, 0, 0.08, 5, 1), (1, 1, 1, 2, 1, 1300.0, 0.08, 0, 5000, 0, 0.08, 5, 1),
       (1, 1, 1, 3, 1, 1150.0, 0.08, 0, 5000, 0, 0.08, 5, 1),
       (2, 1, 11, 1, 1, 900.0, 0.07, 0, 4000, 0, 0.07, 1, 1), (2, 1, 12, 1, 1, 700.0, 0.09, 0, 4000, 0, 0.09, 1, 1);

INSERT INTO PrCapacity (SolutionID, CaseID, ModelID, CapacityID, Tag, Description, ReportFlag, ReportOrder)
VALUES (1, 1, 1, 1, 'CCDU', 'Crude unit capacity', 1, 1), (1, 1, 1, 2, 'CHDS', 'Hydrotreater capacity', 1, 2),
       (2, 1, 11, 1, 'CCDU', 'Crude unit capacity', 1, 1), (2, 1, 12, 1, 'CCDU', 'Crude unit capacity', 1, 1);

INSERT INTO PrCapacityLimit (SolutionID, CaseID, ModelID, PeriodID, CapacityID, Activity, MinValue,
    MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 1, 140.0, 50, 150, 0), (1, 1, 1, 2, 1, 150.0, 50, 150, 2.75), (1, 1, 1, 3, 1, 130.5, 50, 150, 0),
       (1, 1, 1, 1, 2, 70.0, 0, 90, 0), (1, 1, 1, 2, 2, 75.0, 0, 90, 0), (1, 1, 1, 3, 2, 66.0, 0, 90, 0),
       (2, 1, 11, 1, 1, 80.0, 40, 120, 0), (2, 1, 12, 1, 1, 60.0, 30, 90, 0);

-- Economic summary lines of a plant (EconomicSummaryDataSrc.CreateEconomicSumList): 8 sales and
-- 7 purchases make the Gross Margin; 9 utility purchases, 10 utility sales and the fixed costs make
-- the Net Operating Margin; 17 penalties joins 9 and 10 in the Net Variable Margin, which is the
-- objective. Activity is
-- signed (costs negative) in thousands of money a day; the Obj Fn sums them times the period days.
INSERT INTO PrEconomicSummaryType (EconomicSummaryTypeID, Description)
VALUES (7, 'Raw Material Purchases'), (8, 'Product Sales'), (9, 'Utility Purchases'), (10, 'Utility Sales'),
       (17, 'Penalty Costs');

INSERT INTO PrEconomicSummary (SolutionID, CaseID, ModelID, PeriodID, EconomicSummaryTypeID, Activity)
VALUES (1, 1, 1, 1, 8, 9154.0), (1, 1, 1, 1, 7, -8894.0), (1, 1, 1, 1, 9, -140.1978), (1, 1, 1, 1, 10, 162.0),
       (1, 1, 1, 1, 17, -3.0), (1, 1, 1, 2, 8, 9894.9), (1, 1, 1, 2, 7, -9586.0), (1, 1, 1, 2, 9, -155.56994),
       (1, 1, 1, 2, 10, 177.5), (1, 1, 1, 2, 17, -4.0), (1, 1, 1, 3, 8, 8508.85), (1, 1, 1, 3, 7, -8205.7),
       (1, 1, 1, 3, 9, -132.4202), (1, 1, 1, 3, 10, 149.5), (1, 1, 1, 3, 17, -1.25),
       (2, 1, 11, 1, 7, -5000.0), (2, 1, 11, 1, 8, 5375.0), (2, 1, 12, 1, 7, -3768.0), (2, 1, 12, 1, 8, 4050.0);

-- Fixed costs are in money a day (not thousands): the reports scale them by MSCALE only.
INSERT INTO PrFixedCost (SolutionID, CaseID, ModelID, SequenceID, Description, Value)
VALUES (1, 1, 1, 1, 'Labour', 60000.0), (1, 1, 1, 2, 'Maintenance', 40000.0), (2, 1, 11, 1, 'Labour', 90000.0);

INSERT INTO PrInventory (SolutionID, CaseID, NodeID, PeriodID, StreamID, Opening, Closing, Target,
    MinValue, MaxValue, MarginalValue, ReportOrder, VWBasisID)
VALUES (1, 1, 1, 1, 4, 20.0, 25.0, 22.0, 5, 40, 0, 4, 1), (1, 1, 1, 2, 4, 25.0, 18.0, 22.0, 5, 40, 0, 4, 1),
       (1, 1, 1, 3, 4, 18.0, 22.0, 22.0, 5, 40, 0, 4, 1),
       (2, 1, 20, 1, 4, 10.0, 12.0, 10.0, 0, 30, 0, 4, 1), (2, 1, 20, 2, 4, 12.0, 9.0, 10.0, 0, 30, 0, 4, 1);

INSERT INTO PrTransfer (SolutionID, CaseID, ModelID, PeriodID, ModeID, NodeFrom, NodeTo, StreamID,
    FromStreamID, ToStreamID, Activity, Cost, MinValue, MaxValue, MarginalValue, VWBasisID)
VALUES (2, 1, 10, 1, 1, 11, 20, 4, 4, 4, 12.0, 1.50, 0, 30, 0, 1), (2, 1, 10, 2, 1, 11, 20, 4, 4, 4, 10.0, 1.50, 0, 30, 0, 1);

INSERT INTO PrMode (SolutionID, CaseID, ModeID, Tag, Description, DummyFlag)
VALUES (2, 1, 1, 'PIP', 'Pipeline', 0);

-- Capacities and recursion
-- Process limits (no quality: the tag is the label), blender capacities with the blends DSL and FO
-- they make, pumping limits on two blend components, and the recursion log of the six passes.
INSERT INTO PrProcessCapacity (SolutionID, CaseID, ModelID, ProcessCapacityID, Tag, Description,
    ReportFlag, ReportOrder, QualityID)
VALUES (1, 1, 1, 10, 'FCDU', 'CDU furnace duty', 1, 1, NULL),
       (1, 1, 1, 11, 'H2HD', 'HDS hydrogen use', 1, 2, NULL);

INSERT INTO PrProcessCapacityLimit (SolutionID, CaseID, ModelID, PeriodID, ProcessCapacityID, Activity,
    MinValue, MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 10, 85.2, 0, 95, 0), (1, 1, 1, 2, 10, 91.3, 0, 95, 0), (1, 1, 1, 3, 10, 79.4, 0, 95, 0),
       (1, 1, 1, 1, 11, 12.6, 2, 13.5, 0), (1, 1, 1, 2, 11, 13.5, 2, 13.5, 4.2), (1, 1, 1, 3, 11, 11.9, 2, 13.5, 0);

INSERT INTO PrBlenderCapacity (SolutionID, CaseID, ModelID, BlenderCapacityID, Tag, Description, ReportOrder)
VALUES (1, 1, 1, 1, 'BLN1', 'Distillate blender', 1), (1, 1, 1, 2, 'BLN2', 'Fuel oil blender', 2);

-- BLN1 makes all the diesel and part of the fuel oil, BLN2 the rest of the fuel oil; each
-- blender's activity is the sum of its blends.
INSERT INTO PrBlenderCapacityLimit (SolutionID, CaseID, ModelID, PeriodID, BlenderCapacityID, Activity,
    MinValue, MaxValue, MarginalValue, UOMTypeID)
VALUES (1, 1, 1, 1, 1, 80.0, 0, 80, 0.85, 1), (1, 1, 1, 2, 1, 80.0, 0, 80, 1.40, 1), (1, 1, 1, 3, 1, 78.0, 0, 80, 0, 1),
       (1, 1, 1, 1, 2, 30.0, 10, 45, 0, 1), (1, 1, 1, 2, 2, 37.0, 10, 45, 0, 1), (1, 1, 1, 3, 2, 23.0, 10, 45, 0, 1);

INSERT INTO PrBlenderBlendQuantity (SolutionID, CaseID, ModelID, PeriodID, BlenderCapacityID, BlendID, Activity)
VALUES (1, 1, 1, 1, 1, 4, 70.0), (1, 1, 1, 2, 1, 4, 75.0), (1, 1, 1, 3, 1, 4, 66.0),
       (1, 1, 1, 1, 1, 5, 10.0), (1, 1, 1, 2, 1, 5, 5.0), (1, 1, 1, 3, 1, 5, 12.0),
       (1, 1, 1, 1, 2, 5, 30.0), (1, 1, 1, 2, 2, 5, 37.0), (1, 1, 1, 3, 2, 5, 23.0);

INSERT INTO PrBlenderCapacityMember (SolutionID, CaseID, ModelID, BlenderCapacityID, BlendID)
VALUES (1, 1, 1, 1, 4), (1, 1, 1, 1, 5), (1, 1, 1, 2, 5);

INSERT INTO PrPumpCapacityLimit (SolutionID, CaseID, ModelID, PeriodID, StreamID, Activity, MinValue,
    MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 51, 62.0, 0, 75, 0), (1, 1, 1, 2, 51, 66.5, 0, 75, 0), (1, 1, 1, 3, 51, 58.0, 0, 75, 0),
       (1, 1, 1, 1, 54, 34.0, 0, 38, 0), (1, 1, 1, 2, 54, 38.0, 0, 38, 0.65), (1, 1, 1, 3, 54, 30.5, 0, 38, 0);

-- Recursion: six passes (PrCase.Passes), converging on the case's objective function.
INSERT INTO PrRecursionLog (SolutionID, CaseID, SequenceID, ObjectiveFunction, SolutionStatus,
    RecursionTypeID, LPIterations, PropOutofTolerance, DistrOutofTolerance)
VALUES (1, 1, 1, 27215.3920, 1, 1, 142, 9, 4), (1, 1, 2, 27583.0410, 1, 1, 37, 5, 2),
       (1, 1, 3, 27655.2870, 1, 1, 21, 3, 1), (1, 1, 4, 27676.9140, 1, 1, 12, 1, 0),
       (1, 1, 5, 27682.1120, 1, 1, 6, 0, 0), (1, 1, 6, 27682.4800, 1, 1, 3, 0, 0);

INSERT INTO PrRecursionLogModel (SolutionID, CaseID, ModelID, SequenceID, PropOutofTolerance, DistrOutofTolerance)
VALUES (1, 1, 1, 1, 9, 4), (1, 1, 1, 2, 5, 2), (1, 1, 1, 3, 3, 1), (1, 1, 1, 4, 1, 0), (1, 1, 1, 5, 0, 0),
       (1, 1, 1, 6, 0, 0);

-- General recursion: the same two pairs in each period, in SequenceID order.
INSERT INTO PrGeneralRecursion (SolutionID, CaseID, ModelID, PeriodID, SequenceID, IndependentVar,
    DependentVar, CoefficientValue, InitialValue)
VALUES (1, 1, 1, 1, 1, 'HDSFEED', 'HDSH2', 0.0185, 0.0170), (1, 1, 1, 1, 2, 'CDUFEED', 'CDUFUEL', 0.0212, 0.0200),
       (1, 1, 1, 2, 1, 'HDSFEED', 'HDSH2', 0.0188, 0.0170), (1, 1, 1, 2, 2, 'CDUFEED', 'CDUFUEL', 0.0209, 0.0200),
       (1, 1, 1, 3, 1, 'HDSFEED', 'HDSH2', 0.0181, 0.0170), (1, 1, 1, 3, 2, 'CDUFEED', 'CDUFUEL', 0.0215, 0.0200);

-- Blends
-- Specification blends DSL and FO (BlendTypeID 2), formula blends CUT and FLX (BlendTypeID 1); the
-- components are new streams 50-61. Quantities are per day, in thousands; FO takes CUT and FLX.
INSERT INTO PrStream (SolutionID, CaseID, NodeID, StreamID, Tag, ReportTag, Description, DomainTag,
    DummyFlag, ReportOrder, GlobalReportOrder, UserDefinedReportOrder, LiquidConversion)
VALUES (1, 1, 1, 50, 'SRD', 'SRD', 'Straight-run diesel', 'SRD', 0, 50, 50, 50, 6.29),
       (1, 1, 1, 51, 'HDD', 'HDD', 'Hydrotreated diesel', 'HDD', 0, 51, 51, 51, 6.29),
       (1, 1, 1, 52, 'KER', 'KER', 'Kerosene', 'KER', 0, 52, 52, 52, 6.29),
       (1, 1, 1, 53, 'LCO', 'LCO', 'Light cycle oil', 'LCO', 0, 53, 53, 53, 6.29),
       (1, 1, 1, 54, 'RES', 'RES', 'Atmospheric residue', 'RES', 0, 54, 54, 54, 6.29),
       (1, 1, 1, 60, 'CUT', 'CUT', 'Cutter stock', 'CUT', 0, 60, 60, 60, 6.29),
       (1, 1, 1, 61, 'FLX', 'FLX', 'Flux oil', 'FLX', 0, 61, 61, 61, 6.29);
INSERT INTO PrQuality (SolutionID, CaseID, ModelID, QualityID, ReportTag, Description, ReportOrder, VWBasisID)
VALUES (1, 1, 1, 1, 'SPG', 'Specific gravity', 1, 1),
       (1, 1, 1, 2, 'SUL', 'Sulfur, wt%', 2, 0),
       (1, 1, 1, 3, 'CET', 'Cetane index', 3, 1),
       (1, 1, 1, 4, 'VIS', 'Viscosity at 50 C, cSt', 4, 1),
       (1, 1, 1, 5, 'PPT', 'Pour point, deg C', 5, 1),
       (1, 1, 1, 6, 'CTI', 'Cetane improver, vol fraction', 6, 1),
       (1, 1, 1, 7, 'PPD', 'Pour point depressant, vol fraction', 7, 1);
INSERT INTO PrBlend (SolutionID, CaseID, NodeID, BlendID, BlendTypeID, ReportOrder)
VALUES (1, 1, 1, 4, 2, 1), (1, 1, 1, 5, 2, 2), (1, 1, 1, 60, 1, 3), (1, 1, 1, 61, 1, 4);
INSERT INTO PrBlendQuantity (SolutionID, CaseID, NodeID, PeriodID, BlendID, VolActivity, WgtActivity)
VALUES (1, 1, 1, 1, 4, 70.0, 9.2991), (1, 1, 1, 2, 4, 75.0, 9.9618), (1, 1, 1, 3, 4, 66.0, 8.7677),
       (1, 1, 1, 1, 5, 40.0, 6.15), (1, 1, 1, 2, 5, 42.0, 6.4547), (1, 1, 1, 3, 5, 35.0, 5.3813),
       (1, 1, 1, 1, 60, 4.0, 0.5584), (1, 1, 1, 2, 60, 4.5, 0.6282), (1, 1, 1, 3, 60, 3.5, 0.4886),
       (1, 1, 1, 1, 61, 3.0, 0.4233), (1, 1, 1, 2, 61, 3.0, 0.4233), (1, 1, 1, 3, 61, 2.625, 0.3704);
-- LCO (53) is offered to DSL but not used: it is listed under Component Excluded.
INSERT INTO PrBlendRecipe (SolutionID, CaseID, NodeID, PeriodID, BlendID, StreamID, VolActivity, WgtActivity,
    VolMarginalValue)
VALUES (1, 1, 1, 1, 4, 50, 28.0, 3.7619, 0.0), (1, 1, 1, 1, 4, 51, 35.0, 4.6468, 0.0), (1, 1, 1, 1, 4, 52, 7.0, 0.8904, 0.0),
       (1, 1, 1, 1, 4, 53, 0.0, 0.0, -72.85), (1, 1, 1, 2, 4, 50, 29.0, 3.8963, 0.0), (1, 1, 1, 2, 4, 51, 38.5, 5.1115, 0.0),
       (1, 1, 1, 2, 4, 52, 7.5, 0.954, 0.0), (1, 1, 1, 2, 4, 53, 0.0, 0.0, -61.32), (1, 1, 1, 3, 4, 50, 26.4, 3.547, 0.0),
       (1, 1, 1, 3, 4, 51, 33.0, 4.3812, 0.0), (1, 1, 1, 3, 4, 52, 6.6, 0.8395, 0.0), (1, 1, 1, 3, 4, 53, 0.0, 0.0, -70.06),
       (1, 1, 1, 1, 5, 54, 33.0, 5.1683, 0.0), (1, 1, 1, 1, 5, 60, 4.0, 0.5584, 0.0), (1, 1, 1, 1, 5, 61, 3.0, 0.4233, 0.0),
       (1, 1, 1, 2, 5, 54, 34.5, 5.4032, 0.0), (1, 1, 1, 2, 5, 60, 4.5, 0.6282, 0.0), (1, 1, 1, 2, 5, 61, 3.0, 0.4233, 0.0),
       (1, 1, 1, 3, 5, 54, 28.875, 4.5223, 0.0), (1, 1, 1, 3, 5, 60, 3.5, 0.4886, 0.0), (1, 1, 1, 3, 5, 61, 2.625, 0.3704, 0.0),
       (1, 1, 1, 1, 60, 52, 1.6, 0.2035, 0.0), (1, 1, 1, 1, 60, 53, 2.4, 0.3549, 0.0), (1, 1, 1, 2, 60, 52, 1.8, 0.229, 0.0),
       (1, 1, 1, 2, 60, 53, 2.7, 0.3992, 0.0), (1, 1, 1, 3, 60, 52, 1.4, 0.1781, 0.0), (1, 1, 1, 3, 60, 53, 2.1, 0.3105, 0.0),
       (1, 1, 1, 1, 61, 50, 1.5, 0.2015, 0.0), (1, 1, 1, 1, 61, 53, 1.5, 0.2218, 0.0), (1, 1, 1, 2, 61, 50, 1.5, 0.2015, 0.0),
       (1, 1, 1, 2, 61, 53, 1.5, 0.2218, 0.0), (1, 1, 1, 3, 61, 50, 1.3125, 0.1763, 0.0), (1, 1, 1, 3, 61, 53, 1.3125, 0.1941, 0.0);
-- Qualities: OriginID 0 is a bounded quality; a binding one has a marginal value (P1 and P3). FO pour
-- point has OriginID 1 (from a blend index).
INSERT INTO PrBlendQuality (SolutionID, CaseID, NodeID, PeriodID, BlendID, QualityID, BlendValue, Value,
    InitialValue, MinValue, MaxValue, MarginalValue, OriginID, ReportOrder)
VALUES (1, 1, 1, 1, 4, 1, 0.8355, 0.8355, 0.8355, 0.82, 0.86, 0.0, 0, 1),
       (1, 1, 1, 1, 4, 2, 0.05, 0.05, 0.05, NULL, 0.05, 812.5, 0, 2),
       (1, 1, 1, 1, 4, 3, 51.0, 51.0, 51.0, 51.0, NULL, -35.2, 0, 3),
       (1, 1, 1, 1, 4, 4, 2.7436, 2.7436, 2.7436, 2.0, 4.5, 0.0, 0, 4),
       (1, 1, 1, 1, 4, 5, -11.4, -11.4, -11.4, NULL, -6.0, 0.0, 0, 5),
       (1, 1, 1, 1, 4, 6, 0.0005, 0.0005, 0.0005, NULL, 0.001, 0.0, 0, 6),
       (1, 1, 1, 2, 4, 1, 0.8354, 0.8354, 0.8354, 0.82, 0.86, 0.0, 0, 1),
       (1, 1, 1, 2, 4, 2, 0.0488, 0.0488, 0.0488, NULL, 0.05, 0.0, 0, 2),
       (1, 1, 1, 2, 4, 3, 51.04, 51.04, 51.04, 51.0, NULL, 0.0, 0, 3),
       (1, 1, 1, 2, 4, 4, 2.7401, 2.7401, 2.7401, 2.0, 4.5, 0.0, 0, 4),
       (1, 1, 1, 2, 4, 5, -11.44, -11.44, -11.44, NULL, -6.0, 0.0, 0, 5),
       (1, 1, 1, 2, 4, 6, 0.0005, 0.0005, 0.0005, NULL, 0.001, 0.0, 0, 6),
       (1, 1, 1, 3, 4, 1, 0.8355, 0.8355, 0.8355, 0.82, 0.86, 0.0, 0, 1),
       (1, 1, 1, 3, 4, 2, 0.05, 0.05, 0.05, NULL, 0.05, 812.5, 0, 2),
       (1, 1, 1, 3, 4, 3, 51.0, 51.0, 51.0, 51.0, NULL, -35.2, 0, 3),
       (1, 1, 1, 3, 4, 4, 2.7436, 2.7436, 2.7436, 2.0, 4.5, 0.0, 0, 4),
       (1, 1, 1, 3, 4, 5, -11.4, -11.4, -11.4, NULL, -6.0, 0.0, 0, 5),
       (1, 1, 1, 3, 4, 6, 0.0005, 0.0005, 0.0005, NULL, 0.001, 0.0, 0, 6),
       (1, 1, 1, 1, 5, 1, 0.967, 0.967, 0.967, NULL, 0.991, 0.0, 0, 1),
       (1, 1, 1, 1, 5, 2, 1.2, 1.2, 1.2, NULL, 1.2, 18.4, 0, 2),
       (1, 1, 1, 1, 5, 4, 180.0, 180.0, 180.0, NULL, 180.0, 0.052, 0, 4),
       (1, 1, 1, 1, 5, 5, 12.5325, 12.5325, 12.5325, NULL, 24.0, 0.0, 1, 5),
       (1, 1, 1, 1, 5, 7, 0.0002, 0.0002, 0.0002, NULL, 0.0005, 0.0, 0, 7),
       (1, 1, 1, 2, 5, 1, 0.9666, 0.9666, 0.9666, NULL, 0.991, 0.0, 0, 1),
       (1, 1, 1, 2, 5, 2, 1.1967, 1.1967, 1.1967, NULL, 1.2, 0.0, 0, 2),
       (1, 1, 1, 2, 5, 4, 172.6726, 172.6726, 172.6726, NULL, 180.0, 0.0, 0, 4),
       (1, 1, 1, 2, 5, 5, 12.3429, 12.3429, 12.3429, NULL, 24.0, 0.0, 1, 5),
       (1, 1, 1, 2, 5, 7, 0.0002, 0.0002, 0.0002, NULL, 0.0005, 0.0, 0, 7),
       (1, 1, 1, 3, 5, 1, 0.967, 0.967, 0.967, NULL, 0.991, 0.0, 0, 1),
       (1, 1, 1, 3, 5, 2, 1.2, 1.2, 1.2, NULL, 1.2, 18.4, 0, 2),
       (1, 1, 1, 3, 5, 4, 180.0, 180.0, 180.0, NULL, 180.0, 0.052, 0, 4),
       (1, 1, 1, 3, 5, 5, 12.5325, 12.5325, 12.5325, NULL, 24.0, 0.0, 1, 5),
       (1, 1, 1, 3, 5, 7, 0.0002, 0.0002, 0.0002, NULL, 0.0005, 0.0, 0, 7);
-- Component qualities, the same in each period of case 1.
CREATE TEMP TABLE BlendStreamQuality (StreamID INT, QualityID INT, Value DOUBLE);
INSERT INTO BlendStreamQuality (StreamID, QualityID, Value)
VALUES (50, 1, 0.845), (50, 2, 0.0938), (50, 3, 50.0), (50, 4, 3.2), (50, 5, -6.0),
       (51, 1, 0.835), (51, 2, 0.005), (51, 3, 53.0), (51, 4, 2.9), (51, 5, -9.0),
       (52, 1, 0.8), (52, 2, 0.1), (52, 3, 45.0), (52, 4, 1.3), (52, 5, -45.0),
       (53, 1, 0.93), (53, 2, 0.4), (53, 3, 25.0), (53, 4, 2.6), (53, 5, -3.0),
       (54, 1, 0.985), (54, 2, 1.3759), (54, 4, 1334.3), (54, 5, 18.0), (60, 1, 0.878),
       (60, 2, 0.2907), (60, 4, 1.92), (60, 5, -19.8), (61, 1, 0.8875), (61, 2, 0.2542),
       (61, 4, 2.88), (61, 5, -4.5);
INSERT INTO PrStreamQuality (SolutionID, CaseID, NodeID, PeriodID, StreamID, QualityID, Value, InitialValue, OriginID)
SELECT p.SolutionID, p.CaseID, 1, p.PeriodID, q.StreamID, q.QualityID, q.Value, NULL, 0
FROM PrPeriod p, BlendStreamQuality q WHERE p.SolutionID = 1 AND p.CaseID = 1;
DROP TABLE BlendStreamQuality;
INSERT INTO PrBlendTarget (SolutionID, CaseID, ModelID, BlendID, StreamID, Value)
VALUES (1, 1, 1, 4, 50, 0.4), (1, 1, 1, 4, 51, 0.5), (1, 1, 1, 4, 52, 0.1),
       (1, 1, 1, 5, 54, 0.82), (1, 1, 1, 5, 60, 0.1), (1, 1, 1, 5, 61, 0.08);
INSERT INTO PrBonusInteraction (SolutionID, CaseID, NodeID, PeriodID, BlendID, QualityID, StreamID, Activity,
    InteractionTypeID)
VALUES (1, 1, 1, 1, 4, 3, 51, 0.8, 1), (1, 1, 1, 1, 5, 4, 60, 0.15, 2),
       (1, 1, 1, 2, 4, 3, 51, 0.8, 1), (1, 1, 1, 2, 5, 4, 60, 0.15, 2),
       (1, 1, 1, 3, 4, 3, 51, 0.8, 1), (1, 1, 1, 3, 5, 4, 60, 0.15, 2);
-- Additives: utilities whose tags are the blend qualities CTI and PPD.
INSERT INTO PrUtility (SolutionID, CaseID, ModelID, UtilityID, Tag, Description, ReportOrder)
VALUES (1, 1, 1, 50, 'CTI', 'Cetane improver', 50), (1, 1, 1, 51, 'PPD', 'Pour point depressant', 51);
INSERT INTO PrUtilityPurchase (SolutionID, CaseID, NodeID, PeriodID, UtilityID, Activity, Cost, MinValue,
    MaxValue, MarginalValue, ShadowPrice, ReportGroup, ReportOrder)
VALUES (1, 1, 1, 1, 50, 1.47, 11.5, 0, 5, 0, 11.5, 0, 50), (1, 1, 1, 1, 51, 0.336, 9.8, 0, 2, 0, 9.8, 0, 51),
       (1, 1, 1, 2, 50, 1.575, 11.5, 0, 5, 0, 11.5, 0, 50), (1, 1, 1, 2, 51, 0.3528, 9.8, 0, 2, 0, 9.8, 0, 51),
       (1, 1, 1, 3, 50, 1.386, 11.5, 0, 5, 0, 11.5, 0, 50), (1, 1, 1, 3, 51, 0.294, 9.8, 0, 2, 0, 9.8, 0, 51);
INSERT INTO PrSusceptibility (SolutionID, CaseID, NodeID, PeriodID, BlendID, QualityID, UtilityID, Value,
    InitialValue)
VALUES (1, 1, 1, 1, 4, 3, 50, 1500.0, 1500.0), (1, 1, 1, 1, 5, 5, 51, -15000.0, -15000.0),
       (1, 1, 1, 2, 4, 3, 50, 1500.0, 1500.0), (1, 1, 1, 2, 5, 5, 51, -15000.0, -15000.0),
       (1, 1, 1, 3, 4, 3, 50, 1500.0, 1500.0), (1, 1, 1, 3, 5, 5, 51, -15000.0, -15000.0);
-- Reformulation options of DSL and FO; DSL changes season in March.
INSERT INTO PrRFGBlend (SolutionID, CaseID, BlendID, NodeID, PeriodID, RFGAreaID, RFGBlendTypeID, RFGEquationID,
    RFGPhaseID, RFGSeasonID)
VALUES (1, 1, 4, 1, 1, 1, 1, 1, 2, 2), (1, 1, 5, 1, 1, 2, 1, 1, 1, 2),
       (1, 1, 4, 1, 2, 1, 1, 1, 2, 2), (1, 1, 5, 1, 2, 2, 1, 1, 1, 2),
       (1, 1, 4, 1, 3, 1, 1, 1, 2, 1), (1, 1, 5, 1, 3, 2, 1, 1, 1, 2);
INSERT INTO PrRFGBlendType (RFGBlendTypeID, Description) VALUES (1, 'Conventional'), (2, 'Reformulated');
INSERT INTO PrRFGEquation (RFGEquationID, Description) VALUES (1, 'Simple model'), (2, 'Complex model');
INSERT INTO PrRFGArea (RFGAreaID, Description) VALUES (1, 'Northern area'), (2, 'Southern area');
INSERT INTO PrRFGPhase (RFGPhaseID, Description) VALUES (1, 'Phase I'), (2, 'Phase II');
INSERT INTO PrRFGSeason (RFGSeasonID, Description) VALUES (1, 'Summer'), (2, 'Winter');
-- Specification groups of blends: SULPL (DSL and FO) and CUTPL (CUT and FLX).
INSERT INTO PrGroup (SolutionID, CaseID, NodeID, GroupID, GroupNumber, ReportTag, Tag, Description)
VALUES (1, 1, 1, 50, 50, 'SULPL', 'SULPL', 'Sulfur pool'),
       (1, 1, 1, 51, 51, 'CUTPL', 'CUTPL', 'Cutter pool');
INSERT INTO PrGroupMember (SolutionID, CaseID, GroupNodeID, GroupID, GroupPeriodID, MemberNodeID, MemberID,
    MemberPeriodID, MarketID)
VALUES (1, 1, 1, 50, 1, 1, 4, 1, 0), (1, 1, 1, 50, 1, 1, 5, 1, 0), (1, 1, 1, 50, 2, 1, 4, 2, 0),
       (1, 1, 1, 50, 2, 1, 5, 2, 0), (1, 1, 1, 50, 3, 1, 4, 3, 0), (1, 1, 1, 50, 3, 1, 5, 3, 0),
       (1, 1, 1, 51, 1, 1, 60, 1, 0), (1, 1, 1, 51, 1, 1, 61, 1, 0), (1, 1, 1, 51, 2, 1, 60, 2, 0),
       (1, 1, 1, 51, 2, 1, 61, 2, 0), (1, 1, 1, 51, 3, 1, 60, 3, 0), (1, 1, 1, 51, 3, 1, 61, 3, 0);
INSERT INTO PrGroupQuality (SolutionID, CaseID, NodeID, PeriodID, GroupID, QualityID, Value, MinValue, MaxValue,
    MarginalValue)
VALUES (1, 1, 1, 1, 50, 2, 0.5078, NULL, 0.5078, 6.75),
       (1, 1, 1, 1, 50, 1, 0.8833, NULL, NULL, 0.0),
       (1, 1, 1, 1, 51, 4, 2.2681, 2.0, 3.0, 0.0),
       (1, 1, 1, 1, 51, 1, 0.8821, NULL, 0.9, 0.0),
       (1, 1, 1, 2, 50, 2, 0.5001, NULL, 0.5078, 0.0),
       (1, 1, 1, 2, 50, 1, 0.8825, NULL, NULL, 0.0),
       (1, 1, 1, 2, 51, 4, 2.2425, 2.0, 3.0, 0.0),
       (1, 1, 1, 2, 51, 1, 0.8818, NULL, 0.9, 0.0),
       (1, 1, 1, 3, 50, 2, 0.4874, NULL, 0.5078, 0.0),
       (1, 1, 1, 3, 50, 1, 0.8811, NULL, NULL, 0.0),
       (1, 1, 1, 3, 51, 4, 2.2681, 2.0, 3.0, 0.0),
       (1, 1, 1, 3, 51, 1, 0.8821, NULL, 0.9, 0.0);


-- Economics, penalties, bounds, balance and the banner
INSERT INTO PrPenaltyType (PenaltyTypeID, Description, Tag1, Tag2)
VALUES (1, 'Material balance', 'Stream', 'Description'), (2, 'Capacity', 'Capacity', 'Description'),
       (8, 'Target blending', 'Blend', 'Quality');

INSERT INTO PrPenalty (SolutionID, CaseID, ModelID, PeriodID, PenaltyTypeID, Activity, Tag1, Tag2)
VALUES (1, 1, 1, 1, 1, 2.40, 'FO', 'Fuel oil'), (1, 1, 1, 1, 1, 0.60, 'NAP', 'Naphtha'),
       (1, 1, 1, 2, 2, 3.10, 'CCDU', 'Crude unit'), (1, 1, 1, 2, 2, 0.90, 'CHDS', 'HDS unit'),
       (1, 1, 1, 3, 1, 1.25, 'NAP', 'Naphtha');

INSERT INTO PrBound (SolutionID, CaseID, ModelID, PeriodID, SequenceID, LPColumnName, Description,
    Activity, MinValue, MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 1, 'SCDUANS1', 'CDU on ANS crude', 100.0, 0, 120, 0),
       (1, 1, 1, 2, 1, 'SCDUANS2', 'CDU on ANS crude', 110.0, 0, 120, 0),
       (1, 1, 1, 3, 1, 'SCDUANS3', 'CDU on ANS crude', 95.0, 0, 120, 0),
       (1, 1, 1, 1, 2, 'SHDSDSL1', 'HDS on diesel', 70.0, 60, 75, 0),
       (1, 1, 1, 2, 2, 'SHDSDSL2', 'HDS on diesel', 75.0, 60, 75, 1.85),
       (1, 1, 1, 3, 2, 'SHDSDSL3', 'HDS on diesel', 66.0, 60, 75, 0);

INSERT INTO PrUtilityBalance (SolutionID, CaseID, ModelID, PeriodID, UtilityID, Activity, Slack,
    MarginalValue, VWBasisID, OutofBalanceFlag)
VALUES (1, 1, 1, 1, 1, 0, 0, 0.08, 1, 0), (1, 1, 1, 2, 1, 0, 0, 0.08, 1, 0), (1, 1, 1, 3, 1, 0.4, -0.4, 0.08, 1, 1),
       (1, 1, 1, 1, 2, 0, 0, 45.0, 1, 0), (1, 1, 1, 2, 2, 1.25, -1.25, 45.0, 1, 1), (1, 1, 1, 3, 2, 0, 0, 45.0, 1, 0);

-- Inventory and period spanning
-- Two more tanks on GULF: kerosene (52, volume, barrels) and sulfur (weight, tons). DSL and KER form
-- the inventory group DTK; the DSL blends of the three periods form the period-spanning group
-- DSLQ, whose opening stock is DSL's January opening inventory (20 kbbl, 2.656 kt at 0.1328 t/bbl).
INSERT INTO PrStream (SolutionID, CaseID, NodeID, StreamID, Tag, ReportTag, Description, DomainTag,
    DummyFlag, ReportOrder, GlobalReportOrder, UserDefinedReportOrder, LiquidConversion)
VALUES (1, 1, 1, 71, 'SUL', 'SUL', 'Sulfur', 'SUL', 0, 71, 71, 71, 1.0);

INSERT INTO PrInventory (SolutionID, CaseID, NodeID, PeriodID, StreamID, Opening, Closing, Target,
    MinValue, MaxValue, MarginalValue, ReportOrder, VWBasisID)
VALUES (1, 1, 1, 1, 52, 15.0, 9.0, 12.0, 4, 25, 0, 52, 1), (1, 1, 1, 2, 52, 9.0, 12.0, 12.0, 4, 25, 0, 52, 1),
       (1, 1, 1, 3, 52, 12.0, 10.0, 12.0, 4, 25, 0, 52, 1),
       (1, 1, 1, 1, 71, 2.0, 2.6, 2.0, 0.5, 4, 0, 71, 0), (1, 1, 1, 2, 71, 2.6, 1.8, 2.0, 0.5, 4, 0, 71, 0),
       (1, 1, 1, 3, 71, 1.8, 2.1, 2.0, 0.5, 4, 0, 71, 0);

-- Weight per barrel of kerosene, for each period.
INSERT INTO PrVTW (SolutionID, CaseID, NodeID, PeriodID, StreamID, Value)
VALUES (1, 1, 1, 1, 52, 0.1272), (1, 1, 1, 2, 52, 0.1272), (1, 1, 1, 3, 52, 0.1272);

INSERT INTO PrGroup (SolutionID, CaseID, NodeID, GroupID, GroupNumber, Tag, ReportTag, Description)
VALUES (1, 1, 1, 70, 70, 'DTK', 'DTK', 'Distillate tankage'),
       (1, 1, 1, 71, 71, 'DSLQ', 'DSLQ', 'Diesel quarter pool');

-- DTK holds DSL and KER in every period; DSLQ (GroupPeriodID -999, spanning) holds the DSL blend of
-- each period.
INSERT INTO PrGroupMember (SolutionID, CaseID, GroupNodeID, GroupID, GroupPeriodID, MemberNodeID,
    MemberID, MemberPeriodID, MarketID)
VALUES (1, 1, 1, 70, NULL, 1, 4, NULL, NULL), (1, 1, 1, 70, NULL, 1, 52, NULL, NULL),
       (1, 1, 1, 71, -999, 1, 4, 1, NULL), (1, 1, 1, 71, -999, 1, 4, 2, NULL),
       (1, 1, 1, 71, -999, 1, 4, 3, NULL);

INSERT INTO PrGroupInventory (SolutionID, CaseID, NodeID, PeriodID, GroupID, Target, MinValue,
    MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 70, 35.0, 20, 60, 0), (1, 1, 1, 2, 70, 35.0, 20, 60, 0), (1, 1, 1, 3, 70, 35.0, 20, 60, 0);

INSERT INTO PrOpenInventoryQuality (SolutionID, CaseID, NodeID, StreamID, QualityID, Value)
VALUES (1, 1, 1, 4, 2, 0.045), (1, 1, 1, 4, 3, 51.5), (1, 1, 1, 52, 2, 0.1);

INSERT INTO PrGroupPeriodSpanning (SolutionID, CaseID, NodeID, GroupID) VALUES (1, 1, 1, 71);

-- PeriodID -999: the stock that enters the spanning pool (DSL opening inventory).
INSERT INTO PrGroupInventoryQuantity (SolutionID, CaseID, NodeID, PeriodID, GroupID, VolActivity, WgtActivity)
VALUES (1, 1, 1, -999, 71, 20.0, 2.656);

-- The quarter specifications of the spanning pool (PeriodID -999).
INSERT INTO PrGroupQuality (SolutionID, CaseID, NodeID, PeriodID, GroupID, QualityID, Value, MinValue,
    MaxValue, MarginalValue)
VALUES (1, 1, 1, -999, 71, 2, 0.048, NULL, 0.05, -12.0), (1, 1, 1, -999, 71, 3, 51.2, 51.0, NULL, 0);

-- Process submodels and dispositions
-- GULF's units: the crude unit CDU cuts ANS and BRT into straight-run naphtha SRN, kerosene KER,
-- diesel SRD, gasoil SGO, light cycle oil LCO and residue RES; the naphtha hydrotreater NHT turns SRN
-- into NAP; the diesel hydrotreater HDS turns SGO into the diesel component HDD and a little NAP.
-- NHT and HDS form the group HTU. Each period the CDU feed equals the crude purchases, NAP made
-- equals NAP sales, and KER, SRD, HDD, LCO and RES are what the DSL and FO blends take.
INSERT INTO PrStream (SolutionID, CaseID, NodeID, StreamID, Tag, ReportTag, Description, DomainTag,
    DummyFlag, ReportOrder, GlobalReportOrder, UserDefinedReportOrder, LiquidConversion)
VALUES (1, 1, 1, 40, 'SRN', 'SRN', 'Straight-run naphtha', 'SRN', 0, 40, 40, 40, 6.29),
       (1, 1, 1, 41, 'SGO', 'SGO', 'Straight-run gasoil', 'SGO', 0, 41, 41, 41, 6.29);

INSERT INTO PrMaterialBalance (SolutionID, CaseID, ModelID, PeriodID, StreamID, Activity, Slack,
    MarginalValue, VWBasisID, VWBasisConverted, OutofBalanceFlag)
VALUES (1, 1, 1, 1, 40, 0, 0, 55.40, 1, 0, 0), (1, 1, 1, 2, 40, 0, 0, 55.80, 1, 0, 0),
       (1, 1, 1, 3, 40, 0, 0, 55.10, 1, 0, 0),
       (1, 1, 1, 1, 41, 0, 0, 74.20, 1, 0, 0), (1, 1, 1, 2, 41, 0, 0, 74.90, 1, 0, 0),
       (1, 1, 1, 3, 41, 0, 0, 73.60, 1, 0, 0),
       (1, 1, 1, 1, 50, 0, 0, 75.10, 1, 0, 0), (1, 1, 1, 2, 50, 0, 0, 75.60, 1, 0, 0),
       (1, 1, 1, 3, 50, 0, 0, 74.70, 1, 0, 0),
       (1, 1, 1, 1, 51, 0, 0, 78.40, 1, 0, 0), (1, 1, 1, 2, 51, 0, 0, 79.10, 1, 0, 0),
       (1, 1, 1, 3, 51, 0, 0, 77.80, 1, 0, 0),
       (1, 1, 1, 1, 52, 0, 0, 76.20, 1, 0, 0), (1, 1, 1, 2, 52, 0, 0, 76.80, 1, 0, 0),
       (1, 1, 1, 3, 52, 0, 0, 75.90, 1, 0, 0),
       (1, 1, 1, 1, 53, 0, 0, 52.30, 1, 0, 0), (1, 1, 1, 2, 53, 0, 0, 52.70, 1, 0, 0),
       (1, 1, 1, 3, 53, 0, 0, 51.90, 1, 0, 0),
       (1, 1, 1, 1, 54, 0, 0, 46.10, 1, 0, 0), (1, 1, 1, 2, 54, 0, 0, 46.40, 1, 0, 0),
       (1, 1, 1, 3, 54, 0, 0, 45.70, 1, 0, 0);

-- Units of measure (VWBasisID 1 volume, 0 weight) and volume-to-weight factors (TON/BBL).
INSERT INTO PrUOMType (SolutionID, CaseID, ModelID, UOMTypeID, Description, STDCONV)
VALUES (1, 1, 1, 0, 'BBL', 1.0), (1, 1, 1, 2, 'TON', 1.0);

INSERT INTO PrUnitOfMeasure (SolutionID, CaseID, ModelID, StreamID, VWBasisID, UOMTypeID)
VALUES (1, 1, 1, 1, 1, 0), (1, 1, 1, 1, 0, 2), (1, 1, 1, 2, 1, 0), (1, 1, 1, 2, 0, 2),
       (1, 1, 1, 3, 1, 0), (1, 1, 1, 3, 0, 2), (1, 1, 1, 4, 1, 0), (1, 1, 1, 4, 0, 2),
       (1, 1, 1, 5, 1, 0), (1, 1, 1, 5, 0, 2), (1, 1, 1, 40, 1, 0), (1, 1, 1, 40, 0, 2),
       (1, 1, 1, 41, 1, 0), (1, 1, 1, 41, 0, 2), (1, 1, 1, 50, 1, 0), (1, 1, 1, 50, 0, 2),
       (1, 1, 1, 51, 1, 0), (1, 1, 1, 51, 0, 2), (1, 1, 1, 52, 1, 0), (1, 1, 1, 52, 0, 2),
       (1, 1, 1, 53, 1, 0), (1, 1, 1, 53, 0, 2), (1, 1, 1, 54, 1, 0), (1, 1, 1, 54, 0, 2);

INSERT INTO PrVTW (SolutionID, CaseID, NodeID, PeriodID, StreamID, Value)
SELECT 1, 1, 1, p.PeriodID, v.StreamID, v.Value
FROM (SELECT 1 AS PeriodID UNION ALL SELECT 2 UNION ALL SELECT 3) p,
     (SELECT 1 AS StreamID, 0.138 AS Value UNION ALL SELECT 2, 0.134 UNION ALL SELECT 3, 0.117
      UNION ALL SELECT 4, 0.1328 UNION ALL SELECT 5, 0.152 UNION ALL SELECT 40, 0.115
      UNION ALL SELECT 41, 0.134 UNION ALL SELECT 50, 0.1344 UNION ALL SELECT 51, 0.1328
      UNION ALL SELECT 53, 0.1479 UNION ALL SELECT 54, 0.1566) v;

INSERT INTO PrUnit (SolutionID, CaseID, ModelID, UnitID, Tag, Description, ReportFlag, ReportOrder,
    MarginalFlag, SpecialUnitFlag, CrudeUnitFlag)
VALUES (1, 1, 1, 10, 'NHT', 'Naphtha hydrotreater', 1, 3, 0, 0, 0);

INSERT INTO PrGroupUnit (SolutionID, CaseID, ModelID, GroupUnitID, GroupNumber, ReportTag, Description)
VALUES (1, 1, 1, 10, 1, 'HTU', 'Hydrotreaters');

INSERT INTO PrGroupUnitMember (SolutionID, CaseID, ModelID, GroupUnitID, UnitID)
VALUES (1, 1, 1, 10, 2), (1, 1, 1, 10, 10);

INSERT INTO PrUnitOperationMaterial (SolutionID, CaseID, ModelID, PeriodID, UnitID, StreamID, Activity,
    FeedFlag, ReportOrder)
VALUES (1, 1, 1, 1, 1, 1, 100.0, 1, 1), (1, 1, 1, 1, 1, 2, 40.0, 1, 2), (1, 1, 1, 1, 1, 40, 28.0, 0, 3),
       (1, 1, 1, 1, 1, 52, 8.6, 0, 4), (1, 1, 1, 1, 1, 50, 29.5, 0, 5), (1, 1, 1, 1, 1, 41, 37.0, 0, 6),
       (1, 1, 1, 1, 1, 53, 3.9, 0, 7), (1, 1, 1, 1, 1, 54, 33.0, 0, 8),
       (1, 1, 1, 2, 1, 1, 110.0, 1, 1), (1, 1, 1, 2, 1, 2, 40.0, 1, 2), (1, 1, 1, 2, 1, 40, 31.0, 0, 3),
       (1, 1, 1, 2, 1, 52, 9.3, 0, 4), (1, 1, 1, 2, 1, 50, 30.5, 0, 5), (1, 1, 1, 2, 1, 41, 40.5, 0, 6),
       (1, 1, 1, 2, 1, 53, 4.2, 0, 7), (1, 1, 1, 2, 1, 54, 34.5, 0, 8),
       (1, 1, 1, 3, 1, 1, 95.0, 1, 1), (1, 1, 1, 3, 1, 2, 35.5, 1, 2), (1, 1, 1, 3, 1, 40, 27.5, 0, 3),
       (1, 1, 1, 3, 1, 52, 8.0, 0, 4), (1, 1, 1, 3, 1, 50, 27.7125, 0, 5), (1, 1, 1, 3, 1, 41, 35.0, 0, 6),
       (1, 1, 1, 3, 1, 53, 3.4125, 0, 7), (1, 1, 1, 3, 1, 54, 28.875, 0, 8),
       (1, 1, 1, 1, 2, 41, 37.0, 1, 1), (1, 1, 1, 1, 2, 51, 35.0, 0, 2), (1, 1, 1, 1, 2, 3, 2.0, 0, 3),
       (1, 1, 1, 2, 2, 41, 40.5, 1, 1), (1, 1, 1, 2, 2, 51, 38.5, 0, 2), (1, 1, 1, 2, 2, 3, 2.0, 0, 3),
       (1, 1, 1, 3, 2, 41, 35.0, 1, 1), (1, 1, 1, 3, 2, 51, 33.0, 0, 2), (1, 1, 1, 3, 2, 3, 2.0, 0, 3),
       (1, 1, 1, 1, 10, 40, 28.0, 1, 1), (1, 1, 1, 1, 10, 3, 28.0, 0, 2),
       (1, 1, 1, 2, 10, 40, 31.0, 1, 1), (1, 1, 1, 2, 10, 3, 31.0, 0, 2),
       (1, 1, 1, 3, 10, 40, 27.5, 1, 1), (1, 1, 1, 3, 10, 3, 27.5, 0, 2);

INSERT INTO PrGroupUnitMaterial (SolutionID, CaseID, ModelID, PeriodID, GroupUnitID, StreamID, Activity,
    FeedFlag, ReportOrder)
VALUES (1, 1, 1, 1, 10, 40, 28.0, 1, 1), (1, 1, 1, 1, 10, 41, 37.0, 1, 2), (1, 1, 1, 1, 10, 3, 30.0, 0, 3),
       (1, 1, 1, 1, 10, 51, 35.0, 0, 4),
       (1, 1, 1, 2, 10, 40, 31.0, 1, 1), (1, 1, 1, 2, 10, 41, 40.5, 1, 2), (1, 1, 1, 2, 10, 3, 33.0, 0, 3),
       (1, 1, 1, 2, 10, 51, 38.5, 0, 4),
       (1, 1, 1, 3, 10, 40, 27.5, 1, 1), (1, 1, 1, 3, 10, 41, 35.0, 1, 2), (1, 1, 1, 3, 10, 3, 29.5, 0, 3),
       (1, 1, 1, 3, 10, 51, 33.0, 0, 4);

-- KWH used adds up to the KWH purchases; the fuel FUL burnt in the CDU is the off-gas of NHT and
-- HDS (FeedFlag 0: produced).
INSERT INTO PrUnitOperationUtility (SolutionID, CaseID, ModelID, PeriodID, UnitID, UtilityID, Activity,
    FeedFlag, ReportOrder)
VALUES (1, 1, 1, 1, 1, 1, 700.0, 1, 1), (1, 1, 1, 1, 1, 2, 3.0, 1, 2),
       (1, 1, 1, 2, 1, 1, 760.0, 1, 1), (1, 1, 1, 2, 1, 2, 3.3, 1, 2),
       (1, 1, 1, 3, 1, 1, 670.0, 1, 1), (1, 1, 1, 3, 1, 2, 2.9, 1, 2),
       (1, 1, 1, 1, 2, 1, 380.0, 1, 1), (1, 1, 1, 1, 2, 2, 2.0, 0, 2),
       (1, 1, 1, 2, 2, 1, 410.0, 1, 1), (1, 1, 1, 2, 2, 2, 2.2, 0, 2),
       (1, 1, 1, 3, 2, 1, 360.0, 1, 1), (1, 1, 1, 3, 2, 2, 1.9, 0, 2),
       (1, 1, 1, 1, 10, 1, 120.0, 1, 1), (1, 1, 1, 1, 10, 2, 1.0, 0, 2),
       (1, 1, 1, 2, 10, 1, 130.0, 1, 1), (1, 1, 1, 2, 10, 2, 1.1, 0, 2),
       (1, 1, 1, 3, 10, 1, 120.0, 1, 1), (1, 1, 1, 3, 10, 2, 1.0, 0, 2);

INSERT INTO PrGroupUnitUtility (SolutionID, CaseID, ModelID, PeriodID, GroupUnitID, UtilityID, Activity,
    FeedFlag, ReportOrder)
VALUES (1, 1, 1, 1, 10, 1, 500.0, 1, 1), (1, 1, 1, 1, 10, 2, 3.0, 0, 2),
       (1, 1, 1, 2, 10, 1, 540.0, 1, 1), (1, 1, 1, 2, 10, 2, 3.3, 0, 2),
       (1, 1, 1, 3, 10, 1, 480.0, 1, 1), (1, 1, 1, 3, 10, 2, 2.9, 0, 2);

-- Capacity use: CCDU is the CDU feed, CHDS the HDS diesel yield (as in PrCapacityLimit).
INSERT INTO PrUnitOperationCapacity (SolutionID, CaseID, ModelID, PeriodID, UnitID, CapacityID, Activity,
    FeedFlag, ReportOrder)
VALUES (1, 1, 1, 1, 1, 1, 140.0, 1, 1), (1, 1, 1, 2, 1, 1, 150.0, 1, 1), (1, 1, 1, 3, 1, 1, 130.5, 1, 1),
       (1, 1, 1, 1, 2, 2, 70.0, 1, 1), (1, 1, 1, 2, 2, 2, 75.0, 1, 1), (1, 1, 1, 3, 2, 2, 66.0, 1, 1);

INSERT INTO PrGroupUnitCapacity (SolutionID, CaseID, ModelID, PeriodID, GroupUnitID, CapacityID, Activity,
    FeedFlag, ReportOrder)
VALUES (1, 1, 1, 1, 10, 2, 70.0, 1, 1), (1, 1, 1, 2, 10, 2, 75.0, 1, 1), (1, 1, 1, 3, 10, 2, 66.0, 1, 1);

-- Process parameters: type 1 is a heading line, type 2 a value shown with NumberofDecimals.
INSERT INTO PrPRow (SolutionID, CaseID, ModelID, PeriodID, UnitID, PRowID, PRowTypeID, Activity,
    NumberofDecimals, PRowText, Tag)
VALUES (1, 1, 1, 1, 1, 1, 1, NULL, NULL, 'Furnace', 'FRN'),
       (1, 1, 1, 1, 1, 2, 2, 680.0, 0, 'Outlet temperature, F', 'COT'),
       (1, 1, 1, 1, 1, 3, 2, 2.5, 1, 'Overflash, vol%', 'OVF'),
       (1, 1, 1, 2, 1, 1, 1, NULL, NULL, 'Furnace', 'FRN'),
       (1, 1, 1, 2, 1, 2, 2, 685.0, 0, 'Outlet temperature, F', 'COT'),
       (1, 1, 1, 2, 1, 3, 2, 2.8, 1, 'Overflash, vol%', 'OVF'),
       (1, 1, 1, 3, 1, 1, 1, NULL, NULL, 'Furnace', 'FRN'),
       (1, 1, 1, 3, 1, 2, 2, 678.0, 0, 'Outlet temperature, F', 'COT'),
       (1, 1, 1, 3, 1, 3, 2, 2.4, 1, 'Overflash, vol%', 'OVF'),
       (1, 1, 1, 1, 2, 1, 2, 655.0, 0, 'Reactor WABT, F', 'WAB'),
       (1, 1, 1, 1, 2, 2, 2, 420.0, 0, 'H2 used, SCF/BBL', 'H2C'),
       (1, 1, 1, 2, 2, 1, 2, 658.0, 0, 'Reactor WABT, F', 'WAB'),
       (1, 1, 1, 2, 2, 2, 2, 425.0, 0, 'H2 used, SCF/BBL', 'H2C'),
       (1, 1, 1, 3, 2, 1, 2, 652.0, 0, 'Reactor WABT, F', 'WAB'),
       (1, 1, 1, 3, 2, 2, 2, 418.0, 0, 'H2 used, SCF/BBL', 'H2C'),
       (1, 1, 1, 1, 10, 1, 2, 560.0, 0, 'Reactor inlet, F', 'RIT'),
       (1, 1, 1, 2, 10, 1, 2, 562.0, 0, 'Reactor inlet, F', 'RIT'),
       (1, 1, 1, 3, 10, 1, 2, 558.0, 0, 'Reactor inlet, F', 'RIT');

-- Flowsheet links (unit types: 1 process, 2 buy, 3 sell); values as the unit operations above.
INSERT INTO PrLink (SolutionID, CaseID, ModelID, PeriodID, SourceID, SourceUnitTypeID, DestinationID,
    DestinationUnitTypeID, StreamID, FromValue, ToValue)
VALUES (1, 1, 1, 1, 0, 2, 1, 1, 1, 100.0, 100.0), (1, 1, 1, 1, 0, 2, 1, 1, 2, 40.0, 40.0),
       (1, 1, 1, 1, 1, 1, 10, 1, 40, 28.0, 28.0), (1, 1, 1, 1, 1, 1, 2, 1, 41, 37.0, 37.0),
       (1, 1, 1, 1, 10, 1, 0, 3, 3, 28.0, 28.0), (1, 1, 1, 1, 2, 1, 0, 3, 3, 2.0, 2.0),
       (1, 1, 1, 2, 0, 2, 1, 1, 1, 110.0, 110.0), (1, 1, 1, 2, 0, 2, 1, 1, 2, 40.0, 40.0),
       (1, 1, 1, 2, 1, 1, 10, 1, 40, 31.0, 31.0), (1, 1, 1, 2, 1, 1, 2, 1, 41, 40.5, 40.5),
       (1, 1, 1, 2, 10, 1, 0, 3, 3, 31.0, 31.0), (1, 1, 1, 2, 2, 1, 0, 3, 3, 2.0, 2.0),
       (1, 1, 1, 3, 0, 2, 1, 1, 1, 95.0, 95.0), (1, 1, 1, 3, 0, 2, 1, 1, 2, 35.5, 35.5),
       (1, 1, 1, 3, 1, 1, 10, 1, 40, 27.5, 27.5), (1, 1, 1, 3, 1, 1, 2, 1, 41, 35.0, 35.0),
       (1, 1, 1, 3, 10, 1, 0, 3, 3, 27.5, 27.5), (1, 1, 1, 3, 2, 1, 0, 3, 3, 2.0, 2.0);

INSERT INTO PrUtilityLink (SolutionID, CaseID, ModelID, PeriodID, SourceID, SourceUnitTypeID,
    DestinationID, DestinationUnitTypeID, UtilityID, FromValue, ToValue)
VALUES (1, 1, 1, 1, 0, 2, 1, 1, 1, 700.0, 700.0), (1, 1, 1, 1, 0, 2, 2, 1, 1, 380.0, 380.0),
       (1, 1, 1, 1, 0, 2, 10, 1, 1, 120.0, 120.0), (1, 1, 1, 1, 2, 1, 1, 1, 2, 2.0, 2.0),
       (1, 1, 1, 1, 10, 1, 1, 1, 2, 1.0, 1.0),
       (1, 1, 1, 2, 0, 2, 1, 1, 1, 760.0, 760.0), (1, 1, 1, 2, 0, 2, 2, 1, 1, 410.0, 410.0),
       (1, 1, 1, 2, 0, 2, 10, 1, 1, 130.0, 130.0), (1, 1, 1, 2, 2, 1, 1, 1, 2, 2.2, 2.2),
       (1, 1, 1, 2, 10, 1, 1, 1, 2, 1.1, 1.1),
       (1, 1, 1, 3, 0, 2, 1, 1, 1, 670.0, 670.0), (1, 1, 1, 3, 0, 2, 2, 1, 1, 360.0, 360.0),
       (1, 1, 1, 3, 0, 2, 10, 1, 1, 120.0, 120.0), (1, 1, 1, 3, 2, 1, 1, 1, 2, 1.9, 1.9),
       (1, 1, 1, 3, 10, 1, 1, 1, 2, 1.0, 1.0);


-- Purchases and sales
-- Solution 1 (GULF, node 1): purchase, sale, utility purchase and utility sale groups. A group's
-- GroupNumber is its GroupID, and each purchase or sale row's ReportGroup names the group whose
-- subtotal it falls in: 1 crudes, 3 products, 5 grid power, 7 steam exports. Groups 2, 4, 6 and 8
-- hold a subset of those members under a tighter limit.
INSERT INTO PrGroup (SolutionID, CaseID, NodeID, GroupID, GroupNumber, Tag, ReportTag, Description)
VALUES (1, 1, 1, 1, 1, 'CRD', 'CRD', 'Crude slate'), (1, 1, 1, 2, 2, 'FCR', 'FCR', 'Foreign crude'),
       (1, 1, 1, 3, 3, 'PRD', 'PRD', 'Refined products'), (1, 1, 1, 4, 4, 'CLN', 'CLN', 'Clean products'),
       (1, 1, 1, 5, 5, 'GRD', 'GRD', 'Grid power'), (1, 1, 1, 6, 6, 'PKT', 'PKT', 'Peak tariff'),
       (1, 1, 1, 7, 7, 'STX', 'STX', 'Steam exports'), (1, 1, 1, 8, 8, 'HPC', 'HPC', 'HP steam contract');

INSERT INTO PrGroupPurchase (SolutionID, CaseID, NodeID, PeriodID, GroupID, MinValue, MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 1, 100, 150, 0), (1, 1, 1, 2, 1, 100, 150, 0.40), (1, 1, 1, 3, 1, 100, 150, 0),
       (1, 1, 1, 1, 2, 20, 45, 0), (1, 1, 1, 2, 2, 20, 45, 0), (1, 1, 1, 3, 2, 20, 45, 0);

INSERT INTO PrGroupSale (SolutionID, CaseID, NodeID, PeriodID, GroupID, MinValue, MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 3, 120, 160, 0), (1, 1, 1, 2, 3, 120, 160, 0), (1, 1, 1, 3, 3, 120, 160, 0),
       (1, 1, 1, 1, 4, 90, 108, 0), (1, 1, 1, 2, 4, 90, 108, 1.15), (1, 1, 1, 3, 4, 90, 108, 0);

-- Group members, one row per group, period and member stream (MarketID 0: no market).
INSERT INTO PrGroupMember (SolutionID, CaseID, GroupID, GroupNodeID, GroupPeriodID, MarketID, MemberID,
    MemberNodeID, MemberPeriodID)
VALUES (1, 1, 1, 1, 1, 0, 1, 1, 1), (1, 1, 1, 1, 2, 0, 1, 1, 2), (1, 1, 1, 1, 3, 0, 1, 1, 3),
       (1, 1, 1, 1, 1, 0, 2, 1, 1), (1, 1, 1, 1, 2, 0, 2, 1, 2), (1, 1, 1, 1, 3, 0, 2, 1, 3),
       (1, 1, 2, 1, 1, 0, 2, 1, 1), (1, 1, 2, 1, 2, 0, 2, 1, 2), (1, 1, 2, 1, 3, 0, 2, 1, 3),
       (1, 1, 3, 1, 1, 0, 3, 1, 1), (1, 1, 3, 1, 2, 0, 3, 1, 2), (1, 1, 3, 1, 3, 0, 3, 1, 3),
       (1, 1, 3, 1, 1, 0, 4, 1, 1), (1, 1, 3, 1, 2, 0, 4, 1, 2), (1, 1, 3, 1, 3, 0, 4, 1, 3),
       (1, 1, 3, 1, 1, 0, 5, 1, 1), (1, 1, 3, 1, 2, 0, 5, 1, 2), (1, 1, 3, 1, 3, 0, 5, 1, 3),
       (1, 1, 4, 1, 1, 0, 3, 1, 1), (1, 1, 4, 1, 2, 0, 3, 1, 2), (1, 1, 4, 1, 3, 0, 3, 1, 3),
       (1, 1, 4, 1, 1, 0, 4, 1, 1), (1, 1, 4, 1, 2, 0, 4, 1, 2), (1, 1, 4, 1, 3, 0, 4, 1, 3);

-- Utilities 10-12: steam sold to a neighbouring plant, and peak-hour power bought.
INSERT INTO PrUtility (SolutionID, CaseID, ModelID, UtilityID, Tag, Description, ReportOrder)
VALUES (1, 1, 1, 10, 'HPS', 'High pressure steam', 10), (1, 1, 1, 11, 'LPS', 'Low pressure steam', 11),
       (1, 1, 1, 12, 'KWP', 'Peak-hour power', 12);

INSERT INTO PrUtilityPurchase (SolutionID, CaseID, NodeID, PeriodID, UtilityID, Activity, Cost, MinValue,
    MaxValue, MarginalValue, ShadowPrice, ReportGroup, ReportOrder)
VALUES (1, 1, 1, 1, 12, 200.0, 0.12, 0, 300, 0, 0.12, 5, 2), (1, 1, 1, 2, 12, 250.0, 0.12, 0, 300, 0, 0.12, 5, 2),
       (1, 1, 1, 3, 12, 180.0, 0.12, 0, 300, 0, 0.12, 5, 2);

INSERT INTO PrUtilitySale (SolutionID, CaseID, NodeID, PeriodID, UtilityID, Activity, Price, MinValue,
    MaxValue, MarginalValue, ReportGroup, ReportOrder)
VALUES (1, 1, 1, 1, 10, 12.0, 9.50, 0, 15, 0, 7, 1), (1, 1, 1, 2, 10, 13.0, 9.50, 0, 15, 0, 7, 1),
       (1, 1, 1, 3, 10, 11.0, 9.50, 0, 15, 0, 7, 1),
       (1, 1, 1, 1, 11, 8.0, 6.00, 0, 10, 0, 7, 2), (1, 1, 1, 2, 11, 9.0, 6.00, 0, 10, 0, 7, 2),
       (1, 1, 1, 3, 11, 7.5, 6.00, 0, 10, 0, 7, 2);

INSERT INTO PrGroupUtilityPurchase (SolutionID, CaseID, NodeID, PeriodID, GroupID, MinValue, MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 5, 0, 1550, 0), (1, 1, 1, 2, 5, 0, 1550, 0.015), (1, 1, 1, 3, 5, 0, 1550, 0),
       (1, 1, 1, 1, 6, 0, 300, 0), (1, 1, 1, 2, 6, 0, 300, 0), (1, 1, 1, 3, 6, 0, 300, 0);

INSERT INTO PrGroupUtilitySale (SolutionID, CaseID, NodeID, PeriodID, GroupID, MinValue, MaxValue, MarginalValue)
VALUES (1, 1, 1, 1, 7, 0, 25, 0), (1, 1, 1, 2, 7, 0, 25, 0), (1, 1, 1, 3, 7, 0, 25, 0),
       (1, 1, 1, 1, 8, 10, 15, 0), (1, 1, 1, 2, 8, 10, 15, 0), (1, 1, 1, 3, 8, 10, 15, 0);

INSERT INTO PrGroupUtilityMember (SolutionID, CaseID, GroupID, ModelID, UtilityID)
VALUES (1, 1, 5, 1, 1), (1, 1, 5, 1, 12), (1, 1, 6, 1, 12), (1, 1, 7, 1, 10), (1, 1, 7, 1, 11), (1, 1, 8, 1, 10);
-- Settings: one row for each keyword, solution, case and model.
CREATE TEMP TABLE SampleSetting (SettingTypeID INT, Keyword VARCHAR(255), DataTypeID SMALLINT,
    TextValue VARCHAR(255), IntegerValue INT, DoubleValue DOUBLE);
INSERT INTO SampleSetting (SettingTypeID, Keyword, DataTypeID, TextValue, IntegerValue, DoubleValue)
VALUES (1, 'ZeroPSSectionOn', 2, NULL, 1, NULL), (2, 'BLNREP', 2, NULL, 1, NULL),
       (3, 'XDR_InventorySpecBlendsInRecursedPools', 2, NULL, 0, NULL), (4, 'UseExtendedTagsOn', 2, NULL, 0, NULL),
       (5, 'TextLinesPerPage', 2, NULL, 60, NULL), (6, 'SUBREP', 2, NULL, 2, NULL),
       (7, 'LimitFlagAlignSectionOn', 2, NULL, 0, NULL), (8, 'HtmlLinesPerPage', 2, NULL, 60, NULL),
       (9, 'XNLP_MS_On', 2, NULL, 0, NULL), (10, 'XNLP_HoldingCostOnClosingInv', 2, NULL, 0, NULL),
       (11, 'XNLP_GO_ProveGlobalOptimalityOn', 2, NULL, 0, NULL), (12, 'VOLBASIS', 2, NULL, 1, NULL),
       (13, 'UseXslpOn', 2, NULL, 0, NULL), (14, 'SortSDMapOn', 2, NULL, 0, NULL),
       (15, 'HtmlFontSize', 2, NULL, 10, NULL), (16, 'ESObjFnSectionOn', 2, NULL, 1, NULL),
       (20, 'MSCALE', 3, NULL, NULL, 0.001), (21, 'VTW', 3, NULL, NULL, 0.16),
       (22, 'SubmodelReportValueFilter', 3, NULL, NULL, 0.0001), (23, 'BlendSpecReportValueFilter', 3, NULL, NULL, 0.0001),
       (24, 'SOURCE', 3, NULL, NULL, 0.0), (25, 'GALS', 3, NULL, NULL, 42.0),
       (30, 'TIME', 1, 'DAY', NULL, NULL), (31, 'MONEY', 1, '$', NULL, NULL),
       (32, 'MSCALETEXT', 1, 'K$', NULL, NULL), (33, 'VOL', 1, 'BBL', NULL, NULL),
       (34, 'WGT', 1, 'TON', NULL, NULL), (35, 'GVOL', 1, 'FOEB', NULL, NULL),
       (36, 'ModelExt', 1, 'xls', NULL, NULL),
       (40, 'DownReport', 1, 'DownReport######', NULL, NULL), (41, 'AcrossReport', 1, 'AcrossReport######', NULL, NULL),
       (42, 'SummarySolutionReport', 1, 'SummarySolutionReport######', NULL, NULL),
       (43, 'SummarySolutionExcelSheet', 1, 'SummarySolution######', NULL, NULL),
       (44, 'GlobalFullSolutionReport', 1, 'GlobalFullSolutionReport######', NULL, NULL),
       (45, 'GlobalPeriodicFullSolutionReport', 1, 'GlobalPeriodicFullSolutionReport######', NULL, NULL),
       (46, 'GlobalSummarySolutionExcelSheet', 1, 'GlobalSummarySolution######', NULL, NULL),
       (47, 'BlendMapExcelSheet', 1, 'BlendMap######', NULL, NULL),
       (48, 'ProcessParameterExcelSheet', 1, 'ProcessParameter######', NULL, NULL),
       (49, 'StreamDispositionMapExcelSheet', 1, 'StreamDispositionMap######', NULL, NULL),
       (50, 'StreamDispositionSumExcelSheet', 1, 'StreamDispositionSum######', NULL, NULL),
       (51, 'UtilityDispositionMapExcelSheet', 1, 'UtilityDispositionMap######', NULL, NULL),
       (52, 'FlowsheetDataFile', 1, 'Flowsheet######', NULL, NULL);
INSERT INTO PrSettingType (SettingTypeID, Keyword, DataTypeID) SELECT SettingTypeID, Keyword, DataTypeID FROM SampleSetting;
INSERT INTO PrSetting (SolutionID, CaseID, ModelID, SettingTypeID, TextValue, IntegerValue, DoubleValue)
SELECT c.SolutionID, c.CaseID, m.ModelID, s.SettingTypeID, s.TextValue, s.IntegerValue, s.DoubleValue
FROM PrCase c JOIN PrModel m ON m.SolutionID = c.SolutionID, SampleSetting s WHERE c.CaseID = 1;

-- Solution 2: global and local purchases
-- GLOBAL (node 10) buys the ANS crude of both plants: 140 in January and 150 in February, the sum
-- of the NORTH and SOUTH purchases, at their volume-weighted cost (the Total block of Feedstock
-- Purchases -- Expanded). It falls under the global purchase group GCR (21); the local crude
-- purchases of NORTH and SOUTH form the groups NCR (22) and SCR (23). GroupNumber is the GroupID,
-- and the global purchase row's ReportGroup names GCR.
INSERT INTO PrPurchase (SolutionID, CaseID, NodeID, PeriodID, StreamID, Activity, Cost, MinValue,
    MaxValue, MarginalValue, Description, ReportGroup, ReportOrder, VWBasisID)
VALUES (2, 1, 10, 1, 1, 140.0, 62.6286, 0, 200, 0, 'Alaska North Slope crude', 21, 1, 1),
       (2, 1, 10, 2, 1, 150.0, 63.0867, 0, 200, 0, 'Alaska North Slope crude', 21, 1, 1);

INSERT INTO PrGroup (SolutionID, CaseID, NodeID, GroupID, GroupNumber, Tag, ReportTag, Description)
VALUES (2, 1, 10, 21, 21, 'GCR', 'GCR', 'Global crude slate'),
       (2, 1, 11, 22, 22, 'NCR', 'NCR', 'North crude supply'),
       (2, 1, 12, 23, 23, 'SCR', 'SCR', 'South crude supply');

INSERT INTO PrGroupPurchase (SolutionID, CaseID, NodeID, PeriodID, GroupID, MinValue, MaxValue, MarginalValue)
VALUES (2, 1, 10, 1, 21, 100, 180, 0), (2, 1, 10, 2, 21, 100, 180, 0),
       (2, 1, 11, 1, 22, 60, 100, 0), (2, 1, 11, 2, 22, 60, 100, 0),
       (2, 1, 12, 1, 23, 40, 80, 0), (2, 1, 12, 2, 23, 40, 80, 0);

INSERT INTO PrGroupMember (SolutionID, CaseID, GroupID, GroupNodeID, GroupPeriodID, MarketID, MemberID,
    MemberNodeID, MemberPeriodID)
VALUES (2, 1, 21, 10, 1, 0, 1, 10, 1), (2, 1, 21, 10, 2, 0, 1, 10, 2),
       (2, 1, 22, 11, 1, 0, 1, 11, 1), (2, 1, 22, 11, 2, 0, 1, 11, 2),
       (2, 1, 23, 12, 1, 0, 1, 12, 1), (2, 1, 23, 12, 2, 0, 1, 12, 2);

-- Solution 2: plant inventories and plant-spanning blends
-- NORTH keeps ANS and DSL in tank, SOUTH DSL; each plant draws 0.1 kbbl/day of diesel from tank in
-- both months. The plants' DSL blends (BlendID 4) make the diesel sold and shipped less that draw
-- (NORTH 50 + 12 - 0.1 in January). Two pools of the global model take those blends and the draw:
-- DSLPL spans the plants in each period (PrGroupPlantSpanning), DSLQP the plants and both periods
-- (PrGroupPlantPeriodSpanning, GroupPeriodID -999). Weights at 0.1328 TON/BBL, as GULF's diesel.
INSERT INTO PrInventory (SolutionID, CaseID, NodeID, PeriodID, StreamID, Opening, Closing, Target,
    MinValue, MaxValue, MarginalValue, ReportOrder, VWBasisID)
VALUES (2, 1, 11, 1, 1, 40.0, 40.0, 40.0, 20, 60, 0, 1, 1), (2, 1, 11, 2, 1, 40.0, 40.0, 40.0, 20, 60, 0, 1, 1),
       (2, 1, 11, 1, 4, 24.0, 20.9, 20.0, 5, 30, 0, 4, 1), (2, 1, 11, 2, 4, 20.9, 18.1, 20.0, 5, 30, 0, 4, 1),
       (2, 1, 12, 1, 4, 14.0, 10.9, 12.0, 5, 25, 0, 4, 1), (2, 1, 12, 2, 4, 10.9, 8.1, 12.0, 5, 25, 0, 4, 1);

-- Units of the plants' streams (VWBasisID 1 volume, 0 weight), as GULF's.
INSERT INTO PrUOMType (SolutionID, CaseID, ModelID, UOMTypeID, Description, STDCONV)
VALUES (2, 1, 11, 0, 'BBL', 1.0), (2, 1, 11, 2, 'TON', 1.0), (2, 1, 12, 0, 'BBL', 1.0), (2, 1, 12, 2, 'TON', 1.0);

INSERT INTO PrUnitOfMeasure (SolutionID, CaseID, ModelID, StreamID, VWBasisID, UOMTypeID)
VALUES (2, 1, 11, 1, 1, 0), (2, 1, 11, 1, 0, 2), (2, 1, 11, 3, 1, 0), (2, 1, 11, 3, 0, 2),
       (2, 1, 11, 4, 1, 0), (2, 1, 11, 4, 0, 2), (2, 1, 12, 1, 1, 0), (2, 1, 12, 1, 0, 2),
       (2, 1, 12, 3, 1, 0), (2, 1, 12, 3, 0, 2), (2, 1, 12, 4, 1, 0), (2, 1, 12, 4, 0, 2);

INSERT INTO PrBlendQuantity (SolutionID, CaseID, NodeID, PeriodID, BlendID, VolActivity, WgtActivity)
VALUES (2, 1, 11, 1, 4, 61.9, 8.2203), (2, 1, 11, 2, 4, 61.9, 8.2203),
       (2, 1, 12, 1, 4, 37.9, 5.0331), (2, 1, 12, 2, 4, 40.9, 5.4315);

INSERT INTO PrQuality (SolutionID, CaseID, ModelID, QualityID, ReportTag, Description, ReportOrder, VWBasisID)
VALUES (2, 1, 10, 2, 'SUL', 'Sulfur, wt%', 2, 0), (2, 1, 10, 3, 'CET', 'Cetane index', 3, 1);

INSERT INTO PrGroup (SolutionID, CaseID, NodeID, GroupID, GroupNumber, Tag, ReportTag, Description)
VALUES (2, 1, 10, 41, 41, 'DSLPL', 'DSLPL', 'Diesel pool of the plants'),
       (2, 1, 10, 42, 42, 'DSLQP', 'DSLQP', 'Diesel pool of the plants and months');

INSERT INTO PrGroupPlantSpanning (SolutionID, CaseID, NodeID, GroupID) VALUES (2, 1, 10, 41);

INSERT INTO PrGroupPlantPeriodSpanning (SolutionID, CaseID, NodeID, GroupID) VALUES (2, 1, 10, 42);

-- DSLPL holds each plant's DSL blend of its own period; DSLQP (GroupPeriodID -999) holds both
-- plants' blends of both periods.
INSERT INTO PrGroupMember (SolutionID, CaseID, GroupNodeID, GroupID, GroupPeriodID, MemberNodeID,
    MemberID, MemberPeriodID, MarketID)
VALUES (2, 1, 10, 41, 1, 11, 4, 1, NULL), (2, 1, 10, 41, 1, 12, 4, 1, NULL),
       (2, 1, 10, 41, 2, 11, 4, 2, NULL), (2, 1, 10, 41, 2, 12, 4, 2, NULL),
       (2, 1, 10, 42, -999, 11, 4, 1, NULL), (2, 1, 10, 42, -999, 11, 4, 2, NULL),
       (2, 1, 10, 42, -999, 12, 4, 1, NULL), (2, 1, 10, 42, -999, 12, 4, 2, NULL);

-- The diesel drawn from the plant tanks into each pool, per day.
INSERT INTO PrGroupInventoryQuantity (SolutionID, CaseID, NodeID, PeriodID, GroupID, VolActivity, WgtActivity)
VALUES (2, 1, 10, 1, 41, 0.2, 0.02656), (2, 1, 10, 2, 41, 0.2, 0.02656), (2, 1, 10, -999, 42, 0.2, 0.02656);

-- Pool specifications: DSLPL by period (its February sulfur limit binds), DSLQP over both months.
INSERT INTO PrGroupQuality (SolutionID, CaseID, NodeID, PeriodID, GroupID, QualityID, Value, MinValue,
    MaxValue, MarginalValue)
VALUES (2, 1, 10, 1, 41, 2, 0.0486, NULL, 0.05, 0), (2, 1, 10, 1, 41, 3, 51.4, 51.0, NULL, 0),
       (2, 1, 10, 2, 41, 2, 0.05, NULL, 0.05, 520.0), (2, 1, 10, 2, 41, 3, 51.1, 51.0, NULL, 0),
       (2, 1, 10, -999, 42, 2, 0.0493, NULL, 0.05, 0), (2, 1, 10, -999, 42, 3, 51.25, 51.0, NULL, 0);

-- Solution 2: product sales, markets and plant groups
-- The global model's sales (NodeID 10) are the market totals that group the plants' and the
-- depot's sales of each product: EAST takes NORTH's diesel and naphtha, WEST SOUTH's and the
-- depot's diesel (what NORTH pipes there less the stock it builds) and SOUTH's naphtha, held at
-- its contract minimum. WDSL (31) is a market demand group of WEST's diesel, NPRD (32) a plant
-- demand group of NORTH's sales; PrGroupSale holds their limits.
INSERT INTO PrStream (SolutionID, CaseID, NodeID, StreamID, Tag, ReportTag, Description, DomainTag,
    DummyFlag, ReportOrder, GlobalReportOrder, UserDefinedReportOrder, LiquidConversion)
VALUES (2, 1, 10, 3, 'NAP', 'NAP', 'Naphtha', 'NAP', 0, 3, 3, 3, 6.29);

INSERT INTO PrSale (SolutionID, CaseID, NodeID, PeriodID, StreamID, MarketID, Activity, Price, VPRICE,
    MinValue, MaxValue, MarginalValue, Description, ReportGroup, ReportOrder, VWBasisID)
VALUES (2, 1, 20, 1, 4, 2, 11.9, 78.90, 78.90, 0, 20, 0, 'Diesel', 1, 4, 1),
       (2, 1, 20, 2, 4, 2, 10.1, 79.50, 79.50, 0, 20, 0, 'Diesel', 1, 4, 1),
       (2, 1, 10, 1, 4, 1, 50.0, 78.40, 78.40, 0, 70, 0, 'Diesel', 1, 4, 1),
       (2, 1, 10, 2, 4, 1, 52.0, 79.10, 79.10, 0, 70, 0, 'Diesel', 1, 4, 1),
       (2, 1, 10, 1, 4, 2, 49.9, 78.90, 78.90, 0, 60, 0, 'Diesel', 1, 4, 1),
       (2, 1, 10, 2, 4, 2, 51.1, 79.50, 79.50, 0, 60, 0, 'Diesel', 1, 4, 1),
       (2, 1, 10, 1, 3, 1, 25.0, 58.20, 58.20, 0, 40, 0, 'Naphtha', 1, 3, 1),
       (2, 1, 10, 1, 3, 2, 18.0, 58.40, 58.40, 18, 40, -0.85, 'Naphtha', 1, 3, 1);

INSERT INTO PrGroup (SolutionID, CaseID, NodeID, GroupID, GroupNumber, Tag, ReportTag, Description)
VALUES (2, 1, 10, 31, 31, 'WDSL', 'WDSL', 'West diesel demand'),
       (2, 1, 10, 32, 32, 'NPRD', 'NPRD', 'North product sales');

INSERT INTO PrGroupSale (SolutionID, CaseID, NodeID, PeriodID, GroupID, MinValue, MaxValue, MarginalValue)
VALUES (2, 1, 10, 1, 31, 45, 60, 0), (2, 1, 10, 2, 31, 45, 60, 0),
       (2, 1, 10, 1, 32, 0, 85, 0), (2, 1, 10, 2, 32, 0, 85, 0);

INSERT INTO PrGroupMember (SolutionID, CaseID, GroupID, GroupNodeID, GroupPeriodID, MarketID, MemberID,
    MemberNodeID, MemberPeriodID)
VALUES (2, 1, 31, 10, 1, 2, 4, 12, 1), (2, 1, 31, 10, 1, 2, 4, 20, 1),
       (2, 1, 31, 10, 2, 2, 4, 12, 2), (2, 1, 31, 10, 2, 2, 4, 20, 2),
       (2, 1, 32, 10, 1, 1, 4, 11, 1), (2, 1, 32, 10, 1, 1, 3, 11, 1), (2, 1, 32, 10, 2, 1, 4, 11, 2);

INSERT INTO PrGroupDemandMarket (SolutionID, CaseID, GroupID, NodeID) VALUES (2, 1, 31, 10);
INSERT INTO PrGroupDemandPlant (SolutionID, CaseID, GroupID, NodeID) VALUES (2, 1, 32, 10);

-- Solution 2: economics, penalties, bounds and capacities
-- The global model's economic summary is the network's: 1 and 2 are the plants' sales and crude
-- purchases (types 8 and 7 of NORTH and SOUTH), 3 the pipeline cost of the transfers (12 and 10
-- a day at 1.50), 17 every model's penalties (PrPenalty below), and 13 the value of the stock
-- drawn in January and built in February. GLOBAL's lines sum to 33.5 a day in January and 49.0 in
-- February: 31 x 33.5 + 28 x 49.0 is the case's objective, 2410.50, which the banner takes from
-- them (ESObjFnSectionOn). The plants get their February lines and penalties; every type a model
-- has is there in each period. Fixed costs: GLOBAL's overhead and SOUTH's labour, in money a day
-- as above. Process limits have no quality (the tag is the label); SOUTH's furnace is full in
-- February, and NORTH's crude unit runs at its minimum in January.
INSERT INTO PrEconomicSummaryType (EconomicSummaryTypeID, Description)
VALUES (1, 'Network Product Sales'), (2, 'Network Crude Purchases'), (3, 'Transportation Costs'),
       (13, 'Inventory Value Change');

INSERT INTO PrEconomicSummary (SolutionID, CaseID, ModelID, PeriodID, EconomicSummaryTypeID, Activity)
VALUES (2, 1, 10, 1, 1, 9425.0), (2, 1, 10, 1, 2, -8768.0), (2, 1, 10, 1, 3, -18.0), (2, 1, 10, 1, 17, -4.3),
       (2, 1, 10, 1, 13, -601.2),
       (2, 1, 10, 2, 1, 7372.7), (2, 1, 10, 2, 2, -9463.0), (2, 1, 10, 2, 3, -15.0), (2, 1, 10, 2, 17, -2.95),
       (2, 1, 10, 2, 13, 2157.25),
       (2, 1, 11, 1, 17, -1.2), (2, 1, 11, 2, 7, -5355.0), (2, 1, 11, 2, 8, 4113.2), (2, 1, 11, 2, 17, -0.8),
       (2, 1, 12, 1, 17, -0.6), (2, 1, 12, 2, 7, -4108.0), (2, 1, 12, 2, 8, 3259.5), (2, 1, 12, 2, 17, -0.4);

INSERT INTO PrFixedCost (SolutionID, CaseID, ModelID, SequenceID, Description, Value)
VALUES (2, 1, 10, 1, 'Network overhead', 25000.0), (2, 1, 12, 1, 'Labour', 70000.0);

INSERT INTO PrPenalty (SolutionID, CaseID, ModelID, PeriodID, PenaltyTypeID, Activity, Tag1, Tag2)
VALUES (2, 1, 10, 1, 1, 2.50, 'DSL', 'Diesel'), (2, 1, 10, 2, 1, 1.75, 'DSL', 'Diesel'),
       (2, 1, 11, 1, 1, 1.20, 'NAP', 'Naphtha'), (2, 1, 11, 2, 1, 0.80, 'NAP', 'Naphtha'),
       (2, 1, 12, 1, 1, 0.60, 'NAP', 'Naphtha'), (2, 1, 12, 2, 1, 0.40, 'NAP', 'Naphtha');

INSERT INTO PrBound (SolutionID, CaseID, ModelID, PeriodID, SequenceID, LPColumnName, Description,
    Activity, MinValue, MaxValue, MarginalValue)
VALUES (2, 1, 10, 1, 1, 'TPNDDSL1', 'Pipeline NORTH-DEPOT', 12.0, 0, 30, 0),
       (2, 1, 10, 2, 1, 'TPNDDSL2', 'Pipeline NORTH-DEPOT', 10.0, 0, 30, 0),
       (2, 1, 11, 1, 1, 'SCDUANS1', 'CDU on ANS crude', 80.0, 80, 120, -0.85),
       (2, 1, 11, 2, 1, 'SCDUANS2', 'CDU on ANS crude', 85.0, 80, 120, 0),
       (2, 1, 12, 1, 1, 'SCDUANS1', 'CDU on ANS crude', 60.0, 30, 90, 0),
       (2, 1, 12, 2, 1, 'SCDUANS2', 'CDU on ANS crude', 65.0, 30, 90, 0);

INSERT INTO PrCapacityLimit (SolutionID, CaseID, ModelID, PeriodID, CapacityID, Activity, MinValue,
    MaxValue, MarginalValue)
VALUES (2, 1, 11, 2, 1, 85.0, 40, 120, 0), (2, 1, 12, 2, 1, 65.0, 30, 90, 0);

INSERT INTO PrProcessCapacity (SolutionID, CaseID, ModelID, ProcessCapacityID, Tag, Description,
    ReportFlag, ReportOrder, QualityID)
VALUES (2, 1, 11, 10, 'FCDU', 'CDU furnace duty', 1, 1, NULL),
       (2, 1, 11, 11, 'OVHD', 'CDU overhead condenser duty', 1, 2, NULL),
       (2, 1, 12, 10, 'FCDU', 'CDU furnace duty', 1, 1, NULL);

INSERT INTO PrProcessCapacityLimit (SolutionID, CaseID, ModelID, PeriodID, ProcessCapacityID, Activity,
    MinValue, MaxValue, MarginalValue)
VALUES (2, 1, 11, 1, 10, 48.8, 0, 55, 0), (2, 1, 11, 2, 10, 51.9, 0, 55, 0),
       (2, 1, 11, 1, 11, 22.4, 5, 30, 0), (2, 1, 11, 2, 11, 23.8, 5, 30, 0),
       (2, 1, 12, 1, 10, 33.6, 0, 39.7, 0), (2, 1, 12, 2, 10, 39.7, 0, 39.7, 0.85);

-- Solution 3: the rows of solution 2 in its first period (PeriodID 1, or 0 and -999 where a row
-- spans the periods), in case 1; the case 2 copies below take them on.
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrBlendQuantity WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrBlendQuantity SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrBound WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrBound SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrCapacity WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrCapacity SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrCapacityLimit WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrCapacityLimit SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrCase WHERE SolutionID = 2;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrCase SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrDepot WHERE SolutionID = 2;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrDepot SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrEconomicSummary WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrEconomicSummary SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrFixedCost WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrFixedCost SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroup WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroup SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupDemandMarket WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupDemandMarket SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupDemandPlant WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupDemandPlant SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupInventoryQuantity WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupInventoryQuantity SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupMember WHERE SolutionID = 2 AND CaseID = 1 AND GroupPeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupMember SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupPlantPeriodSpanning WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupPlantPeriodSpanning SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupPlantSpanning WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupPlantSpanning SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupPurchase WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupPurchase SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupQuality WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupQuality SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrGroupSale WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrGroupSale SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrInventory WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrInventory SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrMarket WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrMarket SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrMaterialBalance WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrMaterialBalance SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrMode WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrMode SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrNode WHERE SolutionID = 2;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrNode SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrPenalty WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrPenalty SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrPeriod WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrPeriod SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrProcessCapacity WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrProcessCapacity SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrProcessCapacityLimit WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrProcessCapacityLimit SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrPurchase WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrPurchase SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrQuality WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrQuality SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrSale WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrSale SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrSetting WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrSetting SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrStream WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrStream SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrTransfer WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrTransfer SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrUOMType WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrUOMType SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrUnit WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrUnit SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrUnitOfMeasure WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrUnitOfMeasure SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrUnitOperationMaterial WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrUnitOperationMaterial SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrUtility WHERE SolutionID = 2 AND CaseID = 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrUtility SELECT * FROM SolutionRows; DROP TABLE SolutionRows;
CREATE TEMP TABLE SolutionRows AS SELECT * FROM PrUtilityPurchase WHERE SolutionID = 2 AND CaseID = 1 AND PeriodID <= 1;
UPDATE SolutionRows SET SolutionID = 3; INSERT INTO PrUtilityPurchase SELECT * FROM SolutionRows; DROP TABLE SolutionRows;

-- Case 2 of each solution: the rows of case 1, with the activities moved.
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrStream WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrStream SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrPeriod WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrPeriod SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrMarket WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrMarket SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrMode WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrMode SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUnit WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrUnit SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUtility WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrUtility SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrCapacity WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrCapacity SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrFixedCost WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrFixedCost SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrSetting WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrSetting SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrPurchase WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrPurchase SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrSale WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrSale SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrMaterialBalance WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrMaterialBalance SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUnitOperationMaterial WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrUnitOperationMaterial SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUtilityPurchase WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrUtilityPurchase SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUnitOperationUtility WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrUnitOperationUtility SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrCapacityLimit WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrCapacityLimit SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrEconomicSummary WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrEconomicSummary SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrTransfer WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrTransfer SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrInventory WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Closing = Closing * 1.1; INSERT INTO PrInventory SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrProcessCapacity WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrProcessCapacity SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrProcessCapacityLimit WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrProcessCapacityLimit SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlenderCapacity WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrBlenderCapacity SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlenderCapacityMember WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrBlenderCapacityMember SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlenderCapacityLimit WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrBlenderCapacityLimit SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlenderBlendQuantity WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrBlenderBlendQuantity SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrPumpCapacityLimit WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrPumpCapacityLimit SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrRecursionLog WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrRecursionLog SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrRecursionLogModel WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrRecursionLogModel SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGeneralRecursion WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGeneralRecursion SELECT * FROM CaseRows; DROP TABLE CaseRows;
-- Blends: the blend rows of case 1, with the blended amounts up ten percent.
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrQuality WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrQuality SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlend WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrBlend SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlendQuantity WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, VolActivity = VolActivity * 1.1, WgtActivity = WgtActivity * 1.1; INSERT INTO PrBlendQuantity SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlendRecipe WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, VolActivity = VolActivity * 1.1, WgtActivity = WgtActivity * 1.1; INSERT INTO PrBlendRecipe SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlendQuality WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrBlendQuality SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBlendTarget WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrBlendTarget SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBonusInteraction WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrBonusInteraction SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrSusceptibility WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrSusceptibility SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrRFGBlend WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrRFGBlend SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrStreamQuality WHERE CaseID = 1 AND SolutionID = 1 AND StreamID BETWEEN 50 AND 69;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrStreamQuality SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroup WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroup SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupMember WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupMember SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupQuality WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupQuality SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrPenalty WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrPenalty SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrBound WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrBound SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUtilityBalance WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrUtilityBalance SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupInventory WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupInventory SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrOpenInventoryQuality WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrOpenInventoryQuality SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupPeriodSpanning WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupPeriodSpanning SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupPlantSpanning WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupPlantSpanning SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupPlantPeriodSpanning WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupPlantPeriodSpanning SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupInventoryQuantity WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupInventoryQuantity SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrVTW WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrVTW SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUOMType WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrUOMType SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUnitOfMeasure WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrUnitOfMeasure SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupUnit WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupUnit SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupUnitMember WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupUnitMember SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupUnitMaterial WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrGroupUnitMaterial SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupUnitUtility WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrGroupUnitUtility SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUnitOperationCapacity WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrUnitOperationCapacity SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupUnitCapacity WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrGroupUnitCapacity SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrPRow WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrPRow SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrLink WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, FromValue = FromValue * 1.1, ToValue = ToValue * 1.1; INSERT INTO PrLink SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUtilityLink WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, FromValue = FromValue * 1.1, ToValue = ToValue * 1.1; INSERT INTO PrUtilityLink SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupPurchase WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupPurchase SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupSale WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupSale SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrUtilitySale WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2, Activity = Activity * 1.1; INSERT INTO PrUtilitySale SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupUtilityPurchase WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupUtilityPurchase SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupUtilitySale WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupUtilitySale SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupUtilityMember WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupUtilityMember SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupDemandMarket WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupDemandMarket SELECT * FROM CaseRows; DROP TABLE CaseRows;
CREATE TEMP TABLE CaseRows AS SELECT * FROM PrGroupDemandPlant WHERE CaseID = 1;
UPDATE CaseRows SET CaseID = 2; INSERT INTO PrGroupDemandPlant SELECT * FROM CaseRows; DROP TABLE CaseRows;
