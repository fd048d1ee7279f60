namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    using System;
    using NorbeVex.Library.Exceptions;

    /// <summary>
    /// Exception to represent DuplicateDataSourceNameException
    /// </summary>
    [Serializable]
    public class DuplicateDataSourceNameException : BaseException
    {
        #region [Constructor]
        /// <summary>
        /// Initializes a new instance of the DuplicateDataSourceNameException class.
        /// </summary>
        public DuplicateDataSourceNameException()
            : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the DuplicateDataSourceNameException class
        /// with the message.
        /// </summary>
        public DuplicateDataSourceNameException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DuplicateDataSourceNameException class
        /// with the message and inner exception.
        /// </summary>
        public DuplicateDataSourceNameException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DuplicateDataSourceNameException class
        /// with the serialization and streaming context.
        /// </summary>
        public DuplicateDataSourceNameException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
