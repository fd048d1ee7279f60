using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Thrown by the privilege, entity privilege and feature services.
    /// </summary>
    [Serializable]
    public class PrivilegeException : BaseException
    {
        /// <summary>
        /// Creates the exception with the message.
        /// </summary>
        public PrivilegeException(string message)
            : base(message) { }

        /// <summary>
        /// Creates the exception with the message and the failure it wraps.
        /// </summary>
        public PrivilegeException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
