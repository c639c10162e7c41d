/*
 * Takes its section list from GlobalPeriodicFullSolutionReport, but its queries and data source
 * types from GlobalFullSolutionReport, as the periodic HTML report does. The text base class
 * writes each section.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Text twin of GlobalPeriodicFullSolutionReport, the model solution report of the global
    /// model of a periodic multi-plant solution: the same sections, data sources and queries.
    /// </summary>
    public class GlobalPeriodicFullSolutionTextReport : ModelSolutionTextReport
    {
        public GlobalPeriodicFullSolutionTextReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public GlobalPeriodicFullSolutionTextReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string SettingReportName
        {
            // The suffix is the same string the periodic HTML report appends, not the name of this
            // class.
            get { return base.SettingReportName + "GlobalPeriodicFullSolutionReport"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The queries come from GlobalFullSolutionReport, because the periodic report has no
            // switch of its own. They must run before the base call.
            GlobalFullSolutionReport.RunSectionQueries(sectionName, dataSource);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return GlobalFullSolutionReport.SectionDataSourceType(reportSection);
        }

        /// <summary>
        /// The count and names come from the periodic report, so the suffixed names it lists reach
        /// the shared switches.
        /// </summary>
        public static int SectionCount { get { return GlobalPeriodicFullSolutionReport.SectionCount; } }

        public static string GetReportSectionName(int index)
        {
            return GlobalPeriodicFullSolutionReport.GetReportSectionName(index);
        }
    }
}
