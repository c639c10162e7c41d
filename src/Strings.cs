/*
 * Exposes the library's message and label texts as static read-only properties. Each property
 * passes a fixed key to Get, which looks the text up in one shared ResourceManager. The lookup
 * uses CultureInfo.CurrentUICulture at the moment the property is read, so a thread whose UI
 * culture changes sees the new language on its next read. No text is cached in this class beyond
 * what ResourceManager itself keeps.
 */
using System.Globalization;
using System.Resources;

namespace PimsReporting
{
    /// <summary>
    /// The messages and labels of the library, read from the string table Strings.resx in the
    /// culture of the current thread.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Created once for the type and shared by every property. The base name must match the
        /// embedded Strings resources of this assembly for any lookup to find text.
        /// </summary>
        static readonly ResourceManager resourceManager = new ResourceManager("PimsReporting.Strings", typeof(Strings).Assembly);

        /// <summary>
        /// ResourceManager.GetString falls back through parent cultures to the neutral resources.
        /// It returns null when the key is found in none of them, so a mistyped key gives null text
        /// rather than an exception.
        /// </summary>
        static string Get(string name)
        {
            return resourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Each property passes its own name as the key string. Changing either the key literal or
        /// the resource entry alone breaks the match.
        /// </summary>
        public static string AllRightsReservedAndInternalUse { get { return Get("AllRightsReservedAndInternalUse"); } }
        public static string CallSetDataSourceRefToSetUnitOfMeasureInfoReference { get { return Get("CallSetDataSourceRefToSetUnitOfMeasureInfoReference"); } }
        public static string CannotCombineTableDataListsOfDiffSize { get { return Get("CannotCombineTableDataListsOfDiffSize"); } }
        public static string CannotCreateAcrossReportForPeriodicModel { get { return Get("CannotCreateAcrossReportForPeriodicModel"); } }
        public static string Case { get { return Get("Case"); } }
        public static string CaseComparisonReportUC { get { return Get("CaseComparisonReportUC"); } }
        public static string CaseIDOutOfRange { get { return Get("CaseIDOutOfRange"); } }
        public static string CaseNumber { get { return Get("CaseNumber"); } }
        public static string Copyright { get { return Get("Copyright"); } }
        public static string CreateDatabaseReaderFirst { get { return Get("CreateDatabaseReaderFirst"); } }
        public static string DatabaseError { get { return Get("DatabaseError"); } }
        public static string DataErrorInTableData { get { return Get("DataErrorInTableData"); } }
        public static string DuplicateSolutionIds { get { return Get("DuplicateSolutionIds"); } }
        /// <summary>
        /// The Fmt prefix marks a format string. It is used with String.Format, for example with
        /// "StreamDataSrc" as the one argument when a data source reference was never set.
        /// </summary>
        public static string FmtCallSetDataSourceRefToReference { get { return Get("FmtCallSetDataSourceRefToReference"); } }
        /// <summary>
        /// A format variant beside the plain IndexIsOutOfBounds below. Callers must supply the
        /// arguments the resource text expects.
        /// </summary>
        public static string FmtIndexOutOfBounds { get { return Get("FmtIndexOutOfBounds"); } }
        public static string FmtSectionException { get { return Get("FmtSectionException"); } }
        public static string ImplementSetDataSourceRef { get { return Get("ImplementSetDataSourceRef"); } }
        public static string InconsistencyInResultsDatabase { get { return Get("InconsistencyInResultsDatabase"); } }
        /// <summary>
        /// Used as the ArgumentException message by the sheets' GetReportSectionName and by
        /// SetDataSourceRef when an index is out of range.
        /// </summary>
        public static string IndexIsOutOfBounds { get { return Get("IndexIsOutOfBounds"); } }
        public static string InvalidITocVisitableComposite { get { return Get("InvalidITocVisitableComposite"); } }
        public static string InvalidKeyword { get { return Get("InvalidKeyword"); } }
        public static string InvalidModelID { get { return Get("InvalidModelID"); } }
        public static string InvalidSolutionID { get { return Get("InvalidSolutionID"); } }
        /// <summary>
        /// The key text is the only link to the resource entry.
        /// </summary>
        public static string LinesPerPrinterPageMustBeGT8 { get { return Get("LinesPerPrinterPageMustBeGT8"); } }
        public static string NeedToSpecifyDatabasePath { get { return Get("NeedToSpecifyDatabasePath"); } }
        public static string NoDataSourceRefIsNeeded { get { return Get("NoDataSourceRefIsNeeded"); } }
        public static string NoDataSourceRefNeeded { get { return Get("NoDataSourceRefNeeded"); } }
        public static string NullColumnSpecList { get { return Get("NullColumnSpecList"); } }
        public static string ObjectiveFunctionValue { get { return Get("ObjectiveFunctionValue"); } }
        public static string PageNumberStringTooLong { get { return Get("PageNumberStringTooLong"); } }
        public static string PeriodLength { get { return Get("PeriodLength"); } }
        public static string ProgrammingLogicError { get { return Get("ProgrammingLogicError"); } }
        public static string ReportsWillBeCreated { get { return Get("ReportsWillBeCreated"); } }
        public static string RerunCases { get { return Get("RerunCases"); } }
        /// <summary>
        /// One of three parallel messages for a setting whose value does not parse as the expected
        /// type: date, double or integer.
        /// </summary>
        public static string SettingOnKeywordIsNotDate { get { return Get("SettingOnKeywordIsNotDate"); } }
        public static string SettingOnKeywordIsNotDouble { get { return Get("SettingOnKeywordIsNotDouble"); } }
        public static string SettingOnKeywordIsNotInteger { get { return Get("SettingOnKeywordIsNotInteger"); } }
        public static string Solution { get { return Get("Solution"); } }
        public static string SolutionStatus { get { return Get("SolutionStatus"); } }
        public static string TableTitleIsTooLong { get { return Get("TableTitleIsTooLong"); } }
        public static string ThisRowIsNotHeader { get { return Get("ThisRowIsNotHeader"); } }
        public static string ThisTypeOfAcrossReportIsNotSupportedInCapacityReport { get { return Get("ThisTypeOfAcrossReportIsNotSupportedInCapacityReport"); } }
        public static string TOCEntryTooLong { get { return Get("TOCEntryTooLong"); } }
        public static string UnexpectedError { get { return Get("UnexpectedError"); } }
        public static string UnitDay { get { return Get("UnitDay"); } }
        public static string Version { get { return Get("Version"); } }
        /// <summary>
        /// Like every property here, each read repeats the resource lookup, so callers that need
        /// the text often may hold it in a local.
        /// </summary>
        public static string WritingSpreadsheet { get { return Get("WritingSpreadsheet"); } }
    }
}
