#region Namespace

using NorbeVex.Model.Reporting;
using NorbeVex.QueryBuilderLibrary.Model;
using System.Collections.Generic;
using System.ServiceModel;

#endregion

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// Service Contract Interface.
    /// </summary>
    [ServiceContract]
    public interface IQueryConfigurationService
    {
        /// <summary>
        /// Gets the audit fields from configuration file.
        /// </summary>
        /// <returns>Audit fields</returns>
        [OperationContract]
        Dictionary<string, AuditFields> GetAuditFieldsFromConfigurationFile();

        /// <summary>
        /// Gets the field details from configuration (fields to be ignored, fields to be qualified, etc...)
        /// </summary>
        /// <param name="entityIds">List of entity ids</param>
        /// <param name="tenantId">Current tenant identifier</param>
        /// <returns>Dictionary <Entity Id,List of Field Details></returns>
        [OperationContract]
        Dictionary<string, List<EntityFieldDetails>> GetEntityFieldDetailsFromConfig(List<string> entityIds, string tenantId);


        /// <summary>
        /// Gets the reference data for the entity fields from XML Configuration.
        /// </summary>
        /// <param name="entityId">The entity Id</param>
        /// <param name="mappedColumnName">Name of the mapped column Name.</param>
        /// <param name="tenantId">Current tenant identifier</param>
        /// <returns>Entity field details</returns>
        [OperationContract]
        EntityFieldDetails GetReferenceFieldData(string entityId, string mappedColumnName, string tenantId);



        /// <summary>
        /// Fetches the entity id which is referred by the given table using foreign key
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="schemaName">Schema Name</param>
        /// <returns>Entity id</returns>
        [OperationContract]
        string GetReferenceEntityIdForTableName(string tableName, string schemaName);


        /// <summary>
        /// Gets the reference column data from fiield info (Table Name and Column Name if present). It masks the actual table name and column name 
        /// to exposed entities using configuration.
        /// </summary>
        /// <param name="referenceFieldDetails">Reference field information</param>
        /// <param name="tenantId">Current tenant identifier</param>
        /// <returns>Entity field details</returns>
        [OperationContract]
        EntityFieldDetails GetReferenceColumnDataForFieldInfo(EntityFieldInfo referenceFieldDetails, string tenantId);


        /// <summary>
        /// Gets the column name in secondary entity which is used to refer to the primary entity using foreign key.
        /// </summary>
        /// <param name="primaryEntityId">The primary entity identifier.</param>
        /// <param name="referredEntityId">The referred entity identifier.</param>
        /// <returns>Column Name</returns>
        [OperationContract]
        string GetMappedColumnNameSingle(string primaryEntityId, string referredEntityId);

        /// <summary>
        /// Gets the column name in secondary entity which is used to refer to the primary entity using foreign key.
        /// </summary>
        /// <param name="primaryEntityId">The primary entity identifier.</param>
        /// <param name="referredEntityId">The referred entity identifiers.</param>
        /// <returns>Column Names</returns>
        [OperationContract]
        Dictionary<string, string> GetMappedColumnName(string primaryEntityId, string referredEntityId);


        /// <summary>
        /// Gets the tenant column for entity.
        /// </summary>
        /// <param name="entityIdentifier">The entity id.</param>
        /// <returns>Column Name</returns>
        [OperationContract]
        string GetTenantColumnForEntity(string entityIdentifier);


        /// <summary>
        /// Gets the entity field details for database table name.
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="schemaName">Schema name</param>
        /// <returns>Entity field details</returns>
        [OperationContract]
        EntityFieldDetails GetEntityFieldDetailsForSchemaTable(string tableName, string schemaName);
    }
}
