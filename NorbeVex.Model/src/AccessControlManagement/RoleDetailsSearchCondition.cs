#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// Search condition for roles
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoleDetailsSearchCondition : SearchCondition
    {
        /// <summary>
        /// Gets or sets the role id.
        /// </summary>
        [DataMember]
        public string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the role ids.
        /// </summary>
        [DataMember]
        public List<string> RoleIds { get; set; }

        /// <summary>
        /// Gets or sets the role name.
        /// </summary>
        [DataMember]
        public string RoleName { get; set; }

        /// <summary>
        /// Gets or sets the role names.
        /// </summary>
        [DataMember]
        public List<string> RoleNames { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets whether global roles are searched too.
        /// </summary>
        [DataMember]
        public bool? IsGlobal { get; set; }

        /// <summary>
        /// Gets or sets the status; when false, roles of either status are returned.
        /// </summary>
        [DataMember]
        public bool? Status { get; set; }
    }
}
