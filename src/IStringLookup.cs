/*
 * Looks up strings by ID, optionally for a given culture, with an enum naming resource lookup and
 * upper-case conversion.
 */
using System;
using System.Globalization;

namespace PimsReporting
{
    public enum StringLookupOptionType
    {
        RESOURCE_LOOKUP,
        UPPERCASE_CONVERTER,
    }
 
    public interface IStringLookup
    {
        String GetString(String stringID);

        String GetString(String stringID, CultureInfo cultureInfo);
    }
}
