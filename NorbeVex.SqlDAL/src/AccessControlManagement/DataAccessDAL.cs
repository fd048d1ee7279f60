/*
 * Reads data-scope settings through one fixed connection string name and runs caller-supplied SQL
 * that applies those scopes. The methods that read the settings (view privileges, entity-to-scope
 * bridges, data scopes, dynamic variables) open the database through CelloDbFactory with only the
 * connection name. The methods that run caller text also pass UserIdentity.TenantID, so the
 * database is opened differently for them. Every method builds its own Database and DbCommand,
 * runs one reader or scalar, maps columns by name into model objects, and closes any reader in a
 * finally block. Two private helpers hold the shared row-to-object mapping for DataScope and
 * DynamicVariable rows, and GetConnectionStringName supplies the name wherever a caller gives
 * none.
 */
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Model.DataManagement;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace NorbeVex.SqlDAL.AccessControlManagement
{
    /// <summary>
    /// The Class which encapsulates the Data Access Object methods to handle Data Scope related operations
    /// </summary>
    public class DataAccessDAL : IDataAccessDAL
    {
        /// <summary>
        /// Gets the view access privileges based on entity.
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, string> GetViewPrivilegesForEntity()
        {
            //Based on Entity
            StringBuilder stringBuilder = new StringBuilder();

            // The right outer join keeps every Entity row. Entities with no matching privilege
            // still come back, with a NULL PrivilegeID.
            stringBuilder.Append("SELECT Entity.Entity_ID as EntityId,PrivilegeID FROM EntityPrivileges  ");
            stringBuilder.Append(" RIGHT OUTER JOIN Entity on Entity.Entity_ID = EntityPrivileges.EntityID ");
            // The prefix value is written into the SQL text, and the database joins it to
            // Entity_ID. An entity "E1" therefore matches only the privilege whose id is the
            // prefix followed by "E1".
            stringBuilder.Append(" and " +
                " EntityPrivileges.PrivilegeID = '" + EntityPrivilegePrefix.ViewPrefix + "'+ Entity.Entity_ID");

            // No tenant id is passed here, unlike the methods further down that run
            // caller-supplied queries.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = stringBuilder.ToString();
            dbCmd.CommandType = CommandType.Text;

            IDataReader reader = null;
            try
            {
                // Keys are entity ids and values are the matching view privilege id, or "" when
                // the entity has none.
                Dictionary<string, string> viewPrivilege = new Dictionary<string, string>();
                reader = database.ExecuteReader(dbCmd);
                while (reader.Read())
                {
                    // Dictionary.Add throws ArgumentException if the same EntityId is read twice,
                    // for example when one entity has more than one matching privilege row.
                    string entityId = reader["EntityId"].ToString();
                    object privilegeObject = reader["PrivilegeID"];
                    // A missing privilege arrives as DBNull rather than null, and
                    // DBNull.ToString() yields "". Such entities map to an empty string in either
                    // case.
                    viewPrivilege.Add(entityId, privilegeObject == null ? string.Empty : privilegeObject.ToString());
                }
                return viewPrivilege;
            }
            finally
            {
                // Closing in finally releases the reader even when a duplicate-key Add throws
                // partway through the loop.
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Gets all entity based data scopes.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="dataScopeName">The data scope id.</param>
        /// <returns></returns>
        public EntityBasedDataScope GetEntityBasedDataScope(string entityIdentifier, string dataScopeName)
        {
            // Both arguments are checked before any database work. An empty value fails at once
            // with ArgumentException naming the parameter.
            if (string.IsNullOrEmpty(entityIdentifier))
            {
                throw new ArgumentException(string.Format(@"Entity ID is null or empty."), "entityIdentifier");
            }

            if (string.IsNullOrEmpty(dataScopeName))
            {
                throw new ArgumentException(string.Format(@"Data Scope Name is null or empty."), "dataScopeName");
            }

            //Get Bridge Filter
            string dsByEntityByDsIdQuery = @"select EDS.EntityDataScope_ID,EDS.EntityDataScope_EntityID,EDS.EntityDataScope_DataScopeID,EDS.EntityDataScope_Property,DS.DataScope_Name,EDS.EntityDataScope_BridgeCondition,EDS.EntityDataScope_CreatedOn,EDS.EntityDataScope_CreatedBy,EDS.EntityDataScope_UpdatedOn,EDS.EntityDataScope_UpdatedBy,EDS.EntityDataScope_Status from EntityDataScope EDS ";
            // The inner join drops bridge rows whose data scope is missing or whose status is not
            // the text 'true'.
            dsByEntityByDsIdQuery += "inner join DataScope DS on DS.DataScope_ID=EDS.EntityDataScope_DataScopeID and DS.DataScope_Status='true' ";
            // The dataScopeName argument is compared with DS.DataScope_Id, not with
            // DataScope_Name, so callers must pass the scope's id.
            dsByEntityByDsIdQuery += " where EDS.EntityDataScope_EntityID=@entityId and DS.DataScope_Id=@dataScopeName" +
                                     " and EDS.EntityDataScope_Status='true'";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = dsByEntityByDsIdQuery;
            dbCmd.CommandType = CommandType.Text;

            //entity id
            System.Data.Common.DbParameter param = database.DbProviderFactory.CreateParameter();
            // Each parameter name must match its placeholder in the query text: @entityId and
            // @dataScopeName.
            param.ParameterName = "@entityId";
            param.Value = entityIdentifier;
            dbCmd.Parameters.Add(param);
            //data scope id
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@dataScopeName";
            param.Value = dataScopeName;
            dbCmd.Parameters.Add(param);

            // Stays null when no active bridge row matches, so callers receive null in that case.
            EntityBasedDataScope entityBasedDataScope = null;

            IDataReader reader = null;
            try
            {
                reader = database.ExecuteReader(dbCmd);
                // Each row replaces the object, so when several rows match, the last row read is
                // returned.
                while (reader.Read())
                {
                    entityBasedDataScope = new EntityBasedDataScope
                    {
                        Id = reader["EntityDataScope_ID"].ToString(),
                        EntityIdentifier = reader["EntityDataScope_EntityID"].ToString(),
                        DataScopeId = reader["EntityDataScope_DataScopeID"].ToString(),
                        DataScopeName = reader["DataScope_Name"].ToString(),
                        BridgeFilter = new Filter()
                    };

                    // Empty or NULL bridge columns leave Condition and ConditionProperty at the
                    // Filter's defaults instead of setting them to "".
                    if (!string.IsNullOrEmpty(reader["EntityDataScope_BridgeCondition"].ToString()))
                    {
                        entityBasedDataScope.BridgeFilter.Condition = reader["EntityDataScope_BridgeCondition"].ToString();
                    }

                    if (!string.IsNullOrEmpty(reader["EntityDataScope_Property"].ToString()))
                    {
                        entityBasedDataScope.BridgeFilter.ConditionProperty = reader["EntityDataScope_Property"].ToString();
                    }

                    entityBasedDataScope.CreatedBy = reader["EntityDataScope_CreatedBy"].ToString();
                    // CreatedOn is treated as required. A NULL here makes Convert.ToDateTime throw
                    // InvalidCastException on DBNull.
                    entityBasedDataScope.CreatedOn = Convert.ToDateTime(reader["EntityDataScope_CreatedOn"]);
                    entityBasedDataScope.UpdatedBy = reader["EntityDataScope_UpdatedBy"].ToString();
                    // UpdatedOn is optional: a NULL column is skipped and the model keeps its
                    // default.
                    if (!string.IsNullOrEmpty(reader["EntityDataScope_UpdatedOn"].ToString()))
                        entityBasedDataScope.UpdatedOn = Convert.ToDateTime(reader["EntityDataScope_UpdatedOn"]);
                    // Convert.ToBoolean on the text accepts "True" or "False" in any case. Any
                    // other text throws FormatException.
                    entityBasedDataScope.Status = Convert.ToBoolean(reader["EntityDataScope_Status"].ToString());
                }
                reader.Close();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return entityBasedDataScope;
        }

        /// <summary>
        /// Gets the data scope detail.
        /// </summary>
        /// <param name="dataScopeName">The data scope id.</param>
        /// <returns></returns>
        public DataScope GetDataScope(string dataScopeName)
        {
            if (string.IsNullOrEmpty(dataScopeName))
            {
                throw new ArgumentException(string.Format(@"Data Scope Name is null or empty."), "dataScopeName");
            }

            // Select * is used, so the code below reads every column by name. A renamed column
            // fails only when it is read.
            string dataScopeQuery = "Select * from DataScope where DataScope_Id=@dataScopeName and DataScope_Status='true'";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = dataScopeQuery;
            dbCmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@dataScopeName";
            param.Value = dataScopeName;
            // Only this method sets DbType on a parameter. The other methods leave the type to the
            // provider.
            param.DbType = System.Data.DbType.String;
            dbCmd.Parameters.Add(param);

            // Created before the query runs. A missing or inactive scope therefore returns a
            // DataScope with nothing filled from the database, rather than null as
            // GetEntityBasedDataScope does.
            DataScope dataScope = new DataScope();
            IDataReader reader = null;
            try
            {
                reader = database.ExecuteReader(dbCmd);
                while (reader.Read())
                {
                    // If several rows match, each one overwrites these fields and the last row
                    // read wins.
                    dataScope.Id = reader["DataScope_ID"].ToString();
                    dataScope.Name = reader["DataScope_Name"].ToString();
                    dataScope.Filter = new Filter();
                    // Unlike GetAllDataScope and GetDataScopeDetailsFromReader, this method does
                    // not read DataScope_IsDynamic, so IsDynamic keeps its default here.
                    if (!string.IsNullOrEmpty(reader["DataScope_Condition"].ToString()))
                    {
                        dataScope.Filter.Condition = reader["DataScope_Condition"].ToString();
                    }
                    if (!string.IsNullOrEmpty(reader["DataScope_SelectQuery"].ToString()))
                    {
                        dataScope.Filter.SelectList = reader["DataScope_SelectQuery"].ToString();
                    }
                    if (!string.IsNullOrEmpty(reader["DataScope_AccessLevel"].ToString()))
                    {
                        // Convert.ToInt16 throws OverflowException for access levels outside
                        // -32768 to 32767.
                        dataScope.AccessLevel = Convert.ToInt16(reader["DataScope_AccessLevel"]);
                    }
                    if (!string.IsNullOrEmpty(reader["DataScope_FilteredSubject"].ToString()))
                    {
                        // The DataScope_FilteredSubject column feeds Filter.ContainsCondition, not
                        // a field of the same name.
                        dataScope.Filter.ContainsCondition = Convert.ToString(reader["DataScope_FilteredSubject"]);
                    }
                    dataScope.CreatedBy = reader["DataScope_CreatedBy"].ToString();
                    // As in the bridge reader, a NULL CreatedOn throws while UpdatedOn may be
                    // NULL.
                    dataScope.CreatedOn = Convert.ToDateTime(reader["DataScope_CreatedOn"]);
                    dataScope.UpdatedBy = reader["DataScope_UpdatedBy"].ToString();
                    if (!string.IsNullOrEmpty(reader["DataScope_UpdatedOn"].ToString()))
                        dataScope.UpdatedOn = Convert.ToDateTime(reader["DataScope_UpdatedOn"]);
                    dataScope.Status = Convert.ToBoolean(reader["DataScope_Status"].ToString());
                }
                reader.Close();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return dataScope;
        }

        public Dictionary<string, DataScope> GetAllDataScope()
        {
            // Loads every active scope in one query, with no filter by entity or id.
            string dataScopeQuery = "Select * from DataScope where DataScope_Status='true'";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = dataScopeQuery;
            dbCmd.CommandType = CommandType.Text;
            // Keyed by DataScope_ID. When no scope is active the method returns an empty
            // dictionary, not null.
            Dictionary<string, DataScope> dataScopes = new Dictionary<string, DataScope>();
            IDataReader reader = null;

            try
            {
                reader = database.ExecuteReader(dbCmd);
                while (reader.Read())
                {
                    // This loop body maps columns exactly as GetDataScopeDetailsFromReader does. A
                    // change to one mapping needs the same change in the other.
                    DataScope dataScope = new DataScope
                    {
                        Id = reader["DataScope_ID"].ToString(),
                        Name = reader["DataScope_Name"].ToString(),
                        Filter = new Filter()

                    };

                    // IsDynamic is set only when the column has a value. Otherwise it keeps the
                    // model default.
                    if (!string.IsNullOrEmpty(reader["DataScope_IsDynamic"].ToString()))
                    {
                        dataScope.IsDynamic = Convert.ToBoolean(reader["DataScope_IsDynamic"]);
                    }
                    if (!string.IsNullOrEmpty(reader["DataScope_Condition"].ToString()))
                    {
                        dataScope.Filter.Condition = reader["DataScope_Condition"].ToString();
                    }
                    if (!string.IsNullOrEmpty(reader["DataScope_SelectQuery"].ToString()))
                    {
                        dataScope.Filter.SelectList = reader["DataScope_SelectQuery"].ToString();
                    }
                    if (!string.IsNullOrEmpty(reader["DataScope_AccessLevel"].ToString()))
                    {
                        dataScope.AccessLevel = Convert.ToInt16(reader["DataScope_AccessLevel"]);
                    }
                    if (!string.IsNullOrEmpty(reader["DataScope_FilteredSubject"].ToString()))
                    {
                        dataScope.Filter.ContainsCondition = Convert.ToString(reader["DataScope_FilteredSubject"]);
                    }
                    dataScope.CreatedBy = reader["DataScope_CreatedBy"].ToString();
                    dataScope.CreatedOn = Convert.ToDateTime(reader["DataScope_CreatedOn"]);
                    dataScope.UpdatedBy = reader["DataScope_UpdatedBy"].ToString();
                    if (!string.IsNullOrEmpty(reader["DataScope_UpdatedOn"].ToString()))
                        dataScope.UpdatedOn = Convert.ToDateTime(reader["DataScope_UpdatedOn"]);
                    dataScope.Status = Convert.ToBoolean(reader["DataScope_Status"].ToString());
                    // Add throws ArgumentException if two active rows share a DataScope_ID.
                    dataScopes.Add(dataScope.Id, dataScope);
                }
                reader.Close();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return dataScopes;
        }

        /// <summary>
        /// Gets all datascopes mapped for entities.
        /// </summary>
        /// <param name="entityIds">The entityIds</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, DataScope>> GetAllDataScopeBasedonEntity(string[] entityIds)
        {
            IDataReader dataReader = null;
            // The outer key is the entity id and the inner key is the scope id, e.g. {"E1": {"S1":
            // scope, "S2": scope}}.
            Dictionary<string, Dictionary<string, DataScope>> dsBasedEntity = new Dictionary<string, Dictionary<string, DataScope>>();
            try
            {
                // Runs one query per entity id. A null entityIds array throws
                // NullReferenceException when the foreach starts.
                foreach (string entityId in entityIds)
                {
                    Dictionary<string, DataScope> dataScopes = new Dictionary<string, DataScope>();
                    // The subquery keeps only scopes linked to this entity by an active bridge
                    // row. The outer filter then also requires the scope itself to be active.
                    string dataScopeQuery = "Select * from DataScope Where DataScope_status ='true' and DataScope_ID in (Select EntityDataScope_DataScopeID from EntityDataScope where EntityDataScope_EntityID =@entityId and EntityDataScope_Status='true')";

                    // A new Database and command are built on each pass, so the cost grows with
                    // the number of entity ids.
                    Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                    DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = dataScopeQuery;
                    dbCmd.CommandType = CommandType.Text;

                    System.Data.Common.DbParameter param = database.DbProviderFactory.CreateParameter();
                    param.ParameterName = "@entityId";
                    param.Value = entityId;
                    dbCmd.Parameters.Add(param);

                    // The single dataReader variable holds the current entity's reader, which is
                    // closed at the end of each pass. If an exception breaks the loop, the finally
                    // closes whichever reader was opened last.
                    dataReader = database.ExecuteReader(dbCmd);
                    while (dataReader.Read())
                    {
                        DataScope dataScope = new DataScope();
                        // The shared helper maps the row, including IsDynamic, the same way
                        // GetAllDataScope does.
                        dataScope = GetDataScopeDetailsFromReader(dataReader);
                        // Rows with an empty DataScope_ID are skipped rather than stored under an
                        // empty key.
                        if (!string.IsNullOrEmpty(dataScope.Id))
                        {
                            dataScopes.Add(dataScope.Id, dataScope);
                        }
                    }
                    dataReader.Close();
                    // Entities with no active scopes are left out of the result entirely, so
                    // callers must test for the key. If an entity id that has scopes appears twice
                    // in the array, the Add below throws.
                    if (dataScopes.Keys.Count > 0)
                    {
                        dsBasedEntity.Add(entityId, dataScopes);
                    }
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return dsBasedEntity;
        }

        /// <summary>
        /// Executes the datascope validation query.
        /// </summary>
        /// <param name="executeQuery">executeQuery.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        public object ExecuteDataScopeValidationQuery(string executeQuery, string connectionStringName)
        {
            // Runs the caller's SQL text unchanged against the database opened for the named
            // connection and the current tenant. The result is whatever ExecuteScalar yields for
            // the first column of the first row.
            Database database = CelloDbFactory.CreateDataBase(connectionStringName, UserIdentity.TenantID);
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = executeQuery;
            dbCmd.CommandType = CommandType.Text;

            return database.ExecuteScalar(dbCmd);
        }

        /// <summary>
        /// Executes the datascope validation query.
        /// </summary>
        /// <param name="executeQuery">execute query.</param>
        /// <returns></returns>
        public object ExecuteDataScopeValidationQuery(string executeQuery)
        {
            // Uses the fixed connection name but still goes through the tenant-aware overload
            // above.
            return ExecuteDataScopeValidationQuery(executeQuery, GetConnectionStringName());
        }

        /// <summary>
        /// Checks and executes the datascope validation query.
        /// </summary>
        /// <param name="executeQuery">execute query.</param>
        /// <returns></returns>
        public bool CheckAndExecuteDataScopeValidationQuery(string executeQuery)
        {
            IDataReader reader = null;
            bool found = false;

            try
            {
                // Like the other methods that run caller queries, this opens the database with
                // UserIdentity.TenantID.
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), UserIdentity.TenantID);
                DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = executeQuery;
                dbCmd.CommandType = CommandType.Text;

                reader = database.ExecuteReader(dbCmd);
                // Only the existence of a first row is tested. The query returns true when it
                // yields at least one row, whatever the column values are.
                if (reader.Read())
                {
                    found = true;
                }
                return found;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Gets the Data scope filter data.
        /// </summary>
        /// <param name="executeQuery">execute query.</param>
        /// <returns></returns>
        public List<string> GetDataScopeFilterData(string executeQuery)
        {
            IDataReader reader = null;

            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), UserIdentity.TenantID);
                DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = executeQuery;
                dbCmd.CommandType = CommandType.Text;

                reader = database.ExecuteReader(dbCmd);
                // Created only after ExecuteReader succeeds. An empty result set gives an empty
                // list.
                List<string> data = new List<string>();
                while (reader.Read())
                {
                    // Only column 0 is read. Values keep the row order and repeats the query
                    // returns, and a NULL becomes "".
                    data.Add(reader[0].ToString());
                }
                return data;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Gets the validated datascope fields.
        /// </summary>
        /// <param name="executeQuery">execute query.</param>
        /// <param name="primaryKey">The primary key.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        public List<string> GetValidatedDataScopeFields(string executeQuery, string primaryKey, string connectionStringName)
        {
            IDataReader reader = null;

            try
            {
                Database database = CelloDbFactory.CreateDataBase(connectionStringName, UserIdentity.TenantID);
                DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = executeQuery;
                dbCmd.CommandType = CommandType.Text;

                reader = database.ExecuteReader(dbCmd);
                List<string> data = new List<string>();
                while (reader.Read())
                {
                    // primaryKey must name a column of the result set, because it is looked up by
                    // name on every row.
                    string entityKey = reader[primaryKey].ToString();
                    // Keeps distinct keys in first-seen order: rows with keys 5, 3, 5 give the
                    // list [5, 3].
                    if (!data.Contains(entityKey))
                        data.Add(entityKey);
                }
                return data;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// executes the query.
        /// </summary>
        /// <param name="executeQuery">execute query.</param>
        /// <param name="primaryKey">The primary key.</param>
        /// <returns></returns>
        public List<string> GetValidatedDataScopeFields(string executeQuery, string primaryKey)
        {
            // Falls back to the fixed connection name and still uses the tenant-aware database of
            // the three-argument overload.
            return GetValidatedDataScopeFields(executeQuery, primaryKey, GetConnectionStringName());
        }

        /// <summary>
        /// Gets the dynamic variable.
        /// </summary>
        /// <param name="dynamicVariableId">The dynamic variable id.</param>
        /// <returns></returns>
        public DynamicVariable GetDynamicVariable(string dynamicVariableId)
        {
            // Stays null when no active variable has this id.
            DynamicVariable entity = null;

            string query = "SELECT * FROM DynamicVariable WHERE DynamicVariable_Id=@id and DynamicVariable_Status = @status";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@id";
            param.Value = dynamicVariableId;
            dbCmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@status";
            // The status is passed as a boolean true and compared with DynamicVariable_Status, so
            // inactive variables are never returned.
            param.Value = true;
            dbCmd.Parameters.Add(param);

            IDataReader reader = null;
            try
            {
                reader = database.ExecuteReader(dbCmd);

                // Only the first matching row is mapped. Any further rows with the same id are
                // ignored.
                if (reader.Read())
                {
                    entity = GetDynamicVariableEntityFromReader(reader);
                }
            }
            finally
            {
                // The IsClosed check skips Close when the reader has already been closed.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            return entity;
        }

        /// <summary>
        /// Gets the dynamic variables.
        /// </summary>
        /// <param name="dataScopeId">The Datascope id</param>
        /// <returns></returns>
        public Dictionary<string, DynamicVariable> GetDynamicVariables(string dataScopeId)
        {
            Dictionary<string, DynamicVariable> dynamicVariables = null;

            string query = "SELECT * FROM DynamicVariable WHERE DynamicVariable_DataScopeId=@dataScopeId and DynamicVariable_Status = @status";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@dataScopeId";
            param.Value = dataScopeId;
            dbCmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@status";
            param.Value = true;
            dbCmd.Parameters.Add(param);

            IDataReader reader = null;
            try
            {
                reader = database.ExecuteReader(dbCmd);

                // Created after the query runs. A scope with no active variables yields an empty
                // dictionary, not null.
                dynamicVariables = new Dictionary<string, DynamicVariable>();
                while (reader.Read())
                {
                    DynamicVariable entity = GetDynamicVariableEntityFromReader(reader);
                    // The first row for each DynamicVariableId is kept and later duplicates are
                    // dropped without error.
                    if (!dynamicVariables.ContainsKey(entity.DynamicVariableId))
                        dynamicVariables.Add(entity.DynamicVariableId, entity);
                }
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            return dynamicVariables;
        }

        /// <summary>
        /// Gets the dynamic variables for given data scopes.
        /// </summary>
        /// <param name="dataScopeIds">The data scopes.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, DynamicVariable>> GetDynamicVariables(string[] dataScopeIds)
        {
            Dictionary<string, Dictionary<string, DynamicVariable>> dynamicVariables = null;

            // Every requested scope id is pre-seeded with a null value. A scope with no active
            // variables therefore comes back as a key mapped to null, not to an empty dictionary.
            // Repeated ids in the array make this Add throw.
            dynamicVariables = new Dictionary<string, Dictionary<string, DynamicVariable>>();
            foreach (string dataScopeId in dataScopeIds)
            {
                dynamicVariables.Add(dataScopeId, null);
            }

            List<string> dataScopeParameterNames = new List<string>();
            // One placeholder is built per id. For ids ["A", "B"] the names are @dataScopeId0 and
            // @dataScopeId1.
            for (int index = 0; index < dataScopeIds.Length; index++)
            {
                dataScopeParameterNames.Add("@dataScopeId" + index);
            }

            // With two ids the clause becomes IN (@dataScopeId0,@dataScopeId1). With an empty
            // array it becomes IN (''), which matches no stored scope, so an empty dictionary is
            // returned. ORDER BY groups the rows by scope.
            string query = "SELECT * FROM DynamicVariable WHERE DynamicVariable_Status = @status" +
                " and DynamicVariable_DataScopeId IN (" + (dataScopeParameterNames.Count > 0 ? string.Join(",", dataScopeParameterNames) : "''") + ") ORDER BY DynamicVariable_DataScopeId";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@status";
            param.Value = true;
            dbCmd.Parameters.Add(param);

            // Placeholder names and values are paired by index, so both lists must stay in the
            // same order.
            for (int index = 0; index < dataScopeIds.Length; index++)
            {
                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = dataScopeParameterNames[index];
                param.Value = dataScopeIds[index] ?? string.Empty;
                dbCmd.Parameters.Add(param);
            }

            IDataReader reader = null;
            try
            {
                reader = database.ExecuteReader(dbCmd);

                while (reader.Read())
                {
                    DynamicVariable entity = GetDynamicVariableEntityFromReader(reader);
                    // The match uses the default dictionary comparer, which is case-sensitive. A
                    // returned DataScopeId that differs in case from the requested id is skipped.
                    if (dynamicVariables.ContainsKey(entity.DataScopeId))
                    {
                        // A scope's inner dictionary is created on its first matching row,
                        // replacing the seeded null.
                        if (dynamicVariables[entity.DataScopeId] == null)
                            dynamicVariables[entity.DataScopeId] = new Dictionary<string, DynamicVariable>();

                        // Within a scope, the first row for each variable id wins.
                        if (!dynamicVariables[entity.DataScopeId].ContainsKey(entity.DynamicVariableId))
                            dynamicVariables[entity.DataScopeId].Add(entity.DynamicVariableId, entity);
                    }
                }
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            return dynamicVariables;
        }

        /// <summary>
        /// Executes the dynamic value query.
        /// </summary>
        /// <param name="query">The Query</param>
        /// <returns></returns>
        public Dictionary<string, string> ExecuteDynamicValueQuery(string query)
        {
            Dictionary<string, string> dynamicValues = null;

            // The query text comes from the caller and runs on the database opened for the current
            // tenant.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), UserIdentity.TenantID);
            DbCommand dbCmd = database.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            // All three parameters are always added, so the caller's query can refer to @status,
            // @tenantId and @userId. The tenant and user values come from the current
            // UserIdentity.
            System.Data.Common.DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@status";
            param.Value = true;
            dbCmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@tenantId";
            param.Value = UserIdentity.TenantID;
            dbCmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@userId";
            param.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(param);

            IDataReader reader = null;
            try
            {
                reader = database.ExecuteReader(dbCmd);

                // Created after the query succeeds. No rows gives an empty dictionary.
                dynamicValues = new Dictionary<string, string>();
                while (reader.Read())
                {
                    // The query must return columns named Id and Value. The first Value seen for
                    // each Id is kept and later ones are ignored.
                    if (!dynamicValues.ContainsKey(reader["Id"].ToString()))
                        dynamicValues.Add(reader["Id"].ToString(), reader["Value"].ToString());
                }
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            return dynamicValues;
        }

        /// <summary>
        /// Gets the Dynamix variable entity from the reader.
        /// </summary>
        /// <param name="reader">The reader</param>
        /// <returns></returns>
        private static DynamicVariable GetDynamicVariableEntityFromReader(IDataReader reader)
        {
            // Shared by every dynamic-variable reader. The result set must contain all the
            // DynamicVariable_* columns named here, or the lookup fails.
            return new DynamicVariable
            {
                DynamicVariableId = reader["DynamicVariable_Id"].ToString(),
                DataScopeId = reader["DynamicVariable_DataScopeId"].ToString(),
                Name = reader["DynamicVariable_Name"].ToString(),
                DynamicValueQuery = reader["DynamicVariable_DynamicValueQuery"].ToString(),
                DataTypeId = reader["DynamicVariable_DataTypeId"].ToString(),
                FieldTypeId = (FieldType)Convert.ToInt32(reader["DynamicVariable_FieldTypeId"]),
                VariableName = reader["DynamicVariable_VariableName"].ToString(),
                UpdatedBy = reader["DynamicVariable_UpdatedBy"].ToString(),
                UpdatedOn = (string.IsNullOrEmpty(reader["DynamicVariable_UpdatedOn"].ToString())) ?
                    DateTime.MinValue : Convert.ToDateTime(reader["DynamicVariable_UpdatedOn"]),
                CreatedBy = reader["DynamicVariable_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(reader["DynamicVariable_CreatedOn"]),
                Status = bool.Parse(reader["DynamicVariable_Status"].ToString())
            };
        }

        /// <summary>
        /// Gets the data scope details from data reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static DataScope GetDataScopeDetailsFromReader(IDataReader dataReader)
        {
            // A null reader is rejected with ArgumentException. It carries no parameter name,
            // unlike the argument checks in the public methods.
            if (dataReader == null)
            {
                throw new ArgumentException(string.Format(@"DataReader is Null or Empty."));
            }
            // Mirrors the mapping in the GetAllDataScope loop, including IsDynamic. An empty Id is
            // left for the caller to filter out.
            DataScope dataScope = new DataScope
            {
                Id = dataReader["DataScope_ID"].ToString(),
                Name = dataReader["DataScope_Name"].ToString(),
                Filter = new Filter()
            };
            if (!string.IsNullOrEmpty(dataReader["DataScope_IsDynamic"].ToString()))
            {
                dataScope.IsDynamic = Convert.ToBoolean(dataReader["DataScope_IsDynamic"]);
            }
            if (!string.IsNullOrEmpty(dataReader["DataScope_Condition"].ToString()))
            {
                dataScope.Filter.Condition = dataReader["DataScope_Condition"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["DataScope_SelectQuery"].ToString()))
            {
                dataScope.Filter.SelectList = dataReader["DataScope_SelectQuery"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["DataScope_AccessLevel"].ToString()))
            {
                dataScope.AccessLevel = Convert.ToInt16(dataReader["DataScope_AccessLevel"]);
            }
            if (!string.IsNullOrEmpty(dataReader["DataScope_FilteredSubject"].ToString()))
            {
                dataScope.Filter.ContainsCondition = Convert.ToString(dataReader["DataScope_FilteredSubject"]);
            }
            dataScope.CreatedBy = dataReader["DataScope_CreatedBy"].ToString();
            // CreatedOn must not be NULL. UpdatedOn below may be NULL.
            dataScope.CreatedOn = Convert.ToDateTime(dataReader["DataScope_CreatedOn"]);
            dataScope.UpdatedBy = dataReader["DataScope_UpdatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["DataScope_UpdatedOn"].ToString()))
                dataScope.UpdatedOn = Convert.ToDateTime(dataReader["DataScope_UpdatedOn"]);
            // Status is parsed from its text, so only "True" or "False" in any case is accepted.
            dataScope.Status = Convert.ToBoolean(dataReader["DataScope_Status"].ToString());
            return dataScope;
        }

        private static string GetConnectionStringName()
        {
            // Every read of the scope settings uses this name, and so do the overloads that take
            // no connection string name.
            return "NorbeVexConnectionString";
        }
    }
}
