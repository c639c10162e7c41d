/*
 * Builds the purchase and sale sections of the material purchase/sale report as TableDataList
 * objects, plus one demand table for each market group row. The across method gives each period
 * its own column. The down method shows activity, cost or price, limits and fixed charge for the
 * first period only. Both purchase/sale methods filter PrPurchase or PrSale rows for a node, index
 * them by stream and market, merge adjacent entries of the same stream into one printed row, and
 * append a transfer table for multi-plant models. Each method holds a lock on the instance for its
 * whole run, and the purchase/sale methods switch the resource manager's lookup option and restore
 * it before returning.
 */
#region Imports

using System;
using System.Data;
using System.Collections;
using System.Globalization;
using PimsReporting.CaseComparison;

#endregion Imports

namespace PimsReporting
{
	/// <summary>
	/// MaterialPurchaseSaleDataSrc provides implementation for material purchase, sale report.
	/// It gets necessary information and send it to material purchase sale report which is a 
	/// subclass of PimsTableReport.
	/// </summary>
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		#region Public Methods

		/// <summary>
		/// This method returns the stream across the doamin USAGE table in the form TableDataList, including 
		/// the stream name, description and volume. 
		/// </summary>
		/// <param name="pimsReport">
		/// The report that ReportObjects will be printed on.
		/// </param>
		/// <param name="sectionName">
		/// The section name to be printed on the report.
		/// </param>
		/// <param name="nodeID">
		/// Input NodeID.
		/// </param>
		/// <param name="forSale">
		/// Specifies the flag for lists of sale/purchase streams(true=sale, false=purchase)
		/// </param>
		/// <param name="forGlobal">
		/// Specifies the flag for lists of global streams(true=global, false=local)
		/// </param>
		/// <param name="forHtml">
		/// Specifies the flag for HTML report(true=HTML, false=plain text)
		/// </param>
		/// <param name="forPricing">
		/// Specifies the flag for various sections in global material blend report(true=global material blend report, false=NOT)
		/// </param>
		/// <returns>
		/// The TableDataList object.
		/// </returns>
		protected TableDataList GetAcrossPurchaseSaleSheets(IPimsTableReport pimsReport, string sectionName, int nodeID, bool forSale, bool forGlobal, bool forHtml, bool forPricing)
		{
            // The instance lock serializes calls because the body changes resManager.LookupOption,
            // which every other lookup on this instance also sees until the saved value is written
            // back just before the return.
            lock (this)
            {
                StringLookupOptionType savedOpt = this.resManager.LookupOption;
                // Plain-text output sends resource strings through the upper-case converter, so
                // every title and heading fetched by GetResourceString below comes back upper
                // case; HTML keeps the stored case.
                if (!forHtml)
                {
                    resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                }

                // Settings are read from a model node: a nodeID that already names a model is used
                // as is, otherwise the solution's global model stands in.
                bool nodeIsModel = this.solutionInfo.IsModelID(this.solutionID, nodeID);
                int globalModelID;
                if (!nodeIsModel)
                {
                    globalModelID = this.solutionInfo.GetGlobalModelID(this.solutionID);
                }
                else
                {
                    globalModelID = nodeID;
                }

                // When ZeroPSSectionOn is 1, a product row whose column-5 volume sums to zero over
                // all periods is removed after being written; any other value keeps such rows.
                int zeroPSSectionOn = this.solutionInfo.GetIntegerSetting(this.solutionID, this.caseID, globalModelID, "ZeroPSSectionOn");
                int numPeriod = this.solutionInfo.PeriodNumber(this.solutionID, this.caseID);
                // Heading and alignment arrays hold the name and description columns followed by
                // one entry per period, so three periods need five entries.
                string[] periodHeadings = new string[numPeriod + 2];
                CellAlignment[] periodAligns = new CellAlignment[numPeriod + 2];

                //Create formatter for HTML.
                NumberFormatInfo nf3 = null;
                if (forHtml)
                {
                    // The report's number format is cloned so that the three-decimal setting
                    // applies only to the HTML cells written here and leaves the report's own
                    // format unchanged.
                    nf3 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                    nf3.NumberDecimalDigits = 3;
                }

                TableData tableData;
                TableRow tableRow;
                TableCell tableCell;
                TableDataList tableDataList = new TableDataList();

                // Plain-text layout: the name column starts at 1 with width 4, the description at
                // 6 with width 21, and period columns start at 29 and step by 12 with width 11, so
                // three periods sit at 29, 41 and 53.
                FixPositionColumnSpec[] columnSpecsList1 = new FixPositionColumnSpec[2 + numPeriod];
                columnSpecsList1[0] = new FixPositionColumnSpec(1, 4);
                columnSpecsList1[1] = new FixPositionColumnSpec(6, 21);
                int startNum = 29;
                for (int i = 0; i < numPeriod; i++)
                {
                    columnSpecsList1[2 + i] = new FixPositionColumnSpec(startNum + i * 12, 11);
                }

                // The main table joins the list at once; later steps fill it in place and may
                // append a transfer table after it.
                tableData = pimsReport.CreateTableData(columnSpecsList1);
                tableDataList.AddExistedTable(tableData);

                string titleStr;
                // Sales always get the Product Sales title whatever forGlobal says, and purchases
                // choose between the Feedstock and Global titles. The rate unit text is appended
                // in upper case except on pricing sheets.
                if (!forSale)
                {
                    if (!forGlobal)
                    {
                        titleStr = GetResourceString("Feedstock Purchases")
                            + (forPricing ? "" : " " + this.solutionInfo.UomRateText.ToUpper());
                    }
                    else
                    {
                        titleStr = GetResourceString("Global Purchases")
                            + (forPricing ? "" : " " + this.solutionInfo.UomRateText.ToUpper());
                    }
                }
                else
                {
                    titleStr = GetResourceString("Product Sales")
                        + (forPricing ? "" : " " + this.solutionInfo.UomRateText.ToUpper());
                }

                // In HTML the title goes on the table with a table-of-contents anchor, not in the
                // first heading cell; global purchases use the same Feedstock_Purchases anchor
                // name as local ones.
                if (forHtml)
                {
                    periodHeadings[0] = "";
                    tableData.Title = titleStr;

                    TocItem tocItem = new TocItem();
                    if (!forSale)
                        tocItem.AnchorName = "Feedstock_Purchases";
                    else
                        tocItem.AnchorName = "Product_Sales";

                    tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                    tocItem.TextName = titleStr;

                    tableData.Anchor = tocItem;
                }
                else
                {
                    periodHeadings[0] = titleStr;
                }

                // Both text columns are left aligned, and the description column gets a blank
                // heading.
                periodHeadings[1] = ""; periodAligns[0] = CellAlignment.AlignLeft; periodAligns[1] = CellAlignment.AlignLeft;

                int ind = 2;
                for (int i = 0; i < numPeriod; i++)
                {
                    periodAligns[ind + i] = CellAlignment.AlignRight;
                    // Period descriptions are filled in for HTML and for purchases; a plain-text
                    // sales sheet leaves those heading entries unset.
                    if (forHtml || !forSale)
                        periodHeadings[ind + i] = this.solutionInfo.PeriodDescription(solutionID, caseID, i);
                }

                //Add row headings.
                int startRow = tableData.Count;
                // startRow is read before the heading row is added, so the row range used for
                // global padding further down includes the heading.
                tableRow = tableData.AddRow();
                tableRow.AsHead = true;
                tableRow.AddHeads(periodHeadings, periodAligns, true);

                UnitOfMeasureInfo unitInfo = (UnitOfMeasureInfo)this.dataSrcRefList[1];
                // Slot 2 of dataSrcRefList holds the transfer source, which is used only for
                // multi-plant models below.
                TransferDataSrc transferDataSrc = (TransferDataSrc)this.dataSrcRefList[2];

                DataRow[] dataRows;
                // DoNodeFiltering limits the purchase or sale table to rows for nodeID. Fields are
                // read by column position below, so the column order of PrPurchase and PrSale must
                // hold.
                if (!forSale)
                {
                    dataRows = DoNodeFiltering("PrPurchase", nodeID, null);
                }
                else
                {
                    dataRows = DoNodeFiltering("PrSale", nodeID, null);
                }

                //Store sale/purchase streams and corresponding period volumes in a Hastable for volume information.
                MultiIntHashtable ht = new MultiIntHashtable(2);
                //store the list of sale/purchase petroleum streams with volume 
                ArrayList productList = new ArrayList(100);
                // Rows without a period (column 2), a stream ID (column 4) or a name (column 12)
                // are skipped and never reach the sheet.
                foreach (DataRow dr in dataRows)
                {
                    if (!dr.IsNull(2) && !dr.IsNull(4) && !dr.IsNull(12))
                    {
                        int periodId = (int)dr[2];
                        int sid = (int)dr[4];

                        int marketId;
                        // Only sales are split by market. Purchases, and sales rows with no market
                        // in column 14, use -1, so all purchase rows of one stream land under a
                        // single key.
                        if (forSale)
                        {
                            if (!dr.IsNull(14))
                                marketId = (int)dr[14];
                            else
                                marketId = -1;
                        }
                        else
                        {
                            marketId = -1;
                        }

                        // The key pairs stream ID and market ID; for example, stream 10 sold to
                        // markets 1 and 2 gives two keys and two productList entries.
                        MultipleIntegerKey key = new MultipleIntegerKey(2);
                        key.SetValue(0, sid);
                        key.SetValue(1, marketId);

                        Hashtable productTable;

                        // The first row for a key creates its per-period table and a
                        // StreamIdentity holding name, description and the optional column 6 and
                        // 11 values. productList keeps keys in first-seen order, and the merge
                        // step below depends on that order.
                        if (!ht.ContainsKey(key))
                        {
                            //Create the Hashtable which stores a given product with different periods for volume.
                            productTable = new Hashtable(50);
                            ht.Add(key, productTable);
                            StreamIdentity sid_Renamed = new StreamIdentity();

                            sid_Renamed.ID = sid;
                            sid_Renamed.MarketID = marketId;
                            sid_Renamed.Name = (string)dr[12];
                            if (!dr.IsNull(13))
                                sid_Renamed.Description = (string)dr[13];
                            if (!dr.IsNull(6))
                                sid_Renamed.VWBasisID = (short)dr[6];
                            if (!dr.IsNull(11))
                                sid_Renamed.GroupID = (short)dr[11];

                            productList.Add(sid_Renamed);
                        }
                        else
                        {
                            productTable = (Hashtable)ht[key];
                        }

                        // Only the first row for each period is kept; later rows with the same key
                        // and period are ignored.
                        if (!productTable.ContainsKey(periodId))
                        {
                            productTable.Add(periodId, dr);
                        }
                    }
                }

                //volInd is the index to get column volume depending on sale/purchase(5) or pricing(7) sheet
                int volInd = 5;
                // Sale/purchase sheets display column 5 and pricing sheets display column 7, while
                // column 5 still feeds the zero-volume test in both cases.
                if (forPricing)
                    volInd = 7;

                // These accumulators hold one printed row; they gather values across adjacent
                // productList entries of the same stream and are zeroed once that row is written.
                double[] periodVolTons = new double[numPeriod];
                double[] periodVolBbls = new double[numPeriod];
                for (int i = 0; i < numPeriod; i++)
                {
                    periodVolTons[i] = 0;
                    periodVolBbls[i] = 0;
                }

                // Plain text gets an underline row below the headings.
                if (!forHtml)
                {
                    //Add underline row
                    tableRow = tableData.AddRow();
                    tableCell = PimsReporting.CaseComparison.Util.StdUnderlineCell(tableRow);
                }

                //Get corresponding period volume by accessing each petroleum stream in productList
                for (int i = 0; i < productList.Count; i++)
                {
                    // Each entry adds its period values to the accumulators, and a row is written
                    // only when the entry closes a run of entries with the same stream ID.
                    StreamIdentity si = (StreamIdentity)productList[i];

                    MultipleIntegerKey key = new MultipleIntegerKey(2);
                    key.SetValue(0, si.ID);
                    key.SetValue(1, si.MarketID);

                    // Every productList entry was put into ht with its key, so this lookup finds
                    // the period table for each entry.
                    if (ht.ContainsKey(key))
                    {
                        Hashtable productTable = (Hashtable)ht[key];
                        for (int j = 0; j < numPeriod; j++)
                        {
                            // periodIDs turns column index j into the period ID under which rows
                            // were stored.
                            int periodId = periodIDs[j];
                            if (productTable.ContainsKey(periodId))
                            {
                                // Data row with relevant periodId
                                DataRow dr = (System.Data.DataRow)productTable[periodId];
                                if (!dr.IsNull(volInd))
                                {
                                    double doubleValue = (double)dr[volInd];
                                    // Sheet values add up across the markets of a stream, but
                                    // pricing values are overwritten, so the last market entry's
                                    // column-7 value is shown. For example, markets with 3.0 and
                                    // 2.0 show 5.0 on a sheet and 2.0 on a pricing page.
                                    if (!forPricing)
                                    {
                                        periodVolTons[j] += doubleValue; //VOLTONS
                                    }
                                    else
                                    {
                                        periodVolTons[j] = doubleValue; //VOLTONS
                                    }
                                }

                                if (!dr.IsNull(5))
                                {
                                    double doubleValue = (double)dr[5];
                                    periodVolBbls[j] += doubleValue;
                                }
                            }
                        }

                        // ignoreMe is true when this entry ends a run: the next entry has a
                        // different stream ID, or there is no next entry. Only adjacent entries
                        // merge, so a stream whose market entries are separated by another stream
                        // in productList prints more than one row.
                        bool ignoreMe = false;
                        if (i < (productList.Count - 1))
                        {
                            StreamIdentity nextSi = (StreamIdentity)productList[i + 1];
                            if (nextSi.ID != si.ID)
                            {
                                ignoreMe = true;
                            }
                        }
                        else
                        {
                            ignoreMe = true;
                        }

                        //in case several units are sold/buy to many different places and have other demand.
                        if (ignoreMe)
                        {
                            // Add table rows
                            tableRow = tableData.AddRow();

                            // Add product names
                            tableCell = tableRow.AddCell();
                            // Name and description come from the last entry of the run, which has
                            // the same stream ID as the entries before it.
                            tableCell.Align = CellAlignment.AlignLeft;
                            tableCell.Bold = true;
                            tableCell.Text = si.Name;

                            // Add product description
                            tableCell = tableRow.AddCell();
                            tableCell.Align = CellAlignment.AlignLeft;
                            tableCell.Bold = true;
                            tableCell.Text = si.Description;

                            double totalVol = 0.0;

                            // Add product volumes
                            for (int j = 0; j < numPeriod; j++)
                            {
                                tableCell = tableRow.AddCell();
                                tableCell.Align = CellAlignment.AlignRight;
                                // Plain text stores the number with four decimals; HTML writes
                                // text with the three-decimal format, so 5.0 becomes "5.000".
                                if (!forHtml)
                                {
                                    tableCell.Value = periodVolTons[j];
                                    tableCell.DecimalPoint = 4;
                                }
                                else
                                    tableCell.Text = periodVolTons[j].ToString("F", nf3);

                                // totalVol sums column 5 over every period of the merged row and
                                // is used only for the zero-row test.
                                totalVol += periodVolBbls[j];

                                // Zeroing each period here starts the next run from empty
                                // accumulators.
                                periodVolTons[j] = 0;
                                periodVolBbls[j] = 0;

                            } // for (int j = 0; j < numPeriod; j++)

                            // The row has already been added, so it is removed again; with
                            // ZeroPSSectionOn at 1, a stream with no column-5 volume in any period
                            // drops out of the sheet.
                            if (zeroPSSectionOn == 1 && totalVol == 0.0)
                            {
                                tableData.RemoveRow(tableData.Count - 1);
                            }

                        } // if (ignoreMe)

                    } // if (ht.ContainsKey(key))

                } // for (int i = 0; i < productList.Count; i++)

                // endRow marks the end of the heading, underline and product rows written above.
                int endRow = tableData.Count;

                //For GlobalMaterialBlendReport
                //Just add this for the across product reports.
                //For purchases - need 2 blank cells at end of each row
                if ((endRow - startRow) > 0 & forGlobal & !forHtml)
                {
                    // On plain-text global sheets, each row in the range with more than two cells
                    // gets AddCell(2) appended at its end; the underline row is left alone.
                    for (int i = startRow; i < endRow; i++)
                    {
                        tableRow = tableData.GetRow(i);
                        if (tableRow.Count > 2)
                        {
                            tableRow.AddCell(2);
                        }
                    }
                }

                //Add table data for transfer summary
                if (this.solutionInfo.GetModelType(solutionID) == ModelType.MultiPlant || this.solutionInfo.GetModelType(solutionID) == ModelType.MultiPeriodPlant)
                {
                    // Only local sheets of MultiPlant or MultiPeriodPlant models get the transfer
                    // table, and it stays on the same page as the main table.
                    if (!forGlobal)
                    {
                        tableData = transferDataSrc.GetAcrossPurchSaleTransferSheetData(pimsReport, nodeID, forSale, forHtml, forPricing);
                        tableData.StartNewPage = false;
                        tableDataList.AddExistedTable(tableData);
                    }
                }

                // A list whose only table holds just the heading row is emptied, so the caller
                // receives no section. In plain text the underline row keeps the row count at two
                // or more, so this happens only for HTML sheets with no product rows and no
                // transfer table.
                if (tableDataList.Count == 1 && tableDataList.GetTable(0).Count == 1)
                    tableDataList.Clear();

                // Restoring the option saved on entry means later lookups on this instance use the
                // caller's case setting again.
                resManager.LookupOption = savedOpt; // Restore original case

                return tableDataList;

            } // lock(this)

        } // getAnAcrossPruchaseSaleSheet

