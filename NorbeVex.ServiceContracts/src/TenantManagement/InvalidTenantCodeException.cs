/*
 * Defines a serializable BaseException subclass for an invalid tenant code, with empty, message,
 * message-with-cause and deserialization constructors.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// Summary description for InvalidTenantCodeException
    /// </summary>
    [Serializable]
    public class InvalidTenantCodeException : BaseException
    {
        /** To create the constructor as defining the exception message **/

        public InvalidTenantCodeException() { }
        /// <summary>
        /// Keeps the original failure attached by handing it to BaseException along with the
        /// message.
        /// </summary>
        public InvalidTenantCodeException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Rebuilds an instance during deserialization; it reads nothing itself.
        /// </summary>
        protected InvalidTenantCodeException(SerializationInfo serializationInfo,
                               StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }

        public InvalidTenantCodeException(string message) : base(message) { }
    }
}
