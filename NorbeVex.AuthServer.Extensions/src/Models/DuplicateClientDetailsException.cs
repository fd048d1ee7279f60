/*
 * Declares a second exception built the same way, with no added state and constructors that
 * forward straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Extensions.Models
{
    [Serializable]
    public class DuplicateClientDetailsException : Exception
    {
        public DuplicateClientDetailsException()
        {
        }

        public DuplicateClientDetailsException(string message)
            : base(message)
        {
        }

        protected DuplicateClientDetailsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DuplicateClientDetailsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
