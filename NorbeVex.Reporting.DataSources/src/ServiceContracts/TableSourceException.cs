namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    using System;
    using NorbeVex.Library.Exceptions;

    /// <summary>
    /// Exception to represent TableSourceException
    /// </summary>
    [Serializable]
    public class TableSourceException : BaseException
    {
        #region [Constructor]
        /// <summary>
        /// Initializes a new instance of the TableSourceException class.
        /// </summary>
        public TableSourceException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TableSourceException class
        /// with the message.
        /// </summary>
        public TableSourceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TableSourceException class
        /// with the message and exception.
        /// </summary>
        public TableSourceException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TableSourceException class
        /// with the serialization and streaming context.
        /// </summary>
        public TableSourceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
