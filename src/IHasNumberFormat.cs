/*
 * Exposes the number format a report uses for its values.
 */
using System.Globalization;

namespace PimsReporting
{
    public interface IHasNumberFormat
    {
        NumberFormatInfo NumberFormat { get; }
    }
}
