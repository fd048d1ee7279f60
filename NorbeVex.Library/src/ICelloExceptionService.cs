using System.Collections.Generic;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.Library
{
    /// <summary>
    /// Exception Service interface
    /// </summary>
    public interface ICelloExceptionService
    {
        /// <summary>
        /// Handles the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        bool HandleException(System.Exception exception);

        /// <summary>
        /// Handles the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="policyName">Name of the policy.</param>
        /// <returns></returns>
        bool HandleException(System.Exception exception, string policyName);

        /// <summary>
        /// Handles the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="policyName">Name of the policy.</param>
        /// <returns></returns>
        bool HandleException(BaseException exception, string policyName);

        /// <summary>
        /// Gets the exceptions.
        /// </summary>
        /// <param name="policyName">Name of the policy.</param>
        /// <returns></returns>
        Dictionary<System.Type, ExceptionDetails[]> GetExceptions(string policyName);

        /// <summary>
        /// Gets the trace event type.
        /// </summary>
        /// <returns></returns>
        List<string> GetTraceEventType();
    }
}
