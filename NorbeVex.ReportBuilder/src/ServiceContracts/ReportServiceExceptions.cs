using NorbeVex.Library.Exceptions;
using System;
using System.Runtime.Serialization;

namespace NorbeVex.ReportBuilder.ServiceContracts
{
    /// <summary>
    /// DuplicateReportNameException while adding a report or updating a report
    /// </summary>
    [Serializable]
    public class DuplicateReportNameException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the DuplicateReportNameException class
        /// </summary>
        public DuplicateReportNameException()
            : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the DuplicateReportNameException class
        /// </summary>
        /// <param name="message">Exception message</param>
        public DuplicateReportNameException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the DuplicateReportNameException class
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        public DuplicateReportNameException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the DuplicateReportNameException class
        /// </summary>
        /// <param name="info">SerializationInfo object</param>
        /// <param name="context">StreamingContext object</param>
        public DuplicateReportNameException(SerializationInfo info, StreamingContext context)
            :
                base(info, context)
        {

        }
    }

    /// <summary>
    /// Report Builder module exceptions. 
    /// </summary>
    [Serializable]
    public class ReportBuilderException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the ReportBuilderException class
        /// </summary>
        public ReportBuilderException()
            : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the ReportBuilderException class
        /// </summary>
        /// <param name="message">Exception message</param>
        public ReportBuilderException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the ReportBuilderException class
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception object</param>
        public ReportBuilderException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the ReportBuilderException class by serializing
        /// with another instance of the exception class
        /// </summary>
        /// <param name="info">SerializationInfo object</param>
        /// <param name="context">StreamingContext object</param>
        public ReportBuilderException(SerializationInfo info, StreamingContext context)
            :
                base(info, context)
        {

        }
    }
}
