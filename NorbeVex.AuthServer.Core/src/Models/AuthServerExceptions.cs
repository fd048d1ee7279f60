using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models
{
    /// <summary>
    /// Raised when scopes of a consent can not be stored or read.
    /// </summary>
    [Serializable]
    public class ScopesException : Exception
    {
        public ScopesException() : base()
        {
        }

        public ScopesException(string message) : base(message)
        {
        }

        protected ScopesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ScopesException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Raised when the scopes the server offers can not be read.
    /// </summary>
    [Serializable]
    public class ScopeException : Exception
    {
        public ScopeException() : base()
        {
        }

        public ScopeException(string message) : base(message)
        {
        }

        protected ScopeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ScopeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Raised when a directory (LDAP) lookup lacks its input or connection details, or fails.
    /// </summary>
    [Serializable]
    public class LDAPException : Exception
    {
        public LDAPException() : base()
        {
        }

        public LDAPException(string message) : base(message)
        {
        }

        protected LDAPException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public LDAPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Raised when federation metadata can not be read, or its signing certificates are expired or not yet valid.
    /// </summary>
    [Serializable]
    public class FedMetadataException : Exception
    {
        public FedMetadataException() : base()
        {
        }

        public FedMetadataException(string message) : base(message)
        {
        }

        protected FedMetadataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public FedMetadataException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
