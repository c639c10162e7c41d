/*
 * Plain data holders describing one report: ReportInfo keeps its type name, report object, file
 * name and a list of ReportSectionInfo entries, each created by AddReportSection, which only sets
 * a section name.
 */
using System.Collections;

namespace PimsReporting
{
    /// <summary>
    /// Summary description for ReportSectionInfo
    /// </summary>
    public class ReportSectionInfo
    {
        private string name;

        public ReportSectionInfo()
        {
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }
    }

    /// <summary>
    /// Summary description for ReportInfo
    /// </summary>
    public class ReportInfo
    {
        private string reportTypeName;
        private IPimsReport pimsReport;
        /// <summary>
        /// Holds ReportSectionInfo objects in the order AddReportSection created them.
        /// </summary>
        private ArrayList reportSections = new ArrayList(100);
        /// <summary>
        /// Starts as an empty string, so ReportFilename is not null until a caller assigns null.
        /// </summary>
        private string m_strReportFileName = string.Empty;

        public ReportInfo()
        {
        }

        public string ReportTypeName
        {
            get
            {
                return reportTypeName;
            }

            set
            {
                reportTypeName = value;
            }
        }

        public IPimsReport PimsReport
        {
            get
            {
                return pimsReport;
            }

            set
            {
                pimsReport = value;
            }
        }

        /// <summary>
        /// The new section is added to the list before it is returned, so it has a null Name until
        /// the caller sets one.
        /// </summary>
        public ReportSectionInfo AddReportSection()
        {
            ReportSectionInfo retInfo = new ReportSectionInfo();
            reportSections.Add(retInfo);
            return retInfo;
        }

        /// <summary>
        /// Returns the internal list itself, so changes the caller makes to it change this report's
        /// sections.
        /// </summary>
        public ArrayList GetReportSections()
        {
            return reportSections;
        }

        public string ReportFilename
        {
            get
            {
                return m_strReportFileName;
            }
            set
            {
                m_strReportFileName = value;
            }
        }
    }
}
