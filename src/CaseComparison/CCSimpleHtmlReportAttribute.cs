/*
 * Declares an empty attribute that CCSimpleHtmlReport carries as a marker.
 */
using System;

namespace PimsReporting.CaseComparison
{
    internal class CCSimpleHtmlReportAttribute : Attribute
    {
        public CCSimpleHtmlReportAttribute()
        {
        }
    }
}
