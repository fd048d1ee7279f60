/*
 * Exception raised by the global variable lookup code when a provider setting is empty, a provider
 * type cannot be found, or a provider returns null; each constructor passes its arguments
 * unchanged to BaseException.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts.GlobalVariable
{
    public class GlobalVariablesException : BaseException
    {
        public GlobalVariablesException()
            : base()
        {
        }
        public GlobalVariablesException(string message)
            : base(message)
        {
        }
        public GlobalVariablesException(string message, System.Exception exception)
            : base(message, exception)
        {
        }
        /// <summary>
        /// Rebuilds the exception from serialized state by forwarding both arguments to the base
        /// serialization constructor.
        /// </summary>
        public GlobalVariablesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
