namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Helpers that the case comparison reports and the sheet tables share.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Adds the standard underline cell, a rule of dashes, to the row below a sheet heading.
        /// </summary>
        public static TableCell StdUnderlineCell(TableRow row)
        {
            return row.AddCell(new string('-', 20), CellAlignment.AlignLeft);
        }
    }
}
