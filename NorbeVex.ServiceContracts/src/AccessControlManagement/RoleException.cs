using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Thrown by the role service.
    /// </summary>
    [Serializable]
    public class RoleException : BaseException
    {
        /// <summary>
        /// Creates the exception with the message.
        /// </summary>
        public RoleException(string message)
            : base(message) { }

        /// <summary>
        /// Creates the exception with the message and the failure it wraps.
        /// </summary>
        public RoleException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
