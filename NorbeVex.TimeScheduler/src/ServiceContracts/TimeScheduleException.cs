namespace NorbeVex.TimeScheduler.ServiceContracts
{
    using System;

    /// <summary>
    /// Time Schedule Exception
    /// </summary>
    [Serializable]
    public class TimeScheduleException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the TimeScheduleException class.
        /// </summary>
        public TimeScheduleException()
        {            
        }

        /// <summary>
        /// Initializes a new instance of the TimeScheduleException class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public TimeScheduleException(string message)
            : base(message)
        {            
        }

        /// <summary>
        /// Initializes a new instance of the TimeScheduleException class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception object</param>
        public TimeScheduleException(string message, Exception innerException)
            : base(message, innerException)
        {            
        }
    }
}
