/*
 * An exception type carrying no state of its own; every constructor forwards its arguments
 * unchanged to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Authorization
{
    [Serializable]
    public class AuthorizationCodeException : Exception
    {
        public AuthorizationCodeException() : base()
        {

        }

        public AuthorizationCodeException(string message) : base(message)
        {

        }

        /// <summary>
        /// Used during deserialization to restore the base Exception's stored data.
        /// </summary>
        protected AuthorizationCodeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        public AuthorizationCodeException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
