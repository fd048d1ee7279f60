#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// A further privilege a user entity permission grants
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserEntityOtherPrivilege
    {
        /// <summary>
        /// Gets or sets the other permission id.
        /// </summary>
        [DataMember]
        public string OtherPermissionId { get; set; }

        /// <summary>
        /// Gets or sets the user entity permission id.
        /// </summary>
        [DataMember]
        public string UserEntityPermissionId { get; set; }

        /// <summary>
        /// Gets or sets the privilege.
        /// </summary>
        [DataMember]
        public string Privilege { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }
    }
}
