/*
 * Logs exceptions through LogService.Error under a policy name, with optional caller-supplied
 * hooks around each call. Every HandleException overload runs the same steps in order: the
 * pre-handle hook, then one log entry (formatted text if a formatter is set, else the exception
 * itself), then the post-handle hook. The overloads differ only in the policy they log under and
 * in the parameter type. GetTraceEventType lists the names of the TraceEventType enum.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.Diagnostics.ExceptionHandling.Services
{
    public class CelloExceptionHandlingService : NorbeVex.Library.Exceptions.ICelloExceptionService
    {
        /// <summary>
        /// Policy used by the overload that takes no policy name.
        /// </summary>
        private readonly string DefaultPolicy = "General";

        public CelloExceptionHandlingService()
        {
            // All three hooks start unset; each handler checks for null and skips any that is
            // unset.
            ExceptionFormatter = null;
            PreHandleException = null;
            PostHandleException = null;
        }

        /// <summary>
        /// When set, the string it returns is logged in place of the exception object.
        /// </summary>
        public Func<Exception, string> ExceptionFormatter { get; set; }

        public Action<Exception> PreHandleException { get; set; }

        public Action<Exception> PostHandleException { get; set; }

        /// <summary>
        /// Returns true whatever happens. If a hook or the formatter throws, the later steps do not
        /// run and that exception reaches the caller.
        /// </summary>
        public bool HandleException(Exception exception)
        {
            if (PreHandleException != null) { PreHandleException(exception); }

            if (ExceptionFormatter != null)
            {
                LogService.Error(DefaultPolicy, ExceptionFormatter(exception));
            }
            else
            {
                NorbeVex.Library.LogService.Error(DefaultPolicy, exception);
            }

            if (PostHandleException != null) { PostHandleException(exception); }

            return true;
        }

        public bool HandleException(Exception exception, string policyName)
        {
            if (PreHandleException != null) { PreHandleException(exception); }

            if (ExceptionFormatter != null)
            {
                NorbeVex.Library.LogService.Error(policyName, ExceptionFormatter(exception));
            }
            else
            {
                NorbeVex.Library.LogService.Error(policyName, exception);
            }

            if (PostHandleException != null) { PostHandleException(exception); }

            return true;
        }

        /// <summary>
        /// Chosen over the Exception overload when the argument's static type is BaseException; it
        /// runs the same steps.
        /// </summary>
        public bool HandleException(BaseException exception, string policyName)
        {
            if (PreHandleException != null) { PreHandleException(exception); }

            if (ExceptionFormatter != null)
            {
                NorbeVex.Library.LogService.Error(policyName, ExceptionFormatter(exception));
            }
            else
            {
                NorbeVex.Library.LogService.Error(policyName, exception);
            }

            if (PostHandleException != null) { PostHandleException(exception); }

            return true;
        }

        /// <summary>
        /// No exception catalogue is kept; as the other services, this returns null.
        /// </summary>
        public Dictionary<Type, ExceptionDetails[]> GetExceptions(string policyName)
        {
            return null;
        }

        public List<string> GetTraceEventType()
        {
            // Enum.GetNames returns the names ordered by their underlying values.
            return Enum.GetNames(typeof(TraceEventType)).ToList();
        }
    }
}
