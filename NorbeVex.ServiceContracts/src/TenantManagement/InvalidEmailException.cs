using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// Raised for invalid tenant email input and offers the full set of exception constructors,
    /// including serialization.
    /// </summary>
    [Serializable]
    public class InvalidEmailException : BaseException
    {
        ///<summary>
        ///InvalidEmailException
        ///</summary>
        public InvalidEmailException()
        {
        }

        ///<summary>
        ///InvalidEmailException
        ///</summary>
        ///<param name="message"></param>
        ///<param name="innerException"></param>
        public InvalidEmailException(string message, Exception innerException)
            : base(message, innerException) { }

        ///<summary>
        ///InvalidEmailException
        ///</summary>
        ///<param name="message"></param>
        public InvalidEmailException(string message) : base(message) { }

        ///<summary>
        ///InvalidEmailException
        ///</summary>
        ///<param name="serializationInfo"></param>
        ///<param name="streamingContext"></param>
        protected InvalidEmailException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
