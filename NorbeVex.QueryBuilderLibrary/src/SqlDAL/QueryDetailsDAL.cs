/*
 * Stores, reads, updates and copies rows of the Query table, which holds saved report and
 * data-scope queries owned either by one tenant or globally (a NULL tenant id), and also looks up
 * display values for ids in other tables. Each operation builds a parameterised InsertQuery,
 * FetchQuery, UpdateQuery or DeleteQuery from SQL text fragments, opens a DBAccess on a fixed
 * connection string name or one passed by the caller, and runs it after Context.ElevatePrivilege,
 * with Context.ClearPrivilegeElevation in a finally block. Rows become QueryDetails through
 * ReadQueryDetailsFromReader, and most full fetches go through GetQueryDetails, which keys results
 * by Query_Id. The copy methods first work out which query ids are missing by name in the target
 * tenant, then load those queries and insert copies under the target tenant id, the two bulk
 * copies inside one ReadCommitted transaction.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Transactions;
using System.Linq;

using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.DAL;
using NorbeVex.Library.Helpers;

namespace NorbeVex.QueryBuilderLibrary.SqlDAL
{
    /// <summary>
    /// Holds no fields, so calls share no state; every method builds its own query objects and its
    /// own DBAccess.
    /// </summary>
    public class QueryDetailsDAL : IQueryDetailsDAL
    {
        /// <summary>
        /// Inserts one new active row and returns its generated Query_Id as a string, taken from
        /// the OUTPUT clause rather than from a second lookup.
        /// </summary>
        public string InsertQueryDetails(QueryDetails queryData)
        {
            // The OUTPUT Inserted.Query_Id clause sits after the column list so the insert itself
            // yields the new id; the nine columns must stay in the same order as the nine values
            // in the next line.
            StringBuilder columns = new StringBuilder(" (Query_Name,Query_Description,Query_XmlQuery,Query_TenantId,Query_CreatedBy,Query_CreatedOn,Query_Status,Query_Type,Query_RenderMode) Output Inserted.Query_Id ");
            StringBuilder columnValues = new StringBuilder(" (@name,@description,@query,@tenantId,@addedBy,@addedOn,@status,@type,@renderMode) ");
            InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
            insertQuery.PrimaryTableName = "Query";
            insertQuery.Columns = columns;
            insertQuery.Values = columnValues;
            insertQuery.AddParameter("@name", queryData.Name);
            insertQuery.AddParameter("@description", queryData.Description);
            insertQuery.AddParameter("@query", queryData.XmlQueryInfo);


            // A global query is stored with a NULL tenant; ReadQueryDetailsFromReader later sets
            // IsGlobal back to true from that empty tenant id.
            if (queryData.IsGlobal)
            {
                insertQuery.AddParameter("@tenantId", DBNull.Value);
            }
            else
            {
                insertQuery.AddParameter("@tenantId", queryData.TenantId);
            }
            insertQuery.AddParameter("@addedBy", UserIdentity.UserId);
            // Only the date part of the local clock is kept, so a query added at 14:35 records
            // midnight of that day, whereas UpdateQueryDetails stamps Query_UpdatedOn with the
            // server's full GETDATE().
            insertQuery.AddParameter("@addedOn", DateTime.Now.Date);
            insertQuery.AddParameter("@status", true);
            insertQuery.AddParameter("@type", queryData.QueryType);
            // The render mode is stored as the enum member's name, which
            // ReadQueryDetailsFromReader turns back into the enum through DbHelper.ToEnum.
            insertQuery.AddParameter("@renderMode", queryData.RenderMode.ToString());

            DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
            
                // Elevation starts just before the try, so once the insert is attempted the
                // finally clears it whether the insert returns or throws.
                Context.ElevatePrivilege();

                string guid;
                try
                {
                    guid = dbAccess.InsertAndReturnGUIDWithOutTenantContext(insertQuery, "Query_Id");
                }
                finally
                {
                    Context.ClearPrivilegeElevation();
                }
                
                return guid;

            
        }

        /// <summary>
        /// Returns the active report queries owned by one tenant; because the filter is an equality
        /// on Query_TenantId, global rows with a NULL tenant never match here.
        /// </summary>
        public List<QueryDetails> GetAllQueryDetails(string tenantId)
        {
            StringBuilder selectCondition = new StringBuilder("SELECT * from Query");

            StringBuilder appendCondition = new StringBuilder(" Query_TenantId= @tenantId AND Query_Type=@type AND Query_Status=1");

            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = selectCondition, FilterCondition = appendCondition };

            fetchQuery.AddParameter("@tenantId", tenantId);

            fetchQuery.AddParameter("@type", QueryTypes.ReportQuery);

            // Results come back keyed by Query_Id, so the list holds at most one QueryDetails per
            // id, in the dictionary's value order.
            Dictionary<string, QueryDetails> queryDetails = GetQueryDetails(fetchQuery);

            return queryDetails.Values.ToList();
        }

        /// <summary>
        /// Runs any Query-table fetch and maps each row to a QueryDetails keyed by its Query_Id;
        /// the reader is closed before the elevation is cleared, and both happen in the finally
        /// even when reading throws.
        /// </summary>
        private static Dictionary<string, QueryDetails> GetQueryDetails(FetchQuery fetchQuery)
        {
            IDataReader queryReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

                Context.ElevatePrivilege();

                queryReader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery);

                Dictionary<string, QueryDetails> queryHeader = new Dictionary<string, QueryDetails>();

                while (queryReader.Read())
                {


                    QueryDetails queryDetails = ReadQueryDetailsFromReader(queryReader);

                    // The key is first added with null and then overwritten, so when two rows
                    // share an id the later row wins, the same result an indexer assignment alone
                    // would give.
                    if (!queryHeader.ContainsKey(queryDetails.Identifier))
                    {
                        queryHeader.Add(queryDetails.Identifier, null);
                    }

                    queryHeader[queryDetails.Identifier] = queryDetails;

                }

                return queryHeader;
            }
            finally
            {
                if (queryReader != null)
                {
                    queryReader.Close();
                }

                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Returns active global report queries whose name the tenant has not reused in one of its
        /// own active report queries; for example with globals "Sales" and "Stock" and a tenant
        /// query named "Sales", only "Stock" comes back.
        /// </summary>
        public Dictionary<string, QueryDetails> GetGlobalReportQueriesForTenant(string tenantId)
        {
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = new StringBuilder("SELECT * FROM Query") };
            fetchQuery.FilterCondition = new StringBuilder(" Query_Type=@type AND Query_Status=@status AND Query_TenantId IS NULL AND Query_Name NOT IN ");
            // The sub-select matches names only within the same type and active status, so an
            // inactive tenant query of the same name does not hide the global one.
            fetchQuery.FilterCondition.Append("(SELECT Query_Name FROM Query WHERE Query_TenantId=@tenantId AND Query_Status=@status AND Query_Type=@type)");
            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@status", true);
            fetchQuery.AddParameter("@type", QueryTypes.ReportQuery);

            return GetQueryDetails(fetchQuery);
        }

        /// <summary>
        /// Returns every active global report query, keyed by Query_Id, whatever any tenant holds.
        /// </summary>
        public Dictionary<string, QueryDetails> GetAllGlobalReportQueries()
        {

            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = new StringBuilder("SELECT * from Query"), FilterCondition = new StringBuilder(" Query_TenantId IS null AND Query_Type=@type AND Query_Status=1") };
            fetchQuery.AddParameter("@type", QueryTypes.ReportQuery);
            return GetQueryDetails(fetchQuery);
        }

        /// <summary>
        /// Uses the same global, active filter as GetAllGlobalReportQueries but for the data-scope
        /// type, so tenant-owned data-scope queries are not returned.
        /// </summary>
        public Dictionary<string, QueryDetails> GetAllDataScopeQueries()
        {

            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = new StringBuilder("SELECT * from Query"), FilterCondition = new StringBuilder(" Query_TenantId IS null AND Query_Type=@type AND Query_Status=1") };
            fetchQuery.AddParameter("@type", QueryTypes.DatascopeQuery);
            return GetQueryDetails(fetchQuery);
        }

        /// <summary>
        /// Returns only id-to-name pairs for the tenant's active report queries, reading two
        /// columns instead of mapping full QueryDetails.
        /// </summary>
        public Dictionary<string, string> GetShallowQueryDetails(string tenantId)
        {
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = new StringBuilder("SELECT Query_Id, Query_Name from Query");
            fetchQuery.FilterCondition = new StringBuilder("  Query_TenantId= @tenantId AND Query_Type=@type AND Query_Status=1");

            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@type", QueryTypes.ReportQuery);

            IDataReader queryReader = null;

            try
            {
                // Here elevation is started inside the try before DBAccess is built, so the
                // finally clears it even if constructing DBAccess throws.
                Context.ElevatePrivilege();

                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                queryReader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery);

                Dictionary<string, string> queries = new Dictionary<string, string>();

                while (queryReader.Read())
                {
                    // The first row seen for an id is kept; a later duplicate id is skipped rather
                    // than overwriting it.
                    if (!queries.ContainsKey(queryReader["Query_Id"].ToString()))
                    {
                        queries.Add(queryReader["Query_Id"].ToString(), queryReader["Query_Name"].ToString());
                    }
                }

                return queries;
            }
            finally
            {
                if (queryReader != null)
                {
                    queryReader.Close();
                }

                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Updates the query details and returns the query identifier when a row was updated
        /// </summary>
        /// <param name="queryDetails"></param>
        public string UpdateQueryDetails(QueryDetails queryDetails)
        {
            // Overwrites every editable column of the row given by Identifier; Query_Type and the
            // creation columns are left as they were.
            StringBuilder columns = new StringBuilder();
            columns.Append("UPDATE Query set Query_Name=@name,Query_Description=@description,Query_XmlQuery=@query,Query_TenantId=@tenantId,Query_UpdatedBy=@updatedBy,Query_UpdatedOn=GETDATE(),Query_Status=@status,Query_RenderMode=@renderMode");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = columns;
            updateQuery.Condition = new StringBuilder("  Query_Id=@queryId ");

            updateQuery.AddParameter("@name", queryDetails.Name);
            updateQuery.AddParameter("@description", queryDetails.Description);
            updateQuery.AddParameter("@query", queryDetails.XmlQueryInfo);
            // Switching IsGlobal on moves the row to a NULL tenant, and switching it off gives it
            // queryDetails.TenantId, so an update can change ownership.
            if (!queryDetails.IsGlobal)
            {
                updateQuery.AddParameter("@tenantId", queryDetails.TenantId);
            }
            else
            {
                updateQuery.AddParameter("@tenantId", DBNull.Value);
            }


            updateQuery.AddParameter("@updatedBy", UserIdentity.UserId);
            // Status is set to active regardless of queryDetails.Status, so updating an inactive
            // query makes it active again.
            updateQuery.AddParameter("@status", "1");
            updateQuery.AddParameter("@renderMode", queryDetails.RenderMode.ToString());
            updateQuery.AddParameter("@queryId", queryDetails.Identifier);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

            Context.ElevatePrivilege();

            try
            {
                var affectedRows = dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);

                // Any matched row counts as success and gives back the identifier; an id with no
                // row gives an empty string, not null or an exception.
                if (affectedRows >= 1)
                    return queryDetails.Identifier;
                else
                    return string.Empty;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Removes the row outright rather than marking it inactive, and matches on id alone, so
        /// inactive rows are deleted too; the affected-row count is not checked, so an unknown id
        /// passes silently.
        /// </summary>
        public void DeleteQueryDetails(string queryId)
        {
            // A null or empty id is rejected before any SQL is built, which keeps the statement
            // from running without an id value.
            if (string.IsNullOrEmpty(queryId))
            {
                throw new ArgumentException("Query Identifier cannot be null or empty", "queryId");
            }
            StringBuilder query = new StringBuilder("Delete from Query ");
            DeleteQuery deleteQuery = new DeleteQuery(GetConnectionStringName());
            deleteQuery.Query = query;
            deleteQuery.Condition = new StringBuilder("  Query_Id=@queryId ");

            deleteQuery.AddParameter("@queryId", queryId);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

            Context.ElevatePrivilege();

            try
            {
                dbAccess.ExecuteNonQueryWithOutTenantContext(deleteQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Returns the active query with this id, or a fresh empty QueryDetails when no active row
        /// matches, never null; CopyGlobalReportQuery tells the two apart by the empty Identifier.
        /// </summary>
        public QueryDetails GetQueryDetailsByQueryId(string queryId)
        {
            if (string.IsNullOrEmpty(queryId))
            {
                throw new ArgumentException("Query Identifier cannot be null or empty", "queryId");
            }
            StringBuilder selectCondition = new StringBuilder("SELECT * from Query ");
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = selectCondition;
            // The variable is reused for the WHERE text; the first builder stays attached as
            // SelectCondition, so the two parts remain separate.
            selectCondition = new StringBuilder(" Query_Id=@queryId AND Query_Status =1");
            fetchQuery.FilterCondition = selectCondition;
            fetchQuery.AddParameter("@queryId", queryId);

            IDataReader queryReader = null;

            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();

                queryReader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery);

                QueryDetails queryDetails = new QueryDetails();

                // Query_Id identifies one row, so the loop normally runs once; with no row the
                // empty object created above is returned.
                while (queryReader.Read())
                {
                    queryDetails = ReadQueryDetailsFromReader(queryReader);
                }

                return queryDetails;
            }
            finally
            {
                if (queryReader != null)
                {
                    queryReader.Close();
                }

                Context.ClearPrivilegeElevation();
            }
        }

        ///<summary>
        /// CheckDuplicateName
        /// </summary>
        /// <param name="queryName"></param>
        /// <param name="queryId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public bool CheckDuplicateName(string queryName, string queryId, string tenantId)
        {
            // Counts rows with the given name, leaving out queryId when one is given and limiting
            // to the tenant when one is given; type and status are not filtered, so inactive rows
            // and data-scope queries count as duplicates.
            StringBuilder selectCondition = new StringBuilder("select COUNT(Query_Name) from Query ");
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = selectCondition;
            selectCondition = new StringBuilder(" Query_Name = @queryname");
            fetchQuery.AddParameter("@queryname", queryName);
            if (!string.IsNullOrEmpty(queryId))
            {
                selectCondition.Append(" AND Query_Id <> @queryId ");
                fetchQuery.AddParameter("@queryId", queryId);
            }
            // With an empty tenantId no tenant filter is added, so a name used by any tenant or by
            // a global query counts; for example "Sales" held only by tenant A gives false for
            // tenant B but true for an empty tenant.
            if (!string.IsNullOrEmpty(tenantId))
            {
                selectCondition.Append(" AND Query_TenantId = @tenantId");
                fetchQuery.AddParameter("@tenantId", tenantId);
            }
            fetchQuery.FilterCondition = selectCondition;

            DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

            Context.ElevatePrivilege();

            int queryCount;
            try
            {
                // The COUNT scalar is converted with Convert.ToInt32, and any non-zero count is
                // reported as a duplicate.
                queryCount = Convert.ToInt32(dbAccess.ExecuteScalarWithOutTenantContext(fetchQuery));
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

            return queryCount != 0;
        }


        ///<summary>
        /// CheckDuplicateName
        /// </summary>
        /// <param name="queryName"></param>
        /// <param name="queryId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public bool CheckDuplicateName(string queryName, string queryId, string tenantId, QueryTypes queryType)
        {
            // Same check as the other overload but restricted to one query type and with an empty
            // tenant meaning global rows only instead of all rows.
            StringBuilder selectCondition = new StringBuilder("select COUNT(Query_Name) from Query ");
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = selectCondition;
            selectCondition = new StringBuilder(" Query_Name = @queryname AND Query_Type=@queryType ");
            fetchQuery.AddParameter("@queryname", queryName);
            fetchQuery.AddParameter("@queryType", queryType);
            if (!string.IsNullOrEmpty(queryId))
            {
                // Leaving out queryId lets an edit keep its own name without matching itself.
                selectCondition.Append(" AND Query_Id <> @queryId ");
                fetchQuery.AddParameter("@queryId", queryId);
            }

            // Equality with NULL is never true in SQL, so the second branch is what matches global
            // rows when @tenantId is NULL; for example tenantId "" is bound as DBNull and only
            // NULL-tenant rows are counted.
            selectCondition.Append(" AND (Query_TenantId = @tenantId OR (@tenantId IS NULL AND Query_TenantId IS NULL))");
            if (!string.IsNullOrEmpty(tenantId))
            {

                fetchQuery.AddParameter("@tenantId", tenantId);
            }
            else
            {
                fetchQuery.AddParameter("@tenantId", DBNull.Value);
            }
            fetchQuery.FilterCondition = selectCondition;

            DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

            Context.ElevatePrivilege();

            int queryCount;
            try
            {
                queryCount = Convert.ToInt32(dbAccess.ExecuteScalarWithOutTenantContext(fetchQuery));
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

            return queryCount != 0;
        }

        /// <summary>
        /// Gets audit field values for ids
        /// </summary>
        /// <param name="replacableAuditFieldIds"></param>
        /// <param name="auditFieldDetail"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetAuditFieldValuesForIds(Dictionary<string, List<string>> replacableAuditFieldIds, AuditFields auditFieldDetail)
        {
            // Missing inputs give null rather than an empty dictionary; a dictionary whose lists
            // are all empty passes this check and runs with an empty IN list.
            if (replacableAuditFieldIds == null || replacableAuditFieldIds.Values.Count == 0 || auditFieldDetail == null)
            {
                return null;
            }

            string referenceTable = string.Empty;
            // The schema defaults to dbo when the audit field names none, giving for example
            // "dbo.Users" as the qualified table.
            referenceTable = "dbo.";//Default schema
            if (!string.IsNullOrEmpty(auditFieldDetail.ReferenceTableSchemaName))
                referenceTable = auditFieldDetail.ReferenceTableSchemaName + ".";

            referenceTable += auditFieldDetail.ReferenceTable;

            StringBuilder selectCondition = new StringBuilder("SELECT ");
            // Table and column names are joined into the SQL text from auditFieldDetail, and the
            // aliases auditIds and auditNames are what the reading loop below looks up.
            selectCondition.Append(referenceTable + "." + auditFieldDetail.ReferenceColumn + " AS auditIds , " + referenceTable + "." + auditFieldDetail.DisplayColumn + " AS auditNames");
            selectCondition.Append(" FROM " + referenceTable);
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = selectCondition;

            selectCondition = new StringBuilder();
            selectCondition.Append(" " + referenceTable + "." + auditFieldDetail.ReferenceColumn + " IN (");
            List<string> auditFieldIds = new List<string>();
            // Ids from every list are flattened into one list; repeated ids are kept and each gets
            // its own parameter.
            foreach (KeyValuePair<string, List<string>> auditFields in replacableAuditFieldIds)
            {
                auditFieldIds.AddRange(auditFields.Value);
            }
            List<string> parameterNames = new List<string>();
            for (int index = 0; index < auditFieldIds.Count; index++)
            {
                // Parameters are numbered by position in the flattened list, so lists ["7","9"]
                // and ["4"] become @auditId0, @auditId1, @auditId2 bound to 7, 9 and 4; a null id
                // is bound as an empty string.
                string parameterName = "@auditId" + index;
                parameterNames.Add(parameterName);
                fetchQuery.AddParameter(parameterName, auditFieldIds[index] ?? string.Empty);
            }
            // With no ids the condition becomes IN ('') so the statement stays valid SQL and
            // simply matches nothing that is not an empty string.
            selectCondition.Append(parameterNames.Count > 0 ? string.Join(",", parameterNames) : "''");
            selectCondition.Append(")");

            fetchQuery.FilterCondition = selectCondition;
            IDataReader queryReader = null;
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

                Context.ElevatePrivilege();
                queryReader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery);
                Dictionary<string, string> auditFieldValuesForIds = new Dictionary<string, string>();
                while (queryReader.Read())
                {
                    // The first display name read for an id is kept if the table returns the id
                    // more than once.
                    if (!auditFieldValuesForIds.ContainsKey(queryReader["auditIds"].ToString()))
                    {
                        auditFieldValuesForIds.Add(queryReader["auditIds"].ToString(), queryReader["auditNames"].ToString());
                    }
                }
                return auditFieldValuesForIds;
            }
            finally
            {
                // Unlike GetQueryDetails, the elevation is cleared here before the reader is
                // closed.
                Context.ClearPrivilegeElevation();
                if (queryReader != null)
                {
                    queryReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the display values for the given reference ids
        /// </summary>
        /// <param name="referenceFieldDetails">Reference field details</param>
        /// <param name="refIds">Reference ids</param>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="connectionStringName">Connection string name</param>
        /// <returns>Display values by reference id</returns>
        public Dictionary<string, string> GetReferenceValuesForIds(EntityFieldDetails referenceFieldDetails, List<string> refIds, string tenantId, string connectionStringName)
        {
            // Looks up display names for reference ids in the table named by
            // referenceFieldDetails, on the caller's connection string, adding a tenant filter
            // only when that table has a tenant column.
            StringBuilder selectCondition = new StringBuilder();

            IQueryEntityDAL queryEntityDal = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));

            // The schema comes from IQueryEntityDAL for this table and column and is joined with
            // the table name, so a schema "sales" and table "Customer" give "sales.Customer" to
            // qualify each column.
            string schema = queryEntityDal.GetSchemaForTableAndColumn(referenceFieldDetails.ReferenceColumnName, referenceFieldDetails.ReferenceTableName) + "." + referenceFieldDetails.ReferenceTableName;

            selectCondition.Append("SELECT " + schema + "." + referenceFieldDetails.ReferenceColumnName + " AS identifierValue , " + schema + "." + referenceFieldDetails.DisplayColumnName + " AS nameValue ");
            selectCondition.Append("FROM " + schema + " ");
            FetchQuery fetchQuery = new FetchQuery(connectionStringName);
            fetchQuery.SelectCondition = selectCondition;

            selectCondition = new StringBuilder();
            List<string> parameterNames = new List<string>();
            // Each id gets its own numbered parameter, as @refId0, @refId1 and so on, and a null
            // id is bound as an empty string; an empty refIds list falls back to IN ('').
            for (int index = 0; index < refIds.Count; index++)
            {
                string parameterName = "@refId" + index;
                parameterNames.Add(parameterName);
                fetchQuery.AddParameter(parameterName, refIds[index] ?? string.Empty);
            }
            selectCondition.Append(referenceFieldDetails.ReferenceColumnName + " IN (" + (parameterNames.Count > 0 ? string.Join(",", parameterNames) : "''") + ")");

            // IQueryEntityDAL reports the table's tenant column, and an empty result means the
            // table is read for all tenants.
            string tenantIdColumn = queryEntityDal.GetTenantIdColumn(referenceFieldDetails.ReferenceTableName);
            if (!string.IsNullOrEmpty(tenantIdColumn))
            {
                selectCondition.Append(" AND " + schema + "." + tenantIdColumn + "=@tenantId");
                // A null tenantId is bound as an empty string rather than DBNull.
                fetchQuery.AddParameter("@tenantId", tenantId ?? string.Empty);
            }
            fetchQuery.FilterCondition = selectCondition;
            IDataReader queryReader = null;
            try
            {
                Dictionary<string, string> queryresult = new Dictionary<string, string>();

                DBAccess dbAccess = new DBAccess(connectionStringName, UserIdentity.TenantID);

                Context.ElevatePrivilege();
                queryReader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery);

                while (queryReader.Read())
                {
                    // The first name read for an id is kept when the table returns the id more
                    // than once.
                    if (!queryresult.ContainsKey(queryReader["identifierValue"].ToString()))
                    {
                        queryresult.Add(queryReader["identifierValue"].ToString(), queryReader["nameValue"].ToString());
                    }
                }
                return queryresult;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (queryReader != null)
                {
                    queryReader.Close();
                }
            }
        }


        /// <summary>
        /// Returns every item of the pick-up list named by ReferencePickListId for the tenant,
        /// keyed by item id; the filter uses only the list id and the tenant code.
        /// </summary>
        public Dictionary<string, string> GetPickUpListOfValuesForIds(EntityFieldDetails referenceFieldDetails, List<string> refIds, string tenantId)
        {
            IQueryEntityDAL queryEntityDal = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));
            // The schema for the PickupListValue table is found through one of its columns and
            // prefixed to the table name.
            string schema = queryEntityDal.GetSchemaForTableAndColumn("PickupListValue_ItemName", "PickupListValue") + ".PickupListValue";
            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("SELECT plv.PickupListValue_ItemID,plv.PickupListValue_ItemName ");
            selectCondition.Append(" FROM " + schema + " as plv ");
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = selectCondition;
            selectCondition = new StringBuilder();
            selectCondition.Append("plv.PickupListValue_PickupListID=@pickupListId");
            selectCondition.Append(" AND plv.PickupListValue_TenantCode=@tenantId ");
            // A null list id or tenant is bound as an empty string.
            fetchQuery.AddParameter("@pickupListId", referenceFieldDetails.ReferencePickListId ?? string.Empty);
            fetchQuery.AddParameter("@tenantId", tenantId ?? string.Empty);
            fetchQuery.FilterCondition = selectCondition;
            IDataReader queryReader = null;
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

                Context.ElevatePrivilege();
                Dictionary<string, string> queryresult = new Dictionary<string, string>();
                queryReader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery);
                while (queryReader.Read())
                {
                    if (!queryresult.ContainsKey(queryReader["PickupListValue_ItemID"].ToString()))
                    {
                        queryresult.Add(queryReader["PickupListValue_ItemID"].ToString(), queryReader["PickupListValue_ItemName"].ToString());
                    }
                }
                return queryresult;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (queryReader != null)
                {
                    queryReader.Close();
                }
            }
        }

        /// <summary>
        /// Returns up to ten distinct values of one column for a tenant, optionally those
        /// containing searchValue; schemaTableName must be "schema.table", since without a dot the
        /// [1] index throws IndexOutOfRangeException and text after a second dot is dropped.
        /// </summary>
        public List<string> GetFieldValues(string schemaTableName, string mappedFieldName, string tenantIdColumnName, string searchValue, string connectionStringName, string tenantId)
        {
            string schemaName = schemaTableName.Split('.')[0];
            string tableName = schemaTableName.Split('.')[1];
            // Schema and table are wrapped in brackets, so "dbo.Orders" becomes "[dbo].[Orders]";
            // the column names are bracketed the same way below.
            schemaTableName = string.Format("[{0}].[{1}]", schemaName, tableName);
            StringBuilder selectCondition = new StringBuilder();
            FetchQuery fetchQuery = new FetchQuery(connectionStringName);
            // TOP 10 has no ORDER BY here, so which ten distinct values return is up to the
            // database.
            selectCondition.Append(" SELECT DISTINCT TOP 10 ");
            selectCondition.Append(string.Format(" {0}.[{1}] FROM {0}", schemaTableName, mappedFieldName));
            fetchQuery.SelectCondition = selectCondition;
            StringBuilder filterCondition = new StringBuilder();
            filterCondition.Append(string.Format(" {0}.[{1}] = @tenantId ", schemaTableName, tenantIdColumnName));
            fetchQuery.AddParameter("@tenantId", tenantId);
            if (!String.IsNullOrEmpty(searchValue))
            {
                filterCondition.Append(string.Format(" AND {0}.[{1}] LIKE @searchValue", schemaTableName, mappedFieldName));
                // The search text is wrapped in % for a contains match, so "ab" becomes "%ab%"; %
                // or _ typed in searchValue still act as LIKE wildcards.
                fetchQuery.AddParameter("@searchValue", "%" + searchValue + "%");
            }
            fetchQuery.FilterCondition = filterCondition;
            IDataReader queryReader = null;
            try
            {
                DBAccess dbAccess = new DBAccess(connectionStringName, UserIdentity.TenantID);
                List<string> queryresult = new List<string>();
                Context.ElevatePrivilege();
                queryReader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery);
                while (queryReader.Read())
                {
                    // The value is read by position 0, the only selected column, and a NULL value
                    // becomes an empty string through DBNull.ToString.
                    queryresult.Add(queryReader[0].ToString());
                }
                return queryresult;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (queryReader != null)
                {
                    queryReader.Close();
                }
            }
        }

        /// <summary>
        ///     Copies all queries from a parent tenant to a target tenant
        /// </summary>
        /// <param name="parentTenantId">The tenant id to copy queries from</param>
        /// <param name="targetTenantId">The tenant id to copy queries to</param>
        /// <param name="targetUserId">Target user id</param>
        /// <returns>A count of the copied configurations</returns>
        public int CopyAllQueriesFromParent(string parentTenantId, string targetTenantId, string targetUserId)
        {
            // GetUniqueQueries returns the parent's report query ids, of any status, whose names
            // are not among the target's active report queries; an empty list means nothing is
            // left to copy.
            List<string> validQueries = GetUniqueQueries(parentTenantId, targetTenantId);
            if (validQueries == null || validQueries.Count < 1)
            {
                //Query already exists in target tenant
                return 0;
            }

            // GetAllQueryDetails returns only active queries, so inactive ids from the step above
            // drop out here; for example parent queries "A" active, "B" inactive and "C" active
            // with target holding "C" copy only "A".
            List<QueryDetails> queryDetails = GetAllQueryDetails(parentTenantId).Where(q => validQueries.Contains(q.Identifier)).ToList();
            if (queryDetails == null || queryDetails.Count < 1)
            {
                return 0;
            }

            // All inserts run in one ReadCommitted scope; if any insert throws, Complete is
            // skipped and disposing the uncompleted scope aborts the transaction.
            TransactionScope queriesScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted });
            try
            {
                Context.ElevatePrivilege();

                // Ok, let's copy..
                foreach (QueryDetails queryDetail in queryDetails)
                {
                    InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
                    // Each copy gets a new row with the target tenant, the server's current date
                    // and active status; Query_RenderMode is not among the inserted columns.
                    insertQuery.Columns = new StringBuilder(" (Query_Name,Query_Description,Query_XmlQuery,Query_TenantId,Query_CreatedBy,Query_CreatedOn,Query_Status,Query_Type) ");
                    insertQuery.Values = new StringBuilder(" (@name,@description,@query,@tenantId,@addedBy,getdate(),@status,@type) ");
                    insertQuery.PrimaryTableName = "Query";
                    insertQuery.AddParameter("@name", queryDetail.Name);
                    insertQuery.AddParameter("@description", queryDetail.Description);
                    insertQuery.AddParameter("@query", queryDetail.XmlQueryInfo);
                    insertQuery.AddParameter("@type", queryDetail.QueryType);
                    insertQuery.AddParameter("@tenantId", targetTenantId);
                    // The creator falls back to the current user when no targetUserId is supplied.
                    insertQuery.AddParameter("@addedBy", string.IsNullOrEmpty(targetUserId) ? UserIdentity.UserId : targetUserId);
                    insertQuery.AddParameter("@status", true);

                    DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                    dbAccess.ExecuteNonQuery(insertQuery);
                }

                queriesScope.Complete();
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (queriesScope != null) queriesScope.Dispose();
            }

            // Returns the number of queries selected for copying, which equals the rows inserted
            // when no insert throws.
            return queryDetails.Count;
        }
        /// <summary>
        ///     Copies all global report queries to target tenant
        /// </summary>        
        /// <param name="targetTenantId">The tenant id to copy queries to</param>
        /// <param name="targetUserId">Target user id</param>
        /// <returns>A count of the copied configurations</returns>
        public int CopyAllGlobalReportQueries(string targetTenantId, string targetUserId)
        {
            // GetUniqueGlobalReportQueries returns global report ids, of any status, whose names
            // the target tenant does not already use in an active report query.
            List<string> validQueries = GetUniqueGlobalReportQueries(targetTenantId);
            if (validQueries == null || validQueries.Count < 1)
            {
                //Query already exists in target tenant
                return 0;
            }

            // GetAllGlobalReportQueries returns only active globals, so inactive global ids from
            // the step above are not copied.
            List<QueryDetails> queryDetails = GetAllGlobalReportQueries().Values.Where(q => validQueries.Contains(q.Identifier)).ToList();
            if (queryDetails == null || queryDetails.Count < 1)
            {
                return 0;
            }

            TransactionScope queriesScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted });
            try
            {
                Context.ElevatePrivilege();

                // Ok, let's copy..
                foreach (QueryDetails queryDetail in queryDetails)
                {
                    InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
                    insertQuery.Columns = new StringBuilder(" (Query_Name,Query_Description,Query_XmlQuery,Query_TenantId,Query_CreatedBy,Query_CreatedOn,Query_Status,Query_Type) ");
                    insertQuery.Values = new StringBuilder(" (@name,@description,@query,@tenantId,@addedBy,getdate(),@status,@type) ");
                    insertQuery.PrimaryTableName = "Query";
                    insertQuery.AddParameter("@name", queryDetail.Name);
                    insertQuery.AddParameter("@description", queryDetail.Description);
                    insertQuery.AddParameter("@query", queryDetail.XmlQueryInfo);
                    insertQuery.AddParameter("@type", queryDetail.QueryType);
                    insertQuery.AddParameter("@tenantId", targetTenantId);
                    insertQuery.AddParameter("@addedBy", string.IsNullOrEmpty(targetUserId) ? UserIdentity.UserId : targetUserId);
                    insertQuery.AddParameter("@status", true);

                    DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                    dbAccess.ExecuteNonQuery(insertQuery);
                }

                queriesScope.Complete();
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (queriesScope != null) queriesScope.Dispose();
            }

            return queryDetails.Count;
        }
        /// <summary>
        /// A query is copiable if it is not already copied in to the target tenant
        /// </summary>
        /// <param name="queryId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public bool IsGlobalQueryCopiable(string queryId, string tenantId)
        {
            // Counts the tenant's active report queries that share the name of the active report
            // query with id queryId; none means the query can be copied.
            StringBuilder selectCondition = new StringBuilder("SELECT COUNT(*) FROM Query ");
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = selectCondition;
            selectCondition = new StringBuilder();
            // If queryId matches no active report query, the sub-select yields NULL, the name
            // comparison never holds, the count is 0, and the method returns true.
            selectCondition.Append("Query_Name = (SELECT Query_Name FROM Query WHERE Query_Id=@queryId AND Query_Type=@type AND Query_Status=@status)");
            selectCondition.Append(" AND Query_TenantId=@tenantId AND Query_Status=@status AND Query_Type=@type");
            fetchQuery.FilterCondition = selectCondition;
            fetchQuery.AddParameter("@type", QueryTypes.ReportQuery);
            fetchQuery.AddParameter("@queryId", queryId);
            fetchQuery.AddParameter("@status", 1);
            fetchQuery.AddParameter("@tenantId", tenantId);

            try
            {
                Context.ElevatePrivilege();
                var data = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID).ExecuteScalar(fetchQuery);
                // The scalar is parsed through its text, so a count of 0 gives true and any
                // positive count gives false.
                return (int.Parse((data.ToString())) > 0) ? false : true;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        ///     Copies a query to target from global report queries
        /// </summary>        
        /// <param name="queryId">The query identifier to copy queries to</param>
        /// <param name="targetTenantId">The tenant id to copy queries to</param>
        /// <param name="targetUserId">Target user id</param>
        /// <returns>returns number of Queries copied</returns>
        public int CopyGlobalReportQuery(string queryId, string targetTenantId, string targetUserId)
        {
            // Copies one global report query into the target tenant, returning 0 unless the id is
            // among the global queries whose name the tenant does not yet use.
            List<string> validQueries = GetUniqueGlobalReportQueries(targetTenantId);
            if (validQueries == null || validQueries.Count < 1 || !(validQueries.Contains(queryId)))
            {
                //Query already exists in target tenant
                return 0;
            }

            // Only an active query is loaded. For an inactive one, this returns an empty
            // QueryDetails, and nothing is copied.
            QueryDetails queryDetails = GetQueryDetailsByQueryId(queryId);
            if (string.IsNullOrEmpty(queryDetails.Identifier))
            {
                return 0;
            }

            
                // A single insert needs no TransactionScope, unlike the bulk copies.
                InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
                insertQuery.Columns = new StringBuilder(" (Query_Name,Query_Description,Query_XmlQuery,Query_TenantId,Query_CreatedBy,Query_CreatedOn,Query_Status,Query_Type) ");
                insertQuery.Values = new StringBuilder(" (@name,@description,@query,@tenantId,@addedBy,getdate(),@status,@type) ");
                insertQuery.PrimaryTableName = "Query";
                insertQuery.AddParameter("@name", queryDetails.Name);
                insertQuery.AddParameter("@description", queryDetails.Description);
                insertQuery.AddParameter("@query", queryDetails.XmlQueryInfo);
                insertQuery.AddParameter("@type", queryDetails.QueryType);
                insertQuery.AddParameter("@tenantId", targetTenantId);
                insertQuery.AddParameter("@addedBy", string.IsNullOrEmpty(targetUserId) ? UserIdentity.UserId : targetUserId);
                insertQuery.AddParameter("@status", true);

                try
                {
                    Context.ElevatePrivilege();
                    DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                    // The result is the affected-row count reported by ExecuteNonQuery for this
                    // one insert.
                    return dbAccess.ExecuteNonQuery(insertQuery);
                }
                finally
                {
                    Context.ClearPrivilegeElevation();
                }
            
            
        }

        /// <summary>
        /// Lists ids of global report queries, of any status, whose name is not used by an active
        /// report query of the target tenant.
        /// </summary>
        private List<string> GetUniqueGlobalReportQueries(string targetTenantId)
        {
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = new StringBuilder("SELECT Query_Id FROM Query  "), FilterCondition = new StringBuilder(" Query_TenantId IS NULL AND Query_Type=@type AND Query_Name NOT IN (SELECT Query_Name from Query WHERE Query_TenantId=@ttenantId AND Query_Status=1 AND Query_Type=@type)") };
            fetchQuery.AddParameter("@type", QueryTypes.ReportQuery);
            fetchQuery.AddParameter("@ttenantId ", targetTenantId);
            return GetUniqueQueryIds(fetchQuery);
        }


        /// <summary>
        /// Collects the Query_Id column of each row in read order, without removing duplicates,
        /// running through ExecuteReader.
        /// </summary>
        private static List<string> GetUniqueQueryIds(FetchQuery fetchQuery)
        {
            IDataReader queryReader = null;

            try
            {
                Context.ElevatePrivilege();

                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

                queryReader = dbAccess.ExecuteReader(fetchQuery);

                List<string> queries = new List<string>();

                while (queryReader.Read())
                {
                    queries.Add(queryReader["Query_Id"].ToString());
                }

                return queries;
            }
            finally
            {
                Context.ClearPrivilegeElevation();

                if (queryReader != null)
                {
                    queryReader.Close();
                }
            }
        }

        /// <summary>
        /// Every method uses this fixed name except GetReferenceValuesForIds and GetFieldValues,
        /// which take one from the caller.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Maps the reader's current row, so the caller must already have called Read and got true;
        /// a null reader gives null, and text columns holding NULL become empty strings through
        /// ToString.
        /// </summary>
        private static QueryDetails ReadQueryDetailsFromReader(IDataReader reader)
        {
            if (reader == null)
                return null;

            QueryDetails queryDetails = new QueryDetails
            {
                Name = reader["Query_Name"].ToString(),
                QueryType = DbHelper.ToEnum<QueryTypes>(reader, "Query_Type"),
                Description = reader["Query_Description"].ToString(),
                RenderMode = DbHelper.ToEnum<QueryRenderMode>(reader, "Query_RenderMode"),
                TenantId = DbHelper.ToNullableString(reader, "Query_TenantId"),
                Identifier = reader["Query_Id"].ToString(),
                XmlQueryInfo = reader["Query_XmlQuery"].ToString(),
                CreatedBy = reader["Query_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(reader, "Query_CreatedOn"),
                UpdatedBy = reader["Query_UpdatedBy"].ToString(),
                UpdatedOn = DbHelper.ToDateTime(reader, "Query_UpdatedOn"),
                Status = DbHelper.ToBool(reader, "Query_Status")
            };

            // A tenant id that DbHelper.ToNullableString returns as null or empty marks the query
            // as global, matching how InsertQueryDetails and UpdateQueryDetails store a global
            // query as NULL.
            queryDetails.IsGlobal = string.IsNullOrEmpty(queryDetails.TenantId);

            return queryDetails;
        }

        /// <summary>
        /// Lists ids of the parent tenant's report queries, of any status, whose name the target
        /// tenant does not use in an active report query; for example parent "A" and "B" with
        /// target holding "B" gives only A's id.
        /// </summary>
        private static List<string> GetUniqueQueries(string parentTenantId, string targetTenantId)
        {
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = new StringBuilder("SELECT Query_Id FROM Query  ");
            fetchQuery.FilterCondition = new StringBuilder("Query_TenantId=@ptenantId AND Query_Type=@type AND Query_Name NOT IN (SELECT Query_Name from Query where Query_TenantId=@ttenantId AND Query_Status=1 AND Query_Type=@type)");
            fetchQuery.AddParameter("@ptenantId", parentTenantId);
            fetchQuery.AddParameter("@type", QueryTypes.ReportQuery);
            fetchQuery.AddParameter("@ttenantId ", targetTenantId);

            IDataReader queryReader = null;

            try
            {
                Context.ElevatePrivilege();

                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);

                queryReader = dbAccess.ExecuteReader(fetchQuery);

                List<string> queries = new List<string>();

                while (queryReader.Read())
                {
                    queries.Add(queryReader["Query_Id"].ToString());
                }

                return queries;
            }
            finally
            {
                Context.ClearPrivilegeElevation();

                if (queryReader != null)
                {
                    queryReader.Close();
                }
            }

        }
    }
}
