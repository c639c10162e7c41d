/*
 * Builds the per-market product sales report as a TableDataList from the PrSale table of the
 * shared dataSet. Rows of the global node first define each market's global stream groups, in
 * report order. A second pass over all rows attaches local streams from other nodes to those
 * groups and indexes every row by node, stream, market and period. The report then walks
 * marketIDList and writes, for each market, a heading, one line per local stream of each group
 * sold to that market, and a group total line from the global node, with one value column per
 * entry of periodIDs. The resource lookup option is switched to uppercase for the build and put
 * back before returning, under locks on the instance and the dataSet.
 */
#region Imports
using System;
using System.Collections;
using System.Data;

#endregion

namespace PimsReporting
{
    #region SeldeBex.PIMS.Reporting.MaterialPurchaseSaleDataSrc
    public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
    {
        #region Class properties


        #endregion

        #region Class methods
        /// <summary>
        /// Builds the product sales table, listed per market.
        /// </summary>
        /// <param name="pimsReport"></param>
        /// <param name="forPricing"></param>
        /// <returns></returns>
        protected TableDataList GetAcrossMarketSaleSheets(IPimsTableReport pimsReport, bool forPricing)
        {
            // Holding the instance lock while resManager's lookup option is changed keeps other
            // calls that also lock this instance from running with the uppercase option in
            // between.
            lock (this)
            {
                // The previous option is kept so it can be restored at the end; every resource
                // string fetched here, including the market heading, 'from' and 'Total' labels,
                // goes through the uppercase converter.
                StringLookupOptionType oldLookupOption = resManager.LookupOption;
                resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;

                // nodeID is the global model node: its PrSale rows define the global groups and
                // carry the group totals, while rows with any other node ID are treated as local
                // streams sold from that node.
                int nodeID = solutionInfo.GetGlobalModelID(solutionID);
                // zeroSection equal to 1 turns on removal of stream and total lines whose summed
                // column 5 comes to zero; any other value keeps them.
                int zeroSection = solutionInfo.GetIntegerSetting(solutionID, caseID, 
                    nodeID, "ZeroPSSectionOn");
                int numPeriods = solutionInfo.PeriodNumber(solutionID, caseID);
                // Each report row has three text columns (group name, description, stream source)
                // followed by one value column per period, hence numPeriods+3; only the first
                // three head texts are set here and the rest stay null.
                string[] headTexts = new string[numPeriods+3];
                CellAlignment[] headAlignments = new CellAlignment[numPeriods+3];

                TableData tableData;
                TableRow targetRow;
                TableCell targetCell;
                TableDataList tableDataList = new TableDataList();

                tableData = tableDataList.AddTable();
                // When forPricing is false the heading adds a space and the uppercased rate unit
                // text; the pricing variant shows the plain heading.
                headTexts[0] = GetResourceString("Product Sales") + (forPricing ? "" : " " + 
                    solutionInfo.UomRateText.ToUpper());
                headTexts[1] = "";
                headTexts[2] = " ";

                headAlignments[0] = CellAlignment.AlignLeft;
                headAlignments[1] = CellAlignment.AlignLeft;
                headAlignments[2] = CellAlignment.AlignLeft;

                // Row order matters for the checks at the end: the header comes first and the
                // underline second, so a table holding only these two has a row count of two.
                targetRow = tableData.AddRow();
                targetRow.AsHead = true;
                targetRow.AddHeads(headTexts, headAlignments, true);

                targetRow = tableData.AddRow();
                targetCell = PimsReporting.CaseComparison.Util.StdUnderlineCell(targetRow);

                // The entry at index 3 of dataSrcRefList must be a StreamDataSrc or the cast
                // throws; it maps a node and local stream to its global stream ID in the second
                // pass.
                StreamDataSrc srcRef = (StreamDataSrc)dataSrcRefList[3];

                // The lock on dataSet covers all reads of PrSale and the DataRow references kept
                // in the lookup tables, which are read again while the report rows are written.
                lock (dataSet)
                {
                    DataTable saleTable = dataSet.Tables["PrSale"];
                    // Only global-node rows, in ReportOrder, so the groups of each market are
                    // listed in that order.
                    DataRow[] result = saleTable.Select("NodeID=" + nodeID, "ReportOrder");

                    // Every row, global node included, sorted by NodeID then ReportOrder; this
                    // sort decides which row is kept when the same node, stream, market and period
                    // repeat, since only the first one is stored.
                    DataRow[] allRows = saleTable.Select(null, "NodeID, ReportOrder");

                    // MarketID based key by MultiInt gropID based key by MultiInt streamID
                    // which uses DataRow.
                    Hashtable principalStreams = new Hashtable(50);

                    // Stores the global group descriptions against a key of it's ID and the market.
                    // key is the market ID, a value is an array list of global group refs.
                    Hashtable localGlobals = new Hashtable();
                    // Global groups keyed by market and global group ID.
                    MultiIntHashtable allGlobals = new MultiIntHashtable(2);
                    // for each first occurrence of a global group store it's existence.
                    ArrayList glbList;
                    // used to store the record for a group when 1st encountered.
                    // This occurs before the locals are found in the 2nd select.
                    GlobalStreamGroup globalGr;

                    int dataID;
                    int globalID;
                    int marketID;
                    int streamID;
                    int mode;
                    int tmpID;
                    ArrayList streamRefList;
                    Hashtable modeRows;
                    MultipleIntegerKey glbSysKey;
                    MultiIntHashtable lookup;
                    MultipleIntegerKey lookupKey;
                    DataRow dataRow;
                    string streamSource;
                    double total;
                    int reportableMode;

                    // First pass: rows lacking column 2, 4, 12 or 14 are skipped; column 4 gives
                    // the global stream ID and column 14 the market.
                    foreach (DataRow row in result)
                    {
                        // Check that data is required.
                        if (!row.IsNull(2) && !row.IsNull(4) && !row.IsNull(12) && !row.IsNull(14))
                        {
                            globalID = (int)row[4];
                            marketID = (int)row[14];

                            // store the market, for saving the gr's against by market.
                            if (!localGlobals.ContainsKey(marketID))
                            {
                                glbList = new ArrayList(50);
                                localGlobals.Add(marketID, glbList);
                                
                            }
                            else
                            {
                                glbList = (ArrayList)localGlobals[marketID];
                            }

                            glbSysKey = new MultipleIntegerKey(2);
                            glbSysKey.SetValue(0, marketID);
                            glbSysKey.SetValue(1, globalID);

                            // A group is created only for the first row of each (market, global
                            // ID) pair, so its name, description and basis come from the earliest
                            // row in ReportOrder; the same global ID under two markets gives two
                            // separate group objects.
                            if (!allGlobals.ContainsKey(glbSysKey))
                            {
                                globalGr = new GlobalStreamGroup();

                                globalGr.GlobalStreamID = globalID;
                                globalGr.Name = (string)row[12];
                                if (!row.IsNull(6))
                                {
                                    globalGr.VWBasisID = (short)row[6];
                                }
                                if (!row.IsNull(13))
                                {
                                    globalGr.Description = (string)row[13];
                                }
                                allGlobals.Add(glbSysKey, globalGr);

                                // store the gr's against the market.
                                glbList.Add(globalGr);
                            }
                        }
                    }

                    
                    // a references to stop duplication of global streams.
                    MultiIntHashtable stopDuplication = new MultiIntHashtable(3);

                    // add the locals to the data structures.
                    foreach (DataRow row in allRows)
                    {
                        // Check that data is required.
                        if (!row.IsNull(2) && !row.IsNull(3) && !row.IsNull(4) && !row.IsNull(12) && !row.IsNull(14))
                        {
                            // The second pass also needs column 3, the node the data belongs to.
                            // Column 2 is stored as the mode but is later looked up against
                            // periodIDs, so it must hold the ID of the period the values belong
                            // to.
                            mode = (int)row[2];
                            streamID = (int)row[4];
                            dataID = (int)row[3];
                            marketID = (int)row[14];
                            // For local rows column 4 is used as the node's own stream ID, and the
                            // matching global stream is resolved through srcRef from the node and
                            // that stream.
                            globalID = srcRef.GetGlobalStreamID(dataID, streamID);

                            // =================== Add items if at sales market and not production to any ====
                            // global group.
                            if (dataID != nodeID)
                            {
                                // Only local streams whose global group already exists for this
                                // market join that group; a stream whose global ID the global node
                                // never listed for the market is still indexed below but is never
                                // printed.
                                glbSysKey = new MultipleIntegerKey(2);
                                glbSysKey.SetValue(0, marketID);
                                glbSysKey.SetValue(1, globalID);

                                if (allGlobals.ContainsKey(glbSysKey))
                                {
                                    globalGr = (GlobalStreamGroup)allGlobals[glbSysKey];
                                    // check that the stream has not already been added
                                    glbSysKey = new MultipleIntegerKey(3);
                                    // The duplicate key is (market, node, stream) with no period,
                                    // so a stream with several period rows joins its group once,
                                    // and the first row seen supplies its name, description and
                                    // basis.
                                    glbSysKey.SetValue(0, marketID);
                                    glbSysKey.SetValue(1, dataID);
                                    glbSysKey.SetValue(2, streamID);

                                    if (!stopDuplication.ContainsKey(glbSysKey))
                                    {
                                        StreamIdentity locationInfo = new StreamIdentity();
                                        locationInfo.ID = streamID;
                                        locationInfo.NodeID= dataID;
                                        locationInfo.Name = (string)row[12];
                                        if (!row.IsNull(13))
                                        {
                                            locationInfo.Description = (string)row[13];
                                        }
                                        if (!row.IsNull(6))
                                        {
                                            locationInfo.VWBasisID = (short)row[6];
                                        }
                                        globalGr.AddLocalStream(locationInfo);
                                        stopDuplication.Add(glbSysKey, glbSysKey);
                                    }
                                }
                            }
                            //==============================================================================

                            
                            if (!principalStreams.ContainsKey(dataID))
                            {
                                // principalStreams maps a node ID to a table keyed by (stream,
                                // market, node), whose value in turn maps a period ID to its
                                // DataRow.
                                lookup = new MultiIntHashtable(3);
                                principalStreams.Add(dataID, lookup);
                            }
                            else
                            {
                                lookup = (MultiIntHashtable)principalStreams[dataID];
                            }

                            lookupKey = new MultipleIntegerKey(3);
                            lookupKey.SetValue(0, streamID);
                            lookupKey.SetValue(1, marketID);
                            lookupKey.SetValue(2, dataID);

                            if (!lookup.ContainsKey(lookupKey))
                            {
                                modeRows = new Hashtable(50);
                                lookup.Add(lookupKey, modeRows);
                            }
                            else
                            {
                                modeRows = (Hashtable)lookup[lookupKey];
                            }
                            // A repeated period for the same key keeps the earlier row; with
                            // allRows ordered by ReportOrder within each node, that is the row
                            // with the lowest report order.
                            if (!modeRows.ContainsKey(mode))
                            {
                                modeRows.Add(mode, row);
                            }
                        }
                    }
                    // Get the data required and construct in the datatable.
                    total = 0.0;
                    // + 2, because the sales rows , have 2 more entries in column 2 and 7.
                    // DataColumns that only contain sales relevant data.
                    reportableMode = 5;
                    if (forPricing)
                    {
                        reportableMode = 7;
                    }

                    // Market Rows.
                    foreach (int market in marketIDList)
                    {
                        // ==================================================================
                        // Main structure Printed Here.
                        // for each market act upon each global group.
                        targetRow = tableData.AddRow();
                        // Every market in marketIDList gets a heading row, even when none of its
                        // groups or streams has data.
                        targetRow.Bold = true;
                        targetCell = targetRow.AddCell();
                        targetCell.Align = CellAlignment.AlignLeft;
                        targetCell.Text = GetResourceString("To Market:") + " " + GetMarketDescription(market);
                        // for the market get all the ArrayList of all the global groups used 
                        // for the market.
                        if (localGlobals.ContainsKey(market))
                        {
                            // Groups come in the order they were first met in the global-node rows
                            // for this market.
                            glbList = (ArrayList)localGlobals[market];
                            foreach (GlobalStreamGroup arrLine in glbList)
                            {
                                // get the read order for the local groups against the market and
                                // global group. The print out each group and then get/print
                                // each local stream.

                                streamRefList = arrLine.LocalStreamList;
                                // Print group for every stream.
                                foreach (StreamIdentity streamLocation in streamRefList)
                                {
                                    // Write out all teh streams of production to the market

                                    if (principalStreams.ContainsKey(streamLocation.NodeID))
                                    {
                                        // The key order (stream, market, node) must match the one
                                        // used when indexing in the second pass, or no row is
                                        // found.
                                        lookup = (MultiIntHashtable)principalStreams[streamLocation.NodeID];
                                        lookupKey = new MultipleIntegerKey(3);
                                        lookupKey.SetValue(0, streamLocation.ID);
                                        lookupKey.SetValue(1, market);
                                        lookupKey.SetValue(2, streamLocation.NodeID);

                                        // this loop ensures, that the global stream was actaully
                                        // sold to the specific markets, before it is shown.
                                        if (lookup.ContainsKey(lookupKey))
                                        {
                                            // total is reset for each line, so the zero check
                                            // covers only this stream's periods.
                                            modeRows = (Hashtable)lookup[lookupKey];
                                            total = 0.0;
                                            
                                            // Write out global group header for every
                                            // local written out.
                                            targetRow = tableData.AddRow();
                                            // The group name and description are repeated on every
                                            // stream line instead of being printed once per group.
                                            targetCell = targetRow.AddCell();
                                            targetCell.Align = CellAlignment.AlignLeft;
                                            targetCell.Bold = true;
                                            targetCell.Text = arrLine.Name;
                                            targetCell = targetRow.AddCell();
                                            targetCell.Align = CellAlignment.AlignLeft;
                                            targetCell.Bold = true;
                                            targetCell.Text = arrLine.Description;

                                            // The source text names the node as a model when
                                            // solutionInfo recognises it as one and as a depot
                                            // otherwise, giving the stream name, the word 'from'
                                            // and the model or depot name.
                                            bool streamIsFromModel = solutionInfo.IsModelID(solutionID, streamLocation.NodeID);
                                            if (streamIsFromModel)
                                            {
                                                streamSource = streamLocation.Name + " " + GetResourceString("from") + " " +
                                                    solutionInfo.GetModelName(solutionID, streamLocation.NodeID);
                                            }
                                            else
                                            {
                                                streamSource = streamLocation.Name + " " + GetResourceString("from") + " " +
                                                    solutionInfo.GetDepotDescription(solutionID, streamLocation.NodeID);
                                            }

                                            targetCell = targetRow.AddCell();
                                            targetCell.Align = CellAlignment.AlignLeft;
                                            targetCell.Bold = true;
                                            targetCell.Text = streamSource;
                                            
                                            // print out the actual data, in the correct order.
                                            for (int period = 0; period < numPeriods; period++)
                                            {
                                                // periodIDs gives the column order; a period with no
                                                // row, or with a null in the shown column, still
                                                // gets an empty right-aligned cell so the values
                                                // stay under their period headings.
                                                tmpID = periodIDs[period];
                                                targetCell = targetRow.AddCell();
                                                targetCell.Align = CellAlignment.AlignRight;

                                                if (modeRows.ContainsKey(tmpID))
                                                {
                                                    dataRow = (DataRow)modeRows[tmpID];
                                                    if (!dataRow.IsNull(reportableMode))
                                                    {
                                                        // Column 5 counts toward the total only when the
                                                        // shown column is non-null for that period.
                                                        if (!dataRow.IsNull(5)) total += (double)dataRow[5]; 
                                                        targetCell.Value = (double)dataRow[reportableMode];
                                                        targetCell.DecimalPoint = 4;
                                                    }
                                                }
                                            }
                                            // The comparison with zero is exact: periods whose
                                            // column 5 values are 10 and -10 sum to 0 and the line
                                            // is dropped, while a total of 0.0001 keeps it. The
                                            // line just written is the last row, so Count - 1
                                            // removes it.
                                            if (zeroSection == 1 && total == 0)
                                            {
                                                tableData.RemoveRow(tableData.Count - 1);
                                            }
                                        }
                                    }
                                }

                                // THE NON - LOC STREAMS, PLACE THESE AFTER THE GLOBAL ADDITION.

                                // Non - Local stream totals. Based upon amount sold to local market. 

                                // The loop ensures, that the global stream was actaully
                                // sold to the specific markets.
                                if (principalStreams.ContainsKey(nodeID))
                                {
                                    // The group total line reads the global node's own rows, keyed
                                    // by the group's global stream ID in the stream slot, which
                                    // matches the first pass taking column 4 of those rows as the
                                    // global ID. It follows the group's stream lines.
                                    lookup = (MultiIntHashtable)principalStreams[nodeID];

                                    lookupKey = new MultipleIntegerKey(3);
                                    lookupKey.SetValue(0, arrLine.GlobalStreamID);
                                    lookupKey.SetValue(1, market);
                                    lookupKey.SetValue(2, nodeID);

                                    if (lookup.ContainsKey(lookupKey))
                                    {
                                        modeRows = (Hashtable)lookup[lookupKey];
                                        // The cells are built as for a stream line, with the label
                                        // 'Total' where the stream source would be.
                                        total = 0.0;
                                        // Write out global group header for every local written out
                                        targetRow = tableData.AddRow();
                                        targetCell = targetRow.AddCell();
                                        targetCell.Bold = true;
                                        targetCell.Align = CellAlignment.AlignLeft;
                                        targetCell.Text = arrLine.Name;

                                        targetCell = targetRow.AddCell();
                                        targetCell.Bold = true;
                                        targetCell.Align = CellAlignment.AlignLeft;
                                        targetCell.Text = arrLine.Description;

                                        targetCell = targetRow.AddCell();
                                        targetCell.Align = CellAlignment.AlignLeft;
                                        targetCell.Bold = true;
                                        targetCell.Text = GetResourceString("Total");
                                        // print out the actual data, in the correct order.
                                        for (int period = 0; period < numPeriods; period++)
                                        {
                                            tmpID = periodIDs[period];
                                            targetCell = targetRow.AddCell();
                                            targetCell.Align = CellAlignment.AlignRight;

                                            if (modeRows.ContainsKey(tmpID))
                                            {
                                                dataRow = (DataRow)modeRows[tmpID];
                                                if (!dataRow.IsNull(reportableMode))
                                                {
                                                    if (!dataRow.IsNull(5)) total += (double)dataRow[5]; 
                                                    targetCell.Value = (double)dataRow[reportableMode];
                                                    targetCell.DecimalPoint = 4;
                                                }
                                            }
                                        }
                                        // The same zero rule as for stream lines, applied to the
                                        // total line.
                                        if (zeroSection == 1 && total == 0)
                                        {
                                            tableData.RemoveRow(tableData.Count - 1);
                                        }
                                    }
                                }
                            }
                        }
                        // An empty row with no cells separates markets; the one after the final
                        // market is removed below.
                        targetRow = tableData.AddRow();
                    }
                    // Remove TableData row if it is empty. Can be caused due to last line issue.
                    TableRow lastRow = (TableRow)tableData.Rows[tableData.Rows.Count-1];
                    // When any market was written, the last row is the separator added after the
                    // final market, and a row with no cells is dropped so the table does not end
                    // blank.
                    if (lastRow != null)
                    {
                        if (lastRow.Cells.Count == 0)
                        {
                            tableData.RemoveRow(tableData.Rows.Count-1);
                        }
                    }

                    // End of main structure.
                    // ==================================================================

                    if (tableDataList.Count == 1 && tableDataList.GetTable(0).Count == 2)
                    {
                        // Two rows are the header and underline added at the start. Each market
                        // leaves its heading row behind, so this happens when marketIDList held no
                        // markets, and the caller then gets an empty list rather than a headed
                        // table with no data.
                        tableDataList.Clear();
                    }

                    // Restores the caller's lookup option before the locks are released.
                    resManager.LookupOption = oldLookupOption;

                    // The list holds one table, or none when it was cleared above.
                    return tableDataList;
                }
            }
        }
        #endregion
    }
    #endregion
}
