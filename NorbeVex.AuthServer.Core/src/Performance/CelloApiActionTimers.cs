/*
 * Web API action filter that times actions. A stopwatch is kept in the request properties between
 * the executing and executed hooks, and the URL, method, status and elapsed milliseconds are then
 * logged on a background task. It runs only when EnablePerformanceTimer is true and skips actions
 * or controllers marked NonPerformanceCritical.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using System;
using System.Globalization;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.Performance
{
    [DebuggerStepThrough]
    public class CelloApiActionTimers : ActionFilterAttribute
    {
        /// <summary>
        /// Request-property key that carries the stopwatch from OnActionExecuting to
        /// OnActionExecuted.
        /// </summary>
        const string Key = "__action_timer__";

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // Both hooks read the setting on every call, so turning it on or off takes effect
            // without a restart.
            if (!AppSettingHelpers.GetValue<bool>("EnablePerformanceTimer"))
                return;

            if (SkipLogging(actionContext))
                return;

            Stopwatch stopWatch = new Stopwatch();
            actionContext.Request.Properties[Key] = stopWatch;
            stopWatch.Start();
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (!AppSettingHelpers.GetValue<bool>("EnablePerformanceTimer"))
                return;

            // A missing key means timing never started for this request, because the setting was
            // off or the action was skipped.
            if (!actionExecutedContext.Request.Properties.ContainsKey(Key)) return;

            var stopWatch = actionExecutedContext.Request.Properties[Key] as Stopwatch;
            if (stopWatch != null)
            {
                stopWatch.Stop();

                String response = null;

                var action     = actionExecutedContext.ActionContext.ActionDescriptor.ActionName;
                var url        = actionExecutedContext.Request.RequestUri.ToString();
                var method     = actionExecutedContext.Request.Method.Method;

                // Response can be null, for example when the action threw, and the status is then
                // logged as empty.
                if (actionExecutedContext.Response != null)
                    response = actionExecutedContext.Response.StatusCode.ToString();

                // The values are captured and the stopwatch stopped before the task runs, so the
                // background log reads fixed data rather than the live request.
                Task.Run(() =>
                {
                    LogService.Write("AuthServerPerformance",
                        string.Format(CultureInfo.InvariantCulture, "Request URI: {0} \t Request method : {1} \t Response status : {2} \t Time Elapsed: {3} in ms", url, method, response,
                        stopWatch.ElapsedMilliseconds), TraceEventType.Information);
                });
            }
        }

        static bool SkipLogging(HttpActionContext actionContext)
        {
            return actionContext.ActionDescriptor.GetCustomAttributes<NonPerformanceCriticalAttribute>().Any()
                   || actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<NonPerformanceCriticalAttribute>().Any();
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true)]
    public class NonPerformanceCriticalAttribute : Attribute
    { }
}
