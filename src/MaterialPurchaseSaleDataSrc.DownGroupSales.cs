/*
 * Builds the group-sales report tables for one node, one table per period, with member rows from
 * "PrGroupMemberSale" and a bold summary row per group from "PrGroupSale". Unit texts, the
 * volume-to-weight factor, the money scale and the zero-suppression switch are read once per call
 * from solutionInfo, keyed by a model ID derived from the node. Each member's quantity is
 * converted by a volume-to-weight factor, a standard conversion or nothing, depending on its unit.
 * Group totals build up over the member rows, are written into that group's summary row and then
 * reset. The list is cleared if the first table holds only its header.
 */
using System;
using System.Globalization;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// Return the TableDataList that contains the down group sale tables.
		/// </summary>
		/// <param name="pimsReport">use report class to access report attributes</param>
		/// <param name="nodeID">required input nodeID</param>
		/// <returns>The TableDataList that contains the purchase and sale.</returns>
		protected TableDataList GetDownGrpSaleTables(IPimsTableReport pimsReport, int nodeID)
		{
			// The whole build runs under a lock on this instance, so two calls on the same object
			// run one after the other while they read the shared solutionID, caseID, periodIDs and
			// dataSrcRefList.
			lock ( this )
			{
				/* Get modelID for looking up settings. */
				int modelID;

				// A node that is not itself a model takes its settings from the global model.
				// modelID also keys netMassNodeUOM and stdConv further down.
				if ( !solutionInfo.IsModelID(solutionID, nodeID) )
					modelID = solutionInfo.GetGlobalModelID(solutionID);
				else
					modelID = nodeID;

				/* Get report settings. */
                int zeroPSSectionOn = solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "ZeroPSSectionOn");
				// vtw is only a fallback: it is multiplied by a stream's specific gravity when
				// GetVTW returns zero for a member's material.
				double vtw = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "VTW");
				String moneyUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
				String timeUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				String volUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				String wgtUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");
				// mscale multiplies each member's value-times-price product. When it is exactly
				// 1.0 the header shows the plain money unit instead of the scale text, and the
				// scale footnote is left out.
				double mscale = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "MSCALE");
				String massScaleUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MSCALETEXT");
				if (mscale == 1.0)
					massScaleUnit = moneyUnit;

                /* Set column header */
                String[] tableHeaders = { GetResourceString("Group Sales"),
                                          GetResourceString("Group Sales"),
                                          GetResourceString("Units"),
											GetResourceString("Units") + "/" + timeUnit,
									      GetResourceString("Minimum"),
										  GetResourceString("Maximum"),
									      moneyUnit + "/" + GetResourceString("Unit"),
										  massScaleUnit + "/" + timeUnit,
									      GetResourceString("Marg Val"),
										  GetResourceString("Weight")
									  };

                // Holds one alignment per header, in the same order as the ten entries of
                // tableHeaders. The two text columns and the unit column are left-aligned and the
                // seven numeric columns right-aligned.
                CellAlignment[] alignArray = { CellAlignment.AlignLeft,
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

                /* Creates a set of number format */
                NumberFormatInfo numberFormat;
                // Both formats are clones, so setting decimal digits here leaves the report's own
                // NumberFormat unchanged. Values scaled by 1000 use zero decimals, and prices and
                // column 10 use three, because both "N" and "F" take their precision from
                // NumberDecimalDigits.
                numberFormat = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numberFormat.NumberDecimalDigits = 0;
                NumberFormatInfo quantityNumberFormat = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                quantityNumberFormat.NumberDecimalDigits = 3;

                // isPeriodic only changes the title. numOfPeriod sets how many tables are built,
                // and periodIDs maps each period index to the ID used in the row filters.
                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                int numOfPeriod = solutionInfo.PeriodNumber(solutionID, caseID);
                String tableTitle;

                TableDataList pimsReportTableList = new TableDataList();
                TableData memberTableData;
                TableRow dataRow;
                TableCell flagCell;
                TableCell variableValueCell;
                TableCell valuesCell;
                TableCell quantityCell;

                /* create an uom converter for this node */
                UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
                StreamDataSrc streamDataSrc = (StreamDataSrc)dataSrcRefList[3];
                StreamQualityDataSrc streamQualityDataSrc = (StreamQualityDataSrc)dataSrcRefList[5];
                

                // Unit 0 of the model, compared later with each material's standard unit to decide
                // whether stdConv is applied.
                String netMassNodeUOM = uomInfo.GetUOM(modelID, 0);


                for (int period = 0; period < numOfPeriod; period++)
                {
                    if (isPeriodic)
                        tableTitle = GetResourceString("Group Sales") + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, period);
                    else
                        tableTitle = GetResourceString("Group Sales");

                    // Fixed column layout: the first three columns start at 2, 7 and 29. The seven
                    // numeric columns start at 40 and step by 12 with width 11, so each is
                    // followed by one blank position and the last one spans 112 to 122.
                    FixPositionColumnSpec[] colSpec = new FixPositionColumnSpec[10];
                    int startPos = 40, colWidth = 11;
                    colSpec[0] = new FixPositionColumnSpec(2, 4);
                    colSpec[1] = new FixPositionColumnSpec(7, 21);
                    colSpec[2] = new FixPositionColumnSpec(29, 10);
                    for (int i = 0; i < 7; i++)
                        colSpec[3 + i] = new FixPositionColumnSpec(startPos + i * 12, colWidth);
                    memberTableData = pimsReport.CreateTableData(colSpec); // define columns in table

                    // The table joins the result list before it is filled. Later rows are added
                    // through the same reference, so they still show up in the list.
                    pimsReportTableList.AddExistedTable(memberTableData);
                    memberTableData.Title = tableTitle;

                    // put in the table of contents
                    if (period == 0)
                    {
                        // Only the first period's table gets the table-of-contents anchor, so the
                        // report has a single "Group_Sales" entry.
                        TocItem tocItem = new TocItem();
                        tocItem.AnchorName = "Group_Sales";
                        tocItem.TextName = GetResourceString("Group Sales");
						tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
						memberTableData.Anchor = tocItem;
                    }

                    // The header is always the first row. That is why a row count of 1 later means
                    // the table has no data.
                    dataRow = memberTableData.AddRow();  //define header section
                    dataRow.AsHead = true;
                    dataRow.AddHeads(tableHeaders, alignArray, true);

                    int periodID;
                    periodID = periodIDs[period];

                    // Each facility row is one sale group for this period. Its column 4 is the
                    // group ID used to find the members.
                    DataRow[] facilityRows = DoNodeFiltering("PrGroupSale", nodeID, "PeriodID=" + periodID);

                    double tableValue = 0.0;
                    int uomID = 1;
                    double uomConv = 1.0;
                    String selectedUOM = "";
                    String stdUOM = "";
                    double stdConv = 1.0;
                    double tableQuantity = 0.0;
                    double totalVal = 0.0;
                    double totalQty = 0.0;
                    double totalMV = 0.0;
                    // A null flag, once set by any member, stops the matching total from being
                    // written in that group's summary row. showTableData turns false after a group
                    // is suppressed, so no separator row is added before the next group.
                    bool valueIsNull = false;
                    bool totalMVIsNull = false;
                    bool totalQtyIsNull = false;
                    bool showTableData = true;

                    DataRow facilityRow = null;
                    for (int i = 0; i < facilityRows.Length; i++)
                    {
                        facilityRow = facilityRows[i];

                        // A group with a null ID gets no separator, no member rows and no summary
                        // row, and leaves the running totals alone.
                        if (facilityRow.IsNull(4))
                            continue;

                        // A blank separator spanning all ten columns goes between groups. It is
                        // skipped before the first row and after a suppressed group.
                        if (i != 0)
                        {
                            if (showTableData)
                            {
                                dataRow = memberTableData.AddRow();
                                flagCell = dataRow.AddCell();
                                flagCell.Span = tableHeaders.Length;
                            }
                        }

                        int groupID = (int)facilityRow[4];
                        // Members are matched on both the group and the period, so each period's
                        // table lists only its own sales.
                        DataRow[] memberRows = DoNodeFiltering("PrGroupMemberSale", nodeID, "GroupID=" + groupID + " AND GroupPeriodID=" + periodID);

                        foreach (DataRow memberRow in memberRows)
                        {
                            dataRow = memberTableData.AddRow();

                            variableValueCell = dataRow.AddCell();
                            variableValueCell.Bold = true;
                            variableValueCell.Align = CellAlignment.AlignLeft;
                            // The first two cells take text columns 11 and 12 as they are, and
                            // stay blank when those are null.
                            if (!memberRow.IsNull(11))
                                variableValueCell.Text = (String)memberRow[11];

                            variableValueCell = dataRow.AddCell();
                            variableValueCell.Bold = true;
                            variableValueCell.Align = CellAlignment.AlignLeft;
                            if (!memberRow.IsNull(12))
                                variableValueCell.Text = (String)memberRow[12];

                            // isIncludedTotal only gates totalVal. totalMV and totalQty further
                            // down take every member that has the needed columns.
                            bool isIncludedTotal = true;
                            variableValueCell = dataRow.AddCell();
                            variableValueCell.Bold = true;
                            variableValueCell.Align = CellAlignment.AlignLeft;
                            // Reset for each member so that one material's conversion factor does
                            // not carry into the next member.
                            uomConv = 1.0;
                            if (!memberRow.IsNull(4) && !memberRow.IsNull(6))
                            {
                                int materialID = (int)memberRow[4];
                                // When GetVTW gives 0, the factor becomes vtw times the specific
                                // gravity, but only if the quality lookup succeeds and the value
                                // is not missing; otherwise it stays 0. For example, vtw 2.0 and
                                // SPG 0.8 give 1.6.
                                uomConv = uomInfo.GetVTW( nodeID, periodID, materialID );
                                if ( uomConv == 0.0 )
                                {
                                    Boolean isMissing = false;
                                    Boolean canFinditem = false;
                                    Double StdOilVal = 0.0;
                                    Double SPG = 0.0;

                                    if (streamQualityDataSrc.GetQualityValue( nodeID, materialID, streamQualityDataSrc.GetSPGID(), periodID, ref SPG, ref isMissing, ref StdOilVal, ref canFinditem ))
                                        if ( !isMissing )
                                            uomConv = vtw *  SPG;

                                }
                                // uomID is declared outside the loops, so it keeps the last value
                                // read here. The quantity section uses it; 1 picks the volume
                                // setting as the independent unit.
                                uomID = (short)memberRow[6];
                                String memberUOM = uomInfo.GetUOM(nodeID, materialID, uomID);
                                variableValueCell.Text = memberUOM;
                                stdConv = uomInfo.GetSTDCONV(modelID, materialID, 0);
                                stdUOM = uomInfo.GetUOM(nodeID, materialID, 0);
                                string independentUnit;
                                if (uomID == 1)
                                    independentUnit = volUnit;
                                else
                                    independentUnit = wgtUnit;
                                // The first non-gas member whose unit equals its independent unit
                                // becomes the group's unit. Until then selectedUOM is "", so any
                                // earlier member fails the equality test below and is flagged. For
                                // example, with a gas member first and then a member in the volume
                                // unit, the gas member is flagged and the second one fixes the
                                // unit.
                                if (selectedUOM == "" && !streamDataSrc.IsStreamGas(nodeID, materialID) && memberUOM.Equals(independentUnit))
                                    selectedUOM = memberUOM;
                                // A member is left out of totalVal, and marked "*" with a note, if
                                // its unit differs from the chosen one, or if it is a gas stream
                                // with a positive value.
                                if (memberUOM != selectedUOM || (streamDataSrc.IsStreamGas(nodeID, materialID)
                                    && !memberRow.IsNull(5) && (double)memberRow[5] > 0.0) )
                                {
                                    variableValueCell.FlagText = "*";
                                    memberTableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
                                    isIncludedTotal = false;
                                }

                            }
                            else
                            {
                                // Without a material or a unit there is nothing to convert, so the
                                // member is flagged and left out of totalVal.
                                variableValueCell.FlagText = "*";
                                memberTableData.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
                                isIncludedTotal = false;
                            }

                            valuesCell = dataRow.AddCell();
                            valuesCell.Align = CellAlignment.AlignRight;
                            // Reset for each member, so a null value counts as zero quantity when
                            // zero sections are suppressed.
                            tableQuantity = 0.0;
                            if (!memberRow.IsNull(5))
                            {
                                tableValue = (double)memberRow[5];
                                tableQuantity = tableValue;
                                if (isIncludedTotal)
                                    totalVal += tableValue;
                                // Values are shown times 1000 with no decimals. For example,
                                // 1.2345 becomes 1234.5 and rounds to 1,235 when the format uses a
                                // comma group separator.
                                valuesCell.Text = ((double)(tableValue * 1000)).ToString("N", numberFormat);
                            }
                            else
                                valueIsNull = true;

                            valuesCell = dataRow.AddCell();
                            valuesCell.Align = CellAlignment.AlignRight;
                            // Columns 8 and 9 fill the Minimum and Maximum cells, scaled the same
                            // way and blank when null.
                            if (!memberRow.IsNull(8))
                            {
                                tableValue = (double)memberRow[8];
                                valuesCell.Text = ((double)(tableValue * 1000)).ToString("N", numberFormat);
                            }

                            valuesCell = dataRow.AddCell();
                            valuesCell.Align = CellAlignment.AlignRight;
                            if (!memberRow.IsNull(9))
                            {
                                tableValue = (double)memberRow[9];
                                valuesCell.Text = ((double)(tableValue * 1000)).ToString("N", numberFormat);
                            }

                            valuesCell = dataRow.AddCell();
                            valuesCell.Align = CellAlignment.AlignRight;
                            // Column 7 is shown unscaled with three decimals, under the
                            // money-per-unit header.
                            if (!memberRow.IsNull(7))
                            {
                                tableValue = (double)memberRow[7];
                                valuesCell.Text = tableValue.ToString("F", quantityNumberFormat);
                            }

                            valuesCell = dataRow.AddCell();
                            valuesCell.Align = CellAlignment.AlignRight;
                            if (!memberRow.IsNull(5) && !memberRow.IsNull(7))
                            {
                                // The product is value times price times mscale. For example, 2.0
                                // × 15.5 × 1.0 = 31, shown as 31,000. A member lacking either
                                // column sets totalMVIsNull for the whole group.
                                tableValue = (double)memberRow[5] * (double)memberRow[7] * mscale;
                                totalMV += tableValue;
                                valuesCell.Text = ((double)(tableValue * 1000)).ToString("N", numberFormat);
                            }
                            else
                                totalMVIsNull = true;

                            valuesCell = dataRow.AddCell();
                            valuesCell.Align = CellAlignment.AlignRight;
                            if (!memberRow.IsNull(10))
                            {
                                tableValue = (double)memberRow[10];
                                // A zero in column 10 leaves the cell blank instead of showing
                                // 0.000.
                                if (tableValue != 0.0)
                                    valuesCell.Text = tableValue.ToString("F", quantityNumberFormat);
                            }

                            quantityCell = dataRow.AddCell();
                            quantityCell.Align = CellAlignment.AlignRight;
                            // Unit 1 uses uomConv. Other units use stdConv when the model's base
                            // unit differs from the material's standard unit, and the raw value
                            // otherwise. For example, 2.0 with uomConv 1.6 adds 3.2 to totalQty
                            // and shows 3,200.
                            if (!memberRow.IsNull(5) && !memberRow.IsNull(6))
                            {
                                if (uomID == 1)
                                {
                                    quantityCell.Text = ((double)(tableQuantity * uomConv * 1000)).ToString("N", numberFormat);
                                    totalQty += tableQuantity * uomConv;
                                }
                                else if (netMassNodeUOM != stdUOM)
                                {
                                    quantityCell.Text = ((double)(tableQuantity * stdConv * 1000)).ToString("N", numberFormat);
                                    totalQty += tableQuantity * stdConv;
                                }
                                else
                                {
                                    quantityCell.Text = ((double)(tableQuantity * 1000)).ToString("N", numberFormat);
                                    totalQty += tableQuantity;
                                }
                            }
                            else
                            {
                                totalQtyIsNull = true;
                            }

                            // With suppression on, the member row just added, which is always the
                            // last row, is removed if its value was zero or null. The separator
                            // and summary rows are not affected.
                            if ( zeroPSSectionOn == 1 )
                                if (tableQuantity == 0.0)
                                {
                                    memberTableData.RemoveRow(memberTableData.Count - 1);
                                }
                        }

                        // The summary row has ten cells. Group texts from columns 9 and 8 go
                        // first, facility columns 5 and 6 sit under Minimum and Maximum, and
                        // column 7 is in the ninth cell. The cells kept in valuesCell,
                        // quantityCell and the last cell get totalVal, totalMV and totalQty once
                        // all members are read.
                        dataRow = memberTableData.AddRow();
                        dataRow.Bold = true;
                        variableValueCell = dataRow.AddCell();
                        variableValueCell.Bold = true;
                        variableValueCell.Align = CellAlignment.AlignLeft;
                        if (!facilityRow.IsNull(9))
                            variableValueCell.Text = (String)facilityRow[9];

                        variableValueCell = dataRow.AddCell();
                        variableValueCell.Bold = true;
                        variableValueCell.Align = CellAlignment.AlignLeft;
                        if (!facilityRow.IsNull(8))
                            variableValueCell.Text = (String)facilityRow[8];

                        variableValueCell = dataRow.AddCell();
                        variableValueCell = dataRow.AddCell();
                        variableValueCell.Align = CellAlignment.AlignRight;
                        valuesCell = variableValueCell;
                        variableValueCell = dataRow.AddCell();
                        variableValueCell.Align = CellAlignment.AlignRight;
                        if (!facilityRow.IsNull(5))
                        {
                            tableValue = (double)facilityRow[5];
                            variableValueCell.Text = ((double)(tableValue * 1000)).ToString("N", numberFormat);
                        }

                        variableValueCell = dataRow.AddCell();
                        variableValueCell.Align = CellAlignment.AlignRight;
                        if (!facilityRow.IsNull(6))
                        {
                            tableValue = (double)facilityRow[6];
                            variableValueCell.Text = ((double)(tableValue * 1000)).ToString("N", numberFormat);
                        }

                        variableValueCell = dataRow.AddCell();
                        variableValueCell = dataRow.AddCell();
                        variableValueCell.Align = CellAlignment.AlignRight;
                        quantityCell = variableValueCell;
                        variableValueCell = dataRow.AddCell();
                        variableValueCell.Align = CellAlignment.AlignRight;
                        if (!facilityRow.IsNull(7))
                        {
                            tableValue = (double)facilityRow[7];
                            if (tableValue != 0.0)
                                variableValueCell.Text = tableValue.ToString("F", quantityNumberFormat);
                        }

                        variableValueCell = dataRow.AddCell();
                        variableValueCell.Align = CellAlignment.AlignRight;

                        // Each total is written only if no member of the group lacked its inputs.
                        // For example, one null value leaves the group's value total blank even if
                        // other members had values.
                        if (!valueIsNull)
                            valuesCell.Text = ((double)(totalVal * 1000)).ToString("N", numberFormat);
                        if (!totalQtyIsNull)
                            variableValueCell.Text = ((double)(totalQty * 1000)).ToString("N", numberFormat);
                        if (!totalMVIsNull)
                            quantityCell.Text = ((double)(totalMV * 1000)).ToString("N", numberFormat);

                        showTableData = true;
                        // With suppression on, a group whose value and quantity totals are both
                        // zero loses its summary row. Member rows it kept stay in place, and the
                        // next group's separator is skipped.
                        if (zeroPSSectionOn == 1)
                            if (totalVal == 0.0 && totalQty == 0.0)
                            {
                                showTableData = false;
                                memberTableData.RemoveRow(memberTableData.Count - 1);
                            }

                        // Sums, null flags and the chosen unit restart for each group.
                        totalVal = 0.0;
                        totalQty = 0.0;
                        totalMV = 0.0;
                        valueIsNull = false;
                        totalMVIsNull = false;
                        totalQtyIsNull = false;
                        selectedUOM = "";
                    }

                    // The mass-scale footnote and its "!" flag are added only when the table has
                    // rows beyond its header and mscale is not 1.
                    if (memberTableData.Count > 1)
                        if (mscale != 1.0)
                        {
                            String footNote = resManager.GetString("IDS_MSCALE_FACTOR");
                            String finalMessage = GetResourceString("Note:") + " " + footNote;
                            memberTableData.AddNote("!", finalMessage);
                            memberTableData.AddActiveFlag("!");
                        }
                }

                // Only the first period's table is checked. When it holds nothing but its header,
                // the whole list, including any later periods' tables, is emptied.
                if (pimsReportTableList.GetTable(0).Count == 1)
                    pimsReportTableList.Clear();

                // The list holds one table per period, or no tables after the clear above.
                return pimsReportTableList;
			}
		}  // GetDownGrpSaleTables

	} // MaterialPurchaseSaleDataSrc
} // PimsReporting
