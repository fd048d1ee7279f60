#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.UserManagement
{
    /// <summary>
    /// Represents the membership (sign-in account) of a user.
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "MembershipDetails")]
    public class MembershipDetails : BaseEntity
    {
        /// <summary>
        /// Gets or sets the membership id.
        /// </summary>
        [DataMember]
        public string MembershipId { get; set; }

        /// <summary>
        /// Gets or sets the tenant code.
        /// </summary>
        [DataMember]
        public string TenantCode { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the email id.
        /// </summary>
        [DataMember]
        public string EmailId { get; set; }

        /// <summary>
        /// Gets or sets the password question.
        /// </summary>
        [DataMember]
        public string PasswordQuestion { get; set; }

        /// <summary>
        /// Gets or sets the password answer.
        /// </summary>
        [DataMember]
        public string PasswordAnswer { get; set; }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        [DataMember]
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the is approved.
        /// </summary>
        [DataMember]
        public bool IsApproved { get; set; }

        /// <summary>
        /// Gets or sets the is locked out.
        /// </summary>
        [DataMember]
        public bool IsLockedOut { get; set; }

        /// <summary>
        /// Gets or sets the is first time user.
        /// </summary>
        [DataMember]
        public bool IsFirstTimeUser { get; set; }

        /// <summary>
        /// Gets or sets the is tracking on.
        /// </summary>
        [DataMember]
        public bool IsTrackingOn { get; set; }

        /// <summary>
        /// Gets or sets the is user password change forced.
        /// </summary>
        [DataMember]
        public bool IsUserPasswordChangeForced { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool? Status { get; set; }

        /// <summary>
        /// Gets or sets the failed password attempt count.
        /// </summary>
        [DataMember]
        public int FailedPasswordAttemptCount { get; set; }

        /// <summary>
        /// Gets or sets the failed password attempt window start.
        /// </summary>
        [DataMember]
        public DateTime FailedPasswordAttemptWindowStart { get; set; }

        /// <summary>
        /// Gets or sets the failed password answer attempt count.
        /// </summary>
        [DataMember]
        public int FailedPasswordAnswerAttemptCount { get; set; }

        /// <summary>
        /// Gets or sets the failed password answer attempt window start.
        /// </summary>
        [DataMember]
        public DateTime FailedPasswordAnswerAttemptWindowStart { get; set; }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        [DataMember]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the last activity date.
        /// </summary>
        [DataMember]
        public DateTime LastActivityDate { get; set; }

        /// <summary>
        /// Gets or sets the last locked out date.
        /// </summary>
        [DataMember]
        public DateTime LastLockedOutDate { get; set; }

        /// <summary>
        /// Gets or sets the last logon date.
        /// </summary>
        [DataMember]
        public DateTime LastLogonDate { get; set; }

        /// <summary>
        /// Gets or sets the last password changed date.
        /// </summary>
        [DataMember]
        public DateTime LastPasswordChangedDate { get; set; }
    }
}
