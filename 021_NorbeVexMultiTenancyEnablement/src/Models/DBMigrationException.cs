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
        /// This constructor does not pass info to the base, so a deserialized instance loses its
        /// message.
        /// </summary>
        [SecuritySafeCritical]
        protected DBMigrationException (SerializationInfo info, StreamingContext context)
        {
        }

        public DBMigrationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
