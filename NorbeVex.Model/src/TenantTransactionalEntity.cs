#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Base of the entities whose records belong to a tenant, which tenant scope filters and
    /// partitioned saves go by
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantTransactionalEntity : BaseEntity
    {
        /// <summary>
        /// Gets or sets the tenant id the record belongs to.
        /// </summary>
        [DataMember]
        public virtual Guid TenantId { get; set; }
    }
}
