/*
 * Combines the table, paging, number-format and contents contracts for HTML output. It adds
 * writers for the banner, header, footer, anchors, contents, frame and menu pages.
 * InitReportGivenFileInfo and EndReportGivenFileInfo take a file path and report name along with
 * the writer.
 */
using System;

namespace PimsReporting
{
    public interface IHtmlReport : IPimsTableReport, 
        IPimsReport, IPagingReport, IHasNumberFormat, ITocVisitableComposite
    {
        void WriteBannerPage(IHtmlWriter htmlWriter);
        void WriteReportHeader(IHtmlWriter htmlWriter);
        void WriteReportFooter(IHtmlWriter htmlWriter);
        void WriteAnchor(ITocItem tocItem, IHtmlWriter htmlWriter);
        void WriteTableOfContents(IHtmlWriter htmlWriter);

        void WriteFrameHtml(IHtmlWriter htmlWriter, String menuFileName, String reportFileName);
        void WriteMenuHtml(IHtmlWriter htmlWriter, String targetFileName);

        bool UseRelativePath { get; set; }
        bool HasFrame { get; set; }

        bool AlignLFlagOnLeft { get; set; }
        int TOCCount { get; set; }

        void InitReportGivenFileInfo(IReportWriter reportWriter, string filePath, string reportName);
        void EndReportGivenFileInfo(IReportWriter reportWriter, string filePath, string reportName);

        String GetSectionName(int reportIndex);
    }
}
