using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Exceptions;
using NorbeVex.Model;

namespace NorbeVex.Reporting.DataSources.Services
{
    /// <summary>
    /// Exception to represent TextSourceException
    /// </summary>
    [Serializable]
    public class TextSourceException : BaseException
    {
        #region [Constructor]
        /// <summary>
        /// Initializes a new instance of the TextSourceException class.
        /// </summary>
        public TextSourceException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TextSourceException class
        /// with the message.
        /// </summary>
        public TextSourceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TextSourceException class
        /// with the message and exception.
        /// </summary>
        public TextSourceException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TextSourceException class
        /// with the serialization and streaming context.
        /// </summary>
        public TextSourceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
