using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using Microsoft.Practices.EnterpriseLibrary.Logging.ExtraInformation;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.Library
{
    /// <summary>
    /// To process exception
    /// </summary>
    public class ExceptionTextFormatter : TextExceptionFormatter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionTextFormatter"/> class.
        /// </summary>
        /// <param name="writer">The <see cref="TextWriter"/> to write the formatted exception
        /// information to.</param>
        /// <param name="exception">The <see cref="Exception"/> that must be formatted.</param>
        public ExceptionTextFormatter(TextWriter writer, Exception exception)
            : base(writer, exception)
        {
        }

        /// <summary>
        /// Adds the description of the exception to what is formatted.
        /// </summary>
        protected override void WriteDescription()
        {
            // The cast throws InvalidCastException when the formatted exception is not a
            // BaseException, so this formatter may only be configured for such exceptions.
            BaseException baseException = (BaseException)this.Exception;

            StringBuilder message = new StringBuilder();
            // No newline follows this sentence, so "User -" continues on the same line.
            message.Append(string.Format(CultureInfo.InvariantCulture, "An exception of type {0} occurred and was caught.", this.Exception.GetType().FullName));

            string user = string.Empty;

            // On an anonymous or unset principal the user field is written as empty.
            if (System.Threading.Thread.CurrentPrincipal != null && System.Threading.Thread.CurrentPrincipal.Identity != null)
                user = System.Threading.Thread.CurrentPrincipal.Identity.Name;

            message.Append(string.Format(CultureInfo.InvariantCulture, "User - {0}" + Environment.NewLine, user));

            // The code, origin, source and severity lines appear only when details were attached
            // to the exception.
            if (baseException.ExceptionDetails != null)
            {
                message.Append(string.Format(CultureInfo.InvariantCulture, "Code - {0}" + Environment.NewLine, baseException.ExceptionDetails.ExceptionCode));
                message.Append(string.Format(CultureInfo.InvariantCulture, "Origin - {0}" + Environment.NewLine, baseException.ExceptionDetails.Origin));
                message.Append(string.Format(CultureInfo.InvariantCulture, "Source - {0}" + Environment.NewLine, baseException.ExceptionDetails.ExceptionSource));
                message.Append(string.Format(CultureInfo.InvariantCulture, "Severity - {0}" + Environment.NewLine, baseException.ExceptionDetails.Severity));
            }

            message.Append("-----------/n" + Environment.NewLine);
            message.Append(baseException.StackTrace);
            message.Append("-----------/n" + Environment.NewLine);

            // Only one level of inner exception gets its stack trace written; deeper inner
            // exceptions are left out.
            if (baseException.InnerException != null)
            {
                message.Append("-----------/n" + Environment.NewLine);
                message.Append(baseException.InnerException.StackTrace);
                message.Append("-----------/n" + Environment.NewLine);
            }

            this.Writer.WriteLine(message.ToString());
        }

        /// <summary>
        /// Writes the type of the exception.
        /// </summary>
        /// <param name="exceptionType">Type of the exception.</param>
        protected override void WriteExceptionType(Type exceptionType)
        {
            this.Indent();
            this.Writer.WriteLine("Type : {0}", exceptionType.FullName);
        }

        /// <summary>
        /// Formats the exception and writes it to the text writer.
        /// </summary>
        public override void Format()
        {
            // Format writes only the description and message, so the base formatter's property and
            // additional-info sections are never written.
            this.WriteDescription();
            this.WriteMessage(this.Exception.Message);
        }
    }

    /// <summary>
    /// Log entry module
    /// </summary>
    public class LogEntry : Microsoft.Practices.EnterpriseLibrary.Logging.LogEntry
    {
        ///<summary>
        /// Constructor
        ///</summary>
        public LogEntry() : base()
        { }
    }
}
