using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.Configuration
{
    /// <summary>
    /// Raised for pickup list faults.
    /// </summary>
    [Serializable]
    public class PickupListException : BaseException
    {
		/// <summary>
		/// PickupListException
		/// </summary>
        public PickupListException()
        {
        }
		/// <summary>
		/// PickupListException
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public PickupListException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// PickupListException
		/// </summary>
		/// <param name="message"></param>
        public PickupListException(string message) : base(message) { }
    }
}
