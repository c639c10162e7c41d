using System;
using System.Text;

namespace PimsReporting
{
    /// <summary>
    /// This interface provides the operations available for all kind of output to a text file.
    /// </summary>
    public interface ITextWriter : IReportWriter
    {
        /// <summary>
        /// The char overloads write the character the given number of times, for example for rule
        /// lines.
        /// </summary>
        bool WriteSingleLine(String lineText);
        bool WriteSingleLine(char aCh, int repeatCount);
        bool WriteString(String str);
        bool WriteString(char aCh, int repeatCount);
        bool WriteLineTerminator();

        /// <summary>
        /// Overload that opens the file with a given text encoding.
        /// </summary>
        void OpenReportFile(String fileName, Encoding encoding);
    }
}
