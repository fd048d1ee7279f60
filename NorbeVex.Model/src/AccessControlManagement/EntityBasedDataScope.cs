#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// Joins a data scope to an entity: the bridge filter maps the scope's rows to the entity's records
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityBasedDataScope
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        [DataMember]
        public string EntityIdentifier { get; set; }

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
        /// Gets or sets the bridge filter.
        /// </summary>
        [DataMember]
        public Filter BridgeFilter { get; set; }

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
