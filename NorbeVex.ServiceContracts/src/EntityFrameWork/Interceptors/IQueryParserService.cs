using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.EntityFrameWork.Interceptors
{
    /// <summary>
    /// Interface used to communicate with NorbeVex.WcfServices.EntityFrameWork.Interceptors.QueryParserService
    /// </summary>
    [ServiceContract]
    public interface IQueryParserService
    {
        /// <summary>
        /// Method to parse Query
        /// </summary>
        /// <param name="baseQuery">Query</param>
        /// <param name="datascopeQuery">Query with Data Scope</param>
        /// <param name="entityMetadata">Entity Meta Data</param>
        /// <param name="applyTenantScope">Apply Tenant Scope</param>
        /// <param name="autoTenantIsolation">Apply TenantIsolation</param>
        /// <returns>Transformed Query</returns>
        [OperationContract]
        string TransformQuery(string baseQuery, string datascopeQuery, Model.DataManagement.EntityMetaData entityMetadata, bool applyTenantScope, bool autoTenantIsolation);

        /// <summary>
        /// Transform the Query For NonQuery Operation
        /// </summary>
        /// <param name="baseQuery">Base Query</param>
        /// <param name="datascopeQuery">Datascope Query</param>
        /// <param name="entityMetadata">Entity Metadata</param>
        /// <param name="identifier">Identifier</param>
        /// <returns>Nonquery Operation</returns>
        [OperationContract]
        string TransformQueryForNonQueryOperation(string baseQuery, string datascopeQuery, Model.DataManagement.EntityMetaData entityMetadata, string identifier);

    }
}
