using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.ServiceContracts.DataManagement
{
    /// <summary>
    /// Interface used to communicate with NorbeVex.WcfServices.DataManagement.DataManagementService
    /// </summary>
    [ServiceContract]
    public interface IDataManagementService
    {
        /// <summary>
        /// Loads tenant specific fields of the entity and its parents propertyName vs fields 
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Selected Tenant ID</param>
        /// <returns>Collection of Fields</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetFields/{entityName}/{tenantId}")]
        Dictionary<string, EntityFieldMetaData> GetFields(string entityName, string tenantId);

        /// <summary>
        /// Loads schema table specific fields of the entity and its parents propertyName vs field name
        /// </summary>
        /// <param name="schemaTableName">Schema Table Name</param>
        /// <param name="tenantId">Tenant ID</param>
        /// <returns>Dictionary of Fields [Db Field Name vs Metadata]</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetFieldsForSchemaTable/{schemaTableName}/{tenantId}")]
        Dictionary<string, EntityFieldMetaData> GetFieldsForSchemaTable(string schemaTableName, string tenantId);


        /// <summary>
        /// Loads tenant specific extended fields of the entity
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Selected Tenant ID</param>
        /// <returns>Collection of Extended Fields</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetExtendedFields/{entityName}/{tenantId}")]
        Dictionary<string, EntityFieldMetaData> GetExtendedFields(string entityName, string tenantId);

        /// <summary>
        /// Get All the base fields of the given entity based on entity name
        /// </summary>
        /// <param name="entityName">The entity name.</param>
        /// <returns>All the base fields</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetBaseFields/{entityName}")]
        Dictionary<string, EntityFieldMetaData> GetBaseFields(string entityName);

        /// <summary>
        /// Loads tenant specific entities
        /// </summary>
        /// <param name="tenantId">Tenant ID</param>
        /// <returns>Collection of Entity Meta Data</returns>
        [OperationContract(Name = "GetAllEntityMetaData")]
        [WebGet(UriTemplate = "/GetAllEntityMetaData/{tenantId}")]
        Dictionary<string, EntityMetaData> GetAllEntityMetaData(string tenantId = null);

        /// <summary>
        /// Loads feature specific extendable entities
        /// </summary>
        /// <param name="featureIds">Feature IDs</param>
        /// <returns>Collection of Extendable Entity Meta Data</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetAllEntityMetaDataIsExtendable", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, EntityMetaData> GetAllEntityMetaDataIsExtendable(string[] featureIds);

        /// <summary>
        /// Gets all enity field type
        /// </summary>
        /// <returns>Collection of Field Data Types</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllEntityFieldType")]
        Dictionary<string, FieldDataType> GetAllEntityFieldType();

        /// <summary>
        /// Gets tenant specific field meta data for the given identifier
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="fieldIdentifier">Field Identifier</param>
        /// <returns>Entity Field Meta Data</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetEntityFieldMetaData/{entityName}/{tenantId}/{fieldIdentifier}")]
        EntityFieldMetaData GetEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier);

        /// <summary>
        /// Gets owned field meta data for the given identifier
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="fieldIdentifier">Field Identifier</param>
        /// <returns>Entity Field Meta Data</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetOwnEntityFieldMetaData/{entityName}/{tenantId}/{fieldIdentifier}")]
        EntityFieldMetaData GetOwnEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier);

        /// <summary>
        /// For getting meta data of an entity based on the identifier
        /// </summary>
        /// <param name="entityIdentifier">Identifier</param>
        /// <param name="tenantIdentifier">Tenant Identifier</param>
        /// <returns> Returns entity meta data</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetEntityMetaData/{entityIdentifier}/{tenantIdentifier}")]
        EntityMetaData GetEntityMetaData(string entityIdentifier, string tenantIdentifier);

        /// <summary>
        /// Gets the owned tenant entity meta data.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetOwnEntityMetaData/{entityIdentifier}/{tenantIdentifier}")]
        EntityMetaData GetOwnEntityMetaData(string entityIdentifier, string tenantIdentifier);

        /// <summary>
        /// For getting meta datas of entities based on the identifiers
        /// </summary>
        /// <param name="entityIdentifiers">Identifiers</param>
        /// <param name="tenantIdentifier">Tenant Identifier</param>
        /// <returns> Returns entity metadatas</returns>
        [OperationContract(Name = "GetEntityMetaDataByEntityIds")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetEntityMetaDataByEntityIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, EntityMetaData> GetEntityMetaData(string[] entityIdentifiers, string tenantIdentifier);

        /// <summary>
        /// Loads entity meta data with fields by the schema table name
        /// </summary>
        /// <param name="schemaTableName">Schema Table Name</param>
        /// <param name="tenantIdentifier">Tenant Identifier</param>
        /// <returns>Entity Meta Data</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetEntityMetaDataForSchemaTable/{schemaTableName}/{tenantIdentifier}")]
        EntityMetaData GetEntityMetaDataForSchemaTable(string schemaTableName, string tenantIdentifier);

        /// <summary>
        /// Gets extended entity rows for the given reference ids
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="referenceIds">Reference IDs</param>
        /// <returns>Dictionary of ReferenceID vs Extended Entity Row</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetExtendedEntityRows", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, ExtendedEntityRow> GetExtendedEntityRows(string entityName, string tenantId, string[] referenceIds);

        /// <summary>
        /// Gets the extended entity row for the reference id
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="referenceId">Reference ID</param>
        /// <returns>Extended Entity Row</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetExtendedEntityRow/{entityName}/{tenantId}/{referenceId}")]
        ExtendedEntityRow GetExtendedEntityRow(string entityName, string tenantId, string referenceId);

        /// <summary>
        /// Check whether field identifier is unique or not
        /// </summary>
        /// <param name="fieldId">The field id.</param>
        /// <returns>True if the field is unique</returns>
        [OperationContract]
        [Obsolete ("This service will be removed from the next version")]
        [WebGet(UriTemplate = "/IsFieldIdentifierUnique/{fieldId}")]
        bool IsFieldIdentifierUnique(string fieldId);

        /// <summary>
        /// Check whether the pickup list can be deleted or not 
        /// </summary>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <returns>True if the pickup list has dependency with other entities</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/CheckPickupListDependency/{pickupListId}")]
        bool CheckPickupListDependency(string pickupListId);

        /// <summary>
        /// Saves the extended entity row.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="extendedEntityRow">The extended entity row.</param>
        /// <param name="referenceId">The reference identifier.</param>
        /// <returns>True if save is successful</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SaveExtendedEntityRow", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool SaveExtendedEntityRow(string entityName, string tenantId, ExtendedEntityRow extendedEntityRow, string referenceId);


        /// <summary>
        /// Deletes the extended entity row.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="referenceId">The reference identifier.</param>
        /// <returns>True if delete is successful</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteExtendedEntityRow", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool DeleteExtendedEntityRow(string entityName, string tenantId, string referenceId);

        /// <summary>
        /// Saves entity meta data for the specified entity
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="entityMetaData">Entity Meta Data</param>
        /// <returns>True if save is successful</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SaveEntityMetaData", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool SaveEntityMetaData(string entityName, EntityMetaData entityMetaData);

        /// <summary>
        /// Saves the field meta data for the specified entity
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="entityFieldMetaData">Entity Field Meta Data</param>
        /// <returns>True if save is successful</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SaveFieldMetaData", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool SaveFieldMetaData(string entityName, string tenantId, EntityFieldMetaData entityFieldMetaData);

        /// <summary>
        /// Delete the tenant specific field meta data for the given field identifier.
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="fieldIdentifier">Field Identifier</param>
        /// <returns>True if delete is successful</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteFieldMetaData", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool DeleteFieldMetaData(string entityName, string tenantId, string fieldIdentifier);

        /// <summary>
        /// Loads feature specific extendable entities
        /// </summary>
        /// <param name="featureIds">Fature Ids</param>
        /// <returns>Collection of Entity Meta Data</returns>
        [OperationContract(Name = "GetAllEntityMetaDataByFeatureIds")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetAllEntityMetaDataByFeatureIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, EntityMetaData> GetAllEntityMetaData(string[] featureIds);

        /// <summary>
        /// Loads all tenant specific fields of the tenant and entity
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Entity metadata</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetOwnExtendedFields/{entityId}/{tenantId}")]
        Dictionary<string, EntityFieldMetaData> GetOwnExtendedFields(string entityId, string tenantId);

        /// <summary>
        /// Copies the parent extended fields to the tenant.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CopyParentExtendedFields/{entityId}/{tenantId}")]
        int CopyParentExtendedFields(string entityId, string tenantId);

        /// <summary>
        /// Copy all the parent extended fields and entities to the given tenant
        /// </summary>
        /// <param name="tenantId">The tenant to which other configurations are to be copied</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CopyAllParentExtendedFields")]
        int CopyAllParentExtendedFields(string tenantId);

        /// <summary>
        /// Check whether any extendable field is associated with entity
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entityName">Name of the entity.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/CheckExtendedFieldsByTenantIdAndEntity/{tenantId}/{entityName}")]
        bool CheckExtendedFieldsByTenantIdAndEntity(string tenantId, string entityName);

        /// <summary>
        /// Gets the count of extended fields by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetExtendedFieldsByTenantId/{tenantId}")]
        Dictionary<string, int> GetExtendedFieldsByTenantId(string tenantId);

        /// <summary>
        /// Returns the Dependent Pickuplist Entity Id as key and Value as Dependent Pickuplist Identifier
        /// </summary>
        /// <param name="entityIdentifier">Name of the entity.</param>
        /// <param name="tenantIdentifier">Tenant identifier</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetEntityKeyValuePair/{entityIdentifier}/{tenantIdentifier}")]
        Dictionary<string, string> GetEntityKeyValuePair(string entityIdentifier, string tenantIdentifier);

        /// <summary>
        /// Searches the extended fields.
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">The extended fields search condition.</param>
        /// <returns></returns>
        [OperationContract]
        [ServiceKnownType(typeof(Condition))]
        [ServiceKnownType(typeof(FieldCondition))]
        [ServiceKnownType(typeof(ValueCondition))]
        [ServiceKnownType(typeof(BracketCondition))]
        [WebInvoke(Method = "POST", UriTemplate = "/SearchExtendedFields")]
        Dictionary<string, ExtendedEntityRow> SearchExtendedFields(ExtendedFieldsSearchCondition extendedFieldsSearchCondition);

        /// <summary>
        /// Searches the extended fields reference ids.
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">The extended fields search condition.</param>
        /// <returns></returns>
        [OperationContract]
        [ServiceKnownType(typeof(Condition))]
        [ServiceKnownType(typeof(FieldCondition))]
        [ServiceKnownType(typeof(ValueCondition))]
        [ServiceKnownType(typeof(BracketCondition))]
        [WebInvoke(Method = "POST", UriTemplate = "/SearchExtendedFieldsReferenceIds")]
        List<string> SearchExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition);

        /// <summary>
        /// Queries for extended fields reference ids.
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">The extended fields search condition.</param>
        /// <returns></returns>
        [OperationContract]
        [ServiceKnownType(typeof(Condition))]
        [ServiceKnownType(typeof(FieldCondition))]
        [ServiceKnownType(typeof(ValueCondition))]
        [ServiceKnownType(typeof(BracketCondition))]
        [WebInvoke(Method = "POST", UriTemplate = "/QueryForExtendedFieldsReferenceIds")]
        string QueryForExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition);

        /// <summary>
        /// Loads feature specific extendable entities
        /// </summary>
        /// <param name="featureIds">Fature Ids</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Collection of Entity Meta Data</returns>
        [OperationContract]
        Dictionary<string, EntityMetaData> GetAllEntityMetaDataByTenantId(string[] featureIds, string tenantId);

        /// <summary>
        /// Update the entity field display column name.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="fieldIdentifier">Field Identifier of entity meta data</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Indicates whether the display column name was updated or not.</returns>
        [OperationContract]
        bool UpdateDisplayColumName(string entityName, string fieldIdentifier, string tenantId);

        /// <summary>
        /// Bulk Insert extended entity rows for an entity in a tenant
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="extendedEntityRows">Reference ID Vs Extended Entity Rows Collection</param>
        /// <returns>True if bulk insert is successful</returns>
        [OperationContract]
        bool BulkInsertExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows);

        /// <summary>
        /// Bulk Update extended entity rows for an entity in a tenant
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="extendedEntityRows">Reference ID Vs Extended Entity Rows Collection</param>
        /// <returns>True if bulk update is successful</returns>
        [OperationContract]
        bool BulkUpdateExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows);
    }
}
