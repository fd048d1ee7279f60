using System;
using System.Runtime.Serialization;

namespace NorbeVex.Library.Exceptions
{
    /// <summary>
    /// The base of the application's exceptions; its details carry the code, origin, source and
    /// severity that exception handling and logging read.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        public BaseException()
        {
        }

        public BaseException(string message)
            : base(message)
        {
        }

        public BaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets or sets the details of the exception.
        /// </summary>
        public ExceptionDetails ExceptionDetails { get; set; }
    }
}
