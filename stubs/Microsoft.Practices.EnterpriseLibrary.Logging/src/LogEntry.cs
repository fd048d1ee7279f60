// Stand-in for Enterprise Library's LogEntry (Microsoft.Practices.EnterpriseLibrary.Logging): one message to log,
// with the categories that route it to listeners.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public LogEntry()
        {
            Categories = new List<string>();
            Severity = TraceEventType.Information;
            TimeStamp = DateTime.UtcNow;
        }

        public string Message { get; set; }

        public string Title { get; set; }

        public TraceEventType Severity { get; set; }

        public int EventId { get; set; }

        public int Priority { get; set; }

        public DateTime TimeStamp { get; private set; }

        public ICollection<string> Categories { get; set; }

        /// <summary>
        /// Enterprise Library formats an entry's fields through its text formatter, while this stub
        /// gives only the UTC time, title and message.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} UTC {1}{2}{3}",
                TimeStamp, Title, Environment.NewLine, Message);
        }
    }
}
