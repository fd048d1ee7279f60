/*
 * An exception type with no state of its own; its four constructors only hand message, inner
 * exception or serialization data on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Clients
{
    [Serializable]
    public class ClientDetailException : Exception
    {
        public ClientDetailException() : base()
        {
        }

        public ClientDetailException(string message) : base(message)
        {
        }

        protected ClientDetailException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Keeps the causing exception reachable through InnerException.
        /// </summary>
        public ClientDetailException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
