#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Represents a relation between a parent and a child tenant.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantRelation : BaseEntity
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        [DataMember]
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets the parent tenant id.
        /// </summary>
        [DataMember]
        public string ParentTenantId { get; set; }

        /// <summary>
        /// Gets or sets the child tenant id.
        /// </summary>
        [DataMember]
        public string ChildTenantId { get; set; }

        /// <summary>
        /// Gets or sets the relation type name.
        /// </summary>
        [DataMember]
        public string RelationTypeName { get; set; }
    }
}
