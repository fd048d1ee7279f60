using System;
using System.Runtime.Serialization;
using System.Security;

namespace NorbeVex.MultiTenancyEnablement.Models
{
    /// <summary>
    /// Carries user-facing messages from the resource file back to service callers.
    /// </summary>
    [DataContract]
    [Serializable]
    public class DBMigrationException : Exception
    {
        public DBMigrationException()
        {
        }

        public DBMigrationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// This constructor passes info to the base, so a deserialized instance keeps its
        /// message.
        /// </summary>
        [SecuritySafeCritical]
        protected DBMigrationException (SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DBMigrationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
