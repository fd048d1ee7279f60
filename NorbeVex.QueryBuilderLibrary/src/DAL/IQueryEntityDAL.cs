/*
 * Declares the metadata lookups the query builder reads about tables and columns: column names,
 * foreign and parent keys, entity field details, related tables, schemas and tenant id columns.
 * Every lookup comes as a pair, one taking an extra connectionStringName argument and one without
 * it. What the variant without it reads from is left to the implementation.
 */
#region Namespaces

using System.Collections.Generic;
using System.Data.SqlClient;
using NorbeVex.QueryBuilderLibrary.Model;

#endregion

namespace NorbeVex.QueryBuilderLibrary.DAL
{
	public interface IQueryEntityDAL
	{
		/// <summary>
		/// Returns a dictionary of dictionaries ending in ColumnRelationshipMetaData. The column,
		/// foreign key and parent key lookups below share this nested shape, so their results can
		/// be handled alike.
		/// </summary>
		Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllColumnNames(string tableName);

        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllColumnNamesWithConnectionString(string tableName, string connectionStringName);

        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllColumnNamesByTableNames(List<string> tableNames);

        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllColumnNamesByTableNamesWithConnectionString(List<string> tableNames, string connectionStringName);

        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllForeignKeysByTableNames(List<string> tableNames);

        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllForeignKeysByTableNamesWithConnectionString(List<string> tableNames, string connectionStringName);

        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllParentKeysByTableNames(List<string> tableNames);

        Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllParentKeysByTableNamesWithConnectionString(List<string> tableNames, string connectionStringName);

        /// <summary>
        /// Filters by both table names and column names; how the two lists are matched is left to
        /// the implementation.
        /// </summary>
        List<EntityFieldDetails> GetEntityFieldDetails(List<string> tableNames, List<string> columns);

        List<EntityFieldDetails> GetEntityFieldDetailsWithConnectionString(List<string> tableNames, List<string> columns, string connectionStringName);

		Dictionary<string, TableRelationshipMetaData> GetForeignTableDetailsForPrimaryTable(string primaryTableName);

        Dictionary<string, TableRelationshipMetaData> GetForeignTableDetailsForPrimaryTableWithConnectionString(string primaryTableName, string connectionStringName);
		
        Dictionary<string, TableRelationshipMetaData> GetParentTableDetailsForPrimaryTable(string primaryTableName);

        Dictionary<string, TableRelationshipMetaData> GetParentTableDetailsForPrimaryTableWithConnectionString(string primaryTableName, string connectionStringName);
		
        string GetTenantIdColumn(string tableName);

        string GetTenantIdColumnWithConnectionString(string tableName, string connectionStringName);

        /// <summary>
        /// The column comes before the table here, the reverse of the method name. Both are
        /// strings, so swapped arguments still compile.
        /// </summary>
        string GetSchemaForTableAndColumn(string columnName, string tableName);

        string GetSchemaForTableAndColumnWithConnectionString(string columnName, string tableName, string connectionStringName);

        /// <summary>
        /// Batch form of GetTenantIdColumn, returning a string-to-string map for many tables
        /// instead of a single name.
        /// </summary>
        Dictionary<string, string> GetTenantIdColumns(string[] tableNames);

        Dictionary<string, string> GetTenantIdColumnsWithConnectionString(string[] tableNames, string connectionStringName);       
	}
}
