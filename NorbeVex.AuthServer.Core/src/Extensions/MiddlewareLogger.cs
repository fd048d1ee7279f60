/*
 * Routes OWIN middleware logging to the library log service under the AuthServer source, mapping
 * Critical, Error and Warning to their own log methods and every other level to Verbose. Writes
 * run on background tasks so the middleware does not wait for them, and every call returns true.
 */
using NorbeVex.Library;
using Microsoft.Owin.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Extensions
{
    public class MiddlewareLogger : ILogger
    {
        /// <summary>
        /// Levels are logged through the exception, so the text comes from exception.ToString();
        /// verbose entries without an exception take their text from the formatter and state.
        /// </summary>
        public bool WriteCore(TraceEventType eventType, int eventId, object state, Exception exception, Func<object, Exception, string> formatter)
        {
            switch (eventType)
            {
                case TraceEventType.Critical:
                    Task.Run(() => LogService.Critical("AuthServer", exception.ToString(), exception));
                    break;
                case TraceEventType.Error:
                    Task.Run(() => LogService.Error("AuthServer", exception.ToString(), exception));
                    break;
                case TraceEventType.Warning:
                    Task.Run(() => LogService.Warning("AuthServer", exception.ToString(), exception));
                    break;
                case TraceEventType.Information:
                case TraceEventType.Verbose:
                case TraceEventType.Start:
                case TraceEventType.Stop:
                case TraceEventType.Suspend:
                case TraceEventType.Resume:
                case TraceEventType.Transfer:
                default:
                    // Text is picked in order: exception text, then formatter output, then
                    // state.ToString(); a Verbose call with no exception but with a formatter logs
                    // the formatter's string.
                    Task.Run(() => LogService.Verbose("AuthServer", exception?.ToString() ?? formatter?.Invoke(state, exception) ?? state?.ToString(), exception));
                    break;
            }
            return true;
        }
    }
}
