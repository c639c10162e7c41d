/*
 * Builds capacity-utilization report tables from one SQL query that joins capacity limits with
 * capacity definitions. The tables come in several layouts: one table per period (down), one
 * column per period (across), an expanded four-rows-per-capacity form, and sheet variants for HTML
 * or Excel output. GetTableDataList picks the layout from the report's runtime type and the
 * section name. Each layout method pulls its rows through DoNodeFiltering, which narrows the
 * loaded PrCapacityLimit table to one model and, optionally, one period. The global methods call
 * the per-model builders for every model except the report's own, then merge the results into the
 * first non-empty table under "At Plant:" lines. Every builder locks the instance, and the data
 * rows are read by ordinal, so the SELECT order in GetQueryString and those reads must change
 * together.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Globalization;

namespace PimsReporting
{
    /// <summary>
    /// Summary description for CapacityDataSrc.
    /// </summary>
    public class CapacityDataSrc : PimsTableReportDataSrc
    {
        protected IPimsDataSource[]		dataSrcRefList;
        /// <summary>
        /// Period IDs indexed by period position 0..PeriodNumber-1. The builders read
        /// PeriodDescription and PeriodDays by position but look up PrCapacityLimit rows by
        /// PeriodID. This array is what ties a column or table position to the PeriodID stored in
        /// the data.
        /// </summary>
        protected int[] periodIDs;
        /// <summary>
        /// Reads the period count and the period IDs once, so later builders can map a period
        /// position to its ID without another call. solutionInfos must hold at least one entry, and
        /// only the first entry is read here. With a period count of 3, periodIDs gets three
        /// entries, one from PeriodID(solutionID, caseID, p) for each p = 0, 1, 2.
        /// </summary>
        public CapacityDataSrc(System.Collections.Generic.List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
            : base(solutionInfos, solutionID, caseID)
        {
            PimsSolutionInfo solutionInfo = solutionInfos[0];
            int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
            periodIDs = new int[periodNumber];
            for(int p = 0; p < periodNumber; ++p)
            {
                periodIDs[p] = solutionInfo.PeriodID(solutionID, caseID, p);
            }
        }
        /// <summary>
        /// Supplies SQL text for a named query. Only PrCapacityLimit has text, and every other name
        /// yields null. The statement is built piecewise into a StringBuilder with an initial
        /// capacity of 700 characters.
        /// </summary>
        protected override String GetQueryString(String queryName)
        {
            StringBuilder sbSql = new StringBuilder(700);
            if(queryName == "PrCapacityLimit")
            {
                // The column order here fixes the ordinals read everywhere below: 0 SolutionID, 1
                // CaseID, 2 PeriodID, 3 ModelID, 4 CapacityID, 5 Activity, 6 MinValue, 7 MaxValue,
                // 8 MarginalValue, 9 Tag, 10 Description, 11 ReportFlag. Inserting or reordering a
                // column shifts every dataRow[n] and IsNull(n) in the builders. DoNodeFiltering
                // also filters by the names ModelID and PeriodID, so those names must stay.
                sbSql.Append("SELECT PrCapacityLimit.SolutionID, PrCapacityLimit.CaseID, PrCapacityLimit.PeriodID,");
                sbSql.Append(" PrCapacityLimit.ModelID, PrCapacityLimit.CapacityID, PrCapacityLimit.Activity,");
                sbSql.Append(" PrCapacityLimit.MinValue, PrCapacityLimit.MaxValue, PrCapacityLimit.MarginalValue,");
                sbSql.Append(" PrCapacity.Tag, PrCapacity.Description, PrCapacity.ReportFlag FROM");
                sbSql.Append(" PrCapacityLimit, PrCapacity");
                // Each limit row is paired with its capacity definition by matching solution,
                // case, model and capacity. This is how every limit row gets its tag, description
                // and report flag.
                sbSql.Append(" WHERE PrCapacityLimit.SolutionID=PrCapacity.SolutionID");
                sbSql.Append(" AND PrCapacityLimit.CaseID=PrCapacity.CaseID AND PrCapacityLimit.ModelID=PrCapacity.ModelID");
                sbSql.Append(" AND PrCapacityLimit.CapacityID=PrCapacity.CapacityID");
                // The two positional ? markers restrict the result to one solution and one case,
                // and the binding code must supply them in that order. Model and period are not
                // restricted in SQL but later, in memory, by DoNodeFiltering.
                sbSql.Append(" AND PrCapacityLimit.SolutionID=? AND PrCapacityLimit.CaseID=?");
                // Rows come back in the ReportOrder of the capacity definitions. The builders add
                // table rows in the order DoNodeFiltering hands the data rows back.
                sbSql.Append(" ORDER BY PrCapacity.ReportOrder");
            }
            else
            {
                // Unknown query names return null rather than throwing.
                return null;
            }
            return sbSql.ToString();
        }
        /// <summary>
        /// Returns the rows of the loaded PrCapacityLimit table for one model, narrowed further by
        /// extraFilter when one is given. The combined expression is evaluated with
        /// DataTable.Select. Any other query name gets null, so the builders, which pass only
        /// "PrCapacityLimit", depend on that exact name.
        /// </summary>
        public override DataRow[] DoNodeFiltering(String queryName, Int32 modelID, String extraFilter)
        {
            lock(this)
            {
                // Runs the base filtering first. Its return value is not used; only the table held
                // in dataSet is read afterwards.
                base.DoNodeFiltering(queryName, modelID, extraFilter);
                // This lock is nested inside the instance lock, so the table lookup and the Select
                // run while both are held.
                lock(dataSet)
                {
                    DataTable ctable = dataSet.Tables[queryName];
                    if(queryName == "PrCapacityLimit")
                    {
                        String filter;
                        if(extraFilter != null)
                        {
                            // For modelID 4 and extraFilter "PeriodID=12", the expression becomes
                            // "ModelID=4 AND PeriodID=12". The extra filter is appended verbatim,
                            // so it must already be a valid DataTable filter expression.
                            filter = "ModelID=" + modelID + " AND " + extraFilter;
                        }
                        else
                        {
                            filter = "ModelID=" + modelID;
                        }
                        // When nothing matches, Select returns an empty array rather than null, so
                        // the builders' loops simply see no rows.
                        return ctable.Select(filter);
                    }
                }
                // Reached for any query name other than PrCapacityLimit.
                return null;
            }
        }

        /// <summary>
        /// This data source needs no references to other data sources. The count is zero,
        /// GetDataSourceRefType returns null for any index, and SetDataSourceRef rejects every
        /// call.
        /// </summary>
        public override int DataSourceRefCount
        {
            get
            {
                return 0;
            }
        }

        public override System.Type GetDataSourceRefType(int index)
        {
            return null;
        }

        /// <summary>
        /// Throws ArgumentException on every call, whatever index or reference is passed, in line
        /// with the zero count reported above.
        /// </summary>
        public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
        {
            throw new ArgumentException(Strings.NoDataSourceRefNeeded);
        }
        /// <summary>
        /// Routes a report section to a builder by the report's runtime type and the section name,
        /// passing the report's own ModelID for single-model layouts. Down and summary layouts
        /// answer "CapacityUtilization". Across and global periodic layouts answer the "-Rate" and
        /// "-PeriodTotal" sections, and only the across layouts answer "-Expanded". Any unmatched
        /// type or section returns null.
        /// </summary>
        public override TableDataList GetTableDataList(IPimsTableReport pimsReport, String sectionName)
        {
            lock(this)
            {
                // The branches form an else-if chain. A report that matches an earlier type test
                // never reaches the later ones, even when its section name is not handled there.
                if(typeof(DownReport).IsInstanceOfType(pimsReport) ||
                    typeof(DownTextReport).IsInstanceOfType(pimsReport))
                {
                    if(sectionName == "CapacityUtilization")
                    {
                        return GetDownCapacityUtilizationTables(pimsReport, pimsReport.ModelID);
                    }
                }
                else if(typeof(AcrossReport).IsInstanceOfType(pimsReport) ||
                    typeof(AcrossTextReport).IsInstanceOfType(pimsReport))
                {
                    if(sectionName == "CapacityUtilization-Rate")
                    {
                        return GetAcrossCapacityUtilizationTables(pimsReport, pimsReport.ModelID,
                            AcrossReportType.Rate);
                    }
                    else if(sectionName == "CapacityUtilization-PeriodTotal")
                    {
                        return GetAcrossCapacityUtilizationTables(pimsReport, pimsReport.ModelID,
                            AcrossReportType.PeriodTotal);
                    }
                    else if(sectionName == "CapacityUtilization-Expanded")
                    {
                        return GetAcrossCapacityExpandedTables(pimsReport, pimsReport.ModelID);
                    }
                }
                else if(typeof(GlobalPeriodicFullSolutionReport).IsInstanceOfType(pimsReport) ||
                    typeof(GlobalPeriodicFullSolutionTextReport).IsInstanceOfType(pimsReport))
                {
                    if(sectionName == "CapacityUtilization-Rate")
                    {
                        return GetAcrossGlobalCapacityTables(pimsReport, AcrossReportType.Rate);
                    }
                    else if(sectionName == "CapacityUtilization-PeriodTotal")
                    {
                        return GetAcrossGlobalCapacityTables(pimsReport, AcrossReportType.PeriodTotal);
                    }
                }
                else if(typeof(GlobalFullSolutionReport).IsInstanceOfType(pimsReport) ||
                    typeof(GlobalFullSolutionTextReport).IsInstanceOfType(pimsReport))
                {
                    if(sectionName == "CapacityUtilization")
                    {
                        return GetDownGlobalCapacityTables(pimsReport);
                    }
                }
                else if(typeof(SummarySolutionReport).IsInstanceOfType(pimsReport) ||
                    typeof(SummarySolutionTextReport).IsInstanceOfType(pimsReport))
                {
                    // Summary reports choose the layout from whether the solution is periodic:
                    // across (one column per period) when it is, down otherwise.
                    Boolean isPeriodic = solutionInfo.IsPeriodic(solutionID);
                    if(sectionName == "CapacityUtilization")
                    {
                        if(isPeriodic)
                        {
                            // true selects the HTML form, which has text cells, a title, an anchor
                            // and limit flags.
                            return GetAcrossCapacityUtilizationSheets(pimsReport, pimsReport.ModelID, true);
                        }
                        else
                        {
                            return GetDownCapacityUtilizationSheets(pimsReport, pimsReport.ModelID, true);
                        }
                    }
                }
                else if(typeof(SummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
                {
                    // The Excel summary sheet makes the same periodic choice.
                    Boolean isPeriodic = solutionInfo.IsPeriodic(solutionID);
                    if(sectionName == "CapacityUtilization")
                    {
                        if(isPeriodic)
                        {
                            // false selects the non-HTML form: raw numeric cells with four decimal
                            // places, an underline row, and the uppercase resource lookup.
                            return GetAcrossCapacityUtilizationSheets(pimsReport, pimsReport.ModelID, false);
                        }
                        else
                        {
                            return GetDownCapacityUtilizationSheets(pimsReport, pimsReport.ModelID, false);
                        }
                    }
                }
                else if(typeof(GlobalSummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
                {
                    // The global Excel sheet combines every model other than the report's own,
                    // again picking across or down by the periodic check.
                    Boolean isPeriodic = solutionInfo.IsPeriodic(solutionID);
                    if(sectionName == "CapacityUtilization")
                    {
                        if(isPeriodic)
                        {
                            return GetAcrossGlobalCapacitySheets(pimsReport);
                        }
                        else
                        {
                            return GetDownGlobalCapacitySheets(pimsReport);
                        }
                    }
                }
                // Also reached when a matched report type gets a section name it does not handle.
                return null;
            }
        }
        /// <summary>
        /// Builds down-style tables for one model, one table per period. Each table has one row per
        /// reported capacity with activity, minimum, maximum, percent of maximum and marginal
        /// value. Rates are shown multiplied by 1000 with no decimals; the percentage and marginal
        /// value are shown with three decimals. A capacity whose activity lies outside its limits
        /// gets a "*" flag on its tag cell plus a table note.
        /// </summary>
        protected TableDataList GetDownCapacityUtilizationTables(IPimsTableReport pimsReport, Int32 modelID)
        {
            lock(this)
            {
                // The tag and description columns share one caption text.
                String col11 = GetResourceString("Process Capacity");
                String[] captions = new String[7] { col11, col11,
                    GetResourceString("Activity"), GetResourceString("Minimum"),
                    GetResourceString("Maximum"), GetResourceString("% Maximum"),
                    GetResourceString("Marg Val")};
                CellAlignment[] alignments = new CellAlignment[7] { CellAlignment.AlignLeft,
                    CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight,
                    CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight };
                // The formats are cloned so the digit changes below do not alter the report's own
                // NumberFormat. nfi (0 digits) formats the scaled rates, and nfi3 (3 digits)
                // formats the percentage and the marginal value.
                NumberFormatInfo nfi = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfi.NumberDecimalDigits = 0;
                NumberFormatInfo nfi3 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfi3.NumberDecimalDigits = 3;
                Boolean isPeriodic = solutionInfo.IsPeriodic(solutionID);
                int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
                String title;
                TocItem anchor;
                TableDataList dataList = new TableDataList();
                Double actualValue = 0;
                // Loops once per period position. For a non-periodic solution the title carries no
                // period text.
                for (int p = 0; p < periodNumber; p++)
                {
                    if(isPeriodic)
                    {
                        title = GetResourceString("Capacity Utilization Summary") + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, p);
                    }
                    else
                    {
                        title = GetResourceString("Capacity Utilization Summary");
                    }
                    FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[7];
                    // Fixed text positions: tag at column 2 (width 4), description at 7 (width
                    // 22), then five numeric columns 12 apart starting at 30, that is 30, 42, 54,
                    // 66 and 78, each 11 wide. These match the seven captions.
                    columnSpecs[0] = new FixPositionColumnSpec(2, 4);
                    columnSpecs[1] = new FixPositionColumnSpec(7, 22);
                    Int32 firstPos = 30;
                    for(Int32 i = 0; i < 5; i ++)
                    {
                        columnSpecs[2 + i] = new FixPositionColumnSpec(firstPos + i * 12, 11);
                    }
                    TableData tableData = pimsReport.CreateTableData(columnSpecs);
                    dataList.AddExistedTable(tableData);
                    tableData.Title = title;
                    // Only the first period's table gets a table-of-contents anchor, recorded with
                    // the report's current page, so the whole period series has a single entry.
                    if(p == 0)
                    {
                        anchor = new TocItem();
                        anchor.AnchorName = "Capacity_Utilization_Summary";
                        anchor.TextName = GetResourceString("Capacity Utilization Summary");
                        anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                        tableData.Anchor = anchor;
                    }
                    TableRow row = tableData.AddRow();
                    row.AsHead = true;
                    row.AddHeads(captions, alignments, true);
                    // The period position is turned into its stored PeriodID through the array
                    // filled in the constructor. Each table therefore sees only the rows of its
                    // own period for this model.
                    int periodID = periodIDs[p];
                    String tableName = "PrCapacityLimit";
                    DataRow[] dataRows = DoNodeFiltering(tableName, modelID,
                        "PeriodID=" + periodID);
                    DataRow dataRow = null;
                    for(int i = 0; i < dataRows.Length; i ++)
                    {
                        dataRow = dataRows[i];
                        // Rows without a tag or a report flag are dropped entirely. ReportFlag is
                        // unboxed as Int16, so the column must hold 16-bit values for the cast to
                        // succeed.
                        if(!dataRow.IsNull(9) && !dataRow.IsNull(11))
                        {
                            short type = (Int16)(dataRow[11]);
                            // Flag 0 hides the capacity. Flag 1 fills the tag and every numeric
                            // cell. Any other non-zero flag still produces a row, but with only
                            // the description filled in, because every value cell is guarded by
                            // type == 1.
                            if(type != 0)
                            {
                                row = tableData.AddRow();
                                TableCell cell;
                                cell = row.AddCell();
                                cell.Bold = true;
                                cell.Align = CellAlignment.AlignLeft;
                                if(type == 1)
                                {
                                    cell.Text = (String)(dataRow[9]);
                                }
                                // The tag cell is kept so the limit checks further on can put the
                                // "*" flag on it after the cell pointer has moved to other
                                // columns.
                                TableCell colAcell = cell;
                                cell = row.AddCell();
                                cell.Bold = true;
                                cell.Align = CellAlignment.AlignLeft;
                                if(!dataRow.IsNull(10))
                                {
                                    cell.Text = (String)(dataRow[10]);
                                }
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                if(!dataRow.IsNull(5) && type == 1)
                                {
                                    Double real_value = ((Double)dataRow[5]);
                                    // Activity is displayed multiplied by 1000 with no decimals,
                                    // so 0.25 shows as 250. The raw value goes into actualValue
                                    // for the limit comparisons that follow in the same row.
                                    cell.Text = Convert.ToDouble(real_value * 1000).ToString("N", nfi);
                                    actualValue = real_value;
                                }
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                if(!dataRow.IsNull(6) && type == 1)
                                {
                                    Double real_value = ((Double)dataRow[6]);
                                    cell.Text = Convert.ToDouble(real_value * 1000).ToString("N", nfi);
                                    // Activity below the minimum marks the tag with "*" and adds
                                    // the active-penalty note. For example, activity 0.25 against
                                    // minimum 0.30 (shown as 250 and 300) sets the flag.
                                    if(actualValue < real_value)
                                    {
                                        colAcell.FlagText = "*";
                                        tableData.AddNote("*", "IDS_HAS_ACTIVE_CAPACITY_PENALTY");
                                    }
                                }
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                if(!dataRow.IsNull(7) && type == 1)
                                {
                                    Double real_value = ((Double)dataRow[7]);
                                    cell.Text = Convert.ToDouble(real_value * 1000).ToString("N", nfi);
                                    // Activity above the maximum, for example 0.45 against 0.40,
                                    // sets the same flag and note on the tag cell.
                                    if(actualValue > real_value)
                                    {
                                        colAcell.FlagText = "*";
                                        tableData.AddNote("*", "IDS_HAS_ACTIVE_CAPACITY_PENALTY");
                                    }
                                }
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                // The percentage uses the unscaled values, so the factor of 1000
                                // cancels. Activity 0.25 with maximum 0.40 gives 0.25 / 0.40 * 100
                                // = 62.5, shown as "62.500". A zero or null maximum leaves the
                                // cell blank instead of dividing by zero.
                                if(!dataRow.IsNull(5) && !dataRow.IsNull(7) && type == 1 && (Double)dataRow[7] != 0)
                                {
                                    Double real_value = ((Double)dataRow[5]) / ((Double)dataRow[7]) * 100;
                                    cell.Text = Convert.ToDouble(real_value).ToString("F", nfi3);
                                }
                                cell = row.AddCell();
                                cell.Align = CellAlignment.AlignRight;
                                if(!dataRow.IsNull(8) && type == 1)
                                {
                                    Double real_value = ((Double)dataRow[8]);
                                    // A zero marginal value is left blank, so only non-zero values
                                    // show, with three decimals.
                                    if(real_value != 0)
                                    {
                                        cell.Text = Convert.ToDouble(real_value).ToString("F", nfi3);
                                    }
                                }
                            }
                        }
                    }
                }
                // If the first table holds only its header row, the first period had no displayed
                // rows for this model, and the whole list is then emptied. The global builders
                // test for an empty list to skip a model. Tables for later periods are not
                // checked.
                if(dataList.GetTable(0).Count == 1)
                {
                    dataList.Clear();
                }
                return dataList;
            }
        }
        /// <summary>
        /// Builds one across-style table for one model, with a row per reported capacity and a
        /// column per period. A final Average column is added for Rate, or a Total column for
        /// PeriodTotal. All of the model's rows are fetched at once and indexed by period and
        /// capacity, so each cell is a lookup. Any other AcrossReportType throws before data rows
        /// are added.
        /// </summary>
        protected TableDataList GetAcrossCapacityUtilizationTables(IPimsTableReport pimsReport,
            Int32 modelID, AcrossReportType acrossReportType)
        {
            lock(this)
            {
                NumberFormatInfo nfi = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfi.NumberDecimalDigits = 0;
                int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
                String title;
                TocItem anchor;
                TableDataList dataList = new TableDataList();
                // Columns: tag at 1 (width 4), description at 6 (width 21), one per period from 28
                // in steps of 12, and the summary column right after. With 3 periods, the period
                // columns start at 28, 40 and 52 and the summary at 64, for 2 + 3 + 1 = 6 columns.
                FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[2 + periodNumber + 1];
                columnSpecs[0] = new FixPositionColumnSpec(1, 4);
                columnSpecs[1] = new FixPositionColumnSpec(6, 21);
                int firstPos = 28;
                for(int i = 0; i < periodNumber; i++)
                {
                    columnSpecs[2 + i] = new FixPositionColumnSpec(firstPos + i * 12, 11);
                }
                columnSpecs[2 + periodNumber] = new FixPositionColumnSpec(firstPos + periodNumber * 12, 11);
                TableData tableData = pimsReport.CreateTableData(columnSpecs);
                dataList.AddExistedTable(tableData);
                anchor = new TocItem();
                if(acrossReportType == AcrossReportType.Rate)
                {
                    title = GetResourceString("Capacity Utilization") + " -- " + GetResourceString("Rates");
                    anchor.AnchorName = "Capacity_Utilization_Rates";
                }
                else if(acrossReportType == AcrossReportType.PeriodTotal)
                {
                    title = GetResourceString("Capacity Utilization") + " -- " + GetResourceString("Period Totals");
                    anchor.AnchorName = "Capacity_Utilization_PeriodTotals";
                }
                else
                {
                    // Only Rate and PeriodTotal are handled. Any other value throws here, after
                    // the table is already in the list but before any row is added.
                    throw new ArgumentException(Strings.ThisTypeOfAcrossReportIsNotSupportedInCapacityReport);
                }
                anchor.TextName = title;
                anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                tableData.Anchor = anchor;
                tableData.Title = title;
                TableRow row = tableData.AddRow();
                row.AsHead = true;
                row.AddCell("", CellAlignment.AlignLeft);
                row.AddCell("", CellAlignment.AlignLeft);
                // Period day counts are collected once while building the header. They are reused
                // for the PeriodTotal cells and for the day-weighted average.
                double totalPeriodDays = 0;
                double[] periodDays = new double[periodNumber];
                // This model's TIME text setting labels the day counts in the PeriodTotal headers.
                String strTIME = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
                for(int i = 0; i < periodNumber; i++)
                {
                    periodDays[i] = solutionInfo.PeriodDays(solutionID, caseID, i);
                    totalPeriodDays += periodDays[i];
                    TableCell cell = row.AddCell(
                        solutionInfo.PeriodDescription(solutionID, caseID, i),
                            CellAlignment.AlignRight);
                    if(acrossReportType == AcrossReportType.PeriodTotal)
                    {
                        // The day count is truncated to an int for display only: 30.5 days shows
                        // as 30, while the calculations keep 30.5.
                        cell.SecondRowText = ((int)periodDays[i]).ToString() + " " + strTIME;
                    }
                }
                if(acrossReportType == AcrossReportType.Rate)
                {
                    row.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
                }
                else if(acrossReportType == AcrossReportType.PeriodTotal)
                {
                    // The total header shows the summed days, also truncated. For 30 and 31 days
                    // it reads 61 followed by the TIME text.
                    TableCell tcell = row.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
                    tcell.SecondRowText = ((int)totalPeriodDays).ToString() + " " + strTIME;
                }
                else
                {
                    row.AddCell("", CellAlignment.AlignRight);
                }
                String tableName = "PrCapacityLimit";
                DataRow[] dataRows = DoNodeFiltering(tableName, modelID, null);
                DataRow dataRow = null;
                // displayData keeps the first row seen for each capacity, in encounter order, and
                // decides which rows appear and in what order. displayHash is the seen-set for
                // that check. multiIntHashtable maps a (PeriodID, CapacityID) pair to its row for
                // the per-period lookups.
                ArrayList displayData = new ArrayList();
                Hashtable displayHash = new Hashtable(100);
                MultiIntHashtable multiIntHashtable = new MultiIntHashtable(2);
                for(int i = 0; i < dataRows.Length; i ++)
                {
                    dataRow = dataRows[i];
                    // Rows also need a non-null PeriodID and CapacityID, because both form the
                    // lookup key.
                    if(!dataRow.IsNull(9) && !dataRow.IsNull(11) && !dataRow.IsNull(2) && !dataRow.IsNull(4))
                    {
                        Int32 periodID = (Int32)dataRow[2];
                        Int32 capacityID = (Int32)dataRow[4];
                        // Only the first row of a capacity supplies its tag, description and
                        // report flag for the whole table. If these values differ between periods,
                        // the first row met wins.
                        if(!displayHash.ContainsKey(capacityID))
                        {
                            displayHash.Add(capacityID, capacityID);
                            displayData.Add(dataRow);
                        }
                        // Key slot 0 holds PeriodID and slot 1 holds CapacityID. The lookup below
                        // builds its keys in the same slot order.
                        MultipleIntegerKey key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, capacityID);
                        multiIntHashtable.Add(key, dataRow);
                    }
                }
                foreach(DataRow dataRow2 in displayData)
                {
                    Int32 capacityID = (Int32)dataRow2[4];
                    int resultType = (Int16)dataRow2[11];
                    // Flag 0 hides the capacity. Non-zero flags other than 1 get a row with the
                    // description and blank value cells, including the summary cell.
                    if(resultType != 0)
                    {
                        TableCell cell;
                        row = tableData.AddRow();
                        cell = row.AddCell();
                        cell.Bold = true;
                        cell.Align = CellAlignment.AlignLeft;
                        if(resultType == 1)
                        {
                            cell.Text = (String)dataRow2[9];
                        }
                        cell = row.AddCell();
                        cell.Bold = true;
                        cell.Align = CellAlignment.AlignLeft;
                        if(!dataRow2.IsNull(10))
                        {
                            cell.Text = (String)dataRow2[10];
                        }
                        double capacity = 0;
                        bool hasNull = false;
                        for(int i = 0; i < periodNumber; i++)
                        {
                            // The key uses the stored PeriodID for this column position, not the
                            // position itself.
                            Int32 periodID = periodIDs[i];
                            MultipleIntegerKey key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, capacityID);
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            DataRow targetDataRow = null;
                            // A cell stays blank when no row exists for this period and capacity,
                            // or when the flag is not 1.
                            if(multiIntHashtable.ContainsKey(key) && resultType == 1)
                            {
                                targetDataRow = (DataRow)multiIntHashtable[key];
                                if(!targetDataRow.IsNull(5))
                                {
                                    Double real_value = ((Double)targetDataRow[5]);
                                    if(acrossReportType == AcrossReportType.Rate)
                                    {
                                        // Rate shows the activity multiplied by 1000. PeriodTotal
                                        // also multiplies by the period's days. Activity 0.5 over
                                        // 30 days shows 500 as a rate and 15,000 as a period
                                        // total.
                                        cell.Text = Convert.ToDouble(real_value * 1000).ToString("N", nfi);
                                    }
                                    else if(acrossReportType == AcrossReportType.PeriodTotal)
                                    {
                                        cell.Text = Convert.ToDouble(real_value * periodDays[i] * 1000).ToString("N", nfi);
                                    }
                                    if(!targetDataRow.IsNull(6))
                                    {
                                        // The limit tests run in order, and each later match
                                        // overwrites FlagText: equal to the minimum gives ">",
                                        // below it "*", equal to the maximum "<", above it "*". If
                                        // minimum and maximum are equal and the activity matches
                                        // both, "<" remains in the cell, while both notes are
                                        // still added.
                                        if(real_value == (double)targetDataRow[6])
                                        {
                                            cell.FlagText = ">";
                                            tableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
                                        }
                                        if(real_value < (double)targetDataRow[6])
                                        {
                                            cell.FlagText = "*";
                                            tableData.AddNote("*", "IDS_HAS_ACTIVE_CAPACITY_PENALTY");
                                        }
                                    }
                                    if(!targetDataRow.IsNull(7))
                                    {
                                        if(real_value == (double)targetDataRow[7])
                                        {
                                            cell.FlagText = "<";
                                            tableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
                                        }
                                        if(real_value > (double)targetDataRow[7])
                                        {
                                            cell.FlagText = "*";
                                            tableData.AddNote("*", "IDS_HAS_ACTIVE_CAPACITY_PENALTY");
                                        }
                                    }
                                    // The sum is weighted by days. A period with zero or negative
                                    // days marks the summary as undefined instead of adding to it.
                                    if(periodDays[i] > 0)
                                    {
                                        capacity += real_value * periodDays[i];
                                    }
                                    else
                                    {
                                        hasNull = true;
                                    }
                                }
                                else
                                {
                                    // A null activity also blanks the summary cell. By contrast, a
                                    // period with no row for this capacity adds nothing and leaves
                                    // hasNull unset.
                                    hasNull = true;
                                }
                            }
                        }
                        cell = row.AddCell();
                        cell.Align = CellAlignment.AlignRight;
                        // For Rate, the weighted sum is divided by the days of all periods.
                        // Activities 0.5 and 0.3 over 30 and 31 days give (15 + 9.3) / 61 * 1000,
                        // about 398. For PeriodTotal, the weighted sum times 1000 is shown, here
                        // 24,300, which equals the sum of the displayed period cells, 15,000 and
                        // 9,300.
                        if(!hasNull && resultType == 1)
                        {
                            if(acrossReportType == AcrossReportType.Rate)
                            {
                                cell.Text = Convert.ToDouble(capacity / totalPeriodDays * 1000).ToString("N",
                                    nfi);
                            }
                            else if(acrossReportType == AcrossReportType.PeriodTotal)
                            {
                                cell.Text = Convert.ToDouble(capacity * 1000).ToString("N",
                                    nfi);
                            }
                        }
                    }
                }
                // A table holding only its header row means no capacity was displayed, and the
                // list is emptied so callers see no table.
                if(dataList.GetTable(0).Count == 1)
                {
                    dataList.Clear();
                }
                return dataList;
            }
        }
        /// <summary>
        /// Builds an expanded across table for one model. Each capacity with flag 1 takes four rows
        /// (Activity, Minimum, Maximum and Marg Value) across the periods, followed by a blank
        /// spacer row. Capacities with flag -1 get a single description row with blank cells, and
        /// every other flag is skipped. Rows are fetched and indexed by period and capacity, as in
        /// the across builder.
        /// </summary>
        protected TableDataList GetAcrossCapacityExpandedTables(IPimsTableReport pimsReport, Int32 modelID)
        {
            lock(this)
            {
                NumberFormatInfo nfiInt = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfiInt.NumberDecimalDigits = 0;
                NumberFormatInfo nfi = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nfi.NumberDecimalDigits = 3;
                int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
                String[] captions = new String[3 + periodNumber];
                CellAlignment[] alignments = new CellAlignment[3 + periodNumber];
                String title;
                TocItem anchor;
                TableDataList dataList = new TableDataList();
                // Three leading columns, the third (at 28, width 12) holding the row label, then
                // the periods from 41 in steps of 12. With 2 periods, they sit at 41 and 53.
                FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[3 + periodNumber];
                columnSpecs[0] = new FixPositionColumnSpec(1, 4);
                columnSpecs[1] = new FixPositionColumnSpec(6, 21);
                columnSpecs[2] = new FixPositionColumnSpec(28, 12);
                int firstPos = 41;
                for(int i = 0; i < periodNumber; i++)
                {
                    columnSpecs[3 + i] = new FixPositionColumnSpec(firstPos + i * 12, 11);
                }
                TableData tableData = pimsReport.CreateTableData(columnSpecs);
                dataList.AddExistedTable(tableData);
                anchor = new TocItem();
                anchor.AnchorName = "Capacity_Utilization_Expanded";
                title = GetResourceString("Capacity Utilization") + " -- " + GetResourceString("Expanded");
                anchor.TextName = title;
                anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                tableData.Anchor = anchor;
                tableData.Title = title;
                captions[0] = "";
                captions[1] = "";
                captions[2] = "";
                alignments[0] = CellAlignment.AlignLeft;
                alignments[1] = CellAlignment.AlignLeft;
                alignments[2] = CellAlignment.AlignLeft;
                Int32 startIndex = 3;
                for(int i = 0; i < periodNumber; i++)
                {
                    alignments[startIndex + i] = CellAlignment.AlignRight;
                    captions[startIndex + i] = solutionInfo.PeriodDescription(solutionID, caseID, i);
                }
                TableRow row = tableData.AddRow();
                row.AsHead = true;
                row.AddHeads(captions, alignments, true);
                String tableName = "PrCapacityLimit";
                DataRow[] dataRows = DoNodeFiltering(tableName, modelID, null);
                DataRow dataRow = null;
                ArrayList displayData = new ArrayList();
                Hashtable displayHash = new Hashtable(100);
                MultiIntHashtable multiIntHashtable = new MultiIntHashtable(2);
                for(int i = 0; i < dataRows.Length; i ++)
                {
                    dataRow = dataRows[i];
                    if(!dataRow.IsNull(9) && !dataRow.IsNull(11) && !dataRow.IsNull(2) && !dataRow.IsNull(4))
                    {
                        Int32 periodID = (Int32)dataRow[2];
                        Int32 capacityID = (Int32)dataRow[4];
                        if(!displayHash.ContainsKey(capacityID))
                        {
                            displayHash.Add(capacityID, capacityID);
                            displayData.Add(dataRow);
                        }
                        MultipleIntegerKey key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, capacityID);
                        multiIntHashtable.Add(key, dataRow);
                    }
                }
                foreach(DataRow dataRow2 in displayData)
                {
                    Int32 capacityID = (Int32)dataRow2[4];
                    int resultType = (Int16)dataRow2[11];
                    TableCell cell;
                    // Unlike the other layouts, only flags 1 and -1 produce output here; 0 and any
                    // other value are skipped.
                    if(resultType != 1 && resultType != -1)
                    {
                        continue;
                    }
                    row = tableData.AddRow();
                    cell = row.AddCell();
                    cell.Bold = true;
                    cell.Align = CellAlignment.AlignLeft;
                    if(resultType == 1)
                    {
                        cell.Text = (String)dataRow2[9];
                    }
                    cell = row.AddCell();
                    cell.Bold = true;
                    cell.Align = CellAlignment.AlignLeft;
                    if(!dataRow2.IsNull(10))
                    {
                        cell.Text = (String)dataRow2[10];
                    }
                    cell = row.AddCell();
                    cell.Bold = true;
                    cell.Align = CellAlignment.AlignLeft;
                    // The label column names the first row Activity. For a -1 capacity it stays
                    // blank.
                    if(resultType == 1)
                    {
                        cell.Text = GetResourceString("Activity");
                    }
                    for(int i = 0; i < periodNumber; i++)
                    {
                        Int32 periodID = periodIDs[i];
                        MultipleIntegerKey key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, capacityID);
                        cell = row.AddCell();
                        cell.Align = CellAlignment.AlignRight;
                        DataRow targetDataRow = null;
                        if(multiIntHashtable.ContainsKey(key) && resultType == 1)
                        {
                            targetDataRow = (DataRow)multiIntHashtable[key];
                            if(!targetDataRow.IsNull(5))
                            {
                                Double real_value = ((Double)targetDataRow[5]);
                                // Activity, minimum and maximum are scaled by 1000 and shown
                                // without decimals, as in the rate layout.
                                cell.Text = Convert.ToDouble(real_value * 1000).ToString("N", nfiInt);
                            }
                        }
                    }
                    if(resultType == 1)
                    {
                        // The Minimum, Maximum and Marg Value rows start with two empty cells, so
                        // their label lands in the third column.
                        row = tableData.AddRow();
                        row.AddCell();	// Empty
                        row.AddCell();	// Empty
                        cell = row.AddCell();
                        cell.Bold = true;
                        cell.Align = CellAlignment.AlignLeft;
                        cell.Text = GetResourceString("Minimum");
                        for(int i = 0; i < periodNumber; i++)
                        {
                            Int32 periodID = periodIDs[i];
                            MultipleIntegerKey key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, capacityID);
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            DataRow targetDataRow = null;
                            // These lookups do not recheck the flag, because the whole block runs
                            // only for flag 1.
                            if(multiIntHashtable.ContainsKey(key))
                            {
                                targetDataRow = (DataRow)multiIntHashtable[key];
                                if(!targetDataRow.IsNull(6))
                                {
                                    Double real_value = ((Double)targetDataRow[6]);
                                    cell.Text = Convert.ToDouble(real_value * 1000).ToString("N", nfiInt);
                                }
                            }
                        }
                    }
                    if(resultType == 1)
                    {
                        row = tableData.AddRow();
                        row.AddCell();	// Empty
                        row.AddCell();	// Empty
                        cell = row.AddCell();
                        cell.Bold = true;
                        cell.Align = CellAlignment.AlignLeft;
                        cell.Text = GetResourceString("Maximum");
                        for(int i = 0; i < periodNumber; i++)
                        {
                            Int32 periodID = periodIDs[i];
                            MultipleIntegerKey key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, capacityID);
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            DataRow targetDataRow = null;
                            if(multiIntHashtable.ContainsKey(key))
                            {
                                targetDataRow = (DataRow)multiIntHashtable[key];
                                if(!targetDataRow.IsNull(7))
                                {
                                    Double real_value = ((Double)targetDataRow[7]);
                                    cell.Text = Convert.ToDouble(real_value * 1000).ToString("N", nfiInt);
                                }
                            }
                        }
                    }
                    if(resultType == 1)
                    {
                        row = tableData.AddRow();
                        row.AddCell();	// Empty
                        row.AddCell();	// Empty
                        cell = row.AddCell();
                        cell.Bold = true;
                        cell.Align = CellAlignment.AlignLeft;
                        cell.Text = GetResourceString("Marg Value");
                        for(int i = 0; i < periodNumber; i++)
                        {
                            Int32 periodID = periodIDs[i];
                            MultipleIntegerKey key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, capacityID);
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            DataRow targetDataRow = null;
                            if(multiIntHashtable.ContainsKey(key))
                            {
                                targetDataRow = (DataRow)multiIntHashtable[key];
                                if(!targetDataRow.IsNull(8))
                                {
                                    Double real_value = ((Double)targetDataRow[8]);
                                    // The marginal value is not scaled and uses three decimals, so
                                    // 0.125 shows as 0.125.
                                    cell.Text = Convert.ToDouble(real_value).ToString("F", nfi);
                                }
                            }
                        }
                    }
                    if(resultType == 1)
                    {
                        row = tableData.AddRow();
                        cell = row.AddCell();	// Empty
                        // The spacer is one cell spanning all 3 + period-count columns, separating
                        // one capacity's block from the next.
                        cell.Span = captions.Length;
                    }
                }
                // If the table holds at most the header row, nothing was shown, and the list is
                // emptied.
                if(dataList.GetTable(0).Count <= 1)
                {
                    dataList.Clear();
                }
                return dataList;
            }
        }
        /// <summary>
        /// Combines the across tables of every model except the report's own into the table of the
        /// first non-empty model. That table is retitled and re-anchored, and gets an "At Plant:"
        /// line for its model. Each later model's table has its header row turned into a blank
        /// spacer and its own plant line added, then is appended. Returns null when the solution
        /// has no model other than the report's.
        /// </summary>
        protected TableDataList GetAcrossGlobalCapacityTables(IPimsTableReport pimsReport,
            AcrossReportType acrossReportType)
        {
            lock(this)
            {
                Int32[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
                Int32 currentModelID = pimsReport.ModelID;
                TableDataList dataList = null;
                String modelTimeUnit;
                TableDataList subDataList;
                TableData firstData = null;
                TableData tableData;
                TableRow row;
                TableCell cell;
                TableRow firstRow;
                Int32 perNumber = solutionInfo.PeriodNumber(solutionID, caseID);
                foreach(Int32 modelID in modelIDs)
                {
                    // The report's own model is skipped, so the result covers the other plants
                    // only.
                    if(modelID != currentModelID)
                    {
                        subDataList = GetAcrossCapacityUtilizationTables(pimsReport,
                            modelID, acrossReportType);
                        // Until a non-empty table is found, dataList follows each model's result.
                        // If every model comes back empty, the last (cleared) list is returned
                        // rather than null.
                        if(firstData == null)
                        {
                            dataList = subDataList;
                        }
                        if(subDataList.Count != 0)
                        {
                            modelTimeUnit = solutionInfo.GetTextSetting(solutionID,
                                caseID, modelID, "TIME");
                            if(firstData == null)
                            {
                                // The first non-empty model supplies the header row and the anchor
                                // for the combined table.
                                firstData = subDataList.GetTable(0);
                                if(acrossReportType == AcrossReportType.Rate)
                                {
                                    // The rate title names the unit per time using only the TIME
                                    // setting of this first model.
                                    firstData.Title = GetResourceString("Capacity Utilization Summary")
                                        + " -- "
                                        + GetResourceString("Units") + "/" + modelTimeUnit;
                                }
                                else if(acrossReportType == AcrossReportType.PeriodTotal)
                                {
                                    firstData.Title = GetResourceString(
                                        "Capacity Utilization Summary")
                                        + " -- " + GetResourceString("Period Total");
                                }
                                firstData.Anchor.TextName = firstData.Title;
                                if(acrossReportType == AcrossReportType.Rate)
                                {
                                    firstData.Anchor.AnchorName = "Capacity_Utilization_Rate";
                                }
                                else if(acrossReportType == AcrossReportType.PeriodTotal)
                                {
                                    firstData.Anchor.AnchorName = "Capacity_Utilization_PeriodTotal";
                                }
                                // The row returned by AddRow(1) becomes the plant line of the
                                // first model.
                                row = firstData.AddRow(1);
                            }
                            else
                            {
                                // Add an empty line here
                                tableData = subDataList.GetTable(0);
                                // Later tables drop their header. Row 0 is emptied and turned into
                                // a plain row with one cell spanning the table, giving the blank
                                // line between plants, before the table is appended to the first.
                                row = tableData.AddRow(1);
                                firstRow = tableData.GetRow(0);
                                firstRow.Clear();
                                firstRow.AsHead = false;
                                TableCell fcell = firstRow.AddCell();
                                // 3 + perNumber is the full width of the across table: two text
                                // columns, one per period, and one summary column.
                                fcell.Span = 3 + perNumber;
                                firstData.AppendTable(tableData);
                            }
                            row.Bold = true;
                            cell = row.AddCell();
                            cell.Span = 3 + perNumber;
                            String modelName = solutionInfo.GetModelName(solutionID, modelID);
                            cell.Text = GetResourceString("At Plant:") + " " + modelName;
                            cell.Align = CellAlignment.AlignLeft;
                        }
                    }
                }
                // Null when no model other than the report's exists, otherwise the list that holds
                // the combined table.
                return dataList;
            }
        }
        /// <summary>
        /// Down-layout counterpart of the global across builder, using the same merging steps. The
        /// first non-empty model's list is returned, retitled and re-anchored. Later models
        /// contribute only the first table of their list, which is their first period. Returns null
        /// when no other model exists.
        /// </summary>
        protected TableDataList GetDownGlobalCapacityTables(IPimsTableReport pimsReport)
        {
            lock(this)
            {
                Int32[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
                Int32 currentModelID = pimsReport.ModelID;
                TableDataList dataList = null;
                String modelTimeUnit;
                TableDataList subDataList;
                TableData firstData = null;
                TableData tableData;
                TableRow row;
                TableCell cell;
                TableRow firstRow;
                foreach(Int32 modelID in modelIDs)
                {
                    if(modelID != currentModelID)
                    {
                        subDataList = GetDownCapacityUtilizationTables(pimsReport, modelID);
                        if(firstData == null)
                        {
                            dataList = subDataList;
                        }
                        if(subDataList.Count != 0)
                        {
                            modelTimeUnit = solutionInfo.GetTextSetting(solutionID,
                                caseID, modelID, "TIME");
                            if(firstData == null)
                            {
                                firstData = subDataList.GetTable(0);
                                firstData.Title = GetResourceString(
                                    "Capacity Utilization Summary");
                                firstData.Anchor.TextName = firstData.Title;
                                firstData.Anchor.AnchorName = "Capacity_Utilization";
                                row = firstData.AddRow(1);
                            }
                            else
                            {
                                // Add an empty line here
                                tableData = subDataList.GetTable(0);
                                row = tableData.AddRow(1);
                                firstRow = tableData.GetRow(0);
                                firstRow.Clear();
                                firstRow.AsHead = false;
                                TableCell fcell = firstRow.AddCell();
                                // 3+4 equals the seven columns of the down table (two text, five
                                // numeric), so the blank cell spans the full width.
                                fcell.Span = 3+4;
                                firstData.AppendTable(tableData);
                            }
                            row.Bold = true;
                            cell = row.AddCell();
                            // The plant line spans the same seven columns.
                            cell.Span = 3+4;
                            String modelName = solutionInfo.GetModelName(solutionID, modelID);
                            cell.Text = GetResourceString("At Plant:") + " " + modelName;
                            cell.Align = CellAlignment.AlignLeft;
                        }
                    }
                }
                return dataList;
            }
        }

        /// <summary>
        /// Builds an across-style summary sheet for one model, with a row per reported capacity, a
        /// column per period, and no summary column. In HTML mode, cells hold three-decimal
        /// activity text with limit flags and notes, and the table gets a title and an anchor. In
        /// non-HTML mode, cells hold raw values with four decimal places, the title moves into the
        /// first caption, an underline row follows the header, and resource strings use the
        /// uppercase lookup option.
        /// </summary>
        protected TableDataList GetAcrossCapacityUtilizationSheets(IPimsTableReport pimsReport, Int32 modelID, Boolean forHtml)
        {
            lock(this)
            {
                // The current lookup option is saved so it can be put back at the end. When this
                // is called from the global sheet builder, it saves the uppercase option that
                // builder has already set.
                StringLookupOptionType orgOption = resManager.LookupOption;
                NumberFormatInfo nfi = null;
                if(forHtml)
                {
                    nfi = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                    nfi.NumberDecimalDigits = 3;
                }
                else
                {
                    resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                }
                int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
                String[] captions = new String[2 + periodNumber];
                CellAlignment[] alignments = new CellAlignment[2 + periodNumber];
                TableDataList dataList = new TableDataList();
                FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[2 + periodNumber];
                columnSpecs[0] = new FixPositionColumnSpec(1, 4);
                columnSpecs[1] = new FixPositionColumnSpec(6, 21);
                // Tag at 1 (width 4), description at 6 (width 21), then periods from 29 in steps
                // of 12, each 11 wide.
                int firstPos = 29;
                for(int i = 0; i < periodNumber; i++)
                {
                    columnSpecs[2 + i] = new FixPositionColumnSpec(firstPos + i * 12, 11);
                }
                TableData tableData = pimsReport.CreateTableData(columnSpecs);
                dataList.AddExistedTable(tableData);
                // The title is uppercased in both modes with ToUpper, which uses the current
                // culture.
                String title = GetResourceString("Capacity Utilization").ToUpper();
                if(forHtml)
                {
                    TocItem anchor = new TocItem();
                    anchor.AnchorName = "Capacity_Utilization";
                    anchor.TextName = title;
                    anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                    tableData.Anchor = anchor;
                    tableData.Title = title;
                }
                if(forHtml)
                {
                    captions[0] = "";
                    captions[1] = "";
                }
                else
                {
                    captions[0] = title;
                    captions[1] = "";
                }
                alignments[0] = CellAlignment.AlignLeft;
                alignments[1] = CellAlignment.AlignLeft;
                Int32 startIndex = 2;
                for(int i = 0; i < periodNumber; i++)
                {
                    alignments[startIndex + i] = CellAlignment.AlignRight;
                    // In non-HTML mode the period captions stay null; only the first caption
                    // carries text.
                    if(forHtml)
                    {
                        captions[startIndex + i] = solutionInfo.PeriodDescription(solutionID, caseID, i);
                    }
                }
                TableRow row = tableData.AddRow();
                row.AsHead = true;
                row.AddHeads(captions, alignments, true);
                if(!forHtml)
                {
                    row = tableData.AddRow();
                    // The underline row makes the non-HTML header two rows long, so the emptiness
                    // test below allows for it.
                    TableCell cell = PimsReporting.CaseComparison.Util.StdUnderlineCell(row);
                }
                String tableName = "PrCapacityLimit";
                DataRow[] dataRows = DoNodeFiltering(tableName, modelID, null);
                DataRow dataRow = null;
                ArrayList displayData = new ArrayList();
                Hashtable displayHash = new Hashtable(100);
                MultiIntHashtable multiIntHashtable = new MultiIntHashtable(2);
                for(int i = 0; i < dataRows.Length; i ++)
                {
                    dataRow = dataRows[i];
                    if(!dataRow.IsNull(9) && !dataRow.IsNull(11) && !dataRow.IsNull(2) && !dataRow.IsNull(4))
                    {
                        Int32 periodID = (Int32)dataRow[2];
                        Int32 capacityID = (Int32)dataRow[4];
                        if(!displayHash.ContainsKey(capacityID))
                        {
                            displayHash.Add(capacityID, capacityID);
                            displayData.Add(dataRow);
                        }
                        MultipleIntegerKey key = new MultipleIntegerKey(2);
                        key.SetValue(0, periodID);
                        key.SetValue(1, capacityID);
                        multiIntHashtable.Add(key, dataRow);
                    }
                }
                // As in the across tables, only the first row met for each capacity decides
                // whether it is shown and what its tag and description are.
                foreach(DataRow dataRow2 in displayData)
                {
                    Int32 capacityID = (Int32)dataRow2[4];
                    int resultType = (Int16)dataRow2[11];
                    if(resultType != 0)
                    {
                        TableCell cell;
                        row = tableData.AddRow();
                        cell = row.AddCell();
                        cell.Bold = true;
                        cell.Align = CellAlignment.AlignLeft;
                        if(resultType == 1)
                        {
                            cell.Text = (String)dataRow2[9];
                        }
                        cell = row.AddCell();
                        cell.Bold = true;
                        cell.Align = CellAlignment.AlignLeft;
                        if(!dataRow2.IsNull(10))
                        {
                            cell.Text = (String)dataRow2[10];
                        }
                        for(int i = 0; i < periodNumber; i++)
                        {
                            Int32 periodID = periodIDs[i];
                            MultipleIntegerKey key = new MultipleIntegerKey(2);
                            key.SetValue(0, periodID);
                            key.SetValue(1, capacityID);
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            DataRow targetDataRow = null;
                            if(multiIntHashtable.ContainsKey(key) && resultType == 1)
                            {
                                targetDataRow = (DataRow)multiIntHashtable[key];
                                if(!targetDataRow.IsNull(5))
                                {
                                    Double real_value = ((Double)targetDataRow[5]);
                                    // HTML shows the unscaled activity, so 0.5 shows as 0.500,
                                    // unlike the across tables, which multiply by 1000. The flag
                                    // rules match those tables, with later matches overwriting
                                    // earlier ones.
                                    if(forHtml)
                                    {
                                        cell.Text = Convert.ToDouble(real_value).ToString("F",
                                            nfi);
                                        if(!targetDataRow.IsNull(6))
                                        {
                                            if(real_value == (double)targetDataRow[6])
                                            {
                                                cell.FlagText = ">";
                                                tableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
                                            }
                                            if(real_value < (double)targetDataRow[6])
                                            {
                                                cell.FlagText = "*";
                                                tableData.AddNote("*", "IDS_HAS_ACTIVE_CAPACITY_PENALTY");
                                            }
                                        }
                                        if(!targetDataRow.IsNull(7))
                                        {
                                            if(real_value == (double)targetDataRow[7])
                                            {
                                                cell.FlagText = "<";
                                                tableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
                                            }
                                            if(real_value > (double)targetDataRow[7])
                                            {
                                                cell.FlagText = "*";
                                                tableData.AddNote("*", "IDS_HAS_ACTIVE_CAPACITY_PENALTY");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-HTML mode keeps the number itself, with DecimalPoint
                                        // set to 4, and sets no flags or notes.
                                        cell.Value = real_value;
                                        cell.DecimalPoint = 4;
                                    }
                                }
                            }
                        }
                    }
                }
                // Only the header rows (one in HTML, two otherwise) means no data rows.
                if(dataList.GetTable(0).Count < (forHtml ? 2 : 3))
                {
                    dataList.Clear();
                }
                // The lookup option is restored only on this normal return path, after the
                // emptiness check.
                resManager.LookupOption = orgOption;
                return dataList;
            }
        }
        /// <summary>
        /// Builds a down-style summary sheet for one model from the first period only. It has one
        /// row per reported capacity with activity, minimum, maximum and marginal value, all
        /// unscaled. HTML mode writes three-decimal text and flags the tag when the activity lies
        /// outside the limits. Non-HTML mode writes raw values with four decimal places, uses the
        /// uppercase lookup option, and adds an underline row after the header.
        /// </summary>
        protected TableDataList GetDownCapacityUtilizationSheets(IPimsTableReport pimsReport, Int32 modelID, Boolean forHtml)
        {
            lock(this)
            {
                NumberFormatInfo nfi = null;
                StringLookupOptionType orgOption = resManager.LookupOption;
                if(forHtml)
                {
                    nfi = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                    nfi.NumberDecimalDigits = 3;
                }
                else
                {
                    resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                }
                String title = GetResourceString("Capacity Utilization");
                String[] captions = new String[6] { "", "",
                GetResourceString("Activity"), GetResourceString("Min"),
                GetResourceString("Max"), GetResourceString("Marg Val")};
                CellAlignment[] alignments = new CellAlignment[6] { CellAlignment.AlignLeft,
                CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight,
                CellAlignment.AlignRight, CellAlignment.AlignRight };
                TableDataList dataList = new TableDataList();
                // Six columns: tag at 1 (width 4), description at 6 (width 21), and four numeric
                // columns at 29, 41, 53 and 65, each 11 wide.
                FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[2 + 4];
                columnSpecs[0] = new FixPositionColumnSpec(1, 4);
                columnSpecs[1] = new FixPositionColumnSpec(6, 21);
                int firstPos = 29;
                for(int i = 0; i < 4; i++)
                {
                    columnSpecs[2 + i] = new FixPositionColumnSpec(firstPos + i * 12, 11);
                }
                TableData tableData = pimsReport.CreateTableData(columnSpecs);
                dataList.AddExistedTable(tableData);
                if(forHtml)
                {
                    TocItem anchor = new TocItem();
                    anchor.AnchorName = "Capacity_Utilization";
                    anchor.TextName = title;
                    anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                    tableData.Anchor = anchor;
                    tableData.Title = title;
                }
                else
                {
                    // Non-HTML output has no separate title, so the title text goes into the first
                    // header caption.
                    captions[0] = title;
                }
                TableRow row = tableData.AddRow();
                row.AsHead = true;
                row.AddHeads(captions, alignments, true);
                if(!forHtml)
                {
                    // Non-HTML headers get an extra AddCell(3) call. The data rows below add a
                    // matching empty cell after the activity, so Min, Max and Marg Val stay under
                    // their captions.
                    row.AddCell(3);
                }
                if(!forHtml)
                {
                    row = tableData.AddRow();
                    TableCell cell = PimsReporting.CaseComparison.Util.StdUnderlineCell(row);
                }
                // Only the first period's rows are shown. periodIDs must hold at least one entry
                // for this index to succeed.
                Int32 periodID = periodIDs[0];
                String tableName = "PrCapacityLimit";
                DataRow[] dataRows = DoNodeFiltering(tableName, modelID,
                    "PeriodID=" + periodID);
                DataRow dataRow = null;
                // actualValue is set only when a row's activity is present and its flag is 1. It
                // feeds the HTML limit checks on the minimum and maximum.
                Double actualValue = 0;
                for(int i = 0; i < dataRows.Length; i ++)
                {
                    dataRow = dataRows[i];
                    if(!dataRow.IsNull(9) && !dataRow.IsNull(11))
                    {
                        short type = (Int16)(dataRow[11]);
                        if(type != 0)
                        {
                            row = tableData.AddRow();
                            TableCell cell;
                            cell = row.AddCell();
                            cell.Bold = true;
                            cell.Align = CellAlignment.AlignLeft;
                            if(type == 1)
                            {
                                cell.Text = (String)(dataRow[9]);
                            }
                            TableCell colAcell = cell;
                            cell = row.AddCell();
                            cell.Bold = true;
                            cell.Align = CellAlignment.AlignLeft;
                            if(!dataRow.IsNull(10))
                            {
                                cell.Text = (String)(dataRow[10]);
                            }
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            if(!dataRow.IsNull(5) && type == 1)
                            {
                                Double real_value = ((Double)dataRow[5]);
                                if(forHtml)
                                {
                                    cell.Text = Convert.ToDouble(real_value).ToString("F", nfi);
                                }
                                else
                                {
                                    cell.Value = real_value;
                                    cell.DecimalPoint = 4;
                                }
                                actualValue = real_value;
                            }
                            // In non-HTML mode an empty cell follows the activity, to line up with
                            // the header's extra cell.
                            if(!forHtml)
                            {
                                row.AddCell();
                            }
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            if(!dataRow.IsNull(6) && type == 1)
                            {
                                Double real_value = ((Double)dataRow[6]);
                                // Limit flags and notes are set only in HTML mode; non-HTML output
                                // carries plain values.
                                if(forHtml)
                                {
                                    cell.Text = Convert.ToDouble(real_value).ToString("F",
                                        nfi);
                                    if(actualValue < real_value)
                                    {
                                        colAcell.FlagText = "*";
                                        tableData.AddNote("*", "IDS_HAS_ACTIVE_CAPACITY_PENALTY");
                                    }
                                }
                                else
                                {
                                    cell.Value = real_value;
                                    cell.DecimalPoint = 4;
                                }
                            }
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            if(!dataRow.IsNull(7) && type == 1)
                            {
                                Double real_value = ((Double)dataRow[7]);
                                if(forHtml)
                                {
                                    cell.Text = Convert.ToDouble(real_value).ToString("F",
                                        nfi);
                                    if(actualValue > real_value)
                                    {
                                        colAcell.FlagText = "*";
                                        tableData.AddNote("*", "IDS_HAS_ACTIVE_CAPACITY_PENALTY");
                                    }
                                }
                                else
                                {
                                    cell.Value = real_value;
                                    cell.DecimalPoint = 4;
                                }
                            }
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            if(!dataRow.IsNull(8) && type == 1)
                            {
                                Double real_value = ((Double)dataRow[8]);
                                if(forHtml)
                                {
                                    cell.Text = Convert.ToDouble(real_value).ToString("F",
                                        nfi);
                                }
                                else
                                {
                                    cell.Value = real_value;
                                    cell.DecimalPoint = 4;
                                }
                            }
                        }
                    }
                }
                // A list whose table has exactly one row is cleared; in HTML mode that single row
                // is the header.
                if(dataList.GetTable(0).Count == 1)
                {
                    dataList.Clear();
                }
                // Puts back the lookup option saved on entry, undoing the uppercase switch made
                // for non-HTML output.
                resManager.LookupOption = orgOption;
                return dataList;
            }
        }
        /// <summary>
        /// Builds the global Excel sheet for periodic solutions from the non-HTML across sheets of
        /// every model except the report's own, merged into the first non-empty one. The first
        /// table's title is blanked, and its first header cell is renamed to Plant Capacities. Each
        /// later table turns its header into an empty row and reuses its underline row for the
        /// plant line. On an ExcelReportSheet, every row of the merged table with more than two
        /// cells then gets AddCell(2).
        /// </summary>
        protected TableDataList GetAcrossGlobalCapacitySheets(IPimsTableReport pimsReport)
        {
            lock(this)
            {
                StringLookupOptionType orgOption = resManager.LookupOption;
                // The uppercase option is set for the whole merge. It covers the Plant Capacities
                // and At Plant: lookups as well as the nested builder calls, and is restored at
                // the end.
                resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                Int32[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
                Int32 currentModelID = pimsReport.ModelID;
                // Starts as an empty list rather than null, so an empty list is returned when no
                // other model exists.
                TableDataList dataList = new TableDataList();
                TableDataList subDataList;
                TableData firstData = null;
                TableData tableData;
                TableRow row;
                TableCell cell;
                TableRow firstRow;
                Int32 perNumber = solutionInfo.PeriodNumber(solutionID, caseID);
                String modelName;
                foreach(Int32 modelID in modelIDs)
                {
                    if(modelID != currentModelID)
                    {
                        subDataList = GetAcrossCapacityUtilizationSheets(pimsReport,
                            modelID, false);
                        // Until a non-empty sheet is found, dataList follows each model's result,
                        // so an all-empty run returns the last cleared list.
                        if(firstData == null)
                        {
                            dataList = subDataList;
                        }
                        if(subDataList.Count != 0)
                        {
                            if(firstData == null)
                            {
                                firstData = subDataList.GetTable(0);
                                firstData.Title = "";
                                // Row 0 is the header whose first caption held the sheet title; it
                                // now names the combined section instead.
                                firstData.GetRow(0).GetCell(0).Text = GetResourceString("Plant Capacities");
                                // The row returned by AddRow(2) becomes the first model's plant
                                // line.
                                row = firstData.AddRow(2);
                            }
                            else
                            {
                                // Add an empty line here
                                tableData = subDataList.GetTable(0);
                                firstRow = tableData.GetRow(0);
                                firstRow.Clear();
                                firstRow.AsHead = false;
                                // Row 1 is the underline row from the nested builder. Clearing it
                                // and reusing it as the plant line makes each appended block an
                                // empty line, then a plant line, then the data rows.
                                row = tableData.GetRow(1);
                                row.Clear();
                                firstData.AppendTable(tableData);
                            }
                            cell = row.AddCell();
                            modelName = solutionInfo.GetModelName(solutionID, modelID);
                            cell.Text = GetResourceString("At Plant:") + " " + modelName;
                            cell.Align = CellAlignment.AlignLeft;
                        }
                    }
                }
                // dataList stays empty when the only plant is the current one.
                if(dataList.Count > 0)
                {
                    int rowCount = dataList.GetTable(0).Count;
                    if(rowCount > 0)
                    {
                        // Only ExcelReportSheet reports get the cell adjustment. Rows with two or
                        // fewer cells, such as the plant lines and the cleared rows, are left
                        // alone.
                        if(typeof(ExcelReportSheet).IsInstanceOfType(pimsReport))
                        {
                            for(int i = 0; i < rowCount; i++)
                            {
                                TableRow currentRow = firstData.GetRow(i);
                                if(currentRow.Count > 2)
                                {
                                    currentRow.AddCell(2);
                                }
                            }
                        }
                    }
                }
                // Restores the option saved on entry, after all nested builders have restored
                // their own.
                resManager.LookupOption = orgOption;
                return dataList;
            }
        }
        /// <summary>
        /// Down-sheet counterpart used for non-periodic solutions. It merges the first-period down
        /// sheet of each other model in the same way, and sets the plant lines bold.
        /// </summary>
        protected TableDataList GetDownGlobalCapacitySheets(IPimsTableReport pimsReport)
        {
            lock(this)
            {
                StringLookupOptionType orgOption = resManager.LookupOption;
                // Uppercase lookup covers the whole merge, including the nested
                // GetDownCapacityUtilizationSheets calls, and is restored at the end.
                resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                Int32[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
                Int32 currentModelID = pimsReport.ModelID;
                TableDataList dataList = new TableDataList();
                TableDataList subDataList;
                TableData firstData = null;
                TableData tableData;
                TableRow row;
                TableCell cell;
                TableRow firstRow;
                String modelName;
                foreach(Int32 modelID in modelIDs)
                {
                    if(modelID != currentModelID)
                    {
                        subDataList = GetDownCapacityUtilizationSheets(pimsReport,
                            modelID, false);
                        if(firstData == null)
                        {
                            dataList = subDataList;
                        }
                        if(subDataList.Count != 0)
                        {
                            if(firstData == null)
                            {
                                firstData = subDataList.GetTable(0);
                                firstData.Title = "";
                                // The first header caption, which held the title of the nested
                                // sheet, is replaced by the combined section name.
                                firstData.GetRow(0).GetCell(0).Text = GetResourceString("Plant Capacities");
                                row = firstData.AddRow(2);
                            }
                            else
                            {
                                // Add an empty line here
                                tableData = subDataList.GetTable(0);
                                firstRow = tableData.GetRow(0);
                                firstRow.Clear();
                                firstRow.AsHead = false;
                                // The cleared underline row of each later sheet becomes its plant
                                // line, placed right after the blanked header row.
                                row = tableData.GetRow(1);
                                row.Clear();
                                firstData.AppendTable(tableData);
                            }
                            // Plant lines here are bold, unlike the across sheets.
                            row.Bold = true;
                            cell = row.AddCell();
                            modelName = solutionInfo.GetModelName(solutionID, modelID);
                            cell.Text = GetResourceString("At Plant:") + " " + modelName;
                            cell.Align = CellAlignment.AlignLeft;
                        }
                    }
                }
                // The same Excel-only cell adjustment as in the across sheets applies here, with
                // the same count conditions.
                if(dataList.Count > 0)
                {
                    int rowCount = dataList.GetTable(0).Count;
                    if(rowCount > 0)
                    {
                        if(typeof(ExcelReportSheet).IsInstanceOfType(pimsReport))
                        {
                            for(int i = 0; i < rowCount; i++)
                            {
                                TableRow currentRow = firstData.GetRow(i);
                                if(currentRow.Count > 2)
                                {
                                    currentRow.AddCell(2);
                                }
                            }
                        }
                    }
                }
                // Restores the option saved on entry before returning the merged list, or an empty
                // one.
                resManager.LookupOption = orgOption;
                return dataList;
            }
        }
    }
}
