namespace NorbeVex.View
{
    using System;
    using NorbeVex.Library.Exceptions;

    /// <summary>
    /// The only constructor takes both a message and an inner exception.
    /// </summary>
    [Serializable]
    public class TypeMismatchException : BaseException
    {
        /// <summary>
        /// Initializes a new instance with a message and an inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The inner exception.</param>

        public TypeMismatchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
