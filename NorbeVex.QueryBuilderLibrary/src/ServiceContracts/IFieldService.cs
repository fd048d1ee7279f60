#region Namespace

using NorbeVex.Model.GlobalVariableManagement;
using NorbeVex.Model.Reporting;
using NorbeVex.QueryBuilderLibrary.Model;
using System;
using System.Collections.Generic;
using System.ServiceModel;

#endregion Namespace

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// Service contract for fetching table, column, key and field metadata used by the query builder.
    /// </summary>
    [ServiceContract]
    public interface IFieldService
    {

        /// <summary>
        /// Fetches the details of all the columns for list of given table names along wiht localized names
        /// </summary>
        /// <param name="entityTables">Entity table dictionary <Entity Id, Entity Table Name></param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>COlumn Relationship meta data</returns>
        [OperationContract]
        Dictionary<string, ColumnRelationshipMetaData> GetAllColumnNames(Dictionary<string, string> entityTables, string tenantId);


        /// <summary>
        /// Gets the all Extended columns by table names.
        /// </summary>
        /// <param name="entityTables">The tableNames.</param>
        /// <param name="tenantId">The tenantId.</param>
        /// <returns>All the Extended columns by TableName.</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllExtendedFieldsByTableNames(Dictionary<string, string> entityTables, string tenantId);


        /// <summary>
        /// Gets the all foreign keys by table names.
        /// </summary>
        /// <param name="tableNames">The tableNames.</param>
        /// <returns>All the ForeignKeys by TableName.</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllForeignKeysByTableNames(List<string> tableNames);


        /// <summary>
        /// Gets all primary keys by table name.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>All the PrimaryKeys for table.</returns>
        [OperationContract]
        Dictionary<string, ColumnRelationshipMetaData> GetAllPrimaryKeysByTableName(string tableName);


        /// <summary>
        /// Gets all primary keys by table names.
        /// </summary>
        /// <param name="tableNames">The tableNames.</param>
        /// <returns>All the PrimaryKeys by Table names.</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllPrimaryKeysByTableNames(List<string> tableNames);


        /// <summary>
        /// Gets Column information from table name. This includes primary key, foreign key relationship defnitions and global variables.
        /// </summary>
        /// <param name="tableNames">The table names list.</param>
        /// <returns>Table metadata.</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetColumnNamesByTables(List<string> tableNames);

        /// <summary>
        /// Returns the name of the column in the given table that holds the tenant id, so that
        /// callers can restrict rows of that table to one tenant. Unlike most operations of this
        /// contract it takes no tenant id, because the column name depends only on the table and
        /// not on the caller's tenant. Since this is a WCF operation contract, renaming the method
        /// or changing its parameter changes the wire contract, and every existing client proxy has
        /// to be regenerated. The same applies to the overloads below that carry an explicit Name:
        /// WCF cannot expose two operations with one name, so those Name values keep the overloads
        /// apart. Changing a Name breaks clients just as a method rename would.
        /// </summary>
        [OperationContract]
        string GetTenantColumnName(string tableName);

        /// <summary>
        /// Gets all fields for the given entity tables along with primary/foreign keys. 
        /// </summary>
        /// <param name="entityTables">The entity tables</param>
        /// <param name="tenantId">Current tenant id</param>
        /// <returns>Dictionary of Fields</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllColumnNamesByTableNames(Dictionary<string, string> entityTables, string tenantId);


        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <param name="fieldInfo">The field info.</param>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>List of field values.</returns>
        [OperationContract]
        List<string> GetFieldValues(EntityFieldInfo fieldInfo, string searchValue, string tenantId);


        /// <summary>
        /// Gets all global variables for the given query type.
        /// </summary>
        /// <param name="queryType">Type of the query.</param>
        /// <returns>List of global variables.</returns>
        [OperationContract]
        Dictionary<string, GlobalVariables> GetAllGlobalVariables(QueryTypes queryType);


        /// <summary>
        /// Gets primary fields (all mandatory and mappable) for the given entity.
        /// </summary>
        /// <param name="entityId">Name of the entity identifier.</param>
        /// <param name="tenantId">Current tenant id</param>
        /// <returns>Dictionary of fields.</returns>
        [OperationContract]
        Dictionary<string, EntityFieldInfo> GetPrimaryFieldsForEntity(string entityId, string tenantId);


        /// <summary>
        /// Gets the field info for the tenant id column
        /// </summary>
        /// <param name="entityId">Name of entity identifier.</param>
        /// <param name="tenantId">Current tenant id.</param>
        /// <returns>Entity field info</returns>
        [OperationContract]
        EntityFieldInfo GetTenantFieldForEntity(string entityId, string tenantId);


        /// <summary>
        /// Gets primary fields (all mandatory and mappable) for the given entity and query with query specific transformations.
        /// </summary>
        /// <param name="queryId">The query id.</param>
        /// <param name="entityId">The entity identifier.</param>
        /// <param name="tenantId">Current tenant id.</param>
        /// <returns>Dictionary of fields.</returns>
        [OperationContract(Name = "GetPrimaryFieldsForEntityAndQuery")]
        Dictionary<string, EntityFieldInfo> GetPrimaryFieldsForEntity(string queryId, string entityId, string tenantId);
    }
}
