using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Workbook of the flow map of a periodic model.
    /// No data source serves it, so it has no sections; the configuration can still name it.
    /// </summary>
    public class FlowMapExcelSheet : ExcelReportSheet
    {
        public FlowMapExcelSheet(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public FlowMapExcelSheet(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            return GetResourceString("Flow Map");
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "FlowMapExcelSheet"; }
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
