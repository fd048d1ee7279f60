#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// The condition that maps an entity's records to tenants
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityBasedTenantScope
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
        /// Gets or sets the bridge condition.
        /// </summary>
        [DataMember]
        public string BridgeCondition { get; set; }
    }
}
