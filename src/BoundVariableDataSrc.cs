/*
 * Builds bounded-variable status tables for reports from the PrBound query, whose rows carry
 * activity, minimum, maximum and marginal values per period for each LP column of a model.
 * GetQueryString supplies the SQL, DoNodeFiltering selects one model's rows from the loaded data
 * set, and GetTableDataList picks a table builder from the report type and section name. The down
 * builder makes one table per period with one row per variable. The across builder makes one table
 * with a column per period and four rows per variable, and the global builder runs one of these
 * for every model and merges their first tables under plant labels. The period IDs captured at
 * construction key the per-period lookups in both builders, and the methods lock the instance,
 * relying on Monitor locks being reentrant when one builder calls another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Globalization;

namespace PimsReporting
{
	/// <summary>
	/// Represents a data source for model-based report: bounded variable status report.
	/// </summary>
	public class BoundVariableDataSrc : PimsTableReportDataSrc
	{
		#region Protected Member Fields

		/// <summary>
		/// The constructor sets this to an empty array, so unless it is replaced DataSourceRefCount
		/// reports 0 and SetDataSourceRef rejects every non-negative index.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList;
		/// <summary>
		/// Period IDs in period-index order. The builders map a period index i to periodIDs[i] when
		/// keying rows.
		/// </summary>
		protected int[] periodIDs;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new model-based report data source.
		/// </summary>
		/// <param name="solutionInfos">List of solution information objects.</param>
		/// <param name="solutionID">Solution ID of this solution.</param>
		/// <param name="caseID">Case ID of this solution.</param>
		public BoundVariableDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
			: base(solutionInfos, solutionID, caseID)
		{
			dataSrcRefList = new PimsDataSource[0];

			// Only the first entry of solutionInfos is read for periods; an empty list throws
			// ArgumentOutOfRangeException here.
			PimsSolutionInfo info = solutionInfos[0];
			int pn = info.PeriodNumber(solutionID, caseID);
			this.periodIDs = new int[pn];
			for (int i = 0; i < pn; i ++)
			{
				this.periodIDs[i] = info.PeriodID(solutionID, caseID, i);
			}
		}

		#endregion	// Constructors

        /// <summary>
        /// Override abstract method. 
        /// </summary>
		protected override string GetQueryString(string queryName)
		{
			StringBuilder b = new StringBuilder(350);
			if (queryName == "PrBound")
			{
				// The builders read these columns by position: 2 PeriodID, 3 ModelID, 4
				// SequenceID, 5 LPColumnName, 6 Description, 7 Activity, 8 MinValue, 9 MaxValue,
				// 10 MarginalValue. Reordering the SELECT changes what every r[n] read below gets.
				b.Append("SELECT PrBound.SolutionID, PrBound.CaseID, PrBound.PeriodID, PrBound.ModelID,");
				b.Append(" PrBound.SequenceID, PrBound.LPColumnName, PrBound.Description,");
				b.Append(" PrBound.Activity, PrBound.MinValue, PrBound.MaxValue, PrBound.MarginalValue");
				b.Append(" FROM PrBound ");
				// The two placeholders take the solution ID and the case ID, in that order.
				b.Append(" WHERE PrBound.SolutionID = ? AND PrBound.CaseID = ?");
				b.Append(" ORDER BY PrBound.SolutionID, PrBound.CaseID, PrBound.PeriodID, PrBound.SequenceID");
			}
			else
			{
				// Any other query name yields null.
				return null;
			}
			return b.ToString();
		}

        /// <summary>
        /// Override method.
        /// </summary>
		public override System.Data.DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
		{
			lock (this)
			{
				// The base result is discarded; only the rows selected from the data set below are
				// returned.
				base.DoNodeFiltering(queryName, nodeID, extraFilter);
				lock (this.dataSet)
				{
					DataTable t = this.dataSet.Tables[queryName];
					if (queryName == "PrBound")
					{
						string es;
						// For model 12 and extra filter "Activity > 0" the expression is
						// "ModelID=12 AND Activity > 0". The extra text is appended as is, so it
						// must be valid DataTable.Select syntax.
						if (extraFilter != null)
							es = "ModelID=" + nodeID + " AND " + extraFilter;
						else
							es = "ModelID=" + nodeID;
						return t.Select(es);
					}
				}
				// Query names other than PrBound return null.
				return null;
			}
        }

        /// <summary>
        /// Override abstract property.
        /// </summary>
        public override int DataSourceRefCount
        {
			get
			{
				return this.dataSrcRefList.Length;
			}
		}

        /// <summary>
        /// Override abstract method.
        /// </summary>
        public override System.Type GetDataSourceRefType(int index)
		{
			// No reference type is reported for any index.
			return null;
		}

        /// <summary>
        /// Override method.
        /// </summary>
        public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
		{
			lock (this)
			{
				// With the empty reference list every non-negative index fails here. A negative
				// index passes the check, and the array access throws IndexOutOfRangeException
				// instead.
				if (index >= this.dataSrcRefList.Length)
					throw new ArgumentException(Strings.IndexIsOutOfBounds);

				this.dataSrcRefList[index] = dataSourceRef;
			}
		}

		/// <summary>
		/// Get tables for the specified report and section.
		/// </summary>
		/// <param name="pimsReport">Report.</param>
		/// <param name="sectionName">Name of the section: Detail, Header, etc.</param>
		/// <returns>The table data for that section.</returns>
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
		{
			lock (this)
			{
				// The report's runtime type picks the builder, and each builder serves one section
				// name. Any other section or an unmatched type returns null. The checks run in
				// order, so a report matching types in more than one group takes the first group's
				// builder.
				if (typeof(DownReport).IsInstanceOfType(pimsReport) || typeof(DownTextReport).IsInstanceOfType(pimsReport))
				{
					if (sectionName == "BoundedVariableStatus")
						return GetDownBoundedVariableTables(pimsReport, pimsReport.ModelID);
				}
				else if (typeof(AcrossReport).IsInstanceOfType(pimsReport) || typeof(AcrossTextReport).IsInstanceOfType(pimsReport))
				{
					if (sectionName == "BoundedVariableStatus-Expanded")
						return GetAcrossBoundedVariableExpandedTables(pimsReport, pimsReport.ModelID);
				}
				else if (typeof(GlobalPeriodicFullSolutionReport).IsInstanceOfType(pimsReport) || typeof(GlobalPeriodicFullSolutionTextReport).IsInstanceOfType(pimsReport)
					|| typeof(GlobalFullSolutionReport).IsInstanceOfType(pimsReport) || typeof(GlobalFullSolutionTextReport).IsInstanceOfType(pimsReport))
				{
					if (sectionName == "GlobalBoundedVariableStatus")
						return GetGlobalBoundedVariableTables(pimsReport);
				}
				return null;
			}
        }

        /// <summary>
        /// Makes one table per period ID, each listing the model's variables with name,
        /// description, scaled activity, minimum and maximum, and marginal value. It returns an
        /// empty list when no row has both a period and a sequence ID.
        /// </summary>
        protected TableDataList GetDownBoundedVariableTables(IPimsTableReport pimsReport, int modelID)
		{
			lock (this)
			{
				NumberFormatInfo numFormatInfo = null;
				NumberFormatInfo dblFormatInfo = null;
				// The report's format is cloned so that setting the decimal digits leaves it
				// unchanged. Whole numbers use 0 decimals and marginal values use 3.
				numFormatInfo = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				numFormatInfo.NumberDecimalDigits = 0;
				dblFormatInfo = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				dblFormatInfo.NumberDecimalDigits = 3;

				// Six headers match the six column specs below; the first two both read L.P.
				// Variable, over the name and the description.
				string[] headerNames = new string[] {GetResourceString("L.P. Variable"), GetResourceString("L.P. Variable"), GetResourceString("Activity"), GetResourceString("Minimum"), GetResourceString("Maximum"), GetResourceString("Marg Val")};
				CellAlignment[] cellAligns = new CellAlignment[] {CellAlignment.AlignLeft, CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};

				DataRow[] filteredRows = DoNodeFiltering("PrBound", modelID, null);
				DataRow dr;
				ArrayList existedTagDRs = new ArrayList(50);
				Hashtable existedTagHT = new Hashtable(50);
				MultiIntHashtable boundHT = new MultiIntHashtable(2);
				MultipleIntegerKey htKey;
				int perID;
				int tagID;
				// The first row seen for each sequence ID fixes the variable's place in the
				// output, so variables follow query order (period, then sequence). Every row is
				// also keyed by (period ID, sequence ID) for the per-period lookup. Rows lacking
				// either ID are skipped.
				foreach (DataRow r in filteredRows)
				{
					if (!r.IsNull(2) && !r.IsNull(4))
					{
						perID = (int) r[2];
						tagID = (int) r[4];
						if (!existedTagHT.ContainsKey(tagID))
						{
							existedTagHT.Add(tagID, tagID);
							existedTagDRs.Add(r);
						}

						htKey = new MultipleIntegerKey(2);
						htKey.SetValue(0, perID);
						htKey.SetValue(1, tagID);
						boundHT.Add(htKey, r);
					}
				}

				TableDataList dataList = new TableDataList();
				TableData td;
				TableRow row;
				TableCell tc;
				TocItem toc;
				FixPositionColumnSpec[] fixedColumnSpec;
				// isPeriodic changes only the title; a table is built for every period ID either
				// way.
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				int periodNum = this.periodIDs.Length;
				string title;

				if (existedTagDRs.Count > 0)
				{
					for (int p = 0; p < periodNum; p ++)
					{
						perID = this.periodIDs[p];
						fixedColumnSpec = new FixPositionColumnSpec[6] {new FixPositionColumnSpec(2, 9), new FixPositionColumnSpec(12, 21),
																		   new FixPositionColumnSpec(34, 11), new FixPositionColumnSpec(46, 11),
																		   new FixPositionColumnSpec(58, 11), new FixPositionColumnSpec(70, 11)};
						td = pimsReport.CreateTableData(fixedColumnSpec);
						dataList.AddExistedTable(td);

						if (isPeriodic)
							title = GetResourceString("Bounded Variable Status Report") + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, p);
						else
							title = GetResourceString("Bounded Variable Status Report");
						td.Title = title;

						// Only the first period's table gets a table-of-contents anchor, with the
						// page current when it is built.
						if (p == 0)
						{
							toc = new TocItem();
							toc.AnchorName = "Bounded_Variable_Status";
							toc.TextName = GetResourceString("Bounded Variable Status");
							toc.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
							td.Anchor = toc;
						}

						row = td.AddRow();
						row.AsHead = true;
						row.AddHeads(headerNames, cellAligns, true);
						// A variable is skipped when its first row has no name, or when this
						// period has no row or only a nameless row for it. So a variable can be
						// missing from some period tables.
						foreach (DataRow r in existedTagDRs)
						{
							if (!r.IsNull(5))
							{
								tagID = (int) r[4];
								htKey = new MultipleIntegerKey(2);
								htKey.SetValue(0, perID);
								htKey.SetValue(1, tagID);
								if (boundHT.ContainsKey(htKey) && !((DataRow) boundHT[htKey]).IsNull(5))
								{
									dr = (DataRow) boundHT[htKey];
									row = td.AddRow();
									title = (string) dr[5];
									row.AddCell(title, CellAlignment.AlignLeft, 1, true);
									if (!dr.IsNull(6))
										title = (string) dr[6];
									else
										title = "";
									row.AddCell(title, CellAlignment.AlignLeft, 1, true);
									tc = row.AddCell();
									// Activity and minimum are scaled by 1000 and shown with no
									// decimals: 2.5 becomes 2500, printed as 2,500 with a comma
									// group separator. A null value leaves the cell empty.
									if (!dr.IsNull(7))
									{
										double db = ((double) dr[7]) * 1000.0;
										tc.Text = db.ToString("N", numFormatInfo);
										tc.Align = CellAlignment.AlignRight;
									}
									tc = row.AddCell();
									if (!dr.IsNull(8))
									{
										double db = ((double) dr[8]) * 1000.0;
										tc.Text = db.ToString("N", numFormatInfo);
										tc.Align = CellAlignment.AlignRight;
									}
									tc = row.AddCell();
									// The maximum is scaled first and then passed to
									// GetNumberFormat, whose non-null text replaces the numeric
									// display. The across builder passes the unscaled value
									// instead.
									if (!dr.IsNull(9))
									{
										double db = ((double) dr[9]) * 1000.0;
										string numFmt = GetNumberFormat(db);
										if (numFmt == null)
											tc.Text = db.ToString("N", numFormatInfo);
										else
											tc.Text = numFmt;
										tc.Align = CellAlignment.AlignRight;
									}
									tc = row.AddCell();
									// The marginal value is shown unscaled with three decimals, so
									// 0.04 prints as 0.040.
									if (!dr.IsNull(10))
									{
										double db = (double) dr[10];
										tc.Text = db.ToString("F", dblFormatInfo);
										tc.Align = CellAlignment.AlignRight;
									}
								}
							}
						}
					}
				}
				// The list is empty when no variable rows exist or there are no period IDs.
				return dataList;
			}
		}

		/// <summary>
		/// Builds one table with a column per period. Each variable gets rows for activity,
		/// minimum, maximum and marginal value, then a spacer row. It returns an empty list when no
		/// variable was added.
		/// </summary>
		protected TableDataList GetAcrossBoundedVariableExpandedTables(IPimsTableReport pimsReport, int modelID)
		{
			lock (this)
			{
				// Extended tags change how the label is cut: it is split on ':' instead of being
				// truncated to 7 characters.
				bool extended = solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "UseExtendedTagsOn") == 1;
				// This sets how many ':' segments an extended label drops.
				bool isGlobal = solutionInfo.IsGlobal(solutionID, solutionInfo.GetGlobalModelID(solutionID));
				string sep = ":";
				char[] seps = sep.ToCharArray();

				NumberFormatInfo numFormatInfo = null;
				NumberFormatInfo dblFormatInfo = null;
				numFormatInfo = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				numFormatInfo.NumberDecimalDigits = 0;
				dblFormatInfo = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				dblFormatInfo.NumberDecimalDigits = 3;
				// pn comes from solutionInfo while the lookups index periodIDs, so pn must not
				// exceed periodIDs.Length.
				int pn = solutionInfo.PeriodNumber(solutionID, caseID);
				string[] headerNames = new string[pn + 3];
				CellAlignment[] cellAligns = new CellAlignment[pn + 3];
				TocItem toc;

				TableDataList dataList = new TableDataList();
				TableData td;
				TableRow row;
				TableCell tc;
				string title = "PrBound";
				string rtitle = GetResourceString("Bounded Variable Status") + " -- " + GetResourceString("Expanded");
				// Three label columns come first, then one column of width 11 per period, spaced
				// 12 apart from 45. With pn = 3 the period columns get first arguments 45, 57 and
				// 69.
				FixPositionColumnSpec[] fixedColumnSpec = new FixPositionColumnSpec[3 + pn];
				fixedColumnSpec[0] = new FixPositionColumnSpec(1, 8);
				fixedColumnSpec[1] = new FixPositionColumnSpec(10, 21);
				fixedColumnSpec[2] = new FixPositionColumnSpec(32, 12);
				int startPos = 45;
				for (int i = 0; i < pn; i ++)
				{
					fixedColumnSpec[3 + i] = new FixPositionColumnSpec(startPos + i * 12, 11);
				}
				td = pimsReport.CreateTableData(fixedColumnSpec);
				dataList.AddExistedTable(td);

				toc = new TocItem();
				toc.AnchorName = "Bounded_Variable_Status_Expanded";
				toc.TextName = rtitle;
				toc.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				td.Anchor = toc;
				td.Title = rtitle;

				// The header row has three blank label headers, then each period's description,
				// right-aligned.
				headerNames[0] = "";
				headerNames[1] = "";
				headerNames[2] = "";
				cellAligns[0] = CellAlignment.AlignLeft;
				cellAligns[1] = CellAlignment.AlignLeft;
				cellAligns[2] = CellAlignment.AlignLeft;
				int off = 3;
				for (int j = 0; j < pn; j ++)
				{
					cellAligns[off + j] = CellAlignment.AlignRight;
					headerNames[off + j] = solutionInfo.PeriodDescription(solutionID, caseID, j);
				}
				row = td.AddRow();
				row.AsHead = true;
				row.AddHeads(headerNames, cellAligns, true);

				DataRow[] filteredRows = DoNodeFiltering(title, modelID, null);
				DataRow dr = null;
				ArrayList existedTagDRs = new ArrayList();
				Hashtable existedTagHT = new Hashtable(100);
				MultiIntHashtable boundHT = new MultiIntHashtable(2);

				// Unlike the down builder, rows without a name are dropped here as well, so every
				// kept first row has a name for the label cell.
				for (int i = 0; i < filteredRows.Length; i ++)
				{
					dr = filteredRows[i];
					if (!dr.IsNull(5) && !dr.IsNull(2) && !dr.IsNull(4))
					{
						int perID = (int) dr[2];
						int tagID = (int) dr[4];
                        if (!existedTagHT.ContainsKey(tagID))
						{
                            existedTagHT.Add(tagID, tagID);
							existedTagDRs.Add(dr);
						}

                        MultipleIntegerKey htKey = new MultipleIntegerKey(2);
						htKey.SetValue(0, perID);
						htKey.SetValue(1, tagID);
						boundHT.Add(htKey, dr);
					}
				}

				foreach (DataRow r in existedTagDRs)
				{
					int tagID = (int) r[4];
					int perID = (int) r[2];
					row = td.AddRow();
					tc = row.AddCell();
					tc.Bold = true;
					tc.Align = CellAlignment.AlignLeft;

					// Non-extended names are cut to 7 characters, so "ABCDEFGHI" shows as
					// "ABCDEFG".
					string str = (string) r[5];
					if (!extended)
					{
						if (str.Length <= 7)
							tc.Text = str;
						else
							tc.Text = str.Substring(0, 7);
					}
					else
					{
						// Extended tag names are split on ':'. The last segment is dropped, or the
						// last two for a global solution. For "A:B:P1", the local label is "A:B"
						// and the global label is "A". A name with no segment left after this is
						// kept whole.
						string[] strs = str.Split(seps);
						if (isGlobal && strs.Length > 2)
						    str = string.Join(":", strs, 0, strs.Length - 2);
						else if (!isGlobal && strs.Length > 1)
						    str = string.Join(":", strs, 0, strs.Length - 1);
						tc.Text = str;
					}

					// A first row with period ID -999 is marked with '*', and a note is added to
					// the table. Its value rows below are filled from that row alone, in the last
					// period column only, with no per-period lookup.
					if (perID == -999)
					{
						tc.FlagText = "*";
						td.AddNote("*", "IDS_GLOBAL_BOUND");
					}

					tc = row.AddCell();
					tc.Bold = true;
					tc.Align = CellAlignment.AlignLeft;
					if (!r.IsNull(6))
						tc.Text = (string) r[6];

					tc = row.AddCell();
					tc.Bold = true;
					tc.Align = CellAlignment.AlignLeft;
					tc.Text = GetResourceString("Activity");
					if (perID == -999)
					{
						for (int i = 0; i < pn; i ++)
						{
							tc = row.AddCell();
							tc.Align = CellAlignment.AlignRight;
							if (i == pn - 1 && !r.IsNull(7))
							{
								double db = (double) r[7];
								tc.Text = ((double)(db * 1000.0)).ToString("N", numFormatInfo);
							}
						}
					}
					else
					{
						// Each period's row is looked up by (periodIDs[i], sequence ID). Its value
						// is shown only if its name starts with the label's first 7 characters, or
						// with the whole label if it is shorter. With extended tags the label
						// "A:B" from "A:B:P1" lets a row named "A:B:P2" pass.
						for (int i = 0; i < pn; i ++)
						{
							int periodID = this.periodIDs[i];
							MultipleIntegerKey htKey = new MultipleIntegerKey(2);
							htKey.SetValue(0, periodID);
							htKey.SetValue(1, tagID);
							tc = row.AddCell();
							tc.Align = CellAlignment.AlignRight;
							if (boundHT.ContainsKey(htKey))
							{
								dr = (DataRow) boundHT[htKey];
								string cstr = (string) dr[5];
								string cstr2 = str;
								if (str.Length >= 7)
									cstr2 = str.Substring(0, 7);
								if (cstr.StartsWith(cstr2) && !dr.IsNull(7))
								{
									double db = (double) dr[7];
									tc.Text = ((double)(db * 1000.0)).ToString("N", numFormatInfo);
								}
							}
						}
					}

					row = td.AddRow();
					tc = row.AddCell();
					tc = row.AddCell();
					tc = row.AddCell();
					tc.Bold = true;
					tc.Align = CellAlignment.AlignLeft;
					tc.Text = GetResourceString("Minimum");
					if (perID == -999)
					{
						for (int i = 0; i < pn; i ++)
						{
							tc = row.AddCell();
							tc.Align = CellAlignment.AlignRight;
							if (i == pn - 1 && !r.IsNull(8))
							{
								double db = (double) r[8];
								// For the minimum and maximum, GetNumberFormat gets the raw value,
								// and the value is scaled by 1000 only in the numeric fallback.
								string str2 = GetNumberFormat(db);
								if (str2 == null)
									tc.Text = ((double)(db * 1000.0)).ToString("N", numFormatInfo);
								else
									tc.Text = str2;
							}
						}
					}
					else
					{
						for (int i = 0; i < pn; i ++)
						{
							int periodID = this.periodIDs[i];
							MultipleIntegerKey htKey = new MultipleIntegerKey(2);
							htKey.SetValue(0, periodID);
							htKey.SetValue(1, tagID);
							tc = row.AddCell();
							tc.Align = CellAlignment.AlignRight;
							if (boundHT.ContainsKey(htKey))
							{
								dr = (DataRow) boundHT[htKey];
								string cstr = (string) dr[5];
								string cstr2 = str;
								if (str.Length >= 7)
									cstr2 = str.Substring(0, 7);
								if (cstr.StartsWith(cstr2) && !dr.IsNull(8))
								{
									double db = (double) dr[8];
									string str2 = GetNumberFormat(db);
									if (str2 == null)
										tc.Text = ((double)(db * 1000.0)).ToString("N", numFormatInfo);
									else
										tc.Text = str2;
								}
							}
						}
					}

					row = td.AddRow();
					tc = row.AddCell();
					tc = row.AddCell();
					tc = row.AddCell();
					tc.Bold = true;
					tc.Align = CellAlignment.AlignLeft;
					tc.Text = GetResourceString("Maximum");
					if (perID == -999)
					{
						for (int i = 0; i < pn; i ++)
						{
							tc = row.AddCell();
							tc.Align = CellAlignment.AlignRight;
							if (i == pn - 1 && !r.IsNull(9))
							{
								double db = (double) r[9];
								string str2 = GetNumberFormat(db);
								if (str2 == null)
									tc.Text = ((double)(db * 1000.0)).ToString("N", numFormatInfo);
								else
									tc.Text = str2;
							}
						}
					}
					else
					{
						for (int i = 0; i < pn; i ++)
						{
							int periodID = this.periodIDs[i];
							MultipleIntegerKey htKey = new MultipleIntegerKey(2);
							htKey.SetValue(0, periodID);
							htKey.SetValue(1, tagID);
							tc = row.AddCell();
							tc.Align = CellAlignment.AlignRight;
							if (boundHT.ContainsKey(htKey))
							{
								dr = (DataRow) boundHT[htKey];
								string cstr = (string) dr[5];
								string cstr2 = str;
								if (str.Length >= 7)
									cstr2 = str.Substring(0, 7);
								if (cstr.StartsWith(cstr2) && !dr.IsNull(9))
								{
									double db = (double) dr[9];
									string str2 = GetNumberFormat(db);
									if (str2 == null)
										tc.Text = ((double)(db * 1000.0)).ToString("N", numFormatInfo);
									else
										tc.Text = str2;
								}
							}
						}
					}

					row = td.AddRow();
					tc = row.AddCell();
					tc = row.AddCell();
					tc = row.AddCell();
					tc.Bold = true;
					tc.Align = CellAlignment.AlignLeft;
					tc.Text = GetResourceString("Marg Value");
					if (perID == -999)
					{
						for (int i = 0; i < pn; i ++)
						{
							tc = row.AddCell();
							tc.Align = CellAlignment.AlignRight;
							if (i == pn - 1 && !r.IsNull(10))
							{
								double db = (double) r[10];
								// Marginal values stay unscaled, with three decimals, in both
								// paths.
								tc.Text = db.ToString("F", dblFormatInfo);
							}
						}
					}
					else
					{
						for (int i = 0; i < pn; i ++)
						{
							int periodID = this.periodIDs[i];
							MultipleIntegerKey htKey = new MultipleIntegerKey(2);
							htKey.SetValue(0, periodID);
							htKey.SetValue(1, tagID);
							tc = row.AddCell();
							tc.Align = CellAlignment.AlignRight;
							if (boundHT.ContainsKey(htKey))
							{
								dr = (DataRow) boundHT[htKey];
								string cstr = (string) dr[5];
								string cstr2 = str;
								if (str.Length >= 7)
									cstr2 = str.Substring(0, 7);
								if (cstr.StartsWith(cstr2) && !dr.IsNull(10))
								{
									double db = (double) dr[10];
									tc.Text = db.ToString("F", dblFormatInfo);
								}
							}
						}
					}

					// A spacer row with one empty cell spanning all pn + 3 columns separates
					// variables.
					row = td.AddRow();
					tc = row.AddCell();
					tc.Span = headerNames.Length;
				}
				// Table 0 always exists here. If it holds no more than its header row, the list is
				// cleared so callers get no table.
				if (dataList.GetTable(0).Count <= 1)
					dataList.Clear();

				return dataList;
			}
		}

		/// <summary>
		/// Runs a builder for each model of the solution: down for non-periodic, across for
		/// periodic. Each model's first table is merged into the first non-empty one, and each gets
		/// a bold plant label row.
		/// </summary>
		protected TableDataList GetGlobalBoundedVariableTables(IPimsTableReport pimsReport)
		{
			lock (this)
			{
				int[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int gmodelID = solutionInfo.GetGlobalModelID(solutionID);
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				// Ends as the list of the first model that produced a table, which holds the
				// merged table. If no model did, it is the last model's empty list; with no models
				// it stays null.
				TableDataList outDataList = null;
				TableDataList dataList;
				TableData td = null;
				TableData td2;
				TableRow row;
				TableCell tc;
				TableRow row2;
				TableCell tc2;
				string str;
				foreach (int modelID in modelIDs)
				{
					// The down builder can return one table per period, but only table 0 of each
					// model's list is merged.
					if (!isPeriodic)
						dataList = GetDownBoundedVariableTables(pimsReport, modelID);
					else
						dataList = GetAcrossBoundedVariableExpandedTables(pimsReport, modelID);
					// Until a table has been found, the result follows the current model's list.
					if (td == null)
						outDataList = dataList;

					if (dataList.Count != 0)
					{
						if (td == null)
						{
							// The first table is renamed, and its anchor, set on table 0 by either
							// builder, is retargeted for the whole report.
							td = dataList.GetTable(0);
							td.Title = GetResourceString("Bounded Variable Status Report");
							td.Anchor.TextName = td.Title;
							td.Anchor.AnchorName = "Bounded_Variable_Status_Report";
							row = td.AddRow(1);
						}
						else
						{
							// Later tables lose their header: row 0 is cleared and becomes a
							// single blank cell spanning the table, and then the table is appended
							// to the first.
							td2 = dataList.GetTable(0);
							row = td2.AddRow(1);
							row2 = td2.GetRow(0);
							row2.Clear();
							row2.AsHead = false;
							tc2 = row2.AddCell();
							if (!isPeriodic)
								tc2.Span = 6;
							else
								tc2.Span = 3 + this.periodIDs.Length;
							td.AppendTable(td2);
						}
						row.Bold = true;
						tc = row.AddCell();
						// Spans match the column counts: six for the down layout, and three plus
						// one per period for the across layout.
						if (!isPeriodic)
							tc.Span = 6;
						else
							tc.Span = 3 + this.periodIDs.Length;
						str = solutionInfo.GetModelName(solutionID, modelID);
						// The global model is labelled without its name.
						if (modelID != gmodelID)
							tc.Text = GetResourceString("At Plant:") + " " + str;
						else
							tc.Text = GetResourceString("At Global Plant");
						tc.Align = CellAlignment.AlignLeft;
					}
				}
				return outDataList;
			}
        }
	}
}
