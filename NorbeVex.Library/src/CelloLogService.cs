using System;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Globalization;

namespace NorbeVex.Library
{
    /// <summary>
    /// Logging service, simple wrapper around EL logging block
    /// </summary>
    public class CelloLogService : ICelloLogService
    {
        /// <summary>
        /// Category used whenever a caller passes a null or empty category, so every entry lands in
        /// at least one category.
        /// </summary>
        private const string DEFAULT_CATEGORY = "General";

        /// <summary>
        /// Writes message into log
        /// </summary>
        /// <param name="category">Category name</param>
        /// <param name="message">Message to write</param>
        /// <param name="severity">Severity of the message</param>
        public void Write(string category, string message, TraceEventType severity = TraceEventType.Information)
        {
            // A fresh entry is built per call, so the category added below never leaks into
            // another message.
            LogEntry entry = new LogEntry();
            entry.Message = message;
            entry.Severity = severity;
            Write(category, entry);
        }

        /// <summary>
        /// Writes message into log
        /// </summary>
        /// <param name="message">Message to write</param>
        /// <param name="severity">Severity of the message</param>
        public void Write(string message, TraceEventType severity = TraceEventType.Information)
        {
            Write(DEFAULT_CATEGORY, message, severity);
        }

        /// <summary>
        /// Writes specified message
        /// </summary>
        /// <param name="message">Message message</param>
        /// <param name="args">Message arguments</param>
        public void Write(String message, params Object[] args)
        {
            // Formatting uses the invariant culture so numbers and dates read the same on every
            // server; a message with no placeholders and no args passes through unchanged.
            Write(String.Format(CultureInfo.InvariantCulture, message, args), TraceEventType.Information);
        }

        /// <summary>
        /// Writes specified message
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message message</param>
        /// <param name="args">Message arguments</param>
        public void Write(String category, String message, params Object[] args)
        {
            Write(category, String.Format(CultureInfo.InvariantCulture, message, args), TraceEventType.Information);
        }

        /// <summary>
        /// Writes specified message
        /// </summary>
        /// <param name="severity">Severity level</param>
        /// <param name="category">Log category</param>
        /// <param name="message">Message message</param>
        /// <param name="args">Message arguments</param>
        public void Write(TraceEventType severity, String category, String message, params Object[] args)
        {
            Write(category, String.Format(CultureInfo.InvariantCulture, message, args), severity);
        }

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message</param>
        /// <param name="args">Message arguments</param>
        public void Critical(String category, String message, params Object[] args)
        {
            Write(category, String.Format(CultureInfo.InvariantCulture, message, args), TraceEventType.Critical);
        }

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message</param>
        /// <param name="args">Message arguments</param>
        public void Error(String category, String message, params Object[] args)
        {
            Write(category, String.Format(CultureInfo.InvariantCulture, message, args), TraceEventType.Error);
        }

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="ex">Exception to write</param>
        public void Error(String category, Exception ex)
        {
            // The whole exception text, including stack trace and inner exceptions, becomes the
            // message.
            Write(category, ex.ToString(), TraceEventType.Error);
        }

        /// <summary>
        /// Writes specifed message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message</param>
        /// <param name="args">Message arguments</param>
        public void Warning(String category, String message, params Object[] args)
        {
            Write(category, String.Format(CultureInfo.InvariantCulture, message, args), TraceEventType.Warning);
        }

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message</param>
        /// <param name="args">Message arguments</param>
        public void Verbose(String category, String message, params Object[] args)
        {
            Write(category, String.Format(CultureInfo.InvariantCulture, message, args), TraceEventType.Verbose);
        }

        /// <summary>
        /// Writes enterprise library log entry into log
        /// </summary>
        /// <param name="logEntry">Log entry</param>
        private static void Write(LogEntry logEntry)
        {
            Logger.Write(logEntry);
        }

        /// <summary>
        /// Writes enterprise library log entry into log
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="logEntry">Log entry</param>
        private static void Write(string category, LogEntry logEntry)
        {
            // Null and empty are treated alike and both fall back to the default category.
            if (string.IsNullOrEmpty(category))
            {
                category = DEFAULT_CATEGORY;
            }

            // Guards against listing the same category twice if the entry already carries it.
            if (!logEntry.Categories.Contains(category))
            {
                logEntry.Categories.Add(category);
            }

            // Categories must be set before this call, since the logging block routes the entry by
            // its categories.
            Write(logEntry);
        }
    }
}
