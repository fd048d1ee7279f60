/*
 * Exception type for event template failures, offering the usual constructor set on top of
 * BaseException.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.EventScheduler.Model
{
    [Serializable]
    public class EventTemplateException : BaseException
    {
        public EventTemplateException(string message, Exception innerException) : base(message, innerException) { }
        public EventTemplateException(string message) : base(message) {}
        public EventTemplateException() : base() { }
        /// <summary>
        /// Runtime serialization calls this constructor to rebuild the exception from stored data,
        /// so it passes both arguments straight to the base.
        /// </summary>
        protected EventTemplateException(SerializationInfo serializationInfo, StreamingContext context)  : base(serializationInfo, context) {}
       
    }
}
