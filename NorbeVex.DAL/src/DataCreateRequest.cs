using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
namespace NorbeVex.DAL
{
    /// <summary>
    /// Request object for create
    /// </summary>
    public class DataCreateRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataCreateRequest"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public DataCreateRequest(BaseEntity entity)
        {
            // Entity.ExtendedRow is saved after the create only if it is set before the call.
            this.Entity = entity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCreateRequest"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="operationalTenantId">The operational tenant identifier.</param>
        public DataCreateRequest(BaseEntity entity, string operationalTenantId)
        {
            this.Entity = entity;
            this.OperationalTenantId = operationalTenantId;
        }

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
