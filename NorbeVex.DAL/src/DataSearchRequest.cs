using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
namespace NorbeVex.DAL
{
    /// <summary>
    /// Request object for search
    /// </summary>
    public class DataSearchRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchRequest"/> class.
        /// </summary>
        /// <param name="identifiers">The identifiers.</param>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        public DataSearchRequest(string[] identifiers, DataScope dataScope, EntityBasedDataScope entityBasedDataScope)
        {
            // The identifier-based constructors leave SearchCondition null, and the
            // condition-based ones leave Identifiers null. Only one way of selecting records is
            // set per request.
            this.Identifiers = identifiers;
            this.DataScope = dataScope;
            this.EntityBasedDataScope = entityBasedDataScope;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchRequest"/> class.
        /// </summary>
        /// <param name="identifiers">The identifiers.</param>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        /// <param name="operationalTenantId">The operational tenant identifier.</param>
        public DataSearchRequest(string[] identifiers, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string operationalTenantId)
        {
            this.Identifiers = identifiers;
            this.DataScope = dataScope;
            this.EntityBasedDataScope = entityBasedDataScope;
            this.OperationalTenantId = operationalTenantId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchRequest"/> class.
        /// </summary>
        /// <param name="identifiers">The identifiers.</param>
        public DataSearchRequest(string[] identifiers)
        {
            // The constructors without a tenant leave OperationalTenantId null. Handlers then use
            // the current user's tenant.
            this.Identifiers = identifiers;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchRequest"/> class.
        /// </summary>
        /// <param name="identifiers">The identifiers.</param>
        /// <param name="operationalTenantId">The operational tenant identifier.</param>
        public DataSearchRequest(string[] identifiers, string operationalTenantId)
        {
            this.Identifiers = identifiers;
            this.OperationalTenantId = operationalTenantId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchRequest" /> class.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        public DataSearchRequest(ISearchCondition searchCondition, DataScope dataScope, EntityBasedDataScope entityBasedDataScope)
        {
            // The constructors without scope parameters leave DataScope and EntityBasedDataScope
            // at their defaults.
            this.SearchCondition = searchCondition;
            this.DataScope = dataScope;
            this.EntityBasedDataScope = entityBasedDataScope;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchRequest"/> class.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        /// <param name="operationalTenantId">The operational tenant identifier.</param>
        public DataSearchRequest(ISearchCondition searchCondition, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string operationalTenantId)
        {
            this.SearchCondition = searchCondition;
            this.DataScope = dataScope;
            this.EntityBasedDataScope = entityBasedDataScope;
            this.OperationalTenantId = operationalTenantId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchRequest"/> class.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        public DataSearchRequest(ISearchCondition searchCondition)
        {
            this.SearchCondition = searchCondition;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchRequest"/> class.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <param name="operationalTenantId">The operational tenant identifier.</param>
        public DataSearchRequest(ISearchCondition searchCondition, string operationalTenantId)
        {
            // EntityIdentifier is never set by any constructor. Assign it afterwards to override
            // the identifier taken from the attribute.
            this.SearchCondition = searchCondition;
            this.OperationalTenantId = operationalTenantId;
        }

        /// <summary>
        /// Gets or sets the identifiers.
        /// </summary>
        public string[] Identifiers { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        public string EntityIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the search condition.
        /// </summary>
        public ISearchCondition SearchCondition { get; set; }

        /// <summary>
        /// Gets or sets the data scope.
        /// </summary>
        public DataScope DataScope { get; set; }

        /// <summary>
        /// Gets or sets the entity based data scope.
        /// </summary>
        public EntityBasedDataScope EntityBasedDataScope { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// Gets or sets the operational tenant identifier.
        /// </summary>
        public string OperationalTenantId { get; set; }
    }
}
