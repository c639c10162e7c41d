/*
 * Defines the Excel workbook of the process parameters, which has a single section served by
 * ProcessSubmodelDataSrc. Before the base class writes the section tables, the unit and process
 * row queries are run on the data source.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Workbook of the process parameters of the submodels.
    /// </summary>
    public class ProcessParameterExcelSheet : ExcelReportSheet
    {
        public ProcessParameterExcelSheet(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public ProcessParameterExcelSheet(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            return GetResourceString("Process Parameters");
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "ProcessParameterExcelSheet"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The two queries must run before the base call, so that their results are on the data
            // source when the tables are written.
            dataSource.DoQuery("PrUnit");
            dataSource.DoQuery("PrPRow");
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return typeof(ProcessSubmodelDataSrc);
        }

        public static int SectionCount { get { return sectionList.Length; } }

        /// <summary>
        /// Valid indexes run from 0 to SectionCount minus 1. With one section, only 0 is valid, and
        /// any other index throws.
        /// </summary>
        public static string GetReportSectionName(int index)
        {
            if (index >= sectionList.Length || index < 0)
            {
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }
            return sectionList[index];
        }

        /// <summary>
        /// SectionCount and GetReportSectionName both read this array, so adding a name here adds a
        /// section to both.
        /// </summary>
        protected static string[] sectionList = new string[] { "ProcessParameter" };
    }
}
