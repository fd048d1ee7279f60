#region Namespace

using System;
using System.Data.Entity.Core.Objects.DataClasses;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Base of the Entity Framework entity objects whose records belong to a tenant, which the
    /// tenant filters of the object sets go by
    /// </summary>
    [Serializable]
    public abstract class CelloEntityObject : EntityObject
    {
        /// <summary>
        /// Gets or sets the tenant id the record belongs to.
        /// </summary>
        public abstract Guid TenantId { get; set; }
    }
}
