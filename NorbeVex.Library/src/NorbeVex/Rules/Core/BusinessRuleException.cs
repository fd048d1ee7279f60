using NorbeVex.Library.Exceptions;
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Business Rules Exception Handler
    /// </summary>
    [Serializable]
    public class BusinessRuleException : BaseException
    {
        #region ----------Constructor----------

        /// <summary>
        /// Constructor
        /// </summary>
        public BusinessRuleException() : base() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public BusinessRuleException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public BusinessRuleException(string message, Exception ex)
            : base(message, ex) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected BusinessRuleException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
