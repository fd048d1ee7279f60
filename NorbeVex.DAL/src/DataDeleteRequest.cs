using NorbeVex.Model;
namespace NorbeVex.DAL
{
    /// <summary>
    /// Request object for delete
    /// </summary>
    public class DataDeleteRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataDeleteRequest"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="entity">The entity.</param>
        public DataDeleteRequest(string identifier, BaseEntity entity)
        {
            // Identifier is reported as the delete identifier in the events. Entity must be set
            // for the extended-field and audit handlers to act on the delete.
            this.Identifier = identifier;
            this.Entity = entity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDeleteRequest"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="entity">The entity.</param>
        /// <param name="operationalTenantId">The operational tenant identifier.</param>
        public DataDeleteRequest(string identifier, BaseEntity entity, string operationalTenantId)
        {
            this.Identifier = identifier;
            this.Entity = entity;
            // Entity.Identifier, not this Identifier, keys the extended-row delete.
            this.OperationalTenantId = operationalTenantId;
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the entity.
        /// </summary>
        public BaseEntity Entity { get; set; }

        /// <summary>
        /// Gets or sets the operational tenant identifier.
        /// </summary>
        public string OperationalTenantId { get; set; }
    }
}
