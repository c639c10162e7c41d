using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Base of the reports that are laid out in printer pages: HTML and text.
    /// </summary>
    public abstract class PagingTableReport : AbstractTableReport, IPagingReport
    {
        public PagingTableReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public PagingTableReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        /// <summary>
        /// A line the host adds to each page header.
        /// </summary>
        public string ExtraPageHeader { get; set; } = "";

        public abstract int LinesPerPrinterPage { get; set; }
        public abstract int GetCurrentPage();
        public abstract int PageHeaderLines { get; }
    }
}
