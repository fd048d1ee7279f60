/*
 * Reads table metadata from a SQL Server database through SMO and builds a T-SQL script that makes
 * chosen tables tenant-aware. GetTables connects with the given settings, or with those cached for
 * the session, and caches them under the session key once the database is found; GetQuery reads
 * only that cache, so it needs a successful GetTables for the same key first. The script adds a
 * TenantId column defaulting to a tenant function and indexes it. It then renames each table with
 * a prefix and puts a tenant-filtered view under the old name.
 */
using NorbeVex.MultiTenancyEnablement.Models;
using NorbeVex.MultiTenancyEnablement.ServiceContracts;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Collections.Generic;
using System.Globalization;
using NorbeVex.MultiTenancyEnablement.Helpers;

namespace NorbeVex.MultiTenancyEnablement.Services
{
    public class TableService : ITableService
    {
        /// <summary>
        /// Both fields are replaced on every call to either public method.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.Server server;
        private Microsoft.SqlServer.Management.Common.ServerConnection serverConnection;

        public List<TableMetadata> GetTables(ConnectionStrings connBuilder, string sessionID, List<string> listOfTables)
        {
            var migTables = new List<TableMetadata>();
            try
            {
                // A null connBuilder means the caller relies on settings cached by an earlier
                // call; a null from the cache means the key is unknown or was flushed.
                if (connBuilder == null)
                    connBuilder = MEFCacheStore.Get(sessionID);

                if (connBuilder == null)
                    throw new DBMigrationException(MEFResources.Exception_SessionExpired);

                // SQL login with the given user and password; LoginSecure false selects SQL
                // authentication instead of Windows authentication.
                serverConnection = new ServerConnection(connBuilder.DataSource, connBuilder.UserId, connBuilder.Password);
                serverConnection.LoginSecure = false;
                server = new Microsoft.SqlServer.Management.Smo.Server(serverConnection);

                if (server.Databases.Contains(connBuilder.InitialCatalog) == false)
                    throw new DBMigrationException(MEFResources.Exception_DbUnreachable);

                var db = server.Databases[connBuilder.InitialCatalog];
                if (db == null)
                    throw new DBMigrationException(MEFResources.Exception_DbConnectionFailure);

                // Settings are cached only after the database is found, so a failed lookup leaves
                // any earlier entry for this session untouched.
                MEFCacheStore.Add(sessionID, connBuilder);

                // A database with no tables is reported as an error rather than as an empty
                // result.
                if (db.Tables == null || db.Tables.Count < 1)
                    throw new DBMigrationException(MEFResources.Exception_TablesNotFound);

                foreach (Table table in db.Tables)
                {
                    if (!table.IsSystemObject)
                    {
                        // A null filter is treated as empty, and an empty filter returns every
                        // non-system table; otherwise names must match exactly, so the filter
                        // [Orders] picks Orders but not orders. Schema is ignored, so a name found
                        // in two schemas matches both.
                        if (listOfTables == null)
                            listOfTables = new List<string>();

                        if (listOfTables != null && listOfTables.Count > 0)
                        {
                            if (listOfTables.Contains(table.Name))
                            {
                                var tableModel = new TableMetadata();
                                tableModel.Name = table.Name;
                                tableModel.Schema = table.Schema;
                                tableModel.Columns = ValidateAndFillColumns(table);
                                migTables.Add(tableModel);
                            }
                        }
                        else
                        {
                            var tableModel = new TableMetadata();
                            tableModel.Name = table.Name;
                            tableModel.Schema = table.Schema;
                            tableModel.Columns = ValidateAndFillColumns(table);
                            migTables.Add(tableModel);
                        }
                    }
                }

                return migTables;
            }
            catch (ConnectionFailureException connEx)
            {
                throw new DBMigrationException(MEFResources.Exception_DbConnectionFailure);
            }
        }

