using System;

namespace NorbeVex.DAL
{
    /// <summary>
    /// This class represents the exception thrown when an extended fields search condition, its
    /// field names, values or sort direction are not valid.
    /// Inherits from 'BaseException' class.
    /// </summary>
    [Serializable]
    public class InvalidSearchConditionException : Library.Exceptions.BaseException
    {
        /// <summary>
        /// Constructor. Accepts a message and an innerException object.
        /// </summary>
        public InvalidSearchConditionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor. Accepts exception message value.
        /// </summary>
        public InvalidSearchConditionException(string message) : base(message)
        {
        }
    }
}
