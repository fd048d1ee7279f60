/*
 * Defines a serializable BaseException subclass that callers can throw when a tenant name is
 * duplicated. Besides empty, message and message-with-cause constructors, it has a protected
 * constructor that restores an instance from SerializationInfo, the path the runtime's formatter
 * takes when deserializing it.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// Without this attribute the formatter would reject instances of this type, and the
    /// deserialization constructor would never be used.
    /// </summary>
    [Serializable]
    public class DuplicateTenantNameException : BaseException
    {
        ///<summary>
        ///DuplicateTenantNameException
        ///</summary>
        public DuplicateTenantNameException() { }

        ///<summary>
        ///DuplicateTenantNameException
        ///</summary>
        ///<param name="serializationInfo"></param>
        ///<param name="streamingContext"></param>
        protected DuplicateTenantNameException(SerializationInfo serializationInfo,
               StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }

        ///<summary>
        ///DuplicateTenantNameException
        ///</summary>
        ///<param name="message"></param>
        public DuplicateTenantNameException(string message) : base(message) { }

        ///<summary>
        ///DuplicateTenantNameException
        ///</summary>
        ///<param name="message"></param>
        ///<param name="innerException"></param>
        public DuplicateTenantNameException(string message, Exception innerException) : base(message, innerException) { }
    }
}
