/*
 * Supplies the table data for the process capacity (process limit) sections of several kinds of
 * report. The constructor caches the case's period IDs. DoQuery first makes the referenced
 * StreamQualityDataSrc load PrQuality, then runs this class's own two queries, and DoNodeFiltering
 * narrows their rows to one model. GetTableDataList picks a builder by report type and section
 * name. The down builder makes one table per period, the across builder makes one table with a
 * column per period, and the global builders run those for every other model in the solution and
 * merge the first table of each into one. Most entry points lock on the instance, and because
 * Monitor locks are reentrant the builders can call one another under that same lock.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace PimsReporting
{
	/// <summary>
	/// DataSource for Process Capacity Reports
	/// </summary>
	public class ProcessCapacityDataSrc: PimsTableReportDataSrc
	{
		/// <summary>
		/// Period IDs of the solution's case in period order, filled once by the constructor. Index
		/// n here is the same period index later passed to PeriodDescription and PeriodDays, so the
		/// builders can use either form for one period.
		/// </summary>
		protected int[] periodIDs;
		/// <summary>
		/// Holds the single reference source, which the builders cast to StreamQualityDataSrc. The
		/// array's runtime element type is PimsDataSource, so by array covariance storing an
		/// IPimsDataSource that is not a PimsDataSource throws ArrayTypeMismatchException.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[1];

		/// <summary>
		/// Construct a ProcessCapacityDataSrc
		/// </summary>
		/// <param name="solutionInfos">Solution info source</param>
		/// <param name="solutionID">Solution ID</param>
		/// <param name="caseID">Case ID</param>
		public ProcessCapacityDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
			:base(solutionInfos, solutionID, caseID)
		{
			// Only the first solution info is consulted; an empty list throws
			// ArgumentOutOfRangeException here.
			PimsSolutionInfo solutionInfo = solutionInfos[0];
			int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
			periodIDs = new int[periodNumber];
			for(int n=0; n<periodNumber; n++)
			{
				periodIDs[n] = solutionInfo.PeriodID(solutionID, caseID, n);
			}
		}

		/// <summary>
		/// Get the proper SQL query.
		/// </summary>
		/// <param name="queryName">Query name.</param>
		/// <returns>The query string requested, or null if not available</returns>
		protected override string GetQueryString(string queryName)
		{
			// The 600 is only an initial capacity; the builder grows if a query is longer.
			StringBuilder queryStr = new StringBuilder(600);
			switch(queryName)
			{
				case "PrProcessCapacity": // This query assumes that the query for PrQuality is done first
					// NOTE: please be aware the order is important in this query!!!
					queryStr.Append("SELECT PrProcessCapacity.SolutionID, PrProcessCapacity.CaseID,");
					// The builders read these rows by ordinal: 3 ProcessCapacityID, 4 Tag, 5
					// Description, 6 ReportFlag (unboxed as Int16), 8 QualityID. Adding or
					// reordering columns shifts those indexes.
					queryStr.Append(" PrProcessCapacity.ModelID, PrProcessCapacity.ProcessCapacityID,");
					queryStr.Append(" PrProcessCapacity.Tag, PrProcessCapacity.Description,");
					queryStr.Append(" PrProcessCapacity.ReportFlag, PrProcessCapacity.ReportOrder,");
					queryStr.Append(" PrProcessCapacity.QualityID");
					queryStr.Append(" FROM PrProcessCapacity WHERE ");
					// Two positional placeholders; their values are supplied outside this method.
					queryStr.Append(" PrProcessCapacity.SolutionID = ? AND PrProcessCapacity.CaseID = ?");
					// The rows come sorted by ReportOrder, so the builders keep report order and,
					// for a repeated ProcessCapacityID, keep the row with the lowest ReportOrder.
					queryStr.Append(" ORDER BY PrProcessCapacity.ReportOrder");
					break;
				   
				case "PrProcessCapacityLimit":   // This query assumes that the query for PrQuality is done first
					// NOTE: please be aware the order is important in this query!!!
					queryStr.Append("SELECT PrProcessCapacityLimit.SolutionID, PrProcessCapacityLimit.CaseID,");
					// Ordinals read later: 2 PeriodID, 4 ProcessCapacityID, 5 Activity, 6
					// MinValue, 7 MaxValue, 8 MarginalValue; the last four are unboxed as double.
					queryStr.Append(" PrProcessCapacityLimit.PeriodID, PrProcessCapacityLimit.ModelID, PrProcessCapacityLimit.ProcessCapacityID,");
					queryStr.Append(" PrProcessCapacityLimit.Activity, PrProcessCapacityLimit.MinValue, PrProcessCapacityLimit.MaxValue,");
					queryStr.Append(" PrProcessCapacityLimit.MarginalValue FROM PrProcessCapacityLimit");
					// There is no ORDER BY because the builders look these rows up by a (period,
					// capacity ID) key rather than by position.
					queryStr.Append(" WHERE PrProcessCapacityLimit.SolutionID = ? AND PrProcessCapacityLimit.CaseID = ?");
					break;

				default:
					// Any other query name yields null.
					return null;
			}		
			return queryStr.ToString();
		}

		/// <summary>
		/// Query data from database table.
		/// </summary>
		/// <param name="queryName">Query name</param>
		/// <returns>Successful or not (if has been queried, return true).</returns>
		public override bool DoQuery(string queryName)
		{
			bool result = false;
			lock(this)
			{
				// A query name already recorded in hasBeenQueriedList returns true at once,
				// without checking the reference or querying again.
				if(hasBeenQueriedList.ContainsKey(queryName))
					return true;
				// The reference must be set through SetDataSourceRef before the first uncached
				// query; otherwise this throws with a message naming StreamQualityDataSrc.
				if(dataSrcRefList[0] == null)
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamQualityDataSrc"));
				// PrQuality is loaded on the reference first because the builders later ask it for
				// the quality ID map. If that load returns false, false is returned and this
				// class's own query is not run.
				result = dataSrcRefList[0].DoQuery("PrQuality");
				if(!result)
					return result;
				result = (base.DoQuery(queryName));
			}
			return result;
		}

		/// <summary>
		/// Do node filtering.
		/// </summary>
		/// <param name="queryName">Query name.</param>
		/// <param name="nodeID">Node ID.</param>
		/// <param name="extraFilter">Extra filter.</param>
		/// <returns>Result DataRows.</returns>
		public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
		{
			lock(this)
			{
				// The base call's return value is discarded; the rows returned are reselected
				// below from the table named after the query.
				base.DoNodeFiltering(queryName, nodeID, extraFilter);
				lock(dataSet)
				{

					// Get data table from the given name
					DataTable dataTable = dataSet.Tables[queryName];
					string filterString;

					switch(queryName)
					{
						// Both query names filter the same way. Example: nodeID 7 with extraFilter
						// "PeriodID=2" gives "ModelID=7 AND PeriodID=2"; with a null extraFilter
						// it is just "ModelID=7". The extra filter is joined in verbatim as
						// DataTable expression syntax.
						case "PrProcessCapacityLimit":
							if(extraFilter != null)
								filterString = "ModelID=" + nodeID + " AND " + extraFilter;
							else
								filterString = "ModelID=" + nodeID;
							return dataTable.Select(filterString);
						case "PrProcessCapacity":
							if(extraFilter != null)
								filterString = "ModelID=" + nodeID + " AND " + extraFilter;
							else
								filterString = "ModelID=" + nodeID;
							return dataTable.Select(filterString);
						default:
							// Other query names give null, so callers passing other names must
							// handle it.
							return null;
					} // End of switch
				}
			}
		}
		#region IPimsDataSource

		/// <summary>
		/// Get the count of data source reference. It should be 1.
		/// </summary>
		public override int DataSourceRefCount
		{
			get
			{
				// Always 1, since the array is created with a single slot.
				return dataSrcRefList.Length;
			}
		}

		/// <summary>
		/// Get the data source reference type
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns></returns>
		public override Type GetDataSourceRefType(int index)
		{
			// Only index 0 has a reference type; any other index gives null.
			if(index == 0)
				return typeof(StreamQualityDataSrc);
			return null;
		}

		/// <summary>
		/// Set the data source reference. Only the StreamQualityDataSrc Allowed.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="dataSourceRef">StreamQualityDataSrc.</param>
		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
		{
			lock(this)
			{
				// Only the upper bound is checked; a negative index reaches the array and throws
				// IndexOutOfRangeException instead.
				if(index >= dataSrcRefList.Length)
					throw new ArgumentException(Strings.IndexIsOutOfBounds);
				// Replacing the reference does not touch hasBeenQueriedList, so query names
				// already run stay cached and DoQuery will not reload PrQuality on the new
				// reference for them.
				dataSrcRefList[index] = dataSourceRef;
			}
		}
		#endregion

		#region IPimsTableReportDataSrc Interface
		/// <summary>
		/// Get the Table data list of the given Report.
		/// </summary>
		/// <param name="pimsReport">The report.</param>
		/// <param name="sectionName">Section name.</param>
		/// <returns></returns>
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
		{
			lock(this)
			{
				// Report types are tested in this order and the first matching branch decides. A
				// matched report type with an unknown section name drops through to the null at
				// the end.
				if(typeof(DownReport).IsInstanceOfType(pimsReport) 
					|| typeof(DownTextReport).IsInstanceOfType(pimsReport))
				{
					if(sectionName == "ProcessCapacity")
						return GetDownProcessCapacityTables(pimsReport, pimsReport.ModelID);
				}
				else if(typeof(AcrossReport).IsInstanceOfType(pimsReport)
					|| typeof(AcrossTextReport).IsInstanceOfType(pimsReport))
				{
					if(sectionName == "ProcessCapacity-Rate")
						return GetAcrossProcessCapacityTables(pimsReport, pimsReport.ModelID,
							AcrossReportType.Rate, true);
					// Across reports get an empty list, not null, for the period-total section.
					if(sectionName == "ProcessCapacity-PeriodTotal")
						return new TableDataList();
				}
				else if(typeof(GlobalPeriodicFullSolutionReport).IsInstanceOfType(pimsReport)
					|| typeof(GlobalPeriodicFullSolutionTextReport).IsInstanceOfType(pimsReport))
				{
					// Global periodic reports build both sections from every other model, each
					// with the Average/Total column.
					if(sectionName == "ProcessCapacity-Rate")
						return GetAcrossGlobalProcessLimitTables(pimsReport, AcrossReportType.Rate);
					if(sectionName == "ProcessCapacity-PeriodTotal")
						return GetAcrossGlobalProcessLimitTables(pimsReport, AcrossReportType.PeriodTotal);
				}
				else if(typeof(GlobalFullSolutionReport).IsInstanceOfType(pimsReport)
					|| typeof(GlobalFullSolutionTextReport).IsInstanceOfType(pimsReport))
				{
					if(sectionName == "ProcessCapacity")
						return GetDownGlobalProcessLimitTables(pimsReport);
				}
				else if(typeof(SummarySolutionReport).IsInstanceOfType(pimsReport)
					|| typeof(SummarySolutionTextReport).IsInstanceOfType(pimsReport))
				{
					if(sectionName == "ProcessCapacity")
					{
						// Summary reports choose the layout by periodicity: non-periodic gives one
						// down table, periodic gives an across table without an average column.
						bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
						if(!isPeriodic) // Downwards
							return GetDownProcessCapacityTables(pimsReport, pimsReport.ModelID);
						else // Across periods
							return GetAcrossProcessCapacityTables(pimsReport, 
								pimsReport.ModelID, AcrossReportType.Rate, false);
					}
				}
				else if(typeof(SummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
				{
					// IsPeriodic is evaluated before the section name is checked, so it is called
					// even when no section matches.
					bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
					if(sectionName == "ProcessCapacity")
					{
						if (isPeriodic)
							return GetAcrossProcessCapacityTables(pimsReport,
								pimsReport.ModelID, AcrossReportType.Rate, false);
						else
							return GetDownProcessCapacityTables(pimsReport, pimsReport.ModelID);
					}
				}
				else if (typeof(GlobalSummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
				{
					// The global Excel summary uses the sheet variants, which merge the other
					// models' tables into one sheet.
					bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
					if (sectionName == "ProcessCapacity")
					{
						if (isPeriodic)
						{
							return GetAcrossGlobalProcessLimitSheets(pimsReport);
						}
						else
						{
							return GetDownGlobalProcessLimitSheets(pimsReport);
						}
					}
				}
				// Reached for unknown report types and for unknown sections of known types.
				return null;
			}
		}

		/// <summary>
		/// Get Process Capacity down report tables data list.
		/// </summary>
		/// <param name="pimsReport">Report.</param>
		/// <param name="modelID">ModelID.</param>
		/// <returns></returns>
		protected TableDataList GetDownProcessCapacityTables(IPimsTableReport pimsReport, int modelID)
		{
			lock(this)
			{
				// Excel sheets get numeric cell values with a decimal-place count and uppercase
				// resource strings; other reports get preformatted text.
				bool isExcelSheet = false;

				if (typeof(SummarySolutionExcelSheet).IsInstanceOfType(pimsReport) ||
					typeof(GlobalSummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
				{
					isExcelSheet = true;
				}

				// Get NumberFormatInfo
				NumberFormatInfo nfi = null;
				NumberFormatInfo nfiZero = null;
				// Saved so that the uppercase option set for Excel can be put back before
				// returning.
				StringLookupOptionType LookupOptionSave = resManager.LookupOption;
				if (!isExcelSheet)
				{
					// 3 digits after decimal point
					nfi = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
					nfi.NumberDecimalDigits = 3;
					// Zero
					nfiZero = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
					nfiZero.NumberDecimalDigits = 3;
				}
				else
				{
					resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				}
				// Get Time Base
				string timeBase = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");

				string processLimitStr = GetResourceString("Process Limit");

				if (isExcelSheet)
				{
					processLimitStr = GetResourceString("Process Capacity Limit");
				}

				// Six headings for six columns. The label is repeated over the first two heading
				// cells, the tag column and the description column.
				string[] heads = {processLimitStr, 
									 processLimitStr,
									 GetResourceString("Activity"),
									 GetResourceString("Minimum"),
									 GetResourceString("Maximum"),
									 GetResourceString("Marg Val")};
				CellAlignment[] headAligns = new CellAlignment[]{CellAlignment.AlignLeft, CellAlignment.AlignLeft,
																	CellAlignment.AlignRight,
																	CellAlignment.AlignRight,
																	CellAlignment.AlignRight,
																	CellAlignment.AlignRight};

				int qualityID;
				// The `as` cast gives null for a reference of any other type, and the next call
				// would then throw NullReferenceException, so the reference must be a
				// StreamQualityDataSrc.
				StreamQualityDataSrc qualityDataSrc = dataSrcRefList[0] as StreamQualityDataSrc;
				Hashtable qualityIDTagMapTable = null;
				// Fills the map from quality ID to an object whose PropertyName becomes the
				// quality part of a row label.
				qualityDataSrc.GetQualityIDTagMap(modelID, ref qualityIDTagMapTable);

				// Get DataRows
				DataRow[] limitRows = DoNodeFiltering("PrProcessCapacityLimit", modelID, null);
				DataRow[] capRows = DoNodeFiltering("PrProcessCapacity", modelID, null);
				// Get report flaged DataRows
				ArrayList flagedRowList = new ArrayList(50);
				// Keyed by ProcessCapacityID. Because capacity rows arrive sorted by ReportOrder,
				// only the first row per ID is kept, in report order. Rows with a null ID or a
				// null tag are skipped.
				Hashtable flagedProcessCapIDHashtable = new Hashtable(50); // Used to delete redundant rows of the two kind.
				foreach(DataRow dataRow in capRows)
				{
					if(dataRow.IsNull(3) || dataRow.IsNull(4))
						continue;
					int temp = (int)dataRow[3];
					if(!flagedProcessCapIDHashtable.ContainsKey(temp))
					{
						flagedProcessCapIDHashtable.Add(temp, temp);
						flagedRowList.Add(dataRow);
					}
				}
				// Get process capacity limit DataRows into a multi-hashtable.
				MultiIntHashtable limitRowTable = new MultiIntHashtable(2);
				foreach(DataRow dataRow in limitRows)
				{
					// Rows without a period or a capacity ID cannot form a key and are skipped.
					if(dataRow.IsNull(2) || dataRow.IsNull(4))
						continue;

					int periodID, procCapID;
					periodID = (int)dataRow[2];
					procCapID = (int)dataRow[4];

					MultipleIntegerKey key = new MultipleIntegerKey(2);
					key.SetValue(0, periodID);
					key.SetValue(1, procCapID);
					limitRowTable.Add(key, dataRow);
				}
				/////////////////////////////////////////
				// Start on Data List
				TableDataList dataList = new TableDataList();
				// Check if there data to put
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				int periodNumber = this.periodIDs.Length;
				// Fixed-position layout for text output: column 0 starts at 1 with width 10,
				// column 1 at 12 with width 27, then four numeric columns of width 11 at 40, 52,
				// 64 and 76 (40 + n * 12).
				FixPositionColumnSpec[] colSpecs = new FixPositionColumnSpec[6];
				colSpecs[0] = new FixPositionColumnSpec(1, 10);
				colSpecs[1] = new FixPositionColumnSpec(12, 27);
				int minPos = 40;
				for(int n=0; n<4; n++)
				{
					colSpecs[2 + n] = new FixPositionColumnSpec(minPos + n * 12, 11);
				}

				// With no flagged capacity rows the returned list holds no tables.
				if (flagedRowList.Count > 0)
				{
					int periodID;
					// One table per period, each listing every kept capacity row for that period's
					// ID.
					for (int i = 0; i < periodNumber; i++)
					{
						periodID = periodIDs[i];
						TableData tableData = pimsReport.CreateTableData(colSpecs);
						dataList.AddExistedTable(tableData);

						if (!isExcelSheet)
						{
							if (isPeriodic)
								tableData.Title = GetResourceString("Process Limit Summary") + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, i);
							else
								tableData.Title = GetResourceString("Process Limit Summary");
							// Only the first period's table carries the table-of-contents anchor.
							// The cast requires the report to implement IPagingReport.
							if (i == 0)
							{
								TocItem anchor = new TocItem();
								anchor.AnchorName = "Process_Limit_Summary";
								anchor.TextName = GetResourceString("Process Limit Summary");
								anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
								tableData.Anchor = anchor;
							}
						}
						else if (isPeriodic)
						{
							tableData.Title = GetResourceString("Period") + " ";
							tableData.Title += solutionInfo.PeriodDescription(solutionID, caseID, i);
						}
						TableRow row = tableData.AddRow();
						row.AsHead = true;

						// For Excel the second heading is blanked and Min/Max replace the long
						// forms. The shared heads array is changed in place, but it gets the same
						// values every period.
						if (isExcelSheet)
						{
							heads[1] = "";
							heads[3] = GetResourceString("Min");
							heads[4] = GetResourceString("Max");
						}
						row.AddHeads(heads, headAligns, true);

						// The Excel header gets one more cell after the headings, followed by a
						// separator row. The global sheet builder later reuses that separator row
						// (row 1) as its plant label row.
						if (isExcelSheet)
						{
							row.AddCell(3);
						}
						if (isExcelSheet)
						{
							row = tableData.AddRow();
							row.AddCell("====================", CellAlignment.AlignLeft);
						}

						foreach (DataRow capRow in flagedRowList)
						{
							int procCapID = (int)capRow[3];
							int capType;
							// ReportFlag is unboxed as Int16 and widened; a null flag counts as 0.
							if (!capRow.IsNull(6))
								capType = (Int16)capRow[6];
							else
								capType = 0;
							// Check the type of the row
							// Make the first row as the label
							if (capType != 0)
							{
								row = tableData.AddRow();
								string st;

								
								// With a QualityID the label is "<quality name> in <tag>". An
								// unknown quality gives an empty name, so the label starts with a
								// space, e.g. " in T1".
								if (!capRow.IsNull(8))
								{
									qualityID = (int)capRow[8];
									if (qualityIDTagMapTable.ContainsKey(qualityID))
										st = ((GeneralProperty)qualityIDTagMapTable[qualityID]).PropertyName;
									else
										st = "";
									st = st + " " + GetResourceString("in") + " " + (string)capRow[4];
								}
								else
								{
									st = (string)capRow[4];
								}

								if (capType != 1)
									st = "";
								row.AddCell(st, CellAlignment.AlignLeft, 1, true);

								if (!capRow.IsNull(5))
									st = (string)capRow[5];
								else
									st = "";
								row.AddCell(st, CellAlignment.AlignLeft, 1, true);

								MultipleIntegerKey key = new MultipleIntegerKey(2);
								key.SetValue(0, periodID);
								key.SetValue(1, procCapID);
								DataRow myRow;
								// A missing limit row leaves every numeric cell of this row empty.
								if (limitRowTable.ContainsKey(key))
									myRow = (DataRow)(limitRowTable[key]);
								else
									myRow = null;

								// The cell is added even when it stays empty, so the later columns
								// keep their positions.
								TableCell cell = row.AddCell();
								if (capType == 1 && myRow != null && !myRow.IsNull(5))
								{
									double d = (double)myRow[5];
									if (!isExcelSheet)
									{
										cell.Text = d.ToString("F", nfi);
									}
									else
									{
										cell.Value = d;
										cell.DecimalPoint = 3;
									}
									cell.Align = CellAlignment.AlignRight;
								}
								// Excel rows get an extra empty cell between Activity and Minimum.
								if (isExcelSheet)
								{
									cell = row.AddCell();
								}
								cell = row.AddCell();
								if (capType == 1 && myRow != null && !myRow.IsNull(6))
								{
									double d = (double)myRow[6];
									if (!isExcelSheet)
									{
										cell.Text = d.ToString("F", nfi);
									}
									else
									{
										cell.Value = d;
										cell.DecimalPoint = 3;
									}
									cell.Align = CellAlignment.AlignRight;
								}
								cell = row.AddCell();
								if (capType == 1 && myRow != null && !myRow.IsNull(7))
								{
									double d = (double)myRow[7];
									if (!isExcelSheet)
									{
										cell.Text = d.ToString("F", nfi);
									}
									else
									{
										cell.Value = d;
										cell.DecimalPoint = 3;
									}
									cell.Align = CellAlignment.AlignRight;
								}
								cell = row.AddCell();
								// Text reports leave the marginal value blank when it is exactly
								// 0.0, while Excel writes it as a value, including zero.
								if (capType == 1 && myRow != null && !myRow.IsNull(8))
								{
									double d = (double)myRow[8];
									if (!isExcelSheet)
									{
										cell.Text = string.Empty;
										if (d != 0.0D)
										{
											cell.Text = d.ToString("F", nfiZero);

										}
										cell.Align = CellAlignment.AlignRight;

									}
									else
									{
										cell.Value = d;
										cell.DecimalPoint = 3;
									}
								}
							} // End of id period
						} // End of flagedRowList
					} // End of iteration over periods
				} // End of if some process capacity limits exist in the database

				// Restores the lookup option saved at the start, which undoes the Excel uppercase
				// setting.
				resManager.LookupOption = LookupOptionSave;

				return dataList;
			}
		}

		/// <summary>
		/// Get Process Limit down report tables data list.
		/// </summary>
		/// <param name="pimsReport">Report.</param>
		/// <param name="modelID">ModelID.</param>
		/// <param name="acrossReportType">AcrossReportType.</param>
		/// <param name="withAverage">With Average or not.</param>
		/// <returns></returns>
		protected TableDataList GetAcrossProcessCapacityTables(IPimsTableReport pimsReport, int modelID,
															  AcrossReportType acrossReportType, bool withAverage)
		{
			lock(this)
			{
				bool isExcelSheet = false;
				// Counts the columns that are not periods: two label columns plus one
				// Average/Total column when withAverage is set. Example: four periods with an
				// average give 6 + ... = 4 + 3 = 7 column specs.
				int totalAvgDelta = 2;
				if (withAverage)
				{
					totalAvgDelta = 3;
				}
				if (typeof(SummarySolutionExcelSheet).IsInstanceOfType(pimsReport) ||
					typeof (GlobalSummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
				{
					isExcelSheet = true;
				}
				// Get NumberFormatInfo
				NumberFormatInfo nfi = null;
				StringLookupOptionType LookupOptionSave = resManager.LookupOption;
				if (!isExcelSheet)
				{
					nfi = (NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
					// Rates and totals are shown with two decimals, e.g. 12.345 prints as 12.35.
					nfi.NumberDecimalDigits = 2;
				}
				else
				{
					resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				}

				int qualityID;
				StreamQualityDataSrc qualityDataSrc = dataSrcRefList[0] as StreamQualityDataSrc;
				Hashtable qualityIDTagMapTable = null;
				qualityDataSrc.GetQualityIDTagMap(modelID, ref qualityIDTagMapTable);
				// Get Time Base
				string timeBase = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				// Get DataRows
				DataRow[] limitRows = DoNodeFiltering("PrProcessCapacityLimit", modelID, null);
				DataRow[] capRows = DoNodeFiltering("PrProcessCapacity", modelID, null);
				// Get report flaged DataRows
				ArrayList flagedRowList = new ArrayList(50);
				Hashtable flagedProcessCapIDHashtable = new Hashtable(50); // Used to delete redundant rows of the two kind.
				foreach(DataRow dataRow in capRows)
				{
					if(dataRow.IsNull(3) || dataRow.IsNull(4))
						continue;
					int temp = (int)dataRow[3];
					if(!flagedProcessCapIDHashtable.ContainsKey(temp))
					{
						flagedProcessCapIDHashtable.Add(temp, temp);
						flagedRowList.Add(dataRow);
					}
				}
				// Get process capacity limit DataRows into a multi-hashtable.
				MultiIntHashtable limitRowTable = new MultiIntHashtable(2);
				foreach(DataRow dataRow in limitRows)
				{
					if(dataRow.IsNull(2) || dataRow.IsNull(4))
						continue;

					int periodID, procCapID;
					periodID = (int)dataRow[2];
					procCapID = (int)dataRow[4];

					MultipleIntegerKey key = new MultipleIntegerKey(2);
					key.SetValue(0, periodID);
					key.SetValue(1, procCapID);
					limitRowTable.Add(key, dataRow);
				}
				///////////////////////////////////////
				// Start on Data List
				TableDataList dataList = new TableDataList();
				int periodNumber = this.periodIDs.Length;
				double d = 0.0;
				if(flagedRowList.Count > 0)
				{
					string titleStr = GetResourceString("Process Limit Summary");
					// The Rates / Period Totals suffix is added only for AcrossReport instances.
					if(typeof(AcrossReport).IsInstanceOfType(pimsReport))
					{
						if(acrossReportType == AcrossReportType.Rate)
							titleStr += " -- " + GetResourceString("Rates");
						else
							titleStr += " -- " + GetResourceString("Period Totals");
					}
					FixPositionColumnSpec[] tempColSpecs = new FixPositionColumnSpec[totalAvgDelta + periodNumber];
					tempColSpecs[0] = new FixPositionColumnSpec(1, 10);
					tempColSpecs[1] = new FixPositionColumnSpec(12, 27);
					int minPos = 40;
					double totalDays;
					double [] days;
					for(int i = 0; i < periodNumber; i++)
					{
						// Period i starts at 40 + 12 * i, so period 2 sits at 64.
						tempColSpecs[2 + i] = new FixPositionColumnSpec(minPos + i * 12, 11);
					}
					TableData tableData = pimsReport.CreateTableData(tempColSpecs);
					dataList.AddExistedTable(tableData);

					if (withAverage)
					{
						// The Average/Total column follows the last period; with four periods it
						// starts at 88.
						tempColSpecs[2 + periodNumber] = new FixPositionColumnSpec(minPos + periodNumber * 12, 11);
					}
					TableRow row;
					// Text reports get one heading cell spanning both label columns; Excel gets
					// two separate cells.
					if(!isExcelSheet)
					{
						tableData.Title = titleStr;
						TocItem anchor = new TocItem();
						if(acrossReportType == AcrossReportType.Rate)
							anchor.AnchorName = "Process_Limit_Summary_Rate";
						else
							anchor.AnchorName = "Process_Limit_Summary_PeriodTotal";
						anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
						anchor.TextName = titleStr;
						tableData.Anchor = anchor;

						row = tableData.AddRow();
						row.AsHead = true;
						row.AddCell(GetResourceString("Process Capacity Limit"), CellAlignment.AlignLeft, 2);
					}
					else
					{
						row = tableData.AddRow();
						row.AddCell(GetResourceString("Process Capacity Limit"), CellAlignment.AlignLeft);
						row.AddCell("", CellAlignment.AlignLeft, 1);
					}
					totalDays = 0;
					days = new double[periodNumber];
					// Collects each period's day count as a weight and sums them. Period-total
					// headers show the count cast to int, so 30.5 days appears as 30 followed by
					// the time base.
					for(int i = 0; i < periodNumber; i++)
					{
						days[i] = solutionInfo.PeriodDays(solutionID, caseID, i);
						totalDays += days[i];
						string period = solutionInfo.PeriodDescription(solutionID, caseID, i);
						TableCell periodCell = row.AddCell(period, CellAlignment.AlignRight);
						if(acrossReportType == AcrossReportType.PeriodTotal)
							periodCell.SecondRowText = ((int)days[i]).ToString() + " " + timeBase;
					}
					if (withAverage)
					{
						if (acrossReportType == AcrossReportType.Rate)
						{
							row.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
						}
						else
						{
							// The total heading shows the truncated sum of all period days.
							TableCell totalCell = row.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
							totalCell.SecondRowText = ((int)totalDays).ToString() + " " + timeBase;
						}
					}
					if(isExcelSheet)
					{
						row = tableData.AddRow();
						row.AddCell("====================", CellAlignment.AlignLeft);
					}
					foreach(DataRow capRow in flagedRowList)
					{
						int procCapID = (int)capRow[3];
						int capType;
						if(!capRow.IsNull(6))
							capType = (Int16)capRow[6];
						else
							capType = 0;
						// Check the type of the row
						// Make the first row as the label
						if(capType != 0)
						{
							row = tableData.AddRow();
							string st;
							if(!capRow.IsNull(8))
							{
								qualityID = (int)capRow[8];
								if(qualityIDTagMapTable.ContainsKey(qualityID))
									st = ((GeneralProperty)qualityIDTagMapTable[qualityID]).PropertyName;
								else
									st = "";
								st = st + " " + GetResourceString("in") + " " + (string)capRow[4];
							}
							else
							{
								st = (string)capRow[4];
							}

							if(capType != 1)
								st = "";
							row.AddCell(st, CellAlignment.AlignLeft, 1, true);
							if(!capRow.IsNull(5))
								st = (string)capRow[5];
							else
								st = "";
							row.AddCell(st, CellAlignment.AlignLeft, 1, true);
							// hasNull records any period without a value, which blanks the row's
							// average. Rows whose flag is not 1 always set it.
							bool hasNull = false;
							double rowTotal = 0.0;
							for(int i = 0; i < periodNumber; i++)
							{
								int periodID = periodIDs[i];

								MultipleIntegerKey key = new MultipleIntegerKey(2);
								key.SetValue(0, periodID);
								key.SetValue(1, procCapID);
								DataRow myRow;
								if(limitRowTable.ContainsKey(key))
									myRow = (DataRow)(limitRowTable[key]);
								else
									myRow = null;

								TableCell cell = row.AddCell();
								if(capType == 1 && myRow != null && !myRow.IsNull(5))
								{
									d = (double)myRow[5];
									// rowTotal sums rate times days. Period-total cells show the
									// same product for their single period.
									rowTotal += d * days[i];
									if(!isExcelSheet)
									{
										if(acrossReportType == AcrossReportType.Rate)
											cell.Text = d.ToString("F", nfi);
										else
											cell.Text = ((double)(d * days[i])).ToString("F", nfi);
										cell.Align = CellAlignment.AlignRight;
									}
									else
									{
										cell.Value = d;
										cell.DecimalPoint = 2;
									}
								}	
								else
								{
									hasNull = true;
								}
								if (!isExcelSheet)
								{
									if (capType == 1 && myRow != null && !myRow.IsNull(6))
									{
										double lowerLimit = (double)myRow[6];
										// A cell is flagged ">" when the activity is within
										// DEFAULT_PRECISION of MinValue, and "<" when within it of
										// MaxValue. The upper check runs second, so "<" replaces
										// ">" when both limits match.
										if (Math.Abs(d - lowerLimit) < PimsDataSource.DEFAULT_PRECISION)
										{
											cell.FlagText = ">";
											tableData.AddNote(">", "IDS_AT_LOWER_LIMIT");
										}
									}
									if (capType == 1 && myRow != null && !myRow.IsNull(7))
									{
										double upperLimit = (double)myRow[7];
										if (Math.Abs(d - upperLimit) < PimsDataSource.DEFAULT_PRECISION)
										{
											cell.FlagText = "<";
											tableData.AddNote("<", "IDS_AT_UPPER_LIMIT");
										}
									}
								}
							}
							// For Rate the average is rowTotal / totalDays, a day-weighted mean.
							// Example: 10 over 30 days and 20 over 10 days give (300 + 200) / 40 =
							// 12.5. For PeriodTotal the cell shows the sum, 500.
							if (withAverage)
							{
								TableCell cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if(!hasNull)
								{
									if(acrossReportType == AcrossReportType.Rate)
										cell.Text = ((double)(rowTotal / totalDays)).ToString("F", nfi);
									else
										cell.Text = ((double)rowTotal).ToString("F", nfi);
								}
							}
						} // End of period
					} // End of flagedRowList
				} // End of if some process capacity limits exist in the database

				resManager.LookupOption = LookupOptionSave;
				return dataList;
			}

		}

		/// <summary>
		/// Get Across GlobalReport Process Limit Tables.
		/// </summary>
		/// <param name="pimsReport"></param>
		/// <param name="acrossReportType">AcrossReportType.</param>
		/// <returns></returns>
		protected TableDataList GetAcrossGlobalProcessLimitTables(IPimsTableReport pimsReport, AcrossReportType acrossReportType)
		{
			lock(this)
			{
				// Builds one merged table from every model in the solution except the report's own
				// model.
				int[] solutionModelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int currentModelID = pimsReport.ModelID;
				TableDataList globalDataList = null;

				string timeBase;
				TableDataList originalDataList;
				TableData originalData = null;
				TableData tableData;
				TableRow row;
				TableCell cell;
				TableRow sepRow;
				TableCell sepCell;
				string modelName;
				int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
				foreach(int modelID in solutionModelIDs)
				{
					if(modelID != currentModelID)
					{
						// withAverage is true here, so each table has two label columns, the
						// periods and a total column, which is what the 3 + periodNumber spans
						// below cover.
						originalDataList = GetAcrossProcessCapacityTables(pimsReport, modelID, acrossReportType, true);
						// Return one
						if(originalData == null)
							globalDataList = originalDataList;
						// End of return one
						if(originalDataList.Count == 0) // No Data
							continue;

						// Process table
						// Set time base
						timeBase = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");

						// Process the first table
						if(originalData == null)
						{
							// Table 0 of the first model with data becomes the merged table, and
							// its title and anchor are rewritten. This relies on the anchor the
							// across builder sets for non-Excel reports.
							originalData = originalDataList.GetTable(0);
							
							if(acrossReportType == AcrossReportType.Rate)
								originalData.Title = GetResourceString("Process Limit Summary") + " -- " + GetResourceString("Units") + "/" + timeBase;
							else if(acrossReportType == AcrossReportType.PeriodTotal)
								originalData.Title = GetResourceString("Process Limit Summary") + " -- " + GetResourceString("Period Total");
							originalData.Anchor.TextName = originalData.Title;
							if(acrossReportType == AcrossReportType.Rate)
								originalData.Anchor.AnchorName = "Process_Limit_Summary_Rate";
							else if(acrossReportType == AcrossReportType.PeriodTotal)
								originalData.Anchor.AnchorName = "Process_Limit_PeriodTotal";
							// AddRow(1) gives the row that receives the plant label below.
							row = originalData.AddRow(1); // Plant Specific line
						}
						else // Append the table
						{
							// Each later model gets its own plant row. Its header row is emptied
							// into a spacer with one cell spanning every column, and then the
							// whole table is appended to the first.
							tableData = originalDataList.GetTable(0);

							// Process Plant Specific line
							row = tableData.AddRow(1);

							// Remove head row
							sepRow = tableData.GetRow(0);
							sepRow.Clear();
							sepRow.AsHead = false;
							sepCell = sepRow.AddCell();
							sepCell.Span = 3 + periodNumber;

							// Add table to the globalDataList
							originalData.AppendTable(tableData);
						}
						 
						row.Bold = true;
						cell = row.AddCell();
						cell.Span = 3 + periodNumber;
						modelName = solutionInfo.GetModelName(solutionID, modelID);
						cell.Text = GetResourceString("At Plant:") + " " + modelName;
						cell.Align = CellAlignment.AlignLeft;
					} // End of modelID = currentModelID
				}
				return globalDataList;
			}
		}

		/// <summary>
		/// Get Across GlobalReport Process Limit Tables.
		/// </summary>
		/// <param name="pimsReport"></param>
		/// <returns></returns>
		protected TableDataList GetAcrossGlobalProcessLimitSheets(IPimsTableReport pimsReport)
		{
			lock(this)
			{
				// Process Limit Report across type Excel Sheet.


				StringLookupOptionType LookupOptionSave = resManager.LookupOption;
				// Uppercase lookup covers the whole merge. The across builder called below saves
				// and restores the option itself, so it is still uppercase on return.
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				int[] solutionModelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int currentModelID = pimsReport.ModelID;
				TableDataList globalDataList = null;

				TableDataList originalDataList;
				TableData originalData = null;
				TableData tableData;
				TableRow row;
				TableCell cell;
				TableRow headRow;
				string modelName;
				int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
				foreach (int modelID in solutionModelIDs)
				{
					if (modelID != currentModelID)
					{
						// Rate without an average, so each table has two label columns plus one
						// column per period.
						originalDataList = GetAcrossProcessCapacityTables(pimsReport, modelID, 
							AcrossReportType.Rate, false);
						// Return one
						if(originalData == null)
							globalDataList = originalDataList;
						// End of return one
						if(originalDataList.Count == 0) // No Data
							continue;

						// Process table

						// Process the first table
						if(originalData == null)
						{
							originalData = originalDataList.GetTable(0);
							originalData.Title = "";
							// Overwrites the first cell of the first table's header row with the
							// plant-level label.
							originalData.GetRow(0).GetCell(0).Text = GetResourceString("Plant Process Limit"); // Replace the title
							row = originalData.AddRow(2); // Plant Specific line; and the next is to be replaced by heads.
						}
						else // Append the table
						{
							tableData = originalDataList.GetTable(0);

							// Remove head row and next row
							headRow = tableData.GetRow(0);
							headRow.Clear();
							headRow.AsHead = false;
							// Row 1 of each later table is the separator row the across builder
							// adds for Excel; it is cleared and reused as the plant label row.
							row = tableData.GetRow(1);
							row.Clear();

							// Add table to the globalDataList
							originalData.AppendTable(tableData);
						}

						cell = row.AddCell();
						modelName = solutionInfo.GetModelName(solutionID, modelID);
						cell.Text = GetResourceString("At Plant:") + " " + modelName;
						cell.Align = CellAlignment.AlignLeft;
					} // End of modelID = currentModelID
				}
				// Table 0 of the returned list is the merged table. When the report is an
				// ExcelReportSheet, each row with more than two cells gets AddCell(2) appended.
				if(globalDataList != null && globalDataList.Count > 0)
				{
					int rowCount = globalDataList.GetTable(0).Count;
					if(rowCount > 0 && typeof(ExcelReportSheet).IsInstanceOfType(pimsReport))
					{
						TableRow tempRow;
						for(int i = 0; i < rowCount; i ++)
						{
							tempRow = originalData.GetRow(i);
							if(tempRow.Count > 2)
								tempRow.AddCell(2);
						}
					}
				}

				resManager.LookupOption = LookupOptionSave;
				return globalDataList;
			}
		}

		/// <summary>
		/// Get Down GlobalReport Process Limit Tables.
		/// </summary>
		/// <param name="pimsReport"></param>
		/// <returns></returns>
		protected TableDataList GetDownGlobalProcessLimitTables(IPimsTableReport pimsReport)
		{
			lock(this)
			{
				int[] solutionModelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int currentModelID = pimsReport.ModelID;
				TableDataList globalDataList = null;

				string timeBase;
				TableDataList originalDataList;
				TableData originalData = null;
				TableData tableData;
				TableRow row;
				TableCell cell;
				TableRow sepRow;
				TableCell sepCell;
				string modelName;
				foreach(int modelID in solutionModelIDs)
				{
					if(modelID != currentModelID)
					{
						// The down builder makes one table per period, but only table 0, the first
						// period, of each model is merged here.
						originalDataList = GetDownProcessCapacityTables(pimsReport, modelID);
						// Return one
						if(originalData == null)
							globalDataList = originalDataList;
						// End of return one
						if(originalDataList.Count == 0) // No Data
							continue;

						// Process table
						// Set time base
						timeBase = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");

						// Process the first table
						if(originalData == null)
						{
							originalData = originalDataList.GetTable(0);
							
							originalData.Title = GetResourceString("Process Limit Summary");
							originalData.Anchor.TextName = originalData.Title;
							// Unlike the across merge, the title does not mention the time base,
							// even though it is read above.
							originalData.Anchor.AnchorName = "Process_Limit";

							row = originalData.AddRow(1); // Plant Specific line
						}
						else // Append the table
						{
							tableData = originalDataList.GetTable(0);

							// Process Plant Specific line
							row = tableData.AddRow(1);

							// Remove head row
							sepRow = tableData.GetRow(0);
							sepRow.Clear();
							sepRow.AsHead = false;
							sepCell = sepRow.AddCell();
							// The spacer spans the six columns of the down layout.
							sepCell.Span = 6;

							// Add table to the globalDataList
							originalData.AppendTable(tableData);
						}
						 
						row.Bold = true;
						cell = row.AddCell();
						cell.Span = 6;
						modelName = solutionInfo.GetModelName(solutionID, modelID);
						cell.Text = GetResourceString("At Plant:") + " " + modelName;
						cell.Align = CellAlignment.AlignLeft;
					} // End of modelID = currentModelID
				}
				return globalDataList;
			}
		}

		/// <summary>
		/// Get Down GlobalReport Process Limit Tables.
		/// </summary>
		/// <param name="pimsReport"></param>
		/// <returns></returns>
		protected TableDataList GetDownGlobalProcessLimitSheets(IPimsTableReport pimsReport)
		{
			lock (this)
			{
				// Process Limit Report down type Excel Sheet.


				StringLookupOptionType LookupOptionSave = resManager.LookupOption;
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				int[] solutionModelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int currentModelID = pimsReport.ModelID;
				TableDataList globalDataList = null;

				TableDataList originalDataList;
				TableData originalData = null;
				TableData tableData;
				TableRow row;
				TableCell cell;
				TableRow headRow;
				string modelName;
				foreach (int modelID in solutionModelIDs)
				{
					if (modelID != currentModelID)
					{
						// Same merge as the across sheet builder, but over the down layout, so
						// again only each model's first-period table is used.
						originalDataList = GetDownProcessCapacityTables(pimsReport, modelID);
						// Return one
						if (originalData == null)
							globalDataList = originalDataList;
						// End of return one
						if (originalDataList.Count == 0) // No Data
							continue;

						// Process table
						// Process the first table
						if (originalData == null)
						{
							originalData = originalDataList.GetTable(0);

							originalData.Title = "";
							originalData.GetRow(0).GetCell(0).Text = GetResourceString("Plant Process Limit"); // Replace the title
							row = originalData.AddRow(2); // Plant Specific line; and the next is to be replaced by heads.
						}
						else // Append the table
						{
							tableData = originalDataList.GetTable(0);

							// Remove head row and next row
							headRow = tableData.GetRow(0);
							headRow.Clear();
							headRow.AsHead = false;
							// Row 1 is the Excel separator row added by the down builder, cleared
							// here to carry the plant label.
							row = tableData.GetRow(1);
							row.Clear();

							// Add table to the globalDataList
							originalData.AppendTable(tableData);
						}

						row.Bold = true;
						cell = row.AddCell();
						modelName = solutionInfo.GetModelName(solutionID, modelID);
						cell.Text = GetResourceString("At Plant:") + " " + modelName;
						cell.Align = CellAlignment.AlignLeft;
					} // End of modelID = currentModelID
				}
				if (globalDataList != null && globalDataList.Count > 0)
				{
					int rowCount = globalDataList.GetTable(0).Count;
					if (rowCount > 0 && typeof(ExcelReportSheet).IsInstanceOfType(pimsReport))
					{
						TableRow tempRow;
						for (int i = 0; i < rowCount; i++)
						{
							tempRow = originalData.GetRow(i);
							if (tempRow.Count > 2)
								tempRow.AddCell(2);
						}
					}
				}

				resManager.LookupOption = LookupOptionSave;
				return globalDataList;
			}
		}
		#endregion
		/// <summary>
		/// Return DataSourceRefs
		/// </summary>
		public IPimsDataSource[] DataSrcRefList
		{
			// Returns the array itself, not a copy, so writes through it skip SetDataSourceRef's
			// lock and bounds check.
			get
			{
				return dataSrcRefList;
			}
		}
	}
}
