// Stand-in for Enterprise Library's LoggingExceptionHandler (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Logging):
// formats the exception with the formatter class that "formatterType" names (TextExceptionFormatter when
// none) and writes it through Logger under "logCategory", with "title", "eventId", "priority" and "severity".
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Logging
{
    public class LoggingExceptionHandler : IExceptionHandler
    {
        private readonly NameValueCollection attributes;

        public LoggingExceptionHandler(NameValueCollection attributes)
        {
            this.attributes = attributes;
        }

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
            string formatterType = attributes["formatterType"];
            // The formatter instance is cast to this stub's TextExceptionFormatter, so a
            // formatterType class must derive from it, while Enterprise Library's handler accepts
            // any ExceptionFormatter class.
            Type type = formatterType == null ? typeof(TextExceptionFormatter) : Type.GetType(formatterType, true);
            ((TextExceptionFormatter)Activator.CreateInstance(type, writer, exception)).Format();

            LogEntry entry = new LogEntry();
            entry.Message = "HandlingInstanceID: " + handlingInstanceId + Environment.NewLine + writer;
            entry.Title = attributes["title"];
            entry.EventId = Convert.ToInt32(attributes["eventId"] ?? "0", CultureInfo.InvariantCulture);
            entry.Priority = Convert.ToInt32(attributes["priority"] ?? "0", CultureInfo.InvariantCulture);
            entry.Severity = (TraceEventType)Enum.Parse(typeof(TraceEventType), attributes["severity"] ?? "Error");
            entry.Categories.Add(attributes["logCategory"] ?? "General");
            Logger.Write(entry);
            return exception;
        }
    }
}