        /// <summary>
        /// Builds one ColumnMetadata per column. A table without columns yields null rather than an
        /// empty list, and TableMetadata reads that as having no tenant column. A column name must
        /// equal a TenantKeys member exactly, so Tenant_Code matches but tenantid does not.
        /// </summary>
        private static List<ColumnMetadata> ValidateAndFillColumns(Table table)
        {
            if (table == null || table.Columns == null || table.Columns.Count < 1)
                return null;

            List<ColumnMetadata> cols = new List<ColumnMetadata>();
            foreach (Column column in table.Columns)
            {
                var colModel = new ColumnMetadata();
                colModel.Name = column.Name;
                colModel.IsTenantIdColumn = Enum.IsDefined(typeof(TenantKeys), column.Name);
                colModel.DataType = column.DataType;
                colModel.IsPrimaryKey = column.InPrimaryKey;

                cols.Add(colModel);
            }

            return cols;
        }

        /// <summary>
        /// Doubles closing brackets so a name can sit inside [ ]; for example, a]b becomes a]]b,
        /// written as [a]]b].
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles single quotes for a T-SQL string literal; for example, it's becomes it''s.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public IEnumerable<string> GetQuery(string sessionID, List<string> listOfTables, string tablePrefix)
        {
            try
            {
                // Unlike GetTables, no settings can be passed in, so the session must already be
                // cached.
                var connBuilder = MEFCacheStore.Get(sessionID);
                if (connBuilder == null)
                    throw new DBMigrationException(MEFResources.Exception_SessionExpired);

                serverConnection = new ServerConnection(connBuilder.DataSource, connBuilder.UserId, connBuilder.Password);
                serverConnection.LoginSecure = false;
                server = new Microsoft.SqlServer.Management.Smo.Server(serverConnection);
                var sqlQueryStr = new List<string>();

                // The script switches to the database and opens the named transaction that every
                // onError line rolls back.
                sqlQueryStr.Add("Use [" + EscapeIdentifier(connBuilder.InitialCatalog) + "]");
                sqlQueryStr.Add("BEGIN TRAN DBMigrationTran");

                // @@error holds only the last statement's result, so each batch below first checks
                // the one before it: on an error the migration is rolled back and NOEXEC keeps the
                // later batches from running outside the transaction.
                const string onError = "IF @@error <> 0 BEGIN ROLLBACK TRAN DBMigrationTran SET NOEXEC ON END";

                // The function is dropped first so a rerun can recreate it. When an application
                // name is set, it returns CONTEXT_INFO if that is not null, otherwise the text
                // after the first underscore of APP_NAME(). For example, App_abc gives abc, and a
                // name with no underscore is returned whole. With no application name it returns
                // NULL.
                const string funStr = @"IF object_id(N'fnGetTenant', N'FN') IS NOT NULL
    DROP FUNCTION [dbo].[fnGetTenant]
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE FUNCTION [dbo].[fnGetTenant]()
RETURNS varchar(36) AS 
BEGIN
    DECLARE @retval varchar(36) 
    DECLARE @inputstring varchar(255) = APP_NAME()
    DECLARE @end INT = CHARINDEX('_', @inputstring) 
    DECLARE @ctxTenantId varchar(36) = null;
    SELECT @ctxTenantId =  CONTEXT_INFO();
    
	   IF @inputstring is not NULL
		  IF @ctxTenantId IS NOT NULL 
			 BEGIN
       			RETURN @ctxTenantId
			 END
	   ELSE
		  return  SUBSTRING(@inputstring, @end+1, LEN(@inputstring))
	   RETURN NULL
END
GO
";
                // Splitting puts each GO on its own entry; only '\n' is split on, so a line may
                // keep a trailing '\r'.
                var funAddStrArray = funStr.Split('\n');
                foreach (var str in funAddStrArray)
                {
                    sqlQueryStr.Add(str);
                }

                // This check runs after the function text is queued, but a throw discards the
                // whole list because it is never returned.
                if (server.Databases.Contains(connBuilder.InitialCatalog) == false
                        || server.Databases[connBuilder.InitialCatalog].Tables == null
                        || server.Databases[connBuilder.InitialCatalog].Tables.Count < 1)
                    throw new DBMigrationException("..");

                foreach (Table table in server.Databases[connBuilder.InitialCatalog].Tables)
                {
                    // Only non-system tables named in listOfTables get a block, and matching is by
                    // name alone.
                    if (!table.IsSystemObject && listOfTables.Contains(table.Name))
                    {
                        // Schema dbo with table Order]s gives [dbo].[Order]]s].
                        var tableName = string.Format(CultureInfo.InvariantCulture, "[{0}].[{1}]", EscapeIdentifier(table.Schema), EscapeIdentifier(table.Name));
                        // The added column is always named TenantId, whichever TenantKeys name a
                        // table already uses.
                        var tenantColumnName = "TenantId";

                        // The prefix is joined to the raw name, so prefix t_ with table Orders
                        // gives t_Orders; sp_rename keeps the table in its schema.
                        var tableNameWithPrefix = tablePrefix + table.Name;

                        sqlQueryStr.Add(onError);
                        sqlQueryStr.Add("ALTER TABLE " + tableName);
                        // The column is nullable and the default is added without WITH VALUES, so
                        // existing rows hold NULL and later inserts that omit it get
                        // fnGetTenant().
                        sqlQueryStr.Add("ADD " + tenantColumnName + " uniqueidentifier DEFAULT dbo.fnGetTenant()");
                        sqlQueryStr.Add("GO");

                        // The back-fill and the NOT NULL change sit inside a block comment, so the
                        // server skips them.
                        sqlQueryStr.Add("/* UPDATE  " + tableName + " set " + tenantColumnName + "=dbo.fnGetTenant()");
                        sqlQueryStr.Add("ALTER TABLE " + tableName + " ALTER COLUMN " + tenantColumnName + " uniqueidentifier NOT NULL ");
                        sqlQueryStr.Add("GO */");
                        sqlQueryStr.Add(onError);
                        // Index names follow the table, for example IX_Orders_TenantId.
                        sqlQueryStr.Add("CREATE NONCLUSTERED INDEX [IX_" + EscapeIdentifier(table.Name) + "_" + tenantColumnName + "] ON " + tableName + "(" + tenantColumnName + ")");
                        sqlQueryStr.Add("GO");
                        sqlQueryStr.Add(onError);
                        // sp_rename receives the bracketed two-part old name and the bare prefixed
                        // new name, both as escaped string literals.
                        sqlQueryStr.Add("EXEC sp_rename '" + EscapeLiteral(tableName) + "', '" + EscapeLiteral(tableNameWithPrefix) + "';");
                        sqlQueryStr.Add("GO");
                        
                        sqlQueryStr.Add(onError);
                        // Any view already holding the old name is dropped so the new view can
                        // take it; the GO that follows lets CREATE VIEW start its own batch, as
                        // T-SQL requires.
                        sqlQueryStr.Add("IF OBJECT_ID ('" + EscapeLiteral(tableName) + "', 'V') IS NOT NULL");
                        sqlQueryStr.Add(" DROP VIEW " + tableName + " ;");
                        sqlQueryStr.Add("GO");
                        sqlQueryStr.Add("CREATE VIEW " + tableName ?? "");
                        // The view shows only rows whose TenantId equals fnGetTenant(), so rows
                        // left with NULL never appear through it.
                        sqlQueryStr.Add("AS");
                        // The base table is referenced with its schema, since the rename keeps
                        // it in the same schema.
                        sqlQueryStr.Add("SELECT * from [" + EscapeIdentifier(table.Schema) + "].[" + EscapeIdentifier(tableNameWithPrefix) + "] where " + tenantColumnName + " = dbo.fnGetTenant();");
                        sqlQueryStr.Add("GO");
                    }
                }
                // This check sees the last batch (a view's failed drop shows as its create failing);
                // NOEXEC is then switched off, so the session runs statements again. The commit is
                // left commented out, so the transaction stays open until someone ends it.
                sqlQueryStr.Add("IF @@error <> 0");
                sqlQueryStr.Add("ROLLBACK TRAN DBMigrationTran");
                sqlQueryStr.Add("SET NOEXEC OFF");
                sqlQueryStr.Add("--COMMIT TRAN DBMigrationTran");
                sqlQueryStr.Add("GO");
                // The caller receives lines rather than an executed script; GO is a client-side
                // batch separator, so the lines must be run by a tool that splits on it.
                return sqlQueryStr;
            }
            catch (ConnectionFailureException connEx)
            {
                throw new DBMigrationException(MEFResources.Exception_DbConnectionFailure);
            }
        }
    }
}
