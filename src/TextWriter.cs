using System;
using System.IO;
using System.Text;

namespace PimsReporting
{
    /// <summary>
    /// Writes a text report file. One writer opens and closes several files in turn; the methods
    /// return false, with the reason in LastErrorString, when no file is open or a write fails.
    /// </summary>
    public sealed class TextWriter : ITextWriter
    {
        private StreamWriter streamWriter;
        private string lastErrorString = "";

        public void OpenReportFile(string fileName)
        {
            OpenReportFile(fileName, Encoding.UTF8);
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, as HtmlWriter does.
        /// </summary>
        public void OpenReportFile(string fileName, Encoding encoding)
        {
            FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            streamWriter = new StreamWriter(fs, encoding);
        }

        /// <summary>
        /// Closing when no file is open does nothing.
        /// </summary>
        public void CloseReportFile()
        {
            if (streamWriter != null)
            {
                streamWriter.Close();
                streamWriter = null;
            }
        }

        public string LastErrorString
        {
            get { return lastErrorString; }
        }

        public bool WriteSingleLine(string lineText)
        {
            return Write(lineText + Environment.NewLine);
        }

        public bool WriteSingleLine(char aCh, int repeatCount)
        {
            return WriteSingleLine(new string(aCh, repeatCount));
        }

        public bool WriteString(string str)
        {
            return Write(str);
        }

        public bool WriteString(char aCh, int repeatCount)
        {
            return Write(new string(aCh, repeatCount));
        }

        public bool WriteLineTerminator()
        {
            return Write(Environment.NewLine);
        }

        private bool Write(string text)
        {
            if (streamWriter == null)
            {
                lastErrorString = "Report File is not open";
                return false;
            }
            try
            {
                streamWriter.Write(text);
            }
            catch (IOException e)
            {
                lastErrorString = e.Message;
                return false;
            }
            return true;
        }
    }
}
