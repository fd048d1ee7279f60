#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Represents the mapping row of a tenant relation.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantRelationMapping : BaseEntity
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        [DataMember]
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets the parent tenant ID.
        /// </summary>
        [DataMember]
        public string ParentTenantID { get; set; }

        /// <summary>
        /// Gets or sets the child tenant ID.
        /// </summary>
        [DataMember]
        public string ChildTenantID { get; set; }

        /// <summary>
        /// Gets or sets the tenant relation type ID.
        /// </summary>
        [DataMember]
        public string TenantRelationTypeID { get; set; }
    }
}
