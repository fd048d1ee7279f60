using NorbeVex.Library.Helpers;
using Newtonsoft.Json;

namespace NorbeVex.Library.Exceptions
{
    /// <summary>
    /// Codes for handling the exceptions. 
    /// </summary>
	public enum ExceptionSeverity
	{
        /// <summary>
        /// FATAL = 0, MEDIUM = 1, LOW = 2; default(ExceptionSeverity) is therefore FATAL.
        /// </summary>
        FATAL, MEDIUM, LOW
	}
}
