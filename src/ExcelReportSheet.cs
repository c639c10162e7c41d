using System;
using System.Resources;

namespace PimsReporting
{
    /// <summary>
    /// An abstract report sheet for PIMS table reports sheet with multiple section.
    /// </summary>
    public abstract class ExcelReportSheet : AbstractTableReport, IExcelSheet, IPimsTableReport, IPimsReport
    {
        /// <summary>
        /// current line index on current sheet
        /// </summary>
        protected int currentLines;

        public Apps User { get; set; }
        /// <summary>
        /// Create an excel report sheet instance for a single case.
        /// </summary>
        /// <param name="solutionID"></param>
        /// <param name="modelID"></param>
        /// <param name="caseID"></param>
        public ExcelReportSheet(int solutionID, int modelID, int caseID, System.Collections.Generic.List<PimsSolutionInfo> solutionInfos)
			: base(solutionID, modelID, caseID, solutionInfos)
		{
          User = solutionInfos[0].User;
		}

        /// <summary>
        /// Create an excel report sheet instance for multiple cases.
        /// </summary>
        /// <param name="solutionID"></param>
        /// <param name="modelID"></param>
        /// <param name="caseIDs"></param>
        public ExcelReportSheet(int solutionID, int modelID, int[] caseIDs, System.Collections.Generic.List<PimsSolutionInfo> solutionInfos)
			: base(solutionID, modelID, caseIDs, solutionInfos)
		{
          User = solutionInfos[0].User;
		}

        /// <summary>
        /// Write report header
        /// </summary>
        /// <param name="excelWriter"></param>
        public virtual void WriteReportHeader(IExcelWriter excelWriter)
        {
            // The lookup option is changed to uppercase only for the "Model:" label and is
            // restored at the end, so later string lookups are not affected.
            StringLookupOptionType prevOption = resManager.LookupOption;
            excelWriter.WriteSingleCell(0, 0, SolutionInfoList[0].GetSolutionDateTime(solutionID));
            excelWriter.WriteSingleCell(1, 0, Copyright + " " + Strings.AllRightsReservedAndInternalUse, ExcelCellAlignment.Left);
            excelWriter.WriteSingleCell(0, 2, GetTitleText(), ExcelCellAlignment.Left);
            excelWriter.WriteSingleCell(1, 2, SolutionInfoList[0].GetCompanyName(solutionID), ExcelCellAlignment.Left);
            resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
            excelWriter.WriteSingleCell(2, 2, resManager.GetString("Model:")+" "+SolutionInfoList[0].GetModelName(solutionID, modelID), ExcelCellAlignment.Left);
            excelWriter.WriteSingleCell(3, 2, SolutionInfoList[0].GetCaseDescription(solutionID, caseID), ExcelCellAlignment.Left);
            // currentLines becomes the row after the header, and the first section starts one row
            // below it.
            currentLines = excelWriter.WriteToSheet();
            resManager.LookupOption = prevOption;
        }
        /// <summary>
        /// Write report footer
        /// </summary>
        /// <param name="excelWriter"></param>
		public virtual void WriteReportFooter(IExcelWriter excelWriter)
		{
		}

        /// <summary>
        /// Write the tables of a section
        /// </summary>
        /// <param name="sectionName"></param>
        /// <param name="dataSource"></param>
        /// <param name="reportWriter"></param>
        public override void WriteSectionTables(String sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter) 
        {
			IExcelWriter excelWriter = (IExcelWriter)reportWriter;
            try
            {
                TableDataList tableDataList = dataSource.GetTableDataList(this, sectionName);

                if((tableDataList!=null)&&(tableDataList.Count>0))
                {
                    // The +1 leaves a blank row between the previous content and this section. The
                    // writer returns the row the next section should build on.
                    currentLines = excelWriter.WriteToSheet(currentLines+1, tableDataList);
                }
            } 
            catch (Exception exc) 
            {
              // Any failure is rethrown with the section name, report file name and model name
              // added, plus the original message and stack trace. The original exception object is
              // not kept as the inner exception.
              throw new Exception(string.Format(Strings.FmtSectionException, 
                    new object[] {sectionName,
                                SolutionInfoList[0].GetReportFileNameNoExt(solutionID, modelID, caseID, SettingReportName)+"." + FileExtension,
                    SolutionInfoList[0].GetModelName(solutionID, modelID),
                    exc.Message, exc.StackTrace}));

            }
        }
        /// <summary>
        /// Create a new instance of TableData
        /// </summary>
        /// <param name="columnSpecList"></param>
        /// <returns></returns>
        public override TableData CreateTableData(FixPositionColumnSpec[] columnSpecList) 
        {
            return new TableData();
        }

        public override String FileExtension 
        {
            get 
            {
                // Falls back to "xls" when the model gives no extension setting.
                string retExt = SolutionInfoList[0].GetTextSetting(solutionID, caseID, modelID, "ModelExt");
                if (String.IsNullOrEmpty(retExt))
                    retExt = "xls";
                return retExt;
            }
        }

        /// <summary>
        /// The file must be opened before the header is written, because the writers create their
        /// sheet data in OpenReportFile.
        /// </summary>
        public override void InitReport(IReportWriter reportWriter) 
        {
            string retFile = FormReportSectionFile(""); //putting "" as postfix because there is no postfix for this type
            NotifyCaller(resManager.GetString("IDS_WRITING_SHEET")+" "+retFile);
            reportWriter.OpenReportFile(retFile);
            this.WriteReportHeader((IExcelWriter)reportWriter);
        }
        /// <summary>
        /// The footer is written before closing, because closing flushes and saves the output.
        /// </summary>
        public override void EndReport(IReportWriter reportWriter) 
        {
            this.WriteReportFooter((IExcelWriter)reportWriter);
            reportWriter.CloseReportFile();
        }
        public int CurrentLines 
        {
            get 
            {
                return currentLines;
            }
        }
    }
}
