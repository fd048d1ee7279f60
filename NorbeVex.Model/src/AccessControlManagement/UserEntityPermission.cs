#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// The permissions a user or role has on one record of an entity
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserEntityPermission
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        [DataMember]
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the reference id.
        /// </summary>
        [DataMember]
        public string ReferenceId { get; set; }

        /// <summary>
        /// Gets or sets the reference name.
        /// </summary>
        [DataMember]
        public string ReferenceName { get; set; }

        /// <summary>
        /// Gets or sets the field identifier.
        /// </summary>
        [DataMember]
        public string FieldIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the role id.
        /// </summary>
        [DataMember]
        public string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the view permission.
        /// </summary>
        [DataMember]
        public bool? ViewPermission { get; set; }

        /// <summary>
        /// Gets or sets the add permission.
        /// </summary>
        [DataMember]
        public bool? AddPermission { get; set; }

        /// <summary>
        /// Gets or sets the edit permission.
        /// </summary>
        [DataMember]
        public bool? EditPermission { get; set; }

        /// <summary>
        /// Gets or sets the delete permission.
        /// </summary>
        [DataMember]
        public bool? DeletePermission { get; set; }

        /// <summary>
        /// Gets or sets the user entity other privileges.
        /// </summary>
        [DataMember]
        public List<UserEntityOtherPrivilege> UserEntityOtherPrivileges { get; set; }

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

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }
    }
}
