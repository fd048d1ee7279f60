using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// One line of a rules log: its message, the error it reports if any, and the display class
    /// ("warn", "info", "perf", "init") that marks its level.
    /// </summary>
    [Serializable]
    public class LogEntry
    {
        public LogEntry()
        {
            this.Time = DateTime.Now;
        }

        public string Id { get; set; }

        public string Message { get; set; }

        public string CssClass { get; set; }

        public string TenantId { get; set; }

        public string ModuleName { get; set; }

        public AppError Error { get; set; }

        public DateTime Time { get; set; }

        public override string ToString()
        {
            return this.Message;
        }
    }

    /// <summary>
    /// The entries of a log, at most a given number: the oldest go first.
    /// </summary>
    public class LogEntryCollection
    {
        private readonly LinkedList<LogEntry> entries = new LinkedList<LogEntry>();
        private readonly int size;

        public LogEntryCollection(int size)
        {
            this.size = size;
        }

        public int Count
        {
            get { lock (this.entries) { return this.entries.Count; } }
        }

        public void Add(LogEntry entry)
        {
            lock (this.entries)
            {
                this.entries.AddLast(entry);
                while (this.entries.Count > this.size)
                {
                    this.entries.RemoveFirst();
                }
            }
        }

        public void Clear()
        {
            lock (this.entries)
            {
                this.entries.Clear();
            }
        }

        /// <summary>
        /// Gets the entries of the module, and of the tenant when one is given, oldest first.
        /// </summary>
        public List<LogEntry> ToList(string moduleName, string tenantId = null)
        {
            lock (this.entries)
            {
                return this.entries.Where(e => (moduleName == null || e.ModuleName == moduleName)
                    && (string.IsNullOrEmpty(tenantId) || e.TenantId == tenantId)).ToList();
            }
        }
    }
}
