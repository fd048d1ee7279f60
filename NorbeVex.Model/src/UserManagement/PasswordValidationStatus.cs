#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.UserManagement
{
    /// <summary>
    /// Result of a password validation.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PasswordValidationStatus
    {
        /// <summary>
        /// Gets or sets the is password valid.
        /// </summary>
        [DataMember]
        public bool IsPasswordValid { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    }
}
