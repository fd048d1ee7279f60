/*
 * Exception type for chart builder errors; each constructor passes its arguments unchanged to
 * BaseException.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ChartBuilder.ServiceContracts
{
    [Serializable]
    public class ChartBuilderException : BaseException
    {
        public ChartBuilderException()
        {
        }

        public ChartBuilderException(string message)
            : base(message)
        {
        }

        public ChartBuilderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// A [Serializable] exception needs this constructor to be rebuilt during deserialization;
        /// without it, deserializing the exception fails.
        /// </summary>
        protected ChartBuilderException(SerializationInfo info, StreamingContext streamingContext)
            : base(info, streamingContext)
        {
        }
    }
}
