using log4net;
using log4net.Core;
using log4net.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace NorbeVex.Core.Logging.Services
{
    /// <summary>
    /// Logger wrapper implementation using Log4Net
    /// Supports creation of loggers based on the log category name
    /// Support for diagnostic contexts, user options / roles and so on
    /// The log message itself can be optionally formatted using the passed object array
    /// </summary>
    public class CelloLogService : NorbeVex.Library.Logging.ICelloLogService
    {
        /// <summary>
        /// The initialized flag is a per-instance field, and it decides whether log4net XML
        /// configuration runs in the constructor.
        /// </summary>
        private readonly bool isInitialized = false;
        private readonly NorbeVex.Library.Logging.IMultiTenantLogContext _logContext;
        const string DefaultCategory = "DefaultLogger";
        /// <summary>
        /// This property key must match the one used by the context provider and by any layout that
        /// reads the severity.
        /// </summary>
        const string priority = "priority";
        /// <summary>
        /// Initializes a new instance of the <see cref="CelloLogService"/> class.
        /// </summary>
        /// <param name="logContext">The log context.</param>
        public CelloLogService(NorbeVex.Library.Logging.IMultiTenantLogContext logContext)
        {

            if (!isInitialized)
            {

                log4net.Config.XmlConfigurator.Configure();
                isInitialized = true;
            }
            this._logContext = logContext;

        }

        /// <summary>
        /// Gets or sets a value indicating whether [Log tenant context].
        /// </summary>
        /// <value><c>true</c> if [Log tenant context]; otherwise, <c>false</c>.</value>
        public bool LogTenantContext { get; set; }

        /// <summary>
        /// Inits the context.
        /// </summary>
        /// <returns></returns>
        private bool InitContext()
        {
            // A failure to gather context is traced and swallowed, so logging still goes ahead
            // with whatever properties were set before the failure.
            try
            {
                _logContext.InitContext();
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);

                return false;
            }
        }

        /// <summary>
        /// Gets the logger for category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        internal ILog GetLoggerForCategory(string category)
        {
            // Null or empty categories fall back to the shared default logger, so every Write
            // overload always has a logger to use.
            if (string.IsNullOrEmpty(category))
            {
                category = DefaultCategory;
            }

            // The cache ignores case, so "Orders" and "orders" share one entry. The logger is
            // first looked up by the name as first passed in.
            if (!_loggers.ContainsKey(category))
            {
                ILog newLogger = LogManager.GetLogger(category);

                // When two threads add the same category at once, TryAdd keeps the first entry and
                // the other thread simply returns the logger it fetched.
                _loggers.TryAdd(category, newLogger);

                return newLogger;
            }

            return _loggers[category];
        }

        /// <summary>
        /// Logs the with severity.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="args">The arguments.</param>
        private static void LogWithSeverity(TraceEventType severity, ILog logger, string message, Exception exception = null, params object[] args)
        {
            // A call with no message and no exception writes nothing at all.
            if (string.IsNullOrEmpty(message) && exception == null)
            {
                return;
            }
            // An exception passed without a message is logged under its own Message text.
            if (exception != null && string.IsNullOrEmpty(message))
                message = exception.Message;

            // The message is formatted only when arguments are given, so braces in plain messages
            // pass through unformatted. With arguments, a malformed format string throws here,
            // outside the try block below.
            if (args != null && args.Length > 0)
            {
                // The invariant culture keeps numbers and dates in the same form whatever the host
                // culture is. For example, 1.5 is written as "1.5" rather than "1,5".
                message = string.Format(CultureInfo.InvariantCulture, message, args);
            }

            // Any failure inside the appender chain is sent to Trace, so a logging fault never
            // reaches the caller.
            try
            {

                //set severity as custom property
                GlobalContext.Properties[priority] = LogicalThreadContext.Properties[priority] = (int)severity;

                switch (severity)
                {
                    case TraceEventType.Critical:
                        if (exception == null)
                            logger.Fatal(message, exception);
                        else
                            logger.Fatal(message);
                        break;
                    case TraceEventType.Error:
                        if (exception == null)
                            logger.Error(message);
                        else
                            logger.Error(message, exception);
                        break;
                    case TraceEventType.Information:
                        if (exception == null)
                            logger.Info(message);
                        else
                            logger.Info(message, exception);
                        break;
                    case TraceEventType.Warning:
                        if (exception == null)
                            logger.Warn(message);
                        else
                            logger.Warn(message, exception);
                        break;
                    // Verbose, and any other TraceEventType value not listed above, is written at
                    // Debug level.
                    default:
                        if (exception == null)
                            logger.Debug(message);
                        else
                            logger.Debug(message, exception);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The resource text is prepended directly to the exception dump, with no separator
                // added.
                Trace.TraceError(Resources.Ex_MessageLogException + ex.ToString());
            }
        }
        /// <summary>
        /// Gets all the registered logger named after getting initalised in the logmanager
        /// </summary>
        /// <returns></returns>
        public List<string> RegisteredLoggerNames()
        {
            // This lists only loggers that log4net has already created in the default repository,
            // and not just those cached by this class.
            var cLoggers = LogManager.GetCurrentLoggers();
            if (cLoggers == null)
                return null;

            // A null inner logger gives a null entry in the list instead of being skipped.
            return cLoggers.Select(x => x.Logger?.Name).ToList();
        }
        /// <summary>
        /// Loggers collections
        /// </summary>
        private static ConcurrentDictionary<string, ILog> _loggers = new ConcurrentDictionary<string, ILog>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Defines the Write Method for standard messages to be sent to a particular log4net category with the given sverity
        /// </summary>
        /// <param name="category"></param>
        /// <param name="message"></param>
        /// <param name="severity"></param>
        /// <returns></returns>
        public void Write(string category, string message, TraceEventType severity)
        {
            // Context properties are refreshed on every call, so each entry carries the current
            // thread and user at the time of writing.
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(severity, logger, message);
        }

        /// <summary>
        /// Defines the Write Method for standard messages to be sent to a log4net default category with the given sverity
        /// </summary>
        /// <param name="message"></param>
        /// <param name="severity"></param>
        /// <returns></returns>
        public void Write(string message, TraceEventType severity)
        {
            // Context is refreshed before logging, the same as in the other overloads.
            InitContext();

            ILog logger = GetLoggerForCategory(DefaultCategory);
            LogWithSeverity(severity, logger, message);

            return;
        }

        /// <summary>
        /// writes message with default information severity to default category
        /// </summary>
        /// <param name="messageWithFormat"></param>
        /// <param name="args"></param>
        public void Write(string messageWithFormat, params object[] args)
        {
            // No severity is given here, so the message is logged as Information to the default
            // category, with formatting arguments.
            InitContext();

            ILog logger = GetLoggerForCategory(DefaultCategory);
            LogWithSeverity(TraceEventType.Information, logger, messageWithFormat, null, args);
        }

        /// <summary>
        /// writes message with default information severity to given category
        /// </summary>
        /// <param name="messageWithFormat"></param>
        /// <param name="args"></param>
        public void Write(string category, string messageWithFormat, params object[] args)
        {
            // The message is logged as Information to the named category, with formatting
            // arguments.
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(TraceEventType.Information, logger, messageWithFormat, null, args);
        }

        /// <summary>
        /// writes message with given severity to given category
        /// </summary>
        /// <param name="category"></param>
        /// <param name="messageWithFormat"></param>
        /// <param name="args"></param>
        public void Write(TraceEventType severity, string category, string messageWithFormat, params object[] args)
        {
            // The caller picks the severity, and the message is formatted with the given
            // arguments.
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(severity, logger, messageWithFormat, null, args);
        }

        /// <summary>
        /// Critical events get logged with given message
        /// </summary>
        /// <param name="category"></param>
        /// <param name="messageWithFormat"></param>
        /// <param name="args"></param>
        public void Critical(string category, string messageWithFormat, params object[] args)
        {
            // The message is logged at Critical severity, with no exception attached.
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(TraceEventType.Critical, logger, messageWithFormat, null, args);
        }

        /// <summary>
        /// Errors events events get logged with given message
        /// </summary>
        /// <param name="category"></param>
        /// <param name="messageWithFormat"></param>
        /// <param name="args"></param>
        public void Error(string category, string messageWithFormat, params object[] args)
        {
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(TraceEventType.Error, logger, messageWithFormat, null, args);
        }

        /// <summary>
        /// Errors events events get logged with given exception
        /// </summary>
        /// <param name="category"></param>
        /// <param name="ex"></param>
        public void Error(string category, Exception ex)
        {
            // No message is passed, so the exception's own Message becomes the log text.
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(TraceEventType.Error, logger, null, ex);
        }

        /// <summary>
        /// Warning events get logged with given message
        /// </summary>
        /// <param name="category"></param>
        /// <param name="messageWithFormat"></param>
        /// <param name="args"></param>
        public void Warning(string category, string messageWithFormat, params object[] args)
        {
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(TraceEventType.Warning, logger, messageWithFormat, null, args);
        }

        /// <summary>
        /// Verbose events get logged with given message
        /// </summary>
        /// <param name="category"></param>
        /// <param name="messageWithFormat"></param>
        /// <param name="args"></param>
        public void Verbose(string category, string messageWithFormat, params object[] args)
        {
            // Verbose messages are passed on as Information and are not sent at Debug level.
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(TraceEventType.Information, logger, messageWithFormat, null, args);
        }

        /// <summary>
        /// Writes a message
        /// </summary>
        /// <param name="category"></param>
        /// <param name="message"></param>
        public void Write(string category, string message)
        {
            // No formatting arguments are passed here, so braces in the message are written as
            // they are.
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(TraceEventType.Information, logger, message);
        }

        /// <summary>
        /// Writes a message
        /// </summary>
        /// <param name="message"></param>
        public void Write(string message)
        {
            InitContext();

            ILog logger = GetLoggerForCategory(DefaultCategory);
            LogWithSeverity(TraceEventType.Information, logger, message);
        }

        /// <summary>
        /// Logs an error message
        /// </summary>
        /// <param name="category"></param>
        /// <param name="message"></param>
        public void Error(string category, string message)
        {
            // This writes at Error level, with no formatting and no exception.
            InitContext();

            ILog logger = GetLoggerForCategory(category);
            LogWithSeverity(TraceEventType.Error, logger, message);
        }
    }
}
