/*
 * A one-section report sheet for the stream disposition summary, backed by
 * StreamDispositionDataSrc for any section name. WriteSectionTables passes the section name
 * straight to the source's DoQuery and then lets the base class write the tables. SectionCount and
 * GetReportSectionName expose the fixed section list by index.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Workbook of the stream disposition summary. The section's name makes the data source load
    /// purchases, sales, blends, transfers and inventory as well.
    /// </summary>
    public class StreamDispositionSumExcelSheet : ExcelReportSheet
    {
        /// <summary>
        /// Builds the sheet for one case.
        /// </summary>
        public StreamDispositionSumExcelSheet(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        /// <summary>
        /// Builds the sheet for several cases, given as an array of case IDs.
        /// </summary>
        public StreamDispositionSumExcelSheet(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            return GetResourceString("Stream Disposition Summary");
        }

        public override string SettingReportName
        {
            // Appends the class name to the base setting name, keeping this sheet's name apart
            // from the map sheet's.
            get { return base.SettingReportName + "StreamDispositionSumExcelSheet"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The query is named after the section and runs first, so the data is loaded before
            // the base call writes from it.
            dataSource.DoQuery(sectionName);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            // Any section name, known or not, yields this one source type.
            return typeof(StreamDispositionDataSrc);
        }

        public static int SectionCount { get { return sectionList.Length; } }

        public static string GetReportSectionName(int index)
        {
            // Only index 0 is in range. Any other index, negative or not, throws an
            // ArgumentException.
            if (index >= sectionList.Length || index < 0)
            {
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }
            return sectionList[index];
        }

        /// <summary>
        /// The single section, StreamDispositionSummary, which is also the query name given to
        /// DoQuery.
        /// </summary>
        protected static string[] sectionList = new string[] { "StreamDispositionSummary" };
    }
}
