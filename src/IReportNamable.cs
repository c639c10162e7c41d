/*
 * Declares a settings report name and the data types a setting value may hold.
 */
using System;

namespace PimsReporting
{
    public interface IReportNamable
    {
        String SettingReportName { get; }
    }

    public enum SettingDataType
    {
        Unknown,
        Text,
        Integer,
        Double,
        Date
    }
}
