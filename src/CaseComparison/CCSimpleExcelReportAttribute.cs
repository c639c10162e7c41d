/*
 * Declares an empty attribute class with no properties or constructor logic.
 */
using System;

namespace PimsReporting.CaseComparison
{
    internal class CCSimpleExcelReportAttribute : Attribute
    {
        public CCSimpleExcelReportAttribute()
        {
        }
    }
}
