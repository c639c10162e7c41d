/*
 * Builds the SQL text and report rows for three case-comparison sections: local purchases,
 * out-of-balance material streams and material transfers between nodes. Each class builds its
 * query in GetQueryString. The two classes that override PopulateTableData read the resulting
 * table from dataSet by section name. They write one bold header row per node, then one row per
 * tag or per transfer route, with a value cell for every case of every solution in every period.
 * While filling cells, PopulateTableData reassigns the inherited solutionInfo and solutionID
 * fields as it walks across solutions, so after it returns they refer to the last solution
 * visited.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PimsReporting.CaseComparison
{
	/// <summary>
	/// Data source for purchases made at the non-global models of the current solution, grouped
	/// under a "PURCHASED AT" header per model.
	/// </summary>
	internal class CCLocalPurchases : CaseComparisonDataSrcCommon
	{
		/// <summary>
		/// Initializes a new instance of the CCLocalPurchases class.
		/// </summary>
		public CCLocalPurchases(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs) : base(solutionInfos, solutionID, caseIDs)
		{
			// Sets the base-class flag for this section; PopulateTableData separately reads the
			// ZeroPSSectionOn setting to drop all-zero nodes and tags.
			IsZeroPSAllowedForSection = true;
		}

		/// <summary>
		/// Returns the purchase query for the current solution, or an empty string when
		/// GetSolutionModelIDs returns null; queryName is not used to choose the SQL.
		/// </summary>
		protected override string GetQueryString(string queryName)
		{
			StringBuilder stringBuilder = new StringBuilder(string.Empty);

			// get the string of our model ids that are NOT global
			var solutionModelIdsForCurrSolution = solutionInfo.GetSolutionModelIDs(solutionID);
			string solutionModelIds;

			if (solutionModelIdsForCurrSolution != null)
			{
				solutionModelIds = "(";

				// Global models are left out of the list, so model IDs {1, 2, 3} with 2 global
				// give the text "(1,3,".
				for (int i = 0; i < solutionModelIdsForCurrSolution.Length; i++)
				{
					if (!solutionInfo.IsGlobal(solutionID, solutionModelIdsForCurrSolution[i]))
						solutionModelIds += solutionModelIdsForCurrSolution[i] + ",";
				}

				// Drops the trailing comma and closes the list, turning "(1,3," into "(1,3)" for
				// the NodeID IN filter below.
				solutionModelIds = solutionModelIds.Substring(0, solutionModelIds.Length - 1);
				solutionModelIds += ")";

				stringBuilder.Append("SELECT ");
				stringBuilder.Append("PrPurchase.SolutionID as SolutionID,  ");
				stringBuilder.Append("PrPurchase.NodeID as NodeID,   ");
				stringBuilder.Append("PrPurchase.PeriodID as PeriodID,  ");
				stringBuilder.Append("PrPurchase.CaseID as CaseID,  ");
				stringBuilder.Append("PrStream.ReportTag as Tag,   ");
				stringBuilder.Append("PrPurchase.Description as Description,  ");
				stringBuilder.Append("PrPurchase.Activity as Activity,   ");
				stringBuilder.Append("PrPurchase.Cost as Cost,    ");
				stringBuilder.Append("PrModel.ModelName as ModelName,  ");
				stringBuilder.Append("PrPurchase.ReportGroup as ReportGroup, ");
				stringBuilder.Append("PrPurchase.ReportOrder as ReportOrder  ");
				stringBuilder.Append("\nFROM PrPurchase, PrStream, PrModel    ");
				stringBuilder.Append("\nWHERE PrPurchase.SolutionID=PrStream.SolutionID    ");
				stringBuilder.Append("AND PrPurchase.CaseID=PrStream.CaseID   ");
				stringBuilder.Append("AND PrPurchase.NodeID=PrStream.NodeID   ");
				stringBuilder.Append("AND PrPurchase.StreamID=PrStream.StreamID  ");
				// Several solutions are limited through SolnCaseClause; a single solution uses a
				// positional "?" for the solution ID plus its case ID list.
				if (solutionInfo.IsMultipleSolution)
				{
					stringBuilder.Append(" AND ");
					stringBuilder.Append(SolnCaseClause("PrPurchase", "PrPurchase"));
				}
				else
				{
					stringBuilder.Append("AND PrPurchase.SolutionID = ?    ");
					stringBuilder.Append("AND PrPurchase.CaseID in " + CaseIdClausePart(solutionID));
				}

				// Restricts purchases to the non-global nodes collected above, and the two lines
				// after it join PrModel to pull in each node's ModelName.
				stringBuilder.Append("AND PrPurchase.NodeID in " + solutionModelIds + "  ");
				stringBuilder.Append("AND PrModel.ModelID = PrPurchase.NodeID ");
				stringBuilder.Append("AND PrModel.SolutionID = PrPurchase.SolutionID ");
				// Every selected column is grouped, so the GROUP BY only merges rows that are
				// identical in all reported fields.
				stringBuilder.Append("\nGROUP BY  PrPurchase.SolutionID,    ");
				stringBuilder.Append("PrPurchase.PeriodID,    ");
				stringBuilder.Append("PrPurchase.CaseID,    ");
				stringBuilder.Append("PrPurchase.NodeID,   ");
				stringBuilder.Append("PrModel.ModelName, ");
				stringBuilder.Append("PrPurchase.Activity,   ");
				stringBuilder.Append("PrPurchase.Cost,  ");
				stringBuilder.Append("PrPurchase.ReportGroup,  ");
				stringBuilder.Append("PrPurchase.Description,  ");
				stringBuilder.Append("PrPurchase.ReportOrder ,  ");
				stringBuilder.Append("PrStream.ReportTag   ");
				// Node, then ReportGroup and ReportOrder set the order in which nodes and tags are
				// first met in PopulateTableData, and so the on-screen order.
				stringBuilder.Append("\nORDER BY  ");
				stringBuilder.Append("PrPurchase.NodeID , PrModel.ModelName, PrPurchase.ReportGroup,    ");
				stringBuilder.Append("PrPurchase.ReportOrder,   ");
				stringBuilder.Append("PrPurchase.PeriodID, PrPurchase.CaseID  ");
			}

			string qinfo = "[" + GetType().Name + "." +
							System.Reflection.MethodBase.GetCurrentMethod().Name + "]" +
							(solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Fills the first table of tableDataList from the purchase rows: nodes are taken in the
		/// order they first appear, each gets a header, and each distinct tag under it gets one row
		/// of values laid out period by period, case by case.
		/// </summary>
		public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
		{
			// First check that tableDataList has 1 table
			TableData tableData = tableDataList.GetTable(0);
			if (tableData == null)
				return;

			// Starts from the first solution; the cell loops below move solutionInfo and
			// solutionID on to later solutions.
			solutionInfo = solutionInfoList[0];
			SolutionID = solutionInfo.SolutionID;
			// Any section name containing "COST" in any letter case reads the cost column instead
			// of the activity column.
			bool isCostReport = sectionName.ToUpper().IndexOf("COST") >= 0;

			// See if this model is overridden with specific setting
			int modelID = pimsReport.ModelID;
			// When the report's model is not one of the solution's models, settings are read from
			// the solution's global model instead.
			bool isModelIDInSolutionModel = solutionInfo.IsModelID(solutionID, modelID);
			int settingModelID;
			if (isModelIDInSolutionModel == false)
				settingModelID = solutionInfo.GetGlobalModelID(solutionID);
			else
				settingModelID = modelID;
			// A value above zero hides nodes and tags whose activity stays within ±1e-6 in every
			// row.
			int isZeroPSSectionOn = solutionInfo.GetIntegerSetting(solutionID, caseID, settingModelID, "ZeroPSSectionOn");

			bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
			bool isExcel = false;
			// Excel output receives numbers in Value, while other reports receive formatted text.
			if (pimsReport is CCSimpleExcelReport)
			{
				isExcel = true;
			}
			// Each entry of this array is a pair: index 0 holds a case ID and index 1 its solution
			// ID, as the filters below use them.
			int[][] s0Cs = solutionInfo.GetSolutionCaseIds();

			// Setup numeric formatting
			System.Globalization.NumberFormatInfo numberFormatTable = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
			numberFormatTable.NumberDecimalDigits = 3;
			System.Globalization.NumberFormatInfo numberFormatCell = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
			numberFormatCell.NumberDecimalDigits = 3;

			TableRow tableRow;
			TableCell tableCell;
			bool firstLoad = true;
			string dataColName = ActivityColumnName;
			if (isCostReport)
			{
				dataColName = costPriceColumnName;
			}

			string lastType = string.Empty;

			// Dictionary to keep track of the tags output, which are key'ed by the Node Name
			Dictionary<string, List<string>> SavedTypes = new Dictionary<string, List<string>>();

			// Total case count across all solutions, which is the number of value cells written
			// per period.
			int caseCount = 0;
			foreach (PimsSolutionInfo tempSolnInfo in solutionInfoList)
			{
				caseCount += tempSolnInfo.SolutionCaseIds.Length;
			}


			#region Sales and Purchases: Local Purchases
			// Case-sensitive comparison makes the Select filters below treat names such as "Unit1"
			// and "UNIT1" as different nodes or tags.
			DataTable dataTable = dataSet.Tables[GetTableName(sectionName)];
			if (dataTable != null) dataTable.CaseSensitive = true;

			// Get set of queried model names
			List<string> QueriedModelNames = new List<string>();

			if (dataTable != null)
			{
				// Rows are visited one by one, but QueriedModelNames makes sure that each node
				// name is processed only once, on its first row.
				foreach (DataRow row in dataTable.Rows)
				{
					// Output the Node Name
					string NodeName = row["ModelName"].ToString();
					if (QueriedModelNames.Contains(NodeName) == false)
					{
						// Add NodeName to set
						QueriedModelNames.Add(NodeName);
						// Doubling single quotes keeps the name valid inside a DataTable.Select
						// string literal, for example Tank'A becomes Tank''A.
						string EscapedNodeName = NodeName.Replace("'", "''");

						// Not sure how to do case sensitive queries in SQL, this will work though
						if (isZeroPSSectionOn > 0)
						{
							// The whole node is skipped when none of its rows has a non-zero
							// activity.
							string SelClause = "ModelName = '" + EscapedNodeName + "' AND (Activity > 1e-6 OR Activity < -1e-6)";
							DataRow[] dSumRows = dataTable.Select(SelClause);
							if (dSumRows.Length == 0)
								continue;
						}

						DataRow[] dRows = dataTable.Select("ModelName = '" + EscapedNodeName + "'");

						if (dRows.Length > 0)
						{
							// Copying the node's rows into tempDT lets the later per-tag and
							// per-cell filters search only this node.
							DataTable tempDT = System.Data.DataTableExtensions.CopyToDataTable(dRows);

							// A node has one row per tag, period and case, so the same tag appears
							// many times here; SavedTypes stops all but the first of them.
							foreach (DataRow type in tempDT.Rows)
							{
								string Tag = type["Tag"].ToString();
								string EscapedTag = Tag.Replace("'", "''");

								// Since each node is processed once, this branch runs on the
								// node's first row and writes its header.
								if (!NodeName.Equals(lastType))
								{
									int currRow = -1;
									lastType = NodeName;
									if (!firstLoad)
									{
										// A blank separator row goes before every header except
										// the first one.
										currRow = AddEmptyRowTo(ref tableData);
									}
									tableRow = tableData.AddRow();
									tableCell = tableRow.AddCell();
									tableCell.Bold = true;
									tableCell.Align = CellAlignment.AlignLeft;
									tableCell.Text = "PURCHASED AT: " + type["ModelName"];
									// An empty description cell and then empty value cells keep
									// the header row as wide as the data rows.
									tableRow.AddCell();
									currRow = AddEmptyDataCellsTo(ref tableRow);
									firstLoad = false;
									// Add the new table to the Dictionary
									SavedTypes.Add(NodeName, new List<string>());
								}



								// If the table for the Node Name exists in the Dictionary, check if already output the Tag, then skip if so
								List<string> SavedQueryNames;
								// A tag is claimed before the zero check below, so a tag that
								// turns out to be all zero is also not tried again on later rows.
								if (SavedTypes.ContainsKey(NodeName) && SavedTypes.TryGetValue(NodeName, out SavedQueryNames))
								{
									if (SavedQueryNames.Contains(Tag))
									{
										continue;
									}
									else
									{
										SavedQueryNames.Add(Tag);
									}
								}


								if (isZeroPSSectionOn > 0)
								{
									// The tag is skipped when all of its rows in this node have
									// activity within ±1e-6.
									string SelClause = "Tag = '" + EscapedTag + "' AND (Activity > 1e-6 OR Activity < -1e-6)";
									DataRow[] dSumRows = tempDT.Select(SelClause);
									if (dSumRows.Length == 0)
										continue;
								}

								tableRow = tableData.AddRow();
								tableCell = tableRow.AddCell();
								tableCell.Bold = true;
								tableCell.Align = CellAlignment.AlignLeft;
								tableCell.Text = Tag;
								tableCell = tableRow.AddCell();
								tableCell.Bold = true;
								tableCell.Align = CellAlignment.AlignLeft;
								tableCell.Text = type.IsNull("Description") ? "" : type["Description"].ToString();
								// For Excel, when the setting model is global, an extra empty cell
								// is inserted after the description.
								if (isExcel && solutionInfo.IsGlobal(solutionID, settingModelID))
								{
									tableRow.AddCell();
								}

								// Cells are written period-major: with 2 periods and 3 cases the
								// order is P1C1, P1C2, P1C3, P2C1, P2C2, P2C3.
								for (int count = 0; count < solutionInfo.NumberOfPeriods; count++)
								{
									// Each period starts again from the first solution and its
									// first case.
									CurrentSolutionIdx = 0;
									int currentSolCaseIdx = 0;
									solutionInfo = solutionInfoList[CurrentSolutionIdx];
									solutionID = solutionInfo.SolutionID;
									s0Cs = solutionInfo.GetSolnCaseIds();

									for (int AccessCaseIdx = 0; AccessCaseIdx < caseCount; AccessCaseIdx++)
									{
										// Moves on to the next solution when the current one runs
										// out of cases; with solutions of 2 and 1 cases, caseCount
										// is 3 and the third step switches to the second solution.
										if (currentSolCaseIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
										{
											currentSolCaseIdx = 0;
											solutionInfo = solutionInfoList[++CurrentSolutionIdx];
											solutionID = solutionInfo.SolutionID;
											s0Cs = solutionInfo.GetSolnCaseIds();
										}

										// In a periodic solution, a case with no tag for this
										// period gets no cell at all, and the case index still
										// advances.
										if (isPeriodic && string.IsNullOrEmpty(solutionInfo.PeriodTag(s0Cs[currentSolCaseIdx][1], s0Cs[currentSolCaseIdx][0], count)))
										{
											currentSolCaseIdx++;
											continue;
										}


										double dataCol = 0;
										// The cell is added blank first, so a case with no
										// matching row or an unparsable value leaves an empty cell
										// and the columns stay aligned.
										tableCell = tableRow.AddCell();
										tableCell.Align = CellAlignment.AlignRight;
										tableCell.DecimalPoint = numberFormatCell.NumberDecimalDigits;
										tableCell.Text = string.Empty;

										StringBuilder whereClause = new StringBuilder();

										whereClause.Append(" Tag            = '" + EscapedTag + "'");
										// Index 1 of the pair is the solution ID and index 0 is
										// the case ID.
										whereClause.Append(string.Format(" AND SolutionID = {0}", s0Cs[currentSolCaseIdx][1]));
										whereClause.Append(string.Format(" AND CaseID    = {0}", s0Cs[currentSolCaseIdx][0]));
										whereClause.Append(string.Format(" AND PeriodID  = {0}", solutionInfo.PeriodID(s0Cs[currentSolCaseIdx][1], s0Cs[currentSolCaseIdx][0], count)));

										// Only the first matching row is read.
										DataRow[] dataRows = tempDT.Select(whereClause.ToString());

										if (dataRows.Length > 0 && !dataRows[0].IsNull(dataColName))
										{
											string dataColValue = dataRows[0][dataColName].ToString();
											// The value is parsed from its string form using the
											// current culture.
											if (Double.TryParse(dataColValue, out dataCol))
											{
												// For periodic, comparison type 0 and non-cost
												// output, the value is multiplied by PeriodDays; for
												// example 10 with 30 days gives 300, and a
												// non-positive day count is treated as 1.
												if (isPeriodic && solutionInfo.CaseComparisonType == 0 && !isCostReport)
												{
													double HoursPerPeriod = solutionInfo.PeriodDays(s0Cs[currentSolCaseIdx][1], s0Cs[currentSolCaseIdx][0], count);
													if (HoursPerPeriod <= 0)
														HoursPerPeriod = 1.0f;
													dataCol = dataCol * HoursPerPeriod;
												}

												// Non-Excel text uses the "N" format with the 3
												// decimal digits set above.
												if (isExcel)
													tableCell.Value = dataCol;
												else
													tableCell.Text = dataCol.ToString("N", numberFormatCell);
											}
										}
										// The case index advances for every written cell, in step
										// with AccessCaseIdx.
										currentSolCaseIdx++;
									}
								}
							}
						}
					}
				}
			}
			#endregion
		}
	}

		/// <summary>
		/// Data source for out-of-balance material streams; it supplies only the query and leaves
		/// table building to the base class.
		/// </summary>
		internal class CCMaterialOutBalDataSrc : CaseComparisonDataSrcCommon
	{
		/// <summary>
		/// Initializes a new instance of the CCMaterialOutBalDataSrc class.
		/// </summary>
		public CCMaterialOutBalDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs) : base(solutionInfos, solutionID, caseIDs)
		{
		}

		/// <summary>
		/// Builds SQL only for the "PrMaterialBalance" query name; any other name returns an empty
		/// string.
		/// </summary>
		protected override string GetQueryString(string queryName)
		{
			StringBuilder stringBuilder = new StringBuilder(string.Empty);

			if (queryName == "PrMaterialBalance")
			{
				stringBuilder.Append("SELECT ");
				stringBuilder.Append("PrMaterialBalance.SolutionID as SolutionID, ");
				stringBuilder.Append("PrMaterialBalance.ModelID as ModelID,  ");
				stringBuilder.Append("PrMaterialBalance.PeriodID as PeriodID, ");
				stringBuilder.Append("PrMaterialBalance.CaseID as CaseID,  ");
				stringBuilder.Append("PrStream.ReportTag as Tag,  ");
				stringBuilder.Append("PrStream.Description as Description, ");
				stringBuilder.Append("PrMaterialBalance.Activity as Activity, ");
				stringBuilder.Append("PrStream.ReportOrder ");
				stringBuilder.Append("\nFROM ");
				stringBuilder.Append("PrMaterialBalance,  ");
				stringBuilder.Append("PrStream  ");
				stringBuilder.Append("\nWHERE  ");
				// Keeps only material balance rows that are flagged as out of balance.
				stringBuilder.Append("PrMaterialBalance.OutofBalanceFlag <> 0 ");
				stringBuilder.Append("AND PrMaterialBalance.SolutionID=PrStream.SolutionID  ");
				stringBuilder.Append("AND PrMaterialBalance.CaseID=PrStream.CaseID  ");
				stringBuilder.Append("AND PrMaterialBalance.ModelID=PrStream.NodeID  ");
				stringBuilder.Append("AND PrMaterialBalance.StreamID=PrStream.StreamID  ");
				if (solutionInfo.IsMultipleSolution)
				{
					stringBuilder.Append(" AND ");
					stringBuilder.Append(SolnCaseClause("PrMaterialBalance", "PrMaterialBalance"));
				}
				else
				{
					stringBuilder.Append("AND PrMaterialBalance.SolutionID=?  ");
					stringBuilder.Append("AND PrMaterialBalance.CaseID in " + CaseIdClausePart(solutionID));
				}

				// StreamID and VWBasisConverted are grouped but not selected, so rows that differ
				// only in those columns remain separate in the result.
				stringBuilder.Append("\nGROUP BY ");
				stringBuilder.Append("PrMaterialBalance.SolutionID,  ");
				stringBuilder.Append("PrMaterialBalance.ModelID,  ");
				stringBuilder.Append("PrMaterialBalance.PeriodID, ");
				stringBuilder.Append("PrMaterialBalance.CaseID,  ");
				stringBuilder.Append("PrStream.ReportTag,  ");
				stringBuilder.Append("PrStream.Description , ");
				stringBuilder.Append("PrMaterialBalance.Activity, ");
				stringBuilder.Append("PrMaterialBalance.StreamID,  ");
				stringBuilder.Append("PrMaterialBalance.VWBasisConverted, ");
				stringBuilder.Append("PrStream.ReportOrder ");
				// Rows come ordered by stream report order, then period, then case.
				stringBuilder.Append("\nORDER BY  ");
				stringBuilder.Append("PrStream.ReportOrder, ");
				stringBuilder.Append("PrMaterialBalance.PeriodID, ");
				stringBuilder.Append("PrMaterialBalance.CaseID ");
			}

			string qinfo = "[" + GetType().Name + "." +
							System.Reflection.MethodBase.GetCurrentMethod().Name + "]" +
							(solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";

			return stringBuilder.ToString();
		}
	}


	/// <summary>
	/// Data source for transfers between models or depots, grouped under a "TRANSFERRED FROM"
	/// header per source node, with one row per stream tag, destination and mode.
	/// </summary>
	internal class CCMaterialTransfers : CaseComparisonDataSrcCommon
	{

		public CCMaterialTransfers(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs) : base(solutionInfos, solutionID, caseIDs)
		{
			IsZeroPSAllowedForSection = true;
		}

		/// <summary>
		/// Follows the same setup and cell loop as CCLocalPurchases.PopulateTableData, but groups
		/// by source node name and keys each row on the triple of from-stream tag, destination and
		/// mode description.
		/// </summary>
		public override void
		PopulateTableData(
				IPimsTableReport pimsReport,
				string sectionName,
				ref TableDataList tableDataList)
		{
			// First check that tableDataList has 1 table
			TableData tableData = tableDataList.GetTable(0);
			if (tableData == null)
				return;

			solutionInfo = solutionInfoList[0];
			SolutionID = solutionInfo.SolutionID;
			bool isCostReport = sectionName.ToUpper().IndexOf("COST") >= 0;

			// See if this model is overridden with specific setting
			int modelID = pimsReport.ModelID;
			bool isModelIDInSolutionModel = solutionInfo.IsModelID(solutionID, modelID);
			int settingModelID;
			if (isModelIDInSolutionModel == false)
				settingModelID = solutionInfo.GetGlobalModelID(solutionID);
			else
				settingModelID = modelID;
			int isZeroPSSectionOn = solutionInfo.GetIntegerSetting(solutionID, caseID, settingModelID, "ZeroPSSectionOn");

			bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
			bool isExcel = false;
			if (pimsReport is CCSimpleExcelReport)
			{
				isExcel = true;
			}
			// Text reports put a shortened route, rather than the stream description, in the
			// description cell.
			bool isTextReport = false;
			if (pimsReport is CCSimpleTextReport)
			{
				isTextReport = true;
			}
			int[][] s0Cs = solutionInfo.GetSolutionCaseIds();
			// Setup numeric formatting
			System.Globalization.NumberFormatInfo numberFormatCell = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
			numberFormatCell.NumberDecimalDigits = 3;
			System.Globalization.NumberFormatInfo numberFormatTable = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
			numberFormatTable.NumberDecimalDigits = 3;

			TableRow tableRow;
			TableCell tableCell;
			bool firstLoad = true;
			string dataColName = ActivityColumnName;
			if (isCostReport)
			{
				dataColName = costPriceColumnName;
			}

			string lastType = string.Empty;

			// List to keep track of the rows output, which ties the From Stream Tag to NodeToName to Mode Description
			List<Tuple<string, string, string>> SavedTypes = new List<Tuple<string, string, string>>();

			// Total case count across all solutions, which sets how many value cells each period
			// gets.
			int caseCount = 0;
			foreach (PimsSolutionInfo tempSolnInfo in solutionInfoList)
			{
				caseCount += tempSolnInfo.SolutionCaseIds.Length;
			}


			#region Sales and Purchases: Material Transfers

			DataTable dataTable = dataSet.Tables[GetTableName(sectionName)];
			if (dataTable != null) dataTable.CaseSensitive = true;

			// Get set of queried model names
			List<string> QueriedModelNames = new List<string>();

			if (dataTable != null)
			{
				foreach (DataRow row in dataTable.Rows)
				{
					// Output the Node Name
					string NodeName = row["NodeFromName"].ToString();
					// Source nodes are handled once each, in the order they first appear among the
					// query rows.
					if (QueriedModelNames.Contains(NodeName) == false)
					{
						// Add NodeName to set
						QueriedModelNames.Add(NodeName);
						string EscapedNodeName = NodeName.Replace("'", "''");

						// Not sure how to do case sensitive queries in SQL, this will work though
						if (isZeroPSSectionOn > 0)
						{
							// The whole source node is skipped when none of its transfers has an
							// activity outside ±1e-6.
							StringBuilder SelClause = new StringBuilder("(NodeFromName = '");
							SelClause.Append(EscapedNodeName);
							SelClause.Append("') AND ((Activity > 1e-6) OR (Activity < -1e-6))");

							DataRow[] dSumRows = dataTable.Select(SelClause.ToString());
							if (dSumRows.Length == 0)
								continue;
						}

						DataRow[] dRows = dataTable.Select("NodeFromName = '" + EscapedNodeName + "'");

						if (dRows.Length > 0)
						{
							DataTable tempDT = System.Data.DataTableExtensions.CopyToDataTable(dRows);

							foreach (DataRow type in tempDT.Rows)
							{
								// The destination is shown by name, or by its tag when the name is
								// empty.
								string NodeToName = string.IsNullOrEmpty(type["NodeToName"].ToString()) ? type["NodeToTag"].ToString() : type["NodeToName"].ToString();
								string FromStreamTag = type.IsNull("FromStreamTag") ? "" : type["FromStreamTag"].ToString();
								string ModeDescription = type.IsNull("ModeDescription") ? "" : type["ModeDescription"].ToString();
								string EscapedModeDescrip = ModeDescription.Replace("'", "''");
								string EscapedFromStreamTag = FromStreamTag.Replace("'", "''");
								string EscapedNodeToName = NodeToName.Replace("'", "''");

								// Tuple equality compares the three strings, so Contains finds a
								// triple already written even if it is a different object.
								Tuple<string, string, string> SavedType = new Tuple<string, string, string>(FromStreamTag, NodeToName, ModeDescription);

								// Check if the stream tag, destination and mode already exist in the List, then skip if so
								if (!SavedTypes.Contains(SavedType))
								{

									// The IIF expression repeats the name-or-tag fallback in
									// DataColumn expression syntax, so the zero check matches the
									// same destination as NodeToName.
									if (isZeroPSSectionOn > 0)
									{
										StringBuilder SelClause = new StringBuilder("(FromStreamTag = '");
										SelClause.Append(EscapedFromStreamTag);
										SelClause.Append("') AND ((Activity > 1e-6) OR (Activity < -1e-6))");
										SelClause.Append(" AND (IIF(ISNULL(NodeToName, '') = '', NodeToTag, NodeToName) = '");
										SelClause.Append(EscapedNodeToName);
										SelClause.Append("')");
										SelClause.Append(" AND (ModeDescription = '");
										SelClause.Append(EscapedModeDescrip);
										SelClause.Append("')");

										DataRow[] dSumRows = tempDT.Select(SelClause.ToString());
										if (dSumRows.Length == 0)
											continue;
									}

									// The header is written once per source node, before that
									// node's first transfer row that passes the zero check.
									if (!NodeName.Equals(lastType))
									{
										lastType = NodeName;
										if (!firstLoad)
										{
											AddEmptyRowTo(ref tableData);
										}
										tableRow = tableData.AddRow();
										tableCell = tableRow.AddCell();
										tableCell.Bold = true;
										tableCell.Align = CellAlignment.AlignLeft;
										tableCell.Text = "TRANSFERRED FROM: " + NodeName;
										tableRow.AddCell();
										AddEmptyDataCellsTo(ref tableRow);
										firstLoad = false;
										// Start a new list for this node
										SavedTypes.Clear();
									}

									// Add the stream tag, destination and mode to the List
									if (!SavedTypes.Contains(SavedType))
									{
										// Records the triple so later rows with the same tag,
										// destination and mode are skipped.
										SavedTypes.Add(SavedType);
									}

									tableRow = tableData.AddRow();
									tableCell = tableRow.AddCell();
									tableCell.Bold = true;
									tableCell.Align = CellAlignment.AlignLeft;
									tableCell.Text = string.IsNullOrEmpty(FromStreamTag) ? "" : FromStreamTag;
									tableCell = tableRow.AddCell();
									tableCell.Bold = true;
									tableCell.Align = CellAlignment.AlignLeft;
									// For text reports this cell is set to the truncated route
									// text a few lines below, so the empty text here is replaced.
									if (isTextReport)
									{
										tableCell.Text = string.Empty;
									}
									else
									{
										tableCell.Text = type.IsNull("StreamDescription") ? "" : type["StreamDescription"].ToString();
									}
									// Excel keeps the stream description in its own cell and puts
									// the route in a third cell.
									if (isExcel)
									{
										tableCell = tableRow.AddCell();
										tableCell.Bold = true;
										tableCell.Align = CellAlignment.AlignLeft;
										tableCell.Text = "to " + NodeToName + " by " + ModeDescription;
									}
									else
									{
										// Without a stream description, or in text reports, the
										// cell shows only the route; text reports cut it to 33
										// characters, so a 40-character route keeps its first 33.
										if (type.IsNull("StreamDescription") || isTextReport)
										{
											string append = "to " + NodeToName + " by " + ModeDescription;
											if (isTextReport)
												append = append.Substring(0, (append.Length >= 33 ? 33 : append.Length));

											tableCell.Text = append;
										}
										else
										{
											// Otherwise the description and the route are joined
											// as "description -  to destination by mode".
											tableCell.Text = type["StreamDescription"] + " -  to " + NodeToName + " by " + ModeDescription;
										}
									}

									// Same period-major walk over every case of every solution as
									// in the local purchase report.
									for (int count = 0; count < solutionInfo.NumberOfPeriods; count++)
									{
										CurrentSolutionIdx = 0;
										int currentSolCaseIdx = 0;
										solutionInfo = solutionInfoList[CurrentSolutionIdx];
										solutionID = solutionInfo.SolutionID;
										s0Cs = solutionInfo.GetSolnCaseIds();

										for (int AccessCaseIdx = 0; AccessCaseIdx < caseCount; AccessCaseIdx++)
										{
											if (currentSolCaseIdx >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
											{
												currentSolCaseIdx = 0;
												solutionInfo = solutionInfoList[++CurrentSolutionIdx];
												solutionID = solutionInfo.SolutionID;
												s0Cs = solutionInfo.GetSolnCaseIds();
											}

											if (isPeriodic && string.IsNullOrEmpty(solutionInfo.PeriodTag(s0Cs[currentSolCaseIdx][1], s0Cs[currentSolCaseIdx][0], count)))
											{
												currentSolCaseIdx++;
												continue;
											}


											double dataCol = 0;
											DataRow[] dataRows;
											tableCell = tableRow.AddCell();
											tableCell.Align = CellAlignment.AlignRight;
											tableCell.DecimalPoint = numberFormatCell.NumberDecimalDigits;
											tableCell.Text = string.Empty;

											StringBuilder clause = new StringBuilder();

											clause.Append("(FromStreamTag = '" + EscapedFromStreamTag + "')");
											clause.Append(string.Format(" AND SolutionID = {0}", s0Cs[currentSolCaseIdx][1]));
											clause.Append(string.Format(" AND (CaseID = {0})", s0Cs[currentSolCaseIdx][0]));
											clause.Append(string.Format(" AND (PeriodID = {0})", solutionInfo.PeriodID(s0Cs[currentSolCaseIdx][1], s0Cs[currentSolCaseIdx][0], count)));
											// The destination and mode filters make each cell read
											// only the row for this exact route.
											clause.Append(" AND (IIF(ISNULL(NodeToName, '') = '', NodeToTag, NodeToName) = '" + EscapedNodeToName + "')");
											clause.Append(" AND (ModeDescription = '" + EscapedModeDescrip + "')");

											dataRows = tempDT.Select(clause.ToString());

											if (dataRows.Length > 0 && !dataRows[0].IsNull(dataColName))
											{
												string dataColValue = dataRows[0][dataColName].ToString();
												if (Double.TryParse(dataColValue, out dataCol))
												{
													if (isPeriodic && solutionInfo.CaseComparisonType == 0 && !isCostReport)
													{
														double HoursPerPeriod = solutionInfo.PeriodDays(s0Cs[currentSolCaseIdx][1], s0Cs[currentSolCaseIdx][0], count);
														if (HoursPerPeriod <= 0)
															HoursPerPeriod = 1.0f;
														dataCol = dataCol * HoursPerPeriod;
													}

													if (isExcel)
														tableCell.Value = dataCol;
													else
														tableCell.Text = dataCol.ToString("N", numberFormatCell);
												}
											}
											currentSolCaseIdx++;
										}
									}
								}
							}

							// Clears the triples once the node is finished, before the next source
							// node is processed.
							SavedTypes.Clear();
						}
					}
				}
			}

			#endregion
		}

		/// <summary>
		/// Always builds the transfer query; queryName does not change the SQL.
		/// </summary>
		protected override string GetQueryString(string queryName)
		{
			StringBuilder stringBuilder = new StringBuilder(string.Empty);

			stringBuilder.Append("SELECT ");
			stringBuilder.Append("PrTransfer.SolutionID as SolutionID,  ");
			stringBuilder.Append("PrTransfer.CaseID as CaseID,   ");
			stringBuilder.Append("PrTransfer.PeriodID as PeriodID,  ");
			stringBuilder.Append("PrTransfer.NodeFrom as NodeFrom,  ");
			stringBuilder.Append("PrMode.Description as ModeDescription,  ");
			stringBuilder.Append("PrStream.ReportTag as FromStreamTag,   ");
			stringBuilder.Append("PrStream.Description as StreamDescription, ");
			stringBuilder.Append("PrStream.ReportOrder, ");
			stringBuilder.Append("PrTransfer.Activity as Activity, ");
			stringBuilder.Append("PrTransfer.Cost as Cost,  ");
			stringBuilder.Append("mt.NodeToName, ");
			stringBuilder.Append("mt.NodeToTag, ");
			stringBuilder.Append("mf.NodeFromName, ");
			stringBuilder.Append("mf.NodeFromTag ");
			stringBuilder.Append("\nFROM PrTransfer, PrMode, PrStream, ");
			// The mf derived table unions models and depots, so a transfer source can be either
			// kind of node; its columns become NodeFromName and NodeFromTag.
			stringBuilder.Append("(SELECT PrModel.SolutionID, PrModel.ModelID, PrModel.ModelName as NodeFromName, PrModel.Tag as NodeFromTag FROM PrModel UNION SELECT PrDepot.SolutionID, PrDepot.DepotID, PrDepot.Description as NodeFromName, PrDepot.Tag as NodeFromTag FROM PrDepot) mf, ");
			// The mt derived table does the same for destinations, aliasing the depot ID as
			// ModelID so NodeTo can be joined to either kind.
			stringBuilder.Append("(SELECT PrModel.SolutionID, PrModel.ModelID as ModelID, PrModel.ModelName as NodeToName, PrModel.Tag as NodeToTag FROM PrModel UNION SELECT PrDepot.SolutionID, PrDepot.DepotID as ModelID, PrDepot.Description as NodeToName, PrDepot.Tag as NodeToTag FROM PrDepot) mt ");
			stringBuilder.Append("\nWHERE PrTransfer.SolutionID=PrStream.SolutionID ");
			stringBuilder.Append("AND PrTransfer.CaseID=PrStream.CaseID   ");
			stringBuilder.Append("AND PrTransfer.NodeFrom=PrStream.NodeID   ");
			stringBuilder.Append("AND PrTransfer.FromStreamID=PrStream.StreamID  ");
			if (solutionInfo.IsMultipleSolution)
			{
				stringBuilder.Append(" AND ");
				stringBuilder.Append(SolnCaseClause("PrTransfer", "PrTransfer"));
			}
			else
			{
				stringBuilder.Append("AND PrTransfer.SolutionID = ?    ");
				stringBuilder.Append("AND PrTransfer.CaseID in " + CaseIdClausePart(solutionID));
			}

			stringBuilder.Append("AND PrTransfer.SolutionID = PrMode.SolutionID ");
			stringBuilder.Append("AND PrTransfer.CaseID = PrMode.CaseID ");
			stringBuilder.Append("AND PrTransfer.ModeID = PrMode.ModeID ");
			stringBuilder.Append("AND PrTransfer.SolutionID = mt.SolutionID ");
			stringBuilder.Append("AND PrTransfer.NodeTo = mt.ModelID ");
			stringBuilder.Append("AND PrTransfer.SolutionID = mf.SolutionID ");
			stringBuilder.Append("AND PrTransfer.NodeFrom = mf.ModelID ");
			stringBuilder.Append("\nGROUP BY  PrTransfer.SolutionID,    ");
			stringBuilder.Append("PrTransfer.CaseID,    ");
			stringBuilder.Append("PrTransfer.PeriodID,   ");
			stringBuilder.Append("PrTransfer.NodeFrom,  ");
			stringBuilder.Append("mf.NodeFromName,  ");
			stringBuilder.Append("mf.NodeFromTag, ");
			stringBuilder.Append("PrMode.Description,  ");
			stringBuilder.Append("PrMode.ModeID,  ");
			stringBuilder.Append("PrStream.ReportTag,   ");
			stringBuilder.Append("PrStream.Description, ");
			stringBuilder.Append("PrStream.ReportOrder, ");
			stringBuilder.Append("mt.NodeToName, ");
			stringBuilder.Append("mt.NodeToTag, ");
			stringBuilder.Append("PrTransfer.Activity,   ");
			stringBuilder.Append("PrTransfer.Cost   ");
			// Source node order sets the header order in PopulateTableData, and stream report
			// order, destination and mode set the row order under each header.
			stringBuilder.Append("\nORDER BY PrTransfer.NodeFrom, mf.NodeFromName, PrStream.ReportOrder, mt.NodeToName, PrMode.ModeID, PrTransfer.CaseID  ");
			string qinfo = "[" + GetType().Name + "." +
							System.Reflection.MethodBase.GetCurrentMethod().Name + "]" +
							(solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";

			return stringBuilder.ToString();
		}
	}
}
