#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// The tenant scopes that limit viewing, editing and deleting an entity's records of a tenant
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityTenantScope
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        [DataMember]
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the view tenant scope id.
        /// </summary>
        [DataMember]
        public string ViewTenantScopeId { get; set; }

        /// <summary>
        /// Gets or sets the edit tenant scope id.
        /// </summary>
        [DataMember]
        public string EditTenantScopeId { get; set; }

        /// <summary>
        /// Gets or sets the delete tenant scope id.
        /// </summary>
        [DataMember]
        public string DeleteTenantScopeId { get; set; }

        /// <summary>
        /// Gets or sets the view tenant scope.
        /// </summary>
        [DataMember]
        public TenantScope ViewTenantScope { get; set; }

        /// <summary>
        /// Gets or sets the edit tenant scope.
        /// </summary>
        [DataMember]
        public TenantScope EditTenantScope { get; set; }

        /// <summary>
        /// Gets or sets the delete tenant scope.
        /// </summary>
        [DataMember]
        public TenantScope DeleteTenantScope { get; set; }

        /// <summary>
        /// Gets or sets the tenants (quoted, comma separated) a selective view scope allows.
        /// </summary>
        [DataMember]
        public string ViewSelectiveTenant { get; set; }

        /// <summary>
        /// Gets or sets the tenants (quoted, comma separated) a selective edit scope allows.
        /// </summary>
        [DataMember]
        public string EditSelectiveTenant { get; set; }

        /// <summary>
        /// Gets or sets the tenants (quoted, comma separated) a selective delete scope allows.
        /// </summary>
        [DataMember]
        public string DeleteSelectiveTenant { get; set; }

        /// <summary>
        /// Gets or sets the entity based tenant scope.
        /// </summary>
        [DataMember]
        public EntityBasedTenantScope EntityBasedTenantScope { get; set; }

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
