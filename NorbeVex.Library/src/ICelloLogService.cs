using System;

namespace NorbeVex.Library
{
    /// <summary>
    /// Log service interface
    /// </summary>
    public interface ICelloLogService
    {
        /// <summary>
        /// Writes log message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message to write</param>
        /// <param name="severity">Severity of the message</param>
        void Write(string category, string message, System.Diagnostics.TraceEventType severity);

        /// <summary>
        /// Writes log message with specified severity
        /// </summary>
        /// <param name="message">Message to write</param>
        /// <param name="severity">Severity of the message</param>
        void Write(string message, System.Diagnostics.TraceEventType severity);

        /// <summary>
        /// Writes specified message
        /// </summary>
        /// <param name="message">Message message</param>
        /// <param name="args">Message arguments</param>
        void Write(String message, params Object[] args);

        /// <summary>
        /// Writes specified message
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message message</param>
        /// <param name="args">Message arguments</param>
        void Write(String category, String message, params Object[] args);

        /// <summary>
        /// Writes specified message
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message message</param>
        /// <param name="args">Message arguments</param>
        void Write(System.Diagnostics.TraceEventType severity, String category, String message, params Object[] args);

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message</param>
        /// <param name="args">Message arguments</param>
        void Critical(String category, String message, params Object[] args);

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message</param>
        /// <param name="args">Message arguments</param>
        void Error(String category, String message, params Object[] args);

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="ex">Exception to write</param>
        void Error(String category, Exception ex);

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message</param>
        /// <param name="args">Message arguments</param>
        void Warning(String category, String message, params Object[] args);

        /// <summary>
        /// Writes specified message with specified severity
        /// </summary>
        /// <param name="category">Log category</param>
        /// <param name="message">Message</param>
        /// <param name="args">Message arguments</param>
        void Verbose(String category, String message, params Object[] args);
    }
}
