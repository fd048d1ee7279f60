/*
 * Defines a serializable BaseException subclass for tenant-user association faults, with empty,
 * message, message-with-cause and deserialization constructors.
 */
using System;
using System.Runtime.Serialization;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// Exception that is raised during faults in Tenant User Association service.
    /// </summary>
    [Serializable]
    public class TenantUserAssociationException : BaseException
    {
        public TenantUserAssociationException()
        {
        }

        public TenantUserAssociationException(string message) : base(message) { }
        public TenantUserAssociationException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Unlike the tenant management exceptions, this deserialization constructor is public, so
        /// any code can rebuild an instance from SerializationInfo.
        /// </summary>
        public TenantUserAssociationException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }
    }
}
