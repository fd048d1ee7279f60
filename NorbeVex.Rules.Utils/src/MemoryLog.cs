/*
 * Collects log entries in memory in one collection shared by every instance, guarded by a single
 * static reader-writer lock. Both Log overloads go through Add, which creates the collection on
 * first use, appends under the writer lock and then raises this instance's LogUpdated callback.
 * Error entries are built from a clone of the given error, stamped with this instance's
 * ModuleName.
 */
using System.Threading;

namespace NorbeVex.Rules.Utils
{
    public class MemoryLog : ILogSink
    {
        private static readonly ReaderWriterLock _lock = new ReaderWriterLock();

        /// <summary>
        /// Static, so entries from all instances land here; null until the first Add.
        /// </summary>
        private static LogEntryCollection _entries;
        
        public static readonly int DefaultSize = 100000;

        private readonly int _size;


        public string ModuleName { get; set; }


        internal LogUpdated LogUpdated;

        public MemoryLog()
        {
            _size = DefaultSize;
        }

        public void Log(LogEntry entry)
        {
            Add(entry);
        }

        public void Log(AppError error, string cssClass = "")
        {
            if (error == null)
            {
                throw new System.ArgumentNullException("error");
            }

            // ModuleName is set on the clone, not on the caller's object.
            error = (AppError)((System.ICloneable)error).Clone();
            error.ModuleName = ModuleName;

            var newGuid = System.Guid.NewGuid();

            var entry = new LogEntry() { Id = newGuid.ToString(), Error = error, Message = error.ToString(), CssClass = cssClass };

            Add(entry);
        }

        private void Add(LogEntry entry)
        {
            // -1 waits with no timeout.
            _lock.AcquireWriterLock(-1);

            try
            {
                if (_entries == null)
                {
                    _entries = new LogEntryCollection(_size);
                }
                _entries.Add(entry);
            }
            finally
            {
                // The lock is released before the callback, so subscribers run outside the lock;
                // because this sits in finally, the callback also runs when Add throws.
                _lock.ReleaseWriterLock();

                OnLogUpdated();
            }
        }

        public LogEntryCollection Entries
        {
            get
            {
                // Read without the lock, and null before anything is logged.
                return _entries;
            }
        }

        void OnLogUpdated()
        {
            if (LogUpdated != null)
            {
                LogUpdated();
            }
        }
    }
}
