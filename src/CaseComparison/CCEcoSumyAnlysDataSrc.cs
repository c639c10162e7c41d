/*
 * Builds the economic summary section of a case comparison report by adding rows to the first
 * table of the TableDataList. PopulateTableData picks one of two layouts by model type. Each
 * layout merges every solution's PrEconomicSummary table into one DataTable, then writes a label
 * row per type ID with one value cell per period and case, found with DataTable.Select filters.
 * While writing cells, both layouts add into two flat accumulators indexed period * nCaseCount +
 * case, which later summary rows print; HasPeriodCell lets those rows skip the same slots the
 * value rows skipped. The case loops reassign the inherited solutionInfo, solutionID and
 * CurrentSolutionIdx fields and leave them on the last solution visited, and GetQueryString reads
 * those fields to shape the PrFixedCost SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Holds no state of its own; every list, table and current-solution field used here comes from
    /// CaseComparisonDataSrcCommon, and the populate methods change the inherited current-solution
    /// fields as they walk the cases.
    /// </summary>
    internal class CCEcoSumyAnlysDataSrc : CaseComparisonDataSrcCommon
    {
         /// <summary>
         /// Passes the solution list, the selected solution ID and the case IDs straight to the
         /// base constructor; nothing else is set up here.
         /// </summary>
         public CCEcoSumyAnlysDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs) : base(solutionInfos, solutionID, caseIDs){}

        /// <summary>
        /// Chooses the layout from the model type of whatever solution the inherited fields point
        /// at on entry: MultiPeriodPlant and MultiPlant use the plant layout, and every other model
        /// type, MultiPeriod included, uses the other one.
        /// </summary>
        public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
        {
            ModelType modelType = solutionInfo.GetModelType(solutionID);

            if (modelType == ModelType.MultiPeriodPlant || modelType == ModelType.MultiPlant)
            {
                PopulateTableData_MPIMS_XPIMS(pimsReport, sectionName, ref tableDataList);
            }
            else
            {
                PopulateTableData_PIMS_PPIMS(pimsReport, sectionName, ref tableDataList);
            }
        }

        /// <summary>
        /// Row order in this layout: one row per type in iaLstTypeIDs (type 2 preceded by a 'Less'
        /// heading), Global and Local Fixed Costs, type 17, Total Costs, Gross Margin, type 13 for
        /// MultiPeriodPlant only, then Non Discounted Objective. Fixed costs are shown but are not
        /// added to either accumulator here.
        /// </summary>
        private void PopulateTableData_MPIMS_XPIMS(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
        {
            TableData tblData = tableDataList.GetTable(0);  // intermediate table is created at index-0 in InitializeDataSrcMetaData
            // With no table at index 0 the method writes nothing and returns before any inherited
            // field is changed.
            if (tblData == null)
            {
                return;
            }
            // Points the current-solution fields at the first solution so the model type, periodic
            // flag, global model ID and period count below are all taken from it; the case loops
            // later move these fields on to other solutions.
            solutionInfo = solutionInfoList[0];
            SolutionID = solutionInfo.SolutionID;
            int[] iaLstTypeIDs = null;

            ModelType modelType = solutionInfo.GetModelType(solutionID);
            if (modelType == ModelType.MultiPeriodPlant)    //MP for XPIMSt models we need to convert madpool (type 12) into crude purchase (type 6) as it is a per period value
            {
                // Row order follows this array, so type 12 is written just before type 6 and after
                // types 1 to 5.
                iaLstTypeIDs = new int[] { 1, 2, 3, 4, 5, 12, 6 };
            }
            else
            {
                iaLstTypeIDs = new int[] { 1, 2, 3, 4, 5 };
            }
            int iModelID = pimsReport.ModelID;
            // If the report's ModelID belongs to this solution it is used as is; otherwise the
            // solution's global model ID is used. Every economic summary filter below matches
            // ModelID against this single value.
            bool isModelID = solutionInfo.IsModelID(solutionID, iModelID);
            int iGlblModelID;
            if (!isModelID)
            {
                iGlblModelID = solutionInfo.GetGlobalModelID(solutionID);
            }
            else
            {
                iGlblModelID = iModelID;
            }
            // In a periodic solution a cell is written only for periods that have a tag, and
            // values can be scaled by period days; in a non-periodic one every case gets a cell in
            // every period.
            bool fPeriodic = solutionInfo.IsPeriodic(solutionID);

            bool fNoDecPnts = false;
            // For CCSimpleExcelReport, numeric cells carry a raw Value instead of formatted Text,
            // and label rows of a global model get one extra empty cell after the label.
            if (pimsReport is CCSimpleExcelReport) { fNoDecPnts = true; }

            string aField = ActivityColumnName;
            // Each entry is a pair in which [0] is the case ID and [1] the solution ID, as the
            // CaseID and SolutionID filters below read them.
            int[][] scIDs = solutionInfo.GetSolutionCaseIds();
            // Clones the report's format so setting three decimal places here leaves the report's
            // own NumberFormat unchanged; both clones currently format the same way.
            NumberFormatInfo numberFormat1 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            numberFormat1.NumberDecimalDigits = 3;
            NumberFormatInfo numberFormat2 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            numberFormat2.NumberDecimalDigits = 3;
            TableRow tblRow;
            TableCell tblCell;
            int iType = 0;
            int nCaseCount = 0;

            //loop over all solutionInfo to count the caseids
            foreach (PimsSolutionInfo x in solutionInfoList)
            {
                // nCaseCount covers the cases of every solution. The case walk below relies on
                // each solution's GetSolnCaseIds having as many entries as the SolutionCaseIds
                // counted here.
                nCaseCount += x.SolutionCaseIds.Length;
            }

            double[] grossMargin;
            // One slot per period and case, laid out period-major: with 2 periods and 3 cases,
            // period 1 case 2 lands in slot 1*3+2 = 5 of 6. The period count comes from the first
            // solution only.
            grossMargin = new double[nCaseCount * solutionInfo.NumberOfPeriods];
            for (int i = 0; i < nCaseCount * solutionInfo.NumberOfPeriods; i++)
            {
                grossMargin[i] = 0;//initial value of the gross margin to 0
            }
            double[] netVariableMargin;
            // In this layout netVariableMargin sums every listed type except 1, plus type 17, and
            // is printed as Total Costs.
            netVariableMargin = new double[nCaseCount * solutionInfo.NumberOfPeriods];
            for (int i = 0; i < nCaseCount * solutionInfo.NumberOfPeriods; i++)
            {
                netVariableMargin[i] = 0;//initial value of the net variable margin to 0
            }

            DataTable ecoSmryTbl = new DataTable("PrEconomicSummary");
            foreach (PimsSolutionInfo x in solutionInfoList)
            {
                // Gathers the rows of all solutions into one table so a single Select can reach
                // any solution; the SolutionID and CaseID conditions below keep those rows apart.
                ecoSmryTbl.Merge(x.DataSet.Tables["PrEconomicSummary"]);
            }

            if (ecoSmryTbl != null && iaLstTypeIDs != null)
            {
                for (int i = 0; i < iaLstTypeIDs.Length; i++)
                {
                    iType = iaLstTypeIDs[i];
                    // Before type 2 the method adds an empty row and a bold 'Less' heading row
                    // whose data cells are left empty.
                    if (iType == 2)
                    {
                        AddEmptyRowTo(ref tblData);
                        tblRow = tblData.AddRow();
                        AddBlankCell(ref tblRow);
                        tblCell = tblRow.AddCell();
                        tblCell.Bold = true;
                        tblCell.Align = CellAlignment.AlignLeft;
                        tblCell.Text = GetResourceString("Less");
                        AddEmptyDataCellsTo(ref tblRow);
                    }

                    StringBuilder whereClause = new StringBuilder(String.Format("(TypeID = {0})", iType));
                    whereClause.Append(String.Format(" AND (ModelID = {0})", iGlblModelID));
                    // This first Select only checks that the type exists for the model and takes
                    // the label from the first row's Description. If no row matches, the type gets
                    // no row and adds nothing to either total.
                    DataRow[] rows = ecoSmryTbl.Select(whereClause.ToString());
                    if (rows.Length > 0)
                    {
                        tblRow = tblData.AddRow();
                        AddBlankCell(ref tblRow);
                        tblCell = tblRow.AddCell();
                        tblCell.Bold = true;
                        tblCell.Align = CellAlignment.AlignLeft;
                        tblCell.Text = rows[0]["Description"].ToString();
                        // The same condition is repeated on every label row so all rows keep the
                        // same column offset in the simple Excel report.
                        if (fNoDecPnts == true && solutionInfo.IsGlobal(solutionID, iGlblModelID)) { tblRow.AddCell(); }

                        // Cells are written period by period, with all cases for period 0 first,
                        // which is the order the accumulator slots and the summary rows use.
                        for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                        {
                            //iterating over all the pimsSolutionInfo   
                            CurrentSolutionIdx = 0;
                            int tmpIdx = 0;
                            solutionInfo = solutionInfoList[CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            scIDs = solutionInfo.GetSolnCaseIds();

                            for (int caseCount = 0; caseCount < nCaseCount; caseCount++)
                            {
                                // Moves on to the next solution once tmpIdx passes the end of the
                                // current one. Example: solutions with 2 and 3 cases give
                                // nCaseCount 5, and at caseCount 2 the walk switches to the second
                                // solution with tmpIdx 0.
                                if (tmpIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                                {
                                    tmpIdx = 0;
                                    solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                    solutionID = solutionInfo.SolutionID;
                                    scIDs = solutionInfo.GetSolnCaseIds();
                                }

                                // A periodic case whose period j has no tag gets no cell, so cases
                                // with fewer periods produce shorter rows; HasPeriodCell applies
                                // the same test for the summary rows.
                                if (!fPeriodic || !String.IsNullOrEmpty(solutionInfo.PeriodTag(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)))
                                {
                                    double value = 0;
                                    // The cell is added before the lookup, so a missing row or an
                                    // unparsable value still leaves an empty cell and keeps the
                                    // columns aligned.
                                    tblCell = tblRow.AddCell();
                                    tblCell.Align = CellAlignment.AlignRight;
                                    tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                                    tblCell.Text = string.Empty;

                                    whereClause = new StringBuilder(String.Format("(TypeID = {0})", iType));
                                    whereClause.Append(String.Format(" AND (ModelID   = {0})", iGlblModelID));
                                    whereClause.Append(String.Format(" AND SolutionID = {0}", scIDs[tmpIdx][1]));
                                    whereClause.Append(String.Format(" AND (CaseID    = {0})", scIDs[tmpIdx][0]));
                                    whereClause.Append(String.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)));
                                    // Narrows the lookup to one type, model, solution, case and
                                    // period; PeriodID turns the loop index j into the ID stored
                                    // for that case, and only the first matching row is read.
                                    DataRow[] rws = ecoSmryTbl.Select(whereClause.ToString());
                                    if (rws.Length > 0)
                                    {
                                        string strValue = rws[0][aField].ToString();
                                        // The activity column is read as text and parsed with the
                                        // current culture; if parsing fails the cell stays empty
                                        // and nothing is accumulated.
                                        if (Double.TryParse(strValue, out value))
                                        {
                                            // When periodic and CaseComparisonType is 0, the value
                                            // is multiplied by the period's day count, and a count
                                            // of zero or less is treated as 1. Example: 2.5 over
                                            // 30 days becomes 75, while over 0 days it stays 2.5.
                                            if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                            {
                                                double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                                if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                                value *= dblNumOfDays;
                                            }

                                            // Type 1 goes into grossMargin only, and every other
                                            // listed type goes into both accumulators. The sums
                                            // keep the sign while the cell shows the magnitude, so
                                            // -40 is shown as 40.000 but lowers the totals by 40.
                                            if (iType != 1)
                                            {
                                                netVariableMargin[(j * nCaseCount) + caseCount] += value;
                                            }
                                            grossMargin[(j * nCaseCount) + caseCount] += value;

                                            if (fNoDecPnts == true) { tblCell.Value = Math.Abs(value); }
                                            else { tblCell.Text = Math.Abs(value).ToString("N", numberFormat1); }
                                        }
                                    }
                                }
                                tmpIdx++;
                            }
                        }
                    }
                }
            }

            // For these model types the PrFixedCost SQL in GetQueryString sums Value into
            // FixedCosts per solution, case and model, and the lookups below read that column.
            DataTable FCTable = dataSet.Tables["PrFixedCost"];

            if (FCTable != null)
            {
                for (int fcType = 0; fcType < 2; fcType++)    // 0: global fixed costs, 1: local fixed costs
                {
                    tblRow = tblData.AddRow();
                    AddBlankCell(ref tblRow);
                    tblCell = tblRow.AddCell();
                    tblCell.Bold = true;
                    tblCell.Align = CellAlignment.AlignLeft;
                    // The label starts as global and is replaced when fcType is 1, so the two
                    // passes produce a global row followed by a local row.
                    tblCell.Text = GetResourceString("Global Fixed Costs");
                    if (fcType == 1) { tblCell.Text = GetResourceString("Local Fixed Costs"); }
                    if (fNoDecPnts == true && solutionInfo.IsGlobal(solutionID, iGlblModelID)) { tblRow.AddCell(); }

                    for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                    {
                        //iterating over all the pimsSolutionInfo   
                        CurrentSolutionIdx = 0;
                        int tmpIdx = 0;
                        solutionInfo = solutionInfoList[CurrentSolutionIdx];
                        solutionID = solutionInfo.SolutionID;
                        scIDs = solutionInfo.GetSolnCaseIds();

                        for (int caseCount = 0; caseCount < nCaseCount; caseCount++)
                        {
                            if (tmpIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                            {
                                tmpIdx = 0;
                                solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                solutionID = solutionInfo.SolutionID;
                                scIDs = solutionInfo.GetSolnCaseIds();
                            }

                            if (!fPeriodic || !String.IsNullOrEmpty(solutionInfo.PeriodTag(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)))
                            {
                                // No PeriodID condition is used, so each period of a case reads
                                // the same fixed cost and differs only by the day scaling below.
                                StringBuilder whereClause = new StringBuilder(string.Format("(CaseID = {0})", scIDs[tmpIdx][0]));
                                whereClause.Append(string.Format(" AND SolutionID = {0}", scIDs[tmpIdx][1]));
                                if (fcType == 0)
                                {
                                    whereClause.Append(string.Format(" AND (ModelID = {0})", iGlblModelID));
                                }
                                else
                                {
                                    // The local pass matches every node of the solution that is
                                    // not global. Example: nodes 1, 2 and 3 with 1 global give
                                    // 'ModelID IN ( 2,3)' once Substring drops the trailing comma.
                                    // When GetNodeIDs returns null, no ModelID condition is added
                                    // and every model row of the case matches.
                                    int[] nodeIDs = solutionInfo.GetNodeIDs(solutionID);
                                    if (nodeIDs != null)
                                    {
                                        string localModelIDs = "";
                                        for (int k = 0; k < nodeIDs.Length; k++)
                                        {
                                            if (!solutionInfo.IsGlobal(solutionID, nodeIDs[k]))
                                            {
                                                localModelIDs = localModelIDs + nodeIDs[k].ToString() + ",";
                                            }
                                        }
                                        localModelIDs = localModelIDs.Substring(0, localModelIDs.Length - 1);
                                        whereClause.Append(" AND (ModelID IN ( " + localModelIDs + "))");
                                    }
                                }
                                DataRow[] rws = FCTable.Select(whereClause.ToString());
                                double activityValue = 0;
                                if (rws.Length > 0)
                                {
                                    if (fcType == 0)
                                    {
                                        // The global pass reads only the first matching row, and
                                        // the cast requires FixedCosts to hold a boxed double.
                                        activityValue = (double)rws[0]["FixedCosts"];
                                        if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                        {
                                            double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                            if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                            activityValue *= dblNumOfDays;
                                        }
                                    }
                                    else
                                    {
                                        // The local pass sums all matching rows, scales by days
                                        // and then divides by 1000, which the global pass does
                                        // not. Example: local rows of 1500 and 500 over 10 days
                                        // give (2000 * 10) / 1000 = 20.
                                        for (int k = 0; k < rws.Length; k++)
                                        {
                                            activityValue += (double)rws[k]["FixedCosts"];
                                        }
                                        if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                        {
                                            double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                            if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                            activityValue *= dblNumOfDays;
                                        }
                                        activityValue /= 1000.0;
                                    }
                                }
                                // Unlike the value rows, this cell is written after the lookup, so
                                // a case with no fixed cost rows shows 0.000 instead of empty
                                // text.
                                tblCell = tblRow.AddCell();
                                tblCell.Align = CellAlignment.AlignRight;
                                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                                tblCell.Text = string.Empty;
                                if (fNoDecPnts == true) { tblCell.Value = Math.Abs(activityValue); }
                                else { tblCell.Text = Math.Abs(activityValue).ToString("N", numberFormat1); }
                            }
                            tmpIdx++;
                        }
                    }
                }
            }

            if (ecoSmryTbl != null && iaLstTypeIDs != null)
            {
                // Type 17 comes after the fixed costs and feeds both accumulators without the type
                // 1 exception, so it is counted in Total Costs and in Gross Margin.
                iType = 17;
                StringBuilder whereClause = new StringBuilder(String.Format("(TypeID = {0}) ", iType));
                whereClause.Append(String.Format(" AND (ModelID = {0})", iGlblModelID));
                DataRow[] rows = ecoSmryTbl.Select(whereClause.ToString());
                if (rows.Length > 0)
                {
                    tblRow = tblData.AddRow();
                    AddBlankCell(ref tblRow);
                    tblCell = tblRow.AddCell();
                    tblCell.Bold = true;
                    tblCell.Align = CellAlignment.AlignLeft;
                    tblCell.Text = rows[0]["Description"].ToString();
                    if (fNoDecPnts == true && solutionInfo.IsGlobal(solutionID, iGlblModelID)) { tblRow.AddCell(); }
                    for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                    {
                        //iterating over all the pimsSolutionInfo   
                        CurrentSolutionIdx = 0;
                        int tmpIdx = 0;
                        solutionInfo = solutionInfoList[CurrentSolutionIdx];
                        solutionID = solutionInfo.SolutionID;
                        scIDs = solutionInfo.GetSolnCaseIds();

                        for (int caseCount = 0; caseCount < nCaseCount; caseCount++)
                        {
                            if (tmpIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                            {
                                tmpIdx = 0;
                                solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                solutionID = solutionInfo.SolutionID;
                                scIDs = solutionInfo.GetSolnCaseIds();
                            }

                            if (!fPeriodic || !String.IsNullOrEmpty(solutionInfo.PeriodTag(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)))
                            {
                                double value = 0;
                                tblCell = tblRow.AddCell();
                                tblCell.Align = CellAlignment.AlignRight;
                                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                                tblCell.Text = string.Empty;

                                whereClause = new StringBuilder(String.Format("(TypeID = {0})", iType));
                                whereClause.Append(String.Format(" AND (ModelID   = {0})", iGlblModelID));
                                whereClause.Append(String.Format(" AND (CaseID    = {0})", scIDs[tmpIdx][0]));
                                whereClause.Append(String.Format(" AND SolutionID = {0}", scIDs[tmpIdx][1]));
                                whereClause.Append(String.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)));
                                DataRow[] rws = ecoSmryTbl.Select(whereClause.ToString());
                                if (rws.Length > 0)
                                {
                                    string strValue = rws[0][aField].ToString();
                                    if (Double.TryParse(strValue, out value))
                                    {
                                        if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                        {
                                            double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                            if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                            value *= dblNumOfDays;
                                        }

                                        netVariableMargin[j * nCaseCount + caseCount] += value;
                                        grossMargin[j * nCaseCount + caseCount] += value;
                                        if (fNoDecPnts == true) { tblCell.Value = Math.Abs(value); }
                                        else { tblCell.Text = Math.Abs(value).ToString("N", numberFormat1); }
                                    }
                                }
                            }
                            tmpIdx++;
                        }
                    }
                }
            }

            // Total Costs shows the magnitude of the accumulated sum of every type except 1, plus
            // type 17. It has one cell for each case and period that the value rows wrote a cell
            // for, in the same order the value rows used.
            tblRow = tblData.AddRow();  // Total Costs
            AddBlankCell(ref tblRow);
            tblCell = tblRow.AddCell();
            tblCell.Bold = true;
            tblCell.Align = CellAlignment.AlignLeft;
            tblCell.Text = GetResourceString("Total Costs");
            if (fNoDecPnts == true && solutionInfo.IsGlobal(solutionID, iGlblModelID)) { tblRow.AddCell(); }
            // Walks every accumulator slot, and HasPeriodCell skips the slots for which the value
            // rows wrote no cell.
            for (int j = 0; j < netVariableMargin.Length; j++)
            {
                if (!HasPeriodCell(j, nCaseCount, fPeriodic)) { continue; }
                tblCell = tblRow.AddCell();
                tblCell.Align = CellAlignment.AlignRight;
                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                tblCell.Text = string.Empty;
                if (fNoDecPnts == true) { tblCell.Value = Math.Abs(netVariableMargin[j]); }
                else { tblCell.Text = Math.Abs(netVariableMargin[j]).ToString("N", numberFormat1); }
            }

            AddEmptyRowTo(ref tblData);
            // Gross Margin prints grossMargin with its sign rather than its magnitude; at this
            // point it holds every listed type plus type 17.
            tblRow = tblData.AddRow();  // Gross Margin
            AddBlankCell(ref tblRow);
            tblCell = tblRow.AddCell();
            tblCell.Bold = true;
            tblCell.Align = CellAlignment.AlignLeft;
            tblCell.Text = GetResourceString("Gross Margin");
            if (fNoDecPnts == true && solutionInfo.IsGlobal(solutionID, iGlblModelID)) { tblRow.AddCell(); }
            for (int j = 0; j < grossMargin.Length; j++)
            {
                if (!HasPeriodCell(j, nCaseCount, fPeriodic)) { continue; }
                tblCell = tblRow.AddCell();
                tblCell.Align = CellAlignment.AlignRight;
                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                tblCell.Text = string.Empty;
                if (fNoDecPnts == true) { tblCell.Value = grossMargin[j]; }
                else { tblCell.Text = grossMargin[j].ToString("N", numberFormat1); }
            }

            // Type 13 adds to grossMargin only after the Gross Margin row is written, so it
            // changes Non Discounted Objective and not Gross Margin.
            if (modelType == ModelType.MultiPeriodPlant && ecoSmryTbl != null && iaLstTypeIDs != null)
            {
                iType = 13;
                StringBuilder whereClause = new StringBuilder(String.Format("(TypeID = {0}) ", iType));
                whereClause.Append(String.Format(" AND (ModelID = {0})", iGlblModelID));
                DataRow[] rows = ecoSmryTbl.Select(whereClause.ToString());
                if (rows.Length > 0)
                {
                    tblRow = tblData.AddRow();
                    AddBlankCell(ref tblRow);
                    tblCell = tblRow.AddCell();
                    tblCell.Bold = true;
                    tblCell.Align = CellAlignment.AlignLeft;
                    tblCell.Text = rows[0]["Description"].ToString();
                    if (fNoDecPnts == true && solutionInfo.IsGlobal(solutionID, iGlblModelID)) { tblRow.AddCell(); }
                    for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                    {
                        //iterating over all the pimsSolutionInfo   
                        CurrentSolutionIdx = 0;
                        int tmpIdx = 0;
                        solutionInfo = solutionInfoList[CurrentSolutionIdx];
                        solutionID = solutionInfo.SolutionID;
                        scIDs = solutionInfo.GetSolnCaseIds();

                        for (int caseCount = 0; caseCount < nCaseCount; caseCount++)
                        {
                            if (tmpIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                            {
                                tmpIdx = 0;
                                solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                solutionID = solutionInfo.SolutionID;
                                scIDs = solutionInfo.GetSolnCaseIds();
                            }

                            if (!fPeriodic || !String.IsNullOrEmpty(solutionInfo.PeriodTag(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)))
                            {
                                double value = 0;
                                tblCell = tblRow.AddCell();
                                tblCell.Align = CellAlignment.AlignRight;
                                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                                tblCell.Text = string.Empty;

                                whereClause = new StringBuilder(String.Format("(TypeID = {0})", iType));
                                whereClause.Append(String.Format(" AND (ModelID   = {0})", iGlblModelID));
                                whereClause.Append(String.Format(" AND (CaseID    = {0})", scIDs[tmpIdx][0]));
                                whereClause.Append(String.Format(" AND SolutionID = {0}", scIDs[tmpIdx][1]));
                                whereClause.Append(String.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)));
                                DataRow[] rws = ecoSmryTbl.Select(whereClause.ToString());
                                if (rws.Length > 0)
                                {
                                    string strValue = rws[0][aField].ToString();
                                    if (Double.TryParse(strValue, out value))
                                    {
                                        if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                        {
                                            double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                            if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                            value *= dblNumOfDays;
                                        }

                                        grossMargin[j * nCaseCount + caseCount] += value;
                                        if (fNoDecPnts == true) { tblCell.Value = Math.Abs(value); }
                                        else { tblCell.Text = Math.Abs(value).ToString("N", numberFormat1); }
                                    }
                                }
                            }
                            tmpIdx++;
                        }
                    }
                }
            }

            AddEmptyRowTo(ref tblData);
            tblRow = tblData.AddRow();
            AddBlankCell(ref tblRow);
            tblCell = tblRow.AddCell();
            tblCell.Bold = true;
            tblCell.Align = CellAlignment.AlignLeft;
            tblCell.Text = GetResourceString("Non Discounted Objective");

            //fNoDecPnts deals with case for excel reports. It doesnot attach any value to the excel sheet. 
            //which behaves like DBNull. So excel sheets skip the column when recieves DBNull for given field(column)
            if (fNoDecPnts == true && solutionInfo.IsGlobal(solutionID, iGlblModelID)){ tblRow.AddCell(); }
            for (int j = 0; j < grossMargin.Length; j++)
            {
                if (!HasPeriodCell(j, nCaseCount, fPeriodic)) { continue; }
                tblCell = tblRow.AddCell();
                tblCell.Align = CellAlignment.AlignRight;
                // Non Discounted Objective is grossMargin including type 13, formatted with
                // numberFormat2.
                tblCell.DecimalPoint = (byte)numberFormat2.NumberDecimalDigits;
                tblCell.Text = string.Empty;
                if (fNoDecPnts == true) { tblCell.Value = grossMargin[j]; }
                else { tblCell.Text = grossMargin[j].ToString("N", numberFormat2); }
            }
            AddEmptyRowTo(ref tblData);
        }

        /// <summary>
        /// Row order in this layout: types in iaLstTypeIDs (with a Gross Margin row inserted before
        /// type 9), one row per fixed cost category, Net Operating Margin, types in iaLstTypeIDs2,
        /// Net Variable Margin, type 13 for MultiPeriod only, then Non Discounted Objective. Here
        /// the rows labelled Gross Margin and Net Operating Margin print netVariableMargin, and the
        /// rows labelled Net Variable Margin and Non Discounted Objective print grossMargin.
        /// </summary>
        private void PopulateTableData_PIMS_PPIMS(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
        {
            TableData tblData = tableDataList.GetTable(0);  // intermediate table is created at index-0 in InitializeDataSrcMetaData
            if (tblData == null)
            {
                return;
            }
            solutionInfo = solutionInfoList[0];
            SolutionID = solutionInfo.SolutionID;
            int[] iaLstTypeIDs = null;
            int[] iaLstTypeIDs2 = null;

            //check the model and fill the iaLstTypeIDs array and iaLstTypeIDs2 array.
            ModelType modelType = solutionInfo.GetModelType(solutionID);
            if (modelType == ModelType.MultiPeriod)
            {
                // MultiPeriod models add types 11 and 12 to the first list and 15, 16 and 14 to
                // the second; row order follows these arrays.
                iaLstTypeIDs = new int[] { 8, 7, 11, 9, 10, 12 };
                iaLstTypeIDs2 = new int[] { 17, 15, 16, 14 };
            }
            else
            {
                iaLstTypeIDs = new int[] { 8, 7, 9, 10 };
                iaLstTypeIDs2 = new int[] { 17 };
            }

            //setup the report parameters(plant module up to the period)
            int iModelID = pimsReport.ModelID;
            // Picks the model ID for every filter in the same way as the plant layout: the
            // report's ModelID if it belongs to this solution, otherwise the solution's global
            // model ID.
            bool isModelID = solutionInfo.IsModelID(solutionID, iModelID);
            int iGlblModelID;
            if (!isModelID)
            {
                iGlblModelID = solutionInfo.GetGlobalModelID(solutionID);
            }
            else
            {
                iGlblModelID = iModelID;
            }
            bool fPeriodic = solutionInfo.IsPeriodic(solutionID);
            bool fNoDecPnts = false;
            if (pimsReport is CCSimpleExcelReport) { fNoDecPnts = true; }

            string aField = ActivityColumnName;
            int[][] scIDs = solutionInfo.GetSolutionCaseIds();
            NumberFormatInfo numberFormat1 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            numberFormat1.NumberDecimalDigits = 3;
            NumberFormatInfo numberFormat2 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            numberFormat2.NumberDecimalDigits = 3;
            TableRow tblRow;
            TableCell tblCell;
            int iType = 0;
            int nCaseCount = 0;

            foreach (PimsSolutionInfo x in solutionInfoList)
            {
                // Totals the cases of all solutions to size the accumulators; each solution's
                // GetSolnCaseIds walked below must match these counts.
                nCaseCount += x.SolutionCaseIds.Length;
            }

            double[] grossMargin;
            // Same period-major slot layout as the plant layout: slot = period * nCaseCount +
            // case.
            grossMargin = new double[nCaseCount * solutionInfo.NumberOfPeriods];
            for (int i = 0; i < nCaseCount * solutionInfo.NumberOfPeriods; i++)
            {
                grossMargin[i] = 0;//initial value of the gross margin to 0
            }
            double[] netVariableMargin;
            netVariableMargin = new double[nCaseCount * solutionInfo.NumberOfPeriods];
            for (int i = 0; i < nCaseCount * solutionInfo.NumberOfPeriods; i++)
            {
                netVariableMargin[i] = 0;//initial value of the net variable margin to 0
            }

            DataTable ecoSmryTbl = new DataTable("PrEconomicSummary");
            foreach (PimsSolutionInfo x in solutionInfoList)
            {
                // Merges every solution's rows into one table; the later filters keep solutions
                // and cases apart by SolutionID and CaseID.
                ecoSmryTbl.Merge(x.DataSet.Tables["PrEconomicSummary"]);
            }

            if (ecoSmryTbl != null && iaLstTypeIDs != null)
            {
                for (int i = 0; i < iaLstTypeIDs.Length; i++)
                {
                    iType = iaLstTypeIDs[i];
                    // Before type 9, a Gross Margin row prints netVariableMargin as it stands
                    // after the earlier types in the list. Example: type 8 adds 100 and type 7
                    // adds -60, so the row shows 40.000 with its sign kept. This layout adds no
                    // extra Excel cell after labels.
                    if (iType == 9)
                    {
                        tblRow = tblData.AddRow();
                        AddBlankCell(ref tblRow);
                        tblCell = tblRow.AddCell();
                        tblCell.Bold = true;
                        tblCell.Align = CellAlignment.AlignLeft;
                        tblCell.Text = GetResourceString("Gross Margin");
                        for (int j = 0; j < netVariableMargin.Length; j++)
                        {
                            if (!HasPeriodCell(j, nCaseCount, fPeriodic)) { continue; }
                            tblCell = tblRow.AddCell();
                            tblCell.Align = CellAlignment.AlignRight;
                            tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                            tblCell.Text = string.Empty;
                            if (fNoDecPnts == true) { tblCell.Value = netVariableMargin[j]; }
                            else { tblCell.Text = netVariableMargin[j].ToString("N", numberFormat1); }
                        }
                        AddEmptyRow(ref tblData);
                    }

                    // The existence check also requires Activity <> 0, so a type whose rows all
                    // have zero Activity gets no row; the per-cell filters below have no such
                    // condition.
                    StringBuilder whereClause = new StringBuilder(string.Format("(TypeID = {0})", iType));
                    whereClause.Append(string.Format(" AND (ModelID = {0})", iGlblModelID));
                    if (iType != 7 || iType != 8 || iType != 9)
                    {
                        whereClause.Append(" AND (Activity <> 0)");
                    }
                    DataRow[] rows = ecoSmryTbl.Select(whereClause.ToString());
                    if (rows.Length > 0)
                    {
                        tblRow = tblData.AddRow();
                        AddBlankCell(ref tblRow);
                        tblCell = tblRow.AddCell();
                        tblCell.Bold = true;
                        tblCell.Align = CellAlignment.AlignLeft;
                        tblCell.Text = rows[0]["Description"].ToString();

                        for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                        {
                            //iterating over all the pimsSolutionInfo   
                            CurrentSolutionIdx = 0;
                            int tmpIdx = 0;
                            solutionInfo = solutionInfoList[CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            scIDs = solutionInfo.GetSolnCaseIds();

                            for (int caseCount = 0; caseCount < nCaseCount; caseCount++)
                            {
                                if (tmpIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                                {
                                    tmpIdx = 0;
                                    solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                    solutionID = solutionInfo.SolutionID;
                                    scIDs = solutionInfo.GetSolnCaseIds();
                                }

                                if (!fPeriodic || !String.IsNullOrEmpty(solutionInfo.PeriodTag(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)))
                                {
                                    double value = 0;
                                    // The cell is created before the lookup so missing data still
                                    // leaves a placeholder cell in the column.
                                    tblCell = tblRow.AddCell();
                                    tblCell.Align = CellAlignment.AlignRight;
                                    tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                                    tblCell.Text = string.Empty;

                                    whereClause = new StringBuilder(String.Format("(TypeID = {0})", iType));
                                    whereClause.Append(String.Format(" AND (ModelID   = {0})", iGlblModelID));
                                    whereClause.Append(String.Format(" AND SolutionID = {0}", scIDs[tmpIdx][1]));
                                    whereClause.Append(String.Format(" AND (CaseID    = {0})", scIDs[tmpIdx][0]));
                                    whereClause.Append(String.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)));
                                    DataRow[] rws = ecoSmryTbl.Select(whereClause.ToString());
                                    if (rws.Length > 0)
                                    {
                                        string strValue = rws[0][aField].ToString();
                                        if (Double.TryParse(strValue, out value))
                                        {
                                            if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                            {
                                                double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                                if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                                value *= dblNumOfDays;
                                            }

                                            // Both accumulators receive the signed, day-scaled
                                            // value before the display form below is worked out.
                                            netVariableMargin[j * nCaseCount + caseCount] += value;
                                            grossMargin[j * nCaseCount + caseCount] += value;

                                            if (iType == 11) { value = -value; }//negating the activity value if the type is 11
                                            else { value = Math.Abs(value); }// We don't need to negate the value the formula already included '-'.
                                                                             // we need absolute values when using TABLE format (NV-533).

                                            if (fNoDecPnts == true) { tblCell.Value = value; }
                                            else { tblCell.Text = value.ToString("N", numberFormat1); }
                                        }
                                    }
                                }
                                tmpIdx++;
                            }
                        }
                    }
                }
            }

            // Fixed cost categories come from the Description column of FixedCostDescriptions, in
            // row order; each distinct description yields one row.
            DataTable fcDescTable = dataSet.Tables["FixedCostDescriptions"];
            DataTable FCTable = dataSet.Tables["PrFixedCost"];
            List<string> fcCategories = new List<string>();

            if (FCTable != null && fcDescTable != null)
            {
                foreach (DataRow descRow in fcDescTable.Rows)
                {
                    string fcCategory = descRow["Description"].ToString();
                    // Repeated descriptions are skipped so a category is written and subtracted
                    // only once.
                    if (!fcCategories.Contains(fcCategory))
                    {
                        fcCategories.Add(fcCategory);
                        tblRow = tblData.AddRow();
                        AddBlankCell(ref tblRow);
                        tblCell = tblRow.AddCell();
                        tblCell.Bold = true;
                        tblCell.Align = CellAlignment.AlignLeft;
                        tblCell.Text = fcCategory;

                        for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                        {
                            //iterating over all the pimsSolutionInfo   
                            CurrentSolutionIdx = 0;
                            int tmpIdx = 0;
                            solutionInfo = solutionInfoList[CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            scIDs = solutionInfo.GetSolnCaseIds();

                            for (int caseCount = 0; caseCount < nCaseCount; caseCount++)
                            {
                                if (tmpIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                                {
                                    tmpIdx = 0;
                                    solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                    solutionID = solutionInfo.SolutionID;
                                    scIDs = solutionInfo.GetSolnCaseIds();
                                }

                                if (!fPeriodic || !String.IsNullOrEmpty(solutionInfo.PeriodTag(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)))
                                {
                                    double activityValue = 0;
                                    tblCell = tblRow.AddCell();
                                    tblCell.Align = CellAlignment.AlignRight;
                                    tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                                    tblCell.Text = string.Empty;

                                    StringBuilder whereClause = new StringBuilder(string.Format("(CaseID = {0})", scIDs[tmpIdx][0]));
                                    whereClause.Append(string.Format(" AND SolutionID   = {0}", scIDs[tmpIdx][1]));
                                    whereClause.Append(string.Format(" AND (ModelID     = {0})", iGlblModelID));
                                    // Apostrophes are doubled so a category containing a single
                                    // quote still forms a valid string literal in the Select
                                    // expression.
                                    whereClause.Append(" AND (Description = '" + fcCategory.Replace("'", "''") + "')");
                                    DataRow[] rws = FCTable.Select(whereClause.ToString());
                                    if (rws.Length > 0)
                                    {
                                        string strValue = rws[0][aField].ToString();
                                        if (Double.TryParse(strValue, out activityValue))
                                        {
                                            // The same day scaling as the value rows is applied
                                            // before the unit conversion below.
                                            if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                            {
                                                double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                                if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                                activityValue *= dblNumOfDays;
                                            }
                                            activityValue /= 1000.0;    // Different units: FC in K$ and everything else in M$.
                                            // Fixed costs are taken from netVariableMargin only.
                                            // Example: 40 minus a cost of 5000 over one day gives
                                            // 40 - 5 = 35 for Net Operating Margin, while
                                            // grossMargin is left unchanged.
                                            netVariableMargin[j * nCaseCount + caseCount] -= activityValue;
                                            if (fNoDecPnts == true) { tblCell.Value = Math.Abs(activityValue); }
                                            else { tblCell.Text = Math.Abs(activityValue).ToString("N", numberFormat2); }
                                        }
                                    }
                                }
                                tmpIdx++;
                            }
                        }
                    }
                }
            }

            tblRow = tblData.AddRow();
            AddBlankCell(ref tblRow);
            tblCell = tblRow.AddCell();
            tblCell.Bold = true;
            tblCell.Align = CellAlignment.AlignLeft;
            // Net Operating Margin prints netVariableMargin with its sign: every first-list type
            // minus the fixed costs.
            tblCell.Text = GetResourceString("Net Operating Margin");
            for (int j = 0; j < netVariableMargin.Length; j++)
            {
                if (!HasPeriodCell(j, nCaseCount, fPeriodic)) { continue; }
                tblCell = tblRow.AddCell();
                tblCell.Align = CellAlignment.AlignRight;
                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                tblCell.Text = string.Empty;
                if (fNoDecPnts == true) { tblCell.Value = netVariableMargin[j]; }
                else { tblCell.Text = netVariableMargin[j].ToString("N", numberFormat1); }
            }

            AddEmptyRow(ref tblData);

            if (ecoSmryTbl != null && iaLstTypeIDs2 != null)
            {
                for (int i = 0; i < iaLstTypeIDs2.Length; i++)
                {
                    iType = iaLstTypeIDs2[i];
                    StringBuilder whereClause = new StringBuilder(string.Format("(TypeID = {0})", iType));
                    whereClause.Append(string.Format(" AND (ModelID = {0})", iGlblModelID));
                    // Every type in the second list except 17 must have a nonzero Activity to get
                    // a row.
                    if (iType != 17)
                    {
                        whereClause.Append(" AND (Activity <> 0)");
                    }
                    DataRow[] rows;
                    rows = ecoSmryTbl.Select(whereClause.ToString());
                    if (rows.Length > 0)
                    {
                        tblRow = tblData.AddRow();
                        AddBlankCell(ref tblRow);
                        tblCell = tblRow.AddCell();
                        tblCell.Bold = true;
                        tblCell.Align = CellAlignment.AlignLeft;
                        tblCell.Text = rows[0]["Description"].ToString();

                        for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                        {
                            //iterating over all the pimsSolutionInfo   
                            CurrentSolutionIdx = 0;
                            int tmpIdx = 0;
                            solutionInfo = solutionInfoList[CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            scIDs = solutionInfo.GetSolnCaseIds();

                            for (int caseCount = 0; caseCount < nCaseCount; caseCount++)
                            {
                                if (tmpIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                                {
                                    tmpIdx = 0;
                                    solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                    solutionID = solutionInfo.SolutionID;
                                    scIDs = solutionInfo.GetSolnCaseIds();
                                }

                                if (!fPeriodic || !String.IsNullOrEmpty(solutionInfo.PeriodTag(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)))
                                {
                                    double value = 0;
                                    tblCell = tblRow.AddCell();
                                    tblCell.Align = CellAlignment.AlignRight;
                                    tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                                    tblCell.Text = string.Empty;

                                    whereClause = new StringBuilder(String.Format("(TypeID = {0})", iType));
                                    whereClause.Append(String.Format(" AND (ModelID   = {0})", iGlblModelID));
                                    whereClause.Append(String.Format(" AND (CaseID    = {0})", scIDs[tmpIdx][0]));
                                    whereClause.Append(String.Format(" AND SolutionID = {0}", scIDs[tmpIdx][1]));
                                    whereClause.Append(String.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)));
                                    DataRow[] rows2 = ecoSmryTbl.Select(whereClause.ToString());
                                    if (rows2.Length > 0)
                                    {
                                        string strValue = rows2[0][aField].ToString();
                                        if (Double.TryParse(strValue, out value))
                                        {
                                            if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                            {
                                                double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                                if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                                value *= dblNumOfDays;
                                            }
                                            // Second-list types add to grossMargin only, so they
                                            // do not reach Net Operating Margin.
                                            grossMargin[j * nCaseCount + caseCount] += value;
                                            if (fNoDecPnts == true) { tblCell.Value = Math.Abs(value); }
                                            else { tblCell.Text = Math.Abs(value).ToString("N", numberFormat1); }
                                        }
                                    }
                                }
                                tmpIdx++;
                            }
                        }
                    }
                }
            }

            AddEmptyRow(ref tblData);
            tblRow = tblData.AddRow();
            AddBlankCell(ref tblRow);
            tblCell = tblRow.AddCell();
            tblCell.Bold = true;
            tblCell.Align = CellAlignment.AlignLeft;
            // Net Variable Margin prints grossMargin with its sign: every first-list and
            // second-list type, without fixed costs.
            tblCell.Text = GetResourceString("Net Variable Margin");
            for (int j = 0; j < grossMargin.Length; j++)
            {
                if (!HasPeriodCell(j, nCaseCount, fPeriodic)) { continue; }
                tblCell = tblRow.AddCell();
                tblCell.Align = CellAlignment.AlignRight;
                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                tblCell.Text = string.Empty;
                if (fNoDecPnts == true) { tblCell.Value = grossMargin[j]; }
                else { tblCell.Text = grossMargin[j].ToString("N", numberFormat1); }
            }

            // Type 13 runs only for MultiPeriod models and after Net Variable Margin is written,
            // so only Non Discounted Objective includes it.
            if (modelType == ModelType.MultiPeriod && ecoSmryTbl != null && iaLstTypeIDs != null)
            {
                iType = 13;
                StringBuilder whereClause = new StringBuilder(string.Format("(TypeID = {0}) ", iType));
                whereClause.Append(String.Format(" AND (ModelID = {0})", iGlblModelID));
                DataRow[] rows = ecoSmryTbl.Select(whereClause.ToString());
                if (rows.Length > 0)
                {
                    tblRow = tblData.AddRow();
                    AddBlankCell(ref tblRow);
                    tblCell = tblRow.AddCell();
                    tblCell.Bold = true;
                    tblCell.Align = CellAlignment.AlignLeft;
                    tblCell.Text = rows[0]["Description"].ToString();
                    for (int j = 0; j < solutionInfo.NumberOfPeriods; j++)
                    {
                        //iterating over all the pimsSolutionInfo   
                        CurrentSolutionIdx = 0;
                        int tmpIdx = 0;
                        solutionInfo = solutionInfoList[CurrentSolutionIdx];
                        solutionID = solutionInfo.SolutionID;
                        scIDs = solutionInfo.GetSolnCaseIds();

                        for (int caseCount = 0; caseCount < nCaseCount; caseCount++)
                        {
                            if (tmpIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                            {
                                tmpIdx = 0;
                                solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                solutionID = solutionInfo.SolutionID;
                                scIDs = solutionInfo.GetSolnCaseIds();
                            }

                            if (!fPeriodic || !String.IsNullOrEmpty(solutionInfo.PeriodTag(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)))
                            {
                                double value = 0;
                                tblCell = tblRow.AddCell();
                                tblCell.Align = CellAlignment.AlignRight;
                                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                                tblCell.Text = string.Empty;

                                whereClause = new StringBuilder(string.Format("(TypeID = {0})", iType));
                                whereClause.Append(String.Format(" AND (ModelID   = {0})", iGlblModelID));
                                whereClause.Append(String.Format(" AND (CaseID    = {0})", scIDs[tmpIdx][0]));
                                whereClause.Append(String.Format(" AND SolutionID = {0}", scIDs[tmpIdx][1]));
                                whereClause.Append(String.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j)));
                                DataRow[] rws = ecoSmryTbl.Select(whereClause.ToString());
                                if (rws.Length > 0)
                                {
                                    string strValue = rws[0][aField].ToString();
                                    if (Double.TryParse(strValue, out value))
                                    {
                                        if (fPeriodic && solutionInfo.CaseComparisonType == 0)
                                        {
                                            double dblNumOfDays = solutionInfo.PeriodDays(scIDs[tmpIdx][1], scIDs[tmpIdx][0], j);
                                            if (dblNumOfDays <= 0) { dblNumOfDays = 1; }
                                            value *= dblNumOfDays;
                                        }

                                        grossMargin[j * nCaseCount + caseCount] += value;
                                        if (fNoDecPnts == true) { tblCell.Value = Math.Abs(value); }
                                        else { tblCell.Text = Math.Abs(value).ToString("N", numberFormat1); }
                                    }
                                }
                            }
                            tmpIdx++;
                        }
                    }
                }
            }

            tblRow = tblData.AddRow();
            AddBlankCell(ref tblRow);
            tblCell = tblRow.AddCell();
            tblCell.Bold = true;
            tblCell.Align = CellAlignment.AlignLeft;
            // Prints the final grossMargin with its sign; for MultiPeriod models this is Net
            // Variable Margin plus type 13.
            tblCell.Text = GetResourceString("Non Discounted Objective");
            for (int j = 0; j < grossMargin.Length; j++)
            {
                if (!HasPeriodCell(j, nCaseCount, fPeriodic)) { continue; }
                tblCell = tblRow.AddCell();
                tblCell.Align = CellAlignment.AlignRight;
                tblCell.DecimalPoint = (byte)numberFormat1.NumberDecimalDigits;
                tblCell.Text = string.Empty;
                if (fNoDecPnts == true) { tblCell.Value = grossMargin[j]; }
                else { tblCell.Text = grossMargin[j].ToString("N", numberFormat1); }
            }
            AddEmptyRow(ref tblData);
        }

        /// <summary>
        /// Tells whether the value rows wrote a cell for the accumulator slot
        /// period * nCaseCount + case. A case with fewer periods has no cell past its last.
        /// </summary>
        private bool HasPeriodCell(int slot, int nCaseCount, bool fPeriodic)
        {
            // Non-periodic value rows write a cell for every case in every period, so every slot
            // has one.
            if (!fPeriodic) { return true; }
            // Splits the slot back into period and overall case index. Example: with nCaseCount 5,
            // slot 7 gives period 1 and case 2.
            int period = slot / nCaseCount;
            int idx = slot % nCaseCount;
            // Finds the solution that owns the case by taking off each solution's case count.
            // Example: with 2 and 3 cases, index 2 becomes index 0 of the second solution.
            foreach (PimsSolutionInfo x in solutionInfoList)
            {
                int[][] ids = x.GetSolnCaseIds();
                if (idx < ids.Length)
                {
                    // A cell exists only when the period is within the case's PeriodNumber and its
                    // PeriodTag is non-empty, which matches the test the value rows use before
                    // adding a cell.
                    return period < x.PeriodNumber(ids[idx][1], ids[idx][0]) && !String.IsNullOrEmpty(x.PeriodTag(ids[idx][1], ids[idx][0], period));
                }
                idx -= ids.Length;
            }
            // Reached only when the index runs past every solution's cases; the slot is then
            // treated as having a cell.
            return true;
        }

        protected override string GetQueryString(string queryName)
        {
            StringBuilder qb = new StringBuilder(String.Empty);
            // The model type comes from the inherited current-solution fields, so the query shape
            // depends on which solution those fields point at when this is called.
            ModelType modelType = solutionInfo.GetModelType(solutionID);
            #region Fixed Cost

            // 'PrFixedCost' returns the fixed cost values; any other query name returns a DISTINCT
            // list of fixed cost descriptions ordered by SequenceID.
            if (queryName.Equals("PrFixedCost"))
            {
                qb.Append("SELECT  ");
                qb.Append("PrFixedCost.SolutionID as SolutionID, ");
                qb.Append("PrFixedCost.CaseID as CaseID, ");
                qb.Append("PrFixedCost.ModelID as ModelID, ");
                // MultiPeriodPlant and MultiPlant get a single summed FixedCosts column per
                // solution, case and model. Other model types keep SequenceID and Description, and
                // their Value is aliased as Activity.
                if (modelType == ModelType.MultiPeriodPlant || modelType == ModelType.MultiPlant)
                {
                    qb.Append("SUM(PrFixedCost.Value) as FixedCosts\n");
                }
                else
                {
                    qb.Append("PrFixedCost.SequenceID as SequenceID, ");
                    qb.Append("PrFixedCost.Description as Description, ");
                    qb.Append("PrFixedCost.Value as Activity\n");
                }
                qb.Append("FROM PrFixedCost\n");

                qb.Append("WHERE    ");
                // When several solutions are involved, SolnCaseClause supplies the solution and
                // case condition; otherwise the solution ID is bound to the '?' placeholder and
                // the case IDs come from CaseIdClausePart.
                if (solutionInfo.IsMultipleSolution)
                {
                    qb.Append(SolnCaseClause("PrFixedCost", "PrFixedCost")); // use the target output class' Solution ID
                }
                else
                {
                    qb.Append(" PrFixedCost.SolutionID=? ");
                    qb.Append(" AND PrFixedCost.CaseID in " + CaseIdClausePart(solutionID));
                }
                qb.Append("\nGROUP BY PrFixedCost.SolutionID, PrFixedCost.CaseID, PrFixedCost.ModelID ");
                // For MultiPeriod and the enum's zero value, the detail columns join the GROUP BY
                // so each fixed cost row stays separate and can be matched by Description.
                if (modelType == ModelType.MultiPeriod || modelType == 0)
                { 
                    qb.Append(", PrFixedCost.SequenceID, PrFixedCost.Description, PrFixedCost.Value\n"); 
                }
                qb.Append(" ORDER BY PrFixedCost.CaseID, PrFixedCost.ModelID ");
                // The detail rows are also ordered by SequenceID after case and model, which fixes
                // their order within a case and model.
                if (modelType == ModelType.MultiPeriod || modelType == 0)
                {
                    qb.Append(", PrFixedCost.SequenceID ");
                }
            }
            else
            {
                qb.Append("SELECT DISTINCT ");
                qb.Append("PrFixedCost.SolutionID as SolutionID,    ");
                qb.Append("PrFixedCost.CaseID as CaseID,    ");
                qb.Append("PrFixedCost.Description as Description,    ");
                qb.Append("PrFixedCost.SequenceID as SequenceID   ");
                qb.Append("\nFROM PrFixedCost  ");
                qb.Append("\nWHERE    ");
                // The description query uses the same solution and case restriction as the value
                // query, so its list covers only the cases in this comparison.
                if (solutionInfo.IsMultipleSolution)
                {
                    qb.Append(SolnCaseClause("PrFixedCost", "PrFixedCost"));
                }
                else
                {
                    qb.Append(" PrFixedCost.SolutionID=?    ");
                    qb.Append("AND PrFixedCost.CaseID in " + CaseIdClausePart(solutionID));
                }
                qb.Append("\nORDER BY   ");
                qb.Append("PrFixedCost.SequenceID ");
            }
            #endregion Fixed Cost

            string strDbgMsg = "[" + GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "]"
                + ((solutionInfo.IsPeriodic(solutionID) == false) ? "STD_PIMS" : "PERIODIC") + "; qry: " + queryName + " ";
            return qb.ToString();
        }
    }
}
