namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    using System;
    using NorbeVex.Library.Exceptions;

    /// <summary>
    /// Exception to represent DataSourceException. 
    /// </summary>
    [Serializable]
    public class DataSourceException : BaseException
    {
        #region [Constructor]
        /// <summary>
        /// Initializes a new instance of the DataSourceException class.
        /// </summary>
        public DataSourceException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataSourceException class
        /// with the message.
        /// </summary>
        public DataSourceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataSourceException class
        /// with the message and exception.
        /// </summary>
        public DataSourceException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataSourceException class
        /// with the serialization and streaming context.
        /// </summary>
        public DataSourceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
