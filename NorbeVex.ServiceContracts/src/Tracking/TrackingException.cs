/*
 * Defines a serializable BaseException subclass that can be built empty or with a message and the
 * exception that caused it.
 */
using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.Tracking
{
    [Serializable]
    public class TrackingException : BaseException
    {

        public TrackingException()
        {
        }

        public TrackingException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
