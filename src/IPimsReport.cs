/*
 * Declares a report that sends progress through a delegate and carries solution, model and case
 * IDs. It maps section names to data source types and files, and InitReport and EndReport bracket
 * its writing.
 */
using System;

namespace PimsReporting
{
    public delegate void NotifyProgressDelegate(int status, String strMessage);

    public interface IPimsReport
    {
        NotifyProgressDelegate NotifyDelegate { set; }
        void NotifyCaller(String message);

        String FileExtension { get; }

        int SolutionID { set; get; }
        int ModelID { set; get; }
        int CaseID { set; get; }

        Type GetDataSourceType(String reportSection);
        String GetTitleText();
        String FormReportSectionFile(String sectionName);

        String SettingReportName { get; }

        void InitReport(IReportWriter reportWriter);
        void EndReport(IReportWriter reportWriter);

    }
}
