/*
 * Hands every section-specific decision to DownReport's static members: the section list and
 * count, the data source type for a section, and the queries run before a section is written.
 * WriteSectionTables runs those queries and then lets the text base class write the section, so
 * the text and HTML reports load the same data.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Text twin of DownReport: the same sections, data sources and queries, written as a text
    /// report.
    /// </summary>
    public class DownTextReport : ModelSolutionTextReport
    {
        public DownTextReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public DownTextReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string SettingReportName
        {
            // The base class's name gets "DownReport" appended.
            get { return base.SettingReportName + "DownReport"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The queries must run before the base call, which writes the section's tables from
            // this data source.
            DownReport.RunSectionQueries(sectionName, dataSource);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return DownReport.SectionDataSourceType(reportSection);
        }

        /// <summary>
        /// SectionCount and GetReportSectionName are static, so callers reach them through the
        /// type, and they pass straight through to DownReport.
        /// </summary>
        public static int SectionCount { get { return DownReport.SectionCount; } }

        public static string GetReportSectionName(int index)
        {
            return DownReport.GetReportSectionName(index);
        }
    }
}
