using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// HTML report of the primal solution.
    /// No data source serves it, so it has no sections; the configuration can still name it.
    /// </summary>
    public class PrimalReport : HtmlReport
    {
        public PrimalReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public PrimalReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            return GetResourceString("Primal Report");
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "PrimalReport"; }
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return null;
        }

        public static int SectionCount { get { return 0; } }

        /// <summary>
        /// With no section, every index is out of bounds.
        /// </summary>
        public static string GetReportSectionName(int index)
        {
            throw new ArgumentException(Strings.IndexIsOutOfBounds);
        }
    }
}
