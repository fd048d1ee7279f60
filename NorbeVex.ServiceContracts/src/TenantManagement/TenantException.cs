/*
 * Declares a serializable BaseException subclass for tenant errors as a partial class, so other
 * partial declarations may add members. The part here offers empty, message, message-with-cause
 * and deserialization constructors.
 */
using System;
using System.Runtime.Serialization;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// Summary description for TenantException
    /// </summary>
    [Serializable]
    public partial class TenantException : BaseException
    {

        public TenantException()
        {
        }

        public TenantException(string message, Exception innerException) : base(message, innerException) { }
        public TenantException(string message) : base(message) { }
        protected TenantException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }
    }
}
