using System;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Raised for settings metadata faults; it always wraps an inner exception.
    /// </summary>
    [Serializable]
    public class SettingsMetaDataException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/

        public SettingsMetaDataException(string message, Exception innerException)
            : base(message, innerException) { }

    }
}
