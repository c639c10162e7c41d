namespace PimsReporting.CaseComparison
{
    /// <summary>Whether the compared solution is periodic.</summary>
    public enum Periodic
    {
        NotPeriodic = 0,
        IsPeriodic = 1,
    }

    /// <summary>
    /// The ZeroPSSectionOn value that keeps zero rows; a greater value hides them.
    /// </summary>
    public enum IsZeroPSAllowed
    {
        AllowZeroPS = 0,
    }

    /// <summary>
    /// The comparison that turns per-day values into period totals: the value of
    /// CaseComparisonType.PeriodTotals.
    /// </summary>
    public enum CaseComparisonTypeEnum
    {
        NonRigorous = (int)CaseComparisonType.PeriodTotals,
    }

    /// <summary>The tables of a case comparison section: the report table comes first.</summary>
    public enum CaseComparisonTableTypeEnum
    {
        PimsReportTable = 0,
    }

    /// <summary>The rows of a case comparison table: the first header row comes first.</summary>
    public enum ReportRowType
    {
        Header1RowIndex = 0,
    }
}
