#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.Model.LicenseManagement;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// A role of a tenant, or a global role when it has no tenant
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "Role")]
    public class Role : BaseEntity
    {
        /// <summary>
        /// Gets or sets the role id.
        /// </summary>
        [DataMember]
        public string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the role name.
        /// </summary>
        [DataMember]
        public string RoleName { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the tenant id; empty for a global role.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the role is global (it has no tenant).
        /// </summary>
        [DataMember]
        public bool IsGlobal { get; set; }

        /// <summary>
        /// Gets or sets the services the role is mapped to, keyed by service id.
        /// </summary>
        [DataMember]
        public Dictionary<string, Service> Services { get; set; }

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
        public bool? Status { get; set; }
    }
}
