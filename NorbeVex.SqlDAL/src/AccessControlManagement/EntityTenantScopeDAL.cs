/*
 * Reads and rewrites a tenant's per-entity data-scope settings in the EntityTenantScope table. The
 * three read methods build parameterized SQL that joins each EntityTenantScope row to up to three
 * TenantScope rows (view, edit, delete) and to an EntityBasedTenantScope bridge condition. Each of
 * them hands its rows to ReadEntityTenantScopeFromReader, which depends on the column names and
 * aliases those queries produce. UpdateEntityTenantScope replaces a tenant's settings by deleting
 * every row for the tenant and then inserting one row per supplied entity, with both steps inside
 * one transaction scope. Every database handle comes from CelloDbFactory under the single name
 * returned by GetConnectionStringName.
 */
#region Using directives
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Transactions;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Library.DataAccessLayer;
#endregion
namespace NorbeVex.SqlDAL.AccessControlManagement
{
    /// <summary>
    /// Handles DB operation related to data scope
    /// </summary>
    public class EntityTenantScopeDAL : IEntityTenantScopeDAL
    {
        /// <summary>
        /// Gets the entity tenant scope by Entity id
        /// </summary>
        /// <param name="entityId">The entityId</param>
        /// <param name="tenantId">The tenantId</param>
        /// <returns>EntityTenantScope</returns>
        public EntityTenantScope GetEntityTenantScopeByEntity(string entityId, string tenantId)
        {
            // Both ids are checked before any database work is done, so a null or empty id fails
            // here and not inside the query.
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);

            // Each TenantScope join aliases its columns with a View, Edit or Delete prefix so the
            // reader can tell the three scopes apart. The joins are outer, so the entity row is
            // still returned when a scope id is NULL or points to an inactive scope. In that case
            // the aliased columns come back NULL. The main row and every joined row must carry the
            // status bound to @status.
            const string queryString = @"Select ETS.*,
VTS.TenantScope_Id as ViewTenantScope_Id,
VTS.TenantScope_Name as ViewTenantScope_Name,
VTS.TenantScope_Description as ViewTenantScope_Description,
VTS.TenantScope_FilterQuery as ViewTenantScope_FilterQuery,
UTS.TenantScope_Id as EditTenantScope_Id,
UTS.TenantScope_Name as EditTenantScope_Name,
UTS.TenantScope_Description as EditTenantScope_Description,
UTS.TenantScope_FilterQuery as EditTenantScope_FilterQuery,
DTS.TenantScope_Id as DeleteTenantScope_Id,
DTS.TenantScope_Name as DeleteTenantScope_Name,
DTS.TenantScope_Description as DeleteTenantScope_Description,
DTS.TenantScope_FilterQuery as DeleteTenantScope_FilterQuery,
EBTS.EntityBasedTenantScope_BridgeCondition from EntityTenantScope ETS left outer join TenantScope VTS on VTS.TenantScope_Id = ETS.EntityTenantScope_ViewTenantScopeId and VTS.TenantScope_Status = @status
left outer join TenantScope UTS on UTS.TenantScope_Id = ETS.EntityTenantScope_EditTenantScopeId and UTS.TenantScope_Status = @status
left outer join TenantScope DTS on DTS.TenantScope_Id = ETS.EntityTenantScope_DeleteTenantScopeId and DTS.TenantScope_Status = @status
left outer join EntityBasedTenantScope EBTS on EBTS.EntityBasedTenantScope_EntityId = ETS.EntityTenantScope_EntityId and EBTS.EntityBasedTenantScope_Status =@status
where EntityTenantScope_EntityId=@entityId and EntityTenantScope_TenantId=@tenantId and EntityTenantScope_Status=@status";

            // The class holds no fields, so each call creates its own Database handle from the
            // shared connection string name.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString;
            dbCommand.CommandType = CommandType.Text;
            // Parameters come from the provider factory so they match the provider behind the
            // Database. Only @entityId sets an explicit DbType; the other parameters leave the
            // type to the provider.
            DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@entityId";
            dbParameter.Value = entityId;
            dbParameter.DbType = DbType.String;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            // The single @status value of true is used by every status test in the query, so only
            // rows flagged active take part.
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);


