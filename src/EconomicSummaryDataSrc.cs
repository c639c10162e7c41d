/*
 * Builds the economic summary sections of solution reports from three query results: per-period
 * activity by economic summary type, fixed costs, and transfers. GetQueryString supplies the SQL,
 * DoNodeFiltering narrows a loaded table to one ModelID, and GetTableDataList chooses a layout by
 * report type and section name. The across layout is one table with a column per period plus an
 * average or total column, and the down layout is one two-column table per period. Both layouts
 * walk an ordered code list from CreateEconomicSumList: positive codes print data rows that feed
 * running accumulators, and negative codes print spacers, labels, fixed costs and margins built
 * from those accumulators, so the list order is what makes the subtotals right. The local variants
 * repeat a layout for each non-global model and depot and gather the tables into one list, and the
 * report-building methods and DoNodeFiltering all take lock(this), which is reentrant, so their
 * nested calls on one thread do not block.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace PimsReporting
{
	/// <summary>
	///	Query table names for PIMS Economic Summary Report.
	/// </summary>
	public class EconomicSummaryDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// Set to an empty array in the constructor, which matches DataSourceRefCount reporting
		/// zero and GetDataSourceRefType returning null.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList;
		/// <summary>
		/// Period identifiers in solution period order, read once at construction. Their count sets
		/// the number of value columns in the across layout and the number of tables in the down
		/// layout, and position i is also the index passed to PeriodDays and PeriodDescription.
		/// </summary>
		protected int[] periodIDs;

		// core methods below this point

		///
		/// <summary>
		/// 	construction.
		/// <param name="solutionInfos">	PIMS managed solution information.
		/// <param name="solutionID">	solution identifier.
		/// <param name="caseID">		case identifier.
		///	</summary>
		///
		public EconomicSummaryDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID) : 
				base(solutionInfos, solutionID, caseID)
		{
			// Starts with no referenced data sources.
			dataSrcRefList = new PimsDataSource[0];
			// Only the first entry of solutionInfos is read for the period layout, so the list
			// must hold at least one element or the List indexer throws
			// ArgumentOutOfRangeException.
			PimsSolutionInfo solutionInfo = solutionInfos[0];
			int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
			periodIDs = new int[periodNumber];
			// Fills periodIDs by position, so with 3 periods it holds PeriodID(solutionID, caseID,
			// 0), then 1, then 2.
			for(int i = 0; i < periodNumber; i++)
			{
				periodIDs[i] = solutionInfo.PeriodID(solutionID, caseID, i);
			}
		}

		/// <summary>
		/// 	using queryName to get SQL string.
		/// 	subclass should overried this method to provide SQL query string
		/// <param name="queryName">	table name.
		/// <returns>		SQL string.
		///	</summary>
		///
		protected override string GetQueryString(string queryName)
		{		
			///<summary> using string buffer for better performance </summary>
			StringBuilder buffer = new StringBuilder(500);
			// Each known query name maps to one SELECT. The column order is fixed because later
			// code reads rows by position: for PrEconomicSummary, index 2 is PeriodID, 4 is
			// EconomicSummaryTypeID, 5 is Activity and 6 is the joined type Description.
			if(queryName == "PrEconomicSummary")
			{
				buffer.Append("SELECT PrEconomicSummary.SolutionID, PrEconomicSummary.CaseID, PrEconomicSummary.PeriodID,");
				buffer.Append(" PrEconomicSummary.ModelID, PrEconomicSummary.EconomicSummaryTypeID, PrEconomicSummary.Activity,");
				buffer.Append(" PrEconomicSummaryType.Description ");
				// The join to PrEconomicSummaryType supplies the description text. The two ?
				// placeholders are filled positionally with solution and case, and this query has
				// no multiple-solution branch.
				buffer.Append(" FROM PrEconomicSummary, PrEconomicSummaryType ");
				buffer.Append(" WHERE ");
				buffer.Append(" PrEconomicSummaryType.EconomicSummaryTypeID=PrEconomicSummary.EconomicSummaryTypeID AND");
				buffer.Append(" PrEconomicSummary.SolutionID=? AND PrEconomicSummary.CaseID=?");
			}
			else if(queryName == "PrFixedCost")
			{
				// In this query position 3 is SequenceID, 4 is Description and 5 is Value; those
				// are the indexes the fixed cost code reads.
				buffer.Append("SELECT SolutionID, CaseID, ModelID, SequenceID, Description, Value FROM PrFixedCost ");
				buffer.Append(" WHERE ");
				// In multiple-solution mode the solution and case condition comes from
				// SolnCaseClause instead of two placeholders.
				if(solutionInfo.IsMultipleSolution)
				{
					buffer.Append (SolnCaseClause("PrFixedCost", "PrFixedCost"));
				}
				else
				{
					buffer.Append(" SolutionID=? AND CaseID=?");
				}
				// Ordering by SequenceID sets the order in which fixed cost rows reach the hash
				// tables, and so the order in which they print.
				buffer.Append(" ORDER BY SequenceID");
			}
			else if(queryName == "PrTransfer")
			{
				// Only position 2 (PeriodID) is read directly from transfer rows; Activity,
				// NodeFrom and NodeTo are used in row filter expressions.
				buffer.Append("SELECT PrTransfer.SolutionID, PrTransfer.CaseID, PrTransfer.PeriodID, PrTransfer.ModelID,");
				buffer.Append(" PrTransfer.StreamID, PrTransfer.NodeFrom, PrTransfer.FromStreamID, PrTransfer.NodeTo,");
				buffer.Append(" PrTransfer.ToStreamID, PrTransfer.ModeID, PrTransfer.Activity, PrTransfer.VWBasisID,");
				buffer.Append(" PrTransfer.Cost, PrTransfer.MinValue, PrTransfer.MaxValue, PrTransfer.MarginalValue");
				buffer.Append(" FROM PrTransfer");
				buffer.Append(" WHERE ");
				if(solutionInfo.IsMultipleSolution)
				{
					buffer.Append(SolnCaseClause("PrTransfer", "PrTransfer"));
				}
				else
				{
					buffer.Append(" PrTransfer.SolutionID=? AND PrTransfer.CaseID=?");
				}
			}
			else
			{
				// Unknown names produce null rather than an empty query string.
				return null;
			}
			// The result holds placeholders or a SolnCaseClause fragment, not literal IDs.
			return buffer.ToString();
		}	

		///
		/// <summary>
		/// 	nodeID range filtering.
		/// <param name="queryName">	table name.
		/// <param name="filterName">	filter name.
		/// <param name="nodeID">		node ID;
		/// <param name="extraFilter">	extra filter.
		///	<returns>			array of matched DataRow objects.
		///	</summary>
		///
		public override DataRow [] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
		{
			// Serializes filtering with the other methods of this object; the report builders call
			// this method while already holding the same lock.
			lock(this)
			{
				try
				{
					// The base implementation runs first and its return value is not used; the
					// rows returned below come from dataSet.
					base.DoNodeFiltering(queryName, nodeID, extraFilter);
					// The DataSet is locked for the table lookup and Select so the read happens
					// under its own monitor as well.
					lock(dataSet)
					{
						DataTable dataTable = dataSet.Tables[queryName];
						string filter;
						// All three known tables use the same filter form, "ModelID=<nodeID>",
						// joined with extraFilter by AND when one is given. For example, nodeID 5
						// with "Activity<>0 AND NodeTo=7" yields "ModelID=5 AND Activity<>0 AND
						// NodeTo=7". extraFilter is inserted as DataColumn expression text exactly
						// as passed.
						if (queryName == "PrEconomicSummary")
						{
							if(extraFilter != null)
							{
								filter = "ModelID=" + nodeID + " AND " + extraFilter;
							}
							else
							{
								filter = "ModelID=" + nodeID;
							}
							return dataTable.Select(filter);
						}
						else if(queryName == "PrFixedCost")
						{
							if(extraFilter != null)
							{
								filter = "ModelID=" + nodeID + " AND " + extraFilter;
							}
							else
							{
								filter = "ModelID=" + nodeID;
							}
							return dataTable.Select(filter);
						}
						else if(queryName == "PrTransfer")
						{
							if(extraFilter != null)
							{
								filter = "ModelID=" + nodeID + " AND " + extraFilter;
							}
							else
							{
								filter = "ModelID=" + nodeID;
							}
							return dataTable.Select(filter);
						}
						// A query name other than the three known ones returns null.
						return null;
					}
				}
				catch 
				{
					// Any exception, such as a missing table or a bad filter expression, yields
					// null instead of propagating.
					return null;
				}
			}
		}

		/// <summary>
		/// 	the number of records in PrEconomicSummary.
		///	</summary>
		public override int DataSourceRefCount { get { return 0; } }

		/// <summary>
		/// 	PrEconomicSummary or PrSolutionSummary.
		/// <param name="index">	array index.
		/// <returns>		data source type.
		///	</summary>
		///
		public override Type GetDataSourceRefType(int index)
		{
			// No data source type is exposed for any index.
			return null;
		}

		///
		/// <summary>
		/// 	read table data for report generation.
		/// <param name="pimsReport">	owning report.
		/// <param name="sectionName">	report section name.
		///	<returns>			TableDataList object.
		///	</summary>
		///
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
		{
			// Routes a report section to a layout builder. The report's own ModelID is the node
			// for the global and single-model sections.
			lock(this)
			{
				// Periodicity is consulted only by the summary report and Excel sheet branches.
				bool bPeriodic = solutionInfo.IsPeriodic(solutionID);
			
				// Each report family accepts only specific section names. Any section name or
				// report type that matches no branch falls through to the final null.
				if(pimsReport is AcrossReport || pimsReport is AcrossTextReport)
				{
					if(sectionName == "EconomicSummary-DollarRate")
					{
						return GetAcrossEconomicTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate);
					}
					else if(sectionName == "EconomicSummary-DollarTotal")
					{
						return GetAcrossEconomicTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarTotal);
					}
				}
				else if(pimsReport is DownReport || pimsReport is DownTextReport)
				{
					if(sectionName == "EconomicSummary")
					{
						return GetDownEconomicTables(pimsReport, pimsReport.ModelID);
					}
				}
				else if(pimsReport is GlobalPeriodicFullSolutionReport || pimsReport is GlobalPeriodicFullSolutionTextReport)
				{
					// For periodic full solution reports, the Global sections use the report's own
					// model, and the Local sections build one table per other node.
					if(sectionName == "GlobalEconomicSummary-DollarRate")
					{
						return GetAcrossEconomicTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate);
					}
					else if(sectionName == "GlobalEconomicSummary-DollarTotal")
					{
						return GetAcrossEconomicTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarTotal);
					}
					else if(sectionName == "LocalEconomicSummary-DollarRate")
					{
						return GetAcrossLocalEconSumTables(pimsReport, AcrossReportType.DollarRate);
					}
					else if(sectionName == "LocalEconomicSummary-DollarTotal")
					{
						return GetAcrossLocalEconSumTables(pimsReport, AcrossReportType.DollarTotal);
					}
				}
				else if(pimsReport is GlobalFullSolutionReport || pimsReport is GlobalFullSolutionTextReport)
				{
					if(sectionName == "GlobalEconomicSummary")
					{
						return GetDownEconomicTables(pimsReport, pimsReport.ModelID);
					}
					else if(sectionName == "LocalEconomicSummary")
					{
						return GetDownLocalEconSumTables(pimsReport);
					}
				}
				else if(pimsReport is SummarySolutionReport || pimsReport is SummarySolutionTextReport)
				{
					// For periodic solutions, the summary report always uses the across layout:
					// the DollarRate section gets rates, and any other section name gets totals.
					// For non-periodic solutions, only the DollarRate section gets the down
					// layout; any other section gets an empty list rather than null.
					if(bPeriodic)
					{
						if(sectionName == "EconomicSummary-DollarRate")
						{
							return GetAcrossEconomicTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate);
						}
						else
						{
							return GetAcrossEconomicTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarTotal);
						}
					}
					else
					{
						if(sectionName == "EconomicSummary-DollarRate")
						{
							return GetDownEconomicTables(pimsReport, pimsReport.ModelID);
						}
						else
						{
							return new TableDataList();
						}
					}
				}
				else if(pimsReport is SummarySolutionExcelSheet)
				{
					// Excel sheets have a single section, and for periodic solutions it always
					// holds rate values.
					if(sectionName == "EconomicSummary")
					{
						if(bPeriodic)
						{
							return GetAcrossEconomicTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate);
						}
						else
						{
							return GetDownEconomicTables(pimsReport, pimsReport.ModelID);
						}
					}
				}
				else if(pimsReport is GlobalSummarySolutionExcelSheet)
				{
					if(sectionName == "EconomicSummary")
					{
						if(bPeriodic)
						{
							return GetAcrossEconomicTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate);
						}
						else
						{
							return GetDownEconomicTables(pimsReport, pimsReport.ModelID);
						}
					}
				}
				// null tells the caller this source produces nothing for the section.
				return null;
			}
		}

		///
		/// <summary>
		/// 	retrieve across economic summary tables
		/// <param name="pimsReport">	owning report.
		/// <param name="nodeID">		node identifier.
		/// <param name="acrossReportType">	across report type.
		/// <returns>			TableDataList object.
		///	</summary>
		///
		public TableDataList GetAcrossEconomicTables(IPimsTableReport pimsReport, int nodeID, AcrossReportType acrossReportType)
		{
			// Builds one table for a node, with a column per period and, outside Excel, a final
			// Average or Total column. Rows follow the node's code list, and the derived rows read
			// per-period accumulators filled by the rows listed before them.
			lock(this)
			{
				// In Excel mode, cells carry numeric Values with 4 decimals instead of formatted
				// text. Excel tables also get no title, no anchor, no period heading row and no
				// total column.
				bool bExcelExport = false;

				// tables in Global Summary Excel sheet are better to be displayed
				// in the same table, not two different tables
				if(pimsReport is SummarySolutionExcelSheet || pimsReport is GlobalSummarySolutionExcelSheet)
				{
					bExcelExport = true;
				}

				// either a normal Summary Report or Full Solution report
				bool bGlobalSummarySheet = false;
				if(pimsReport is GlobalSummarySolutionExcelSheet)
				{
					bGlobalSummarySheet = true;
				}
			
				// the node identified by nodeID could be:
                // (1) a Model in this solution
                // (2) a depot or a customer (which are wrapped as the source or the sink models) in this solution
                // (3) the global model in this solution
                // no other cases possible
				bool bModelID = solutionInfo.IsModelID(solutionID, nodeID);
				int displayModelID;
				// Depots and customers have no settings of their own, so MONEY, TIME, MSCALE and
				// MSCALETEXT come from the global model instead.
				if(!bModelID)
				{
					displayModelID = solutionInfo.GetGlobalModelID(solutionID);	// depot or customer, not model
				}
				else
				{
					displayModelID = nodeID;
				}
				int globalModelID = solutionInfo.GetGlobalModelID(solutionID);
				// bGlobal selects the code list, the transfer query, the transfer note wording and
				// the accumulator that types 12 and 17 feed.
				bool bGlobal = solutionInfo.IsGlobal(solutionID, nodeID);

				///<summary> create a appropriate ordered list from source data </summary>
				int[] economicSumList = null;
				// Fills a 32-slot code list for this node, ended by -99.
				CreateEconomicSumList(nodeID, ref economicSumList);

				DataRow [] selectedSolnPrEconomicSumRows = DoNodeFiltering("PrEconomicSummary", nodeID, null);

				DataRow [] selectedSolnPrFixedCostRows = DoNodeFiltering("PrFixedCost", nodeID, null);

				DataRow [] selectedSolnPrTransferRows = null;
				DataRow [] selectedSolnPrTransfer1Rows = null;
				DataRow [] selectedSolnPrTransfer2Rows = null;

				// For the global model, the transfers are its own rows with non-zero activity. For
				// any other node, they are the global model's rows with non-zero activity that
				// arrive at this node (NodeTo) or leave from it (NodeFrom), fetched as two
				// separate sets.
				if(bGlobal)
				{
					selectedSolnPrTransferRows = DoNodeFiltering("PrTransfer", nodeID, "Activity<>0");
				}
				else
				{
					selectedSolnPrTransfer1Rows = DoNodeFiltering("PrTransfer", globalModelID, "Activity<>0 AND NodeTo=" + nodeID);
					selectedSolnPrTransfer2Rows = DoNodeFiltering("PrTransfer", globalModelID, "Activity<>0 AND NodeFrom=" + nodeID);
				}

				///<summary> create hash tables to store some data </summary>
				MultiIntHashtable prEconomicSummaryTable = new MultiIntHashtable(2);
				// prEconomicSummaryTable is keyed by (PeriodID, EconomicSummaryTypeID), so each
				// cell is a single lookup. prFixedCostTable and modelIDList hold the fixed cost
				// rows by key and in arrival order.
				Hashtable prFixedCostTable = new Hashtable(10);
				ArrayList modelIDList = new ArrayList(10);

				// put PrEconomicSummary data into hash table
				foreach(System.Data.DataRow row in selectedSolnPrEconomicSumRows)
				{
					// Rows without a period or type are skipped. Unboxing needs exact types:
					// column 2 must be Int32 and column 4 Int16, or an InvalidCastException is
					// thrown.
					if(!row.IsNull(2) && !row.IsNull(4))
					{
						int periodID = (int)row[2];
						short economicSumType = (short)row[4];
						MultipleIntegerKey M = new MultipleIntegerKey(2);
						M.SetValue(0, periodID);
						M.SetValue(1, economicSumType);
						prEconomicSummaryTable.Add(M, row);
					}
				}
				// put PrFixedCost data into hash table
				foreach(System.Data.DataRow row in selectedSolnPrFixedCostRows)
				{
					// The key is column 3 (SequenceID in the PrFixedCost query) unboxed as int.
					// Only the first row per key is kept, and modelIDList records the keys in
					// arrival order, so fixed cost rows print in SequenceID order.
					if(!row.IsNull(3))
					{
						int modelID = (int)row[3];
						if(!prFixedCostTable.ContainsKey(modelID))
						{
							prFixedCostTable.Add(modelID, row);
							modelIDList.Add(modelID);
						}
					}
				}

				///<summary> retrieve solution information </summary>
				string textSettingMONEY = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "MONEY");
				// The unit texts and MSCALE feed titles and headings, and scaleFactor multiplies
				// every displayed amount.
				string textSettingTIME = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "TIME");
				double scaleFactor = solutionInfo.GetDoubleSetting(solutionID, caseID, displayModelID, "MSCALE");
				string textSettingMSCALETEXT = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "MSCALETEXT");
				// With a scale of exactly 1.0, the unit label falls back to the plain MONEY text.
				if(scaleFactor == 1.0)
				{
					textSettingMSCALETEXT = textSettingMONEY;
				}

				///<summary> set appropriate resouce strings </summary>
				string resTitle = GetResourceString("Economic Summary Analysis");
				// Base anchor name; a rate or total suffix and a Global prefix are added below for
				// non-Excel output.
				string anchorName = "Economic_Summary_Analysis";

				TableDataList tableDataList = new TableDataList();
				string [] headString = new string [] {resTitle};
				// Excel headings are upper-cased.
				if(bExcelExport)
				{
					for(int i=0; i<headString.Length; i++)
						headString[i] = headString[i].ToUpper();
				}
				CellAlignment [] headAlign = new CellAlignment [1];

				// The layout has a 27-wide label column at position 1, then one 14-wide column per
				// period plus one for the average or total, spaced 15 apart from 29. With 3
				// periods, the label sits at 1, the periods at 29, 44 and 59, and the total at 74.
				FixPositionColumnSpec [] columnSpec = new FixPositionColumnSpec[periodIDs.Length+2];
				columnSpec[0] = new FixPositionColumnSpec(1, 27);
				int fixedPeroid = 29;
				for(int i=0; i<periodIDs.Length+1; i++)
				{
					columnSpec[1+i] = new FixPositionColumnSpec(fixedPeroid+i*15, 14);
				}

				
				///<summary> create individual table </summary>
				TableData tableData;
				
				// The single table of this layout is created and put in the result list before any
				// rows or notes are added.
				tableData = pimsReport.CreateTableData(columnSpec);  
				tableDataList.AddExistedTable(tableData);

				// The "*" note appears unless the XNLP_HoldingCostOnClosingInv setting equals 1.
				if(solutionInfo.GetIntegerSetting(solutionID, caseID, displayModelID, "XNLP_HoldingCostOnClosingInv")!=1)
				{
					tableData.AddNote("*", "IDS_MARGIN_DOESNOT_INCLUDE_CONST");
					tableData.AddActiveFlag("*");
				}
				// The global model's note says transfers are not included, and other nodes' notes
				// say they are. For other nodes, incoming and outgoing transfers each add the "**"
				// note when present.
				if(bGlobal)
				{
					if(selectedSolnPrTransferRows != null && selectedSolnPrTransferRows.Length!=0)
					{
						tableData.AddNote("**", "IDS_DOESNOT_INCLUDE_TRANSFERS");
						tableData.AddActiveFlag("**");
					}
				}
				else
				{
					if(selectedSolnPrTransfer1Rows != null && selectedSolnPrTransfer1Rows.Length!=0)
					{
						tableData.AddNote("**", "IDS_DOES_INCLUDE_TRANSFERS");
						tableData.AddActiveFlag("**");
					}

					if(selectedSolnPrTransfer2Rows != null && selectedSolnPrTransfer2Rows.Length!=0)
					{
						tableData.AddNote("**", "IDS_DOES_INCLUDE_TRANSFERS");
						tableData.AddActiveFlag("**");
					}
				}
				
				
				// The "!" note marks scaled values whenever MSCALE is not exactly 1.0.
				if(scaleFactor != 1.0)
				{
					tableData.AddNote("!", "IDS_MSCALE_FACTOR");
					tableData.AddActiveFlag("!");
				}

				// check bExcelExport flag
				if(!bExcelExport)
				{
					// set suitable title
					if(acrossReportType == AcrossReportType.DollarRate)
					{
						// A rate title ends in "<scale text>/<time>" and a total title ends in
						// "Total <scale text>". The anchor name gains _DollarRate or _DollarTotal
						// to match.
						resTitle += " -- " + textSettingMSCALETEXT + "/" + textSettingTIME;
						anchorName += "_DollarRate";
					}
					else
					{
						resTitle += " -- " + GetResourceString("Total") + " " + textSettingMSCALETEXT;
						anchorName += "_DollarTotal";
					}
					if(bGlobal)
					{
						resTitle = GetResourceString("Global") + " " + resTitle;
						anchorName = "Global_" + anchorName;
					}
					tableData.Title = resTitle;
		
					// set Anchor
					TocItem tocItem = new TocItem();
					tocItem.TextName = resTitle;
					tocItem.AnchorName = anchorName;
					// The table of contents entry records the report's current page. Outside Excel
					// mode, the report must implement IPagingReport or this cast throws
					// InvalidCastException.
					tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
					tableData.Anchor = tocItem;
				}

				// startRowCount marks where this call's rows begin; the Excel merge pass at the
				// end uses it.
				int startRowCount = tableData.Count;
				TableRow row1 = tableData.AddRow();
				row1.AsHead = true;
				// In Excel mode, a headings row and an underline row are added, then a fresh row
				// to hold period names. Otherwise, the head row starts with an empty cell above
				// the label column.
				if(bExcelExport)
				{
					row1.AddHeads(headString, headAlign, true);
					row1 = tableData.AddRow();
					row1.AddCell("====================", CellAlignment.AlignLeft);
					row1 = tableData.AddRow();
				}
				else
				{
					row1.AddCell();
				}	

				// calculate day of each period and store into a array
				double allDays = 0.0;
				double[] period_days = new double[periodIDs.Length];
				// Also sums the period lengths into allDays, the divisor for averages: periods of
				// 31, 28 and 31 days give 90.
				for(int iPeriod = 0; iPeriod < periodIDs.Length; iPeriod++)
				{
					period_days[iPeriod] = solutionInfo.PeriodDays(solutionID, caseID, iPeriod);
					allDays = allDays + period_days[iPeriod];
					string periodDescription = solutionInfo.PeriodDescription(solutionID, caseID, iPeriod);
					
					// add period description;
					TableCell periodCell = row1.AddCell(periodDescription, CellAlignment.AlignRight);
					if(acrossReportType == AcrossReportType.DollarTotal)
					{
						// Total tables show each period's day count under its name, truncated by
						// the int cast, so 30.5 shows as 30.
						periodCell.SecondRowText = ((int)period_days[iPeriod]).ToString() + " " + textSettingTIME;
					}
				}
				// for EXCEL export, remove empty cell
				if(bExcelExport)
				{
					// In Excel mode the last row is the period-name row just filled, so it is
					// removed again and the Excel table carries no period headings.
					tableData.RemoveRow(tableData.Count-1);
				}
				else
				{
					// calculate horizontal-total or average
					if(acrossReportType == AcrossReportType.DollarRate)
					{
						// Rate tables end with an Average heading, and total tables end with a
						// Total heading over the summed day count.
						row1.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
					}
					else
					{
						TableCell totalCell = row1.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
						totalCell.SecondRowText = ((int)allDays).ToString() + " " + textSettingTIME;
					}
				}
				
				// Number format copied from the report with zero decimals. It stays null in Excel
				// mode, where only numeric Values are written.
				NumberFormatInfo nfi = null;
				if(!bExcelExport)
				{
					nfi = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
					nfi.NumberDecimalDigits = 0;
				}
				
				// for global summary cost
				int periodNum = periodIDs.Length;
				// Per-period accumulators collect unsigned scaled values from type rows. The
				// derived rows (-2, -4, -5, -6, -7) combine them later, so a derived row includes
				// only rows listed before it in economicSumList.
				double[] psc = new double[periodNum];
				double[] pfd = new double[periodNum];
				double[] nom = new double[periodNum];
				double[] aom = new double[periodNum];
				double[] vc = new double[periodNum];
				double[] xcost = new double[periodNum];
				double[] g = new double[periodNum];
				double[] global = new double[periodNum];

				for(int i=0; i<periodNum; i++)
				{
					psc[i] = 0.0;
					pfd[i] = 0.0;
					nom[i] = 0.0;
					aom[i] = 0.0;
					vc[i] = 0.0;
					xcost[i] = 0.0;
					g[i] = 0.0;
					global[i] = 0.0;
				}
			
				// display tables
				for(int iRow=0; iRow<32; iRow++)
				{
					// At most 32 codes are read, and -99 ends the walk early. Positive codes are
					// summary types; -1 is a spacer, -8 "Less", -3 fixed costs, -2 gross margin,
					// -4 net operating margin, -5 net variable margin, -6 objective and -7 total
					// costs.
					int economicSumType = economicSumList[iRow];

					if(economicSumType == -99)
					{
						break;								// exit loop
					}
					else if(economicSumType > 0)
					{
						// display economic summary rows
						double secondRowCost = 0.0;
						// secondRowCost sums the signed per-period totals for the row's last
						// column. bHasNull records a period whose row lacks a description, which
						// leaves that total blank. bHasValue records that a row was started.
						bool bHasNull = false;
						bool bHasValue = false;
						for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
						{
							int periodID = periodIDs[iPeriod];
							MultipleIntegerKey key = new MultipleIntegerKey(2);
							key.SetValue(0, periodID);
							key.SetValue(1, economicSumType);
							if(prEconomicSummaryTable.ContainsKey(key))
							{
								DataRow temp_row = (DataRow)prEconomicSummaryTable[key];
								if(!temp_row.IsNull(6))
								{
									// The label row is started only when the first period has a
									// described row; later periods append their cells to that same
									// row.
									if(iPeriod==0)
									{
										row1 = tableData.AddRow();
										if(bExcelExport)
										{
											row1.AddCell();
										}
										string tempString = (string)temp_row[6];
										row1.AddCell(tempString, CellAlignment.AlignLeft, 1, true);
										bHasValue = true;
									}
									//put value in column
									TableCell cell_main = row1.AddCell();
									cell_main.Align = CellAlignment.AlignRight;
									if(bExcelExport)
									{
										cell_main.DecimalPoint = 4;
									}
									if(!temp_row.IsNull(5))
									{
                                        double temp = (double)temp_row[5];
										// Worked example: Activity 2.5 with MSCALE 1 in a 30-day
										// period gives val_reserve 2.5 and periodTotal 75000. The
										// displayed val is 2500 for rates or 75000 for totals, and
										// an Excel cell holds 2.5.
										double val_reserve = temp*scaleFactor;
										double val = val_reserve;
										if(acrossReportType == AcrossReportType.DollarRate)
											val = val * 1000;
										else
											val = val * (1000 * period_days[iPeriod]);
										double periodTotal = val_reserve * 1000 * period_days[iPeriod];
										// Types 1, 8, 10 and 13 display with their stored sign and
										// add to secondRowCost; every other type displays negated
										// and subtracts. The accumulators always receive val as
										// stored, so signs are applied only at display time and in
										// the derived rows.
										switch(economicSumType)
										{
											// Type 1 feeds psc; types 2 to 6 feed pfd.
											case 1:
												if(!bExcelExport)
												{
													cell_main.Text = val.ToString("N", nfi);
												}
												else
												{
													cell_main.Value = val_reserve;
												}
												psc[iPeriod] = psc[iPeriod] + val;
												secondRowCost = secondRowCost + periodTotal;
												break;
											case 2:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												pfd[iPeriod] = pfd[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 3:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												pfd[iPeriod] = pfd[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 4:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												pfd[iPeriod] = pfd[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 5:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												pfd[iPeriod] = pfd[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 6:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												pfd[iPeriod] = pfd[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 7:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												psc[iPeriod] = psc[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 8:
												if(!bExcelExport)
												{
													cell_main.Text = val.ToString("N", nfi);
												}
												else
												{
													cell_main.Value = val_reserve;
												}
												psc[iPeriod] = psc[iPeriod] + val;
												secondRowCost = secondRowCost + periodTotal;
												break;
											case 9:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												aom[iPeriod] = aom[iPeriod] + val;
												vc[iPeriod] = vc[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 10:
												if(!bExcelExport)
												{
													cell_main.Text = val.ToString("N", nfi);
												}
												else
												{
													cell_main.Value = val_reserve;
												}
												vc[iPeriod] = vc[iPeriod] + val;
												aom[iPeriod] = aom[iPeriod] + val;
												secondRowCost = secondRowCost + periodTotal;
												break;
											case 11:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													// For total tables in Excel, type 11 is multiplied
													// by the period's days, so its Excel value is a
													// period amount while other types keep rate values.
													if(acrossReportType != AcrossReportType.DollarRate)
													{
														val_reserve = val_reserve * period_days[iPeriod];
													}
													cell_main.Value = -val_reserve;
												}
												psc[iPeriod] = psc[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 12:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												// Type 12, like type 17 below, feeds pfd for the
												// global model. For other nodes, type 12 feeds both
												// aom and vc.
												if(bGlobal)
												{
													pfd[iPeriod] = pfd[iPeriod] + val;
												}
												else
												{
													aom[iPeriod] = aom[iPeriod] + val;
													vc[iPeriod] = vc[iPeriod] + val;
												}
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 13:
												if(!bExcelExport)
												{
													cell_main.Text = (val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = val_reserve;
												}
												nom[iPeriod] = nom[iPeriod] + val;
												secondRowCost = secondRowCost + periodTotal;
												break;
											case 14:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												vc[iPeriod] = vc[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 15:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												vc[iPeriod] = vc[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 16:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												vc[iPeriod] = vc[iPeriod] + val;
												secondRowCost = secondRowCost - periodTotal;
												break;
											case 17:
												if(!bExcelExport)
												{
													cell_main.Text = (-val).ToString("N", nfi);
												}
												else
												{
													cell_main.Value = -val_reserve;
												}
												if(bGlobal)	
												{
													pfd[iPeriod] = pfd[iPeriod] + val;
												}	
												else
												{
													vc[iPeriod] = vc[iPeriod] + val;
												}
												secondRowCost = secondRowCost - periodTotal;
												break;
										}//switch
									}//if
									else
									{
										bHasNull = true;
									}
								}//if
							}//if
						}//for
						// A row is removed when it has values in every period and its signed total
						// is exactly zero, for example when every period's activity is 0. Types 7,
						// 8, 9 and 17 are exempt and are always kept.
						if(bHasValue &&
							!bHasNull && 
							economicSumType != 7 && 
							economicSumType != 8 &&
							economicSumType != 9 &&
							economicSumType != 17 &&
							secondRowCost == 0.0)
						{
							tableData.RemoveRow(tableData.Count-1);
						}
						else if(!bExcelExport && bHasValue)
						{
							// Non-Excel rows get a last cell. For rates it shows secondRowCost /
							// allDays, a day-weighted average: 2000/day for 30 days and 3000/day
							// for 60 days give (60000+180000)/90, about 2667. Total tables show
							// the plain sum, and the cell stays empty if any period lacked a
							// description.
							TableCell totalCell = row1.AddCell();
							totalCell.Align = CellAlignment.AlignRight;
							if(!bHasNull)
							{
								if(acrossReportType == AcrossReportType.DollarRate)
									totalCell.Text = (secondRowCost / allDays).ToString("N", nfi);
								else
									totalCell.Text = secondRowCost.ToString("N", nfi);
							}
						}
					}
					else if(economicSumType == -1)
					{
						row1 = tableData.AddRow();
						if(bExcelExport)
						{
							row1.AddCell();
						}
						// The spacer spans the label, every period and the total column.
						TableCell cell = row1.AddCell("", CellAlignment.AlignLeft, periodIDs.Length + 2);
					}
					else if(economicSumType == -8)
					{
						row1 = tableData.AddRow();
						if(bExcelExport)
						{
							row1.AddCell();
						}
						TableCell cell = row1.AddCell(GetResourceString("Less"), CellAlignment.AlignLeft, 1, true);
						// After the "Less" label, one empty cell spans the remaining period and
						// total columns.
						cell = row1.AddCell("", CellAlignment.AlignRight, periodIDs.Length + 1);
					}
					else if(economicSumType == -3)
					{
						// display opertational fix cost
						double secondRowCost = 0.0;
						// Fixed cost Value is scaled by MSCALE but, unlike activity rows, not
						// multiplied by 1000. In total tables it is multiplied by the period's
						// days.
						bool bHasNull = false;
						foreach(int modelID in modelIDList)
						{
							if(prFixedCostTable.ContainsKey(modelID))
							{
								DataRow row = (DataRow)prFixedCostTable[modelID];
								// For the global model, each fixed cost entry is added into xcost
								// per period, and its per-day value is added once into
								// secondRowCost (at period 0) for the total column.
								if(bGlobal)
								{
									for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
									{
										if(!row.IsNull(5))
										{
                                            double temp = (double)row[5];
											double val = temp * scaleFactor;
											if(iPeriod == 0)
											{
												secondRowCost = secondRowCost + val;
											}
											if(acrossReportType == AcrossReportType.DollarRate)
												xcost[iPeriod] = xcost[iPeriod] + val;
											else
												xcost[iPeriod] = xcost[iPeriod] + val * period_days[iPeriod];
										}
										else
										{
											bHasNull = true;
										}
									}
								}
								else
								{
									// For other nodes, each fixed cost entry gets its own row with
									// fresh counters. Its value is shown positive and subtracted
									// from aom: Value 50 with MSCALE 1 over 30 days shows 50 as a
									// rate or 1500 as a total, and aom drops by the same amount.
									bHasNull = false;
									secondRowCost = 0.0;
									row1 = tableData.AddRow();
									if(bExcelExport)
									{
										row1.AddCell();
									}
									TableCell labelCell = row1.AddCell();
									labelCell.Align = CellAlignment.AlignLeft;
									labelCell.Bold = true;
									// Each row is flagged "+" with the IDS_NOT_INCLUDED_NVMARGIN
									// note; these costs reduce aom only and never vc.
									labelCell.FlagText = "+";
									tableData.AddNote("+", "IDS_NOT_INCLUDED_NVMARGIN");
									if(!row.IsNull(4))
									{
										labelCell.Text = (string)row[4];
									}
									for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
									{
										TableCell cell = row1.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if(!row.IsNull(5))
										{
                                            double temp = (double)row[5];
											double val = temp * scaleFactor;
											if(iPeriod == 0)
											{
												secondRowCost = val;
											}
											double val1 = val;
                                            if (acrossReportType == AcrossReportType.DollarRate)
                                                aom[iPeriod] = aom[iPeriod] - val1;
											else
											{
												aom[iPeriod] = aom[iPeriod] - val1 * period_days[iPeriod];
												val1 *= period_days[iPeriod];
											}
											if(!bExcelExport)
											{
												cell.Text = val1.ToString("N", nfi);
											}
											else
											{
												cell.DecimalPoint = 4;
												// The Excel value is divided by 1000, matching the
												// scale of activity Excel values.
												cell.Value = val / 1000.0;
											}
										}
										else
										{
											bHasNull = true;
										}
									}
									if(!bExcelExport)
									{
										TableCell totalCell = row1.AddCell();
										totalCell.Align = CellAlignment.AlignRight;
										if(!bHasNull)
										{
											// The rate total is the per-day value itself, and the
											// total-table figure is that value times allDays.
											if(acrossReportType == AcrossReportType.DollarRate)
												totalCell.Text = secondRowCost.ToString("N", nfi);
											else
												totalCell.Text = (secondRowCost * allDays).ToString("N", nfi);
										}
									}
								}
							}
						}
						// The global model then gets two summary rows: Global Fixed Costs from
						// xcost, and Local Fixed Costs from the PrFixedCost rows of every other
						// model.
						if(bGlobal)
						{
							row1 = tableData.AddRow();
							if(bExcelExport)
							{
								row1.AddCell();
							}
							TableCell labelCell = row1.AddCell();
							labelCell.Align = CellAlignment.AlignLeft;
							labelCell.Bold = true;
							labelCell.Text = GetResourceString("Global Fixed Costs");
							labelCell.FlagText = "+";
							tableData.AddNote("+", "IDS_NOT_INCLUDED_TOTAL");
							for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
							{
								TableCell cell = row1.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if(!bExcelExport)
								{
									cell.Text = xcost[iPeriod].ToString("N", nfi);
								}
								else
								{
									cell.DecimalPoint = 4;
									cell.Value = xcost[iPeriod]/1000;
								}
							}
							if(!bExcelExport)
							{
								TableCell totalCell = row1.AddCell();
								totalCell.Align = CellAlignment.AlignRight;
								if(!bHasNull)
								{
									if(acrossReportType == AcrossReportType.DollarRate)
										totalCell.Text = secondRowCost.ToString("N", nfi);
									else
										totalCell.Text = (secondRowCost * allDays).ToString("N", nfi);
								}
							}
							row1 = tableData.AddRow();
							if(bExcelExport)
							{
								row1.AddCell();
							}
							labelCell = row1.AddCell();
							labelCell.Align = CellAlignment.AlignLeft;
							labelCell.Bold = true;
							labelCell.Text = GetResourceString("Local Fixed Costs");
							labelCell.FlagText = "+";
							tableData.AddNote("+", "IDS_NOT_INCLUDED_TOTAL");
							// Each solution model other than displayModelID is queried separately.
							// Rows without column 3 are ignored, and null values are skipped
							// without blanking the total.
							int[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
							//for each model except the global model
							secondRowCost = 0.0;
							foreach(int modelID in modelIDs)
							{
								if(modelID == displayModelID)
								{
									continue;
								}
								DataRow [] rows = DoNodeFiltering("PrFixedCost", modelID, null);
								foreach(DataRow row in rows)
								{
									if(!row.IsNull(3))
									{
										for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
										{
											if(!row.IsNull(5))
											{
                                                double temp = (double)row[5];
												double val = temp * scaleFactor;
												if(iPeriod == 0)
												{
													secondRowCost = secondRowCost + val;
												}
												double val1 = val;
												if(acrossReportType == AcrossReportType.DollarRate)
													g[iPeriod] = g[iPeriod] + val1;
												else
													g[iPeriod] = g[iPeriod] + val1 * period_days[iPeriod];
											}
										}
									}
								}
							}
							// The Local Fixed Costs total is always filled, unlike the Global
							// Fixed Costs total, which a null value leaves blank.
							for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
							{
								TableCell cell = row1.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if(!bExcelExport)
								{
									cell.Text = g[iPeriod].ToString("N", nfi);
								}
								else
								{
									cell.DecimalPoint = 4;
									cell.Value = g[iPeriod]/1000;
								}
							}
							if(!bExcelExport)
							{
								TableCell totalCell = row1.AddCell();
								totalCell.Align = CellAlignment.AlignRight;
								if(acrossReportType == AcrossReportType.DollarRate)
									totalCell.Text = secondRowCost.ToString("N", nfi);
								else
									totalCell.Text = (secondRowCost * allDays).ToString("N", nfi);
							}
						}
					}
					else if(economicSumType == -2)
					{
						// display Gross Margin
						row1 = tableData.AddRow();
						if(bExcelExport)
						{
							row1.AddCell();
						}
						row1.AddCell(GetResourceString("Gross Margin"), CellAlignment.AlignLeft, 1, true);

						// For the global model, psc absorbs pfd period by period, so the objective
						// row that follows sees the combined figure.
						if(bGlobal)
						{
							double secondRowCost = 0.0;
							for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
							{
								TableCell cell = row1.AddCell();
								cell.Align = CellAlignment.AlignRight;
								cell.Bold = true;
								psc[iPeriod] = psc[iPeriod] + pfd[iPeriod];
								if(!bExcelExport)
								{
									cell.Text = psc[iPeriod].ToString("N", nfi);
								}
								else
								{
									cell.DecimalPoint = 4;
									cell.Value = psc[iPeriod]/1000;
								}
								// For rates, each period is weighted by its days and the sum is
								// divided by allDays: 1000 over 30 days and 2000 over 60 days give
								// (30000+120000)/90, about 1667.
								if(acrossReportType == AcrossReportType.DollarRate)
									secondRowCost = secondRowCost + psc[iPeriod] * period_days[iPeriod];
								else
									secondRowCost = secondRowCost + psc[iPeriod];
							}
							if(!bExcelExport)
							{
								TableCell totalCell = row1.AddCell();
								totalCell.Align = CellAlignment.AlignRight;
								totalCell.Bold = true;
								if(acrossReportType == AcrossReportType.DollarRate)
									totalCell.Text = (secondRowCost / allDays).ToString("N", nfi);
								else
									totalCell.Text = (secondRowCost).ToString("N", nfi);
							}
						}
						else
						{
							// For other nodes, gross margin is psc unchanged: types 8, 7 and 11.
							double secondRowCost = 0.0;
							for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
							{
								TableCell cell = row1.AddCell();
								cell.Align = CellAlignment.AlignRight;
								cell.Bold = true;
								if(acrossReportType == AcrossReportType.DollarRate)
									secondRowCost = secondRowCost + psc[iPeriod] * period_days[iPeriod];
								else
									secondRowCost = secondRowCost + psc[iPeriod];

								if(!bExcelExport)
								{ 
									cell.Text = psc[iPeriod].ToString("N", nfi);
								}
								else
								{
									cell.DecimalPoint = 4;
									cell.Value = psc[iPeriod]/1000;
								}
							}
							if(!bExcelExport)
							{
								TableCell totalCell = row1.AddCell();
								totalCell.Align = CellAlignment.AlignRight;
								totalCell.Bold = true;
								if(acrossReportType == AcrossReportType.DollarRate)
									totalCell.Text = (secondRowCost / allDays).ToString("N", nfi);
								else
									totalCell.Text = secondRowCost.ToString("N", nfi);
							}
						}

					}
					else if(economicSumType == -4)
					{
						// display net operating margin
						if(bGlobal)
						{
						}
						else
						{
							// Only non-global nodes show this row. aom becomes psc plus types 9,
							// 10 and 12 minus the fixed costs subtracted earlier.
							row1 = tableData.AddRow();
							if(bExcelExport)
							{
								row1.AddCell();
							}
							row1.AddCell(GetResourceString("Net Operating Margin"), CellAlignment.AlignLeft, 1, true);

							double secondRowCost = 0.0;
							for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
							{
								TableCell cell = row1.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignRight;
								aom[iPeriod] = aom[iPeriod] + psc[iPeriod];
								if(acrossReportType == AcrossReportType.DollarRate)
									secondRowCost = secondRowCost + aom[iPeriod] * period_days[iPeriod];
								else
									secondRowCost = secondRowCost + aom[iPeriod];
								
								if(!bExcelExport)
								{
									cell.Text = aom[iPeriod].ToString("N", nfi);
								}
								else
								{
									cell.DecimalPoint = 4;
									cell.Value = aom[iPeriod]/1000;
								}
							}
							if(!bExcelExport)
							{
								TableCell totalCell = row1.AddCell();
								totalCell.Align = CellAlignment.AlignRight;
								totalCell.Bold = true;
								if(acrossReportType == AcrossReportType.DollarRate)
									totalCell.Text = (secondRowCost / allDays).ToString("N", nfi);
								else
									totalCell.Text = secondRowCost.ToString("N", nfi);
							}
						}
					}
					else if(economicSumType == -5)
					{
						// display net variable margin
						if(bGlobal)
						{
						}
						else
						{
							// Only non-global nodes show this row. vc becomes psc plus types 9,
							// 10, 12, 14, 15, 16 and 17.
							row1 = tableData.AddRow();
							if(bExcelExport)
							{
								row1.AddCell();
							}
							row1.AddCell(GetResourceString("Net Variable Margin"), CellAlignment.AlignLeft, 1, true);

							double secondRowCost = 0.0;
							for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
							{
								TableCell cell = row1.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignRight;
								vc[iPeriod] = vc[iPeriod] + psc[iPeriod];
								if(acrossReportType == AcrossReportType.DollarRate)
									secondRowCost = secondRowCost + vc[iPeriod] * period_days[iPeriod];
								else
									secondRowCost = secondRowCost + vc[iPeriod];
								
								if(!bExcelExport)
								{
									cell.Text = vc[iPeriod].ToString("N", nfi);
								}
								else
								{
									cell.DecimalPoint = 4;
									cell.Value = vc[iPeriod]/1000;
								}
							}
							if(!bExcelExport)
							{
								TableCell totalCell = row1.AddCell();
								totalCell.Align = CellAlignment.AlignRight;
								totalCell.Bold = true;
								if(acrossReportType == AcrossReportType.DollarRate)
									totalCell.Text = (secondRowCost / allDays).ToString("N", nfi);
								else
									totalCell.Text = secondRowCost.ToString("N", nfi);
							}
						}
					}
					else if(economicSumType == -6)
					{
						row1 = tableData.AddRow();
						if(bExcelExport)
						{
							row1.AddCell();
						}
				
						row1.AddCell(GetResourceString("Non Discounted Objective"), CellAlignment.AlignLeft, 1, true);
						double secondRowCost = 0.0;
						for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
						{
							TableCell cell = row1.AddCell();
							cell.Bold = true;
							cell.Align = CellAlignment.AlignRight;
							// The objective is type 13 (nom) plus psc for the global model, where
							// psc already includes pfd, or plus vc for other nodes, where vc
							// already includes psc.
							if(bGlobal)
								nom[iPeriod] = nom[iPeriod] + psc[iPeriod];
							else
								nom[iPeriod] = nom[iPeriod] + vc[iPeriod];
							if(acrossReportType == AcrossReportType.DollarRate)
								secondRowCost = secondRowCost + nom[iPeriod] * period_days[iPeriod];
							else
								secondRowCost = secondRowCost + nom[iPeriod];
							
							if(!bExcelExport)
							{ 
								cell.Text = nom[iPeriod].ToString("N", nfi);
							}
							else
							{
								cell.DecimalPoint = 4;
								cell.Value = nom[iPeriod]/1000;
							}
						}
						if(!bExcelExport)
						{
							TableCell totalCell = row1.AddCell();
							totalCell.Align = CellAlignment.AlignRight;
							totalCell.Bold = true;
							if(acrossReportType == AcrossReportType.DollarRate)
								totalCell.Text = (secondRowCost / allDays).ToString("N", nfi);
							else
								totalCell.Text = secondRowCost.ToString("N", nfi);
						}
					}
					else if(economicSumType == -7)
					{	// display Total Costs
						// Only the global model shows this row; total costs are the accumulated
						// pfd, negated.
						if(bGlobal)
						{
							row1 = tableData.AddRow();
							if(bExcelExport)
							{
								row1.AddCell();
							}
							row1.AddCell(GetResourceString("Total Costs"), CellAlignment.AlignLeft, 1, true);
							double secondRowCost = 0.0;
							for(int iPeriod=0; iPeriod<periodIDs.Length; iPeriod++)
							{
								TableCell cell = row1.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignRight;
								if(acrossReportType == AcrossReportType.DollarRate)
									secondRowCost = secondRowCost + (-pfd[iPeriod]) * period_days[iPeriod];
								else
									secondRowCost = secondRowCost + (-pfd[iPeriod]);
								
								if(!bExcelExport)
								{ 
									cell.Text = (-pfd[iPeriod]).ToString("N", nfi);
								}
								else
								{
									cell.DecimalPoint = 4;
									cell.Value = -pfd[iPeriod]/1000;
								}
							}
							if(!bExcelExport)
							{
								TableCell totalCell = row1.AddCell();
								totalCell.Align = CellAlignment.AlignRight;
								totalCell.Bold = true;
								if(acrossReportType == AcrossReportType.DollarRate)
									totalCell.Text = (secondRowCost / allDays).ToString("N", nfi);
								else
									totalCell.Text = secondRowCost.ToString("N", nfi);
							}
						}
					}
				}

				// The post pass below touches only rows added by this call.
				int endRowCount = tableData.Count;
				// for global summary excel sheet, merge cells in column C
				if((endRowCount - startRowCount)>0)
				{
					// The pass runs only for the global summary Excel sheet, and only on rows with
					// more than two cells.
					if(bGlobalSummarySheet && bExcelExport)
					{
						for(int i=startRowCount; i < endRowCount; i++)
						{
							row1 = tableData.GetRow(i);
							if(row1.Count>2)
							{
								row1.AddCell(2);
							}
						}
					}
				}

				// The list holds exactly the one table built here.
				return tableDataList;
			}//lock
		}

		///
		/// <summary>
		/// 	retrieve across local economic summary tables
		/// <param name="pimsReport">	owning report.
		/// <param name="acrossReportType">	across report type.
		/// <returns>			TableDataList object.
		///	</summary>
		///
		protected TableDataList GetAcrossLocalEconSumTables(IPimsTableReport pimsReport, AcrossReportType acrossReportType)
		{
			lock(this)
			{
				// Nodes are all models followed by all depots. The report's own ModelID is treated
				// as the global model and skipped.
				int[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int[] depotIDs = solutionInfo.GetSolutionDepotIDs(solutionID);
				int[] nodeIDs = new int[modelIDs.Length + depotIDs.Length];
				Array.Copy(modelIDs, nodeIDs, modelIDs.Length);
				Array.Copy(depotIDs, 0, nodeIDs, modelIDs.Length, depotIDs.Length);

				int globalModelID = pimsReport.ModelID;
                // Re-read per node for that node's title unit.
                double scale_factor = 1;

				string modelName;
				TableDataList tableDataList = null;
				TableDataList tempDataList;
				TableData tableData = null;

                int iModels = solutionInfo.PeriodNumber(solutionID, caseID);
                bool bSingleTable = true;
				
				// for each model
				foreach(int nodeID in nodeIDs)
				{
					// skip the global model
					if(nodeID != globalModelID)
					{
						int displayModelID;
						bool bDepot = !solutionInfo.IsModelID(solutionID, nodeID);
						if(bDepot)
						{
							displayModelID = globalModelID;	// depot or customer, not model
						}
						else
						{
							displayModelID = nodeID;
						}

						// Each node yields a one-table list. The first node's list becomes the
						// result, so its table is already inside; from the second node on,
						// bSingleTable is false and each new table is appended to that first list.
						tempDataList = GetAcrossEconomicTables(pimsReport, nodeID, acrossReportType);
						if(tableDataList == null)
						{
							tableDataList = tempDataList;
						}
						else
						{
                            bSingleTable = false;
						}
						if(tempDataList.Count != 0)
						{
							string textSettingTIME = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "TIME");
							string textSettingMONEY = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "MONEY");
							scale_factor = solutionInfo.GetDoubleSetting(solutionID, caseID, displayModelID, "MSCALE");
							string textSettingMSCALETEXT = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "MSCALETEXT");
							if(scale_factor == 1.0)
							{
								textSettingMSCALETEXT = textSettingMONEY;
							}
							if(!bDepot)
							{
								modelName = solutionInfo.GetModelName(solutionID, nodeID);
							}
							else
							{
								modelName = solutionInfo.GetDepotDescription(solutionID, nodeID);
							}

							// The across title is replaced by a Local Economic Summary title. Only
							// the first node's table keeps an anchor, renamed for the local
							// section, so the table of contents gets a single entry; later tables
							// lose their anchors.
							tableData = tempDataList.GetTable(0);
							if(acrossReportType == AcrossReportType.DollarRate)
							{
								tableData.Title = GetResourceString("Local Economic Summary") + " -- " + textSettingMSCALETEXT + "/" +  textSettingTIME;
							}
							else if(acrossReportType == AcrossReportType.DollarTotal)
							{
								tableData.Title = GetResourceString("Local Economic Summary") + " -- " + GetResourceString("Total") + " " +  textSettingMSCALETEXT;
							}
							if(bSingleTable)
							{
								tableData.Anchor.TextName = tableData.Title;
								if(acrossReportType == AcrossReportType.DollarRate)
								{
									tableData.Anchor.AnchorName = "Local_Economic_Summary_Rate";
								}
								else if(acrossReportType == AcrossReportType.DollarTotal)
								{
									tableData.Anchor.AnchorName = "Local_Economic_Summary_DollarTotal";
								}
							}
							else
							{
								// set null, it means that we don't need Anchor for these tableData
								tableData.Anchor = null;
							}
							// The subtitle names the plant, or the depot description for depots
							// and customers.
							tableData.AddSubTitle(GetResourceString("At Plant:") + " " + modelName);
							if(!bSingleTable)
							{
								tableDataList.AddExistedTable(tableData);
							}
						}
					}//skip global model ID
				}//foreach
				// null when the solution has no node other than the report's model.
				return tableDataList;
			}
		}
		
		///
		/// <summary>
		/// 	retrieve Down economic summary tables
		/// <param name="pimsReport">	owning report.
		/// <param name="nodeID">		node identifier.
		/// <returns>			TableDataList object.
		///	</summary>
		///
		protected TableDataList GetDownEconomicTables(IPimsTableReport pimsReport, int nodeID)
		{
			lock(this)
			{
				// Builds one two-column table per period for a node. The data loading matches the
				// across layout, but amounts are rates only and the accumulators are plain doubles
				// reset for each period.
				bool bExcelExport = false;
				// tables in Global Summary Excel sheet are better to be displayed
				// in the same table, not two different tables
				if(pimsReport is SummarySolutionExcelSheet || pimsReport is GlobalSummarySolutionExcelSheet)
				{
					bExcelExport = true;
				}
			
				// either a normal Summary Report or Full Solution report
				bool bGlobalSummarySheet = false;
				if(pimsReport is GlobalSummarySolutionExcelSheet)
				{
					bGlobalSummarySheet = true;
				}

				// nfi formats amounts with zero decimals, and nfi1 formats the SOURCE setting in
				// the note with two decimals. Both stay null in Excel mode.
				NumberFormatInfo nfi = null;
				NumberFormatInfo nfi1 = null;
				if(!bExcelExport)
				{	
					nfi = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
					nfi.NumberDecimalDigits = 0;
					nfi1 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
					nfi1.NumberDecimalDigits = 2;
				}
			
				// the node identified by nodeID could be:
                // (1) a Model in this solution
                // (2) a depot or a customer (which are wrapped as the source or the sink models) in this solution
                // (3) the global model in this solution
                // no other cases possible
				bool bModelID = solutionInfo.IsModelID(solutionID, nodeID);
				int displayModelID;
				// Depots and customers take their settings from the global model.
				if(!bModelID)
				{
					displayModelID = solutionInfo.GetGlobalModelID(solutionID);	// depot or customer, not model
				}
				else
				{
					displayModelID = nodeID;
				}
				int globalModelID = solutionInfo.GetGlobalModelID(solutionID);
				// bGlobal selects the code list, the transfer rows and the transfer note wording.
				bool bGlobal = solutionInfo.IsGlobal(solutionID, nodeID);

				///<summary> create a appropriate ordered list from source data </summary>
				int[] economicSumList = null;
				// Fills the 32-slot code list for this node, ended by -99.
				CreateEconomicSumList(nodeID, ref economicSumList);

				DataRow [] selectedSolnPrEconomicSumRows = DoNodeFiltering("PrEconomicSummary", nodeID, null);

				DataRow [] selectedSolnPrFixedCostRows = DoNodeFiltering("PrFixedCost", nodeID, null);

				DataRow [] selectedSolnPrTransferRows = null;
				DataRow [] selectedSolnPrTransfer1Rows = null;
				DataRow [] selectedSolnPrTransfer2Rows = null;

				if(bGlobal)
				{
					selectedSolnPrTransferRows = DoNodeFiltering("PrTransfer", nodeID, "Activity<>0");
				}
				else
				{
					selectedSolnPrTransfer1Rows = DoNodeFiltering("PrTransfer", globalModelID, "Activity<>0 AND NodeTo=" + nodeID);
					selectedSolnPrTransfer2Rows = DoNodeFiltering("PrTransfer", globalModelID, "Activity<>0 AND NodeFrom=" + nodeID);
				}

				///<summary> create two hash tables to store some data </summary>
				MultiIntHashtable prEconomicSummaryTable = new MultiIntHashtable(2);
				Hashtable prFixedCostTable = new Hashtable(10);
				ArrayList modelIDList = new ArrayList(10);

				// put PrEconomicSummary data into hash table
				foreach(System.Data.DataRow row in selectedSolnPrEconomicSumRows)
				{
					// Same (PeriodID, type) keying and exact-type unboxing as the across layout.
					if(!row.IsNull(2) && !row.IsNull(4))
					{
						int periodID = (int)row[2];
						short economicSumType = (short)row[4];
						MultipleIntegerKey M = new MultipleIntegerKey(2);
						M.SetValue(0, periodID);
						M.SetValue(1, economicSumType);
						prEconomicSummaryTable.Add(M, row);
					}
				}
				// put PrFixedCost data into hash table
				foreach(System.Data.DataRow row in selectedSolnPrFixedCostRows)
				{
					// Keyed by column 3 (SequenceID in the PrFixedCost query); the first row per
					// key is kept, in arrival order.
					if(!row.IsNull(3))
					{
						int modelID = (int)row[3];
						if(!prFixedCostTable.ContainsKey(modelID))
						{
							prFixedCostTable.Add(modelID, row);
							modelIDList.Add(modelID);
						}
					}
				}
				// put PrTransfer data into hash table
				Hashtable prTransfer1Table = new Hashtable(10);
				// Transfers are grouped by PeriodID into lists so each period's table can test for
				// its own transfers. Rows with a null PeriodID are ignored.
				Hashtable prTransfer2Table = new Hashtable(10);
				Hashtable prTransferTable = new Hashtable(10);
				// The global model uses its own transfer rows; other nodes use the incoming and
				// outgoing sets separately.
				if(bGlobal)
				{
					foreach(System.Data.DataRow row in selectedSolnPrTransferRows)
					{
						if(!row.IsNull(2))
						{
							int periodID = (int)row[2];
							if(!prTransferTable.ContainsKey(periodID))
							{
								ArrayList arrayList = new ArrayList();
								arrayList.Add(row);
								prTransferTable.Add(periodID, arrayList);
							}
							else
							{
								ArrayList arrayList = (ArrayList)prTransferTable[periodID];
								if(arrayList != null)
								{
									arrayList.Add(row);
								}
							}
						}
					}
				}
				else
				{
					foreach(System.Data.DataRow row in selectedSolnPrTransfer1Rows)
					{
						if(!row.IsNull(2))
						{
							int periodID = (int)row[2];
							if(!prTransfer1Table.ContainsKey(periodID))
							{
								ArrayList arrayList = new ArrayList();
								arrayList.Add(row);
								prTransfer1Table.Add(periodID, arrayList);
							}
							else
							{
								ArrayList arrayList = (ArrayList)prTransfer1Table[periodID];
								if(arrayList != null)
								{
									arrayList.Add(row);
								}
							}
						}
					}
					foreach(System.Data.DataRow row in selectedSolnPrTransfer2Rows)
					{
						if(!row.IsNull(2))
						{
							int periodID = (int)row[2];
							if(!prTransfer2Table.ContainsKey(periodID))
							{
								ArrayList arrayList = new ArrayList();
								arrayList.Add(row);
								prTransfer2Table.Add(periodID, arrayList);
							}
							else
							{
								ArrayList arrayList = (ArrayList)prTransfer2Table[periodID];
								if(arrayList != null)
								{
									arrayList.Add(row);
								}
							}
						}
					}
				}

				///<summary> retrieve solution information </summary>
				string textSettingMONEY = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "MONEY");
				string textSettingTIME = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "TIME");
				double scaleFactor = solutionInfo.GetDoubleSetting(solutionID, caseID, displayModelID, "MSCALE");
				string textSettingMSCALETEXT = solutionInfo.GetTextSetting(solutionID, caseID, displayModelID, "MSCALETEXT");
				if(scaleFactor == 1.0)
				{
					textSettingMSCALETEXT = textSettingMONEY;
				}

				///<summary> set appropriate resouce strings </summary>
				string [] headString = new string [] {
						GetResourceString("Economic Summary Analysis"), 
						"", 
						GetResourceString("Activity"), 
						GetResourceString("K")+textSettingMSCALETEXT+"/"+textSettingTIME 
					};
				// Excel headings are upper-cased.
				if(bExcelExport)
				{
					for(int i=0; i<headString.Length; i++)
						headString[i] = headString[i].ToUpper();
				}
				// The heading alignments are all the enum's default value.
				CellAlignment [] headAlign = new CellAlignment[4];

				TableDataList tableDataList = new TableDataList();

				bool bPeriodic = solutionInfo.IsPeriodic(solutionID);
				ModelType modelType = solutionInfo.GetModelType(solutionID);
				// Each period gets its own table with a 27-wide label column at 1 and one 14-wide
				// value column at 29.
				for(int iPeriod = 0; iPeriod < periodIDs.Length; iPeriod++)
				{
					int periodID = periodIDs[iPeriod];
				
					///<summary> create a table </summary>
					string resTitle = GetResourceString("Economic Summary Analysis");
					string anchorName = "Economic_Summary_Analysis";
				
					FixPositionColumnSpec [] columnSpec = new FixPositionColumnSpec[2];
					columnSpec[0] = new FixPositionColumnSpec(1, 27);
					columnSpec[1] = new FixPositionColumnSpec(29, 14);
				
					TableData tableData = pimsReport.CreateTableData(columnSpec);
					tableDataList.AddExistedTable(tableData);

					// check scaleFactor flag
					if(scaleFactor != 1.0)
					{
						tableData.AddNote("!", "IDS_MSCALE_FACTOR");
						tableData.AddActiveFlag("!");
					}

					// check bExcelExport flag
					if(!bExcelExport)
					{
						// set suitable title
						if(bGlobal)
						{
							resTitle = GetResourceString("Global") + " " + resTitle;
							anchorName = "Global_" + anchorName;
						}
						else if(modelType == ModelType.MultiPlant || modelType == ModelType.MultiPeriodPlant)
						{
							// For multi-plant model types, non-global nodes get a "*" note built
							// from the SOURCE setting formatted with two decimals (1.5 becomes
							// "1.50") followed by the IDS_TRANSFER_CHARGED text.
							string tempString = solutionInfo.GetDoubleSetting(solutionID, caseID, displayModelID, "SOURCE").ToString("F", nfi1);
							string tempString1 = resManager.GetString("IDS_TRANSFER_CHARGED");
							tempString = GetResourceString("Note:") + " " + tempString + tempString1;
							tableData.AddNote("*", tempString);
							tableData.AddActiveFlag("*");
						}

						// set Anchor
						if(iPeriod == 0)
						{
							// Only the first period's table gets a table of contents anchor, so
							// the section appears once.
							TocItem tocItem = new TocItem();
							tocItem.TextName = resTitle;
							tocItem.AnchorName = anchorName;
							tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
							tableData.Anchor = tocItem;
						}
				
						// In periodic solutions each title ends with the period description.
						if(bPeriodic)
						{
							string tempString = solutionInfo.PeriodDescription(solutionID, caseID, iPeriod);
							resTitle = resTitle + " -- Period: " + tempString;
						}
						tableData.Title = resTitle;
					}

					///<summary> show notes for transfer volumes </summary>
					if(bGlobal)
					{
						// Transfer notes are decided per period from the grouped lists.
						if(prTransferTable.Contains(periodID))
						{
							ArrayList arrayList = (ArrayList)prTransferTable[periodID];
							if(arrayList != null && arrayList.Count > 0)
							{
								tableData.AddNote("**", "IDS_DOESNOT_INCLUDE_TRANSFERS");
								tableData.AddActiveFlag("**");
							}
						}
					}
					else
					{
						if(prTransfer1Table.Contains(periodID))
						{
							ArrayList arrayList = (ArrayList)prTransfer1Table[periodID];
							if(arrayList != null && arrayList.Count > 0)
							{
								tableData.AddNote("**", "IDS_DOES_INCLUDE_TRANSFERS");
								tableData.AddActiveFlag("**");
							}
						}
						if(prTransfer2Table.Contains(periodID))
						{
							ArrayList arrayList = (ArrayList)prTransfer2Table[periodID];
							if(arrayList != null && arrayList.Count > 0)
							{
								tableData.AddNote("**", "IDS_DOES_INCLUDE_TRANSFERS");
								tableData.AddActiveFlag("**");
							}
						}
					}

					///<summary> create heading for excel export </summary>
					int startRowCount = tableData.Count;
					// startRowCount marks this table's first new row for the Excel merge pass.
					TableRow row = tableData.AddRow();
					row.AsHead = true;
					// Excel gets a headings row and an underline row. Otherwise a head row shows
					// the scale/time unit over the value column.
					if(bExcelExport)
					{
						row.AddHeads(headString, headAlign, true);
						row = tableData.AddRow();
						row.AddCell("====================", CellAlignment.AlignLeft);
					}
					else
					{
						row.AddCell();
						row.AddCell(textSettingMSCALETEXT+"/"+textSettingTIME, CellAlignment.AlignRight);
					}
					
					///<summary> display tables </summary>
					double psc = 0.0;
					// The accumulators restart for every period because each period is a separate
					// table.
					double pfd = 0.0;
					double nom = 0.0;
					double aom = 0.0;
					double vc = 0.0;
					double xcost = 0.0;
					double g = 0.0;
					for(int iRow=0; iRow<32; iRow++)
					{
						// Same code meanings and -99 sentinel as the across layout.
						int economicSumType = economicSumList[iRow];

						if(economicSumType == -99)
						{
							break;			// exit loop
						}
						else if(economicSumType > 0)
						{
							// show economic summary from eco_sol table
							DataRow tempRow;
							MultipleIntegerKey key = new MultipleIntegerKey(2);
							key.SetValue(0, periodID);
							key.SetValue(1, economicSumType);
							// A type row is skipped when there is no data, when its description is
							// null, or when its activity is null or zero. Types 7, 8, 9 and 17
							// still print when their activity is zero.
							if(!prEconomicSummaryTable.ContainsKey(key))
								continue;
							tempRow = (DataRow)prEconomicSummaryTable[key];
							
							if(tempRow.IsNull(6))
								continue;
							if(economicSumType != 7 && 
								economicSumType != 8 &&
								economicSumType != 9 &&
								economicSumType != 17 &&
								(tempRow.IsNull(5) || (double)tempRow[5]==0.0))
								continue;
							
							row = tableData.AddRow();
							if(bExcelExport)
							{
								row.AddCell();
							}
							string tempString = (string)tempRow[6];
							row.AddCell(tempString, CellAlignment.AlignLeft, 1, true);
							TableCell cell_main = row.AddCell();
							cell_main.Align = CellAlignment.AlignRight;
							if(bExcelExport)
							{
								cell_main.DecimalPoint = 4;
							}
							if(!tempRow.IsNull(5))
							{
                                double temp = (double)tempRow[5];
								double val_reserve = temp * scaleFactor;
								double val = val_reserve;
								// Down values are always rates: activity times MSCALE times 1000,
								// with no day factor. Activity 0.75 with MSCALE 2 shows 1500, and
								// the Excel cell holds 1.5.
								val = val * 1000;
								// Sign and accumulator routing match the across layout: types 1,
								// 8, 10 and 13 show their stored sign and the rest are negated,
								// while the accumulators add the stored value.
								switch(economicSumType)
								{
									case 1:
										if(!bExcelExport)
										{
											cell_main.Text = val.ToString("N", nfi);
										}
										else
										{
											cell_main.Value = val_reserve;
										}
										psc = psc + val;
										break;

									case 2:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										pfd = pfd + val;
										break;

									case 3:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										pfd = pfd + val;
										break;

									case 4:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										pfd = pfd + val;
										break;

									case 5:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										pfd = pfd + val;
										break;

									case 6:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										pfd = pfd + val;
										break;

									case 7:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										psc = psc + val;
										break;

									case 8:
										if(!bExcelExport)
										{
											cell_main.Text = val.ToString("N", nfi);
										}
										else
										{
											cell_main.Value = val_reserve;
										}
										psc = psc + val;
										break;

									case 9:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										aom = aom + val;
										vc = vc + val;
										break;

									case 10:
										if(!bExcelExport)
										{
											cell_main.Text = val.ToString("N", nfi);
										}
										else
										{
											cell_main.Value = val_reserve;
										}
										vc = vc + val;
										aom = aom + val;
										break;
									case 11:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										psc = psc + val;
										break;

									case 12:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										// Type 12 feeds pfd for the global model, and aom plus vc
										// for other nodes.
										if(bGlobal)
										{
											pfd = pfd + val;
										}
										else
										{
											aom = aom + val;
											vc = vc + val;
										}
										break;

									case 13:
										if(!bExcelExport)
										{
											cell_main.Text = (val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = val_reserve;
										}
										nom = nom + val;
										break;

									case 14:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										vc = vc + val;
										break;

									case 15:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										vc = vc + val;
										break;

									case 16:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}
										else
										{
											cell_main.Value = -val_reserve;
										}
										vc = vc + val;
										break;

									case 17:
										if(!bExcelExport)
										{
											cell_main.Text = (-val).ToString("N", nfi);
										}	
										else
										{
											cell_main.Value = -val_reserve;
										}
										if(bGlobal)	
										{
											pfd = pfd + val;
										}	
										else
										{
											vc = vc + val;
										}	
										break;
									default:
										break;
								}//switch
							}//if
						}//if
						else if(economicSumType == -1)
						{
							row = tableData.AddRow();
							if(bExcelExport)
							{
								row.AddCell();
							}
							// The spacer spans both columns.
							TableCell cell = row.AddCell("", CellAlignment.AlignLeft, 2);
						}//else if
						else if(economicSumType == -8)
						{	// display less
							row = tableData.AddRow();
							if(bExcelExport)
							{
								row.AddCell();
							}
							TableCell cell = row.AddCell(GetResourceString("Less"), CellAlignment.AlignLeft, 1, true);
							// The empty value cell follows the "Less" label.
							cell = row.AddCell("", CellAlignment.AlignRight, 1);
						}//else if
						else if(economicSumType == -3)
						{	
							// display operational fixed cost
							foreach(int modelID in modelIDList)
							{
								// For the global model, fixed costs only accumulate into xcost
								// here. For other nodes, each entry gets a row that shows its
								// scaled Value (not multiplied by 1000) and subtracts it from aom.
								if(prFixedCostTable.ContainsKey(modelID))
								{
									DataRow tempRow = (DataRow)prFixedCostTable[modelID];
									if(bGlobal)
									{
										if(!tempRow.IsNull(5))
										{
                                            double temp = (double)tempRow[5];
											double val_reserve = temp * scaleFactor;
											double val = val_reserve;
											xcost = xcost + val;
										}
									}
									else
									{
										tempRow = (DataRow)prFixedCostTable[modelID];
										row = tableData.AddRow();
										if(bExcelExport)
										{
											row.AddCell();
										}
										TableCell cell = row.AddCell();
										cell.Align = CellAlignment.AlignLeft;
										cell.Bold = true;
										if(!tempRow.IsNull(4))
										{
											cell.Text = (string)tempRow[4];
										}
										cell = row.AddCell();
										cell.Align = CellAlignment.AlignRight;
										if(!tempRow.IsNull(5))
										{
                                            double temp = (double)tempRow[5];
											double val_reserve = temp * scaleFactor;
											double val = val_reserve;
											// Fixed cost Value 50 with MSCALE 1 shows 50 and
											// lowers aom by 50.
											aom = aom - val;
											if(!bExcelExport)
											{
												cell.Text = val.ToString("N", nfi);
											}
											else
											{
												cell.DecimalPoint = 4;
												// The Excel value is divided by 1000 to match the
												// activity Excel scale.
												cell.Value = val_reserve/1000;
											}
										}
									}
								}
							}
							// Non-global nodes stop here; only the global model gets the two fixed
							// cost summary rows.
							if(!bGlobal)
								continue;
							row = tableData.AddRow();
							if(bExcelExport)
							{
								row.AddCell();
							}
							TableCell labelCell = row.AddCell();
							labelCell.Align = CellAlignment.AlignLeft;
							labelCell.Bold = true;
							labelCell.Text = GetResourceString("Global Fixed Costs");
							labelCell.FlagText = "+";
							tableData.AddNote("+", "IDS_NOT_INCLUDED_TOTAL");
							TableCell cell1 = row.AddCell();
							cell1.Align = CellAlignment.AlignRight;
							if(!bExcelExport)
							{
								cell1.Text = (xcost).ToString("N", nfi);
							}
							else
							{
								cell1.DecimalPoint = 4;
								cell1.Value = xcost/1000;
							}
							row = tableData.AddRow();
							if(bExcelExport)
							{
								row.AddCell();
							}
							labelCell = row.AddCell();
							labelCell.Align = CellAlignment.AlignLeft;
							labelCell.Bold = true;
							labelCell.Text = GetResourceString("Local Fixed Costs");
							labelCell.FlagText = "+";
							tableData.AddNote("+", "IDS_NOT_INCLUDED_TOTAL");
							
							// Local Fixed Costs sums the non-null Values of every other model's
							// PrFixedCost rows.
							int[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
							foreach(int modelID in modelIDs)
							{
								if(modelID != displayModelID)
								{
									DataRow [] rows = DoNodeFiltering("PrFixedCost", modelID, null);
									foreach(DataRow row1 in rows)
									{
										if(!row1.IsNull(3))
										{
											if(!row1.IsNull(5))
											{
                                                double temp = (double)row1[5];
												double val_reserve = temp * scaleFactor;
												double val = val_reserve;
												g = g + val;
											}
										}
									}
								}
							}
							TableCell cell2 = row.AddCell();
							cell2.Align = CellAlignment.AlignRight;
							if(!bExcelExport)
							{
								cell2.Text = (g).ToString("N", nfi);
							} 
							else
							{
								cell2.DecimalPoint = 4;
								cell2.Value = g/1000;
							}
						}//else if
						else if(economicSumType == -2)
						{	// display Gross Margin
							row = tableData.AddRow();
							if(bExcelExport)
							{
								row.AddCell();
							}
							row.AddCell(GetResourceString("Gross Margin"), CellAlignment.AlignLeft, 1, true);
							// For the global model, psc absorbs pfd, and the objective row reads
							// that updated psc.
							if(bGlobal)
							{
								TableCell cell2 = row.AddCell();
								cell2.Align = CellAlignment.AlignRight;
								cell2.Bold = true;
								psc = psc + pfd;
								if(!bExcelExport)
								{
									cell2.Text = (psc).ToString("N", nfi);
								}
								else
								{
									cell2.DecimalPoint = 4;
									cell2.Value = psc/1000;
								}
							}
							else
							{	
								TableCell cell2 = row.AddCell();
								cell2.Align = CellAlignment.AlignRight;
								cell2.Bold = true;
								if(!bExcelExport)
								{
									cell2.Text = psc.ToString("N", nfi);
								}
								else
								{
									cell2.DecimalPoint = 4;
									cell2.Value = psc/1000;
								}
							}
						}//else if
						else if(economicSumType == -4)
						{	// display net operating margin
							if(bGlobal)
							{
							}
							else
							{
								row = tableData.AddRow();
								if(bExcelExport)
								{
									row.AddCell();
								}
								row.AddCell(GetResourceString("Net Operating Margin"), CellAlignment.AlignLeft, 1, true);
								TableCell cell2 = row.AddCell();
								cell2.Bold = true;
								cell2.Align = CellAlignment.AlignRight;
								// aom becomes psc plus types 9, 10 and 12 minus the fixed costs.
								aom = aom + psc;
								if(!bExcelExport)
								{
									cell2.Text = (aom).ToString("N", nfi);
								}
								else
								{
									cell2.DecimalPoint = 4;
									cell2.Value = aom/1000;
								}
							}
						}//else if
						else if(economicSumType == -5)
						{	// display net variable margin
							if(bGlobal)
							{
							}
							else
							{
								row = tableData.AddRow();
								if(bExcelExport)
								{
									row.AddCell();
								}
								row.AddCell(GetResourceString("Net Variable Margin"), CellAlignment.AlignLeft, 1, true);
								TableCell cell2 = row.AddCell();
								cell2.Bold = true;
								cell2.Align = CellAlignment.AlignRight;
								// vc becomes psc plus types 9, 10, 12, 14, 15, 16 and 17.
								vc = vc + psc;
								if(!bExcelExport)
								{
									cell2.Text = (vc).ToString("N", nfi);
								}
								else
								{
									cell2.DecimalPoint = 4;
									cell2.Value = vc/1000;
								}
							}
						}//else if
						else if(economicSumType == -6)
						{	
							// display non discounted objective
							row = tableData.AddRow();
							if(bExcelExport)
							{
								row.AddCell();
							}
							row.AddCell(GetResourceString("Non Discounted Objective"), CellAlignment.AlignLeft, 1, true);
							TableCell cell2 = row.AddCell();
							cell2.Bold = true;
							cell2.Align = CellAlignment.AlignRight;
							// The objective adds psc (global model) or vc (other nodes) to the
							// type 13 amount.
							if(bGlobal)
								nom = nom + psc;
							else
								nom = nom + vc;
							if(!bExcelExport)
							{
								cell2.Text = nom.ToString("N", nfi);
							}
							else
							{
								cell2.DecimalPoint = 4;
								cell2.Value = nom/1000;
							}
						}//else if
						else if(economicSumType == -7)
						{
							// Only the global model shows Total Costs, the negated pfd.
							if(bGlobal)
							{	// display Total Costs
								row = tableData.AddRow();
								if(bExcelExport)
								{
									row.AddCell();
								}
								row.AddCell(GetResourceString("Total Costs"), CellAlignment.AlignLeft, 1, true);
								TableCell cell2 = row.AddCell();
								cell2.Bold = true;
								cell2.Align = CellAlignment.AlignRight;
								if(!bExcelExport)
								{
									cell2.Text = (-pfd).ToString("N", nfi);
								}
								else
								{
									cell2.DecimalPoint = 4;
									cell2.Value = (-pfd)/1000;
								}
							}
						}//else if
					}//for
					
					// for global summary excel sheet, merge cells in column C
					int endRowCount = tableData.Count;
					// The Excel merge pass runs only for global summary Excel sheets, and only on
					// this table's new rows that have more than two cells.
					if((endRowCount - startRowCount)>0)
					{
						if(bGlobalSummarySheet && bExcelExport)
						{
							for(int i=startRowCount; i < endRowCount; i++)
							{
								row = tableData.GetRow(i);
								if(row.Count>2)
								{
									row.AddCell(2);
								}
							}
						}
					}
				}//for

				// The list holds one table per period, in periodIDs order.
				return tableDataList;
			}
		}

		///
		/// <summary>
		/// 	retrieve Down local economic summary tables
		/// <param name="pimsReport">	owning report.
		/// <returns>			TableDataList object.
		///	</summary>
		///
		protected TableDataList GetDownLocalEconSumTables(IPimsTableReport pimsReport)
		{
			lock(this)
			{
				// Nodes are all models followed by all depots. The report's ModelID is skipped as
				// the global model.
				int[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int[] depotIDs = solutionInfo.GetSolutionDepotIDs(solutionID);
				int[] nodeIDs = new int[modelIDs.Length + depotIDs.Length];
				Array.Copy(modelIDs, nodeIDs, modelIDs.Length);
				Array.Copy(depotIDs, 0, nodeIDs, modelIDs.Length, depotIDs.Length);

				// The report's ModelID is taken as the global model ID.
				int globalModelID = pimsReport.ModelID;
				 
				string modelName;
				TableDataList tableDataList = null;
				TableDataList tempDataList;
				TableData tableData = null;

				bool bSingleTable = true;
				
				// for each model
				foreach(int nodeID in nodeIDs)
				{
					// skip the global model
					if(nodeID != globalModelID)
					{
						int displayModelID;
						bool bDepot = !solutionInfo.IsModelID(solutionID, nodeID);
						if(bDepot)
						{
							displayModelID = globalModelID;	// depot or customer, not model
						}
						else
						{
							displayModelID = nodeID;
						}

						// Each node yields one table per period. The first node's list becomes the
						// result; for later nodes, only their first period's table is retitled and
						// appended.
						tempDataList = GetDownEconomicTables(pimsReport, nodeID);
						if(tableDataList == null)
						{
							tableDataList = tempDataList;
						}
						else
						{
							bSingleTable = false;
						}
						// Nodes whose list has no tables are skipped.
						if(tempDataList.Count != 0)
						{
							if(!bDepot)
							{
								modelName = solutionInfo.GetModelName(solutionID, nodeID);
							}
							else
							{
								modelName = solutionInfo.GetDepotDescription(solutionID, nodeID);
							}

							// Only the first table of each node's list gets the local title and
							// the plant subtitle.
							tableData = tempDataList.GetTable(0);
							tableData.Title = GetResourceString("Local Economic Summary");
							// Only the first node's first table keeps an anchor, renamed
							// Local_Economic_Summary; later nodes' tables lose theirs.
							if(bSingleTable)
							{
								tableData.Anchor.TextName = tableData.Title;
								tableData.Anchor.AnchorName = "Local_Economic_Summary";
							}
							else
							{
								tableData.Anchor = null;
							}
							tableData.AddSubTitle(GetResourceString("At Plant:") + " " + modelName);
							if(!bSingleTable)
							{
								tableDataList.AddExistedTable(tableData);
							}
						}
					}//skip global model ID
				}//foreach
				// null when the solution has no node other than the report's model.
				return tableDataList;
			}
		}

		///
		/// <summary>
		/// 	create an ordered list
		/// <param name="modelID">		model identifier.
		/// <param name="economicSumList">	sort list.
		///	</summary>
		///
		protected void CreateEconomicSumList(int modelID, ref int [] economicSumList)
		{
			lock(this)
			{
				// A new 32-slot array always replaces the caller's reference. With the -99
				// sentinel, at most 31 codes fit.
				economicSumList = new int[32];

				// iCount is both the write position and, at the end, the sentinel's index.
				int iCount = 0;
				// The parameter named modelID receives any node ID, including depots and
				// customers.
				bool bGlobal = solutionInfo.IsGlobal(solutionID, modelID);

				// Global order: type 1, spacer, "Less", costs 2 to 5, 12 and 6, fixed costs, 17,
				// Total Costs, spacer, Gross Margin, 13, spacer, objective, spacer. That is 18
				// codes, with the sentinel at index 18, and every pfd-feeding type comes before
				// Total Costs and Gross Margin.
				if(bGlobal)
				{
					economicSumList[iCount++] = 1;
					// break line
					economicSumList[iCount++] = -1;
					// "Less"
					economicSumList[iCount++] = -8;
					economicSumList[iCount++] = 2;
					economicSumList[iCount++] = 3;
					economicSumList[iCount++] = 4;
					economicSumList[iCount++] = 5;
					economicSumList[iCount++] = 12;
					economicSumList[iCount++] = 6;
					// Operational Fixed Cost
					economicSumList[iCount++] = -3;
					economicSumList[iCount++] = 17;
					// Total Cost
					economicSumList[iCount++] = -7;
					// break line
					economicSumList[iCount++] = -1;
					// "Gross Margin"
					economicSumList[iCount++] = -2;
					economicSumList[iCount++] = 13;
					// break line
					economicSumList[iCount++] = -1;
					// "Non Discounted Objective"
					economicSumList[iCount++] = -6;
					// break line
					economicSumList[iCount++] = -1;
				}
				else
				{
					// Non-global order has 20 codes, with the sentinel at index 20. Types 8, 7 and
					// 11 feed psc before Gross Margin; 9, 10, 12 and the fixed costs feed aom
					// before Net Operating Margin; 17, 15, 16 and 14 feed vc before Net Variable
					// Margin; and 13 comes before the objective.
					economicSumList[iCount++] = 8;
					economicSumList[iCount++] = 7;
					economicSumList[iCount++] = 11;
					// "GROSS MARGIN"
					economicSumList[iCount++] = -2;
					// break line
					economicSumList[iCount++] = -1;
					economicSumList[iCount++] = 9;
					economicSumList[iCount++] = 10;
					economicSumList[iCount++] = 12;
					// "Operational Fixed Cost"
					economicSumList[iCount++] = -3;
					// "net operating margin"
					economicSumList[iCount++] = -4;
					// break line
					economicSumList[iCount++] = -1;
					economicSumList[iCount++] = 17;
					economicSumList[iCount++] = 15;
					economicSumList[iCount++] = 16;
					economicSumList[iCount++] = 14;
					// break line
					economicSumList[iCount++] = -1;
					// "net variable margin"
					economicSumList[iCount++] = -5;
					economicSumList[iCount++] = 13;
					// "Non Discounted Objective"
					economicSumList[iCount++] = -6;
					// break line
					economicSumList[iCount++] = -1;
				}
				///<summary> set -99 to indicate the end </summary>
				economicSumList[iCount] = -99;
			}
		}
	}
}
