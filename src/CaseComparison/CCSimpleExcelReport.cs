/*
 * Produces a case comparison spreadsheet by handing nearly all state and work to one
 * SummarySolutionExcelSheet built in the constructor. InitReport must run first: it builds the
 * output path, reports progress, opens the file through the writer, writes the header and seeds
 * the row counter from the sheet. WriteSectionTables then appends each section's tables below the
 * last written row, and EndReport passes the writer back to the sheet to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Linq;

namespace PimsReporting.CaseComparison {
	[CCSimpleExcelReportAttribute]
	class CCSimpleExcelReport : IPimsTableReport, IPimsReport, IPagingReport, IHasNumberFormat {

		public Apps User;
		public string WorkingDir = string.Empty;
		private SummarySolutionExcelSheet summarySolutionExcelSheet;
		private string m_strReportName = "CaseComparison";

		protected string fileExtension = string.Empty;
		/// <summary>
		/// Last row written so far; each table starts one row below it, and the value is replaced
		/// by whatever row count the writer returns.
		/// </summary>
		protected int currentLines = 0;

		public CCSimpleExcelReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
		{
			summarySolutionExcelSheet = new SummarySolutionExcelSheet(solutionID, modelID, caseID, solutionInfos);
		}

		public CCSimpleExcelReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
		{
			summarySolutionExcelSheet = new SummarySolutionExcelSheet(solutionID, modelID, caseIDs, solutionInfos);
		}

		public Type GetDataSourceType(string reportSection)
		{
			return Util.GetDataSourceType(reportSection);
		}

		public void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
		{
			Util.WriteSectionTables(summarySolutionExcelSheet, sectionName, dataSource, summarySolutionExcelSheet.SolutionID);
			// The writer must implement IExcelWriter for the table write below to work.
			IExcelWriter excelWriter = reportWriter as IExcelWriter;

			TableDataList tdl = dataSource.GetTableDataList(this, sectionName);

			if (tdl != null && tdl.Count > 0)
			{
				// For example, if the header left currentLines at 5, the table starts at row 6 and
				// currentLines becomes the writer's returned row.
				currentLines = excelWriter.WriteToSheet(currentLines + 1, tdl);
			}
		}

		#region IPimsReport Members
		public string SettingReportName => m_strReportName;

		public string ReportFilename
		{
			get => m_strReportName;
			// The getter returns the stored name with the extension already appended, so setting
			// "Run1" with extension xlsx yields "Run1.xlsx", which FormReportSectionFile then uses
			// as is.
			set => m_strReportName = value + "." + FileExtension;
		}

		public string GetTitleText() => "CASE COMPARISON REPORT";

		public string FileExtension
		{
			get
			{
				// With no extension set, the sheet's extension is taken once and cached.
				if (string.IsNullOrEmpty(fileExtension))
				{
					fileExtension = summarySolutionExcelSheet.FileExtension;
				}

				return fileExtension;
			}
			set
			{
				// Values other than xls or xlsx, in any letter case, are ignored and leave the
				// current extension unchanged.
				if (!string.IsNullOrEmpty(value))
				{
					if (value.Equals("xls", StringComparison.InvariantCultureIgnoreCase) ||
						value.Equals("xlsx", StringComparison.InvariantCultureIgnoreCase))
					{
						fileExtension = value;
					}
				}
			}
		}

		public int SolutionID
		{
			get => summarySolutionExcelSheet.SolutionID;
			set => summarySolutionExcelSheet.SolutionID = value;
		}

		public int ModelID
		{
			get => summarySolutionExcelSheet.ModelID;
			set => summarySolutionExcelSheet.ModelID = value;
		}

		public int CaseID
		{
			get => summarySolutionExcelSheet.CaseID;
			set => summarySolutionExcelSheet.CaseID = value;
		}

		/// <summary>
		/// Init the report.  The report writer will be one of two types.
		/// If we're not writing the SE report, it's a CCSimpleExcelWriter.
		/// If we are writing the SE report, it's a SolutionExceldWriter.
		/// </summary>
		/// <param name="reportWriter"></param>
		public void InitReport(IReportWriter reportWriter)
		{
			// An empty section name has no directory separator, so the path is built from the
			// model directory.
			string strSCReportFile = FormReportSectionFile("");
			NotifyCaller(Strings.WritingSpreadsheet + " " + strSCReportFile);
			reportWriter.OpenReportFile(strSCReportFile);

			summarySolutionExcelSheet.WriteReportHeader(reportWriter as IExcelWriter);
			currentLines = summarySolutionExcelSheet.CurrentLines;
		}

		public void EndReport(IReportWriter reportWriter)
		{
			summarySolutionExcelSheet.EndReport(reportWriter);
		}

		public string FormReportSectionFile(string sectionName)
		{
			string filename = m_strReportName;
			// A section name that contains a separator skips path building and returns only the
			// report name; the section name itself never becomes part of the path.
			if (!sectionName.Contains(Path.DirectorySeparatorChar.ToString()))
			{
				string modelpath = summarySolutionExcelSheet.SolutionInfoList[0].GetModelPath(SolutionID, ModelID);
				//when invoked from the Athena client, set model path to the job's working directory
				if (User == Apps.Athena && !string.Equals(WorkingDir, string.Empty))
				{
					modelpath = WorkingDir;
				}
				//when invoked from the command line, model directory should not exist to trigger this branch.
				else if (User == Apps.Command && !string.Equals(WorkingDir, string.Empty) && !Directory.Exists(modelpath))
				{
					modelpath = WorkingDir;
				}

				// Joined with a literal backslash rather than the platform separator.
				filename = modelpath + "\\" + m_strReportName;
			}
			return filename;
		}

		public NotifyProgressDelegate NotifyDelegate
		{
			set => summarySolutionExcelSheet.NotifyDelegate = value;
		}
		public void NotifyCaller(string message)
		{
			summarySolutionExcelSheet.NotifyCaller(message);
		}

		/// <summary>
		/// This could be more fully integrated into the class hierarchy eventually.  For the time being,
		/// returns an almost Empty TableData.
		/// </summary>
		/// <param name="columnSpecList"></param>
		/// <returns></returns>
		public TableData CreateTableData(FixPositionColumnSpec[] columnSpecList) => new TableData();

		/// <summary>
		/// Paging is disabled: the page-related members return zero or null, and their setters
		/// discard values.
		/// </summary>
		int IPagingReport.LinesPerPrinterPage { get => 0; set { } }
		int IPagingReport.GetCurrentPage() => 0;
		int IPagingReport.PageHeaderLines => 0;
		string IPagingReport.ExtraPageHeader { get => null; set { } }
		/// <summary>
		/// Read on each access, so numbers follow the culture of whichever thread asks.
		/// </summary>
		public NumberFormatInfo NumberFormat => Thread.CurrentThread.CurrentCulture.NumberFormat;
		#endregion
	}
}