		/// <summary>
		/// This method returns the stream across the doamin USAGE table in the form TableDataList, including 
		/// the stream name, description and volume. 
		/// </summary>
		/// <param name="pimsReport">
		/// The report that ReportObjects will be printed on.
		/// </param>
		/// <param name="sectionName">
		/// The section name to be printed on the report.
		/// </param>
		/// <param name="nodeID">
		/// Input NodeID.
		/// </param>
		/// <param name="forSale">
		/// Specifies the flag for lists of sale/purchase streams(true=sale, false=purchase)
		/// </param>
		/// <param name="forGlobal">
		/// Specifies the flag for lists of global streams(true=global, false=local)
		/// </param>
		/// <param name="forHtml">
		/// Specifies the flag for HTML report(true=HTML, false=plain text)
		/// </param> 
		/// <param name="forPricing">
		/// Specifies the flag for various sections in global material blend report(true=global material blend report, false=NOT)
		/// </param>
		/// <returns>
		/// The TableDataList object.
		/// </returns>
		protected TableDataList GetDownPurchaseSaleSheets(IPimsTableReport pimsReport, string sectionName, int nodeID, bool forSale, bool forGlobal, bool forHtml, bool forPricing)
		{
            // The lock serializes calls because resManager.LookupOption is changed for the whole
            // body and restored only at the end.
            lock (this)
            {
                StringLookupOptionType savedOpt = this.resManager.LookupOption;
                // Plain text gets upper-case resource strings for the headings and title fetched
                // below.
                if (!forHtml)
                {
                    resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                }

                // ZeroPSSectionOn and MSCALE are both read from this model: nodeID when it is a
                // model, otherwise the global model.
                bool nodeIsModel = this.solutionInfo.IsModelID(this.solutionID, nodeID);
                int globalModelID;
                if (!nodeIsModel)
                {
                    globalModelID = this.solutionInfo.GetGlobalModelID(this.solutionID);
                }
                else
                {
                    globalModelID = nodeID;
                }

                // Here ZeroPSSectionOn is checked against the merged row's summed column-5
                // activity.
                int zeroPSSectionOn = this.solutionInfo.GetIntegerSetting(this.solutionID, this.caseID, globalModelID, "ZeroPSSectionOn");

                //Streams
                //We need slightly different headings for sale/purchase streams
                string tradeDescr = GetResourceString("Cost");
                // The fourth heading reads Price for sales and Cost for purchases.
                if (forSale)
                    tradeDescr = GetResourceString("Price");

                // The seven headings match the seven columns: name, description, activity, cost or
                // price, min, max and DJ. The first entry is replaced by the real title or left
                // blank below.
                string[] headings = new string[]{
						GetResourceString("Feedstock Purchases"), "", GetResourceString("Activity"), tradeDescr,GetResourceString("Min"), GetResourceString("Max"), GetResourceString("DJ")};

                CellAlignment[] bVAligns = new CellAlignment[]{CellAlignment.AlignLeft, CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight, 
						                                        CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};

                NumberFormatInfo nf3 = null;
                if (forHtml)
                {
                    nf3 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                    nf3.NumberDecimalDigits = 3;
                }

                TableData tableData;
                TableRow tableRow;
                TableCell tableCell;
                TableDataList tableDataList = new TableDataList();

                // The layout matches the across sheet but has five fixed numeric columns, at 29,
                // 41, 53, 65 and 77, each 11 wide.
                FixPositionColumnSpec[] columnSpecsList1 = new FixPositionColumnSpec[2 + 5];
                columnSpecsList1[0] = new FixPositionColumnSpec(1, 4);
                columnSpecsList1[1] = new FixPositionColumnSpec(6, 21);
                int startNum = 29;
                for (int i = 0; i < 5; i++)
                {
                    columnSpecsList1[2 + i] = new FixPositionColumnSpec(startNum + i * 12, 11);
                }

                tableData = pimsReport.CreateTableData(columnSpecsList1);
                tableDataList.AddExistedTable(tableData);

                //titleStr is the title string of report, eg. 'Feedstock Purchases'
                string titleStr = GetResourceString("Feedstock Purchases");
                // The title is chosen as on the across sheet but without a rate unit; the sale
                // test comes first, so forGlobal only affects purchases.
                if (forSale)
                    titleStr = GetResourceString("Product Sales");
                else if (forGlobal)
                    titleStr = GetResourceString("Global Purchases");

                // HTML puts the title and the table-of-contents anchor on the table and blanks the
                // first heading cell.
                if (forHtml)
                {
                    headings[0] = "";
                    tableData.Title = titleStr;

                    TocItem tocItem = new TocItem();
                    tocItem.TextName = titleStr;
                    if (!forSale)
                        tocItem.AnchorName = "Feedstock_Purchases";
                    else
                        tocItem.AnchorName = "Product_Sales";
                    tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                    tableData.Anchor = tocItem;
                }
                else
                {
                    headings[0] = titleStr;
                }

                // startRow is taken before the heading row, so the padding range below includes
                // the heading.
                int startRow = tableData.Count;
                tableRow = tableData.AddRow();
                tableRow.AsHead = true;
                tableRow.AddHeads(headings, bVAligns, true);

                UnitOfMeasureInfo unitInfo = (UnitOfMeasureInfo)this.dataSrcRefList[1];
                TransferDataSrc transferDataSrc = (TransferDataSrc)this.dataSrcRefList[2];

                //Get table rows after node filtering
                DataRow[] dataRows;
                if (!forSale)
                {
                    // Node filtering reads PrPurchase or PrSale, and fields are read by column
                    // position as on the across sheet.
                    dataRows = DoNodeFiltering("PrPurchase", nodeID, null);
                }
                else
                {
                    dataRows = DoNodeFiltering("PrSale", nodeID, null);
                }

                //Store sale/purchase streams and corresponding period volumes in a Hastable for volume information.
                MultiIntHashtable ht = new MultiIntHashtable(2);
                //store the list of sale/purchase petroleum streams with volume 
                ArrayList productList = new ArrayList(100);
                // Only the first period is reported, and periodId0 is the key under which every
                // row is stored.
                int periodId0 = periodIDs[0];
                foreach (DataRow dr in dataRows)
                {
                    // Unlike the across sheet, rows are not checked or grouped by their own
                    // period. The first row met for each stream and market key is stored under
                    // periodId0 whatever period it belongs to.
                    if (!dr.IsNull(4) && !dr.IsNull(12))
                    {
                        int sid = (int)dr[4];

                        int marketId;
                        if (forSale)
                        {
                            // Sales split by market from column 14; purchases and sales without a
                            // market use -1.
                            if (!dr.IsNull(14))
                                marketId = (int)dr[14];
                            else
                                marketId = -1;
                        }
                        else
                        {
                            marketId = -1;
                        }

                        MultipleIntegerKey key = new MultipleIntegerKey(2);
                        key.SetValue(0, sid);
                        key.SetValue(1, marketId);

                        Hashtable productTable;
                        if (!ht.ContainsKey(key))
                        {
                            //Create the Hashtable which stores a given product with different periods for volume.
                            productTable = new Hashtable(50);
                            ht.Add(key, productTable);
                            StreamIdentity sid_Renamed = new StreamIdentity();
                            sid_Renamed.ID = sid;
                            sid_Renamed.MarketID = marketId;
                            sid_Renamed.Name = (string)dr[12];
                            if (!dr.IsNull(13))
                                sid_Renamed.Description = (string)dr[13];
                            if (!dr.IsNull(6))
                                sid_Renamed.VWBasisID = (short)dr[6];
                            if (!dr.IsNull(11))
                                sid_Renamed.GroupID = (short)dr[11];

                            productList.Add(sid_Renamed);
                        }
                        else
                        {
                            productTable = (Hashtable)ht[key];
                        }

                        if (!productTable.ContainsKey(periodId0))
                        {
                            productTable.Add(periodId0, dr);
                        }
                    }
                }

                // dataRow1 holds the stored row of the latest entry processed, and the printed
                // trade, limit and fixed-charge values come from it.
                DataRow dataRow1 = null;

                // prodVol sums column 5 over a run of same-stream entries, and denVol sums column
                // 5 times column 7 times MSCALE. ignoreSpecific marks a missing trade value or an
                // unusable average, and ignoreMultiple marks a run of more than one entry.
                double prodVol = 0.0;
                double denVol = 0.0;
                bool ignoreSpecific = false;
                bool ignoreMultiple = false;
                // MSCALE multiplies the column-7 trade value before it is shown or weighted; a
                // value other than 1.0 also adds a footnote at the end.
                double uomScaling = this.solutionInfo.GetDoubleSetting(solutionID, caseID, globalModelID, "MSCALE");

                if (!forHtml)
                {
                    //Add underline row
                    tableRow = tableData.AddRow();
                    // Plain text gets an underline row under the headings, which also keeps the
                    // table above one row.
                    tableCell = PimsReporting.CaseComparison.Util.StdUnderlineCell(tableRow);
                }

                //Get column Product, Description, Activity, Cost, Min, Max, DJ
                for (int i = 0; i < productList.Count; i++)
                {
                    StreamIdentity si = (StreamIdentity)productList[i];

                    MultipleIntegerKey key = new MultipleIntegerKey(2);
                    key.SetValue(0, si.ID);
                    key.SetValue(1, si.MarketID);

                    //In this case, one product is just sold/buyed in the unit and other places. The product is from different units.
                    if (ht.ContainsKey(key))
                    {
                        Hashtable productTable = (Hashtable)ht[key];
                        if (productTable.ContainsKey(periodId0))
                        {
                            // Data row with relevant periodId
                            dataRow1 = (System.Data.DataRow)productTable[periodId0];
                            // Volume counts only when column 5 is present. A volume without a
                            // column-7 trade value sets ignoreSpecific and blocks the weighted
                            // average for the whole run.
                            if (!dataRow1.IsNull(5)) //VOLTONS
                            {
                                double doubleValue = (double)dataRow1[5];

                                prodVol += doubleValue;
                                if (!dataRow1.IsNull(7)) //TRADE
                                {
                                    denVol += doubleValue * (double)dataRow1[7] * uomScaling;
                                }
                                else
                                {
                                    ignoreSpecific = true;
                                }
                            }
                        }

                        //If ignoreMultiple is true, a given product is sold/buy for nodeID units where the
                        //price will be the weighted average of all these prices.
                        bool showVol = false;
                        // showVol closes a run the way ignoreMe does on the across sheet. When the
                        // next entry has the same stream ID the run goes on, and ignoreMultiple
                        // records that several markets are being merged.
                        if (i < (productList.Count - 1))
                        {
                            StreamIdentity nextSi = (StreamIdentity)productList[i + 1];
                            if (nextSi.ID != si.ID)
                            {
                                showVol = true;
                            }
                            else
                            {
                                ignoreMultiple = true;
                            }
                        }
                        else
                        {
                            showVol = true;
                        }

                        if (showVol)
                        {
                            //Add table rows
                            tableRow = tableData.AddRow();

                            tableCell = tableRow.AddCell();
                            // Add product names
                            tableCell.Align = CellAlignment.AlignLeft;
                            tableCell.Bold = true;
                            tableCell.Text = si.Name;

                            tableCell = tableRow.AddCell();
                            // Add product description
                            tableCell.Align = CellAlignment.AlignLeft;
                            tableCell.Bold = true;
                            tableCell.Text = si.Description;

                            // Pricing rows carry only name, description and the scaled column-7
                            // value of the last entry; activity, limits and fixed charge are left
                            // out.
                            if (forPricing)
                            {
                                tableCell = tableRow.AddCell();

                                tableCell.Align = CellAlignment.AlignRight;

                                double value = 0.0;

                                if (dataRow1 != null && !dataRow1.IsNull(7))
                                {
                                    value = (double)dataRow1[7] * uomScaling;
                                }

                                if (!forHtml)
                                {
                                    tableCell.DecimalPoint = 4;
                                    tableCell.Value = value;
                                }
                                else
                                {
                                    tableCell.Text = value.ToString("F", nf3);
                                }
                            } // if(forPricing)
                            else
                            {
                                // Activity is the run's summed column-5 volume, with four decimals
                                // in plain text and three in HTML.
                                tableCell = tableRow.AddCell();

                                tableCell.Align = CellAlignment.AlignRight;
                                if (!forHtml)
                                {
                                    tableCell.DecimalPoint = 4;
                                    tableCell.Value = prodVol;
                                }
                                else
                                {
                                    tableCell.Text = prodVol.ToString("F", nf3);
                                }

                                tableCell = tableRow.AddCell();
                                // Volume-weighted (VW) value, showing impact of higher priced products
                                tableCell.Align = CellAlignment.AlignRight;

                                double totPW = 0;

                                // A single-entry run shows its own trade value times MSCALE. A
                                // merged run shows the volume-weighted average denVol / prodVol:
                                // volumes 4 and 6 at prices 10 and 20 with MSCALE 1 give 160 / 10
                                // = 16. A missing trade value or zero volume leaves the cell
                                // blank.
                                if (!ignoreMultiple)
                                {
                                    if (dataRow1 != null && !dataRow1.IsNull(7))
                                    {
                                        totPW = (double)dataRow1[7] * uomScaling;
                                    }
                                    else
                                    {
                                        ignoreSpecific = true;
                                    }
                                }
                                else if (!ignoreSpecific && prodVol != 0.0)
                                {
                                    totPW = denVol / prodVol;
                                }
                                else
                                {
                                    ignoreSpecific = true;
                                }

                                if (!ignoreSpecific)
                                {
                                    // Purchase costs are shown with the sign flipped, so a
                                    // computed 16 prints as -16 on a purchase sheet.
                                    if (!forSale)
                                    {
                                        totPW = -totPW;
                                    }

                                    if (!forHtml)
                                    {
                                        tableCell.DecimalPoint = 4;
                                        tableCell.Value = totPW;
                                    }
                                    else
                                    {
                                        tableCell.Text = totPW.ToString("F", nf3);
                                    }
                                }

                                tableCell = tableRow.AddCell();
                                // Lower limit on sale/purchase
                                tableCell.Align = CellAlignment.AlignRight;

                                // Minimum and maximum come only from columns 8 and 9 of the last
                                // entry's row, not from the whole run; a missing value leaves the
                                // cell blank.
                                if (dataRow1 != null && !dataRow1.IsNull(8))
                                {
                                    if (!forHtml)
                                    {
                                        tableCell.DecimalPoint = 4;
                                        tableCell.Value = (double)dataRow1[8];
                                    }
                                    else
                                    {
                                        tableCell.Text = ((double)dataRow1[8]).ToString("F", nf3);
                                    }
                                }

                                tableCell = tableRow.AddCell();
                                // Upper limit on sale/purchase
                                tableCell.Align = CellAlignment.AlignRight;
                                tableCell.DecimalPoint = 4;

                                if (dataRow1 != null && !dataRow1.IsNull(9))
                                {
                                    if (!forHtml)
                                    {
                                        tableCell.DecimalPoint = 4;
                                        tableCell.Value = (double)dataRow1[9];
                                    }
                                    else
                                    {
                                        tableCell.Text = ((double)dataRow1[9]).ToString("F", nf3);
                                    }
                                }

                                tableCell = tableRow.AddCell();
                                // Fixed charge/credit
                                tableCell.Align = CellAlignment.AlignRight;

                                // The fixed charge from column 10 is shown only for single-entry
                                // runs; merged runs leave the cell blank.
                                if (!ignoreMultiple && dataRow1 != null && !dataRow1.IsNull(10))
                                {
                                    if (!forHtml)
                                    {
                                        tableCell.DecimalPoint = 4;
                                        tableCell.Value = (double)dataRow1[10];
                                    }
                                    else
                                    {
                                        tableCell.Text = ((double)dataRow1[10]).ToString("F", nf3);
                                    }
                                }
                            } //forPricing

                            // The zero test uses prodVol, so with ZeroPSSectionOn at 1 a run with
                            // no column-5 volume is removed, in pricing mode as well.
                            if (zeroPSSectionOn == 1 && prodVol == 0.0)
                            {
                                tableData.RemoveRow(tableData.Count - 1);
                            }

                            // Clearing the run state here starts the next stream with no volume,
                            // no weighted sum and no flags.
                            prodVol = 0.0;
                            denVol = 0.0;
                            ignoreSpecific = false;
                            ignoreMultiple = false;
                        }  //showVol
                    }  // ht.containsKey(key)

                } // for (int i = 0; i < productList.size(); i++)

                int endRow = tableData.Count;

                //For GlobalMaterialBlendReport
                //Just add this for the across product reports.
                //For purchases - need 2 blank cells at end of each row
                if (!forHtml && ((endRow - startRow) > 0 && forGlobal))
                {
                    // Plain-text global sheets get AddCell(2) appended to each row with more than
                    // two cells, from the heading up to the last product row.
                    for (int i = startRow; i < endRow; i++)
                    {
                        tableRow = tableData.GetRow(i);
                        if (tableRow.Count > 2)
                        {
                            tableRow.AddCell(2);
                        }
                    }
                }

                //Add table data for transfer summary
                if (this.solutionInfo.GetModelType(solutionID) == ModelType.MultiPlant || this.solutionInfo.GetModelType(solutionID) == ModelType.MultiPeriodPlant)
                {
                    // Local sheets of MultiPlant or MultiPeriodPlant models append the down
                    // transfer table on the same page; no pricing flag is passed to it.
                    if (!forGlobal)
                    {
                        tableData = transferDataSrc.GetDownPurchSaleTransferSheetData(pimsReport, nodeID, forSale, forHtml);
                        tableData.StartNewPage = false;
                        tableDataList.AddExistedTable(tableData);
                    }
                }

                //Add uomCaling message.
                if (tableData.Count > 1 && uomScaling != 1.0)
                {
                    // By this point tableData refers to the transfer table if one was added,
                    // otherwise to the main table. The MSCALE footnote and its "*" flag therefore
                    // go on the last table, and only when that table has more than one row.
                    string msgStr = resManager.GetString("IDS_MSCALE_FACTOR");
                    string footnote = GetResourceString("Note:") + " " + msgStr;
                    tableData.AddNote("*", footnote);
                    tableData.AddActiveFlag("*");
                }

                // A list whose only table holds just the heading row is returned empty.
                if (tableDataList.Count == 1 && tableDataList.GetTable(0).Count == 1)
                    tableDataList.Clear();

                // Restores the lookup option saved on entry before the result is returned.
                resManager.LookupOption = savedOpt; // Restore original case

                return tableDataList;

            } // synchronized this

        } // getDownPurchaseSaleSheet

