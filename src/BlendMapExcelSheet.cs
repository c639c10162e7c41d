/*
 * Excel report with one section, BlendMap. Whatever section it is asked to write, it loads six
 * blend query results into the data source and then hands the writing to ExcelReportSheet. Every
 * section name gets the same data source class.
 */
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Workbook of the blend map: each specification blend with its recipe, quantities and qualities.
    /// </summary>
    public class BlendMapExcelSheet : ExcelReportSheet
    {
        public BlendMapExcelSheet(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public BlendMapExcelSheet(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string GetTitleText()
        {
            return GetResourceString("Blend Map");
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "BlendMapExcelSheet"; }
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The section name is not checked, so every call runs the same six queries before the
            // base call writes. The blend queries come first and the group quality and membership
            // queries after them.
            dataSource.DoQuery("PrBlend");
            dataSource.DoQuery("PrBlendRecipe");
            dataSource.DoQuery("PrBlendQuantity");
            dataSource.DoQuery("PrBlendQuality");
            dataSource.DoQuery("PrGroupQuality");
            dataSource.DoQuery("BlendGroupMember");
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return typeof(SpecificationBlendDataSrc);
        }

        public static int SectionCount { get { return sectionList.Length; } }

        public static string GetReportSectionName(int index)
        {
            // Both bounds are checked. With one entry, only index 0 is valid:
            // GetReportSectionName(0) gives "BlendMap", and 1 or -1 throws ArgumentException.
            if (index >= sectionList.Length || index < 0)
            {
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }
            return sectionList[index];
        }

        protected static string[] sectionList = new string[] { "BlendMap" };
    }
}
