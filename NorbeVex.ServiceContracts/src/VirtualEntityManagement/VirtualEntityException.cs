/*
 * Defines a serializable BaseException subclass for virtual entity errors with empty,
 * message-with-cause and message-only constructors, none of which adds state.
 */
using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.VirtualEntityManagement
{
    /// <summary>
    /// Summary description for VirtualEntityException
    /// </summary>
    [Serializable]
    public class VirtualEntityException : BaseException
    {
        /// <summary>
        /// Creates the exception without a caller-supplied message.
        /// </summary>
        public VirtualEntityException()
        {
        }

        public VirtualEntityException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        public VirtualEntityException(String message)
            : base(message)
        {
        }
    }
}
