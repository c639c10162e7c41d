namespace PimsReporting
{
    /// <summary>
    /// This interface contains operations that are supposed to provide by all kind of
    /// file operator.
    /// </summary>
    public interface IReportWriter
    {
        /// <summary>
        /// Open and close frame each file write; failures show in LastErrorString.
        /// </summary>
        void OpenReportFile(string fileName);

        void CloseReportFile();

        string LastErrorString { get;}
    }
}
