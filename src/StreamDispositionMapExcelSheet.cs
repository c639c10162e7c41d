/*
 * A report sheet with a single section, StreamDispositionMap. Every section it writes draws on
 * StreamDispositionDataSrc. Before the inherited code writes a section's tables, the section's
 * name is passed to that source's DoQuery. Callers can walk the section list by index through
 * SectionCount and GetReportSectionName.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Workbook of the stream disposition map. The data source queries what it needs itself.
    /// </summary>
    public class StreamDispositionMapExcelSheet : ExcelReportSheet
    {
        /// <summary>
        /// Builds the sheet for one case.
        /// </summary>
        public StreamDispositionMapExcelSheet(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        /// <summary>
        /// Builds the sheet for several cases, given as an array of case IDs.
        /// </summary>
        public StreamDispositionMapExcelSheet(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            return GetResourceString("Stream Disposition Map");
        }

        public override string SettingReportName
        {
            // Puts the class name after the base name, so this sheet's setting name differs from
            // the other sheets'.
            get { return base.SettingReportName + "StreamDispositionMapExcelSheet"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The section name doubles as the query name. It runs before the base call so the
            // section's rows are loaded when the tables are written.
            dataSource.DoQuery(sectionName);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            // The section name is ignored. Every section maps to the same data source type.
            return typeof(StreamDispositionDataSrc);
        }

        public static int SectionCount { get { return sectionList.Length; } }

        public static string GetReportSectionName(int index)
        {
            // With one section, only index 0 passes. For example, -1 or 1 throws an
            // ArgumentException.
            if (index >= sectionList.Length || index < 0)
            {
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }
            return sectionList[index];
        }

        /// <summary>
        /// The one section name, which WriteSectionTables also hands to DoQuery as the query name.
        /// </summary>
        protected static string[] sectionList = new string[] { "StreamDispositionMap" };
    }
}
