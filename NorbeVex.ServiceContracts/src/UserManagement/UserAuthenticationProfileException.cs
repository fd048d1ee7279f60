using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// Thrown by the user authentication profile service.
    /// </summary>
    [Serializable]
    public class UserAuthenticationProfileException : BaseException
    {
        /// <summary>
        /// Creates the exception with the message.
        /// </summary>
        public UserAuthenticationProfileException(string message)
            : base(message) { }

        /// <summary>
        /// Creates the exception with the message and the failure it wraps.
        /// </summary>
        public UserAuthenticationProfileException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
