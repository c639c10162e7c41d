/*
 * Fills the first table of a case comparison report with a solution status block. It has rows for
 * solution status, case number and objective function value, plus a period length row when the
 * solution is periodic. Model ID, the economic summary switch and number format are resolved once.
 * Each row is then built by walking every period, every solution in the list and every
 * solution/case pair, adding one value cell per pair. Excel output gets numeric values and blank
 * label columns; other output gets three-decimal text and a two-column label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using PimsReporting;

namespace PimsReporting.CaseComparison {
	/// <summary>
	/// Data source class specific to Solution Status report.
	/// </summary>
	class CCStatusDataSrc : CaseComparisonDataSrcCommon {
		/// <summary>
		/// Row indices that match the j values the row loop below tests as literals.
		/// </summary>
		public const int SolnStatusRow = 0;
		public const int CaseNumberRow = 1;
		public const int ObjFnRow = 2;
		public const int PerLengthRow = 3;

		public CCStatusDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
			: base(solutionInfos, solutionID, caseIDs) {
		}

		public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName,
				ref TableDataList tableDataList) {
			// Only table 0 is filled; when there is no such table nothing is added.
			TableData td = tableDataList.GetTable(0);

			if (td == null) {
				return;
			}

			// use the last solution as the model id...
			solutionInfo = solutionInfoList[0];
			// Takes the final pair of the first list entry's SolutionCaseIds; in each pair index 1
			// holds the solution ID and index 0 the case ID.
			SolutionID = solutionInfo.SolutionCaseIds[solutionInfo.SolutionCaseIds.Length - 1][1];
			caseID = solutionInfo.SolutionCaseIds[solutionInfo.SolutionCaseIds.Length - 1][0];

			int modelID = pimsReport.ModelID;
			bool isModelID = solutionInfo.IsModelID(solutionID, modelID);
			int intModelID = (isModelID) ? modelID : solutionInfo.GetGlobalModelID(solutionID);
			// Read once for the starting solution and case; any value above zero makes the
			// objective row show the economic summary value instead.
			int intECSettings = solutionInfo.GetIntegerSetting(
				solutionID, caseID, intModelID, "ESObjFnSectionOn");
			bool isPeriodic = solutionInfo.IsPeriodic(solutionID);

			bool isExcelReport = false;
			if (pimsReport is CCSimpleExcelReport) {
				isExcelReport = true;
			}

			// use clone so we don't change base global setting
			NumberFormatInfo nfi = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
			// Three decimals on the clone, so in text output a case number 12 prints as 12.000.
			nfi.NumberDecimalDigits = 3;

			TableRow tableRow;
			TableCell tableCell;

			int pslength = 3;
			if (isPeriodic) {
				pslength = 4;
			}

			for (int j = 0; j < pslength; j++) {
				tableRow = td.AddRow();

				// label column
				tableCell = tableRow.AddCell();
				tableCell.Bold = true;
				tableCell.Align = CellAlignment.AlignLeft;

				if (j == 0) {
					tableCell.Text = Strings.SolutionStatus;
				}
				else if (j == 1) {
					tableCell.Text = Strings.CaseNumber;
				}
				else if (j == 2) {
					tableCell.Text = Strings.ObjectiveFunctionValue;
				}
				else if (j == 3) {
					tableCell.Text = Strings.PeriodLength;
				}

				// attempt to add blank columns to handle tables being on the same page
				// due to multiple tables appearing next to each other 
				if (isExcelReport) {
					tableCell = tableRow.AddCell();
					// Excel gets one blank cell after the label, two when the solution is global,
					// so value columns line up; other output widens the label to span two columns.
					if (solutionInfo.IsGlobal(solutionID, intModelID)) {
						tableRow.AddCell();
					}
				}
				else {
					tableCell.Span = 2;
				}

				// The loop below reassigns solutionInfo, solutionID and intModelID, so from the
				// second row on NumberOfPeriods and IsGlobal read the last solution in the list.
				for (int i = 0; i < solutionInfo.NumberOfPeriods; i++) {
					int[][] solnCaseIDs = solutionInfo.GetSolutionCaseIds();

					int k = 0;
					foreach (PimsSolutionInfo si in solutionInfoList) {
						k++;
						solutionInfo = si;
						solutionID = solutionInfo.SolutionID;
						solnCaseIDs = solutionInfo.GetSolnCaseIds();
						intModelID = solutionInfo.GetGlobalModelID(solutionID);

						for (int c = 0; c < solnCaseIDs.Length; c++) {
							if (isPeriodic) {
								// A pair without a tag for period i gets no cell; every row runs
								// the same test, so the columns stay aligned.
								if (string.IsNullOrEmpty(solutionInfo.PeriodTag(solnCaseIDs[c][1], solnCaseIDs[c][0], i))) {
									continue;
								}
							}

							// performance summary data
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							tableCell.DecimalPoint = nfi.NumberDecimalDigits;

							if (j == 0) {
								tableCell.Text = solutionInfo.GetSolutionStatusDesc(solnCaseIDs[c][1], solnCaseIDs[c][0]);
							}
							else if (j == 1) {
								if (!isExcelReport) {
									tableCell.Text = ((double)solnCaseIDs[c][0]).ToString("N", nfi);
								}
								else {
									tableCell.Value = solnCaseIDs[c][0];
								}
							}
							else if (j == 2) {
								try {
									double dblTemp = solutionInfo.GetSolutionObjFunction(
										solnCaseIDs[c][1], solnCaseIDs[c][0], intModelID);

									if (intECSettings > 0) {
										dblTemp = solutionInfo.GetEconomicSummaryObjFunction(
											solnCaseIDs[c][1], solnCaseIDs[c][0]);
									}

									if (!isExcelReport) {
										tableCell.Text = dblTemp.ToString("N", nfi);
									}
									else {
										tableCell.Value = dblTemp;
									}
								}
								catch {
									tableCell.Text = "";
								}
							}
							else if (j == 3) {
								// period length
								double dblTemp = 0.0;
								string tag = string.Empty;
								string modelName = string.Empty;
								// The period ID for index i is looked up first; only the length
								// comes back into dblTemp, and tag and modelName are discarded.
								solutionInfo.GetPeriodInfoByPeriodID(
									solnCaseIDs[c][1], solnCaseIDs[c][0], solutionInfo.PeriodID(solnCaseIDs[c][1], solnCaseIDs[c][0], i), ref tag, ref modelName, ref dblTemp);

								if (!isExcelReport) {
									tableCell.Text = dblTemp.ToString("N", nfi);
								}
								else {
									tableCell.Value = dblTemp;
								}
							}
						} // end for
					}// for each solution
				} // end for     
			} // for
		}  // end PopulateTableData
	} // end class CCStatusDataSrc
}
