using NorbeVex.Model.DataManagement;
using System.Collections.Generic;

namespace NorbeVex.DAL
{
    /// <summary>
    /// Dataclass to support all DB queries related to Schema Management
    /// </summary>
    public interface IExtendedSchemaDAL
    {
        /// <summary>
        /// The tenant is passed in rather than read from the current identity, so the caller
        /// decides which tenant's schema is checked. The same applies to the other tenantId
        /// parameters in this interface.
        /// </summary>
        bool IsFieldNameUnique(string entityName, string tenantId, string fieldName, string fieldId);

        bool IsFieldIdentifierUnique(string fieldId);

        bool CheckPickupListDependency(string pickupListId);

        /// <summary>
        /// Checked before an extended field is removed or changed, scoped to a single tenant and
        /// entity.
        /// </summary>
        bool CheckFieldIdentifierDependency(string fieldIdentifier, string tenantId, string entityName);

        Dictionary<string, EntityFieldMetaData> GetFields(string entityName, string tenantId);

        Dictionary<string, EntityFieldMetaData> GetFieldsForSchemaTable(string schemaTable, string tenantId);

        Dictionary<string, EntityFieldMetaData> GetExtendedFields(string entityName, string tenantId);

        /// <summary>
        /// Takes no tenantId, unlike GetFields and GetExtendedFields, so base fields are the same
        /// for every tenant.
        /// </summary>
        Dictionary<string, EntityFieldMetaData> GetBaseFields(string entityName);

        /// <summary>
        /// The feature ids narrow which entities are returned, and the result is keyed by string.
        /// </summary>
        Dictionary<string, EntityMetaData> GetAllEntityMetaData(string[] featureIds, string tenantId);

        Dictionary<string, EntityMetaData> GetAllEntityMetaDataIsExtendable(string[] featureIds, string tenantId);

        Dictionary<string, FieldDataType> GetAllEntityFieldType();

        EntityFieldMetaData GetEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier);

        EntityMetaData GetEntityMetaData(string entityName, string tenantId);

        Dictionary<string, EntityMetaData> GetEntityMetaData(string[] entityNames, string tenantId);

        EntityMetaData GetEntityMetaDataForSchemaTable(string schemaTableName, string tenantId);

        /// <summary>
        /// Fetches many rows in one call. The result is keyed by string so that each referenceId
        /// can be matched to its row.
        /// </summary>
        Dictionary<string, ExtendedEntityRow> GetExtendedEntityRows(string entityName, string tenantId, string[] referenceIds);

        ExtendedEntityRow GetExtendedEntityRow(string entityName, string tenantId, string referenceId);

        /// <summary>
        /// Extended values are stored against the referenceId of the owning base record, not under
        /// a key of their own.
        /// </summary>
        bool SaveExtendedEntityRow(string entityName, string tenantId, ExtendedEntityRow extendedEntityRow, string referenceId);

        bool DeleteExtendedEntityRow(string entityName, string tenantId, string referenceId);

        bool SaveEntityMetaData(string entityName, EntityMetaData entityMetaData);

        /// <summary>
        /// The current identifier is passed separately from the metadata, so a save can locate the
        /// existing field even when the metadata carries a different identifier.
        /// </summary>
        bool SaveFieldMetaData(string entityName, string tenantId, string currFieldIdentifier, EntityFieldMetaData entityFieldMetaData);

        bool DeleteFieldMetaData(string entityName, string tenantId, string fieldIdentifier);

        /// <summary>
        /// Check extended fields exists in the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="entityName">Name of the entity.</param>
        /// <returns>
        /// 	<c>true</c> if extended fields exist for the tenant and entity; otherwise, <c>false</c>.
        /// </returns>
        bool CheckExtendedFieldsByTenantIdAndEntity(string tenantId, string entityName);

        /// <summary>
        /// Gets the extended fields by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, int> GetExtendedFieldsByTenantId(string tenantId);

        /// <summary>
        /// Save Extended Entity Rows always execute as batch job
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="tenantId"></param>
        /// <param name="extendedEntityRows"></param>
        /// <returns></returns>
        bool BulkInsertExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows);
        /// <summary>
        /// Update Extended Entity Rows always execute as batch job
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="tenantId"></param>
        /// <param name="extendedEntityRows"></param>
        /// <returns></returns>
        bool BulkUpdateExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows);

    }
}
