using System.Diagnostics;

namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// The trace of a case comparison run, written to the file named by LogFileFullName.
    /// </summary>
    public static class CCLog
    {
        private static TraceSource source;

        /// <summary>
        /// Starts a trace in the given file; the trace open before is closed.
        /// </summary>
        public static string LogFileFullName
        {
            set
            {
                Close();
                source = new TraceSource("CaseComparison", SourceLevels.All);
                source.Listeners.Clear();
                source.Listeners.Add(new TextWriterTraceListener(value));
            }
        }

        /// <summary>
        /// Writes a trace line; nothing is written while no file is set.
        /// </summary>
        public static void TraceEvent(TraceEventType eventType, int id, string message)
        {
            if (source != null)
            {
                source.TraceEvent(eventType, id, message);
                source.Flush();
            }
        }

        public static void Close()
        {
            if (source != null)
            {
                source.Close();
                source = null;
            }
        }
    }
}
