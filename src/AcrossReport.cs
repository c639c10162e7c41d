using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// HTML model solution report of a periodic model in across format, one column per period.
    /// The section list, data sources and queries are those of AcrossTextReport.
    /// </summary>
    public class AcrossReport : ModelSolutionReport
    {
        public AcrossReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
            // As AcrossTextReport: only a periodic solution has an across report.
            if (solutionInfos[0].IsPeriodic(solutionID) == false)
            {
                throw new System.Exception(Strings.CannotCreateAcrossReportForPeriodicModel);
            }
        }

        public AcrossReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
            if (solutionInfos[0].IsPeriodic(solutionID) == false)
            {
                throw new System.Exception(Strings.CannotCreateAcrossReportForPeriodicModel);
            }
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "AcrossReport"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            AcrossTextReport.RunSectionQueries(sectionName, dataSource);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return AcrossTextReport.SectionDataSourceType(reportSection);
        }

        public static int SectionCount { get { return AcrossTextReport.SectionCount; } }

        public static string GetReportSectionName(int index)
        {
            return AcrossTextReport.GetReportSectionName(index);
        }
    }
}
