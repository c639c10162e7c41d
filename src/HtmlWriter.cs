/*
 * Writes an HTML report to a file: OpenReportFile must run first, then WriteElement and
 * WriteString append to it, and CloseReportFile ends it. Write methods return false instead of
 * throwing for a closed file, a null element or an IOException, and leave the reason in
 * LastErrorString.
 */
using System.IO;

namespace PimsReporting
{
    public sealed class HtmlWriter : IHtmlWriter, System.IDisposable
    {
        /// <summary>
        /// Null until OpenReportFile and again after disposal, which is what the write methods
        /// check for "not open".
        /// </summary>
        private StreamWriter streamWriter;
        private bool disposed;
        /// <summary>
        /// Holds only the latest failure; a later success does not clear it.
        /// </summary>
        private string lastErrorString = "";

        public HtmlWriter()
        {
            disposed = false;
        }

        public void OpenReportFile(string fileName)
        {
            // FileMode.Create truncates an existing file, and FileShare.Read lets other readers
            // open it while it is being written.
            FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            streamWriter = new StreamWriter(fs);
        }

        public void CloseReportFile()
        {
            // Requires an open file, since streamWriter is used before any null check.
            streamWriter.Close();
            Dispose();
        }

        /// <summary>
        /// Writes the tree depth-first with no newlines, e.g. p holding a br without a closing tag
        /// gives "&lt;p&gt;&lt;br&gt;&lt;/p&gt;". The first failing child stops the walk and leaves
        /// partial output in the file.
        /// </summary>
        public bool WriteElement(HtmlElement element)
        {
            bool success = true;

            if (streamWriter == null)
            {
                lastErrorString = "Report File is not open";
                return (false);
            }

            if (element == null)
            {
                lastErrorString = "Nothing to write";
                return (false);
            }

            try
            {
                Write("<" + element.TagName + ">");
                for (int i = 0; i < element.GetChildCount(); i++)
                {
                    success = WriteElement(element.GetChild(i));
                    if (!success) { return (false); }
                }

                if (element.HasClosingTag) { Write("</" + element.TagName + ">"); };
            }
            catch (IOException e)
            {
                lastErrorString = e.Message;
                return (false);
            }

            return (true);
        }
        /// <summary>
        /// Writes the text as given plus a line terminator.
        /// </summary>
        public bool WriteString(string htmlText)
        {

            if (streamWriter == null)
            {
                lastErrorString = "Report File is not open";
                return (false);
            }

            try
            {
                this.WriteLine(htmlText);
            }
            catch (IOException e)
            {
                lastErrorString = e.Message;
                return (false);
            }

            return (true);
        }
        public string LastErrorString
        {
            get { return (lastErrorString); }
        }

        private void Write(string txtString)
        {
             streamWriter.Write(txtString);
        }

        private void WriteLine(string txtString)
        {
            streamWriter.WriteLine(txtString);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Close();
                        streamWriter.Dispose();
                        // Nulling the writer makes later writes report "Report File is not open".
                        streamWriter = null;
                    }
                }
            }
            disposed = true;
        }
        ~HtmlWriter()
        {
        }

    }
}
