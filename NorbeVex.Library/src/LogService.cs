using System;
using System.Diagnostics;
using NorbeVex.Library.Configsections;
using System.Collections.Generic;
using NorbeVex.Library.Logging;

namespace NorbeVex.Library
{
    /// <summary>
    /// Static front end that forwards every call unchanged to a single ICelloLogService.
    /// </summary>
    public static class LogService
    {
        static readonly Logging.ICelloLogService _logService;

        public static bool LogTenantContext
        {
            set;
            get;
        }

        /// <summary>
        /// Resolved once, on first use of LogService. If resolution throws, every later use of the
        /// type fails with TypeInitializationException for the rest of the process.
        /// </summary>
        static LogService()
        {
            _logService = ServiceLocator.Resolve<Logging.ICelloLogService>();
        }

        /// <summary>
        /// Logs a message with the given severity.
        /// </summary>
        /// <param name="category">Category of the log entry.</param>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public static void Write(string category, string message, TraceEventType severity)
        {
            _logService.Write(category, message, severity);
        }
        /// <summary>
        /// Log a message with the given category.
        /// </summary>
        /// <param name="category">The category for the log entry.</param>
        /// <param name="message">The message to log.</param>
        public static void Write(string category, string message)
        {
            _logService.Write(category, message);
        }

        public static List<string> RegisteredLoggerNames()
        {
            return _logService.RegisteredLoggerNames();
        }

        /// <summary>
        /// Log a message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public static void Write(string message)
        {
            _logService.Write(message);
        }

        /// <summary>
        /// Log a message with specific severity
        /// </summary>
        /// <param name="message">The message to log.</param>
        public static void Write(string message,TraceEventType severity)
        {
            _logService.Write(message, severity);
        }

        /// <summary>
        /// Uses the specified message.
        /// </summary>
        /// <param name="messageWithFormat">The message with the formatting tokens.</param>
        /// <param name="args">Formatting arguments.</param>
        public static void Write(string messageWithFormat, params object[] args)
        {
            _logService.Write(messageWithFormat, args);
        }

        /// <summary>
        /// Uses the specified category and message.
        /// </summary>
        /// <param name="category">The category for the log entry.</param>
        /// <param name="messageWithFormat">The message with the formatting tokens.</param>
        /// <param name="args">Formatting arguments.</param>
        public static void Write(string category, string messageWithFormat, params object[] args)
        {
            _logService.Write(category, messageWithFormat, args);
        }

        /// <summary>
        /// The only overload that takes severity, category and format arguments together.
        /// </summary>
        public static void Write(TraceEventType severity, string category, string messageWithFormat, params object[] args)
        {
            _logService.Write(severity, category, messageWithFormat, args);
        }

        /// <summary>
        /// Writes the specified message with the given category as a critical entry
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="messageWithFormat">The message.</param>
        /// <param name="args">Used for string.Format.</param>
        public static void Critical(string category, string messageWithFormat, params object[] args)
        {
            _logService.Critical(category, messageWithFormat, args);
        }

        /// <summary>
        /// Writes the specified message with the given category as an error entry.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="messageWithFormat">The message.</param>
        /// <param name="args">Used for string.Format.</param>
        public static void Error(string category, string messageWithFormat, params object[] args)
        {
            _logService.Error(category, messageWithFormat, args);
        }
        /// <summary>
        /// Writes the specified exception with a user-defined category
        /// </summary>
        /// <param name="category">The user-define category</param>
        /// <param name="ex">The specified exception</param>
        public static void Error(string category, Exception ex)
        {
            _logService.Error(category, ex);
        }

        /// <summary>
        /// Two string arguments bind here rather than to the format overload, so the message is
        /// passed on as given.
        /// </summary>
        public static void Error(string category, string message)
        {
            _logService.Error(category, message);
        }
        /// <summary>
        /// Writes the specified message with the given category as a warning entry
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="messageWithFormat">The message.</param>
        /// <param name="args">Used for string.Format.</param>
        public static void Warning(string category, string messageWithFormat, params object[] args)
        {
            _logService.Warning(category, messageWithFormat, args);
        }

        public static void Verbose(string category, string messageWithFormat, params object[] args)
        {
            _logService.Verbose(category, messageWithFormat, args);
        }
    }
}
