/*
 * Exposes the data management service as static methods, so callers reach entity metadata, field
 * metadata and extended entity rows without holding a service reference. Every method asks
 * ServiceLocator.Resolve for IDataManagementService on each call, forwards its arguments unchanged
 * and returns whatever the service returns. No state is kept between calls, so calls can be made
 * in any order. Most parameters are plain strings, so swapped arguments still compile, and each
 * wrapper's argument order must match the service method it forwards to.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.DataManagement;
using NorbeVex.ServiceContracts.DataManagement;

namespace NorbeVex.ServiceProxies.DataManagement
{
    public static class DataManagementProxy
    {
        #region Exposed Methods

        /// <summary>
        /// The tenant id comes first here, while most other methods in this class take the entity
        /// name before the tenant id; both are strings, so a swap compiles and silently queries the
        /// wrong pair.
        /// </summary>
        public static bool CheckExtendedFieldsByTenantIdAndEntity(string tenantId, string entityName)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.CheckExtendedFieldsByTenantIdAndEntity(tenantId, entityName);

        }

        /// <summary>
        /// The map of string keys to int values comes back exactly as the service builds it; the
        /// proxy adds no checks, so an empty or null tenantId goes straight to the service.
        /// </summary>
        public static Dictionary<string, int> GetExtendedFieldsByTenantId(string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetExtendedFieldsByTenantId(tenantId);

        }

        public static Dictionary<string, EntityFieldMetaData> GetFields(string entityName, string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetFields(entityName, tenantId);

        }
        /// <summary>
        /// Same result shape as GetFields, but the entity is named by a schema table name instead
        /// of an entity name.
        /// </summary>
        public static Dictionary<string, EntityFieldMetaData> GetFieldsForSchemaTable(string schemaTableName, string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetFieldsForSchemaTable(schemaTableName, tenantId);

        }
        public static Dictionary<string, EntityFieldMetaData> GetExtendedFields(string entityName, string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetExtendedFields(entityName, tenantId);

        }
        /// <summary>
        /// Unlike GetFields and GetExtendedFields above, no tenant id is passed to the service
        /// here.
        /// </summary>
        public static Dictionary<string, EntityFieldMetaData> GetBaseFields(string entityName)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetBaseFields(entityName);

        }

        public static EntityFieldMetaData GetEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetEntityFieldMetaData(entityName, tenantId, fieldIdentifier);

        }

        /// <summary>
        /// The null is typed as string, so it binds the way the tenantId argument does in
        /// GetAllEntityMetaData(string tenantId) below, not the string[] featureIds form used in
        /// GetAllEntityMetaData(string[] featureIds).
        /// </summary>
        public static Dictionary<string, EntityMetaData> GetAllEntityMetaData()
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetAllEntityMetaData((string)null);

        }

        public static Dictionary<string, FieldDataType> GetAllEntityFieldType()
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetAllEntityFieldType();
        }

        /// <summary>
        /// The Obsolete attribute has no error flag, so calls still compile but raise a compiler
        /// warning; the call itself is forwarded unchanged.
        /// </summary>
        [Obsolete("This proxy will be removed from the next version")]
        public static bool IsFieldIdentifierUnique(string fieldId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.IsFieldIdentifierUnique(fieldId);
        }

        /// <summary>
        /// Forwards to the service's SaveFieldMetaData, whose name differs from this proxy's; the
        /// bool result is passed back without interpretation.
        /// </summary>
        public static bool SaveEntityFieldMetaData(string entityName, string tenantId, EntityFieldMetaData entityFieldMetaData)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.SaveFieldMetaData(entityName, tenantId, entityFieldMetaData);

        }

        /// <summary>
        /// The row and referenceId are forwarded as given; the proxy neither copies nor validates
        /// the row before the service receives it.
        /// </summary>
        public static bool SaveExtendedEntityRow(string entityName, string tenantId, ExtendedEntityRow extendedEntityRow, string referenceId)
        {

            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.SaveExtendedEntityRow(entityName, tenantId, extendedEntityRow, referenceId);

        }

        public static bool DeleteExtendedEntityRow(string entityName, string tenantId, string referenceId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.DeleteExtendedEntityRow(entityName, tenantId, referenceId);
        }

        /// <summary>
        /// Forwards to DeleteFieldMetaData, the counterpart of SaveFieldMetaData, keeping the
        /// entityName then tenantId order and adding the field identifier.
        /// </summary>
        public static bool DeleteEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.DeleteFieldMetaData(entityName, tenantId, fieldIdentifier);

        }

        /// <summary>
        /// The proxy has GetAllEntityMetaData overloads that take string and string[], so a caller
        /// passing a literal null must cast it to choose one; the parameterless overload above
        /// sends a null tenant without a cast.
        /// </summary>
        public static Dictionary<string, EntityMetaData> GetAllEntityMetaData(string[] featureIds)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetAllEntityMetaData(featureIds);
        }

        /// <summary>
        /// Takes the same featureIds array as the overload above but calls the separate
        /// GetAllEntityMetaDataIsExtendable service method.
        /// </summary>
        public static Dictionary<string, EntityMetaData> GetAllEntityMetaDataIsExtendable(string[] featureIds)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetAllEntityMetaDataIsExtendable(featureIds);
        }

        public static EntityMetaData GetEntityMetaDataForSchemaTable(string schemaTableName, string tenantIdentifier)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetEntityMetaDataForSchemaTable(schemaTableName, tenantIdentifier);
        }

        /// <summary>
        /// The Own variants take an entity id rather than an entity name and call their own service
        /// methods, not GetExtendedFields or GetEntityFieldMetaData.
        /// </summary>
        public static Dictionary<string, EntityFieldMetaData> GetOwnExtendedFields(string entityId, string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetOwnExtendedFields(entityId, tenantId);

        }

        public static EntityFieldMetaData GetOwnEntityFieldMetaData(string entityId, string tenantId, string fieldId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetOwnEntityFieldMetaData(entityId, tenantId, fieldId);

        }

        /// <summary>
        /// CopyAllParentExtendedFields below is the tenant-wide form of this call and takes no
        /// entity id; both return the service's int as is.
        /// </summary>
        public static int CopyParentExtendedFields(string entityId, string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.CopyParentExtendedFields(entityId, tenantId);

        }

        public static int CopyAllParentExtendedFields(string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.CopyAllParentExtendedFields(tenantId);

        }

        public static EntityMetaData GetEntityMetaData(string entityIdentifier, string tenantIdentifier)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetEntityMetaData(entityIdentifier, tenantIdentifier);
        }

        public static EntityMetaData GetOwnEntityMetaData(string entityIdentifier, string tenantIdentifier)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetOwnEntityMetaData(entityIdentifier, tenantIdentifier);
        }

        /// <summary>
        /// This overload takes an array of entity identifiers and returns a dictionary instead of a
        /// single EntityMetaData; one tenant identifier is passed for the whole array.
        /// </summary>
        public static Dictionary<string, EntityMetaData> GetEntityMetaData(string[] entityIdentifiers, string tenantIdentifier)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetEntityMetaData(entityIdentifiers, tenantIdentifier);
        }

        public static Dictionary<string, EntityMetaData> GetAllEntityMetaData(string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetAllEntityMetaData(tenantId);
        }

        public static bool CheckPickupListDependency(string pickupListId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.CheckPickupListDependency(pickupListId);
        }

        public static Dictionary<string, string> GetEntityKeyValuePair(string entityIdentifier, string tenantIdentifier)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.GetEntityKeyValuePair(entityIdentifier, tenantIdentifier);
        }

        /// <summary>
        /// SearchExtendedFields, SearchExtendedFieldsReferenceIds and
        /// QueryForExtendedFieldsReferenceIds all take the same ExtendedFieldsSearchCondition and
        /// differ only in result shape: rows keyed by string, a list of strings, or a single
        /// string.
        /// </summary>
        public static Dictionary<string, ExtendedEntityRow> SearchExtendedFields(ExtendedFieldsSearchCondition extendedfieldsSearchCondition)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.SearchExtendedFields(extendedfieldsSearchCondition);
        }

        public static List<string> SearchExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.SearchExtendedFieldsReferenceIds(extendedFieldsSearchCondition);
        }

        public static string QueryForExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.QueryForExtendedFieldsReferenceIds(extendedFieldsSearchCondition);
        }

        /// <summary>
        /// The argument order here is entityName, fieldIdentifier, tenantId, whereas
        /// GetEntityFieldMetaData puts tenantId before the field identifier; all three are strings,
        /// so a mismatch still compiles.
        /// </summary>
        public static bool UpdateDisplayColumName(string entityName, string fieldIdentifier, string tenantId)
        {
            var service = ServiceLocator.Resolve<IDataManagementService>();
            return service.UpdateDisplayColumName(entityName, fieldIdentifier, tenantId);
        }

        #endregion
    }
}