		/// <summary>
		/// This method is to create the down market group tables. 
		/// </summary>
		/// <param name="pimsReport">
		/// The report that ReportObjects will be printed on.
		/// </param>
		/// <returns>
		/// The TableDataList object.
		/// </returns>
		protected TableDataList GetDownMarketGroupsTable(IPimsTableReport pimsReport)
		{
            // The instance lock is held for the whole build; the dataSet lock is taken inside it.
            lock (this)
            {
                // Group names, member filtering and the time unit are all resolved on the global
                // model node.
                int globalNode = this.solutionInfo.GetGlobalModelID(solutionID);
                // The TIME text setting is appended to the rate heading as Units/ followed by its
                // value.
                string timeUnit = this.solutionInfo.GetTextSetting(solutionID, 
						                            caseID, globalNode, "TIME");
                // Nine headings for nine columns; "Products in Group" appears twice, over the name
                // column and the description column.
                string[] headVals = new string[]{
						GetResourceString("Products in Group"),  GetResourceString("Products in Group"),
						GetResourceString("Market"), GetResourceString("Plant"),
						GetResourceString("Units"),
						GetResourceString("Units")+"/"+timeUnit,
						GetResourceString("Minimum"),
						GetResourceString("Maximum"),
						GetResourceString("Marg Val"),
					  };

                CellAlignment[] aligns = new CellAlignment[]{CellAlignment.AlignLeft, 
						                                    CellAlignment.AlignLeft, 
						                                    CellAlignment.AlignLeft,
						                                    CellAlignment.AlignLeft,
						                                    CellAlignment.AlignLeft,
						                                    CellAlignment.AlignRight, 
						                                    CellAlignment.AlignRight, 
						                                    CellAlignment.AlignRight,
						                                    CellAlignment.AlignRight,
						                                   };

                // Two clones of the report format are made, zero decimals for volumes and limits
                // and three for marginal values, so the report's own format stays unchanged.
                NumberFormatInfo nf0 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nf0.NumberDecimalDigits = 0;
                NumberFormatInfo nf3 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                nf3.NumberDecimalDigits = 3;

                string description;
                string title;

                TableDataList tableDataList = new TableDataList();
                // The dataSet lock is held while its tables are read, so other code that locks the
                // same DataSet cannot run in between.
                lock (dataSet)
                {
                    System.Data.DataTable dataTable =
                        dataSet.Tables["PrGroupDemandMarket"];

                    DataRow dr;

                    // Slot 0 of dataSrcRefList holds the group source and slot 1 the
                    // unit-of-measure source.
                    GroupDataSrc groupDataSrc = (GroupDataSrc)this.dataSrcRefList[0];
                    UnitOfMeasureInfo unitInfo = (UnitOfMeasureInfo)this.dataSrcRefList[1];

                    int groupId;
                    int mktId;
                    int nodeId;
                    int actNameId;
                    int colUOMId;
                    int colUOM;
                    // Only group totals for the first period are looked up in nodeGroupSales.
                    int periodId = periodIDs[0];
                    string UOM;

                    TableData tableData;
                    TableRow tRow;
                    TableCell tCell;

                    title = GetResourceString("Market Groups");

                    DataRow[] dataRows;

                    // Each PrGroupDemandMarket row with a group ID in column 3 produces its own
                    // table, so a group ID that appears on several rows yields several tables.
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        dr = dataTable.Rows[i];

                        if (!dr.IsNull(3))
                        {
                            groupId = (int)dr[3];

                            // Layout: name at 2 with width 4, description at 7, market at 29 and
                            // plant at 51, each 21 wide, units at 73 with width 10, then four
                            // numeric columns at 84, 96, 108 and 120, each 11 wide.
                            FixPositionColumnSpec[] columnSpecsList1 = new FixPositionColumnSpec[2 + 3 + 4];
                            columnSpecsList1[0] = new FixPositionColumnSpec(2, 4);
                            columnSpecsList1[1] = new FixPositionColumnSpec(7, 21);
                            columnSpecsList1[2] = new FixPositionColumnSpec(29, 21);
                            columnSpecsList1[3] = new FixPositionColumnSpec(51, 21);
                            columnSpecsList1[4] = new FixPositionColumnSpec(73, 10);

                            int startNum = 84;
                            for (int j = 0; j < 4; j++)
                            {
                                columnSpecsList1[5 + j] = new FixPositionColumnSpec(startNum + j * 12, 11);
                            }

                            // Create a new table and table data
                            tableData = pimsReport.CreateTableData(columnSpecsList1);

                            tableDataList.AddExistedTable(tableData);

                            // Every group table has the same title; the group name and description
                            // are added as the subtitle.
                            tableData.Title = title;

                            // Add group name and description as a sub-title
                            description = GetResourceString("Group:") + " " + groupDataSrc.GetGroupNameByGroupID(globalNode, groupId);
                            description = description + " " + groupDataSrc.GetGroupDescByGroupID(globalNode, groupId);
                            tableData.AddSubTitle(description);

                            // Only the table built from row 0 gets the Market_Groups anchor; if
                            // row 0 has no group ID, no table gets one.
                            if (i == 0)
                            {
                                TocItem tocItem = new TocItem();
                                tocItem.AnchorName = "Market_Groups";
                                tocItem.TextName = GetResourceString("Market Groups");
                                tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                                tableData.Anchor = tocItem;
                            }

                            // Add column headings
                            tRow = tableData.AddRow();
                            tRow.AsHead = true;
                            tRow.AddHeads(headVals, aligns, true);

                            // Members come from MarketGroupMemberDemand rows of the global node,
                            // narrowed by a GroupID filter expression.
                            dataRows = DoNodeFiltering("MarketGroupMemberDemand", globalNode, "GroupID=" + groupId);

                            double sum = 0.0;

                            bool isAllMsUom = false;

                            string firstUomStr = "";

                            foreach (System.Data.DataRow dataRow in dataRows)
                            {
                                // A member missing plant (3), UOM ID (4), UOM value (6), market
                                // (11) or name (12) is skipped entirely and adds nothing to the
                                // group sum.
                                if (!dataRow.IsNull(3) && !dataRow.IsNull(4) && !dataRow.IsNull(6)
                                    && !dataRow.IsNull(11) && !dataRow.IsNull(12))
                                {
                                    tRow = tableData.AddRow();

                                    // Add column values
                                    tRow.AddCell((string)dataRow[12], CellAlignment.AlignLeft, 1, true);

                                    if (!dataRow.IsNull(13))
                                        description = (string)dataRow[13];
                                    else
                                        description = "";

                                    tRow.AddCell(description, CellAlignment.AlignLeft, 1, true);

                                    mktId = (int)dataRow[11];
                                    description = GetMarketDescription(mktId);

                                    tRow.AddCell(description, CellAlignment.AlignLeft, 1, true);

                                    actNameId = (int)dataRow[3];

                                    // Column 3 can name a model or a depot. A model prints its
                                    // model name and becomes the node for the UOM lookup; a depot
                                    // prints its description and the global node is used.
                                    if (solutionInfo.IsModelID(solutionID, actNameId))
                                    {
                                        description = solutionInfo.GetModelName(solutionID, actNameId);
                                        nodeId = actNameId;
                                    }
                                    else
                                    {
                                        description = solutionInfo.GetDepotDescription(solutionID, actNameId);
                                        nodeId = globalNode;
                                    }

                                    tRow.AddCell(description, CellAlignment.AlignLeft, 1, true);

                                    colUOMId = (int)dataRow[4];

                                    colUOM = (short)dataRow[6];

                                    UOM = unitInfo.GetUOM(nodeId, colUOMId, colUOM);

                                    tRow.AddCell(UOM, CellAlignment.AlignLeft, 1, true);

                                    // isAllMsUom turns true once a member's UOM text differs from
                                    // the first member's, since those volumes would not share a
                                    // unit; the group total cell is then left blank.
                                    if (firstUomStr == "")
                                    {
                                        firstUomStr = UOM;
                                    }
                                    else if (firstUomStr != UOM)
                                    {
                                        isAllMsUom = true;
                                    }

                                    tCell = tRow.AddCell();
                                    // Market Items Volume in MB
                                    if (!dataRow.IsNull(5))
                                    {
                                        tCell.Align = CellAlignment.AlignRight;
                                        // Volumes are multiplied by 1000 and printed with no
                                        // decimals and group separators, so 1.25 prints as 1,250
                                        // with a comma separator. The sum keeps the unscaled value
                                        // and is multiplied by 1000 once, in the total row.
                                        tCell.Text = (((double)dataRow[5]) * 1000.0).ToString("N", nf0);
                                        sum += (double)dataRow[5];
                                    }
                                    else
                                    {
                                        // A member with no volume also blanks the group total,
                                        // since the sum would leave it out.
                                        isAllMsUom = true;
                                    }

                                    tCell = tRow.AddCell();
                                    // Lower limit on sale
                                    if (!dataRow.IsNull(8))
                                    {
                                        tCell.Align = CellAlignment.AlignRight;
                                        // Limits are scaled by 1000 like the volume; a missing
                                        // limit leaves an empty cell with default alignment.
                                        tCell.Text = (((double)dataRow[8]) * 1000.0).ToString("N", nf0);
                                    }

                                    tCell = tRow.AddCell();
                                    // Upper limit on sale
                                    if (!dataRow.IsNull(9))
                                    {
                                        tCell.Align = CellAlignment.AlignRight;
                                        tCell.Text = (((double)dataRow[9]) * 1000.0).ToString("N", nf0);
                                    }

                                    tCell = tRow.AddCell();
                                    // Marginal value
                                    if (!dataRow.IsNull(10))
                                    {
                                        tCell.Align = CellAlignment.AlignRight;
                                        // The marginal value is shown unscaled with three
                                        // decimals.
                                        tCell.Text = ((double)dataRow[10]).ToString("F", nf3);
                                    }

                                } // not null mkID prID

                            } // get data rows

                            // The bold total row is added only when nodeGroupSales has a row for
                            // the global node, this group and the first period; its columns 5, 6
                            // and 7 give the group minimum, maximum and marginal value.
                            if (nodeGroupSales.ContainsKey(globalNode))
                            {
                                Hashtable h1 = (Hashtable)nodeGroupSales[globalNode];
                                if (h1.ContainsKey(groupId))
                                {
                                    Hashtable h2 = (Hashtable)h1[groupId];
                                    if (h2.ContainsKey(periodId))
                                    {
                                        DataRow row1 = (System.Data.DataRow)h2[periodId];

                                        tRow = tableData.AddRow();
                                        tRow.Bold = true;

                                        tRow.AddCell(groupDataSrc.GetGroupNameByGroupID(globalNode, groupId), CellAlignment.AlignLeft);
                                        tRow.AddCell(groupDataSrc.GetGroupDescByGroupID(globalNode, groupId), CellAlignment.AlignLeft);

                                        // No facility and market
                                        tRow.AddCell();
                                        tRow.AddCell();

                                        tRow.AddCell();

                                        tCell = tRow.AddCell();
                                        tCell.Align = CellAlignment.AlignRight;
                                        // The total shows sum times 1000 only when all members
                                        // shared one UOM and each had a volume; member volumes 1.2
                                        // and 0.8 print as 2,000.
                                        if (!isAllMsUom)
                                            tCell.Text = (sum * 1000.0).ToString("N", nf0);

                                        tCell = tRow.AddCell();
                                        tCell.Align = CellAlignment.AlignRight;
                                        if (!row1.IsNull(5)) //MIN
                                            tCell.Text = (((double)row1[5]) * 1000.0).ToString("N", nf0);

                                        tCell = tRow.AddCell();
                                        tCell.Align = CellAlignment.AlignRight;
                                        if (!row1.IsNull(6))//MAX
                                            tCell.Text = (((double)row1[6]) * 1000.0).ToString("N", nf0);

                                        tCell = tRow.AddCell();
                                        tCell.Align = CellAlignment.AlignRight;
                                        if (!row1.IsNull(7))
                                            tCell.Text = ((double)row1[7]).ToString("F", nf3);
                                    }
                                }
                            }
                        }
                    }
                }

                // One table is returned for each PrGroupDemandMarket row with a group ID, or an
                // empty list when no row has one.
                return tableDataList;
            }
        }
		#endregion Public Methods
	}
}
