/*
 * Hands out log4net loggers from a name-keyed cache and writes messages to them at a chosen level.
 * GetLogger is the single entry point: under the dictionary lock it looks the name up, asks
 * TryInitialize to create and cache a missing logger, and falls back to a logger for this class if
 * creation fails. Log resolves the logger through GetLogger and then writes only when log4net
 * reports that level as enabled. The cache always starts with a "Default" entry, and Reset empties
 * it back to that entry.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorbeVex.AuthServer.Client.Factories.Logging
{
    /// <summary>
    /// Caches log4net loggers by name, ignoring case. Access to the dictionary is locked, so
    /// concurrent use from the pool-thread logging is serialised.
    /// </summary>
    public static class LogFactory
    {

        private const string DefaultLogger = "Default";
        /// <summary>
        /// Keys compare case-insensitively, so "ServiceTraceLogger" and "servicetracelogger" share
        /// one cached logger.
        /// </summary>
        private static readonly Dictionary<string, ILog> _registeredLoggers;

        static LogFactory()
        {
            _registeredLoggers = new Dictionary<string, ILog>(StringComparer.OrdinalIgnoreCase);
            // The default entry is a logger named after this class, from the type that declares
            // the static constructor.
            _registeredLoggers.Add(DefaultLogger, LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
        }

        private static void Reset()
        {
            lock (_registeredLoggers)
            {
                // Keys are copied into a list first because removing entries while enumerating the
                // dictionary's own key collection would throw.
                foreach (var logger in new List<string>(_registeredLoggers.Keys))
                {
                    _registeredLoggers.Remove(logger);
                }
                // Re-adding the default entry keeps "Default" resolvable after a reset.
                _registeredLoggers.Add(DefaultLogger, LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
            }
        }

        /// <summary>
        /// Returns false only if adding fails.
        /// </summary>
        private static bool TryInitialize(string loggerName)
        {
            // Takes no lock of its own; it is called from inside GetLogger's lock, which guards
            // the check and the Add together.
            if (!_registeredLoggers.ContainsKey(loggerName))
            {
                try
                {
                    _registeredLoggers.Add(loggerName, LogManager.GetLogger(loggerName));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }


        public static ILog GetLogger(string loggerName)
        {
            lock (_registeredLoggers)
            {
                if (!_registeredLoggers.ContainsKey(loggerName))
                {
                    if (!TryInitialize(loggerName))
                    {
                        // A logger that could not be created is not cached, so the next call for
                        // that name tries creation again.
                        return LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                    }

                }
                // Reached only when the name is cached, either from before or just added by
                // TryInitialize.
                return _registeredLoggers[loggerName];
            }
        }




        public static void Log(string logger, string objMessage, LogCategory category = LogCategory.Error, Exception exception = null)
        {
            ILog logger_instance = GetLogger(logger);

            if (logger == null)
            {
                return;
            }

            // Each branch writes only if that level is enabled in the log4net configuration; the
            // exception argument may be null, and a category with no case here writes nothing.
            switch (category)
            {
                case LogCategory.Error:
                    {
                        if (logger_instance.IsErrorEnabled)
                        {
                            logger_instance.Error(objMessage, exception);
                        }

                        break;
                    }

                case LogCategory.Info:
                    {
                        if (logger_instance.IsInfoEnabled)
                        {
                            logger_instance.Info(objMessage, exception);
                        }

                        break;
                    }

                case LogCategory.Warning:
                    {
                        if (logger_instance.IsWarnEnabled)
                        {
                            logger_instance.Warn(objMessage, exception);
                        }

                        break;
                    }

                case LogCategory.Debug:
                    {
                        if (logger_instance.IsDebugEnabled)
                        {
                            logger_instance.Debug(objMessage, exception);
                        }

                        break;
                    }

                case LogCategory.Fatal:
                    {
                        if (logger_instance.IsFatalEnabled)
                        {
                            logger_instance.Fatal(objMessage, exception);
                        }

                        break;
                    }
            }
        }
    }
}
