/*
 * Exception for invalid functions, offering the usual message and inner-exception constructors.
 */
using System;

namespace NorbeVex.ExpressionBuilder.Inputs
{
    [Serializable]
    public class InvalidFunctionException : Exception
    {
        public InvalidFunctionException()
        { }

        public InvalidFunctionException(string message) : base(message)
        {}

        public InvalidFunctionException(string message,Exception innerException) : base(message,innerException)
        { }

        /// <summary>
        /// Lets the runtime rebuild the exception during deserialization, matching the Serializable
        /// attribute.
        /// </summary>
        protected InvalidFunctionException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}
