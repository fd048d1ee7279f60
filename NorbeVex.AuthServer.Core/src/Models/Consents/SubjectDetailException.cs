using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Consents
{
    /// <summary>
    /// Raised when subjects, consents, authentication providers or types can not be read or stored.
    /// </summary>
    [Serializable]
    public class SubjectDetailException : Exception
    {
        public SubjectDetailException() : base()
        {
        }

        public SubjectDetailException(string message) : base(message)
        {
        }

        protected SubjectDetailException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public SubjectDetailException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
