/*
 * Adds Excel header and footer writing to a table report.
 */
namespace PimsReporting
{
    public interface IExcelSheet : IPimsTableReport
    {
        void WriteReportHeader(IExcelWriter excelWriter);

        void WriteReportFooter(IExcelWriter excelWriter);
    }
}
