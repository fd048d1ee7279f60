using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Thrown by the user entity permission service.
    /// </summary>
    [Serializable]
    public class UserEntityPermissionException : BaseException
    {
        /// <summary>
        /// Creates the exception with the message.
        /// </summary>
        public UserEntityPermissionException(string message)
            : base(message) { }

        /// <summary>
        /// Creates the exception with the message and the failure it wraps.
        /// </summary>
        public UserEntityPermissionException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
