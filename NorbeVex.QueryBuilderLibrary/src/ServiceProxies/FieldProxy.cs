using System.Collections.Generic;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.Library;
using NorbeVex.Model.GlobalVariableManagement;
using NorbeVex.Model.Reporting;
namespace NorbeVex.QueryBuilderLibrary.ServiceProxies
{
    /// <summary>
    /// Proxie class to invoke service methods.
    /// </summary>
    public static class FieldProxy
    {
        #region Public function
        /// <summary>
        /// This function returns all table column names in database by 
        /// passing the specified entity tables and tenantid.
        /// </summary>
        /// <param name="entityTables">A list of entity tables contains key as tablename and value as schemaname.</param>
        /// <param name="tenantId">A string represents the tenantid.</param>
        /// <returns>This returns a collection of columns by its names.</returns>
        public static Dictionary<string, ColumnRelationshipMetaData> GetAllColumnNames(Dictionary<string, string> entityTables, string tenantId)
        {
            // Dictionary keys are unique, so each table name can carry only one schema name per
            // call. Arguments go through unchecked, and null or empty handling is left to the
            // service.
            return GetFieldService().GetAllColumnNames(entityTables, tenantId);
        }

        /// <summary>
        /// This function returns all the fields by entity tables.
        /// </summary>
        /// <param name="entityTables">A list of entity tables contains key as tablename and value as schemaname.</param>
        /// <param name="tenantId">A string represents the tenantid.</param>
        /// <returns>This returns a collection of columns by its names.</returns>
        public static Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllExtendedFieldsByTableNames(Dictionary<string, string> entityTables, string tenantId)
        {
            return GetFieldService().GetAllExtendedFieldsByTableNames(entityTables, tenantId);
        }

        /// <summary>
        /// This function returns all the foeign key fields by the table name.
        /// </summary>
        /// <param name="tableNames">A list of table names.</param>
        /// <returns>This returns a collection of fields by tablenames.</returns>
        public static Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllForeignKeysByTableNames(List<string> tableNames)
        {
            return GetFieldService().GetAllForeignKeysByTableNames(tableNames);
        }

        /// <summary>
        /// This function returns all the primary key fields by table name.
        /// </summary>
        /// <param name="tableName">A string represents tablename.</param>
        /// <returns>This returns a collection of fields.</returns>
        public static Dictionary<string, ColumnRelationshipMetaData> GetAllPrimaryKeysByTableName(string tableName)
        {
            return GetFieldService().GetAllPrimaryKeysByTableName(tableName);
        }

        /// <summary>
        /// This function returns all the primary key fields by a table names.
        /// </summary>
        /// <param name="tableNames">A list of table names.</param>
        /// <returns>This returns a collection of fields by tablename.</returns>
        public static Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllPrimaryKeysByTableNames(List<string> tableNames)
        {
            return GetFieldService().GetAllPrimaryKeysByTableNames(tableNames);
        }

        /// <summary>
        /// This function returns column field by a list of tables.
        /// </summary>
        /// <param name="tableNames">A list of table names.</param>
        /// <returns>This returns a collection of fields by tablename.</returns>
        public static Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetColumnNamesByTables(List<string> tableNames)
        {
            return GetFieldService().GetColumnNamesByTables(tableNames);
        }

        /// <summary>
        /// To get tenant column name using tableName.
        /// </summary>
        /// <param name="tableName">A string represents tablename.</param>
        /// <returns>Returns string.</returns>
        public static string GetTenantColumnName(string tableName)
        {
            return GetFieldService().GetTenantColumnName(tableName);
        }

        /// <summary>
        /// This function returns field values for given field information.
        /// </summary>
        /// <param name="fieldInfo">A <see cref="EntityFieldInfo"/> instance.</param>
        /// <param name="searchValue">A string to search.</param>
        /// <param name="tenantId">A string represents tenantid.</param>
        /// <returns>This returns a list of string.</returns>
        public static List<string> GetFieldValues(EntityFieldInfo fieldInfo, string searchValue, string tenantId)
        {
            // searchValue is forwarded as is; the proxy does no trimming or escaping.
            return GetFieldService().GetFieldValues(fieldInfo, searchValue, tenantId);
        }
        /// <summary>
        /// Global variables for the given query type, keyed by string. The proxy returns the
        /// service result without filtering it.
        /// </summary>
        public static Dictionary<string, GlobalVariables> GetAllGlobalVariables(QueryTypes queryType)
        {
            return GetFieldService().GetAllGlobalVariables(queryType);
        }
        /// <summary>
        /// Two-argument overload taking entityId then tenantId. Both are strings, so a swapped pair
        /// compiles without warning.
        /// </summary>
        public static Dictionary<string, EntityFieldInfo> GetPrimaryFieldsForEntity(string entityId, string tenantId)
        {
            return GetFieldService().GetPrimaryFieldsForEntity(entityId, tenantId);
        }
        /// <summary>
        /// Returns a single field rather than a dictionary, unlike GetPrimaryFieldsForEntity.
        /// </summary>
        public static EntityFieldInfo GetTenantFieldForEntity(string entityId, string tenantId)
        {
            return GetFieldService().GetTenantFieldForEntity(entityId, tenantId);
        }
        /// <summary>
        /// Same as the two-argument overload but with queryId added first. All three parameters are
        /// strings, so swapped arguments still compile; keep the order queryId, entityId, tenantId.
        /// </summary>
        public static Dictionary<string, EntityFieldInfo> GetPrimaryFieldsForEntity(string queryId, string entityId, string tenantId)
        {
            return GetFieldService().GetPrimaryFieldsForEntity(queryId, entityId, tenantId);
        }
        #endregion

        #region Private Function
        /// <summary>
        /// To get the field service implementation.
        /// </summary>
        /// <returns>Returns IFieldService instance.</returns>
        private static IFieldService GetFieldService()
        {
            // A fresh lookup on every call, with nothing cached here, so each proxy method uses
            // whatever IFieldService the locator holds at that moment. The direct cast throws
            // InvalidCastException if the registered object does not implement IFieldService, and
            // a null result makes the calling method throw NullReferenceException.
            return (IFieldService)ServiceLocator.GetServiceImplementation(typeof(IFieldService));
        }
        #endregion
    }
}
