#region Namespace

using System;

#endregion Namespace

namespace NorbeVex.Model.SettingManagement
{
    /// <summary>
    /// Thrown when the settings cannot be read or written.
    /// </summary>
    [Serializable]
    public class SettingsException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the SettingsException class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The exception that caused it.</param>
        public SettingsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
