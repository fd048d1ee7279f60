/*
 * Logs an exception only when the LogExceptions app setting is true, writing it on a background
 * task as an Information entry made of the exception text followed by a stack trace.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.Library;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Extensions
{
    [DebuggerStepThrough()]
    public static class ExceptionLogger
    {
        public static void Log(Exception exception)
        {
            if (AppSettingHelpers.GetValue<bool>("LogExceptions"))
                WriteLog(exception);
        }
        private static void WriteLog(Exception exception)
        {
            Task.Run(() =>
            {
                LogService.Write("The following exception occured : " + exception.ToString() + " \n\n @ " + Environment.StackTrace, TraceEventType.Information);
            });
        }
    }
}
