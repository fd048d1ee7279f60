namespace NorbeVex.DAL
{
    /// <summary>
    /// Fetch Request for Virtual Entity
    /// </summary>
	public class VirtualEntityDataFetchRequest : DataFetchRequest
    {
        /// <summary>
        /// Gets the entity identifier.
        /// </summary>
        public string EntityIdentifier { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualEntityDataFetchRequest"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        public VirtualEntityDataFetchRequest(string entityId, string identifier, string operationalTenantId)
            : base(identifier, operationalTenantId)
        {
            // EntityIdentifier here is separate from the base Identifier and is set only through
            // this constructor.
            this.EntityIdentifier = entityId;
        }
    }
}
