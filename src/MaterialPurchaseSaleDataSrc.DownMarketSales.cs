/*
 * Builds one report table of sales to each market, with the local model's own sale rows totalled
 * alongside matching sale rows from other nodes. Rows from the PrSale table are first indexed
 * twice. One index is per market: it holds a list of stream groups, each keyed by the local
 * model's global stream ID, and collects the remote local streams that map onto that stream. The
 * other index is per node and maps a (stream, market, node) key to its data row. A pass over
 * marketIDList then emits, for each market, a heading, the stream rows and group totals, a market
 * subtotal, and either a spacer or the grand total.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Data;
using System.Resources;
using System.Text;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Linq;
namespace PimsReporting
{
    public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
    {
        /// <summary>
        /// Returns a list holding the single sales table, or an empty list when the table ends with
        /// only its header row. The cast to IHasNumberFormat and IPagingReport must succeed on
        /// pimsReport. dataSrcRefList must hold a UnitOfMeasureInfo at index 1 and a StreamDataSrc
        /// at index 3. periodIDs must hold at least one entry.
        /// </summary>
        protected TableDataList GetDownMarketSaleTables(IPimsTableReport pimsReport)
        {
            // The whole build runs under this instance's lock, and the data work runs under
            // dataSet's lock inside it. Other code that locks the same two objects is kept out
            // until the table is returned.
            lock (this)
            {
                // MultiPlant and MultiPeriodPlant models both count as multiperiod here; the only
                // effect is that the econ rate cell on group total rows is blanked.
                bool multiperiod = solutionInfo.GetModelType(solutionID) == ModelType.MultiPlant ||
                                   solutionInfo.GetModelType(solutionID) == ModelType.MultiPeriodPlant;
                int modelID = solutionInfo.GetGlobalModelID(solutionID);
                // When this setting equals 1, rows whose volume is zero are removed right after
                // being built. Subtotal and grand total rows are removed when both their volume
                // and weight sums are zero.
                int maskZeroSalesRows =
                    solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "ZeroPSSectionOn");
                // The report's number format is cloned so that forcing zero decimals here leaves
                // the report's own format object untouched; numInfo formats every scaled figure as
                // a whole number with group separators.
                NumberFormatInfo numInfo = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numInfo.NumberDecimalDigits = 0;
                // A second clone with three decimals is used only for the econ rate and the column
                // 10 value, which are shown unscaled with the "F" format.
                NumberFormatInfo numInfo3 = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numInfo3.NumberDecimalDigits = 3;
                string moneySymbol = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
                string timeSymbol = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
                string volSymbol = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
                string wgtSymbol = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");
                // mscale multiplies the volume-times-rate product in column 8; a value other than
                // 1 also adds the closing "!" note to the table.
                double mscale = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "MSCALE");
                string mscaletext = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MSCALETEXT");
                // If MSCALE is 1 - don't need to display the scale factor.
                if (mscale == 1.0)
                    mscaletext = moneySymbol;
                // Eleven headers, matching the eleven alignments and eleven column specs; the
                // first three columns share one caption. Column 8's caption uses mscaletext, which
                // the preceding check has replaced with the plain money symbol when no scaling
                // applies.
                string[] headers =
                {
                    GetResourceString("Product Sales"),
                    GetResourceString("Product Sales"),
                    GetResourceString("Product Sales"),
                    GetResourceString("Units"),
                    GetResourceString("Units") + "/" + timeSymbol, GetResourceString("Minimum"),
                    GetResourceString("Maximum"), moneySymbol + "/" + GetResourceString("Unit"),
                    mscaletext + "/" + timeSymbol, GetResourceString("Marg Val"),
                    GetResourceString("Weight")
                };
                // Alignment per column, by the same index as headers: the four text columns
                // (names, description, stream and unit) are left aligned and the seven numeric
                // columns are right aligned.
                CellAlignment[] aligns =
                {
                    CellAlignment.AlignLeft,
                    CellAlignment.AlignLeft,
                    CellAlignment.AlignLeft,
                    CellAlignment.AlignLeft,
                    CellAlignment.AlignRight,
                    CellAlignment.AlignRight,
                    CellAlignment.AlignRight,
                    CellAlignment.AlignRight,
                    CellAlignment.AlignRight,
                    CellAlignment.AlignRight,
                    CellAlignment.AlignRight
                };
                string uomDown = "";
                string uom = "";
                string title;
                TocItem tocItem;
                TableData salesTable;
                TableRow row;
                TableCell cell;
                string strDownSymbol = "";
                double std = 1;
                TableDataList tblsList = new TableDataList();
                // Fixed character positions for the eleven columns. Each spec is built from two
                // numbers: the first is a start position and the second is a width, so each column
                // ends one character before the next starts.
                FixPositionColumnSpec[] columnSpec = new FixPositionColumnSpec[11];

                // Setting up column spec for the table.
                columnSpec[0] = new FixPositionColumnSpec(2, 4);
                columnSpec[1] = new FixPositionColumnSpec(7, 21);
                columnSpec[2] = new FixPositionColumnSpec(29, 21);
                columnSpec[3] = new FixPositionColumnSpec(51, 10);
                // The seven numeric columns start at 62 and step by 12, giving starts of 62, 74,
                // 86, 98, 110, 122 and 134. Each is 11 wide, so the last ends at 145, with one
                // blank character between neighbours.
                int left = 62;
                int index;
                for (index = 0; index < 7; index++)
                    columnSpec[4 + index] = new FixPositionColumnSpec(left + index * 12, 11);

                // The table is created from the column layout above; every data row later fills
                // its cells left to right in this same column order.
                salesTable = (TableData) pimsReport.CreateTableData(columnSpec);

                // The table is put into the list before any rows exist, so the empty check at the
                // end can inspect it through the list.
                tblsList.AddExistedTable(salesTable);

                //Table title
                title = GetResourceString("Product Sales");
                salesTable.Title = title;

                //ToC entry
                tocItem = new TocItem();

                tocItem.TextName = title;
                // The anchor name is fixed, so the table-of-contents link for this table is the
                // same on every run.
                tocItem.AnchorName = "Product_Sales";
                // The ToC entry records the page that is current when the table is created.
                tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                salesTable.Anchor = tocItem;

                //Create table header row (use as helping function)
                TableRow headRow = salesTable.AddRow();
                // The header is row 0. A table count of 1 later means no other row survived, and
                // both the mscale note check and the final empty check rely on that.
                headRow.AsHead = true;
                headRow.AddHeads(headers, aligns, true);


                // These casts throw if dataSrcRefList holds other types at these positions;
                // unitsRef supplies units, volume-to-weight and standard conversion factors, and
                // sDSrc maps local streams to global ones.
                UnitOfMeasureInfo unitsRef = (UnitOfMeasureInfo) dataSrcRefList[1];
                StreamDataSrc sDSrc = (StreamDataSrc) dataSrcRefList[3];

                // Both the row selections and the hash building below read dataSet, so they stay
                // inside its lock until the method returns.
                lock (dataSet)
                {
                    DataTable table = dataSet.Tables["PrSale"];

                    // Only the local model's rows, in ReportOrder, are used to define the stream
                    // groups, so group order within a market follows ReportOrder.
                    DataRow[] sortRows = table.Select("NodeID=" + modelID, "ReportOrder");
                    // Need to order the rows for showing each group in down market correctly.
                    DataRow[] marketRows = table.Select(null, "NodeID, ReportOrder");
                    // This hash table will hold the sale rows of each node.
                    Hashtable globalStreamsHash = new Hashtable(50);
                    // Points to one node's (stream, market, node) to row table, fetched from
                    // globalStreamsHash by node ID.
                    MultiIntHashtable usedStreamsHash;

                    StreamIdentity stream;

                    // Maps market ID to an ArrayList of GlobalStreamGroup, in the order each group
                    // was first seen for that market.
                    Hashtable downMarketHash = new Hashtable();
                    // Maps (market, global stream) to its GlobalStreamGroup so each pair yields
                    // exactly one group, even if several rows repeat it.
                    MultiIntHashtable downMarketGroupStreams = new MultiIntHashtable(2);
                    ArrayList downMarketGroupStreamsList;
                    GlobalStreamGroup globalStreamGroup;
                    int stID, nodeID, mktID, gStID;
                    // Only the first period's volume-to-weight factors are used, even for
                    // multiperiod models.
                    int period = periodIDs[0];
                    ArrayList streamIDList;
                    DataRow nRow;
                    MultipleIntegerKey stKey, stKey1;
                    MultiIntHashtable uniqueStreams;
                    MultipleIntegerKey multiStreamGroupKey;
                    double octRate, lhs, vtw, weight, econRate;
                    // The "always" sums hold one market's subtotal and are zeroed after its
                    // subtotal row; the "tot" sums run across all markets until the grand total
                    // row.
                    double alwaysSum = 0;
                    double alwaysTValue = 0;
                    double alwaysWeight = 0;
                    double totSum = 0;
                    double totTValue = 0;
                    double totWeight = 0;

                    // Make sure the DataRow isn't a bad one (2 on previous query should not be null either)
                    foreach (DataRow row2 in sortRows)
                    {
                        // Rows missing the checked columns are skipped entirely. Column 2 is only
                        // checked here, never read; column 3 (node) is not needed because the
                        // selection already fixed the node to modelID.
                        if (!row2.IsNull(2) && !row2.IsNull(4) && !row2.IsNull(12) && !row2.IsNull(14))
                        {
                            // For local-model rows, column 4 is used directly as the global stream
                            // ID of the group.
                            gStID = (int) row2[4];
                            mktID = (int) row2[14];
                            // The first row seen for a market creates its group list; later rows
                            // for that market reuse it.
                            if (!downMarketHash.ContainsKey(mktID))
                            {
                                downMarketGroupStreamsList = new ArrayList(50);
                                downMarketHash.Add(mktID, downMarketGroupStreamsList);
                            }
                            else
                                downMarketGroupStreamsList = (ArrayList) downMarketHash[mktID];

                            // Key is (market, global stream), the same shape the remote pass below
                            // uses to find the group.
                            stKey = new MultipleIntegerKey(2);
                            stKey.SetValue(0, mktID);
                            stKey.SetValue(1, gStID);
                            // Duplicate rows for the same market and stream are ignored, so name,
                            // description and basis come from the first row in ReportOrder.
                            if (!downMarketGroupStreams.ContainsKey(stKey))
                            {
                                globalStreamGroup = new GlobalStreamGroup();

                                globalStreamGroup.GlobalStreamID = gStID;
                                globalStreamGroup.Name = (string) row2[12];

                                // Column 6 is read as a short; without a value the group keeps its
                                // default basis, which then never matches the Volume basis tests.
                                if (!row2.IsNull(6))
                                    globalStreamGroup.VWBasisID = (short) row2[6];

                                if (!row2.IsNull(13))
                                    globalStreamGroup.Description = (string) row2[13];

                                downMarketGroupStreams.Add(stKey, globalStreamGroup);
                                // The same group object goes into both the keyed map and the
                                // market's list, so streams added through the map later also
                                // appear when the list is walked.
                                downMarketGroupStreamsList.Add(globalStreamGroup);
                            }
                        }
                    }

                    // This eliminates problem of having a market customer and a depot
                    // under the same market. This would cause the depot number to override the
                    // market.
                    uniqueStreams = new MultiIntHashtable(3);
                    // All nodes' rows are walked ordered by NodeID then ReportOrder, so local
                    // streams join each group in that order and are printed in it.
                    foreach (DataRow row2 in marketRows)
                    {
                        // Same validity rules as above, plus column 3, which supplies the node ID
                        // here.
                        if (!row2.IsNull(2) && !row2.IsNull(3) && !row2.IsNull(4) && !row2.IsNull(12) && !row2.IsNull(14))
                        {
                            stID = (int) row2[4];
                            nodeID = (int) row2[3];
                            mktID = (int) row2[14];
                            // Translates the row's local stream on its own node into the global
                            // stream ID, so remote rows can be matched to the local model's
                            // groups.
                            gStID = sDSrc.GetGlobalStreamID(nodeID, stID);

                            stKey = new MultipleIntegerKey(2);
                            // If the row comes from a remote node, it must go into the hash.
                            if (nodeID != modelID)
                            {
                                stKey.SetValue(0, mktID);
                                stKey.SetValue(1, gStID);
                                // A remote stream is attached only when the local model has a
                                // group for the same market and global stream; otherwise it never
                                // prints, though its row is still indexed below.
                                if (downMarketGroupStreams.ContainsKey(stKey))
                                {
                                    globalStreamGroup =
                                        (GlobalStreamGroup) downMarketGroupStreams[stKey];

                                    multiStreamGroupKey = new MultipleIntegerKey(3);
                                    multiStreamGroupKey.SetValue(0, mktID);
                                    multiStreamGroupKey.SetValue(1, nodeID);
                                    multiStreamGroupKey.SetValue(2, stID);
                                    // Keyed by (market, node, local stream) so a repeated row
                                    // cannot add the same local stream twice to a group.
                                    if (!uniqueStreams.ContainsKey(multiStreamGroupKey))
                                    {
                                        stream = new StreamIdentity();
                                        stream.ID = stID;
                                        stream.NodeID = nodeID;
                                        stream.Name = (string) row2[12];

                                        if (!row2.IsNull(13))
                                            stream.Description = (string) row2[13];

                                        if (!row2.IsNull(6))
                                            stream.VWBasisID = (short) row2[6];
                                        // Local-model rows are never attached as local streams, so
                                        // a group's stream rows come only from other nodes and the
                                        // local figures appear only on its total row.
                                        globalStreamGroup.AddLocalStream(stream);
                                        uniqueStreams.Add(multiStreamGroupKey, multiStreamGroupKey);
                                    }
                                }
                            }

                            // Each node gets its own row table, created the first time that node
                            // is seen.
                            if (!globalStreamsHash.ContainsKey(nodeID))
                            {
                                usedStreamsHash = new MultiIntHashtable(3);
                                globalStreamsHash.Add(nodeID, usedStreamsHash);
                            }
                            else
                                usedStreamsHash = (MultiIntHashtable) globalStreamsHash[nodeID];

                            // Create the keys for the sale info table hashtable.

                            // Always starting stream ID.
                            stKey1 = new MultipleIntegerKey(3);
                            // The key order is (stream, market, node). The group total lookup
                            // builds the same key from the group's global stream ID, because for
                            // local-model rows column 4 is that ID.
                            stKey1.SetValue(0, stID);
                            stKey1.SetValue(1, mktID);
                            stKey1.SetValue(2, nodeID);
                            // Every valid row, local or remote, is stored here, which is the only
                            // place the output loops fetch data rows from.
                            usedStreamsHash.Add(stKey1, row2);
                        }
                    }

                    octRate = 0;
                    econRate = 0;
                    weight = 0;
                    // Counts markets processed so the grand total is written only after the last
                    // entry of marketIDList.
                    int marketCountForTotal = 0;

                    // Output order follows marketIDList, not the row order; a market with no rows
                    // still gets its heading, a subtotal row and a spacer or the grand total.
                    foreach (int intMarketID in marketIDList)
                    {
                        marketCountForTotal++;
                        row = salesTable.AddRow();
                        row.Bold = true;
                        cell = row.AddCell();
                        // The heading cell spans all eleven columns, so it is the only cell in its
                        // row.
                        cell.Span = headers.Length;
                        cell.Align = CellAlignment.AlignLeft;
                        cell.Text = GetResourceString("Sales to:") + " " + GetMarketDescription(intMarketID);

                        // Markets with no local-model sale rows have no groups and go straight to
                        // their subtotal, which keeps the zeros left from the last reset.
                        if (downMarketHash.ContainsKey(intMarketID))
                        {
                            downMarketGroupStreamsList = (ArrayList) downMarketHash[intMarketID];
                            // The subtotal's unit is fixed per market by the first qualifying
                            // group total row; it starts empty for each market that has groups.
                            string alwaysUom = "";
                            foreach (GlobalStreamGroup group in downMarketGroupStreamsList)
                            {
                                // index counts the stream rows currently shown for this group, so
                                // the name and description go only on the first kept row.
                                index = 0;
                                streamIDList = group.LocalStreamList;
                                bool addedTitle = false;
                                foreach (StreamIdentity st in streamIDList)
                                {
                                    // A node with no stored rows contributes nothing; a stream
                                    // also needs a row for this exact market.
                                    if (globalStreamsHash.ContainsKey(st.NodeID))
                                    {
                                        usedStreamsHash = (MultiIntHashtable) globalStreamsHash[st.NodeID];
                                        stKey1 = new MultipleIntegerKey(3);
                                        stKey1.SetValue(0, st.ID);
                                        stKey1.SetValue(1, intMarketID);
                                        stKey1.SetValue(2, st.NodeID);
                                        // Makes sure the table has data for the stream.
                                        if (usedStreamsHash.ContainsKey(stKey1))
                                        {
                                            // Incremented before the row is built; if masking
                                            // removes the row, the check near the end of the loop
                                            // handles the title.
                                            index++;
                                            nRow = (DataRow) usedStreamsHash[stKey1];
                                            row = salesTable.AddRow();
                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignLeft;
                                            cell.Bold = true;
                                            // Only the group's first shown stream row carries the
                                            // group name in column 0 and its description in column
                                            // 1; later rows leave them blank.
                                            if (index == 1)
                                            {
                                                cell.Text = group.Name;
                                                addedTitle = true;
                                            }

                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignLeft;
                                            cell.Bold = true;
                                            if (index == 1)
                                                cell.Text = group.Description;

                                            // Stream rows are labelled as "name from" followed by
                                            // the model name when the node is a model, or by
                                            // GetDepotDescription's text otherwise.
                                            bool isModelStream = solutionInfo.IsModelID(solutionID, st.NodeID);
                                            string strDown;
                                            if (isModelStream)
                                                strDown = st.Name + " " + GetResourceString("from") + " " +
                                                          solutionInfo.GetModelName(solutionID, st.NodeID);
                                            else
                                                strDown = st.Name + " " + GetResourceString("from") + " " +
                                                          solutionInfo.GetDepotDescription(solutionID, st.NodeID);

                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignLeft;
                                            cell.Bold = true;
                                            cell.Text = strDown;

                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignLeft;
                                            cell.Bold = true;

                                            // For a non-model node, the stream's unit comes from
                                            // the local model's units; for a model node it comes
                                            // from that node's own units. uomDown is the matching
                                            // node-level unit for stream 0.
                                            if (!isModelStream)
                                            {
                                                uom = unitsRef.GetUOM(modelID, st.ID, st.VWBasisID);
                                                uomDown = unitsRef.GetUOM(modelID, 0);
                                            }
                                            else
                                            {
                                                uom = unitsRef.GetUOM(st.NodeID, st.ID, st.VWBasisID);
                                                uomDown = unitsRef.GetUOM(st.NodeID, 0);
                                            }

                                            cell.Text = uom;
                                            // strDownSymbol is always the stream's unit on its own
                                            // node with basis 0; the weight column compares it
                                            // with uomDown.
                                            strDownSymbol = unitsRef.GetUOM(st.NodeID, st.ID, 0);


                                            weight = 0;
                                            // A value in column 17 flags the unit cell with "+"
                                            // and adds the matching note; AddNote is called once
                                            // per flagged row.
                                            if (!nRow.IsNull(17))
                                            {
                                                cell.FlagText = "+";
                                                salesTable.AddNote("+", "IDS_VOLUME_BASIS_PRICING");
                                                weight = unitsRef.GetVTW(st.NodeID, period, st.ID);
                                            }

                                            //download volume
                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignRight;
                                            // Reset before reading column 5, so a missing volume
                                            // counts as zero both for the product column and for
                                            // zero masking.
                                            octRate = 0;
                                            if (!nRow.IsNull(5))
                                            {
                                                octRate = (double) nRow[5];
                                                // Volumes are stored in thousandths of the shown
                                                // figure. For example, 0.25 is shown as 250 with
                                                // zero decimals.
                                                cell.Text = (octRate * 1000).ToString("N", numInfo);
                                            }

                                            //down price
                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignRight;
                                            // Columns 5 and 6 show data columns 8 and 9, scaled by
                                            // 1000 like the volume and left blank when null.
                                            if (!nRow.IsNull(8))
                                            {
                                                lhs = (double) nRow[8];
                                                cell.Text = (lhs * 1000).ToString("N", numInfo);
                                            }

                                            //margin value
                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignRight;
                                            if (!nRow.IsNull(9))
                                            {
                                                lhs = (double) nRow[9];
                                                cell.Text = (lhs * 1000).ToString("N", numInfo);
                                            }

                                            //econ rate
                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignRight;
                                            // econRate is set only when column 7 has a value; the
                                            // product column below checks the same column, so a
                                            // stale rate from an earlier row is never used.
                                            if (!nRow.IsNull(7))
                                            {
                                                lhs = (double) nRow[7];
                                                econRate = lhs;
                                                cell.Text = lhs.ToString("F", numInfo3);
                                            }

                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignRight;
                                            if (!nRow.IsNull(5) && !nRow.IsNull(7))
                                            {
                                                // Value is volume times rate times mscale, scaled by
                                                // 1000. For example, 0.25 × 40 × 0.001 = 0.01, shown
                                                // as 10.
                                                lhs = octRate * econRate * mscale;
                                                cell.Text = (lhs * 1000).ToString("N", numInfo);
                                            }

                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignRight;
                                            if (!nRow.IsNull(10))
                                            {
                                                lhs = (double) nRow[10];
                                                // A zero in column 10 is left blank rather than
                                                // printed as 0.000.
                                                if (lhs != 0)
                                                    cell.Text = lhs.ToString("F", numInfo3);
                                            }

                                            cell = row.AddCell();
                                            cell.Align = CellAlignment.AlignRight;
                                            if (!nRow.IsNull(5))
                                            {
                                                vtw = unitsRef.GetVTW(st.NodeID, period, st.ID);
                                                // Weight comes from the volume-to-weight factor on a
                                                // Volume basis, from the standard conversion when
                                                // the two units differ, and is otherwise the volume
                                                // itself. For example, 0.25 with a factor of 0.8
                                                // gives 0.2, shown as 200.
                                                if (st.VWBasisID == (int) ModelFunctionBasisType.Volume)
                                                    lhs = octRate * vtw;
                                                else if (uomDown != strDownSymbol)
                                                {
                                                    std = unitsRef.GetSTDCONV(st.NodeID, st.ID, 0);
                                                    lhs = octRate * std;
                                                }
                                                else
                                                    lhs = octRate;
                                                cell.Text = (lhs * 1000).ToString("N", numInfo);
                                            }

                                            // flag for masking zero
                                            if (maskZeroSalesRows == 1 && octRate == 0)
                                            {
                                                // The row just built is the table's last row, so
                                                // removing Count − 1 drops exactly it.
                                                salesTable.RemoveRow(salesTable.Count - 1);
                                                // If the removed row held the group title, the count
                                                // resets so the next kept row, or the group total,
                                                // shows the name instead.
                                                if (index == 1)
                                                {
                                                    index = 0;
                                                    addedTitle = false;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Now display a sum for the group of streams if the global stream isn't
                                //	really just a local.
                                if (globalStreamsHash.ContainsKey(modelID))
                                {
                                    // The group total row uses the local model's own row for this
                                    // global stream and market.
                                    usedStreamsHash = (MultiIntHashtable) globalStreamsHash[modelID];
                                    stKey1 = new MultipleIntegerKey(3);
                                    stKey1.SetValue(0, group.GlobalStreamID);
                                    stKey1.SetValue(1, intMarketID);
                                    stKey1.SetValue(2, modelID);

                                    // Without such a row the group prints only its stream rows,
                                    // with no total and no addition to the sums.
                                    if (usedStreamsHash.ContainsKey(stKey1))
                                    {
                                        nRow = (DataRow) usedStreamsHash[stKey1];
                                        row = salesTable.AddRow();
                                        cell = row.AddCell();
                                        cell.Bold = true;
                                        cell.Align = CellAlignment.AlignLeft;
                                        // The total row carries the group name and description
                                        // only when no stream row already shows them.
                                        if (!addedTitle)
                                            cell.Text = group.Name;
                                        cell = row.AddCell();
                                        cell.Bold = true;
                                        cell.Align = CellAlignment.AlignLeft;
                                        if (!addedTitle)
                                            cell.Text = group.Description;
                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignLeft;
                                        cell.Bold = true;
                                        cell.Text = GetResourceString("Total");
                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignLeft;
                                        cell.Bold = true;

                                        // The total's unit comes from the local model's units for
                                        // the global stream with the group's basis.
                                        uom = unitsRef.GetUOM(modelID, group.GlobalStreamID, group.VWBasisID);
                                        cell.Text = uom;
                                        string symbol;
                                        // The expected unit is the model's volume symbol for
                                        // Volume-basis groups and its weight symbol for all
                                        // others.
                                        if (group.VWBasisID == (short) ModelFunctionBasisType.Volume)
                                            symbol = volSymbol;
                                        else
                                            symbol = wgtSymbol;
                                        // The always section is defined as all streams of the uom of the overall
                                        //	section (the first free stream).  If it is not then it is not added to
                                        //	always sum as well as after (total) mean that a '*' will be added to
                                        //	the stream.
                                        if (alwaysUom == "" && !sDSrc.IsStreamGas(modelID, group.GlobalStreamID) &&
                                            uom.Equals(symbol))
                                            alwaysUom = uom;
                                        // For example, if the first qualifying non-gas total is in
                                        // the volume symbol, later totals in a weight unit, or for
                                        // gas streams, get "*" and stay out of the volume sums.
                                        bool isConversionAlways = true;
                                        // Any unit other than alwaysUom, or any gas stream, marks
                                        // the row as excluded. This includes the case where
                                        // alwaysUom is still empty because no group has qualified
                                        // yet.
                                        if (uom != alwaysUom || sDSrc.IsStreamGas(modelID, group.GlobalStreamID))
                                        {
                                            cell.FlagText = "*";
                                            salesTable.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
                                            isConversionAlways = false;
                                        }

                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignRight;
                                        octRate = 0;
                                        if (!nRow.IsNull(5))
                                        {
                                            octRate = (double) nRow[5];
                                            cell.Text = (octRate * 1000).ToString("N", numInfo);

                                            // Only the volume sums depend on isConversionAlways;
                                            // the value and weight sums below are added for every
                                            // total row that has the needed columns.
                                            if (isConversionAlways)
                                            {
                                                alwaysSum += octRate;
                                                totSum += octRate;
                                            }
                                        }

                                        //down price
                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignRight;
                                        if (!nRow.IsNull(8))
                                        {
                                            lhs = (double) nRow[8];
                                            cell.Text = (lhs * 1000).ToString("N", numInfo);
                                        }

                                        //margin value
                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignRight;
                                        if (!nRow.IsNull(9))
                                        {
                                            lhs = (double) nRow[9];
                                            cell.Text = (lhs * 1000).ToString("N", numInfo);
                                        }

                                        //econ rate

                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignRight;
                                        if (!nRow.IsNull(7))
                                        {
                                            // The weight here is the volume-to-weight factor of
                                            // the group's global stream on the local model.
                                            weight = unitsRef.GetVTW(modelID, period, group.GlobalStreamID);
                                            // When column 17 is present and the factor is nonzero,
                                            // the rate is column 17 divided by the global stream's
                                            // volume-to-weight factor. For example, 36 / 0.9 gives
                                            // 40. Otherwise column 7 is used as is.
                                            if (!nRow.IsNull(17) && weight != 0)
                                                lhs = ((double) nRow[17]) / weight;
                                            else
                                                lhs = (double) nRow[7];

                                            econRate = lhs;
                                            cell.Text = lhs.ToString("F", numInfo3);

                                            // The rate is still kept for the value column; only
                                            // its display is blanked for multiperiod models.
                                            if (multiperiod)
                                                cell.Text = "";
                                        }

                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignRight;
                                        if (!nRow.IsNull(5) && !nRow.IsNull(7))
                                        {
                                            // Same product as on stream rows, but here it also
                                            // feeds the market and grand value sums.
                                            lhs = octRate * econRate * mscale;
                                            cell.Text = (lhs * 1000).ToString("N", numInfo);
                                            alwaysTValue += lhs;
                                            totTValue += lhs;
                                        }

                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignRight;
                                        if (!nRow.IsNull(10))
                                        {
                                            lhs = (double) nRow[10];
                                            if (lhs != 0)
                                                cell.Text = lhs.ToString("F", numInfo3);
                                        }

                                        cell = row.AddCell();
                                        cell.Align = CellAlignment.AlignRight;
                                        if (!nRow.IsNull(5))
                                        {
                                            vtw = unitsRef.GetVTW(modelID, period, group.GlobalStreamID);
                                            // Same weight rules as the stream rows, but units,
                                            // factor and conversion all come from the local model
                                            // for the group's global stream.
                                            if (group.VWBasisID == (int) ModelFunctionBasisType.Volume)
                                                lhs = octRate * vtw;
                                            else if (unitsRef.GetUOM(modelID, 0) != unitsRef.GetUOM(modelID, group.GlobalStreamID, 0))
                                            {
                                                std = unitsRef.GetSTDCONV(modelID, group.GlobalStreamID, 0);
                                                lhs = octRate * std;
                                            }
                                            else
                                                lhs = octRate;
                                            cell.Text = (lhs * 1000).ToString("N", numInfo);
                                            // The weight sums take this row's weight in unscaled
                                            // form and are scaled by 1000 only when printed.
                                            alwaysWeight += lhs;
                                            totWeight += lhs;
                                        }

                                        // flag for masking zero
                                        if (maskZeroSalesRows == 1 && octRate == 0)
                                            salesTable.RemoveRow(salesTable.Count - 1);
                                    }
                                }
                            }
                        }

                        // Market subtotal row: empty cells in columns 0 to 3 and 5 to 7 and 9,
                        // with the volume, value and weight sums in columns 4, 8 and 10.
                        row = salesTable.AddRow();
                        row.Bold = true;
                        row.AddCell();
                        row.AddCell();
                        row.AddCell();
                        row.AddCell();
                        cell = row.AddCell();
                        cell.Align = CellAlignment.AlignRight;
                        cell.Text = (alwaysSum * 1000).ToString("N", numInfo);
                        row.AddCell();
                        row.AddCell();
                        row.AddCell();
                        cell = row.AddCell();
                        cell.Align = CellAlignment.AlignRight;
                        cell.Text = (alwaysTValue * 1000).ToString("N", numInfo);
                        row.AddCell();
                        cell = row.AddCell();
                        cell.Align = CellAlignment.AlignRight;
                        cell.Text = (alwaysWeight * 1000).ToString("N", numInfo);


                        // The subtotal is masked only when both volume and weight sums are zero; a
                        // nonzero value alone does not keep it.
                        if (maskZeroSalesRows == 1 && alwaysSum == 0 && alwaysWeight == 0)
                            salesTable.RemoveRow(salesTable.Count - 1);

                        // Cleared so the next market's subtotal starts from zero; the grand total
                        // sums keep running.
                        alwaysSum = 0;
                        alwaysTValue = 0;
                        alwaysWeight = 0;

                        // True only on the last pass through marketIDList, so the grand total
                        // appears once after the final subtotal.
                        if (marketCountForTotal == marketIDList.Count)
                        {
                            row = salesTable.AddRow();
                            row.Bold = true;
                            row.AddCell();
                            row.AddCell();
                            cell = row.AddCell();
                            cell.Text = GetResourceString("Total Sales");
                            cell.Align = CellAlignment.AlignLeft;
                            cell = row.AddCell();
                            // Column 3 is left empty and column 4 holds the grand volume, matching
                            // the subtotal row's layout.
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            cell.Text = (totSum * 1000).ToString(
                                "N",
                                numInfo
                            );
                            row.AddCell();
                            row.AddCell();
                            row.AddCell();
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            cell.Text = (totTValue * 1000).ToString(
                                "N",
                                numInfo
                            );
                            row.AddCell();
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            cell.Text = (totWeight * 1000).ToString(
                                "N",
                                numInfo
                            );
                            // Masked on the same rule as subtotals, with both grand volume and
                            // weight zero.
                            if (maskZeroSalesRows == 1 && totSum == 0 && totWeight == 0)
                                salesTable.RemoveRow(salesTable.Count - 1);
                            // Reset after printing, although no further market follows in this
                            // call.
                            totSum = 0;
                            totTValue = 0;
                            totWeight = 0;
                        }
                        else
                        {
                            // A blank full-width row separates one market's block from the next;
                            // only the last market gets the grand total instead.
                            row = salesTable.AddRow();
                            cell = row.AddCell();
                            cell.Span = headers.Length;
                        }
                    }

                    // The note is added only when mscale is not 1 and the table has more than its
                    // header row.
                    if (salesTable.Count > 1 && mscale != 1)
                    {
                        // Add one final note, that the mscale factor has been used for almost everything in this report.
                        string n1String = resManager.GetString("IDS_MSCALE_FACTOR");
                        string n = GetResourceString("Note:") + " " + n1String;
                        // The "!" note and its active flag are added once, after all rows.
                        salesTable.AddNote("!", n);
                        salesTable.AddActiveFlag("!");
                    }

                    // Pretty much an empty table, eliminate it.
                    if (tblsList.Count == 1 && tblsList.GetTable(0).Count == 1)
                        tblsList.Clear();

                    // With one or more markets the heading rows keep the table, so the list is
                    // emptied only when marketIDList is empty.
                    return tblsList;
                }
            }
        }
    }
}
