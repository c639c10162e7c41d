/*
 * Builds the utility disposition map and the stream disposition summary tables of a PIMS report
 * from data held by other data sources stored in dataSrcRefList. Callers first supply the
 * referenced sources through SetDataSourceRef and then call DoQuery, which runs fixed queries on
 * those sources. GetTableDataList then picks the text or Excel map builder from the report's
 * runtime type and the section name. The map builders read keyed hashtables from the referenced
 * sources, split the submodel columns into tables of fixed width, and emit utility rows plus
 * Purchase/Sales and Loss rows for each period in periodIDs. Every public method locks on the
 * instance, so calls on one instance run one at a time.
 */
namespace PimsReporting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Resources;
    using PimsReporting;

    /// <summary>
    /// Report data source with no query text of its own, because GetQueryString yields null. It
    /// builds its tables from a process submodel source and a utility purchase/sale source, and
    /// GetDataSourceRefType fixes which slot of dataSrcRefList holds each.
    /// </summary>
    public class UtilityDispositionDataSrc : PimsTableReportDataSrc
    {
        #region date members

        /// <summary>
        /// Period IDs of the solution case in period-index order, filled once by the constructor.
        /// Each table builder loops over them and passes the matching index to PeriodDescription
        /// when it builds titles.
        /// </summary>
        protected int[] periodIDs;

        /// <summary>
        /// Slots for the referenced data sources, indexed as GetDataSourceRefType describes. The
        /// map builders cast slot 0 and slot 1 straight to their concrete types, so both must hold
        /// sources of those types before any table is built.
        /// </summary>
        protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[2];
        #endregion

        #region constructor
        /// <summary>
        /// Reads the period layout only from the first entry of solutionInfos, so the list must
        /// hold at least one item. The other entries go to the base class alone. Example: a case
        /// with 3 periods gives periodIDs of length 3, filled from PeriodID with indexes 0, 1 and
        /// 2.
        /// </summary>
        public UtilityDispositionDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
            : base(solutionInfos, solutionID, caseID)
        {
            PimsSolutionInfo si = solutionInfos[0];

            int periodCount = si.PeriodNumber(solutionID, caseID);
            periodIDs = new int[periodCount];
            for (int pIndex = 0; pIndex < periodCount; pIndex++)
            {
                periodIDs[pIndex] = si.PeriodID(solutionID, caseID, pIndex);
            }
        }
        #endregion

        #region data source referenec list overrides
        /// <summary>
        /// Reports the number of reference slots, which is the fixed array length of two, so code
        /// that walks the references through GetDataSourceRefType and SetDataSourceRef sees two
        /// slots.
        /// </summary>
        public override int DataSourceRefCount
        {
            get { return dataSrcRefList.Length; }
        }

        /// <summary>
        /// Maps a slot index to the concrete type expected there: 0 is the process submodel source
        /// and 1 is the utility purchase/sale source. Any other index, negative ones included,
        /// yields null.
        /// </summary>
        public override Type GetDataSourceRefType(int index)
        {
            if (index == 0)
            {
                return typeof(ProcessSubmodelDataSrc);
            }
            else if (index == 1)
            {
                return typeof(UtilityPurchaseSaleDataSrc);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stores a reference in the given slot while holding the instance lock. An index at or
        /// beyond the array length raises ArgumentException. Setting a slot a second time replaces
        /// the earlier reference.
        /// </summary>
        public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
        {
            lock (this)
            {
                if (index >= dataSrcRefList.Length)
                {
                    throw new ArgumentException(Strings.IndexIsOutOfBounds);
                }

                dataSrcRefList[index] = dataSourceRef;
            }
        }
        #endregion

        #region IPimsDataSource implementations
        /// <summary>
        /// All data comes from the referenced sources, so every query name yields null here.
        /// </summary>
        protected override String GetQueryString(String queryName)
        {
            return null;
        }


        /// <summary>
        /// Uses the query name only as the key for the already-queried check. It then runs four
        /// fixed queries in order: PrUnit and PrUnitOperationUtility on slot 0, then
        /// PrUtilityPurchase and PrUtilitySale on slot 1. The first query that returns false stops
        /// the chain and that false is returned. If all succeed, the result of the last query is
        /// returned.
        /// </summary>
        public override bool DoQuery(String queryName)
        {
            lock (this)
            {
                bool queryGoodOK = false;
                // A name already present in hasBeenQueriedList returns success at once, without
                // touching either reference.
                if (hasBeenQueriedList.ContainsKey(queryName)) //only once
                    return true;
                // Slot 0 is checked before its queries run. Slot 1 is checked only after both slot
                // 0 queries succeed, so an unset slot 1 raises its exception only once slot 0 has
                // been queried.
                if (dataSrcRefList[0] == null)
                {
                    throw new Exception(String.Format(PimsReporting.Strings.FmtCallSetDataSourceRefToReference, "ProcessSubmodelDataSrc"));
                }
                queryGoodOK = dataSrcRefList[0].DoQuery("PrUnit");
                if (!queryGoodOK)
                {
                    return queryGoodOK;
                }
                queryGoodOK = dataSrcRefList[0].DoQuery("PrUnitOperationUtility");
                if (!queryGoodOK)
                {
                    return queryGoodOK;
                }
                if (dataSrcRefList[1] == null)
                {
                    throw new Exception(String.Format(PimsReporting.Strings.FmtCallSetDataSourceRefToReference, "UtilityPurchaseSaleDataSrc"));
                }
                queryGoodOK = dataSrcRefList[1].DoQuery("PrUtilityPurchase");
                if (!queryGoodOK)
                {
                    return queryGoodOK;
                }
                queryGoodOK = dataSrcRefList[1].DoQuery("PrUtilitySale");
                return queryGoodOK;
            }
        }

        /// <summary>
        /// Dispatches on report type first and section name second. A DownReport or DownTextReport
        /// gets the fixed-width tables, and a UtilityDispositionMapExcelSheet gets the spreadsheet
        /// layout. In both cases only the section UtilityDispositionMap produces data. Any other
        /// report type or section yields null, which callers must handle.
        /// </summary>
        public override TableDataList GetTableDataList(IPimsTableReport pimsReport, String sectionName)
        {
            lock (this)
            {
                if (typeof(DownReport).IsInstanceOfType(pimsReport) || typeof(DownTextReport).IsInstanceOfType(pimsReport))
                {
                    if (sectionName == "UtilityDispositionMap")
                    {

                        return GetDownUtilityDispositionMapTables(pimsReport, pimsReport.ModelID);
                    }
                }
                else if (typeof(UtilityDispositionMapExcelSheet).IsInstanceOfType(pimsReport))
                {
                    if (sectionName == "UtilityDispositionMap")
                    {

                        return GetDownUtilityDispositionMapSheets(pimsReport, pimsReport.ModelID);
                    }
                }
                return null;
            }
        }
        #endregion

        #region UtilityDispositionMap section
        /// <summary>
        /// Builds the text form of the utility disposition map. For each period it emits one or
        /// more tables, each covering up to submodelColCount submodels as columns. The rows are a
        /// header of submodel names, one row per utility with purchase values, a Purchase/Sales row
        /// and a Loss row. Both reference slots must be set. When the report is not an Excel sheet,
        /// it must implement IHasNumberFormat for formatting and IPagingReport for the contents
        /// anchor.
        /// </summary>
        public TableDataList GetDownUtilityDispositionMapTables(IPimsTableReport pimsReport, int modelID)
        {
            lock (this)
            {
                MultiIntHashtable combinedPurchaseHT = null;
                MultiIntHashtable combinedSalesLossHT = null;
                MultiIntHashtable netSalesHT = null;
                DoubleValue spv;

                ArrayList sortedSubmodelIDList = null;
                ArrayList utilityInfoList = null;
                Hashtable submodelIDToNameHT = null;

                MultipleIntegerKey tupleKey, netTupleKey;
                UnitIdentity uniti;

                ProcessSubmodelDataSrc dataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
                UtilityPurchaseSaleDataSrc submodelSalesDataSrc = (UtilityPurchaseSaleDataSrc)dataSrcRefList[1];
                // Fills five outputs: the purchase hashtable keyed by period, utility and
                // submodel; the ordered submodel ID list; the ID-to-name map; the utilities as
                // UnitIdentity objects; and the sales/loss hashtable keyed by period and submodel.
                // All five start as null, so the loops below rely on this call assigning them.
                bool isNotEmpty = dataSrc.GetUtilityDispositionInfo(modelID, ref combinedPurchaseHT, ref sortedSubmodelIDList, ref submodelIDToNameHT, ref utilityInfoList, ref combinedSalesLossHT);

                // Net sales per period and submodel. They feed both the Purchase/Sales row and the
                // sum shown in the Loss row.
                submodelSalesDataSrc.GetNetSaleDispositionValues(modelID, ref netSalesHT);

                int periodID;
                int submodelIndex, submodelID;
                // Periodicity is read once; it decides whether each table title carries the period
                // description.
                bool isPeriodic = this.solutionInfo.IsPeriodic(solutionID);
                double tmpVal;

                // Submodel columns per table: 10 for paged text output, or 254 when this method is
                // handed an Excel sheet. GetTableDataList itself routes Excel sheets to
                // GetDownUtilityDispositionMapSheets instead.
                int submodelColCount = 10;
                string submodelCntStr;
                bool isExcel = false;
                if (typeof(UtilityDispositionMapExcelSheet).IsInstanceOfType(pimsReport))
                {
                    isExcel = true;
                    submodelColCount = 254;
                }

                TableDataList retTable = new TableDataList();
                TableData t;
                TableRow r;
                TableCell c;
                TocItem tocitem;

                String sectionName;
                String typeName = GetResourceString("Utility Disposition Map");
                String anchorName = "Utility_Disposition_Map";

                // Works out how many tables each period needs and how many submodels fall in the
                // last one. Example with 23 submodels and 10 per table: 2.3 truncates to 2 with
                // lastCount 3, and since 2.3 exceeds 2 the table count rises to 3, the last
                // holding 3 submodel columns. With exactly 20 submodels, lastCount is 0 and 2 full
                // tables result. With no submodels, no tables are emitted.
                float submodelCountFloat = (float)sortedSubmodelIDList.Count / submodelColCount;
                int submodelCountInt = (int)submodelCountFloat, lastCount = sortedSubmodelIDList.Count - submodelCountInt * submodelColCount;
                if (submodelCountFloat > submodelCountInt)
                {
                    ++submodelCountInt;
                }

                NumberFormatInfo intNumberFormat = null;

                // The report's number format is cloned before its decimals are set to zero, so the
                // report's own format keeps its settings. The Excel path leaves it null because
                // cells there hold values rather than text.
                if (!isExcel)
                {
                    intNumberFormat = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat).Clone();
                    intNumberFormat.NumberDecimalDigits = 0;
                }

                // Periods form the outer loop, so all slices of one period come before any table
                // of the next period.
                for (int periodIndex = 0; periodIndex < periodIDs.Length; ++periodIndex)
                {
                    periodID = periodIDs[periodIndex];

                    // Each pass builds one table for the slice of submodels starting at index
                    // loopCount * submodelColCount.
                    for (int loopCount = 0; loopCount < submodelCountInt; ++loopCount)
                    {
                        int localCount = submodelColCount;

                        FixPositionColumnSpec[] colSpec;
                        // Only the final slice can be partial, and only when lastCount is
                        // non-zero. It gets the two leading column specs plus one per remaining
                        // submodel.
                        if (loopCount == submodelCountInt - 1 && lastCount > 0)
                        {
                            colSpec = new FixPositionColumnSpec[2 + lastCount];
                            localCount = lastCount;
                        }
                        else
                        {
                            colSpec = new FixPositionColumnSpec[2 + submodelColCount];
                        }

                        // Fixed positions: a 5-wide column at 2 for the unit name and a 21-wide
                        // column at 8 for its description. Submodel columns are 11 wide, spaced 12
                        // apart from position 30, so the third submodel column starts at 54.
                        colSpec[0] = new FixPositionColumnSpec(2, 5);
                        colSpec[1] = new FixPositionColumnSpec(8, 21);
                        int colPosition = 30;
                        for (int cIndex = 0; cIndex < localCount; ++cIndex)
                        {
                            colSpec[2 + cIndex] = new FixPositionColumnSpec(colPosition, 11);
                            colPosition += 12;
                        }

                        // The table is added to the result as soon as it is created; its rows are
                        // appended afterwards through t.
                        t = pimsReport.CreateTableData(colSpec);
                        retTable.AddExistedTable(t);
                        if (!isExcel)
                        {
                            // For periodic solutions, every table title repeats the period
                            // description, including each continuation table of the same period.
                            if (isPeriodic)
                            {
                                sectionName = typeName + " -- " + GetResourceString("Period:") + " " + this.solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
                            }
                            else
                            {
                                sectionName = typeName;
                            }

                            t.Title = sectionName;

                            // Only the first table of the first period carries the
                            // table-of-contents anchor, which takes the page the paging report is
                            // currently on.
                            if (loopCount == 0 && periodIndex == 0)
                            {
                                tocitem = new TocItem();
                                tocitem.TextName = typeName;
                                tocitem.AnchorName = anchorName;
                                tocitem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                                t.Anchor = tocitem;
                            }
                        }
                        else
                        {
                            // Excel titles name only the period. Non-periodic sheets leave the
                            // title unset.
                            if (isPeriodic)
                            {
                                sectionName = GetResourceString("Period") + " ";
                                sectionName += this.solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
                                t.Title = sectionName;
                            }
                        }

                        // Header row marked AsHead, holding the label and the names of the
                        // submodels in this slice.
                        r = t.AddRow();
                        r.AsHead = true;

                        // The text layout adds the label in one call with the arguments 2 and
                        // true. The Excel layout adds the label and then an empty cell, so both
                        // leading columns are filled before the submodel names.
                        if (!isExcel)
                        {
                            r.AddCell(GetResourceString("Process Submodel"), CellAlignment.AlignLeft, 2, true);
                        }
                        else
                        {
                            r.AddCell(GetResourceString("Process Submodel"), CellAlignment.AlignLeft);
                            r.AddCell();
                        }
                        // Header cells take each submodel's name from submodelIDToNameHT. The
                        // break stops at the end of the ID list, so a partial last slice gets only
                        // its remaining names.
                        for (int loopColCount = 0; loopColCount < submodelColCount; ++loopColCount)
                        {
                            submodelIndex = loopCount * submodelColCount + loopColCount;
                            if (submodelIndex >= sortedSubmodelIDList.Count)
                            {
                                break;
                            }
                            submodelID = (int)sortedSubmodelIDList[submodelIndex];
                            submodelCntStr = (String)submodelIDToNameHT[submodelID];
                            r.AddCell(submodelCntStr, CellAlignment.AlignRight);
                        }

                        // One row per utility, in the order of utilityInfoList: name and
                        // description first, then one cell per submodel in the slice.
                        for (int infoIndex = 0; infoIndex < utilityInfoList.Count; ++infoIndex)
                        {
                            r = t.AddRow();

                            uniti = (UnitIdentity)utilityInfoList[infoIndex];
                            r.AddCell(uniti.Name, CellAlignment.AlignLeft, 1, true);
                            r.AddCell(uniti.Description, CellAlignment.AlignLeft, 1, true);

                            for (int loopColCount = 0; loopColCount < submodelColCount; ++loopColCount)
                            {
                                submodelIndex = loopCount * submodelColCount + loopColCount;
                                if (submodelIndex >= sortedSubmodelIDList.Count)
                                {
                                    break;
                                }
                                // The cell is added before the lookup, which keeps the columns
                                // aligned. A missing key or a bad value leaves the cell empty.
                                c = r.AddCell();
                                c.Align = CellAlignment.AlignRight;

                                submodelID = (int)sortedSubmodelIDList[submodelIndex];
                                // Purchase lookups use a three-part key in the order period,
                                // utility ID, submodel ID. That order must match the keys the
                                // process submodel source put into combinedPurchaseHT, or no
                                // lookup will hit.
                                tupleKey = new MultipleIntegerKey(3);
                                tupleKey.SetValue(0, periodID);
                                tupleKey.SetValue(1, uniti.ID);
                                tupleKey.SetValue(2, submodelID);

                                if (combinedPurchaseHT.ContainsKey(tupleKey))
                                {
                                    spv = (DoubleValue)combinedPurchaseHT[tupleKey];
                                    if (!spv.BadValue)
                                    {
                                        // Values are scaled by 1000 before display. For example,
                                        // 1.2346 becomes 1234.6. Text output shows it as 1,235
                                        // with zero decimals and a comma group separator. Excel
                                        // stores 1234.6 with 3 decimal places.
                                        tmpVal = spv.Val * 1000.0;
                                        if (!isExcel)
                                        {
                                            c.Text = tmpVal.ToString("N", intNumberFormat);
                                        }
                                        else
                                        {
                                            c.Value = tmpVal;
                                            c.DecimalPoint = 3;
                                        }
                                    }
                                }
                            }
                        }

                        // Purchase/Sales row: bold, with a blank first cell and then the net sales
                        // for each submodel, looked up with a two-part key of period and submodel.
                        r = t.AddRow();
                        r.Bold = true;
                        r.AddCell("", CellAlignment.AlignLeft);
                        r.AddCell(GetResourceString("Purchase/Sales"), CellAlignment.AlignLeft);
                        for (int loopColCount = 0; loopColCount < submodelColCount; ++loopColCount)
                        {
                            submodelIndex = loopCount * submodelColCount + loopColCount;
                            if (submodelIndex >= sortedSubmodelIDList.Count)
                            {
                                break;
                            }
                            c = r.AddCell();
                            c.Align = CellAlignment.AlignRight;
                            submodelID = (int)sortedSubmodelIDList[submodelIndex];
                            netTupleKey = new MultipleIntegerKey(2);
                            netTupleKey.SetValue(0, periodID);
                            netTupleKey.SetValue(1, submodelID);

                            if (netSalesHT.ContainsKey(netTupleKey))
                            {
                                spv = (DoubleValue)netSalesHT[netTupleKey];
                                if (!spv.BadValue)
                                {
                                    tmpVal = spv.Val * 1000.0;
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                            }
                        }

                        // Loss row: a cell is filled only where both the sales/loss value and the
                        // net sales value exist and are valid, and it holds their sum, each scaled
                        // by 1000. Example: a sales/loss value of 0.5 and a net sales value of
                        // -0.2 give 500 + (-200) = 300.
                        r = t.AddRow();
                        r.Bold = true;
                        r.AddCell("", CellAlignment.AlignLeft);
                        r.AddCell(GetResourceString("Loss"), CellAlignment.AlignLeft);
                        for (int loopColCount = 0; loopColCount < submodelColCount; ++loopColCount)
                        {
                            submodelIndex = loopCount * submodelColCount + loopColCount;
                            if (submodelIndex >= sortedSubmodelIDList.Count)
                            {
                                break;
                            }
                            c = r.AddCell();
                            c.Align = CellAlignment.AlignRight;
                            submodelID = (int)sortedSubmodelIDList[submodelIndex];
                            netTupleKey = new MultipleIntegerKey(2);
                            netTupleKey.SetValue(0, periodID);
                            netTupleKey.SetValue(1, submodelID);

                            if (combinedSalesLossHT.ContainsKey(netTupleKey) && netSalesHT.ContainsKey(netTupleKey))
                            {
                                spv = (DoubleValue)combinedSalesLossHT[netTupleKey];
                                if (!spv.BadValue)
                                {
                                    tmpVal = spv.Val * 1000.0;

                                    spv = (DoubleValue)netSalesHT[netTupleKey];
                                    if (!spv.BadValue)
                                    {
                                        tmpVal += spv.Val * 1000.0;
                                        if (!isExcel)
                                        {
                                            c.Text = tmpVal.ToString("N", intNumberFormat);
                                        }
                                        else
                                        {
                                            c.Value = tmpVal;
                                            c.DecimalPoint = 3;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Holds one table per period per submodel slice, in period order and then slice
                // order.
                return retTable;
            }
        }

        /// <summary>
        /// Builds the spreadsheet form of the utility disposition map from the same inputs as
        /// GetDownUtilityDispositionMapTables. It differs in five ways: up to 254 submodels per
        /// table; no titles or contents anchor; the submodel header row only in tables of the first
        /// period; period labels written as rows inside the table; and numbers stored as values
        /// with three decimals and scientific notation turned off.
        /// </summary>
        public TableDataList GetDownUtilityDispositionMapSheets(IPimsTableReport pimsReport, int modelID)
        {
            lock (this)
            {
                // The resource manager's lookup option is switched to upper-case conversion while
                // the sheet is built and restored just before returning. Resource labels looked up
                // here therefore go through that converter. The saved option must be put back,
                // because resManager belongs to the instance and later lookups would otherwise
                // keep the upper-case setting.
                StringLookupOptionType lookupOption = resManager.LookupOption;
                resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                MultiIntHashtable combinedPurchaseHT = null;
                MultiIntHashtable combinedSalesLossHT = null;
                MultiIntHashtable netSalesHT = null;
                DoubleValue spv;

                ArrayList sortedSubmodelIDList = null;
                ArrayList utilityInfoList = null;
                Hashtable submodelIDToNameHT = null;

                MultipleIntegerKey tupleKey, netTupleKey;
                UnitIdentity uniti;

                // Gathers data the same way as the text builder, so both slots must be set and
                // hold sources of the expected types.
                ProcessSubmodelDataSrc dataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
                UtilityPurchaseSaleDataSrc submodelSalesDataSrc = (UtilityPurchaseSaleDataSrc)dataSrcRefList[1];
                bool isNotEmpty = dataSrc.GetUtilityDispositionInfo(modelID, ref combinedPurchaseHT, ref sortedSubmodelIDList, ref submodelIDToNameHT, ref utilityInfoList, ref combinedSalesLossHT);

                submodelSalesDataSrc.GetNetSaleDispositionValues(modelID, ref netSalesHT);

                int periodID;
                int submodelIndex, submodelID;
                bool isPeriodic = this.solutionInfo.IsPeriodic(solutionID);
                double tmpVal;

                // 254 submodel columns plus the two leading columns make 256 column specs for a
                // full table.
                int submodelColCount = 254;
                string submodelCntStr;

                TableDataList retTable = new TableDataList();
                TableData t;
                TableRow r;
                TableCell c;

                String typeName = GetResourceString("Utility Disposition Map");

                // Same table-count arithmetic as the text builder. For example, 300 submodels give
                // about 1.18, which truncates to 1 with lastCount 46 and is then raised to 2
                // tables, the second holding 46 submodel columns.
                float submodelCountFloat = (float)sortedSubmodelIDList.Count / submodelColCount;
                int submodelCountInt = (int)submodelCountFloat, lastCount = sortedSubmodelIDList.Count - submodelCountInt * submodelColCount;
                if (submodelCountFloat > submodelCountInt)
                {
                    ++submodelCountInt;
                }

                for (int periodIndex = 0; periodIndex < periodIDs.Length; ++periodIndex)
                {
                    periodID = periodIDs[periodIndex];

                    // Each table covers the submodels from loopCount * 254 onward, up to 254 of
                    // them.
                    for (int loopCount = 0; loopCount < submodelCountInt; ++loopCount)
                    {
                        int localCount = submodelColCount;

                        FixPositionColumnSpec[] colSpec;
                        if (loopCount == submodelCountInt - 1 && lastCount > 0)
                        {
                            colSpec = new FixPositionColumnSpec[2 + lastCount];
                            localCount = lastCount;
                        }
                        else
                        {
                            colSpec = new FixPositionColumnSpec[2 + submodelColCount];
                        }

                        colSpec[0] = new FixPositionColumnSpec(2, 5);
                        colSpec[1] = new FixPositionColumnSpec(8, 21);
                        int colPosition = 30;
                        for (int cIndex = 0; cIndex < localCount; ++cIndex)
                        {
                            colSpec[2 + cIndex] = new FixPositionColumnSpec(colPosition, 11);
                            colPosition += 12;
                        }

                        t = pimsReport.CreateTableData(colSpec);
                        retTable.AddExistedTable(t);

                        // Submodel names appear only in tables of the first period. Tables of
                        // later periods start directly with the period label or the utility rows.
                        if (periodIndex == 0)
                        {
                            r = t.AddRow();
                            r.AsHead = true;
                            r.AddCell(GetResourceString("Process Submodel"), CellAlignment.AlignLeft);
                            r.AddCell();
                            for (int loopColCount = 0; loopColCount < submodelColCount; ++loopColCount)
                            {
                                submodelIndex = loopCount * submodelColCount + loopColCount;
                                if (submodelIndex >= sortedSubmodelIDList.Count)
                                {
                                    break;
                                }
                                submodelID = (int)sortedSubmodelIDList[submodelIndex];
                                submodelCntStr = (String)submodelIDToNameHT[submodelID];
                                r.AddCell(submodelCntStr, CellAlignment.AlignRight);
                            }
                        }

                        // For periodic solutions, each table gets a label row with the period text
                        // followed by an empty row. Tables of the first period also get an empty
                        // row between the header and the label.
                        if (isPeriodic)
                        {
                            if (periodIndex == 0)
                            {
                                t.AddRow();
                            }

                            // The period word and the description are separated by six spaces and
                            // written into the first cell of their own row.
                            submodelCntStr = GetResourceString("Period") + "      ";
                            submodelCntStr += this.solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
                            r = t.AddRow();
                            r.AddCell(submodelCntStr, CellAlignment.AlignLeft);
                            t.AddRow();
                        }

                        for (int infoIndex = 0; infoIndex < utilityInfoList.Count; ++infoIndex)
                        {
                            r = t.AddRow();

                            uniti = (UnitIdentity)utilityInfoList[infoIndex];
                            r.AddCell(uniti.Name, CellAlignment.AlignLeft, 1, true);
                            r.AddCell(uniti.Description, CellAlignment.AlignLeft, 1, true);

                            for (int loopColCount = 0; loopColCount < submodelColCount; ++loopColCount)
                            {
                                submodelIndex = loopCount * submodelColCount + loopColCount;
                                if (submodelIndex >= sortedSubmodelIDList.Count)
                                {
                                    break;
                                }
                                c = r.AddCell();
                                c.Align = CellAlignment.AlignRight;

                                submodelID = (int)sortedSubmodelIDList[submodelIndex];
                                // Same three-part key order as the text builder: period, utility
                                // ID, submodel ID.
                                tupleKey = new MultipleIntegerKey(3);
                                tupleKey.SetValue(0, periodID);
                                tupleKey.SetValue(1, uniti.ID);
                                tupleKey.SetValue(2, submodelID);

                                if (combinedPurchaseHT.ContainsKey(tupleKey))
                                {
                                    spv = (DoubleValue)combinedPurchaseHT[tupleKey];
                                    if (!spv.BadValue)
                                    {
                                        tmpVal = spv.Val * 1000.0;

                                        // Excel cells take the numeric value with 3 decimal places
                                        // and scientific notation turned off, instead of
                                        // preformatted text.
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                        c.UseScientificNotation = false;
                                    }
                                }
                            }
                        }

                        // The Purchase/Sales and Loss rows use the same keys and rules as in the
                        // text builder; only the cell formatting differs.
                        r = t.AddRow();
                        r.Bold = true;
                        r.AddCell("", CellAlignment.AlignLeft);
                        r.AddCell(GetResourceString("Purchase/Sales"), CellAlignment.AlignLeft);
                        for (int loopColCount = 0; loopColCount < submodelColCount; ++loopColCount)
                        {
                            submodelIndex = loopCount * submodelColCount + loopColCount;
                            if (submodelIndex >= sortedSubmodelIDList.Count)
                            {
                                break;
                            }
                            c = r.AddCell();
                            c.Align = CellAlignment.AlignRight;
                            submodelID = (int)sortedSubmodelIDList[submodelIndex];
                            netTupleKey = new MultipleIntegerKey(2);
                            netTupleKey.SetValue(0, periodID);
                            netTupleKey.SetValue(1, submodelID);

                            if (netSalesHT.ContainsKey(netTupleKey))
                            {
                                spv = (DoubleValue)netSalesHT[netTupleKey];
                                if (!spv.BadValue)
                                {
                                    tmpVal = spv.Val * 1000.0;

                                    c.Value = tmpVal;
                                    c.DecimalPoint = 3;
                                    c.UseScientificNotation = false;
                                }
                            }
                        }

                        r = t.AddRow();
                        r.Bold = true;
                        r.AddCell("", CellAlignment.AlignLeft);
                        r.AddCell(GetResourceString("Loss"), CellAlignment.AlignLeft);
                        for (int loopColCount = 0; loopColCount < submodelColCount; ++loopColCount)
                        {
                            submodelIndex = loopCount * submodelColCount + loopColCount;
                            if (submodelIndex >= sortedSubmodelIDList.Count)
                            {
                                break;
                            }
                            c = r.AddCell();
                            c.Align = CellAlignment.AlignRight;
                            submodelID = (int)sortedSubmodelIDList[submodelIndex];
                            netTupleKey = new MultipleIntegerKey(2);
                            netTupleKey.SetValue(0, periodID);
                            netTupleKey.SetValue(1, submodelID);

                            // Loss cells again need valid values in both hashtables for the key,
                            // and they hold the sum of the two scaled values.
                            if (combinedSalesLossHT.ContainsKey(netTupleKey) && netSalesHT.ContainsKey(netTupleKey))
                            {
                                spv = (DoubleValue)combinedSalesLossHT[netTupleKey];
                                if (!spv.BadValue)
                                {
                                    tmpVal = spv.Val * 1000.0;

                                    spv = (DoubleValue)netSalesHT[netTupleKey];
                                    if (!spv.BadValue)
                                    {
                                        tmpVal += spv.Val * 1000.0;

                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                        c.UseScientificNotation = false;
                                    }
                                }
                            }
                        }
                    }
                }
                // Restores the lookup option saved on entry.
                resManager.LookupOption = lookupOption;
                return retTable;
            }
        }
        #endregion

        #region StreamDispositionSummary section
        /// <summary>
        /// Builds the Stream Disposition Summary: one table per period listing each
        /// material-balance stream with its units and columns for purchases, submodels, blending,
        /// sales, optional transfers, inventory change or balance, and incremental value. Transfers
        /// appear only for multi-plant model types. Periodic solutions show inventory change where
        /// others show balance. A quantity is converted with the stream's factor when its basis
        /// differs from the stream's VW basis. Text output ends each period with total rows.
        /// </summary>
        public TableDataList GetDownStreamDispositionSummaryTables(IPimsTableReport pimsReport, int modelID)
        {
            lock (this)
            {
                bool isExcel = false;
                // Excel output is chosen from the report's runtime type. It stores values instead
                // of text and gets no total rows.
                if (typeof(StreamDispositionSumExcelSheet).IsInstanceOfType(pimsReport))
                {
                    isExcel = true;
                }

                int periodID;

                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                // The model types MultiPlant and MultiPeriodPlant turn on the transfer column and
                // the loading of its data.
                bool isAlloyApproach = solutionInfo.GetModelType(solutionID) == ModelType.MultiPlant
                                         || solutionInfo.GetModelType(solutionID) == ModelType.MultiPeriodPlant;

                // Each reference slot is cast by position to the source type this method reads
                // from it: submodels 0, material balance 1, unit of measure 2, material
                // purchase/sale 3, blending 4, transfers 5 and inventory 6.
                ProcessSubmodelDataSrc prSubmodelDataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
                MaterialBalanceDataSrc mtlBalanceDataSrc = (MaterialBalanceDataSrc)dataSrcRefList[1];
                UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[2];
                MaterialPurchaseSaleDataSrc mtlPurchaseSaleDataSrc = (MaterialPurchaseSaleDataSrc)dataSrcRefList[3];
                SpecificationBlendDataSrc blendDataSrc = (SpecificationBlendDataSrc)dataSrcRefList[4];
                TransferDataSrc transferDataSrc = (TransferDataSrc)dataSrcRefList[5];
                InventoryDataSrc inventoryDataSrc = (InventoryDataSrc)dataSrcRefList[6];

                ArrayList sortedStreamList = null;
                MultiIntHashtable purchaseHT = null,
                    salesHT = null,
                    blendHT = null;
                MultiIntHashtable transferHT = null,
                   inventoryHT = null;
                MultipleIntegerKey tupleKey;
                DoubleValue spv;
                double tmpVal, uom;

                // The model's VW basis ID. Only the submodel column compares it against each
                // stream's basis.
                int approachVWBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);
                int streamTypeID = 1;
                int disTypeID = 0;
                // Outputs of GetMaterialBalanceData, overwritten for each stream through ref
                // parameters.
                double imbalanceVal = 0.0, lossIncurVal = 0.0, incrValueVal = 0.0;
                bool isIMBALNA = false, isLOSSINCURHighlight = false;
                bool isINCRVALUENA = false, isVOLUME = false;

                MultiIntHashtable bracketPurchaseHT = null;
                MultiIntHashtable bracketSalesHT = null;
                ArrayList sortedSubmodelList = null;
                ArrayList bracketSubmodelList = null;
                Hashtable bracketSubmodelNameHT = null;

                // Loads the submodel hashtable and the purchase, sale and blending hashtables.
                // Transfer data is loaded only when the transfer column is shown, and inventory
                // data only for periodic solutions. Those two hashtables stay null otherwise and
                // are read only under the same conditions.
                bool isNotEmpty = prSubmodelDataSrc.GetStreamDispositionInfo(modelID, ref bracketPurchaseHT, ref sortedSubmodelList, ref bracketSubmodelList, ref bracketSubmodelNameHT, ref bracketSalesHT);
                mtlPurchaseSaleDataSrc.GetPurchaseDispositionValues(modelID, ref purchaseHT);
                mtlPurchaseSaleDataSrc.GetSaleDispositionValues(modelID, ref salesHT);
                blendDataSrc.GetBlendingDispositionInfo(modelID, ref blendHT);
                if (isAlloyApproach)
                {
                    transferDataSrc.GetTransferDispositionValues(modelID, ref transferHT);
                }
                if (isPeriodic)
                {
                    inventoryDataSrc.GetInventoryDispositionInfo(modelID, ref inventoryHT);
                }

                String sectionName;
                String typeName = GetResourceString("Stream Disposition Summary");
                String anchorName = "Stream_Disposition_Summary";

                NumberFormatInfo intNumberFormat = null;
                NumberFormatInfo dblNumberFormat = null;

                // Two cloned formats: zero decimals for quantities and three decimals for
                // incremental value. The report's own format stays unchanged.
                if (!isExcel)
                {
                    intNumberFormat = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat).Clone();
                    intNumberFormat.NumberDecimalDigits = 0;
                    dblNumberFormat = (NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat).Clone();
                    dblNumberFormat.NumberDecimalDigits = 3;
                }

                TableDataList retTable = new TableDataList();
                for (int periodIndex = 0; periodIndex < periodIDs.Length; ++periodIndex)
                {
                    periodID = periodIDs[periodIndex];

                    // The stream list is refreshed for each period, so each table lists the
                    // streams returned for its period.
                    mtlBalanceDataSrc.GetMaterialBalanceStreamList(modelID, periodID, ref sortedStreamList);

                    // Unlike the map builders, tables here are created through retTable.AddTable
                    // without column specs.
                    TableData t = retTable.AddTable();
                    if (!isExcel)
                    {
                        if (isPeriodic)
                        {
                            sectionName = typeName + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
                        }
                        else
                        {
                            sectionName = typeName;
                        }

                        t.Title = sectionName;

                        // Only the first period's table carries the contents anchor.
                        if (periodIndex == 0)
                        {
                            TocItem tocitem = new TocItem();
                            tocitem.TextName = typeName;
                            tocitem.AnchorName = anchorName;
                            tocitem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                            t.Anchor = tocitem;
                        }
                    }
                    else
                    {
                        if (isPeriodic)
                        {
                            sectionName = GetResourceString("Period") + " ";
                            sectionName += this.solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
                            t.Title = sectionName;
                        }
                    }

                    // Text headers add Process Stream in one call with 2 and true, while Excel
                    // adds Stream plus an empty cell. Either way, the name and description columns
                    // come before Units.
                    TableRow r = t.AddRow();
                    r.AsHead = true;

                    // The header column order must match the order in which the stream loop adds
                    // cells: name, description, units, purchases, submodels, blending, sales,
                    // transfers if shown, inventory change or balance, and incremental value.
                    if (!isExcel)
                    {
                        r.AddCell(GetResourceString("Process Stream"), CellAlignment.AlignLeft, 2, true);
                    }
                    else
                    {
                        r.AddCell(GetResourceString("Stream"), CellAlignment.AlignLeft);
                        r.AddCell();
                    }
                    r.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft, 1, true);
                    r.AddCell(GetResourceString("Purchases"), CellAlignment.AlignRight);
                    r.AddCell(GetResourceString("Submodels"), CellAlignment.AlignRight);
                    r.AddCell(GetResourceString("Blending"), CellAlignment.AlignRight);
                    r.AddCell(GetResourceString("Sales"), CellAlignment.AlignRight);
                    if (isAlloyApproach)
                    {
                        r.AddCell(GetResourceString("Transfers"), CellAlignment.AlignRight);
                    }
                    if (isPeriodic)
                    {
                        r.AddCell(GetResourceString("Inv Chg"), CellAlignment.AlignRight);
                    }
                    else
                    {
                        r.AddCell(GetResourceString("Balance"), CellAlignment.AlignRight);
                    }
                    r.AddCell(GetResourceString("Incr Value"), CellAlignment.AlignRight);

                    // Per-period totals and their not-available flags, reset for every table.
                    double totalImbal = 0.0, totalInvChg = 0.0;
                    bool isTotalImbalNA = false, isINVSHIFTNA = false;

                    // Rows follow the order of sortedStreamList as returned for this period.
                    foreach (StreamIdentity streami in sortedStreamList)
                    {
                        // Conversion factor for the stream in this period. When it is zero, every
                        // value that needs conversion is left out and its cell stays empty.
                        uom = uomInfo.GetVTW(modelID, periodID, streami.ID);

                        r = t.AddRow();
                        r.AddCell(streami.Name, CellAlignment.AlignLeft, 1, true);
                        r.AddCell(streami.Description, CellAlignment.AlignLeft, 1, true);
                        // sectionName is reused here to hold the stream's unit-of-measure text.
                        sectionName = uomInfo.GetUOM(modelID, streami.ID, streami.VWBasisID);
                        r.AddCell(sectionName, CellAlignment.AlignLeft, 1, true);
                        // purchase
                        TableCell c = r.AddCell();
                        // One key of period and stream ID is built per stream and reused for every
                        // hashtable lookup in the row.
                        tupleKey = new MultipleIntegerKey(2);
                        tupleKey.SetValue(0, periodID);
                        tupleKey.SetValue(1, streami.ID);
                        if (purchaseHT.ContainsKey(tupleKey))
                        {
                            spv = (DoubleValue)purchaseHT[tupleKey];
                            if (!spv.BadValue)
                            {
                                // Purchases are negated. When the stored value's basis equals the
                                // stream's, the value is only scaled by 1000. Otherwise it is
                                // converted with uom, dividing when the stream basis is 1 and
                                // multiplying otherwise. Example: value 2 and uom 0.8 give -2 *
                                // 1000 / 0.8 = -2500 for stream basis 1, and -1600 for any other
                                // basis.
                                if (spv.VWBasisID == streami.VWBasisID)
                                {
                                    tmpVal = -spv.Val * 1000.0;
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                                else if (uom != 0.0)
                                {
                                    if (streami.VWBasisID == 1)
                                    {
                                        tmpVal = -spv.Val * 1000.0 / uom;
                                    }
                                    else
                                    {
                                        tmpVal = -spv.Val * 1000.0 * uom;
                                    }
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                            }
                        }

                        // submodel
                        c = r.AddCell();
                        // The submodel column decides on conversion by comparing
                        // approachVWBasisID, not the stored value's basis, with the stream's
                        // basis. Its values are not negated.
                        if (bracketPurchaseHT.ContainsKey(tupleKey))
                        {
                            spv = (DoubleValue)bracketPurchaseHT[tupleKey];
                            if (!spv.BadValue)
                            {
                                if (approachVWBasisID == streami.VWBasisID)
                                {
                                    tmpVal = spv.Val * 1000.0;
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                                else if (uom != 0.0)
                                {
                                    if (streami.VWBasisID == 1)
                                    {
                                        tmpVal = spv.Val * 1000.0 / uom;
                                    }
                                    else
                                    {
                                        tmpVal = spv.Val * 1000.0 * uom;
                                    }
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                            }
                        }

                        // blend
                        c = r.AddCell();
                        // Blending values are shown unconverted when the stream basis is 1 and are
                        // multiplied by uom for any other stream basis.
                        if (blendHT.ContainsKey(tupleKey))
                        {
                            spv = (DoubleValue)blendHT[tupleKey];
                            if (!spv.BadValue)
                            {
                                if (1 == streami.VWBasisID)
                                {
                                    tmpVal = spv.Val * 1000.0;
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                                else if (uom != 0.0)
                                {
                                    if (streami.VWBasisID == 1)
                                    {
                                        tmpVal = spv.Val * 1000.0 / uom;
                                    }
                                    else
                                    {
                                        tmpVal = spv.Val * 1000.0 * uom;
                                    }
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                            }
                        }
                        // sales
                        c = r.AddCell();
                        // Sales follow the same conversion rule as purchases but keep their sign.
                        if (salesHT.ContainsKey(tupleKey))
                        {
                            spv = (DoubleValue)salesHT[tupleKey];
                            if (!spv.BadValue)
                            {
                                if (spv.VWBasisID == streami.VWBasisID)
                                {
                                    tmpVal = spv.Val * 1000.0;
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                                else if (uom != 0.0)
                                {
                                    if (streami.VWBasisID == 1)
                                    {
                                        tmpVal = spv.Val * 1000.0 / uom;
                                    }
                                    else
                                    {
                                        tmpVal = spv.Val * 1000.0 * uom;
                                    }
                                    if (!isExcel)
                                    {
                                        c.Text = tmpVal.ToString("N", intNumberFormat);
                                    }
                                    else
                                    {
                                        c.Value = tmpVal;
                                        c.DecimalPoint = 3;
                                    }
                                }
                            }
                        }

                        // The transfer cell exists only for multi-plant model types, matching the
                        // optional header column. It uses the same basis rule as sales.
                        if (isAlloyApproach)
                        {
                            // transfer
                            c = r.AddCell();
                            if (transferHT.ContainsKey(tupleKey))
                            {
                                spv = (DoubleValue)transferHT[tupleKey];
                                if (!spv.BadValue)
                                {
                                    if (spv.VWBasisID == streami.VWBasisID)
                                    {
                                        tmpVal = spv.Val * 1000.0;
                                        if (!isExcel)
                                        {
                                            c.Text = tmpVal.ToString("N", intNumberFormat);
                                        }
                                        else
                                        {
                                            c.Value = tmpVal;
                                            c.DecimalPoint = 3;
                                        }
                                    }
                                    else if (uom != 0.0)
                                    {
                                        if (streami.VWBasisID == 1)
                                        {
                                            tmpVal = spv.Val * 1000.0 / uom;
                                        }
                                        else
                                        {
                                            tmpVal = spv.Val * 1000.0 * uom;
                                        }
                                        if (!isExcel)
                                        {
                                            c.Text = tmpVal.ToString("N", intNumberFormat);
                                        }
                                        else
                                        {
                                            c.Value = tmpVal;
                                            c.DecimalPoint = 3;
                                        }
                                    }
                                }
                            }
                        }

                        // Fetches the balance figures for the stream. The return value becomes
                        // isNotEmpty, which gates the balance and incremental value cells below.
                        isNotEmpty = mtlBalanceDataSrc.GetMaterialBalanceData(periodID, modelID, streami.ID,
                            ref imbalanceVal, ref isIMBALNA, ref lossIncurVal, ref isLOSSINCURHighlight,
                            ref streamTypeID, ref incrValueVal, ref isINCRVALUENA, ref disTypeID, ref isVOLUME);

                        // Only streams with disTypeID 1 add to the total imbalance, which is
                        // reduced by the scaled value. A single stream marked not available makes
                        // the whole period's total unavailable. Example: imbalances of 0.01 and
                        // -0.004 on two such streams give -10 + 4 = -6.
                        if (!isIMBALNA)
                        {
                            if (disTypeID == 1)
                            {
                                totalImbal -= imbalanceVal * 1000.0;
                            }
                        }
                        else
                        {
                            isTotalImbalNA = true;
                        }

                        // imbal, inventory change
                        c = r.AddCell();
                        // Periodic solutions fill this column with inventory change, converted by
                        // the same basis rule and summed into totalInvChg. A bad or unconvertible
                        // value marks the total unavailable, while a missing key only leaves the
                        // cell empty. Non-periodic solutions show the stream's own imbalance
                        // scaled by 1000, without negation, when it is available and data was
                        // found.
                        if (isPeriodic)
                        {
                            if (inventoryHT.ContainsKey(tupleKey))
                            {
                                spv = (DoubleValue)inventoryHT[tupleKey];
                                if (!spv.BadValue)    // not BadValue
                                {
                                    if (spv.VWBasisID == streami.VWBasisID)
                                    {
                                        tmpVal = spv.Val * 1000.0;
                                        totalInvChg += tmpVal;
                                        if (!isExcel)
                                        {
                                            c.Text = tmpVal.ToString("N", intNumberFormat);
                                        }
                                        else
                                        {
                                            c.Value = tmpVal;
                                            c.DecimalPoint = 3;
                                        }
                                    }
                                    else if (uom != 0.0)
                                    {
                                        if (streami.VWBasisID == 1)
                                        {
                                            tmpVal = spv.Val * 1000.0 / uom;
                                        }
                                        else
                                        {
                                            tmpVal = spv.Val * 1000.0 * uom;
                                        }
                                        totalInvChg += tmpVal;
                                        if (!isExcel)
                                        {
                                            c.Text = tmpVal.ToString("N", intNumberFormat);
                                        }
                                        else
                                        {
                                            c.Value = tmpVal;
                                            c.DecimalPoint = 3;
                                        }
                                    }
                                    else
                                    {
                                        isINVSHIFTNA = true;
                                    }
                                }
                                else
                                {
                                    isINVSHIFTNA = true;
                                }
                            }
                        }
                        else if (!isIMBALNA && isNotEmpty)
                        {
                            if (!isExcel)
                            {
                                c.Text = (imbalanceVal * 1000.0).ToString("N", intNumberFormat);
                            }
                            else
                            {
                                c.Value = imbalanceVal * 1000.0;
                                c.DecimalPoint = 3;
                            }
                        }

                        // Incremental value
                        c = r.AddCell();
                        // Incremental value is not scaled and is shown with three decimals using
                        // the F format.
                        if (!isINCRVALUENA && isNotEmpty)
                        {
                            if (!isExcel)
                            {
                                c.Text = incrValueVal.ToString("F", dblNumberFormat);
                            }
                            else
                            {
                                c.Value = incrValueVal;
                                c.DecimalPoint = 3;
                            }
                        }
                    }

                    // Total rows are added only for text output.
                    if (!isExcel)
                    {
                        // The imbalance total row appears only when every stream's imbalance was
                        // available and the sum is non-zero.
                        if (!isTotalImbalNA && totalImbal != 0.0)
                        {
                            r = t.AddRow();
                            r.Bold = true;
                            r.AddCell();
                            r.AddCell(GetResourceString("Total Imbalance"), CellAlignment.AlignLeft);
                            // The five empty cells after the label cover units, purchases,
                            // submodels, blending and sales, plus one more for transfers when
                            // shown. The total therefore lands under the balance column, with an
                            // empty incremental value cell after it.
                            r.AddCell();
                            r.AddCell();
                            r.AddCell();
                            r.AddCell();
                            r.AddCell();
                            if (isAlloyApproach)
                            {
                                r.AddCell();
                            }
                            TableCell c = r.AddCell();
                            if (!isExcel)
                            {
                                c.Text = totalImbal.ToString("N", intNumberFormat);
                            }
                            else
                            {
                                c.Value = totalImbal;
                                c.DecimalPoint = 3;
                            }
                            r.AddCell();
                        }

                        // The inventory change total appears for periodic solutions unless some
                        // stream's inventory value was bad or unconvertible. Unlike the imbalance
                        // total, it is shown even when it is zero.
                        if (isPeriodic && !isINVSHIFTNA)
                        {
                            r = t.AddRow();
                            r.Bold = true;
                            r.AddCell();
                            r.AddCell(GetResourceString("Total Inv Change"), CellAlignment.AlignLeft);
                            r.AddCell();
                            r.AddCell();
                            r.AddCell();
                            r.AddCell();
                            r.AddCell();
                            if (isAlloyApproach)
                            {
                                r.AddCell();
                            }
                            TableCell c = r.AddCell();
                            if (!isExcel)
                            {
                                c.Text = totalInvChg.ToString("N", intNumberFormat);
                            }
                            else
                            {
                                c.Value = totalInvChg;
                                c.DecimalPoint = 3;
                            }
                            r.AddCell();
                        }
                    }
                }
                // Holds one table per period, in period order.
                return retTable;
            }
        }
        #endregion
    }
}
