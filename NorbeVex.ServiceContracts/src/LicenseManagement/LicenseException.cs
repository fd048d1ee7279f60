/*
 * Declares four BaseException subclasses for licensing faults. Each is serializable and offers a
 * message constructor, and all except InvalidNumberOfUsers also accept an inner exception.
 */
using System;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.LicenseManagement
{
    [Serializable]
    public class LicenseException : BaseException
    {
        public LicenseException(string message) : base(message) { }
        /// <summary>
        /// Passes the caught exception on to BaseException together with the message.
        /// </summary>
        public LicenseException(string message, Exception innerException)
            : base(message, innerException) { }
    }

	[Serializable]
    public class InvalidNumberOfUsers : BaseException
    {
        /// <summary>
        /// Only a message can be given, so no underlying exception can be attached as the cause.
        /// </summary>
        public InvalidNumberOfUsers(string message) : base(message) { }
    }

    [Serializable]
    public class ServiceMappingException : BaseException
    {
        public ServiceMappingException(string message) : base(message) { }
        public ServiceMappingException(string message, Exception innerException)
            : base(message, innerException) { }
    }

    [Serializable]
    public class InvalidUsageTypeException : BaseException
    {
        public InvalidUsageTypeException(string message) : base(message) { }
        public InvalidUsageTypeException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
