#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// A privilege granted to a role, limited by a data scope
    /// </summary>
    [Serializable]
    [DataContract]
    public class RolePrivilege
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the role id.
        /// </summary>
        [DataMember]
        public string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the privilege id.
        /// </summary>
        [DataMember]
        public string PrivilegeId { get; set; }

        /// <summary>
        /// Gets or sets the privilege name.
        /// </summary>
        [DataMember]
        public string PrivilegeName { get; set; }

        /// <summary>
        /// Gets or sets the data scope id.
        /// </summary>
        [DataMember]
        public string DataScopeId { get; set; }

        /// <summary>
        /// Gets or sets the data scope name.
        /// </summary>
        [DataMember]
        public string DataScopeName { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the values of the data scope's dynamic variables, keyed by dynamic variable id.
        /// </summary>
        [DataMember]
        public Dictionary<string, DynamicDatascopeValue> DynamicDatascopeValues { get; set; }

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
        /// Gets or sets the user who last updated the role privilege.
        /// </summary>
        [DataMember]
        public string UpdaetdBy { get; set; }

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
