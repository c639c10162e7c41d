/*
 * Paged text report that adds a banner page, anchors and a table of contents, with a contents
 * counter and an alignment setting.
 */
namespace PimsReporting
{
    public interface ITextTableReport : ITextTableFile, 
        IPimsTableReport, IPimsReport, IPagingReport, IHasNumberFormat
    {
        void WriteBannerPage(ITextWriter textWriter);
        void WriteAnchor(ITocItem tocItem, ITextWriter textWriter);
        void WriteTableOfContents(ITextWriter textWriter);
        int TOCCount { get; set; }
        bool AlignLFlagOnLeft { get; set; }
    }
}
