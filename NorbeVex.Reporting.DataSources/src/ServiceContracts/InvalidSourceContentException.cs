namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    using System;

    using NorbeVex.Library.Exceptions;

    /// <summary>
    /// Exception When Source Content is null.
    /// </summary>
    public class InvalidSourceContentException : BaseException
    {
        #region [Constructor]
        /// <summary>
        /// Initializes a new instance of the InvalidSourceContentException class.
        /// </summary>
        public InvalidSourceContentException()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the InvalidSourceContentException class
        /// with the message.
        /// </summary>
        public InvalidSourceContentException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the InvalidSourceContentException class
        /// with the message and exception.
        /// </summary>
        public InvalidSourceContentException(string message, Exception ex)
            : base(message, ex)
        { }

        /// <summary>
        /// Initializes a new instance of the InvalidSourceContentException class
        /// with the serialization and streaming context.
        /// </summary>
        public InvalidSourceContentException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
        #endregion
    }
}
