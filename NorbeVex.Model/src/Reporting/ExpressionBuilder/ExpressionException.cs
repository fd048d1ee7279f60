#region Namespace

using System;

#endregion Namespace

namespace NorbeVex.Model.Reporting.ExpressionBuilder
{
    /// <summary>
    /// Thrown when an expression cannot be built.
    /// </summary>
    [Serializable]
    public class ExpressionException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the ExpressionException class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ExpressionException(string message)
            : base(message)
        {
        }
    }
}
