/*
 * Declares an exception with no state of its own; each constructor passes its arguments unchanged
 * to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Extensions.Models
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

        /// <summary>
        /// Lets runtime serialization rebuild the exception from stored data; it is protected so
        /// subclasses can chain to it.
        /// </summary>
        protected ClientDetailException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ClientDetailException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
