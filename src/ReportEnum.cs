/*
 * Enumerations shared by the reports: economic item markers, report basis, cell alignment, case
 * comparison kinds, across-report kinds and layout order. Every economic item value is negative,
 * with END at -99.
 */
namespace PimsReporting
{
    public enum EconomicItemType
    {
        // For PIMS
        BLANK = -1,
        GROSS_MARGIN = -2,
        FIXED_ROWS = -3,
        NET_OPERATING_MARGIN = -4,
        NET_VARIABLE_MARGIN = -5,
        NON_DISCOUNT_OBJ = -6,
        TOTAL_COSTS = -7,
        LESS = -8,
        END = -99
    }

    // For Plant Reports
    public enum ReportBaseType
    {
        Volumn = 0,
        Weight = 1,
        /// <summary>
        /// Both follows Weight and so has the value 2.
        /// </summary>
        Both
    };

    // For Plant Reports
    public enum CellAlignment
    {
        AlignLeft = 0,
        /// <summary>
        /// AlignCenter and AlignRight follow AlignLeft's explicit 0 and take 1 and 2.
        /// </summary>
        AlignCenter,
        AlignRight
    }

    // For Plant Reports
    internal enum CaseComparisonType
    {
        PeriodTotals,
        Rates,
        NONE,
        NAME_MODEL_COMP
    }

    public enum BasisType
    {
        Unknown,
        Volume,
        Weight
    }

    public enum AcrossReportType
    {
        Rate,
        PeriodTotal,
        DollarRate,
        DollarTotal,
        Expanded,
        RShowBlendSpecRateReport
    }

    public enum FormatLayout
    {
        HorizontalFirst,
        VerticalFirst
    }
}
