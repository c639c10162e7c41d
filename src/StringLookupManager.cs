using System;
using System.Globalization;
using System.Resources;

namespace PimsReporting
{
    /// <summary>
    /// Looks report text up by key in the string table StringLookup.resx. A key that the table
    /// does not hold, such as a plain phrase, comes back as itself. With UPPERCASE_CONVERTER the
    /// text comes back upper-cased.
    /// </summary>
    public class StringLookupManager : IStringLookup
    {
        static readonly ResourceManager stringTable = new ResourceManager("PimsReporting.StringLookup", typeof(StringLookupManager).Assembly);

        public StringLookupOptionType LookupOption { get; set; }

        public String GetString(String stringID)
        {
            return GetString(stringID, CultureInfo.CurrentUICulture);
        }

        public String GetString(String stringID, CultureInfo cultureInfo)
        {
            String text = stringTable.GetString(stringID, cultureInfo) ?? stringID;
            if (LookupOption == StringLookupOptionType.UPPERCASE_CONVERTER && text != null)
                text = text.ToUpper(cultureInfo);
            return text;
        }
    }
}
