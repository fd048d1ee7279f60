/*
 * Defines a serializable BaseException subclass with a message constructor and one that also
 * carries a causing exception.
 */
using System;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.Logger
{
    /// 
    /// Thrown when Logger Repository failured.
    /// 
    [Serializable()]
    public class LoggerException : BaseException
    {

        public LoggerException(string message) : base(message) { }

        public LoggerException(string message, Exception ex) : base(message, ex) { }
    }
}
