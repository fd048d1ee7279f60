/*
 * Defines an exception type, derived from BaseException, that callers can throw to signal a
 * duplicate name among pick-up list values. It has empty, message-only and message-plus-cause
 * constructors.
 */
using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.Configuration
{
    /// <summary>
    /// Marks the type as serializable for the runtime's serializers.
    /// </summary>
    [Serializable]
    public class PickupListValueDuplicateNameException : BaseException
    {
		/// <summary>
		/// PickupListValueDuplicateNameException
		/// </summary>
        public PickupListValueDuplicateNameException()
        {
        }
		/// <summary>
		/// PickupListValueDuplicateNameException
		/// </summary>
		/// <param name="message"></param>
        public PickupListValueDuplicateNameException(string message) : base(message) { }
		/// <summary>
		/// PickupListValueDuplicateNameException
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public PickupListValueDuplicateNameException(string message, Exception innerException) : base(message, innerException) { }
    }
}
