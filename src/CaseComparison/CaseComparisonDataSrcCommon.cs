/*
 * Builds case-comparison report tables that show values from several solutions and cases side by
 * side, with one column per period and solution case. GetTableDataList is the entry point. Under a
 * lock it either emits the fixed "Costs & Prices" banner or calls CreateSectionHeader and then
 * PopulateTableData. Those two read and move the shared solutionInfo, solutionID and
 * CurrentSolutionIdx fields while walking solutionInfoList. Section names are matched ignoring
 * case to a heading text, a column label and a dataSet table name. Header and data loops both go
 * period, then solution, then case, and skip cases with no tag for a period in periodic solutions,
 * so headings and values line up.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Text;

namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Shared base for case-comparison data sources. CreateSectionHeader, PopulateTableData and
    /// AdjustTableListForExcel are virtual. The protected and public row helpers walk columns in
    /// the same order as the header.
    /// </summary>
    internal class CaseComparisonDataSrcCommon : PimsTableReportDataSrc
    {
        /// <summary>
        /// When true, and the model's ZeroPSSectionOn setting is above zero, PopulateTableData
        /// drops each tag whose Activity is within ±1e-6 in every row for that tag. The default
        /// false keeps all tags.
        /// </summary>
        protected bool isZeroPSAllowedForSection = false;
        /// <summary>
        /// Value column for ordinary sections. PopulateTableData switches to costPriceColumnName
        /// when the section name contains "COST". AddCapacityRow and AddProcessLimitRow always read
        /// this column.
        /// </summary>
        protected const string ActivityColumnName = "Activity";
        /// <summary>
        /// Value column used instead of Activity for cost-and-price sections such as
        /// "COSTS__AND__PRICES.PRODUCT_SALES". It can be changed through CostPriceColumnName.
        /// </summary>
        protected string costPriceColumnName = "Cost";

        /// <summary>
        /// Passes everything to the base, then takes caseID from the first entry. solutionInfos
        /// must therefore hold at least one item, or indexing throws ArgumentOutOfRangeException.
        /// caseID later feeds the ZeroPSSectionOn setting lookup.
        /// </summary>
        public CaseComparisonDataSrcCommon
            (List<PimsSolutionInfo> solutionInfos, int solutionID, Int32[] caseIDs)
            : base(solutionInfos, solutionID, caseIDs)
        {
            caseID = solutionInfos[0].CaseID;
        }

        /// <summary>
        /// Maps a section name to its localized heading, used for the Excel first column, the title
        /// and the table-of-contents entry. Matching ignores case because the name is upper-cased
        /// first, so "product_sales" and "COSTS__AND__PRICES.PRODUCT_SALES" both give "Product
        /// Sales".
        /// </summary>
        public string GetSectionHeader(string sectionName)
        {
            // A fixed en-US culture keeps the upper-casing independent of the user's culture, so
            // the ASCII case labels match the same way on every machine.
            CultureInfo invariantCulture = new System.Globalization.CultureInfo("en-US");

            switch (sectionName.ToLower(invariantCulture).ToUpper(invariantCulture))
            {
                case "SOLUTION_STATUS":
                    return GetResourceString("Solution Status");

                // The bare "COSTS__AND__PRICES" name shares the Feedstock Purchases heading with
                // its first subsection.
                case "FEEDSTOCK_PURCHASES":
                case "COSTS__AND__PRICES":
                case "COSTS__AND__PRICES.FEEDSTOCK_PURCHASES":
                    return GetResourceString("Feedstock Purchases");

                case "UTILITY_PURCHASES":
                case "COSTS__AND__PRICES.UTILITY_PURCHASES":
                    return GetResourceString("Utility Purchases");

                case "PRODUCT_SALES":
                case "COSTS__AND__PRICES.PRODUCT_SALES":
                    return GetResourceString("Product Sales");

                case "UTILITY_SALES":
                case "COSTS__AND__PRICES.UTILITY_SALES":
                    return GetResourceString("Utility Sales");

                case "CAPACITY_UTILIZATION":
                    return GetResourceString("Capacity Utilization");

                case "PROCESS_CAPACITY_LIMIT":
                    return GetResourceString("Process Capacity Limit");

                case "MATERIALS_OUT_OF_BALANCE":
                    return GetResourceString("Materials Out Of Balance");

                case "ECONOMIC_SUMMARY_ANALYSIS":
                    return GetResourceString("Economic Summary Analysis");

                case "BLENDING_CAPACITY_SUMMARY":
                    return GetResourceString("Blending Capacity Summary");

                // Global column descriptions

                case "GLOBAL_PURCHASES":
                case "COSTS__AND__PRICES.GLOBAL_PURCHASES":
                    return GetResourceString("Global Purchases");

                case "LOCAL_PURCHASES":
                case "COSTS__AND__PRICES.LOCAL_PURCHASES":
                    return GetResourceString("Local Purchases");

                // The global product-sales section reuses the plain "Product Sales" text, so its
                // heading reads the same as PRODUCT_SALES.
                case "PRODUCT_SALES_G":
                case "COSTS__AND__PRICES.PRODUCT_SALES_G":
                    return GetResourceString("Product Sales");

                case "MATERIAL_TRANSFERS":
                case "COSTS__AND__PRICES.MATERIAL_TRANSFERS":
                    return GetResourceString("Material Transfers");

                case "PLANT_CAPACITIES":
                    return GetResourceString("Plant Capacities");

                case "PLANT_PROCESS_LIMIT":
                    return GetResourceString("Plant Process Limit");
                case "GLOBAL_GROUP_PURCHASES":
                case "COSTS__AND__PRICES.GLOBAL_GROUP_PURCHASES":
                    return GetResourceString("Global Group Purchases");

                case "OPENING_INVENTORY":
                    return GetResourceString("Opening Inventory");

                case "CLOSING_INVENTORY":
                    return GetResourceString("Closing Inventory");

                case "TARGET_INVENTORY":
                    return GetResourceString("Target Inventory");

                // Unknown names yield an empty heading rather than an error.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup as GetSectionHeader, but for the first column label of non-Excel reports,
        /// and coarser. Global and local purchases fall under "Feedstock Purchases"; global product
        /// sales and material transfers fall under "Product Sales". Keep both switches in step when
        /// adding a section.
        /// </summary>
        public string GetColumnHeader(string sectionName)
        {
            CultureInfo invariantCulture = new System.Globalization.CultureInfo("en-US");

            switch (sectionName.ToLower(invariantCulture).ToUpper(invariantCulture))
            {
                case "SOLUTION_STATUS":
                    return GetResourceString("Solution Status");

                case "FEEDSTOCK_PURCHASES":
                case "COSTS__AND__PRICES":
                case "COSTS__AND__PRICES.FEEDSTOCK_PURCHASES":
                // Unlike GetSectionHeader, these purchase variants share one column label.
                case "GLOBAL_PURCHASES":
                case "COSTS__AND__PRICES.GLOBAL_PURCHASES":
                case "LOCAL_PURCHASES":
                case "COSTS__AND__PRICES.LOCAL_PURCHASES":
                    return GetResourceString("Feedstock Purchases");

                case "UTILITY_PURCHASES":
                case "COSTS__AND__PRICES.UTILITY_PURCHASES":
                    return GetResourceString("Utility Purchases");

                case "PRODUCT_SALES":
                case "COSTS__AND__PRICES.PRODUCT_SALES":
                case "PRODUCT_SALES_G":
                case "COSTS__AND__PRICES.PRODUCT_SALES_G":
                // Material transfers are labelled as product sales in this column header, while
                // GetSectionHeader gives them their own heading.
                case "MATERIAL_TRANSFERS":
                case "COSTS__AND__PRICES.MATERIAL_TRANSFERS":
                    return GetResourceString("Product Sales");

                case "UTILITY_SALES":
                case "COSTS__AND__PRICES.UTILITY_SALES":
                    return GetResourceString("Utility Sales");

                case "PLANT_CAPACITIES":
                    return GetResourceString("Plant Capacities");

                case "CAPACITY_UTILIZATION":
                    return GetResourceString("Capacity Utilization");

                case "PROCESS_CAPACITY_LIMIT":
                    return GetResourceString("Process Capacity Limit");

                case "MATERIALS_OUT_OF_BALANCE":
                    return GetResourceString("Materials Out Of Balance");

                case "ECONOMIC_SUMMARY_ANALYSIS":
                    return GetResourceString("Economic Summary Analysis");

                case "BLENDING_CAPACITY_SUMMARY":
                    return GetResourceString("Blending Capacity Summary");

                case "PLANT_PROCESS_LIMIT":
                    return GetResourceString("Plant Process Limit");
                case "GLOBAL_GROUP_PURCHASES":
                case "COSTS__AND__PRICES.GLOBAL_GROUP_PURCHASES":
                    return GetResourceString("Global Group Purchases");

                case "OPENING_INVENTORY":
                    return GetResourceString("Opening Inventory");

                case "CLOSING_INVENTORY":
                    return GetResourceString("Closing Inventory");

                case "TARGET_INVENTORY":
                    return GetResourceString("Target Inventory");

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps a section name to the DataTable name that PopulateTableData looks up in dataSet.
        /// Several sections share a table. All purchase variants read "PrPurchase" and both sales
        /// variants read "PrSale", with or without the "COSTS__AND__PRICES." prefix.
        /// </summary>
        public string GetTableName(string sectionName)
        {
            string retValue = string.Empty;

            CultureInfo invariantCulture = new System.Globalization.CultureInfo("en-US");

            switch (sectionName.ToLower(invariantCulture).ToUpper(invariantCulture))
            {
                case "FEEDSTOCK_PURCHASES": retValue = "PrPurchase"; break;
                case "UTILITY_PURCHASES": retValue = "PrUtilityPurchase"; break;
                case "PRODUCT_SALES": retValue = "PrSale"; break;
                case "UTILITY_SALES": retValue = "PrUtilitySale"; break;
                // Capacity utilization and plant capacities read the same table.
                case "CAPACITY_UTILIZATION": retValue = "PrCapacityLimit"; break;
                case "PROCESS_CAPACITY_LIMIT": retValue = "PrProcessCapacityLimit"; break;
                case "MATERIALS_OUT_OF_BALANCE": retValue = "PrMaterialBalance"; break;
                case "ECONOMIC_SUMMARY_ANALYSIS": retValue = "PrFixedCost"; break;
                case "BLENDING_CAPACITY_SUMMARY": retValue = "PrBlenderBlendQuantity"; break;

                // Global reports
                case "GLOBAL_PURCHASES": retValue = "PrPurchase"; break;
                case "LOCAL_PURCHASES": retValue = "PrPurchase"; break;
                case "PRODUCT_SALES_G": retValue = "PrSale"; break;
                case "MATERIAL_TRANSFERS": retValue = "PrTransfer"; break;

                case "PLANT_CAPACITIES": retValue = "PrCapacityLimit"; break;
                case "PLANT_PROCESS_LIMIT": retValue = "PrProcessCapacity"; break;
                case "GLOBAL_GROUP_PURCHASES": retValue = "PrGroupPurchase"; break;

                // Inventory tables have no "Pr" prefix. PopulateTableData also checks for names
                // ending in INVENTORY to skip day scaling.
                case "OPENING_INVENTORY": retValue = "Opening"; break;
                case "CLOSING_INVENTORY": retValue = "Closing"; break;
                case "TARGET_INVENTORY": retValue = "Target"; break;

                // Prefixed cost-and-price names map to the same tables as their bare names.
                case "COSTS__AND__PRICES.GLOBAL_PURCHASES": retValue = "PrPurchase"; break;
                case "COSTS__AND__PRICES.LOCAL_PURCHASES": retValue = "PrPurchase"; break;
                case "COSTS__AND__PRICES.PRODUCT_SALES_G": retValue = "PrSale"; break;
                case "COSTS__AND__PRICES.MATERIAL_TRANSFERS": retValue = "PrTransfer"; break;
                case "COSTS__AND__PRICES.GLOBAL_GROUP_PURCHASES": retValue = "PrGroupPurchase"; break;

                case "COSTS__AND__PRICES.FEEDSTOCK_PURCHASES": retValue = "PrPurchase"; break;
                case "COSTS__AND__PRICES.UTILITY_PURCHASES": retValue = "PrUtilityPurchase"; break;
                case "COSTS__AND__PRICES.PRODUCT_SALES": retValue = "PrSale"; break;
                case "COSTS__AND__PRICES.UTILITY_SALES": retValue = "PrUtilitySale"; break;

                // SOLUTION_STATUS maps to no table, so the result stays empty, as it does for an
                // unknown name.
                case "SOLUTION_STATUS": break;
            }

            return retValue;
        }

        /// <summary>
        /// Switch for the zero-activity filter. Set it before GetTableDataList runs, because
        /// PopulateTableData reads the field while adding rows.
        /// </summary>
        public bool IsZeroPSAllowedForSection
        {
            get { return isZeroPSAllowedForSection; }
            set { isZeroPSAllowedForSection = value; }
        }

        /// <summary>
        /// Picks the value column for cost-and-price sections. It must name a column of the
        /// section's DataTable, or DataRow.IsNull in PopulateTableData throws ArgumentException.
        /// </summary>
        public string CostPriceColumnName
        {
            get { return costPriceColumnName; }
            set { costPriceColumnName = value; }
        }

        //
        // PimsTableReportDataSrc overrides
        //

        public override Type GetDataSourceRefType(int index)
        {
            // Reports this instance's own runtime type for any index.
            return this.GetType();
        }

        public override int DataSourceRefCount
        {
            // This class declares zero data-source references.
            get { return 0; }
        }


        protected override string GetQueryString(string queryName)
        {
            // No query text is supplied for any query name.
            return string.Empty;
        }


        /// <summary>
        /// Builds the parameter list under the same lock as table building. It returns a list only
        /// when dataReader is an OleDataReader; the list holds one BigInt parameter "sid" set to
        /// solutionID. Otherwise it returns null. queryName is not consulted.
        /// </summary>
        protected override ArrayList GetParameters(string queryName)
        {
            lock (this)
            {
                ArrayList retValue = null;

                if (typeof(OleDataReader).IsInstanceOfType(dataReader))
                {
                    retValue = new ArrayList();

                    IDataParameter sid = new OleDbParameter("sid", OleDbType.BigInt);
                    // solutionID is read at call time, so it is whichever solution the
                    // table-building loops last selected.
                    sid.Value = solutionID;
                    retValue.Add(sid);
                }

                return retValue;
            }
        }

        /// <summary>
        /// Entry point per section. The lock admits one caller at a time, because header and data
        /// building change the shared solutionInfo, solutionID and CurrentSolutionIdx fields. The
        /// name test below is exact and case-sensitive, unlike the switch lookups above.
        /// </summary>
        public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
        {
            lock (this)
            {
                TableDataList retValue = null;

                // The bare "COSTS__AND__PRICES" section carries no data and only prints a banner
                // ahead of its subsections.
                if (sectionName.Equals("COSTS__AND__PRICES"))
                {
                    // dummy section
                    retValue = new TableDataList();

                    // The report makes the table, so the text report gets one with a column layout.
                    TableData tableData = pimsReport.CreateTableData(new FixPositionColumnSpec[] { new FixPositionColumnSpec(2, 33) });
                    retValue.AddExistedTable(tableData);
                    TableRow tableRow = tableData.AddRow();
                    // One-column table: the localized banner line, then a row of equals signs as
                    // an underline.
                    tableRow.AddCell(GetResourceString("Costs & Prices"), CellAlignment.AlignLeft);
                    tableRow = tableData.AddRow();
                    tableRow.AddCell("====================", CellAlignment.AlignLeft);
                }
                else
                {
                    // Order matters. PopulateTableData takes table 0 from the list the header step
                    // created and appends data rows below the heading row.
                    retValue = CreateSectionHeader(pimsReport, sectionName);
                    PopulateTableData(pimsReport, sectionName, ref retValue);
                }

                return retValue;
            }
        }


        /// <summary>
        /// Creates a one-table list for a section and adds its heading row. The first two columns
        /// are tag and description. For non-Excel reports, and for SOLUTION_STATUS in Excel, one
        /// more heading cell is added per period and solution case. Excel also gets spacer cells
        /// and an underline row; other reports get a title and a table-of-contents anchor.
        /// </summary>
        public virtual TableDataList CreateSectionHeader(IPimsTableReport pimsReport, string sectionName)
        {
            TableDataList retValue = new TableDataList();
            bool isExcelReport = false;
            // Report kind is decided by concrete type. A report that is neither
            // CCSimpleExcelReport nor CCSimpleTextReport takes the non-Excel, single-line path.
            if (pimsReport is CCSimpleExcelReport)
                isExcelReport = true;

            bool isTextReport = false;
            if (pimsReport is CCSimpleTextReport)
                isTextReport = true;

            int[][] SolutionCaseIds = solutionInfo.GetSolutionCaseIds();

            //
            // Gather cell texts of section header
            //

            List<string> cellTexts = new List<string>();
            // Second heading line, filled only for text reports.
            List<string> cellTexts2 = new List<string>();

            // Excel uses the upper-cased section heading. Other reports use the column label, e.g.
            // "Feedstock Purchases" for LOCAL_PURCHASES.
            string firstCol = GetSectionHeader(sectionName).ToUpper();
            if (!isExcelReport)
                firstCol = GetColumnHeader(sectionName);

            // Text reports print a second heading line, and these two blanks sit under the tag and
            // description columns.
            if (isTextReport)
            {
                cellTexts2.Add(string.Empty);
                cellTexts2.Add(string.Empty);
            }

            // The label fills both the tag and description heading cells.
            cellTexts.Add(firstCol);
            cellTexts.Add(firstCol);

            List<CellAlignment> cellAligns = new List<CellAlignment>();
            cellAligns.Add(CellAlignment.AlignLeft);
            cellAligns.Add(CellAlignment.AlignLeft);

            // Excel headings for data sections stop at the two label cells; only SOLUTION_STATUS
            // lists case columns there.
            if (!isExcelReport || sectionName.Equals("SOLUTION_STATUS", StringComparison.CurrentCultureIgnoreCase))
            {
                // Columns run period first, then solution, then case. With two periods and cases A
                // and B the order is P0-A, P0-B, P1-A, P1-B; PopulateTableData walks the same
                // order.
                for (int pid = 0; pid < solutionInfo.NumberOfPeriods; pid++)
                {
                    SolutionCaseIds = solutionInfo.GetSolutionCaseIds();

                    int sc1 = 0;

                    foreach (PimsSolutionInfo psi in solutionInfoList)
                    {
                        sc1 += 1;
                        // Moves the shared solutionInfo and solutionID to each entry in turn,
                        // leaving them on the last solution when the loop ends. PopulateTableData
                        // resets them to the first.
                        solutionInfo = psi;
                        solutionID = solutionInfo.SolutionID;
                        SolutionCaseIds = solutionInfo.GetSolnCaseIds();

                        for (int sc = 0; sc < SolutionCaseIds.Length; sc++)
                        {
                            string cellText = string.Empty;
                            string cellText2 = string.Empty;
                            // Index 1 of each pair is printed as the solution number and index 0
                            // as the case number, matching the SolutionID and CaseID filters in
                            // the data queries. For solution 5, case 2 this prints the Solution
                            // and Case resource words with 5 and 2.
                            string solnCaseText = string.Format("{0} {1} - {2} {3}",
                                Strings.Solution, SolutionCaseIds[sc][1],
                                Strings.Case, SolutionCaseIds[sc][0]);

                            // Text reports split the heading: "Soln 5" on the top line and the
                            // Case word with 2 on the second line.
                            if (isTextReport)
                            {
                                cellText2 = string.Format("Soln {0}", SolutionCaseIds[sc][1]);
                                solnCaseText = string.Format("{0} {1}", Strings.Case, SolutionCaseIds[sc][0]);
                            }

                            // In a periodic solution, a case with no period tag for this period
                            // gets no column, matching the skip in the data loops. Otherwise the
                            // period description is prefixed, as in "<description> - Solution 5 -
                            // Case 2".
                            if (solutionInfo.IsPeriodic(solutionID))
                            {
                                if (!string.IsNullOrEmpty(solutionInfo.PeriodTag(SolutionCaseIds[sc][1], SolutionCaseIds[sc][0], pid)))
                                {
                                    string tagDesc = solutionInfo.PeriodDescription(SolutionCaseIds[sc][1], SolutionCaseIds[sc][0], pid);

                                    cellText = tagDesc + " - " + solnCaseText;
                                    if (isTextReport)
                                    {
                                        cellTexts.Add(cellText2);
                                        cellTexts2.Add(cellText);
                                    }
                                    else
                                    {
                                        cellTexts.Add(cellText);
                                    }
                                }
                            }
                            else//non-periodic
                            {
                                if (isTextReport)
                                {
                                    cellTexts.Add(cellText2);
                                    cellTexts2.Add(solnCaseText);
                                }
                                else
                                {
                                    cellTexts.Add(solnCaseText);
                                }
                            }

                            cellAligns.Add(CellAlignment.AlignRight);
                        }
                    }
                }
            }

            // One position per heading cell. The tag column gets (2, 4) and the description (7,
            // 33); 33 is the length to which PopulateTableData cuts text-report descriptions.
            // Value columns get 45 plus 17 per column with 20 as the second argument, so the
            // third, fourth and fifth columns get 45, 62 and 79.
            FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[cellTexts.Count];
            columnSpecs[0] = new FixPositionColumnSpec(2, 4);
            columnSpecs[1] = new FixPositionColumnSpec(7, 33);

            int startCase = 45;

            for (int i = 0; i < cellTexts.Count - 2; i++)
            {
                columnSpecs[2 + i] = new FixPositionColumnSpec(startCase + i * 17, 20);
            }

            // The report creates the table, so each report type gets a table bound to these column
            // positions.
            TableData tableData = pimsReport.CreateTableData(columnSpecs);

            retValue.AddExistedTable(tableData);
            TableRow tableRow = tableData.AddRow();

            // Marks the row as a heading row before the heading cells go in.
            tableRow.AsHead = true;
            if (isTextReport)
            {
                // Both arrays have the same length. Each starts with two items, and every
                // text-report addition in the loop adds to both lists.
                tableRow.AddHeads(cellTexts.ToArray(), cellTexts2.ToArray(), cellAligns.ToArray(), false);
            }
            else
            {
                tableRow.AddHeads(cellTexts, cellAligns, false);
            }

            // Excel spacer heading cells: one always, one more for MultiPlant or MultiPeriodPlant
            // models, then a standard underline row.
            if (isExcelReport)
            {
                tableRow.AddCell(1);
                // Uses the current solutionID; after the case loop above, that is the last
                // solution in solutionInfoList.
                ModelType modelType = solutionInfo.GetModelType(solutionID);
                if (modelType == ModelType.MultiPlant || modelType == ModelType.MultiPeriodPlant)
                    tableRow.AddCell(1);

                tableRow = tableData.AddRow();
                TableCell tableCellText = Util.StdUnderlineCell(tableRow);
            }

            // Any section name containing "COST", ignoring case, counts as a cost-and-price
            // section. That adds the suffix below and switches the value column in
            // PopulateTableData.
            bool IsCostPriceSectionName = sectionName.ToUpper().IndexOf("COST") >= 0;

            string headerText = GetSectionHeader(sectionName).ToUpper();

            // The economic summary heading gets a unit suffix: total dollars when comparing period
            // totals, dollars per day otherwise.
            if (sectionName.Equals("ECONOMIC_SUMMARY_ANALYSIS", StringComparison.CurrentCultureIgnoreCase))
            {
                if (solutionInfo.CaseComparisonType == CaseComparisonType.PeriodTotals)
                    headerText = GetSectionHeader(sectionName) + " - " + GetResourceString("TotalDollars");
                else
                    headerText = GetSectionHeader(sectionName) + " - " + GetResourceString("Dollar Per Day");
            }

            // For "COSTS__AND__PRICES.UTILITY_SALES" this gives "UTILITY SALES", a colon and the
            // localized Costs & Prices text, which the title then upper-cases.
            if (IsCostPriceSectionName)
                headerText = headerText + ":" + GetResourceString("Costs & Prices");

            if (!isExcelReport)
            {
                tableData.Title = headerText.ToUpper();
            }

            if (!isExcelReport)
            {
                // The table-of-contents entry uses the heading as both anchor and text, with the
                // same cost-and-price suffix, plus the report's current page.
                TocItem tocItem = new TocItem();
                tocItem.AnchorName = GetSectionHeader(sectionName);
                tocItem.TextName = GetSectionHeader(sectionName);

                if (IsCostPriceSectionName)
                {
                    tocItem.AnchorName = tocItem.TextName =
                        GetSectionHeader(sectionName) + ":" + GetResourceString("Costs & Prices");
                }
                // Non-Excel reports must implement IPagingReport, or this cast throws
                // InvalidCastException.
                tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                tableData.Anchor = tocItem;
            }
            return retValue;
        }

        /// <summary>
        /// Fills table 0 from the DataTable that GetTableName names. It adds one row per distinct
        /// Tag: the tag, the description, then one value cell per visible period and solution case
        /// in the header's column order. Returns early when GetTable(0) gives null.
        /// </summary>
        public virtual void PopulateTableData(IPimsTableReport pimsReport,
                                              string sectionName,
                                              ref TableDataList tableDataList)
        {
            TableData tableData = tableDataList.GetTable(0);
            if (tableData == null)
                return;

            // Resets the shared fields to the first solution, since CreateSectionHeader may have
            // left them on the last.
            solutionInfo = solutionInfoList[0];
            SolutionID = solutionInfo.SolutionID;

            bool IsCostPriceSectionName = sectionName.ToUpper().IndexOf("COST") >= 0;
            Int32 reportModelID = pimsReport.ModelID;
            // Uses the report's model ID if it belongs to this solution, and the solution's global
            // model ID otherwise. The result selects the ZeroPSSectionOn setting and drives the
            // IsGlobal spacer check.
            bool isModelID = solutionInfo.IsModelID(solutionID, reportModelID);
            Int32 globalModelID;
            if (!isModelID)
                globalModelID = solutionInfo.GetGlobalModelID(solutionID);
            else
                globalModelID = reportModelID;

            // A value above zero turns on the zero-activity filter, but only together with
            // isZeroPSAllowedForSection.
            int iSetting = solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");

            // Periodicity is taken once from the first solution and applied to every solution in
            // the walk below.
            bool isPeriodic = solutionInfo.IsPeriodic(solutionID);

            bool isExcelReport = false;
            if (pimsReport is CCSimpleExcelReport)
                isExcelReport = true;

            bool isTextReport = false;
            if (pimsReport is CCSimpleTextReport)
                isTextReport = true;

            Int32[][] SolutionCaseIds = solutionInfo.GetSolutionCaseIds();

            //
            // create number formats
            //

            NumberFormatInfo numberFormat4D = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            numberFormat4D.NumberDecimalDigits = 3;

            NumberFormatInfo numberFormatAct = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
            numberFormatAct.NumberDecimalDigits = 3;

            //
            // now actually populate the tables
            //
            TableRow tableRow;
            TableCell tableCell;

            String activityColName = ActivityColumnName;
            // Cost sections read values from the cost column ("Cost" by default) instead of
            // Activity.
            if (IsCostPriceSectionName)
                activityColName = costPriceColumnName;

            List<string> curTagList = new List<string>();

            // Total value columns per period across all solutions. The walk below relies on this
            // equalling the sum of each solution's GetSolnCaseIds() length, so CurrentSolutionIdx
            // stays within solutionInfoList.
            int allSolutionCaseCount = 0;

            foreach (PimsSolutionInfo psi in solutionInfoList)
                allSolutionCaseCount += psi.SolutionCaseIds.Length;

            // DataTableCollection's string indexer returns null for a missing name, so a missing
            // table leaves only the heading row.
            DataTable vDataTable = dataSet.Tables[GetTableName(sectionName)];
            if (vDataTable != null)
            {
                // Case-sensitive comparison makes the Tag filters in Select treat tags that differ
                // only in letter case as different tags.
                vDataTable.CaseSensitive = true;
                foreach (DataRow dataRow in vDataTable.Rows)
                {
                    // The first row seen for a tag supplies the description. Later rows with the
                    // same tag only feed the value lookups.
                    string curTag = dataRow["Tag"].ToString();

                    // don't repeat headers
                    if (!curTagList.Contains(curTag))
                    {
                        curTagList.Add(curTag);

                        // With the flag set and ZeroPSSectionOn above zero, a tag is skipped when
                        // no row with that tag, in any solution, case or period, has Activity
                        // beyond ±1e-6.
                        if (isZeroPSAllowedForSection && iSetting > 0)
                        {
                            StringBuilder queryStrBuilder1 =
                                new StringBuilder("(Tag = '" + ReplaceQuotes(curTag) + "')");

                            queryStrBuilder1.Append(" AND ((Activity > 1e-6) OR (Activity < -1e-6))");


                            DataRow[] dataRows = vDataTable.Select(queryStrBuilder1.ToString());

                            if (dataRows.Length == 0)
                                continue;
                        }

                        tableRow = tableData.AddRow();

                        // Tag cell, then description cell, both bold and left-aligned.
                        tableCell = tableRow.AddCell();
                        tableCell.Bold = true;
                        tableCell.Align = CellAlignment.AlignLeft;
                        tableCell.Text = curTag;


                        tableCell = tableRow.AddCell();
                        tableCell.Bold = true;
                        tableCell.Align = CellAlignment.AlignLeft;

                        string description = dataRow.IsNull("Description") ? "" : dataRow["Description"].ToString();

                        // Text reports cut the description to 33 characters, so a 40-character
                        // description keeps its first 33.
                        if (isTextReport)
                            description = description.Substring(0, description.Length >= 33 ? 33 : description.Length);

                        tableCell.Text = description;

                        if (isExcelReport)
                        {
                            // In Excel, an empty spacer cell follows the description when IsGlobal
                            // holds for the chosen model.
                            if (solutionInfo.IsGlobal(solutionID, globalModelID))
                                tableRow.AddCell();
                        }

                        for (int period = 0; period < solutionInfo.NumberOfPeriods; period++)
                        {
                            // Each period restarts the walk at the first solution. c1 is the case
                            // index within the current solution, and when it reaches that
                            // solution's case count the walk moves to the next solution. With
                            // solutions of 2 and 1 cases, sc 0 and 1 use solution 0 cases 0 and 1,
                            // then sc 2 switches to solution 1 case 0.
                            CurrentSolutionIdx = 0;
                            int c1 = 0;
                            solutionInfo = solutionInfoList[CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            SolutionCaseIds = solutionInfo.GetSolnCaseIds();

                            for (int sc = 0; sc < allSolutionCaseCount; sc++)
                            {
                                if (c1 >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                                {
                                    c1 = 0;
                                    solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                                    solutionID = solutionInfo.SolutionID;
                                    SolutionCaseIds = solutionInfo.GetSolnCaseIds();
                                }

                                // A case with no tag for this period gets no cell, matching the
                                // header that left out its column; c1 still advances.
                                if (isPeriodic)
                                {
                                    string periodTag = solutionInfo.PeriodTag(SolutionCaseIds[c1][1], SolutionCaseIds[c1][0], period);
                                    if (string.IsNullOrEmpty(periodTag))
                                    {
                                        c1++;
                                        continue;
                                    }
                                }

                                double val = 0;

                                // The cell is created before the lookup. A missing row, a null
                                // value or a failed parse therefore leaves an empty right-aligned
                                // cell, and later columns stay aligned.
                                tableCell = tableRow.AddCell();
                                tableCell.Align = CellAlignment.AlignRight;
                                tableCell.DecimalPoint = numberFormat4D.NumberDecimalDigits;
                                tableCell.Text = string.Empty;

                                // Builds a DataTable.Select filter with the tag quote-escaped. For
                                // tag ABC, solution 5, case 2 and PeriodID 7, it keeps rows with
                                // those Tag, SolutionID, CaseID and PeriodID values; the period
                                // index is converted through PeriodID.
                                StringBuilder queryStrBuilder =
                                    new StringBuilder("(Tag = '" + ReplaceQuotes(curTag) + "') ");

                                queryStrBuilder.Append(string.Format(" AND (SolutionID = {0}) ", SolutionCaseIds[c1][1]));
                                queryStrBuilder.Append(string.Format(" AND (CaseID     = {0}) ", SolutionCaseIds[c1][0]));
                                queryStrBuilder.Append(string.Format(" AND (PeriodID   = {0})", solutionInfo.PeriodID(SolutionCaseIds[c1][1], SolutionCaseIds[c1][0], period)));

                                DataRow[] dataRows = vDataTable.Select(queryStrBuilder.ToString());
                                // Only the first matching row is used.
                                if (dataRows.Length != 0 && !dataRows[0].IsNull(activityColName))
                                {
                                    string text = dataRows[0][activityColName].ToString();

                                    // Default ToString and Double.TryParse both use the current
                                    // culture, so a numeric value round-trips; non-numeric text
                                    // leaves the cell empty.
                                    if (Double.TryParse(text, out val))
                                    {
                                        // if periodic, check report getting the correct unit
                                        if (isPeriodic && solutionInfo.CaseComparisonType == CaseComparisonType.PeriodTotals
                                            && !IsCostPriceSectionName && !sectionName.EndsWith("INVENTORY", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            // For period totals, a per-day value becomes a total
                                            // by multiplying by the period's days, except in
                                            // cost-and-price and inventory sections. A zero or
                                            // negative day count counts as 1. For example, 12.5
                                            // over 30 days gives 375.
                                            double dayNum = solutionInfo.PeriodDays(SolutionCaseIds[c1][1], SolutionCaseIds[c1][0], period);
                                            if (dayNum <= 0) dayNum = 1;

                                            val = val * dayNum;
                                        }

                                        // Excel gets the numeric value. Other reports get text
                                        // with grouping and three decimals from the cloned format,
                                        // so 1234.5 shows as 1,234.500 under a comma-and-point
                                        // format.
                                        if (isExcelReport)
                                        {
                                            tableCell.Value = val;
                                        }
                                        else
                                        {
                                            tableCell.Text = val.ToString("N", numberFormat4D);
                                        }
                                    }
                                }

                                c1++;
                            }
                        }
                        // end for periods loop
                    }
                }
            }
            //end data rows loop
        }

        /// <summary>
        /// For MultiPlant or MultiPeriodPlant models, puts an empty cell into each row that has
        /// cells, passing position 2, or 1 when the row has a single cell. For other models only
        /// the first row gets an empty cell at position 1. The model type comes from the current
        /// solutionID, which earlier calls set.
        /// </summary>
        public virtual void AdjustTableListForExcel(TableDataList tableDataList)
        {
            TableData tableData = tableDataList.GetTable(0);

            ModelType modelType = solutionInfo.GetModelType(solutionID);

            if (modelType == ModelType.MultiPlant || modelType == ModelType.MultiPeriodPlant)
            {
                for (int rowIdx = 0; rowIdx < tableData.Rows.Count; rowIdx++)
                {
                    TableRow row = tableData.GetRow(rowIdx);
                    if (row != null && row.Cells.Count >= 1)
                    {
                        int insertCellIdx = 1;
                        if (row.Cells.Count >= 2)
                            insertCellIdx = 2;

                        TableCell tableCell = row.AddCell(insertCellIdx);

                        tableCell.Text = "";
                    }
                }

                return;
            }


            TableRow tableRow = tableData.GetRow(0);

            TableCell tableCell2 = tableRow.AddCell(1);

            tableCell2.Text = "";
        }

        /// <summary>
        /// Appends a row with two bold left-aligned cells for tag and description and leaves their
        /// text to the caller.
        /// </summary>
        private TableRow GenericRow(ref TableData tableData)
        {
            TableRow tableRow = tableData.AddRow();

            TableCell tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;

            tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;

            return tableRow;
        }

        /// <summary>
        /// Appends a label row plus empty value cells sized for the current solution only.
        /// </summary>
        public void AddEmptyRow(ref TableData tableData)
        {
            TableRow tableRow = GenericRow(ref tableData);
            AddEmptyDataCells(ref tableRow);
        }

        /// <summary>
        /// Like AddEmptyRow, but sizes the value cells for every solution and returns how many were
        /// added.
        /// </summary>
        public int AddEmptyRowTo(ref TableData tableData)
        {
            TableRow tableRow = GenericRow(ref tableData);
            return AddEmptyDataCellsTo(ref tableRow);
        }

        /// <summary>
        /// Adds one empty cell per period and case of the current solutionInfo. When the current
        /// solution is periodic, it skips cases without a period tag, as the header does. Cases of
        /// other entries in solutionInfoList are not counted.
        /// </summary>
        public void AddEmptyDataCells(ref TableRow tableRow)
        {
            int[][] SolutionCaseIds = solutionInfo.GetSolutionCaseIds();
            for (int period = 0; period < solutionInfo.NumberOfPeriods; period++)
            {
                for (int ndx = 0; ndx < SolutionCaseIds.Length; ndx++)
                {
                    string periodTag = solutionInfo.PeriodTag(SolutionCaseIds[ndx][1], SolutionCaseIds[ndx][0], period);
                    if (!solutionInfo.IsPeriodic(solutionID) || !string.IsNullOrEmpty(periodTag))
                        tableRow.AddCell();
                }
            }
        }

        /// <summary>
        /// Adds one empty cell for each case of each solution in each period, using the first
        /// solution's period count and no period-tag skipping. Solutions with 2 and 1 cases over 3
        /// periods give 9 cells, and 9 is returned.
        /// </summary>
        public int AddEmptyDataCellsTo(ref TableRow tableRow)
        {
            int allSolutionCaseCount = 0;

            foreach (PimsSolutionInfo psi in solutionInfoList)
                allSolutionCaseCount += psi.SolutionCaseIds.Length;

            int numOfCell = allSolutionCaseCount * solutionInfoList[0].NumberOfPeriods;

            for (int i = 0; i < numOfCell; i++)
            {
                tableRow.AddCell();
            }

            return numOfCell;
        }

        /// <summary>
        /// Appends one bold left-aligned cell with no text.
        /// </summary>
        public void AddBlankCell(ref TableRow tableRow)
        {
            TableCell tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
        }

        /// <summary>
        /// Appends a row labelled rowText with one cell per activity entry, in order. The label
        /// goes in the second cell, or the third in Excel, after empty leading cells. A NaN entry
        /// leaves its cell blank with default alignment. Other values become numbers in Excel and
        /// formatted text elsewhere.
        /// </summary>
        public void AddActivityRow(ref TableData tableData, double[] activity, string rowText,
            bool isExcelReport, NumberFormatInfo numberFormatAct)
        {
            TableRow tableRow = tableData.AddRow();
            // augmentation column for Excel
            TableCell tableCell = tableRow.AddCell();
            if (isExcelReport)
                tableCell = tableRow.AddCell();

            tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = rowText;

            for (int ndx = 0; ndx < activity.Length; ndx++)
            {
                tableCell = tableRow.AddCell();
                if (!double.IsNaN(activity[ndx]))
                {
                    tableCell.Align = CellAlignment.AlignRight;
                    tableCell.DecimalPoint = numberFormatAct.NumberDecimalDigits;
                    if (isExcelReport)
                        tableCell.Value = activity[ndx];
                    else
                        tableCell.Text = activity[ndx].ToString("N", numberFormatAct);
                }
            }
        }


        /// <summary>
        /// Appends one row for a capacity tag, reading Activity from dTable for each period and
        /// solution case in header order. A reportFlag of -1 gives a row with no tag and empty
        /// cells for all solutions. Otherwise the row is removed again when no matched row has a
        /// ReportFlag other than "0", which includes the case where no row matched at all. It moves
        /// the same shared fields as PopulateTableData.
        /// </summary>
        protected void AddCapacityRow(string curTag, string description,
            int reportFlag, string localModelName, 
            ref DataTable dTable, ref TableData tableData, ref IPimsTableReport pimsReport, 
            ref NumberFormatInfo numberFormatAct, int allSolutionCaseCount)
        {
            Int32[][] SolutionCaseIds = solutionInfo.GetSolutionCaseIds();
            Int32 reportModelID = pimsReport.ModelID;
            bool isModelID = solutionInfo.IsModelID(solutionID, reportModelID);
            Int32 globalModelID;
            if (!isModelID)
                globalModelID = solutionInfo.GetGlobalModelID(solutionID);
            else
                globalModelID = reportModelID;

            bool isPeriodic = solutionInfo.IsPeriodic(solutionID);

            bool isExcelReport = false;
            if (pimsReport is CCSimpleExcelReport)
                isExcelReport = true;

            string activityColName = ActivityColumnName;

            TableRow tableRow = tableData.AddRow();
            TableCell tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = string.Empty;

            if (reportFlag != -1)
                tableCell.Text = curTag;

            tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = description;

            // Multi-plant models in Excel get a spacer cell after the description when IsGlobal
            // holds for the chosen model.
            if (ModelType.MultiPeriodPlant == solutionInfo.GetModelType(solutionID) ||
                ModelType.MultiPlant == solutionInfo.GetModelType(solutionID))
            {
                if (isExcelReport)
                {
                    if (solutionInfo.IsGlobal(solutionID, globalModelID))
                        tableRow.AddCell();
                }
            }

            if (reportFlag != -1)
            {
                bool allReportFlagZero = true;

                for (int period = 0; period < solutionInfo.NumberOfPeriods; period++)
                {
                    // Same walk as in PopulateTableData: restart at the first solution each
                    // period, and move to the next solution once c1 passes the current solution's
                    // case count.
                    CurrentSolutionIdx = 0;
                    int c1 = 0;
                    solutionInfo = solutionInfoList[CurrentSolutionIdx];
                    solutionID = solutionInfo.SolutionID;
                    SolutionCaseIds = solutionInfo.GetSolnCaseIds();

                    for (int sc = 0; sc < allSolutionCaseCount; sc++)
                    {
                        if (c1 >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                        {
                            c1 = 0;
                            solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            SolutionCaseIds = solutionInfo.GetSolnCaseIds();
                        }

                        if (isPeriodic)
                        {
                            string periodTag = solutionInfo.PeriodTag(SolutionCaseIds[c1][1], SolutionCaseIds[c1][0], period);
                            if (string.IsNullOrEmpty(periodTag))
                            {
                                c1++;
                                continue;
                            }
                        }

                        double val = 0;

                        tableCell = tableRow.AddCell();
                        tableCell.Align = CellAlignment.AlignRight;
                        tableCell.DecimalPoint = numberFormatAct.NumberDecimalDigits;
                        tableCell.Text = string.Empty;


                        // Add table query in filter 
                        StringBuilder queryStrBuilder =
                            new StringBuilder("(Tag = '" + ReplaceQuotes(curTag) + "')");

                        queryStrBuilder.Append(string.Format (" AND (CaseID    = {0})", 
                            SolutionCaseIds[c1][0]));
                        queryStrBuilder.Append(string.Format(" AND SolutionID = {0}", 
                            SolutionCaseIds[c1][1]));

                        // For multi-plant models the filter also requires ModelName to equal
                        // localModelName, with null treated as an empty name.
                        if (ModelType.MultiPeriodPlant == solutionInfo.GetModelType(solutionID) ||
                            ModelType.MultiPlant == solutionInfo.GetModelType(solutionID))
                        {
                            queryStrBuilder.Append(" AND (ModelName   = '" + ReplaceQuotes(localModelName ?? string.Empty) + "')");
                        }
                        queryStrBuilder.Append(string.Format(" AND (PeriodID  = {0})", 
                            solutionInfo.PeriodID(SolutionCaseIds[c1][1], SolutionCaseIds[c1][0], period)));

                        DataRow[] dataRows = dTable.Select(queryStrBuilder.ToString());
                        if (dataRows.Length != 0)
                        {
                            // ReportFlag = 0 means it's an automatically created row.  
                            // We don't want to report these, so we ignore them.

                            if (dataRows[0].IsNull("ReportFlag") || !dataRows[0]["ReportFlag"].ToString().Equals("0"))
                            {
                                // One reported match in any column keeps the whole row.
                                allReportFlagZero = false;


                                if (!dataRows[0].IsNull(activityColName))
                                {
                                    string text = dataRows[0][activityColName].ToString();

                                    if (Double.TryParse(text, out val))
                                    {
                                        // if periodic, check report getting the correct unit
                                        if (isPeriodic && solutionInfo.CaseComparisonType == CaseComparisonType.PeriodTotals)
                                        {
                                            double dayNum =
                                                solutionInfo.PeriodDays(SolutionCaseIds[c1][1],
                                                SolutionCaseIds[c1][0],
                                                period);
                                            if (dayNum <= 0) dayNum = 1;

                                            val = val * dayNum;
                                        }

                                        if (isExcelReport)
                                        {
                                            tableCell.Value = val;
                                        }
                                        else
                                        {
                                            tableCell.Text = val.ToString("N", numberFormatAct);
                                        }
                                    }
                                }
                            }
                        }

                        c1++;
                    }
                }

                // RemoveRow gets the last index, which is the row this method appended above.
                if (allReportFlagZero)
                {
                    int rowCount = tableData.Rows.Count;
                    tableData.RemoveRow(rowCount - 1);
                }

            }
            else
                AddEmptyDataCellsTo(ref tableRow);
        }


        /// <summary>
        /// Works like AddCapacityRow for process limit rows, with an optional quality tag. In
        /// multi-plant models the label reads "&lt;quality&gt; in &lt;tag&gt;", and the filter
        /// matches QualityTag, or requires a null QualityID when no quality tag is given. Values
        /// are not scaled by period days.
        /// </summary>
        protected void AddProcessLimitRow(string curTag, string qualityTag, string description,
            int reportFlag, string localModelName,
            ref DataTable dTable, ref TableData tableData, ref IPimsTableReport pimsReport,
            ref NumberFormatInfo numberFormatAct, int allSolutionCaseCount)
        {
            Int32[][] SolutionCaseIds = solutionInfo.GetSolutionCaseIds();
            Int32 reportModelID = pimsReport.ModelID;
            bool isModelID = solutionInfo.IsModelID(solutionID, reportModelID);
            Int32 globalModelID;
            if (!isModelID)
                globalModelID = solutionInfo.GetGlobalModelID(solutionID);
            else
                globalModelID = reportModelID;

            bool isPeriodic = solutionInfo.IsPeriodic(solutionID);

            bool isExcelReport = false;
            if (pimsReport is CCSimpleExcelReport)
                isExcelReport = true;

            string activityColName = ActivityColumnName;

            TableRow tableRow = tableData.AddRow();
            TableCell tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = string.Empty;

            if (reportFlag != -1)
            {
                // A null tag shows as empty text here. When reportFlag is not -1, curTag must
                // still be non-null, because ReplaceQuotes calls Replace on it below.
                tableCell.Text = string.IsNullOrEmpty(curTag) ? "" : curTag;

                if (ModelType.MultiPeriodPlant == solutionInfo.GetModelType(solutionID) ||
                    ModelType.MultiPlant == solutionInfo.GetModelType(solutionID))
                {
                    if(!string.IsNullOrEmpty(qualityTag))
                        tableCell.Text = qualityTag + " in " + curTag;
                }
            }

            tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = description;

            if (ModelType.MultiPeriodPlant == solutionInfo.GetModelType(solutionID) ||
                ModelType.MultiPlant == solutionInfo.GetModelType(solutionID))
            {
                if (isExcelReport)
                {
                    if (solutionInfo.IsGlobal(solutionID, globalModelID))
                        tableRow.AddCell();
                }
            }

            if (reportFlag != -1)
            {
                bool allReportFlagZero = true;

                for (int period = 0; period < solutionInfo.NumberOfPeriods; period++)
                {
                    CurrentSolutionIdx = 0;
                    int c1 = 0;
                    solutionInfo = solutionInfoList[CurrentSolutionIdx];
                    solutionID = solutionInfo.SolutionID;
                    SolutionCaseIds = solutionInfo.GetSolnCaseIds();

                    for (int sc = 0; sc < allSolutionCaseCount; sc++)
                    {
                        if (c1 >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                        {
                            c1 = 0;
                            solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                            solutionID = solutionInfo.SolutionID;
                            SolutionCaseIds = solutionInfo.GetSolnCaseIds();
                        }

                        if (isPeriodic)
                        {
                            string periodTag = solutionInfo.PeriodTag(SolutionCaseIds[c1][1], SolutionCaseIds[c1][0], period);
                            if (string.IsNullOrEmpty(periodTag))
                            {
                                c1++;
                                continue;
                            }
                        }

                        double val = 0;

                        tableCell = tableRow.AddCell();
                        tableCell.Align = CellAlignment.AlignRight;
                        tableCell.DecimalPoint = numberFormatAct.NumberDecimalDigits;
                        tableCell.Text = string.Empty;


                        // Add table query in filter 
                        StringBuilder queryStrBuilder =
                            new StringBuilder("(Tag = '" + ReplaceQuotes(curTag) + "')");

                        queryStrBuilder.Append(string.Format(" AND SolutionID = {0}",
                            SolutionCaseIds[c1][1]));
                        queryStrBuilder.Append(string.Format(" AND (CaseID = {0})",
                            SolutionCaseIds[c1][0]));

                        if (ModelType.MultiPeriodPlant == solutionInfo.GetModelType(solutionID) ||
                            ModelType.MultiPlant == solutionInfo.GetModelType(solutionID))
                        {
                                queryStrBuilder.Append(" AND (ModelName = '" + ReplaceQuotes(localModelName ?? string.Empty) + "')");
                        }
                        queryStrBuilder.Append(string.Format(" AND (PeriodID = {0})",
                            solutionInfo.PeriodID(SolutionCaseIds[c1][1], SolutionCaseIds[c1][0], period)));

                        // Without a quality tag, only rows with a null QualityID match, so rows
                        // for specific qualities are left out.
                        if (ModelType.MultiPeriodPlant == solutionInfo.GetModelType(solutionID) ||
                            ModelType.MultiPlant == solutionInfo.GetModelType(solutionID))
                        {
                            if(string.IsNullOrEmpty(qualityTag))
                                queryStrBuilder.Append(" AND QualityID IS NULL");
                            else
                                queryStrBuilder.Append(" AND (QualityTag = '" + ReplaceQuotes(qualityTag) + "')");
                        }

                        DataRow[] dataRows = dTable.Select(queryStrBuilder.ToString());
                        if (dataRows.Length != 0)
                        {
                            // ReportFlag = 0 means it's an automatically created row.  
                            // We don't want to report these, so we ignore them.
                            if (dataRows[0].IsNull("ReportFlag") || !dataRows[0]["ReportFlag"].ToString().Equals("0"))
                            {
                                allReportFlagZero = false;

                                if (!dataRows[0].IsNull(activityColName))
                                {
                                    string text = dataRows[0][activityColName].ToString();

                                    if (Double.TryParse(text, out val))
                                    {
                                        if (isExcelReport)
                                        {
                                            tableCell.Value = val;
                                        }
                                        else
                                        {
                                            tableCell.Text = val.ToString("N", numberFormatAct);
                                        }
                                    }
                                }
                            }
                        }

                        c1++;
                    }
                }

                // Removes the row just appended when nothing reportable was found.
                if (allReportFlagZero)
                {
                    int rowCount = tableData.Rows.Count;
                    tableData.RemoveRow(rowCount - 1);
                }

            }
            else
                AddEmptyDataCellsTo(ref tableRow);
        }


        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted DataTable.Select literal;
        /// A'B becomes A''B. A null argument throws NullReferenceException.
        /// </summary>
        private static string ReplaceQuotes(string str)
        {
            return str.Replace("'", "''");
        }
    }
}
