#region Using Directives

using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;

#endregion

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// This interface represents the service contract for Entity Service
    /// </summary>
    [ServiceContract]
    public interface IEntityService
    {
        /// <summary>
        /// This method gets service metadata for the tenant.
        /// </summary>
        /// <param name="tenantId">Tenant Details</param>
        /// <returns>Service Metadata for the given tenant as dictionary EntityName,Entitymetadata pair.</returns>
        [OperationContract]
        Dictionary<string, EntityMetaData> GetEntityMetaDataForTenant(string tenantId);

        /// <summary>
        /// Gets extended rows of the named entity for the given tenant, keyed by string, for the
        /// requested reference ids.
        /// </summary>
        [OperationContract]
        Dictionary<string, ExtendedEntityRow> GetExtendedEntityRows(
                                                            string entityName,
                                                            string tenantId,
                                                            string[] referenceIds);

        /// <summary>
        /// Returns the modules in the tenant's license package, keyed by string.
        /// </summary>
        [OperationContract]
        Dictionary<string, Module> GetLicensePackageModulesForTenant(string tenantId);

        /// <summary>
        /// Gets the schema table and connection string for entity.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <returns></returns>
        [OperationContract]
        Tuple<string, string> GetSchemaTableAndConnectionStringForEntity(string entityIdentifier, string tenantIdentifier);
    }
}
