namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// Raised when a log has taken a new entry.
    /// </summary>
    public delegate void LogUpdated();

    /// <summary>
    /// Where a log session writes its entries.
    /// </summary>
    public interface ILogSink
    {
        /// <summary>
        /// Gets or sets the module the entries are written for.
        /// </summary>
        string ModuleName { get; set; }

        /// <summary>
        /// Gets the entries kept by the sink.
        /// </summary>
        LogEntryCollection Entries { get; }

        void Log(LogEntry entry);

        void Log(AppError error, string cssClass = "");
    }
}
