/*
 * Defines a BaseException subclass that callers can throw to report a duplicate value among
 * pick-up list values. Its three constructors accept nothing, a message, or a message and an inner
 * exception.
 */
using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.Configuration
{
    /// <summary>
    /// Marks instances as serializable for the runtime's formatters.
    /// </summary>
    [Serializable]
    public class PickupListValueDuplicateValueException : BaseException
    {
		/// <summary>
		/// PickupListValueDuplicateValueException
		/// </summary>
        public PickupListValueDuplicateValueException()
        {

        }
		/// <summary>
		/// PickupListValueDuplicateValueException
		/// </summary>
		/// <param name="message"></param>
        public PickupListValueDuplicateValueException(string message) : base(message) { }
		/// <summary>
		/// PickupListValueDuplicateValueException
		/// </summary>
		/// <param name="message"></param>
        /// <param name="innerException"></param>
        public PickupListValueDuplicateValueException(string message, Exception innerException) : base(message, innerException) { }
    }
}
