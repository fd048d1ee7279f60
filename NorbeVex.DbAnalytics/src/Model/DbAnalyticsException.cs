/*
 * Adds an analytics-specific exception type on top of the library's BaseException. Each of the
 * four constructors passes its arguments straight to the base, including the protected
 * serialization constructor used when an instance is deserialized.
 */
using NorbeVex.Library.Exceptions;
using System;
using System.Runtime.Serialization;

namespace NorbeVex.DbAnalytics.Model
{
    public class DbAnalyticsException : BaseException
    {
        public DbAnalyticsException()
            : base()
        {
        }

        public DbAnalyticsException(string message)
            : base(message)
        {
        }

        public DbAnalyticsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DbAnalyticsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
