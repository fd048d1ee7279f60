#region Namespace

using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.VirtualEntityManagement
{
    /// <summary>
    /// A record of a virtual entity: an entity defined by a tenant at run time, whose fields are
    /// all extended fields
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class VirtualEntity : BaseEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualEntity"/> class.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier of the virtual entity.</param>
        public VirtualEntity(string entityIdentifier)
        {
            this.EntityIdentifier = entityIdentifier;
        }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }
    }
}
