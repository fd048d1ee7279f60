#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.UserManagement
{
    /// <summary>
    /// Represents the password expiration record of a membership.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserPasswordExpiry : BaseEntity
    {
        /// <summary>
        /// Gets or sets the expiration id.
        /// </summary>
        [DataMember]
        public string ExpirationId { get; set; }

        /// <summary>
        /// Gets or sets the membership id.
        /// </summary>
        [DataMember]
        public string MembershipId { get; set; }

        /// <summary>
        /// Gets or sets the password changed date.
        /// </summary>
        [DataMember]
        public DateTime PasswordChangedDate { get; set; }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        [DataMember]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the is expired.
        /// </summary>
        [DataMember]
        public bool IsExpired { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }
    }
}
