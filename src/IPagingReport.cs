namespace PimsReporting
{
    /// <summary>
    /// Interface to plain paper.
    /// </summary>
    public interface IPagingReport
    {
        int LinesPerPrinterPage { get; set; }

        int GetCurrentPage();

        /// <summary>
        /// Line count of the page header.
        /// </summary>
        int PageHeaderLines { get; }

        string ExtraPageHeader { get; set; }
    }
}
