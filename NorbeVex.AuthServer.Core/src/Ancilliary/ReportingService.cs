using System.IdentityModel.Tokens;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    using System.Diagnostics;
    using System.Net.Http;

    using NorbeVex.Library;

    public static class ReportingService
    {
        /// <summary>
        /// This call is fire and forget. Hence, using void return type instead of Task.
        /// </summary>
        /// <param name="message"></param>
        public static void Report(string message)
        {
            // The setting is read on every call. Nothing is logged unless it is true.
            if (AppSettingHelpers.GetValue<bool>("LogExceptions"))
            {
                // The task is never awaited, so the caller does not wait for the write and does
                // not see a failure inside it.
                Task.Run(() => LogService.Write(message, System.Diagnostics.TraceEventType.Information));
            }
        }

    }
}
