using System;
using NorbeVex.Model.AccessControlManagement;
namespace NorbeVex.DAL
{
    /// <summary>
    /// Request object for fetch
    /// </summary>
    public class DataFetchRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFetchRequest"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        [Obsolete("Use with out datascope and entitybaseddatascope.")]
        public DataFetchRequest(string identifier, DataScope dataScope, EntityBasedDataScope entityBasedDataScope)
        {
            this.Identifier = identifier;
            this.DataScope = dataScope;
            this.EntityBasedDataScope = entityBasedDataScope;
        }

        /// <summary>
        /// This constructor takes an explicit tenant. The other constructors leave
        /// OperationalTenantId null, so handlers fall back to the current user's tenant.
        /// </summary>
        public DataFetchRequest(string identifier, string operationalTenantId)
        {
            this.Identifier = identifier;
            this.OperationalTenantId = operationalTenantId;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFetchRequest"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        public DataFetchRequest(string identifier)
        {
            this.Identifier = identifier;
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the data scope.
        /// </summary>
        [Obsolete("Use Fetch Query Type")]
        public DataScope DataScope { get; set; }

        /// <summary>
        /// Gets or sets the entity based data scope.
        /// </summary>
        [Obsolete("Use Fetch Query Type")]
        public EntityBasedDataScope EntityBasedDataScope { get; set; }

        /// <summary>
        /// Gets or sets the operational tenant identifier.
        /// </summary>
        public string OperationalTenantId { get; set; }
    }
}
