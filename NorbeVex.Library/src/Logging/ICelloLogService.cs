using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace NorbeVex.Library.Logging
{
    /// <summary>
    /// Provides methods for logging NorbeVex messages at various levels.
    /// </summary>
    [ServiceContract]
    public interface ICelloLogService
    {
        /// <summary>
        /// Returns all the registered loggers
        /// </summary>
        /// <returns></returns>
        List<string> RegisteredLoggerNames();

        /// <summary>
        /// Whether to log tenant context for the messages
        /// </summary>
        bool LogTenantContext { get; set; }
        /// <summary>
        /// Writes the message with the trace event severity and category specified.
        /// Message context will be specified by the caller.
        /// </summary>
        /// <param name="category">The category of the message.</param>
        /// <param name="message">The message body to log.</param>
        /// <param name="severity">The severity of the message</param>
        [OperationContract(Name = "WriteMessageWithSeverity")]
        void Write(string category, string message, System.Diagnostics.TraceEventType severity);

        /// <summary>
        /// Writes the message with the category specified. Message context will be specified by the caller.
        /// Default log level will be used to log the message
        /// </summary>
        /// <param name="category">The category of the message.</param>
        /// <param name="message">The message body to log.</param>
        [OperationContract(Name = "WriteMessageWithCategory")]
        void Write(string category, string message);

        /// <summary>
        /// Writes the message. 
        /// Message context will be specified by the caller.Default log level will be used to log the message
        /// </summary>
        /// <param name="message">The message body to log.</param>
        [OperationContract(Name = "WriteMessage")]
        void Write(string message);

        /// <summary>
        /// Writes the message and logs it with the trace event severity supplied.
        /// </summary>
        /// <param name="message">The message body to log.</param>
        /// <param name="severity">The severity of the message</param>
        [OperationContract]
        void Write(string message, System.Diagnostics.TraceEventType severity);

        /// <summary>
        /// Writes the message with the format. Message context will be specified by the caller.
        /// Default log level will be used to log the message
        /// </summary>
        /// <param name="messageWithFormat">The format of the message to be written</param>
        /// <param name="args">Arguments (if any) for the message</param>
        [OperationContract(Name = "WriteFormattedMessage")]
        void Write(string messageWithFormat, params object[] args);

        /// <summary>
        /// Writes the message with the format. and category specified
        /// Default log level will be used to log the message
        /// </summary>
        /// <param name="category">The category of the message</param>
        /// <param name="messageWithFormat">The format of the message to be written</param>
        /// <param name="args">Arguments (if any) for the message</param>
        [OperationContract(Name = "WriteFormattedMessageWithCategory")]
        void Write(string category, string messageWithFormat, params object[] args);

        /// <summary>
        /// Writes the message with the format, category and trace event severity supplied.
        /// </summary>
        /// <param name="category">The category of the message</param>
        /// <param name="severity">The trace event severity</param>
        /// <param name="messageWithFormat">The format of the message to be written</param>
        /// <param name="args">Arguments (if any) for the message</param>
        [OperationContract(Name = "WriteFormattedMessageWithSeverityAndCategory")]
        void Write(System.Diagnostics.TraceEventType severity, string category, string messageWithFormat, params object[] args);

        /// <summary>
        /// Logs critical messages.Critical messages denote the application crash like issues.
        /// </summary>
        /// <param name="category">The category of the message</param>
        /// <param name="messageWithFormat">The format of the message to be written</param>
        /// <param name="args">Arguments (if any) for the message</param>
        [OperationContract]
        void Critical(string category, string messageWithFormat, params object[] args);

        /// <summary>
        /// Writes error messages to the specified location
        /// </summary>
        /// <param name="category">The category into which the message content should be specified.</param>
        /// <param name="messageWithFormat">The error message to be logged.</param>
        /// <param name="args">Arguments (if any) for the message.</param>
        [OperationContract(Name = "ErrorLoggingWithCategory")]
        void Error(string category, string messageWithFormat, params object[] args);

        /// <summary>
        /// Writes error messages to the specified location
        /// </summary>
        /// <param name="category">The category into which the message content should be specified.</param>
        /// <param name="ex">The exception object to be logged.</param>
        [OperationContract]
        void Error(string category, System.Exception ex);

        /// <summary>
        /// Writes error messages to the specified location
        /// </summary>
        /// <param name="category">The category into which the message content should be specified.</param>
        /// <param name="message">The error message to be logged.</param>
        void Error(string category, string message);

        /// <summary>
        /// Writes warning messages to the specified location
        /// </summary>
        /// <param name="category">The category into which the message content should be specified.</param>
        /// <param name="messageWithFormat">The message to be logged.</param>
        /// <param name="args">Arguments (if any) for the message.</param>
        [OperationContract]
        void Warning(string category, string messageWithFormat, params object[] args);

        /// <summary>
        /// Writes verbose messages to the specified location
        /// </summary>
        /// <param name="category">The category into which the message content should be specified.</param>
        /// <param name="messageWithFormat">The message to be logged.</param>
        /// <param name="args">Arguments (if any) for the message.</param>
        [OperationContract]
        void Verbose(string category, string messageWithFormat, params object[] args);
    }
}
