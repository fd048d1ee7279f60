namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    using System;

    using NorbeVex.Library.Exceptions;

    /// <summary>
    /// Exception to signal SQL infected input
    /// </summary>
    public class InfectedInputException : BaseException
    {
        #region [Constructor]
        /// <summary>
        /// Initializes a new instance of the InfectedInputException class.
        /// </summary>
        public InfectedInputException()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the InfectedInputException class
        /// with the message.
        /// </summary>
        public InfectedInputException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the InfectedInputException class
        /// with the message and exception.
        /// </summary>
        public InfectedInputException(string message, Exception ex)
            : base(message, ex)
        { }

        /// <summary>
        /// Initializes a new instance of the InfectedInputException class
        /// with the serialization and streaming context.
        /// </summary>
        public InfectedInputException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
        #endregion
    }
}
