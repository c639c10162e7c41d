/*
 * Text table report that writes its own header and footer.
 */
namespace PimsReporting
{
    public interface ITextTableFile : IPimsTableReport, IPimsReport
    {
        void WriteReportHeader(ITextWriter textWriter);
        void WriteReportFooter(ITextWriter textWriter);
    }
}
