/*
 * Locale-template exception built on BaseException with the usual constructor set. TemplateService
 * wraps locale-template database errors in TemplateException, not this type.
 */
#region Directives

using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

#endregion Directives

namespace NorbeVex.Template.Model
{
    /// <summary>
    /// Exceptions for LocaleTemplate Service
    /// </summary>
    [Serializable]
    public class LocaleTemplateException : BaseException
    {
        /// <summary>
        /// Parameterless constructor, leaving the message to the base class.
        /// </summary>
        public LocaleTemplateException() { }

        public LocaleTemplateException(string message) : base(message) { }

        public LocaleTemplateException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Serialization constructor that lets serialized instances be rebuilt.
        /// </summary>
        protected LocaleTemplateException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            
        }
    }
}
