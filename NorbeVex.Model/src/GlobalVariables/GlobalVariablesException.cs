#region Namespace

using System;
using NorbeVex.Library.Exceptions;

#endregion Namespace

namespace NorbeVex.Model.GlobalVariables
{
    /// <summary>
    /// Thrown when a global variable cannot be resolved or has no value.
    /// </summary>
    [Serializable]
    public class GlobalVariablesException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the GlobalVariablesException class.
        /// </summary>
        /// <param name="message">The message.</param>
        public GlobalVariablesException(string message)
            : base(message)
        {
        }
    }
}
