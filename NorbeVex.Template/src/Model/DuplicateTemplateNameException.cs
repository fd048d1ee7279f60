/*
 * Raised by TemplateService.SaveTemplate when the data layer reports a name clash. It derives from
 * Exception, not from DbException, so SaveTemplate's catch lets it reach the caller unwrapped.
 */
#region Directives

using System;
using System.Runtime.Serialization;

#endregion Directives

namespace NorbeVex.Template.Model
{
    /// <summary>
    /// Exceptions for Duplicate TemplateName
    /// </summary>
    [Serializable]
    public class DuplicateTemplateNameException : Exception
    {
        public DuplicateTemplateNameException()
        {
        }

        public DuplicateTemplateNameException(string message) : base(message)
        {
        }

        public DuplicateTemplateNameException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DuplicateTemplateNameException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {

        }
    }
}
