/*
 * Wrapper for template data failures: TemplateService catches each DbException from a DAL call and
 * rethrows it as this type, keeping the original as inner exception.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.Template.Model
{
    /// <summary>
    /// Represents Template related exceptions
    /// </summary>
    [Serializable]
    public class TemplateException : BaseException
    {
        public TemplateException()
        {
        }

        public TemplateException(string message) : base(message)
        {
        }

        public TemplateException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that lets serialized instances be rebuilt.
        /// </summary>
        protected TemplateException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {

        }

    }
}
