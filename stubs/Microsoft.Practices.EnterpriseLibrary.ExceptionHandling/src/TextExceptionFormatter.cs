// Stand-in for Enterprise Library's TextExceptionFormatter (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling):
// writes an exception as text; the project derives its own formatter from it.
using System;
using System.Globalization;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public class TextExceptionFormatter
    {
        public TextExceptionFormatter(TextWriter writer, Exception exception)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (exception == null)
                throw new ArgumentNullException("exception");
            Writer = writer;
            Exception = exception;
        }

        public Exception Exception { get; private set; }

        public TextWriter Writer { get; private set; }

        /// <summary>
        /// This stub writes only the description, type, message and stack trace of the outer
        /// exception, while Enterprise Library's formatter also writes inner exceptions and the
        /// exception's other properties.
        /// </summary>
        public virtual void Format()
        {
            WriteDescription();
            WriteExceptionType(Exception.GetType());
            WriteMessage(Exception.Message);
            Writer.WriteLine(Exception.StackTrace);
        }

        protected virtual void WriteDescription()
        {
            Writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "An exception of type '{0}' occurred and was caught.", Exception.GetType().FullName));
        }

        protected virtual void WriteExceptionType(Type exceptionType)
        {
            Indent();
            Writer.WriteLine("Type : " + exceptionType.AssemblyQualifiedName);
        }

        protected virtual void WriteMessage(string message)
        {
            Indent();
            Writer.WriteLine("Message : " + message);
        }

        protected virtual void Indent()
        {
            Writer.Write('\t');
        }
    }
}