            EntityTenantScope entityTenantScope = null;
            IDataReader dataReader = null;

            try
            {
                dataReader = database.ExecuteReader(dbCommand);

                // Only the first row is mapped. If several active bridge rows exist for the
                // entity, the join yields several rows and the extra ones are ignored. With no
                // matching row the method returns null.
                if (dataReader.Read())
                {
                    entityTenantScope = ReadEntityTenantScopeFromReader(dataReader);
                }

                dataReader.Close();
            }
            finally
            {
                // The reader is closed on the normal path above and again here, which also covers
                // an exception thrown by Read or by the mapping.
                if (dataReader != null)
                    dataReader.Close();
            }

            return entityTenantScope;
        }

        /// <summary>
        /// Gets all the entity tenant scope details by Tenant ID  
        /// </summary>
        /// <param name="tenantId">The tenantId</param>
        /// <returns>Dictionary object (key = entityId, value = EntityTenantScope)</returns>
        public Dictionary<string, EntityTenantScope> GetAllEntityTenantScope(string tenantId)
        {
            // This dictionary stays null only if ExecuteReader throws, and then the exception
            // propagates anyway. Otherwise the caller gets a dictionary, which is empty when the
            // tenant has no active rows.
            Dictionary<string, EntityTenantScope> entityTenantScopeList = null;
            Guard.NullOrEmpty("tenantId", tenantId);

            // This query has the same joins and aliases as the single-entity query but filters
            // only on tenant and status, so it can yield several rows for each entity.
            const string queryString = @"Select ETS.*,
VTS.TenantScope_Id as ViewTenantScope_Id,
VTS.TenantScope_Name as ViewTenantScope_Name,
VTS.TenantScope_Description as ViewTenantScope_Description,
VTS.TenantScope_FilterQuery as ViewTenantScope_FilterQuery,
UTS.TenantScope_Id as EditTenantScope_Id,
UTS.TenantScope_Name as EditTenantScope_Name,
UTS.TenantScope_Description as EditTenantScope_Description,
UTS.TenantScope_FilterQuery as EditTenantScope_FilterQuery,
DTS.TenantScope_Id as DeleteTenantScope_Id,
DTS.TenantScope_Name as DeleteTenantScope_Name,
DTS.TenantScope_Description as DeleteTenantScope_Description,
DTS.TenantScope_FilterQuery as DeleteTenantScope_FilterQuery,
EBTS.EntityBasedTenantScope_BridgeCondition from EntityTenantScope ETS left outer join TenantScope VTS on VTS.TenantScope_Id = ETS.EntityTenantScope_ViewTenantScopeId and VTS.TenantScope_Status = @status
left outer join TenantScope UTS on UTS.TenantScope_Id = ETS.EntityTenantScope_EditTenantScopeId and UTS.TenantScope_Status = @status
left outer join TenantScope DTS on DTS.TenantScope_Id = ETS.EntityTenantScope_DeleteTenantScopeId and DTS.TenantScope_Status = @status
left outer join EntityBasedTenantScope EBTS on EBTS.EntityBasedTenantScope_EntityId = ETS.EntityTenantScope_EntityId and EBTS.EntityBasedTenantScope_Status =@status
where EntityTenantScope_TenantId=@tenantId and EntityTenantScope_Status=@status";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString;
            dbCommand.CommandType = CommandType.Text;
            DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);


            EntityTenantScope entityTenantScope = null;
            IDataReader dataReader = null;

            try
            {
                dataReader = database.ExecuteReader(dbCommand);

                entityTenantScopeList = new Dictionary<string, EntityTenantScope>();

                while (dataReader.Read())
                {
                    entityTenantScope = ReadEntityTenantScopeFromReader(dataReader);
                    // Entries are keyed by entity id, and the first row read for an entity wins.
                    // Later rows for the same entity, such as extra bridge-condition matches, are
                    // skipped instead of throwing on a duplicate key. For example, rows for
                    // entities A, A, B give two entries, with A taken from the first row.
                    if (!entityTenantScopeList.ContainsKey(entityTenantScope.EntityId))
                    {
                        entityTenantScopeList.Add(entityTenantScope.EntityId, entityTenantScope);
                    }
                }

                dataReader.Close();
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }

            return entityTenantScopeList;
        }


        /// <summary>
        /// Gets the default entity tenant scope for entity by EntityId
        /// </summary>
        ///<param name="entityId">The entityId</param>
        /// <returns>EntityTenantScope</returns>
        public EntityTenantScope GetDefaultEntityTenantScope(string entityId)
        {
            // The query starts from TenantScope through a right outer join, so the fixed scope row
            // comes back even when no EntityTenantScope row references it. In that case the ETS
            // columns are NULL and map to empty strings. The TS status test sits in the join
            // condition, so it only limits which ETS rows match and does not filter the scope row
            // itself. The same TS columns are aliased three times, so the view, edit and delete
            // scopes all describe that one scope.
            const string queryString = @"Select ETS.*,TS.*,
TS.TenantScope_Id as ViewTenantScope_Id,
TS.TenantScope_Name as ViewTenantScope_Name,
TS.TenantScope_Description as ViewTenantScope_Description,
TS.TenantScope_FilterQuery as ViewTenantScope_FilterQuery,
TS.TenantScope_Id as EditTenantScope_Id,
TS.TenantScope_Name as EditTenantScope_Name,
TS.TenantScope_Description as EditTenantScope_Description,
TS.TenantScope_FilterQuery as EditTenantScope_FilterQuery,
TS.TenantScope_Id as DeleteTenantScope_Id,
TS.TenantScope_Name as DeleteTenantScope_Name,
TS.TenantScope_Description as DeleteTenantScope_Description,
TS.TenantScope_FilterQuery as DeleteTenantScope_FilterQuery,
EBTS.EntityBasedTenantScope_BridgeCondition from EntityTenantScope ETS right outer join TenantScope TS on TS.TenantScope_Id = ETS.EntityTenantScope_TenantScopeId and TS.TenantScope_Status = @status left outer join EntityBasedTenantScope EBTS on EBTS.EntityBasedTenantScope_EntityId = @entityId and EBTS.EntityBasedTenantScope_Status =@status where  TS.TenantScope_Id = @tenantScopeId";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString;
            dbCommand.CommandType = CommandType.Text;
            DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantScopeId";
            // The scope looked up is the fixed id given here; it is not derived from entityId.
            dbParameter.Value = "52e4a5ee-db8f-e111-95b3-000c29c8e241";//default tenantscopeid
            dbCommand.Parameters.Add(dbParameter);
            dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@entityId";
            // The bridge condition is joined on this argument directly, not on an ETS column, so
            // entityId only chooses which active bridge condition accompanies the scope.
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);


            EntityTenantScope entityTenantScope = null;
            IDataReader dataReader = null;

            try
            {
                dataReader = database.ExecuteReader(dbCommand);



                // Only the first row is mapped. Because the WHERE clause tests only the scope id,
                // the result is null only when no TenantScope row has that id.
                if (dataReader.Read())
                {
                    entityTenantScope = ReadEntityTenantScopeFromReader(dataReader);
                }

                dataReader.Close();
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }

            return entityTenantScope;

        }


        /// <summary>
        /// Updates the entity tenant scope details by Tenant ID 
        /// </summary>
        /// <param name="tenantId">Tenant Id for which the entity tenant scopes need to update</param>
        /// <param name="entityTenantScopeList">Entity tenant scopes keyed by entity id</param>
        public void UpdateEntityTenantScope(string tenantId, System.Collections.Generic.Dictionary<string, EntityTenantScope> entityTenantScopeList)
        {

            // ReadCommitted isolation is applied. With Required, the scope joins an ambient
            // transaction when one already exists and otherwise starts a new one.
            var transactionOptions = new System.Transactions.TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);

            using (transactionScope)
            {
                //Delete existing records
                DeleteEntityTenantScope(tenantId);
                //Insert new records
                if (entityTenantScopeList.Count > 0)
                    AddEntityTenantScope(tenantId, entityTenantScopeList);
                // Complete marks the scope to commit when it is disposed. If an exception skips
                // this line, disposing the scope aborts the transaction, and the delete and
                // inserts enlisted in it are rolled back.
                transactionScope.Complete();
            }
        }
        /// <summary>
        /// Delete the entity tenant scope details by Tenant ID
        /// </summary>
        /// <param name="tenantId">Tenant Id for which need to delete</param>
        static void DeleteEntityTenantScope(string tenantId)
        {
            // The delete removes every row for the tenant, whatever its status.
            const string queryString = "DELETE FROM EntityTenantScope WHERE EntityTenantScope_TenantId=@tenantId";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString;
            dbCommand.CommandType = CommandType.Text;
            DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            database.ExecuteNonQuery(dbCommand);
        }
        /// <summary>
        /// Adding the Entity Tenant Scope details
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="entityTenantScopeList">Entity Tenant Scope List for the respective tenant</param>
        static void AddEntityTenantScope(string tenantId, System.Collections.Generic.Dictionary<string, EntityTenantScope> entityTenantScopeList)
        {
            // CreatedOn comes from the database server's getdate(), not from the client clock.
            // Status is always written as true.
            const string queryString = "Insert into EntityTenantScope ( " +
               "EntityTenantScope_TenantId, EntityTenantScope_EntityId,EntityTenantScope_ViewTenantScopeId,EntityTenantScope_EditTenantScopeId,EntityTenantScope_DeleteTenantScopeId,EntityTenantScope_ViewSelectiveTenant,EntityTenantScope_DeleteSelectiveTenant,EntityTenantScope_EditSelectiveTenant,EntityTenantScope_CreatedBy,"
               + "EntityTenantScope_CreatedOn,EntityTenantScope_Status) values (@tenantId,@entityId,@viewTenantScopeId,@editTenantScopeId,@deleteTenantScopeId,@entityTenantScope_ViewSelectiveTenant,@entityTenantScope_DeleteSelectiveTenant,@entityTenantScope_EditSelectiveTenant,@createdBy,getdate(),@status)";


            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString;
            dbCommand.CommandType = CommandType.Text;
            DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdBy";
            // The creating user is read once from UserIdentity.UserId and stamped on every row in
            // the batch.
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = database.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            // One command is reused and run once per entity. The dictionary keys are not used;
            // each row's entity id comes from the value's EntityId.
            foreach (EntityTenantScope entityTenantScope in entityTenantScopeList.Values)
            {

                // Parameters are added on the first pass and only their values are replaced on
                // later passes, so each name appears once in the command's collection.
                if (dbCommand.Parameters.Contains("@entityId"))
                {
                    dbCommand.Parameters["@entityId"].Value = entityTenantScope.EntityId;
                }
                else
                {
                    dbParameter = database.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@entityId";
                    dbParameter.Value = entityTenantScope.EntityId;
                    dbCommand.Parameters.Add(dbParameter);
                }

                // Each column value starts as DBNull so that a missing setting is stored as NULL.
                object viewTenantScopeId = DBNull.Value;
                object editTenantScopeId = DBNull.Value;
                object deleteTenantScopeId = DBNull.Value;
                object entityTenantScope_ViewSelectiveTenant = DBNull.Value;
                object entityTenantScope_EditSelectiveTenant = DBNull.Value;
                object entityTenantScope_DeleteSelectiveTenant = DBNull.Value;

                // Null or empty strings become database NULL. For example, a ViewTenantScopeId of
                // "" is stored as NULL, later joins to no scope, and reads back as "" with no
                // ViewTenantScope object.
                viewTenantScopeId = string.IsNullOrEmpty(entityTenantScope.ViewTenantScopeId) ? (object)DBNull.Value : entityTenantScope.ViewTenantScopeId;
                editTenantScopeId = string.IsNullOrEmpty(entityTenantScope.EditTenantScopeId) ? (object)DBNull.Value : entityTenantScope.EditTenantScopeId;
                deleteTenantScopeId = string.IsNullOrEmpty(entityTenantScope.DeleteTenantScopeId) ? (object)DBNull.Value : entityTenantScope.DeleteTenantScopeId;

                entityTenantScope_ViewSelectiveTenant = string.IsNullOrEmpty(entityTenantScope.ViewSelectiveTenant) ? (object)DBNull.Value : entityTenantScope.ViewSelectiveTenant;
                entityTenantScope_EditSelectiveTenant = string.IsNullOrEmpty(entityTenantScope.EditSelectiveTenant) ? (object)DBNull.Value : entityTenantScope.EditSelectiveTenant;
                entityTenantScope_DeleteSelectiveTenant = string.IsNullOrEmpty(entityTenantScope.DeleteSelectiveTenant) ? (object)DBNull.Value : entityTenantScope.DeleteSelectiveTenant;

                // The six scope parameters are always added together in the branch below, so
                // testing for one of them decides for all six.
                if (dbCommand.Parameters.Contains("@viewTenantScopeId"))
                {
                    dbCommand.Parameters["@viewTenantScopeId"].Value = viewTenantScopeId;
                    dbCommand.Parameters["@editTenantScopeId"].Value = editTenantScopeId;
                    dbCommand.Parameters["@deleteTenantScopeId"].Value = deleteTenantScopeId;

                    dbCommand.Parameters["@entityTenantScope_ViewSelectiveTenant"].Value = entityTenantScope_ViewSelectiveTenant;
                    dbCommand.Parameters["@entityTenantScope_EditSelectiveTenant"].Value = entityTenantScope_EditSelectiveTenant;
                    dbCommand.Parameters["@entityTenantScope_DeleteSelectiveTenant"].Value = entityTenantScope_DeleteSelectiveTenant;

                }
                else
                {
                    dbParameter = database.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@viewTenantScopeId";
                    dbParameter.Value = viewTenantScopeId;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = database.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@editTenantScopeId";
                    dbParameter.Value = editTenantScopeId;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = database.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@deleteTenantScopeId";
                    dbParameter.Value = deleteTenantScopeId;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = database.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@entityTenantScope_ViewSelectiveTenant";
                    dbParameter.Value = entityTenantScope_ViewSelectiveTenant;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = database.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@entityTenantScope_EditSelectiveTenant";
                    dbParameter.Value = entityTenantScope_EditSelectiveTenant;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = database.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@entityTenantScope_DeleteSelectiveTenant";
                    dbParameter.Value = entityTenantScope_DeleteSelectiveTenant;
                    dbCommand.Parameters.Add(dbParameter);

                }

                // Each insert runs as its own statement. When called from UpdateEntityTenantScope,
                // the inserts belong to the same transaction scope as the preceding delete.
                database.ExecuteNonQuery(dbCommand);
            }
        }
        /// <summary>
        /// Getting the connection string name for the database
        /// </summary>
        /// <returns>Connection string Name</returns>
        static string GetConnectionStringName()
        {
            // Every method in this class opens its database through this one connection string
            // name.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Read Entity Tenant Scope From Reader
        /// </summary>
        /// <param name="dataReader">Data reader</param>
        /// <returns>EntityTenantScope</returns>
        private static EntityTenantScope ReadEntityTenantScopeFromReader(IDataReader dataReader)
        {
            // Columns are read by name, so any query passed here must supply every column named
            // below, including the aliased scope columns and the bridge condition.
            EntityTenantScope entityTenantScope = new EntityTenantScope();

            // DBNull.ToString() yields an empty string, so NULL values in these unconditional
            // fields become "" rather than null.
            entityTenantScope.Id = dataReader["EntityTenantScope_Id"].ToString();
            entityTenantScope.TenantId = dataReader["EntityTenantScope_TenantId"].ToString();
            entityTenantScope.EntityId = dataReader["EntityTenantScope_EntityId"].ToString();
            entityTenantScope.ViewTenantScopeId = dataReader["EntityTenantScope_ViewTenantScopeId"].ToString();
            entityTenantScope.EditTenantScopeId = dataReader["EntityTenantScope_EditTenantScopeId"].ToString();
            entityTenantScope.DeleteTenantScopeId = dataReader["EntityTenantScope_DeleteTenantScopeId"].ToString();

            entityTenantScope.CreatedBy = dataReader["EntityTenantScope_CreatedBy"].ToString();
            // The IsNullOrEmpty checks skip NULL columns and leave the model's default value,
            // which avoids converting DBNull to a date or boolean.
            if (!string.IsNullOrEmpty(dataReader["EntityTenantScope_CreatedOn"].ToString()))
                entityTenantScope.CreatedOn = Convert.ToDateTime(dataReader["EntityTenantScope_CreatedOn"]);

            if (!string.IsNullOrEmpty(dataReader["EntityTenantScope_ViewSelectiveTenant"].ToString()))
                entityTenantScope.ViewSelectiveTenant = dataReader["EntityTenantScope_ViewSelectiveTenant"].ToString();
            if (!string.IsNullOrEmpty(dataReader["EntityTenantScope_EditSelectiveTenant"].ToString()))
                entityTenantScope.EditSelectiveTenant = dataReader["EntityTenantScope_EditSelectiveTenant"].ToString();
            if (!string.IsNullOrEmpty(dataReader["EntityTenantScope_DeleteSelectiveTenant"].ToString()))
                entityTenantScope.DeleteSelectiveTenant = dataReader["EntityTenantScope_DeleteSelectiveTenant"].ToString();
            if (!string.IsNullOrEmpty(dataReader["EntityTenantScope_UpdatedBy"].ToString()))
                entityTenantScope.UpdatedBy = dataReader["EntityTenantScope_UpdatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["EntityTenantScope_UpdatedOn"].ToString()))
                entityTenantScope.UpdatedOn = Convert.ToDateTime(dataReader["EntityTenantScope_UpdatedOn"]);
            // Status is converted from its string form. For example, a bit value of true becomes
            // "True" and then true.
            if (!string.IsNullOrEmpty(dataReader["EntityTenantScope_Status"].ToString()))
                entityTenantScope.Status = Convert.ToBoolean(dataReader["EntityTenantScope_Status"].ToString());

            // A nested TenantScope is built only when the outer join matched an active scope. A
            // NULL id leaves ViewTenantScope unset, and the same rule applies to the edit and
            // delete scopes below.
            if (!string.IsNullOrEmpty(dataReader["ViewTenantScope_Id"].ToString()))
            {
                entityTenantScope.ViewTenantScope = new TenantScope()
                {
                    Id = dataReader["ViewTenantScope_Id"].ToString(),
                    Name = dataReader["ViewTenantScope_Name"].ToString(),
                    Description = dataReader["ViewTenantScope_Description"].ToString(),
                    FilterQuery = dataReader["ViewTenantScope_FilterQuery"].ToString()
                };
            }
            if (!string.IsNullOrEmpty(dataReader["EditTenantScope_Id"].ToString()))
            {
                entityTenantScope.EditTenantScope = new TenantScope()
                {
                    Id = dataReader["EditTenantScope_Id"].ToString(),
                    Name = dataReader["EditTenantScope_Name"].ToString(),
                    Description = dataReader["EditTenantScope_Description"].ToString(),
                    FilterQuery = dataReader["EditTenantScope_FilterQuery"].ToString()
                };
            }
            if (!string.IsNullOrEmpty(dataReader["DeleteTenantScope_Id"].ToString()))
            {
                entityTenantScope.DeleteTenantScope = new TenantScope()
                {
                    Id = dataReader["DeleteTenantScope_Id"].ToString(),
                    Name = dataReader["DeleteTenantScope_Name"].ToString(),
                    Description = dataReader["DeleteTenantScope_Description"].ToString(),
                    FilterQuery = dataReader["DeleteTenantScope_FilterQuery"].ToString()
                };
            }
            // This object is always created, even when no bridge row matched. In that case
            // BridgeCondition is an empty string, so callers never see a null
            // EntityBasedTenantScope from this method.
            entityTenantScope.EntityBasedTenantScope = new EntityBasedTenantScope()
            {
                BridgeCondition = dataReader["EntityBasedTenantScope_BridgeCondition"].ToString()
            };

            return entityTenantScope;
        }
    }
}
