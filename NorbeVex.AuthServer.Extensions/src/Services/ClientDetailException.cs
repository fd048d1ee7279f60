/*
 * Exception raised by AuthServerClientService when a client is not found, has no usable redirect
 * URI, or no multi-access client matches. It carries a message, an optional inner exception, and
 * serialization support.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Extensions.Services
{
    [Serializable]
    public class ClientDetailException : Exception
    {
        public ClientDetailException()
        {
        }

        public ClientDetailException(string message)
            : base(message)
        {
        }

        public ClientDetailException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ClientDetailException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
