/*
 * Captures an exception as a serializable record of its type name, message and full text, stamped
 * with local creation time, plus the raw URL of the web request when one is given.
 */
using System;
using System.Web;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// An error written to a rules log: the exception's type, message and stack, and the request
    /// it happened in when there is one.
    /// </summary>
    [Serializable]
    public class AppError : ICloneable
    {
        public AppError(Exception exception)
        {
            // Set even for a null exception, which leaves the exception fields null.
            this.Time = DateTime.Now;
            if (exception != null)
            {
                this.ExceptionType = exception.GetType().FullName;
                this.Message = exception.Message;
                this.Details = exception.ToString();
            }
        }

        public AppError(Exception exception, HttpContext context)
            : this(exception)
        {
            // Only the raw URL is taken; with no context or request Url stays null.
            if (context != null && context.Request != null)
            {
                this.Url = context.Request.RawUrl;
            }
        }

        public string ModuleName { get; set; }

        public string ExceptionType { get; set; }

        public string Message { get; set; }

        public string Details { get; set; }

        public string Url { get; set; }

        public DateTime Time { get; set; }

        object ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            // Example: type System.Exception, message x, Url /a gives "System.Exception: x (/a)".
            return string.IsNullOrEmpty(this.Url)
                ? string.Format("{0}: {1}", this.ExceptionType, this.Message)
                : string.Format("{0}: {1} ({2})", this.ExceptionType, this.Message, this.Url);
        }
    }
}
