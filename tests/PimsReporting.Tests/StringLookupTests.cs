using System.Globalization;
using PimsReporting;
using Xunit;

namespace PimsReporting.Tests
{
    public class StringLookupTests
    {
        // The Excel sheet header switches the lookup to upper case for the "Model:" label; table
        // notes are ids that the lookup resolves; plain phrases come back as themselves.
        [Fact]
        public void LooksIdsUpAndReturnsOtherKeysAsThemselves()
        {
            StringLookupManager lookup = new StringLookupManager();
            CultureInfo culture = CultureInfo.InvariantCulture;

            Assert.Equal("At upper limit", lookup.GetString("IDS_AT_UPPER_LIMIT", culture));
            Assert.Equal("3 streams out of balance", string.Format(lookup.GetString("IDS_NUM_STREAMS_OUTOFBAL", culture), 3));
            Assert.Equal("Model:", lookup.GetString("Model:", culture));
            Assert.Equal("IDS_STR_PIMS", lookup.GetString("IDS_STR_PIMS", culture));

            lookup.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
            Assert.Equal("MODEL:", lookup.GetString("Model:", culture));
            Assert.Equal("CASE:", lookup.GetString("IDS_CASE_COLON", culture));
        }
    }
}
