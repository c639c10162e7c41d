/*
 * Builds the HTML form of the summary report on HtmlReport, taking its content from static members
 * of SummarySolutionTextReport and leaving the HTML writing to the base class. For each section,
 * the queries run on the data source first, and the base class then writes the tables from it, so
 * the order of those two calls matters.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// HTML summary report of one model. The title, section list, data sources and queries are
    /// those of SummarySolutionTextReport.
    /// </summary>
    public class SummarySolutionReport : HtmlReport
    {
        public SummarySolutionReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public SummarySolutionReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            return SummarySolutionTextReport.TitleText(resManager, User);
        }

        public override string SettingReportName
        {
            // Appends this report's own name to the base class's setting name.
            get { return base.SettingReportName + "SummarySolutionReport"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // Runs before the base call so the data source holds this section's results when its
            // tables are written.
            SummarySolutionTextReport.RunSectionQueries(sectionName, dataSource);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return SummarySolutionTextReport.SectionDataSourceType(reportSection);
        }

        public static int SectionCount { get { return SummarySolutionTextReport.SectionCount; } }

        public static string GetReportSectionName(int index)
        {
            return SummarySolutionTextReport.GetReportSectionName(index);
        }
    }
}
