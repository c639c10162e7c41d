/*
 * Runs GlobalFullSolutionReport's queries and data source choices, and uses its section list,
 * while the text base class writes each section. Any section added to or changed in that report
 * applies here as well.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Text twin of GlobalFullSolutionReport, the model solution report of the global model of
    /// a multi-plant solution that is not periodic: the same sections, data sources and queries.
    /// </summary>
    public class GlobalFullSolutionTextReport : ModelSolutionTextReport
    {
        public GlobalFullSolutionTextReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public GlobalFullSolutionTextReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string SettingReportName
        {
            // The suffix is "GlobalFullSolutionReport", the same string the HTML report appends,
            // not the name of this class. Here it is added to the text base class's name.
            get { return base.SettingReportName + "GlobalFullSolutionReport"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The queries must run before the base call writes the section from this data source.
            GlobalFullSolutionReport.RunSectionQueries(sectionName, dataSource);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return GlobalFullSolutionReport.SectionDataSourceType(reportSection);
        }

        /// <summary>
        /// Both the count and the names come from GlobalFullSolutionReport's list.
        /// </summary>
        public static int SectionCount { get { return GlobalFullSolutionReport.SectionCount; } }

        public static string GetReportSectionName(int index)
        {
            return GlobalFullSolutionReport.GetReportSectionName(index);
        }
    }
}
