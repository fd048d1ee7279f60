/*
 * An exception type with no fields of its own, so only its type sets it apart; each constructor
 * forwards to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Clients
{
    [Serializable]
    public class DuplicateClientDetailsException : Exception
    {
        public DuplicateClientDetailsException() : base()
        {

        }

        public DuplicateClientDetailsException(string message) : base(message)
        {

        }

        /// <summary>
        /// Lets a serialized instance be rebuilt, as the [Serializable] attribute expects.
        /// </summary>
        protected DuplicateClientDetailsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        public DuplicateClientDetailsException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
