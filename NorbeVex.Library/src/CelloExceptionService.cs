using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using NorbeVex.Library.Configuration;
using NorbeVex.Library.Exceptions;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
namespace NorbeVex.Library
{
    /// <summary>
    /// Exception Service
    /// </summary>
    public class CelloExceptionService : ICelloExceptionService
    {
        /// <summary>
        /// Exception  Settings 
        /// </summary>
         private ExceptionHandlingSettings settings = (ExceptionHandlingSettings)(ConfigurationManager.GetSection("exceptionHandling"));

        /// <summary>
        /// Default Exception Policy
        /// </summary>
         const string _defaultPolicy = "GlobalExceptionLogger";

        /// <summary>
        /// Handles the specified exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public bool HandleException(System.Exception exception)
        {
            return HandleException(exception, _defaultPolicy);
        }

        /// <summary>
        /// Handles the specified exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="policyName">Name of the policy.</param>
        public bool HandleException(System.Exception exception, string policyName)
        {
            // A null or empty policy name falls back to "GlobalExceptionLogger", so callers can
            // pass no policy and still get handled.
            if (string.IsNullOrEmpty(policyName))
                policyName = _defaultPolicy;

            try
            {
                // The returned value is the policy's rethrow recommendation, passed through
                // unchanged.
                return ExceptionPolicy.HandleException(exception, policyName);
            }
            catch (System.Exception e)
            {
                // Any failure inside the policy call, such as an unknown policy name, is written
                // to Trace and reported as false, so this method does not throw from the policy
                // call.
                Trace.WriteLine(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Handles the specified exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="policyName">Name of the policy.</param>
        public bool HandleException(BaseException exception,string policyName)
        {
            // The severity lookup runs only when no policy name is given, the severity
            // configuration exists and the exception has details. Otherwise the given name, or the
            // default, is used.
            if (string.IsNullOrEmpty(policyName) &&settings.ExceptionSeverity != null && exception.ExceptionDetails!=null)
            {
                ExceptionSeverityData exceptionSeverity;
                // The lookup key is the severity value's name from ToString, so configured entries
                // must match that spelling.
                exceptionSeverity= settings.ExceptionSeverity.Get(exception.ExceptionDetails.Severity.ToString());               
                   policyName = exceptionSeverity.PolicyName;
            }
            // The cast selects the System.Exception overload, which still swaps a null or empty
            // name for the default.
            return HandleException((System.Exception)exception, policyName);
        }

        /// <summary>
        /// Gets the exceptions.
        /// </summary>
        /// <param name="policyName">Name of the policy.</param>
        /// <returns></returns>
        public Dictionary<System.Type, ExceptionDetails[]> GetExceptions(string policyName)
        {
            return null;
        }

        /// <summary>
        /// Gets the trace event type.
        /// </summary>
        /// <returns></returns>
        public List<string> GetTraceEventType()
        {
            List<string> TraceEventTypes = new List<string>();
            // There is one entry per TraceEventType name, in the order Enum.GetNames returns.
            foreach (string type in System.Enum.GetNames(typeof(TraceEventType)))
            {
                TraceEventTypes.Add(type);
            }
            return TraceEventTypes;
        }
    }
}
