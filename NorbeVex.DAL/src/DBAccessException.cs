using System;

namespace NorbeVex.DAL
{
    /// <summary>
    /// This class represents DBAccess exception.
    /// Inherits from 'BaseException' class.
    /// </summary>
    [Serializable]
    public class DBAccessException : Library.Exceptions.BaseException
    {
        /// <summary>
        /// Constructor. Accepts a message and an innerException object.
        /// </summary>
        /// <param name="message">Exception message value.</param>
        /// <param name="innerException">An Exception object.</param>
        public DBAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor. Accepts exception message value.
        /// </summary>
        /// <param name="message">A string value.</param>
        public DBAccessException(string message) : base(message)
        {
        }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public DBAccessException()
        {
        }
    }
}
