using NorbeVex.Model;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
namespace NorbeVex.DAL
{
    /// <summary>
    /// Request object for update
    /// </summary>
    public class DataUpdateRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataUpdateRequest"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="entity">The entity.</param>
        public DataUpdateRequest(string identifier, BaseEntity entity)
        {
            // A null OperationalTenantId makes the extended-field handler use the current user's
            // tenant.
            this.Identifier = identifier;
            this.Entity = entity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataUpdateRequest"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="entity">The entity.</param>
        /// <param name="operationalTenantId">The operational tenant identifier.</param>
        public DataUpdateRequest(string identifier, BaseEntity entity, string operationalTenantId)
        {
            this.Identifier = identifier;
            this.Entity = entity;
            // The update events report Identifier as UpdatedIdentifier, while the extended-field
            // save uses Entity.Identifier instead.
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
