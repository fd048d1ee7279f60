using System;
using NorbeVex.Library.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using System.Configuration;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorbeVex.Library.Exceptions
{
    /// <summary>
    /// Provides an API to access the Microsoft SEL exception handling block mechanism.
    /// </summary>
    public class EnterpriseLibraryExceptionService : ICelloExceptionService
    {
        #region Private

        /// <summary>
        /// Instance of ExceptionHandlingSettings class
        /// </summary>
        static ExceptionHandlingSettings settings =
            (ExceptionHandlingSettings)ConfigurationManager.GetSection("exceptionHandling");

        /// <summary>
        /// Used whenever no policy name is given, so a policy with this name must exist in the
        /// exceptionHandling configuration section.
        /// </summary>
        private const string _defaultPolicy = "GlobalExceptionLogger";
        #endregion

        #region Public

        public Action<Exception> PreHandleException { get; set; }

        public Action<Exception> PostHandleException { get; set; }

        public Func<Exception, string> ExceptionFormatter { get; set; }

        /// <summary>
        /// Handles the exception, using the default policy
        /// </summary>
        /// <param name="exception">Represents errors that occur during application execution.</param>
        /// <returns>True, if handled successfully</returns>
        public bool HandleException(System.Exception exception)
        {
            return HandleException(exception, null);
        }

        /// <summary>
        /// Handles the specified exception.
        /// </summary>
        /// <param name="exception">The Exception exception.</param>
        /// <param name="policyName">The policy name.</param>
        /// <returns>True, if logged successfully</returns>
        public bool HandleException(Exception exception, string policyName)
        {
            // Null and empty are treated alike and both fall back to the default policy.
            if (string.IsNullOrEmpty(policyName))
                policyName = _defaultPolicy;
            try
            {
                // The block's return value says whether the policy wants the caller to rethrow,
                // and it is passed back unchanged.
                return ExceptionPolicy.HandleException(exception, policyName);
            }
            catch (Exception e)
            {
                // Any failure inside the policy, such as an unknown policy name, is written to
                // trace and reported as false instead of being thrown.
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Handles the specified exception.
        /// </summary>
        /// <param name="exception">The base exception.</param>
        /// <param name="policyName">The policy name.</param>
        /// <returns>True, if logged successfully</returns>
        public bool HandleException(BaseException exception, string policyName)
        {
            // Severity mapping applies only when the caller gives no policy and both the severity
            // section and the exception details are present; otherwise the name passes through and
            // may fall to the default.
            if (string.IsNullOrEmpty(policyName) && settings.ExceptionSeverity != null
                && exception.ExceptionDetails != null)
            {
                // The severity enum's name is the lookup key, so each configured severity entry
                // must be named exactly as the enum member.
                ExceptionSeverityData severity = settings.ExceptionSeverity.Get(exception.ExceptionDetails.Severity.ToString());
                policyName = severity.PolicyName;
            }
            // The cast selects the Exception overload; without it this call would resolve back to
            // this method and recurse.
            return HandleException((Exception)exception, policyName);
        }

        /// <summary>
        /// Gets the exception dictionary.
        /// </summary>
        /// <returns>Dictionary of Exception details</returns>
        public Dictionary<Type, ExceptionDetails[]> GetExceptions(string policyName)
        {
            return null;
        }

        /// <summary>
        /// Gets the trace event types.
        /// </summary>
        /// <returns>List of Trace event type</returns>
        public List<string> GetTraceEventType()
        {
            List<string> traceEventType = new List<string>();
            // Names are in the enum's declared order, so the list order follows TraceEventType.
            Array arrayTraceEventType = Enum.GetNames(typeof(TraceEventType));
            foreach (string eventType in arrayTraceEventType)
            {
                traceEventType.Add(eventType);
            }

            return traceEventType;
        }

        #endregion
    }
}
