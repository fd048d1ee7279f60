using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.View
{
    /// <summary>
    /// Raised when a requested field is missing. The message and innerException overload forwards
    /// both to BaseException, so a lower-level error that caused the lookup to fail can travel with
    /// this one.
    /// </summary>
    [Serializable()]
    public class FieldNotFoundException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldNotFoundException"/> class.
        /// </summary>
        public FieldNotFoundException()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public FieldNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public FieldNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
