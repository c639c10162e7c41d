/*
 * Case comparison report that serves both the down-report path through DownReport and the Excel
 * path through IExcelSheet. Each constructor also builds a SummarySolutionExcelSheet from the same
 * solution, model, cases and solution list, and the Excel header and footer are handed to it.
 * Section data sources and table writing follow the same Util-first steps as CCSimpleHtmlReport.
 * The banner page uses the same sequence as there: title block, then warnings for penalties,
 * min/max quality limits and out-of-balance utilities and streams, after which the page counter
 * advances.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace PimsReporting.CaseComparison
{
    internal class CCSimpleReport : DownReport, IExcelSheet, IPimsTableReport, IPimsReport 
    {
        /// <summary>
        /// Created once in each constructor with the same arguments as the report, so the Excel
        /// header and footer describe the same solution, model and cases.
        /// </summary>
        readonly SummarySolutionExcelSheet excelSheet;
        string m_strReportName = "CaseComparison";

        /// <summary>
        /// Single-case constructor; the array form below passes caseIDs to both the base class and
        /// the Excel sheet.
        /// </summary>
        public CCSimpleReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
            excelSheet = new SummarySolutionExcelSheet(solutionID, modelID, caseID, solutionInfos);
        }

        public CCSimpleReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
            excelSheet = new SummarySolutionExcelSheet(solutionID, modelID, caseIDs, solutionInfos);
        }

        /// <summary>
        /// Exposes the sheet built in the constructor; it is set once per instance and not
        /// replaced.
        /// </summary>
        public SummarySolutionExcelSheet ExcelSheet
        {
            get { return excelSheet; }
        }

        public override Type GetDataSourceType(string reportSection)
        {
            // Uses the same section-to-source mapping from Util as CCSimpleHtmlReport.
            return Util.GetDataSourceType(reportSection);
        }

        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // Util handles the section first, given the solution ID, before the base class writes
            // it through reportWriter.
            Util.WriteSectionTables(this, sectionName, dataSource, solutionID);
            base.WriteSectionTables(sectionName, dataSource, reportWriter);
        }

        public override string SettingReportName
        {
            get { return m_strReportName; }
        }

        /// <summary>
        /// Shares its backing field with SettingReportName, so assigning a file name also renames
        /// the report setting.
        /// </summary>
        public string ReportFilename
        {
            get { return m_strReportName; }
            set { m_strReportName = value; }
        }

        public override string GetTitleText()
        {
            return Strings.CaseComparisonReportUC;
        }

        #region WriteBannderPage
        void WriteBanner(IHtmlWriter htmlWriter, string SolutionDateTime, string ApplicationSystemVersion, string ModelName)
        {
            htmlWriter.WriteString("<div>");
            htmlWriter.WriteString("<a name=page_1  ></a>");
            htmlWriter.WriteString("<a name=Banner></a>");
            htmlWriter.WriteString("<hr><table width=\"100%\" border=0>");
            htmlWriter.WriteString("<tr><td class=bl>" + SolutionDateTime + "</td>");
            htmlWriter.WriteString("<td class=br><custom>&nbsp;</custom></td></tr>");
            htmlWriter.WriteString("</table>");
            htmlWriter.WriteString("<p><table align=center border=1 cellpadding=7 cellspacing=0>");
            htmlWriter.WriteString("<tr><td>");
            htmlWriter.WriteString("<h1><p align=center>" + PimsTitle + "<h1>");
            htmlWriter.WriteString("<h3><p align=center>" + resManager.GetString("IDS_MODEL_SYSTEM") + "<br><br></h3>");
            htmlWriter.WriteString("<p class=bc>");
            htmlWriter.WriteString(resManager.GetString("IDS_VERSION") + " " + ApplicationSystemVersion);
            htmlWriter.WriteString(Strings.Copyright + " " + Copyright + "</br>");
            htmlWriter.WriteString(Strings.AllRightsReservedAndInternalUse + "<br>");
            htmlWriter.WriteString("</td></tr>");
            htmlWriter.WriteString("</table>");
            htmlWriter.WriteString("<p align=center><br>");
            htmlWriter.WriteString("<h3><p align=center>" + GetTitleText() + "</h3>");
            htmlWriter.WriteString("<strong><p align=center>" + resManager.GetString("Model:") + " " + ModelName + "<br>");
            htmlWriter.WriteString("</strong>");
            htmlWriter.WriteString("</div>");
        }

        public override void WriteBannerPage(IHtmlWriter htmlWriter)
        {
            // Banner details and warnings come from the first solution in the list only.
            PimsSolutionInfo solutionInfo = SolutionInfoList[0];
            WriteBanner(htmlWriter, solutionInfo.GetSolutionDateTime(solutionID).ToString(), solutionInfo.GetSystemVersion(solutionID), solutionInfo.GetModelName(solutionID, modelID));
            string line;

            bool bHasPenalties = false;
            // For the global model every other model and depot is tested until one has a penalty;
            // any other model is tested on its own.
            if (solutionInfo.IsGlobal(solutionID, modelID))
            {
                if (modelID == solutionInfo.GetGlobalModelID(solutionID))
                {
                    int[] nodeIDs = solutionInfo.GetSolutionModelIDs(solutionID);
                    int[] depotIDs = solutionInfo.GetSolutionDepotIDs(solutionID);
                    int[] allNodeIDs = new int[nodeIDs.Length + depotIDs.Length];
                    Array.Copy(nodeIDs, allNodeIDs, nodeIDs.Length);
                    Array.Copy(depotIDs, 0, allNodeIDs, nodeIDs.Length, depotIDs.Length);
                    foreach (int nodeID in allNodeIDs)
                    {
                        if (modelID != nodeID)
                        {
                            if (solutionInfo.HasPenalty(solutionID, caseID, nodeID))
                            {
                                bHasPenalties = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    bHasPenalties = solutionInfo.HasPenalty(solutionID, caseID, modelID);
                }
            }
            else
            {
                bHasPenalties = solutionInfo.HasPenalty(solutionID, caseID, modelID);
            }
            if (bHasPenalties)
            {
                htmlWriter.WriteString("<p class=c0>*** <a href=\"#penalty_link\">");
                htmlWriter.WriteString(resManager.GetString("IDS_MODEL_HAS_ACTIVE_PENALTIES") + "</a> ***</p>");
            }
            if (solutionInfo.HasQualityLimitByMinMax(solutionID, caseID))
            {
                htmlWriter.WriteString("<p class=c0>*** " + resManager.GetString("IDS_LIMIT_BY_MIN_MAX") + " ***</p>");
            }
            // Null or empty utility and stream lists write no warning line; otherwise their counts
            // fill the localized messages.
            ArrayList utilList = solutionInfo.GetOutofBalanceUtilList(solutionID, caseID, modelID);
            if (utilList != null && utilList.Count > 0)
            {
                htmlWriter.WriteString(string.Format("<p class=c0>*** {0} *** </p>", string.Format(resManager.GetString("IDS_UTILITY_BALANCE"), utilList.Count)));
            }

            WriteLocalOutOfBalanceUtilities(htmlWriter);

            ArrayList matList = solutionInfo.GetOutofBalanceMatList(solutionID, caseID, modelID);
            if (matList != null && matList.Count > 0)
            {
                htmlWriter.WriteString("<p class=c0 name=\"" + resManager.GetString("IDS_OUTOFBALANCE") + "\">*** ");
                string s = resManager.GetString("IDS_NUM_STREAMS_OUTOFBAL");
                line = string.Format(s, matList.Count);

                htmlWriter.WriteString(line + " ***</p>");
            }

            WriteLocalOutOfBalanceStreams(htmlWriter);

            // Counts the banner as one page of the report.
            page++;
        }
        #endregion

        /// <summary>
        /// Excel header writing is handed to the summary sheet.
        /// </summary>
        public void WriteReportHeader(IExcelWriter excelWriter)
        {
            excelSheet.WriteReportHeader(excelWriter);
        }

        /// <summary>
        /// Virtual so a derived report can replace the footer; by default the summary sheet writes
        /// it.
        /// </summary>
        public virtual void WriteReportFooter(IExcelWriter excelWriter)
        {
            excelSheet.WriteReportFooter(excelWriter);
        }
    }
}
