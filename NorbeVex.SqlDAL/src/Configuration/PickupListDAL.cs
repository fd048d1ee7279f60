/*
 * Stores and reads pickup lists, the values of each list, relationship metadata that links one
 * list to another per tenant, and mappings that link a value in one list to a value in another.
 * Every database operation opens the same named connection through CelloDbFactory and runs text
 * commands, mostly with bound parameters. Pickup lists sit in the PickupList table, but each
 * list's values sit in a table named on the list row, so every value operation first resolves that
 * name through GetTableName, which falls back to PickupListValue. The parent and child lookups
 * chain the relationship metadata queries, the value lookup and the mapping join to flatten
 * related values into a single DataRow. Status columns act as soft-delete flags: the Activate and
 * Deactivate methods flip them, and the read methods choose whether to filter on them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.Configuration;
using System.Text;
using NorbeVex.DAL.Configuration;

namespace NorbeVex.SqlDAL.Configuration
{
    /// <summary>
    /// This class exposes datalayer implementations of pickup list,pickup list value, relationship meta data and 
    /// pickup list value mapping details.
    /// </summary>
    public class PickupListDAL : IPickupListDAL
    {
        /// <summary>
        /// This function returns the active pickup lists by tenant auth id.
        /// The records with tenantauthid as null are available for all the tenants. 
        /// The tenant specific pickuplists are returned as well.
        /// </summary>
        /// <param name="tenantCode">
        /// current tenant auth id
        /// </param>
        public List<PickupList> GetPickupLists(string tenantCode)
        {
            // Passing true adds the PickupList_Status=1 filter, so only active lists come back.
            // The tenant value is used only as the optional second branch of the tenant filter.
            return GetPickupListbyStatus(tenantCode, true);
        }

        /// <summary>
        /// This function returns the all pickup lists by tenantid.
        /// The records with tenantauthid as null are available for all the tenants. 
        /// The tenant specific pickuplists are returned as well.
        /// </summary>
        /// <param name="tenantId">
        /// current tenant id
        /// </param>
        public List<PickupList> GetAllPickupLists(string tenantId)
        {
            // Passing false leaves out the status filter, so deactivated lists are returned along
            // with active ones, within the same global-plus-tenant scope.
            return GetPickupListbyStatus(tenantId, false);
        }
        
        private static List<PickupList> GetPickupListbyStatus(string tenantId, bool status)
        {
            StringBuilder sbQuery = new StringBuilder();               
            sbQuery.Append("select * from PickupList where ( ");
            sbQuery.Append("PickupList_TenantCode is null ");
            
            // The same IsNullOrEmpty test appears again below, where the parameter is bound. The
            // two tests must stay in step so that @tenantId is bound exactly when the SQL text
            // names it.
            if (!string.IsNullOrEmpty(tenantId))
            {
                sbQuery.Append(" or PickupList_TenantCode=@tenantId ");
            }

            sbQuery.Append(")");

            if (status)
            {
                sbQuery.Append(" AND PickupList_Status=1");
            }

            // Every method resolves the database through the same connection string name, so all
            // of these commands hit one database.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            // Binds @tenantId only when the OR branch was appended above, so the command never
            // carries a parameter that the text does not use.
            if (!string.IsNullOrEmpty(tenantId))
            {
                DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantId";
                dbParameter.Value = tenantId;
                dbCommand.Parameters.Add(dbParameter);
            }

            var pickupLists = new List<PickupList>();

            IDataReader dataReader = null;
            // The finally block closes the reader even when the mapper throws on a bad column
            // value, so the connection behind the reader is released on every path.
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                while (dataReader.Read())
                {
                    // Each row is mapped by GetPickupListDetailsFromReader, which reads columns by
                    // name. The select * must therefore return every column that mapper expects,
                    // including PickupList_TableName.
                    pickupLists.Add(GetPickupListDetailsFromReader(dataReader));
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }

            return pickupLists;
        }

        /// <summary>
        /// Returns the details of the pickuplist which is given in parameter
        /// </summary>
        /// <param name="pickupListIds">
        /// pickuplist Ids
        /// </param>
        /// <returns>
        /// the active pickup lists keyed by their id
        /// </returns>
        public Dictionary<string, PickupList> GetPickupListDetails(string[] pickupListIds)
        {
            // Creates one positional parameter name per id. For ids {"a","b","c"} this gives
            // "@pickupListId0", "@pickupListId1" and "@pickupListId2", which are joined into the
            // IN list and bound by position in the loop below.
            var parameterNames = pickupListIds.Select((pickupListId, position) => "@pickupListId" + position).ToArray();
            // An empty id array produces "IN (NULL)" rather than an empty "IN ()", which would not
            // parse. A comparison with NULL is never true, so the query returns no rows and the
            // method returns an empty dictionary. Only active lists are selected.
            var sbQuery = "SELECT * FROM PickupList WHERE PickupList_ID IN (" + (parameterNames.Length > 0 ? string.Join(",", parameterNames) : "NULL") + ") AND PickupList_Status = 1";
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sbQuery;
            dbCommand.CommandType = CommandType.Text;

            for (int position = 0; position < parameterNames.Length; position++)
            {
                DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = parameterNames[position];
                // A null id is bound as DBNull.Value because the provider needs an explicit
                // database null. That row can never match an IN comparison.
                dbParameter.Value = (object)pickupListIds[position] ?? DBNull.Value;
                dbCommand.Parameters.Add(dbParameter);
            }
            
            IDataReader dataReader = null;
            try
            {
                var pickupLists = new Dictionary<string, PickupList>();
                dataReader = db.ExecuteReader(dbCommand);

                while (dataReader.Read())
                {
                    var pickupList = GetPickupListDetailsFromReader(dataReader);

                    // The same list can come back more than once when the caller repeats an id.
                    // The first mapped row is kept and later ones are skipped, so Add never throws
                    // on a duplicate key.
                    if (!pickupLists.ContainsKey(pickupList.Id))
                    {
                        pickupLists.Add(pickupList.Id, pickupList);
                    }
                }

                return pickupLists;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }


        /// <summary>
        /// This method is to get the Details of the PickupList
        /// </summary>
        /// <param name="pickupListId">
        /// pickupList Id to find
        /// </param>
        /// <returns>
        /// pickupList entiy class is filled and returned
        /// </returns>
        public PickupList GetPickupListDetails(string pickupListId)
        {
            // Wraps the single id in an array and reuses the batch query, so the single lookup
            // also sees only active lists. An inactive or unknown id returns null.
            var pickupLists = GetPickupListDetails(new string[] { pickupListId });

            // The dictionary is keyed by the id text read from the database, so the lookup
            // succeeds only when the caller's id string equals that text. An empty result is
            // caught by Count before ContainsKey runs, which also keeps a null id away from
            // ContainsKey.
            if (pickupLists == null || pickupLists.Count < 1 || !pickupLists.ContainsKey(pickupListId))
            {
                return null;
            }

            return pickupLists[pickupListId];
        }

        /// <summary>
        /// This method is to get the Details of the PickupList by Name
        /// </summary>
        /// <param name="pickupListName">
        /// pickupList Name to find
        /// </param>
        /// <param name="tenantId">
        /// tenant Id
        /// </param>
        /// <returns>
        /// pickupList entiy class is filled and returned
        /// </returns>
        public PickupList GetPickupListDetailsByName(string pickupListName, string tenantId)
        {
            // Matches the name and the tenant code by plain equality and has no IS NULL branch. It
            // therefore finds only a list stored under the given tenant, and only an active one.
            // TOP 1 returns just one row when several lists share the name.
            const string sql = @"SELECT TOP 1 * FROM PickupList WHERE PickupList_Name = @pickupListName AND PickupList_TenantCode = @tenantId AND PickupList_Status=1";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListName";
            dbParameter.Value = pickupListName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            // Stays null when no row matches, and that null is the result for a missing list.
            PickupList pickupList = null;
            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                if (dataReader.Read())
                {
                    pickupList = GetPickupListDetailsFromReader(dataReader);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return pickupList;
        }

        /// <summary>
        /// This method is to add a new pickuplist
        /// </summary>
        /// <param name="pickupList">
        /// pickuplist to be added
        /// </param>
        /// <returns>
        /// return the added pickuplist id
        /// </returns>
        public string AddPickupList(PickupList pickupList)
        {
            StringBuilder sbQuery = new StringBuilder();
            // The OUTPUT Inserted.PickupList_ID clause makes the INSERT return the generated id as
            // a one-row result set. That is why the command runs through ExecuteReader and not
            // ExecuteNonQuery.
            sbQuery.Append("Insert into PickupList(PickupList_Name,PickupList_TenantCode,PickupList_CreatedBy,PickupList_CreatedOn,PickupList_Status) OUTPUT Inserted.PickupList_ID ");
            sbQuery.Append(" values(@name,@tenantCode,@createdBy,@createdOn,@status)");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@name";
            dbParameter.Value = pickupList.Name;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantCode";
            // An empty tenant code is stored as NULL. That makes the new list global: the IS NULL
            // branch in GetPickupListbyStatus returns it for every tenant.
            if (!string.IsNullOrEmpty(pickupList.TenantCode))
            {
                dbParameter.Value = pickupList.TenantCode;
            }
            else
            {
                dbParameter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdBy";
            // The creator is taken from the ambient UserIdentity and the time from the local
            // clock, not from the model. Any CreatedBy or CreatedOn values on the passed object
            // are ignored.
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdOn";
            dbParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            // A null Status inserts the list as active.
            dbParameter.Value = pickupList.Status ?? true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "PickupList_ID";
            dbParameter.Direction = ParameterDirection.Output;
            dbParameter.DbType = DbType.Guid;
            dbCommand.Parameters.Add(dbParameter);

            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                // Reads the first column of the OUTPUT row as a Guid and returns its text form. If
                // no row comes back, the caller gets an empty string instead of an id.
                return !dataReader.Read() ? string.Empty : dataReader.GetGuid(0).ToString();
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// This method is to update a pickuplist
        /// </summary>
        /// <param name="pickupList">
        /// pickuplist to be updated
        /// </param>
        public string UpdatePickupList(PickupList pickupList)
        {
            // Changes only the name and the update audit columns. The tenant and the status keep
            // their stored values, and the status is changed only through ActivatePickupList and
            // DeactivatePickupList.
            const string sql = @"update PickupList set PickupList_Name=@name, PickupList_UpdatedBy=@updatedBy, PickupList_UpdatedOn=@updatedOn where PickupList_ID=@id ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = pickupList.Id;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@name";
            dbParameter.Value = pickupList.Name;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@updatedBy";
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@updatedOn";
            dbParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(dbParameter);

            // Succeeds only when exactly one row was updated. An unknown id updates zero rows and
            // returns an empty string instead of the id, so callers can treat an empty result as
            // "not saved".
            if (db.ExecuteNonQuery(dbCommand) != 1)
            {
                return string.Empty;
            }

            return pickupList.Id;
        }

        /// <summary>
        /// This method is to deactivate a pickuplist
        /// </summary>
        /// <param name="pickupListId">
        /// pickuplist id to be deactivated
        /// </param>
        public void DeactivatePickupList(string pickupListId)
        {
            // Soft-deletes the list row only. The list's values keep their own status until
            // DeactivatePickupListValues is called for the same id.
            const string sql = @"Update PickupList set PickupList_Status=0 where PickupList_ID=@id ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            // Zero affected rows means no list has this id, and that is reported as an
            // ArgumentException carrying the id. Deactivating a list that is already inactive
            // still counts as one affected row and does not throw.
            if (db.ExecuteNonQuery(dbCommand) <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pickup List is not deactivated successfully. Pickup List Id : {0}", pickupListId));
            }
        }

        /// <summary>
        /// This method is to activate a pickuplist
        /// </summary>
        /// <param name="pickupListId">
        /// pickuplist id to be activated
        /// </param>
        public void ActivatePickupList(string pickupListId)
        {
            // Restores the list to active by setting its status flag. As with deactivation, the
            // values in the list's value table are not touched here.
            const string sql = @"Update PickupList set PickupList_Status=1 where PickupList_ID=@id ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            // Throws an ArgumentException with the id when no row has it.
            if (db.ExecuteNonQuery(dbCommand) <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pickup List is not activated successfully. Pickup List Id : {0}", pickupListId));
            }
        }

        /// <summary>
        /// This method is to check duplicate pickuplist
        /// </summary>
        /// <param name="pickupList">
        /// pickuplist to be checked
        /// </param>
        /// <returns>
        /// returns true if a pickup list with the same name exists or else false
        /// </returns>
        public bool CheckPickupListDuplicateName(PickupList pickupList)
        {
            // Counts lists with the same name in the scope that GetPickupLists shows. That scope
            // is the global lists, plus the tenant's own lists when a tenant code is set. For
            // example, tenant "T1" saving "Colors" is a duplicate if a global "Colors" or a "T1"
            // "Colors" already exists.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("select Count(PickupList_ID) from PickupList where PickupList_Name=@name and ");
            sbQuery.Append("( PickupList_TenantCode is null ");
            // Whether the tenant branch is appended here decides whether @tenantCode is bound
            // further down. Both tests read pickupList.TenantCode and must stay identical.
            if (!string.IsNullOrEmpty(pickupList.TenantCode))
            {
                sbQuery.Append(" or PickupList_TenantCode=@tenantCode ");
            }
            sbQuery.Append(")");

            // When the list already has an id, the check is for an update, and the row itself is
            // excluded so that saving an unchanged name is not reported as a duplicate.
            if (!string.IsNullOrEmpty(pickupList.Id))
            {
                sbQuery.Append(" and PickupList_ID!=@id");
            }

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@name";
            // Only the parameter value is trimmed. Stored names are compared as they are, so "
            // Colors" in the table does not match "Colors". A null Name throws before any query
            // runs.
            dbParameter.Value = pickupList.Name.Trim();
            dbCommand.Parameters.Add(dbParameter);

            if (!string.IsNullOrEmpty(pickupList.TenantCode))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantCode";
                dbParameter.Value = pickupList.TenantCode;
                dbCommand.Parameters.Add(dbParameter);
            }

            if (!string.IsNullOrEmpty(pickupList.Id))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@id";
                dbParameter.Value = pickupList.Id;
                dbCommand.Parameters.Add(dbParameter);
            }
            // COUNT returns an int, which the cast unboxes. Any count above zero means a clash and
            // returns true.
            if ((int)db.ExecuteScalar(dbCommand) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method is to get pickuplist values 
        /// </summary>
        /// <param name="pickupListId">
        /// pickuplist id for which we need to retrieve values
        /// </param>
        /// <param name="tenantCode">
        /// current tenant authid
        /// </param>
        /// <returns>
        /// the active values of the tenant, or the values with tenantauthid as null when no tenant is given.
        /// </returns>
        public List<PickupListValue> GetPickupListValues(string pickupListId, string tenantCode)
        {
            // Passing true keeps only values whose status is 1. The tenant rule is the one in
            // GetPickuplistValuesByStatus: the tenant's own values, or the global values when no
            // tenant is given.
            return GetPickuplistValuesByStatus(pickupListId, tenantCode, true);
        }

        /// <summary>
        /// This method is to get all pickuplist values 
        /// </summary>
        /// <param name="pickupListId">
        /// pickuplist id for which we need to retrieve values
        /// </param>
        /// <param name="tenantId">
        /// current tenant id
        /// </param>
        /// <returns>
        /// all values of the tenant, or the values with tenantauthid as null when no tenant is given.
        /// </returns>
        public List<PickupListValue> GetAllPickupListValues(string pickupListId, string tenantId)
        {
            // Passing false returns active and inactive values in the same tenant scope.
            return GetPickuplistValuesByStatus(pickupListId, tenantId, false);
        }

        /// <summary>
        /// Batch form for several lists, with no status filter. The result is keyed by pickup list
        /// id.
        /// </summary>
        public Dictionary<string, List<PickupListValue>> GetAllPickupListValues(string[] pickupListIds, string tenantId)
        {
            return GetPickuplistValuesByStatus(pickupListIds, tenantId, false);
        }

        /// <summary>
        /// Reads one list's values from that list's own value table. Unlike the list queries, the
        /// tenant rule is exclusive: a tenant code returns only that tenant's values, and no tenant
        /// returns only the global values with a NULL tenant code. Global and tenant values are
        /// never combined in one call.
        /// </summary>
        private List<PickupListValue> GetPickuplistValuesByStatus(string pickupListId, string tenantId, bool status)
        {
            // The value table name is read from the list row. An unknown, inactive or unnamed list
            // falls back to the shared PickupListValue table.
            string tableName = GetTableName(pickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            StringBuilder sbQuery = new StringBuilder();
            // The table name is concatenated because a SQL identifier cannot be supplied as a
            // parameter. The inner join against PickupList also drops rows whose list id has no
            // list row.
            sbQuery.Append("select PLV.* from PickupList PL inner join " + tableName + " PLV on PLV.PickupListValue_PickupListID=PL.PickupList_ID where PL.PickupList_ID=@pickupListId");
            // Chooses the tenant test for the values. An empty string counts as no tenant and
            // selects the NULL-tenant rows.
            sbQuery.Append(!string.IsNullOrEmpty(tenantId) ? " and PLV.PickupListValue_TenantCode=@tenantId" : " and PLV.PickupListValue_TenantCode is null");

            if (status)
            {
                sbQuery.Append(" and PLV.PickupListValue_Status=1");
            }

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            // Binds @tenantId only when the tenant test above names it.
            if (!string.IsNullOrEmpty(tenantId))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantId";
                dbParameter.Value = tenantId;
                dbCommand.Parameters.Add(dbParameter);
            }

            var pickuplistvalues = new List<PickupListValue>();

            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                while (dataReader.Read())
                {
                    PickupListValue pickupListValue = null;
                    // Every row goes through the shared value mapper. The PLV.* projection returns
                    // only value-table columns, which are the ones that mapper reads by name.
                    pickupListValue = GetPickupListValueDetailsFromReader(dataReader);

                    pickuplistvalues.Add(pickupListValue);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return pickuplistvalues;
        }

        
        /// <summary>
        /// Builds one SELECT per list, each against that list's own value table, and joins them
        /// with UNION so that one round trip returns the values of every list. The rows are then
        /// grouped by their pickup list id.
        /// </summary>
        private Dictionary<string, List<PickupListValue>> GetPickuplistValuesByStatus(string[] pickupListIds, string tenantId, bool status)
        {
            // Only active lists found by id appear in this dictionary. An id with no active list
            // has no entry, so its values are never queried and it is missing from the result.
            var tableNames = GetTableNames(pickupListIds);

            Guard.NullOrEmptyEnumerable("tableName", tableNames, false);

            var sbQuery = new StringBuilder();
            // Starts at 1 so that the test below puts UNION between branches and not after the
            // last one. With three tables, 1<3 and 2<3 append UNION, and 3<3 does not, which gives
            // "SELECT … UNION SELECT … UNION SELECT …".
            var index = 1;

            foreach (var tableName in tableNames)
            {
                sbQuery.Append(" SELECT PLV.* FROM PickupList PL INNER JOIN " + tableName.Value + " PLV ON PLV.PickupListValue_PickupListID=PL.PickupList_ID ");
                // The list id is written into the SQL as a quoted literal, while the tenant uses
                // the shared parameter. The key comes from the PickupList_ID values read back from
                // the database, not from the caller's array.
                sbQuery.Append(" WHERE PL.PickupList_ID='" + tableName.Key + "'");
                sbQuery.Append(!string.IsNullOrEmpty(tenantId) ? " AND PLV.PickupListValue_TenantCode=@tenantId" : " AND PLV.PickupListValue_TenantCode IS NULL ");

                if (status)
                {
                    sbQuery.Append(" and PLV.PickupListValue_Status=1 ");
                }

                if (index++ < tableNames.Count)
                {
                    sbQuery.Append(" UNION");
                }
            }

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            // A single @tenantId parameter serves every UNION branch, since each branch names the
            // same parameter.
            if (!string.IsNullOrEmpty(tenantId))
            {
                var dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantId";
                dbParameter.Value = tenantId;
                dbCommand.Parameters.Add(dbParameter);
            }

            IDataReader dataReader = null;
            try
            {
                // Values are grouped by the PickupListId read from each row. A list that has no
                // matching values gets no key, not an empty list. UNION also removes rows that are
                // exactly identical.
                var pickuplistvalues = new Dictionary<string, List<PickupListValue>>();
                dataReader = db.ExecuteReader(dbCommand);

                while (dataReader.Read())
                {
                    var pickupListValue = GetPickupListValueDetailsFromReader(dataReader);

                    // Creates the bucket the first time a list id is seen, so later rows for the
                    // same list append to it.
                    if (!pickuplistvalues.ContainsKey(pickupListValue.PickupListId))
                    {
                        pickuplistvalues.Add(pickupListValue.PickupListId, new List<PickupListValue>());
                    }

                    pickuplistvalues[pickupListValue.PickupListId].Add(pickupListValue);
                }

                return pickuplistvalues;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// This method is to get the Details of the pickuplistValue
        /// </summary>
        /// <param name="pickupListValueId">
        /// pickuplistvalue id to find
        /// </param>
        /// <param name="pickupListId">
        /// pickuplist id to find
        /// </param>
        public PickupListValue GetPickupListValue(string pickupListValueId, string pickupListId)
        {
            // Finds a value by its own id in the table that belongs to the given list. The list id
            // is used only to choose the table.
            string tableName = GetTableName(pickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            StringBuilder sbQuery = new StringBuilder();
            // Neither the list id nor the status is filtered. In the shared PickupListValue table,
            // a value id from another list, or an inactive one, is still returned.
            sbQuery.Append("select * from " + tableName + " where PickupListValue_ID=@pickupListValueId");
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListValueId";
            dbParameter.Value = pickupListValueId;
            dbCommand.Parameters.Add(dbParameter);

            PickupListValue pickupListValue = null;
            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                // Maps the first row if there is one. A missing id leaves the result null.
                if (dataReader.Read())
                {
                    pickupListValue = GetPickupListValueDetailsFromReader(dataReader);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return pickupListValue;
        }

        /// <summary>
        /// This method is to get the Details of the pickuplistValue
        /// </summary>
        /// <param name="pickupListValueItemId">
        /// pickupListValue code to find
        /// </param>
        /// <param name="pickupListId">
        /// pickuplist Id
        /// </param>
        /// <param name="tenantCode">
        /// tenant code
        /// </param>
        public PickupListValue GetPickupListValue(string pickupListValueItemId, string pickupListId, string tenantCode)
        {
            // Looks a value up by its item code within one list and one tenant, with no status
            // filter. Table selection follows the same fallback to PickupListValue as the other
            // value methods.
            string tableName = GetTableName(pickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            // The tenant is matched by plain equality with no IS NULL branch, so this overload
            // looks only for values stored under the given tenant code.
            string sql = @"select * from " + tableName + " where PickupListValue_PickupListID=@pickupListId and PickupListValue_ItemID=@itemId and PickupListValue_TenantCode=@tenantCode ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@itemId";
            dbParameter.Value = pickupListValueItemId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantCode";
            dbParameter.Value = tenantCode;
            dbCommand.Parameters.Add(dbParameter);

            PickupListValue pickupListValue = null;
            IDataReader dataReader = null;
            try
            {
                // Returns the first matching row, or null when the item code is not present for
                // that list and tenant.
                dataReader = db.ExecuteReader(dbCommand);

                if (dataReader.Read())
                {
                    pickupListValue = GetPickupListValueDetailsFromReader(dataReader);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return pickupListValue;
        }

        /// <summary>
        /// This method is to add the pickuplistvalue
        /// </summary>
        /// <param name="pickupListValue">
        /// pickuplistValue to be added
        /// </param>
        public string AddPickUpListValue(PickupListValue pickupListValue)
        {
            // The value is written to the table of the list named by PickupListId, so PickupListId
            // must be set before the call, or the shared default table is used.
            string tableName = GetTableName(pickupListValue.PickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            StringBuilder sbQuery = new StringBuilder();
            // As with lists, OUTPUT Inserted.PickupListValue_ID returns the new id as a result
            // row, which is read back below.
            sbQuery.Append("Insert into " + tableName + " (PickupListValue_ItemID,PickupListValue_ItemName,PickupListValue_Description,PickupListValue_PickupListID,PickupListValue_TenantCode,PickupListValue_CreatedBy,PickupListValue_CreatedOn,PickupListValue_Status) OUTPUT Inserted.PickupListValue_ID ");
            sbQuery.Append(" values(@itemId,@name,@description,@pickupListId,@tenantCode,@createdBy,@createdOn,@status)");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@itemId";
            dbParameter.Value = pickupListValue.ItemId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@name";
            dbParameter.Value = pickupListValue.ItemName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@description";
            // An empty description is stored as NULL. On read, the mapper turns NULL back into an
            // empty string.
            if (string.IsNullOrEmpty(pickupListValue.Description))
            {
                dbParameter.Value = DBNull.Value;
            }
            else
            {
                dbParameter.Value = pickupListValue.Description;
            }
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListValue.PickupListId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantCode";
            // An empty tenant code makes this a global value. GetPickupListValues returns it only
            // when it is called without a tenant.
            if (!string.IsNullOrEmpty(pickupListValue.TenantCode))
            {
                dbParameter.Value = pickupListValue.TenantCode;
            }
            else
            {
                dbParameter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdBy";
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdOn";
            dbParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            // A null Status inserts the value as active.
            dbParameter.Value = pickupListValue.Status ?? true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "PickupListValue_ID";
            dbParameter.Direction = ParameterDirection.Output;
            dbParameter.DbType = DbType.Guid;
            dbCommand.Parameters.Add(dbParameter);

            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                // Returns the generated id as text, or an empty string when the insert produced no
                // output row.
                return !dataReader.Read() ? string.Empty : dataReader.GetGuid(0).ToString();
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// This method is to update the pickuplistvalue
        /// </summary>
        /// <param name="pickupListValue">
        /// pickuplistValue to be updated
        /// </param>
        public string UpdatePickupListValue(PickupListValue pickupListValue)
        {
            // Uses PickupListId to find the table holding the value, so it must be the list the
            // value was created under.
            string tableName = GetTableName(pickupListValue.PickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            // Rewrites the item code, name and description plus the update audit columns. The
            // list, the tenant and the status are left as stored.
            string sql = @"update " + tableName + " set PickupListValue_ItemID=@itemId, PickupListValue_ItemName=@name "
                       + " ,PickupListValue_Description=@description, PickupListValue_UpdatedBy=@updatedBy, PickupListValue_UpdatedOn=@updatedOn where PickupListValue_ID=@id ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = pickupListValue.Id;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@itemId";
            dbParameter.Value = pickupListValue.ItemId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@name";
            dbParameter.Value = pickupListValue.ItemName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@description";
            if (string.IsNullOrEmpty(pickupListValue.Description))
            {
                dbParameter.Value = DBNull.Value;
            }
            else
            {
                dbParameter.Value = pickupListValue.Description;
            }
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@updatedBy";
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@updatedOn";
            dbParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(dbParameter);

            // Exactly one updated row returns the value's id. Any other count, such as zero for an
            // unknown id, returns an empty string.
            if (db.ExecuteNonQuery(dbCommand) != 1)
            {
                return string.Empty;
            }

            return pickupListValue.Id;
        }

        /// <summary>
        /// This method is to deactivate the pickuplistvalue
        /// </summary>
        /// <param name="pickupListValueId">
        /// pickuplistvalue id to be deactivated
        /// </param>
        /// <param name="pickupListId">
        /// pickuplist Id
        /// </param>
        public void DeactivatePickupListValue(string pickupListValueId, string pickupListId)
        {
            // Soft-deletes one value. Both the value id and the list id must match, so a value id
            // from another list sharing the same table is not changed.
            string tableName = GetTableName(pickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            string sql = @"Update " + tableName + " set PickupListValue_Status = 0 where PickupListValue_PickuplistID=@pickupListId and PickupListValue_ID=@id ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = pickupListValueId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            // Zero affected rows means the pair did not match. The exception message names the
            // list id, not the value id.
            if (db.ExecuteNonQuery(dbCommand) == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pickup List is not deactivated successfully. Pickup List Id : {0}", pickupListId));
            }
        }

        /// <summary>
        /// This method is to activate the pickuplistvalue
        /// </summary>
        /// <param name="pickupListValueId">
        /// pickuplistvalue id to be activated
        /// </param>
        /// <param name="pickupListId">
        /// pickuplist Id
        /// </param>
        public void ActivatePickupListValue(string pickupListValueId, string pickupListId, string tenantId)
        {
            // Sets one value back to active under the same two-id match as deactivation. The
            // tenantId argument does not appear in the statement.
            string tableName = GetTableName(pickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            string sql = @"Update " + tableName + " set PickupListValue_Status = 1 where PickupListValue_PickuplistID=@pickupListId and PickupListValue_ID=@id ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = pickupListValueId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            // Throws an ArgumentException when no row matched the value and list pair.
            if (db.ExecuteNonQuery(dbCommand) == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pickup List is not activated successfully. Pickup List Id : {0}", pickupListId));
            }
        }

        /// <summary>
        /// This method is to deactivate the pickuplistvalue
        /// </summary>
        /// <param name="pickupListId">
        /// pickuplist Id
        /// </param>
        public void DeactivatePickupListValues(string pickupListId)
        {
            // Soft-deletes every value of the list in one statement, across all tenants that have
            // values in that list.
            string tableName = GetTableName(pickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            string sql = @"Update " + tableName + " set PickupListValue_Status = 0 where PickupListValue_PickuplistID=@pickupListId ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            // The affected count is discarded, so a list with no values finishes without an error,
            // unlike the single-value methods.
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// This method is to activate the pickuplistvalue
        /// </summary>
        /// <param name="pickupListId">
        /// pickuplist Id
        /// </param>
        public void ActivatePickupListValues(string pickupListId)
        {
            // Sets every value of the list back to active, across all tenants, in one statement.
            string tableName = GetTableName(pickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            string sql = @"Update " + tableName + " set PickupListValue_Status = 1 where PickupListValue_PickuplistID=@pickupListId ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            // No row-count check: an empty list succeeds without any change.
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// This method is to check duplicate pickuplistvalue based on the item id
        /// </summary>
        /// <param name="pickupListValue">
        /// pickuplist value to be checked
        /// </param>
        public bool CheckPickupListValueDuplicateValue(PickupListValue pickupListValue)
        {
            // Reports whether another value already uses the same item code. The match is inside
            // the exact tenant scope (NULL tenant for global values) and, when given, inside the
            // same list.
            string tableName = GetTableName(pickupListValue.PickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("select Count(PickupListValue_ID) from " + tableName + " where PickupListValue_ItemID=@itemId and  ");
            // Unlike CheckPickupListDuplicateName, global and tenant values are not combined. A
            // tenant value may reuse the item code of a global value.
            sbQuery.Append(string.IsNullOrEmpty(pickupListValue.TenantCode) ? " PickupListValue_TenantCode is null " : " PickupListValue_TenantCode=@tenantCode ");

            // On update, the value's own row is excluded so that keeping its code is not a clash.
            if (!string.IsNullOrEmpty(pickupListValue.Id))
            {
                sbQuery.Append(" and PickupListValue_ID!=@id");
            }

            // Limits the check to one list, because a shared value table can hold values of many
            // lists. Without a list id the check spans the whole table.
            if (!string.IsNullOrEmpty(pickupListValue.PickupListId))
            {
                sbQuery.Append(" and PickupListValue_PickupListId=@pickupListId");
            }

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@itemId";
            dbParameter.Value = pickupListValue.ItemId;
            dbCommand.Parameters.Add(dbParameter);

            if (!string.IsNullOrEmpty(pickupListValue.TenantCode))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantCode";
                dbParameter.Value = pickupListValue.TenantCode;
                dbCommand.Parameters.Add(dbParameter);
            }

            if (!string.IsNullOrEmpty(pickupListValue.Id))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@id";
                dbParameter.Value = pickupListValue.Id;
                dbCommand.Parameters.Add(dbParameter);
            }

            if (!string.IsNullOrEmpty(pickupListValue.PickupListId))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@pickupListId";
                dbParameter.Value = pickupListValue.PickupListId;
                dbCommand.Parameters.Add(dbParameter);
            }

            // Unboxes the COUNT result. Any positive count means the item code is taken.
            if ((int)db.ExecuteScalar(dbCommand) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method is to check duplicate pickuplistvalue based on the item name
        /// </summary>
        /// <param name="pickupListValue">
        /// pickuplist value to be checked
        /// </param>
        public bool CheckPickupListValueDuplicateName(PickupListValue pickupListValue)
        {
            // Same scope rules as the item-code check, comparing item names instead. The name is
            // compared as passed, without trimming.
            string tableName = GetTableName(pickupListValue.PickupListId);
            Guard.NullOrEmpty("tableName", tableName, false);

            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("select Count(PickupListValue_ID) from " + tableName + " where PickupListValue_ItemName=@name and  ");
            sbQuery.Append(string.IsNullOrEmpty(pickupListValue.TenantCode) ? " PickupListValue_TenantCode is null " : " PickupListValue_TenantCode=@tenantCode ");

            if (!string.IsNullOrEmpty(pickupListValue.Id))
            {
                sbQuery.Append(" and PickupListValue_ID!=@id");
            }

            if (!string.IsNullOrEmpty(pickupListValue.PickupListId))
            {
                sbQuery.Append(" and PickupListValue_PickupListId=@pickupListId");
            }

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@name";
            dbParameter.Value = pickupListValue.ItemName;
            dbCommand.Parameters.Add(dbParameter);

            if (!string.IsNullOrEmpty(pickupListValue.TenantCode))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantCode";
                dbParameter.Value = pickupListValue.TenantCode;
                dbCommand.Parameters.Add(dbParameter);
            }

            if (!string.IsNullOrEmpty(pickupListValue.Id))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@id";
                dbParameter.Value = pickupListValue.Id;
                dbCommand.Parameters.Add(dbParameter);
            }

            if (!string.IsNullOrEmpty(pickupListValue.PickupListId))
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@pickupListId";
                dbParameter.Value = pickupListValue.PickupListId;
                dbCommand.Parameters.Add(dbParameter);
            }

            // A count above zero means another value in the scope already has this name.
            if ((int)db.ExecuteScalar(dbCommand) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method is to copy the relationshipmetadata of 
        /// the parent tenant to the child based on the pickup list name
        /// </summary>
        /// <param name="parentRelationShipMetadata">
        /// parent relationship meta data
        /// </param>
        /// <param name="childTenantId">
        /// child tenant id
        /// </param>
        /// <returns>
        /// return the copied relationship meta data
        /// </returns>
        public RelationshipMetaData CopyRelationShipMetaData(RelationshipMetaData parentRelationShipMetadata, string childTenantId)
        {
            // Finds, in the child tenant, the active lists whose names equal the names of the
            // relationship's source and target lists, so that a parent tenant's relationship can
            // be repointed to the child tenant's lists with the same names.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT PickupList_ID from PickupList ");
            sbQuery.Append("where PickupList_Name in ");
            sbQuery.Append("(\tSELECT PickupList_Name FROM PickupList ");
            sbQuery.Append(" WHERE PickupList_ID = @srcId OR PickupList_ID = @tgtId AND PickupList_TenantCode=@parentTenantId AND PickupList_Status =1");
            sbQuery.Append(" ) AND PickupList_TenantCode=@childTenantId AND PickupList_Status = 1");
            // Sorts the row whose name equals the source list's name ahead of the others. The loop
            // below relies on this order to tell the source from the target.
            sbQuery.Append(" ORDER BY CASE WHEN PickupList_Name = (SELECT PickupList_Name FROM PickupList WHERE PickupList_ID = @srcId) THEN 0 ELSE 1 END");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@srcId";
            // The relationship's current ids and tenant supply the names to match, and the child
            // tenant decides where matches are looked for.
            dbParameter.Value = parentRelationShipMetadata.SourceId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tgtId";
            dbParameter.Value = parentRelationShipMetadata.TargetId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@parentTenantId";
            dbParameter.Value = parentRelationShipMetadata.TenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@childTenantId";
            dbParameter.Value = childTenantId;
            dbCommand.Parameters.Add(dbParameter);

            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);
                string sourceId = null;
                string targetId = null;
                int index = 0;
                while (dataReader.Read())
                {
                    // The first row read becomes the source id and every later row overwrites the
                    // target id. The query's ORDER BY returns the row named like the source list
                    // first.
                    if (index++ == 0)
                    {
                        sourceId = dataReader[0].ToString();
                    }
                    else
                    {
                        targetId = dataReader[0].ToString();
                    }
                }

                // Both ids are required. When the child tenant lacks a list with either name, the
                // method falls through and returns null instead of a half-filled relationship.
                if (!string.IsNullOrEmpty(sourceId) && !string.IsNullOrEmpty(targetId))
                {
                    parentRelationShipMetadata.SourceId = sourceId;
                    parentRelationShipMetadata.TargetId = targetId;
                    parentRelationShipMetadata.TenantId = childTenantId;
                    // The caller's object is changed in place and returned. Clearing Id lets it be
                    // inserted as a new row for the child tenant, and the parent copy held by the
                    // caller no longer carries the parent's ids.
                    parentRelationShipMetadata.Id = null;
                    return parentRelationShipMetadata;
                }
            }
            finally
            {
                // The reader is closed only when it exists and is still open.
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }
            // Reached when no pair of lists matched, and also when both matched but one name
            // appeared only once in the child tenant.
            return null;
        }

        /// <summary>
        /// This function gets the relationship meta data from the database
        /// </summary>
        /// <remarks>
        /// filerPickupListid is the pickup list id which is the source in relationship meta data.
        /// </remarks>
        public List<RelationshipMetaData> GetRelationshipMetaData(string filterPickupListId, string tenantId, Relation relation, string pickupListId)
        {
            // Returns a tenant's relationships around one list, including inactive ones. With
            // Relation.Parent, the given list is matched as the target. Otherwise it is matched as
            // the source. A non-empty pickupListId narrows the result to the other end of the
            // relationship.
            StringBuilder sbQuery = new StringBuilder();
            // SourceName and TargetName are aliased from two joins to PickupList, because
            // GetRelationshipMetaDataDetailsFromReader reads those two names. A relationship whose
            // source or target list row is gone is dropped by the inner joins.
            sbQuery.Append("select SPL.PickupList_Name as SourceName,TPL.PickupList_Name as TargetName ,RelationshipMetaData.* from RelationshipMetaData ");
            sbQuery.Append(" inner join PickupList as SPL on SPL.PickupList_ID=RelationshipMetaData_SourceID ");
            sbQuery.Append(" inner join PickupList as TPL on TPL.PickupList_ID=RelationshipMetaData_TargetID ");
            sbQuery.Append(" where RelationshipMetaData_TenantID=@tenantId and ");
            // For example, Parent with filter "L2" and pickupListId "L1" selects TargetID=L2 and
            // SourceID=L1, while Child with the same arguments selects SourceID=L2 and
            // TargetID=L1.
            if (relation.Equals(Relation.Parent))
            {
                sbQuery.Append(" RelationshipMetaData_TargetID=@filterPickupListId ");
                if (!string.IsNullOrEmpty(pickupListId))
                {
                    sbQuery.Append(" and RelationshipMetaData_SourceID = @pickupListId ");
                }
            }
            else
            {
                sbQuery.Append(" RelationshipMetaData_SourceID=@filterPickupListId ");
                if (!string.IsNullOrEmpty(pickupListId))
                {
                    sbQuery.Append(" and RelationshipMetaData_TargetID = @pickupListId ");
                }
            }
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@filterPickupListId";
            dbParameter.Value = filterPickupListId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            // Bound even when pickupListId is empty and the text has no @pickupListId, so the
            // parameter list is the same in every case.
            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            var relationShipMetaDatas = new List<RelationshipMetaData>();
            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    RelationshipMetaData relationShipMetaData = GetRelationshipMetaDataDetailsFromReader(dataReader);
                    relationShipMetaDatas.Add(relationShipMetaData);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return relationShipMetaDatas;
        }

        /// <summary>
        /// Maps a joined relationship row. It needs the SourceName and TargetName aliases, so every
        /// query passed to it must use the same joined projection.
        /// </summary>
        private static RelationshipMetaData GetRelationshipMetaDataDetailsFromReader(IDataReader dataReader)
        {
            RelationshipMetaData relationshipMetaData = new RelationshipMetaData()
            {
                Id = dataReader["RelationshipMetaData_ID"].ToString(),
                SourceId = dataReader["RelationshipMetaData_SourceID"].ToString(),
                SourceName = dataReader["SourceName"].ToString(),
                TargetId = dataReader["RelationshipMetaData_TargetID"].ToString(),
                TargetName = dataReader["TargetName"].ToString(),
                TargetKeyName = dataReader["RelationshipMetaData_TargetKeyName"].ToString(),
                TargetDisplayName = dataReader["RelationshipMetaData_TargetDisplayName"].ToString(),
                TargetType = dataReader["RelationshipMetaData_TargetType"].ToString(),
                TenantId = dataReader["RelationshipMetaData_TenantID"].ToString(),
                RelationType = dataReader["RelationshipMetaData_RelationType"].ToString(),
                CreatedBy = dataReader["RelationshipMetaData_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["RelationshipMetaData_CreatedOn"]),
                UpdatedBy = dataReader["RelationshipMetaData_UpdatedBy"].ToString(),
            };
            // A NULL column converts to an empty string, so UpdatedOn is set only when the row has
            // an update time and otherwise keeps its default.
            if (!string.IsNullOrEmpty(dataReader["RelationshipMetaData_UpdatedOn"].ToString()))
            {
                // This assignment writes the update time into UpdatedOn.
                relationshipMetaData.UpdatedOn = Convert.ToDateTime(dataReader["RelationshipMetaData_UpdatedOn"]);
            }

            // The raw status value is converted directly, without going through its text form as
            // the pickup list mappers do.
            relationshipMetaData.Status = Convert.ToBoolean(dataReader["RelationshipMetaData_Status"], CultureInfo.InvariantCulture);

            return relationshipMetaData;
        }

        /// <summary>
        /// This function gets the active relationship meta data of the source pickup list from the database
        /// </summary>
        public RelationshipMetaData GetRelationshipMetaData(string tenantId, string sourceId)
        {
            // Looks up an active relationship where the given list is the source within the
            // tenant.
            StringBuilder sbQuery = new StringBuilder();

            sbQuery.Append("select SPL.PickupList_Name as SourceName,TPL.PickupList_Name as TargetName ,RelationshipMetaData.* from RelationshipMetaData ");
            sbQuery.Append(" inner join PickupList as SPL on SPL.PickupList_ID=RelationshipMetaData_SourceID ");
            sbQuery.Append(" inner join PickupList as TPL on TPL.PickupList_ID=RelationshipMetaData_TargetID ");
            sbQuery.Append(" where RelationshipMetaData_TenantID=@tenantId AND RelationshipMetaData_SourceID=@sourceId AND RelationshipMetaData_Status =1");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@sourceId";
            dbParameter.Value = sourceId;
            dbCommand.Parameters.Add(dbParameter);

            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);
                // The loop returns on its first row, so it behaves like a single if. With several
                // active rows for the same source there is no ORDER BY, and which one is returned
                // is not fixed.
                while (dataReader.Read())
                {
                    return GetRelationshipMetaDataDetailsFromReader(dataReader);
                }
                return null;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// This function gets the relationship meta data of the tenant from the database
        /// </summary>
        /// <returns>
        /// Returns the relationship meta data for the unique source and target pickup list
        /// </returns>
        public List<RelationshipMetaData> GetRelationshipMetaData(string tenantId)
        {
            // Returns every relationship of the tenant, active and inactive, each with its source
            // and target list names.
            StringBuilder sbQuery = new StringBuilder();

            sbQuery.Append("select SPL.PickupList_Name as SourceName,TPL.PickupList_Name as TargetName ,RelationshipMetaData.* from RelationshipMetaData ");
            sbQuery.Append(" inner join PickupList as SPL on SPL.PickupList_ID=RelationshipMetaData_SourceID ");
            sbQuery.Append(" inner join PickupList as TPL on TPL.PickupList_ID=RelationshipMetaData_TargetID ");
            sbQuery.Append(" where RelationshipMetaData_TenantID=@tenantId ");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            var relationShipMetaDatas = new List<RelationshipMetaData>();
            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    RelationshipMetaData relationShipMetaData = GetRelationshipMetaDataDetailsFromReader(dataReader);
                    relationShipMetaDatas.Add(relationShipMetaData);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return relationShipMetaDatas;
        }

        /// <summary>
        /// This function gets the values for the tables PickupListValue and PickupListValueMapping and merge them into single table
        /// </summary>
        /// <returns>
        /// Returns the values for the tables PickupListValue and PickupListValueMapping and merge them into single table or returns null.
        /// </returns>
        public PickupListValue GetParentPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId)
        {
            // An empty pickupListId adds no source filter, so every relationship that targets this
            // list contributes its mapped values.
            return GetPickupListValueDetailsByParent(pickupListId, pickupListValueId, tenantId, string.Empty);
        }

        /// <summary>
        /// This function gets the values for the tables PickupListValue and PickupListValueMapping and merge them into single table
        /// </summary>
        /// <returns>
        /// Returns the values for the tables PickupListValue and PickupListValueMapping and merge them into single table or returns null.
        /// </returns>
        public PickupListValue GetChildPickupListValueDetails(string pickupListId, string pickupListValueId, string tenantId)
        {
            // An empty pickupListId adds no target filter, so every relationship that starts at
            // this list contributes its mapped values.
            return GetPickupListValueDetailsByChild(pickupListId, pickupListValueId, tenantId, string.Empty);
        }

        /// <summary>
        /// This function gets the values for the tables PickupListValue and PickupListValueMapping and merge them into single table
        /// </summary>
        /// <returns>
        /// Returns the values for the tables PickupListValue and PickupListValueMapping and merge them into single table or returns null.
        /// </returns>
        public PickupListValue FilterParentPickupList(string childPickupListId, string tenantId, PickupListFilter filter)
        {
            // The Guard calls check the filter and the list id before the lookup. The filter's
            // list is then used as the relationship target, and childPickupListId narrows the
            // match to relationships whose source is that list.
            Guard.Null("filter", filter, false);
            Guard.NullOrEmpty("filter", filter.PickupListId, true);
            Guard.NullOrEmpty("filter", filter.PickupListValueId, true);
            Guard.NullOrEmpty("childPickupListId", childPickupListId, false);
            return GetPickupListValueDetailsByParent(filter.PickupListId, filter.PickupListValueId, tenantId, childPickupListId);
        }

        /// <summary>
        /// This function gets the values for the tables PickupListValue and PickupListValueMapping and merge them into single table
        /// </summary>
        /// <returns>
        /// Returns the values for the tables PickupListValue and PickupListValueMapping and merge them into single table or returns null.
        /// </returns>
        public PickupListValue FilterChildPickupList(string parentPickupListId, string tenantId, PickupListFilter filter)
        {
            // Here the filter's list is used as the relationship source, and parentPickupListId
            // narrows the match to relationships whose target is that list.
            Guard.Null("filter", filter, false);
            Guard.NullOrEmpty("filter", filter.PickupListId, true);
            Guard.NullOrEmpty("filter", filter.PickupListValueId, true);
            Guard.NullOrEmpty("parentPickupListId", parentPickupListId, false);
            return GetPickupListValueDetailsByChild(filter.PickupListId, filter.PickupListValueId, tenantId, parentPickupListId);
        }

        // This method gets the mapped values of the table PickupListValue for the parent or the child using PickupListValueMapping table
        private static List<PickupListValue> GetPickupListValueDetailsForParentOrChild(string sourceTableName,
                                                                                       string targetTableName,
                                                                                       string pickupListId,
                                                                                       string pickupListValueId,
                                                                                       string tenantId,
                                                                                       Relation relation)
        {
            // Follows value mappings from one value to the values on the other side. The table
            // names are concatenated because each list may keep its values in its own table. The
            // results are ordered by item code and limited to the tenant's mappings.
            StringBuilder sbQuery = new StringBuilder();

            // Parent mode returns the source-side rows (SPLV) mapped to a given target value.
            // Child mode returns the target-side rows (TPLV) mapped from a given source value.
            if (relation.Equals(Relation.Parent))
            {
                sbQuery.Append("select SPLV.* from PickupListValueMapping PLVM ");
            }
            else
            {
                sbQuery.Append("select TPLV.* from PickupListValueMapping PLVM ");
            }

            // Both joins are always present, so a mapping whose value on either side no longer
            // exists in its table yields no row.
            sbQuery.Append("inner join " + targetTableName + " TPLV on TPLV.PickupListValue_ID=PLVM.PickupListValueMapping_TargetValueID ");
            sbQuery.Append("inner join " + sourceTableName + " SPLV on SPLV.PickupListValue_ID=PLVM.PickupListValueMapping_SourceValueID ");
            sbQuery.Append(" where PickupListValueMapping_TenantID=@tenantId ");

            // pickupListId restricts the returned side to one list, because a shared value table
            // can hold values from several lists mapped to the same value.
            if (relation.Equals(Relation.Parent))
            {
                sbQuery.Append(" and PickupListValueMapping_TargetValueID=@pickupListValueId and SPLV.PickupListValue_PickupListID = @pickupListId order by SPLV.PickupListValue_ItemID ");
            }
            else
            {
                sbQuery.Append(" and PickupListValueMapping_SourceValueID=@pickupListValueId and TPLV.PickupListValue_PickupListID = @pickupListId order by TPLV.PickupListValue_ItemID ");
            }

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListValueId";
            dbParameter.Value = pickupListValueId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@pickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            var pickupListValues = new List<PickupListValue>();
            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    PickupListValue pickupListValue = GetPickupListValueDetailsFromReader(dataReader);
                    pickupListValues.Add(pickupListValue);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }

            return pickupListValues;
        }

        // This method gets all the values of the table PickupListValue based on the source id using PickupListValueMapping table
        private PickupListValue GetPickupListValueDetailsByParent(string filterPickupListId, string filterPickupListValueId, string tenantId, string pickupListId)
        {
            // Assembles one value and all values mapped to it through relationships that target
            // its list. The filtered value itself fills ItemId0 and ItemName0, and each mapped
            // value adds the next numbered pair. If value "R" maps to source values "A" and "B",
            // Details ends as ItemId0=R, ItemId1=A, ItemId2=B, with names in the matching ItemName
            // columns. With no relationships, the method returns null.
            List<RelationshipMetaData> relationShipMetaDatas = GetRelationshipMetaData(filterPickupListId, tenantId, Relation.Parent, pickupListId);

            PickupListValue returnPickupListValue = null;

            if (relationShipMetaDatas != null && relationShipMetaDatas.Count > 0)
            {
                string targetTableName = string.Empty;
                List<PickupListValue> targetPickupListValues = null;
                DataTable dtTargetValue = null;
                int index = 0;

                foreach (var item in relationShipMetaDatas)
                {
                    // Runs on the first relationship only. Every relationship here has the
                    // filtered list as its target, so one table name and one loaded value serve
                    // all iterations.
                    if (string.IsNullOrEmpty(targetTableName))
                    {
                        targetTableName = GetTableName(item.TargetId);
                        // If the filtered value does not exist, this returns null and null is
                        // returned to the caller.
                        returnPickupListValue = GetPickupListValue(filterPickupListValueId, filterPickupListId);
                        if (returnPickupListValue == null)
                        {
                            return null;
                        }
                        // The table exists only to shape Details. Columns are added to it as
                        // values are found, so the numbered columns grow to fit however many
                        // mapped values there are.
                        dtTargetValue = new DataTable();
                        dtTargetValue.Locale = CultureInfo.InvariantCulture;
                        returnPickupListValue.Details = dtTargetValue.NewRow();

                        dtTargetValue.Columns.Add("ItemId" + index);
                        dtTargetValue.Columns.Add("ItemName" + index);
                        returnPickupListValue.Details["ItemId" + index] = returnPickupListValue.ItemId;
                        returnPickupListValue.Details["ItemName" + index] = returnPickupListValue.ItemName;
                        index++;
                    }

                    // For each relationship, the source list's own value table is resolved, and
                    // only values from that source list are returned. One GetTableName query runs
                    // per relationship.
                    targetPickupListValues = GetPickupListValueDetailsForParentOrChild(GetTableName(item.SourceId),
                                                                                        targetTableName,
                                                                                        item.SourceId,
                                                                                        filterPickupListValueId,
                                                                                        tenantId,
                                                                                        Relation.Parent);
                    if (targetPickupListValues != null && targetPickupListValues.Count > 0)
                    {
                        // index keeps counting across relationships, so the values of a second
                        // relationship continue the numbering after the first one's, with no
                        // collision.
                        foreach (var target in targetPickupListValues)
                        {
                            dtTargetValue.Columns.Add("ItemId" + index);
                            dtTargetValue.Columns.Add("ItemName" + index);
                            returnPickupListValue.Details["ItemId" + index] = target.ItemId;
                            returnPickupListValue.Details["ItemName" + index] = target.ItemName;
                            index++;
                        }
                    }
                }
            }
            return returnPickupListValue;
        }

        // This method gets all the values of the table PickupListValue based on the target id using PickupListValueMapping table
        private PickupListValue GetPickupListValueDetailsByChild(string filterPickupListId, string filterPickupListValueId, string tenantId, string pickupListId)
        {
            // The mirror of the parent lookup. It starts from a value in a source list and
            // collects the target values mapped from it across every relationship where that list
            // is the source, numbering the columns the same way from ItemId0.
            List<RelationshipMetaData> relationShipMetaDatas = GetRelationshipMetaData(filterPickupListId, tenantId, Relation.Child, pickupListId);

            PickupListValue returnPickupListValue = null;

            if (relationShipMetaDatas != null && relationShipMetaDatas.Count > 0)
            {
                string sourceTableName = string.Empty;
                string targetTableName = string.Empty;
                List<PickupListValue> targetPickupListValues = null;
                DataTable dtTargetValue = null;
                int index = 0;
                foreach (var item in relationShipMetaDatas)
                {
                    // The first relationship fixes the source table, since every relationship here
                    // starts at the filtered list. This is also where the filtered value itself
                    // becomes ItemId0 and ItemName0.
                    if (string.IsNullOrEmpty(sourceTableName))
                    {
                        sourceTableName = GetTableName(item.SourceId);
                        returnPickupListValue = GetPickupListValue(filterPickupListValueId, filterPickupListId);
                        if (returnPickupListValue == null)
                        {
                            return null;
                        }
                        dtTargetValue = new DataTable();
                        dtTargetValue.Locale = CultureInfo.InvariantCulture;
                        returnPickupListValue.Details = dtTargetValue.NewRow();

                        dtTargetValue.Columns.Add("ItemId" + index);
                        dtTargetValue.Columns.Add("ItemName" + index);
                        returnPickupListValue.Details["ItemId" + index] = returnPickupListValue.ItemId;
                        returnPickupListValue.Details["ItemName" + index] = returnPickupListValue.ItemName;
                        index++;
                    }

                    // The target table is resolved for each relationship, because different
                    // relationships can point to lists whose values are stored in different
                    // tables.
                    targetTableName = GetTableName(item.TargetId);
                    targetPickupListValues = GetPickupListValueDetailsForParentOrChild(sourceTableName,
                                                                                        targetTableName,
                                                                                        item.TargetId,
                                                                                        filterPickupListValueId,
                                                                                        tenantId,
                                                                                        Relation.Child);
                    if (targetPickupListValues != null && targetPickupListValues.Count > 0)
                    {
                        foreach (var target in targetPickupListValues)
                        {
                            dtTargetValue.Columns.Add("ItemId" + index);
                            dtTargetValue.Columns.Add("ItemName" + index);
                            returnPickupListValue.Details["ItemId" + index] = target.ItemId;
                            returnPickupListValue.Details["ItemName" + index] = target.ItemName;
                            index++;
                        }
                    }
                }
            }
            return returnPickupListValue;
        }

        /// <summary>
        /// This function adds PickupListValueMapping details
        /// </summary>
        /// <param name="pickupListValueMapping">
        /// pickup list value mapping to be added
        /// </param>
        public string AddPickupListValueMapping(PickupListValueMapping pickupListValueMapping)
        {
            // Records that one value maps to another under a relationship for a tenant, and
            // returns the generated mapping id.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("Insert into PickupListValueMapping(PickupListValueMapping_SourceValueID,PickupListValueMapping_TargetValueID,PickupListValueMapping_RelationshipMetaDataID,PickupListValueMapping_TenantID,PickupListValueMapping_CreatedOn,PickupListValueMapping_CreatedBy,PickupListValueMapping_Status) OUTPUT Inserted.PickupListValueMapping_ID ");
            sbQuery.Append(" values(@sourceValueId,@targetValueId,@relationshipMetaDataId,@tenantId,@createdOn,@createdBy,@status) ");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@sourceValueId";
            dbParameter.Value = pickupListValueMapping.SourceValueId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetValueId";
            dbParameter.Value = pickupListValueMapping.TargetValueId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@relationshipMetaDataId";
            dbParameter.Value = pickupListValueMapping.RelationshipMetaDataId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = pickupListValueMapping.TenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdBy";
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdOn";
            // Only the date part is stored, so a mapping created at 14:30 records midnight of that
            // day. The pickup list methods store the full time.
            dbParameter.Value = DateTime.Now.Date;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            // A null Status inserts the mapping as active.
            dbParameter.Value = pickupListValueMapping.Status ?? true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "PickupListValueMapping_ID";
            dbParameter.Direction = ParameterDirection.Output;
            dbParameter.DbType = DbType.Guid;
            dbCommand.Parameters.Add(dbParameter);

            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                // The OUTPUT clause returns the new id, and an empty string is returned when no
                // row came back.
                return !dataReader.Read() ? string.Empty : dataReader.GetGuid(0).ToString();
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// This function updates PickupListValueMapping details
        /// </summary>
        /// <param name="pickupListValueMapping">
        /// pickup list value mapping to be updated
        /// </param>
        public void UpdatePickupListValueMapping(PickupListValueMapping pickupListValueMapping)
        {
            // Finds the mapping by relationship, source value and tenant, and points it at a new
            // target value. The status is not part of the statement.
            string sql = @"Update PickupListValueMapping set PickupListValueMapping_TargetValueID=@targetValueId,PickupListValueMapping_UpdatedBy=@updatedBy,PickupListValueMapping_UpdatedOn=@updatedOn where PickupListValueMapping_RelationshipMetaDataID=@relationshipMetaDataId and PickupListValueMapping_SourceValueID=@sourceValueId and PickupListValueMapping_TenantID=@tenantId ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@sourceValueId";
            dbParameter.Value = pickupListValueMapping.SourceValueId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetValueId";
            dbParameter.Value = pickupListValueMapping.TargetValueId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@relationshipMetaDataId";
            dbParameter.Value = pickupListValueMapping.RelationshipMetaDataId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = pickupListValueMapping.TenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@updatedBy";
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@updatedOn";
            dbParameter.Value = DateTime.Now.Date;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            dbParameter.Value = pickupListValueMapping.Status ?? true;
            dbCommand.Parameters.Add(dbParameter);

            // The affected count is ignored, so updating a mapping that does not exist silently
            // changes nothing.
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// This function saves PickupListValueMapping details
        /// </summary>
        /// <param name="pickupListValueMappingList">
        /// pickup list value mappings to be inserted or updated
        /// </param>
        public void SavePickupListValueMapping(List<PickupListValueMapping> pickupListValueMappingList)
        {
            // All the mappings in the list are saved in one ambient transaction at ReadCommitted.
            // If any statement throws, the scope is disposed without Complete and the earlier
            // writes in the list are rolled back.
            TransactionOptions transactionOptions = new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
            TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, transactionOptions);
            using (transaction)
            {
                StringBuilder selectQuery = null;
                StringBuilder queryInsertOrUpdate = null;
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                // The list must not be null. An empty list runs no statements and completes the
                // empty transaction.
                foreach (var pickupListValueMapping in pickupListValueMappingList)
                {
                    selectQuery = new StringBuilder();
                    selectQuery.Append(" Select Count(PickupListValueMapping_ID) from PickupListValueMapping where PickupListValueMapping_RelationshipMetaDataID=@relationshipMetaDataId ");
                    selectQuery.Append(" and PickupListValueMapping_SourceValueID=@sourceValueId  ");
                    selectQuery.Append(" and PickupListValueMapping_TenantID=@tenantId");

                    DbCommand selectCommand = db.DbProviderFactory.CreateCommand();
                    selectCommand.CommandText = selectQuery.ToString();
                    selectCommand.CommandType = CommandType.Text;

                    DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@sourceValueId";
                    dbParameter.Value = pickupListValueMapping.SourceValueId;
                    selectCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@relationshipMetaDataId";
                    dbParameter.Value = pickupListValueMapping.RelationshipMetaDataId;
                    selectCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@tenantId";
                    dbParameter.Value = pickupListValueMapping.TenantId;
                    selectCommand.Parameters.Add(dbParameter);

                    // The relationship, source value and tenant together act as the key of a
                    // mapping. A count of zero means the mapping must be inserted, and anything
                    // else means it is updated.
                    int count = (int)db.ExecuteScalar(selectCommand);

                    queryInsertOrUpdate = new StringBuilder();

                    // The insert carries created audit fields and status. The update changes only
                    // the target value and the updated audit fields, so an existing mapping keeps
                    // its status.
                    if (count <= 0)
                    {
                        queryInsertOrUpdate.Append("Insert into PickupListValueMapping(PickupListValueMapping_SourceValueID,PickupListValueMapping_TargetValueID,PickupListValueMapping_RelationshipMetaDataID,PickupListValueMapping_TenantID,PickupListValueMapping_CreatedOn,PickupListValueMapping_CreatedBy,PickupListValueMapping_Status) ");
                        queryInsertOrUpdate.Append(" values(@sourceValueId,@targetValueId,@relationshipMetaDataId,@tenantId,@createdOn,@createdBy,@status) ");
                    }
                    else
                    {
                        queryInsertOrUpdate.Append("Update PickupListValueMapping set PickupListValueMapping_TargetValueID=@targetValueId,PickupListValueMapping_UpdatedBy=@updatedBy,PickupListValueMapping_UpdatedOn=@updatedOn where PickupListValueMapping_RelationshipMetaDataID=@relationshipMetaDataId and PickupListValueMapping_SourceValueID=@sourceValueId and PickupListValueMapping_TenantID=@tenantId ");
                    }

                    DbCommand cmdInsertOrUpdate = db.DbProviderFactory.CreateCommand();
                    cmdInsertOrUpdate.CommandText = queryInsertOrUpdate.ToString();
                    cmdInsertOrUpdate.CommandType = CommandType.Text;

                    // One parameter set is bound for both statement forms, covering every name
                    // either form uses, so the text chosen above can change without touching the
                    // binding.
                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@sourceValueId";
                    dbParameter.Value = pickupListValueMapping.SourceValueId;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@targetValueId";
                    dbParameter.Value = pickupListValueMapping.TargetValueId;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@relationshipMetaDataId";
                    dbParameter.Value = pickupListValueMapping.RelationshipMetaDataId;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@tenantId";
                    dbParameter.Value = pickupListValueMapping.TenantId;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@createdBy";
                    dbParameter.Value = UserIdentity.UserId;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@createdOn";
                    dbParameter.Value = DateTime.Now.Date;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@updatedBy";
                    dbParameter.Value = UserIdentity.UserId;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@updatedOn";
                    dbParameter.Value = DateTime.Now.Date;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@status";
                    dbParameter.Value = pickupListValueMapping.Status ?? true;
                    cmdInsertOrUpdate.Parameters.Add(dbParameter);

                    db.ExecuteNonQuery(cmdInsertOrUpdate);
                }
                // Complete is reached only after every mapping was written, so the whole batch
                // commits together.
                transaction.Complete();
            }
        }

        /// <summary>
        /// This function adds RelationshipMetaData details
        /// </summary>
        /// <param name="relationshipMetaData">
        /// relationship meta data to be added
        /// </param>
        public string AddRelationshipMetaData(RelationshipMetaData relationshipMetaData)
        {
            // Inserts a relationship between two lists and returns the generated id read from the
            // OUTPUT row.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("Insert into RelationshipMetaData(RelationshipMetaData_SourceID,RelationshipMetaData_TargetID,RelationshipMetaData_TargetKeyName,RelationshipMetaData_TargetDisplayName,RelationshipMetaData_RelationType,RelationshipMetaData_TargetType,RelationshipMetaData_TenantID,RelationshipMetaData_CreatedOn,RelationshipMetaData_CreatedBy,RelationshipMetaData_Status) OUTPUT Inserted.RelationshipMetaData_ID ");
            sbQuery.Append(" values(@sourceID,@targetID,@targetKeyName,@targetDisplayName,@relationType,@targetType,@tenantCode,@createdOn,@createdBy,@status)");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@sourceID";
            dbParameter.Value = relationshipMetaData.SourceId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetID";
            dbParameter.Value = relationshipMetaData.TargetId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetKeyName";
            if (string.IsNullOrEmpty(relationshipMetaData.TargetKeyName))
            {
                dbParameter.Value = DBNull.Value;
            }
            else
            {
                dbParameter.Value = relationshipMetaData.TargetKeyName;
            }
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetDisplayName";
            // Empty key and display names are stored as NULL. The mapper reads them back as empty
            // strings.
            if (string.IsNullOrEmpty(relationshipMetaData.TargetDisplayName))
            {
                dbParameter.Value = DBNull.Value;
            }
            else
            {
                dbParameter.Value = relationshipMetaData.TargetDisplayName;
            }
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@relationType";
            dbParameter.Value = relationshipMetaData.RelationType;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetType";
            dbParameter.Value = relationshipMetaData.TargetType;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantCode";
            // The relationship's TenantId is bound under the name @tenantCode, which the VALUES
            // list writes into RelationshipMetaData_TenantID.
            dbParameter.Value = relationshipMetaData.TenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdBy";
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@createdOn";
            dbParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            // A null Status inserts the relationship as active.
            dbParameter.Value = relationshipMetaData.Status ?? true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "RelationshipMetaData_ID";
            dbParameter.Direction = ParameterDirection.Output;
            dbParameter.DbType = DbType.Guid;
            dbCommand.Parameters.Add(dbParameter);

            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                // Returns the new id as text, or an empty string when the insert returned no row.
                return !dataReader.Read() ? string.Empty : dataReader.GetGuid(0).ToString();
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// This function updates RelationshipMetaData details
        /// </summary>
        /// <param name="relationshipMetaData">
        /// relationship meta data to be updated
        /// </param>
        public void UpdateRelationshipMetaData(RelationshipMetaData relationshipMetaData)
        {
            // Changes only the key name, the display name, the status and the update audit
            // columns. The source, target, type and tenant cannot be changed through this method.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("Update RelationshipMetaData set RelationshipMetaData_TargetKeyName = @targetKeyName, RelationshipMetaData_TargetDisplayName = @targetDisplayName, RelationshipMetaData_UpdatedOn = @updatedOn, RelationshipMetaData_UpdatedBy = @updatedBy, RelationshipMetaData_Status = @status ");
            sbQuery.Append(" where RelationshipMetaData_ID=@id");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = relationshipMetaData.Id;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetKeyName";
            if (string.IsNullOrEmpty(relationshipMetaData.TargetKeyName))
            {
                dbParameter.Value = DBNull.Value;
            }
            else
            {
                dbParameter.Value = relationshipMetaData.TargetKeyName;
            }
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetDisplayName";
            if (string.IsNullOrEmpty(relationshipMetaData.TargetDisplayName))
            {
                dbParameter.Value = DBNull.Value;
            }
            else
            {
                dbParameter.Value = relationshipMetaData.TargetDisplayName;
            }
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@updatedBy";
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@updatedOn";
            dbParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@status";
            // A null Status is written as true, so updating an inactive relationship without
            // setting Status makes it active again.
            dbParameter.Value = relationshipMetaData.Status ?? true;
            dbCommand.Parameters.Add(dbParameter);

            // No matching id means no row changed, which is reported as an ArgumentException
            // carrying the id.
            if (db.ExecuteNonQuery(dbCommand) <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "RelationshipMetaData is not updated successfully. RelationshipMetaData_ID : {0}", relationshipMetaData.Id));
            }
        }

        /// <summary>
        /// This function soft deletes RelationshipMetaData details
        /// </summary>
        /// <param name="relationshipMetaDataId">
        /// relationship meta data id to be deactivated
        /// </param>
        public void SoftDeleteRelationshipMetaData(string relationshipMetaDataId)
        {
            // Soft-deletes a relationship by clearing its status. Mappings that reference it are
            // not touched.
            const string sql = @"Update RelationshipMetaData set RelationshipMetaData_Status=0 where RelationshipMetaData_ID=@id ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = relationshipMetaDataId;
            dbCommand.Parameters.Add(dbParameter);

            // Throws an ArgumentException when the id matches no relationship.
            if (db.ExecuteNonQuery(dbCommand) <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "RelationshipMetaData is not deactivated successfully. RelationshipMetaData_ID : {0}", relationshipMetaDataId));
            }
        }

        /// <summary>
        /// This function gets RelationshipMetaData details from the database
        /// </summary>
        /// <param name="relationshipMetaDataId">
        /// relationship meta data id to find
        /// </param>
        /// <returns>
        /// the relationship meta data or null
        /// </returns>
        public RelationshipMetaData GetRelationshipMetaDataDetails(string relationshipMetaDataId)
        {
            // Fetches one relationship by id whatever its status. The inner joins need both list
            // rows to exist, or null is returned.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("select SPL.PickupList_Name as SourceName,TPL.PickupList_Name as TargetName ,RelationshipMetaData.* from RelationshipMetaData ");
            sbQuery.Append(" inner join PickupList as SPL on SPL.PickupList_ID=RelationshipMetaData_SourceID ");
            sbQuery.Append(" inner join PickupList as TPL on TPL.PickupList_ID=RelationshipMetaData_TargetID ");
            sbQuery.Append(" where RelationshipMetaData_ID=@id ");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@id";
            dbParameter.Value = relationshipMetaDataId;
            dbCommand.Parameters.Add(dbParameter);

            RelationshipMetaData relationshipMetaData = null;
            IDataReader dataReader = null;
            try
            {
                dataReader = db.ExecuteReader(dbCommand);

                if (dataReader.Read())
                {
                    relationshipMetaData = GetRelationshipMetaDataDetailsFromReader(dataReader);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return relationshipMetaData;
        }

        /// <summary>
        /// This function checks duplicate RelationshipMetaData
        /// </summary>
        /// <param name="relationshipMetaData">
        /// relationship meta data to be checked
        /// </param>
        /// <returns>
        /// true if a relationship between the two pickup lists already exists or else false
        /// </returns>
        public bool CheckDuplicateRelationshipMetaData(RelationshipMetaData relationshipMetaData)
        {
            // A relationship is a duplicate when the same pair of lists is already linked in
            // either direction for the same target type and tenant, inactive rows included. With
            // A→B stored, checking B→A returns true.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT COUNT(RelationshipMetaData_ID) FROM RelationshipMetaData WHERE");
            sbQuery.Append(" ((RelationshipMetaData_SourceID = @sourceId AND RelationshipMetaData_TargetID = @targetId) OR");
            sbQuery.Append(" (RelationshipMetaData_TargetID = @sourceId AND RelationshipMetaData_SourceID = @targetId)) ");
            sbQuery.Append(" AND RelationshipMetaData_TargetType = @targetType AND RelationshipMetaData_TenantID = @tenantId");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@sourceId";
            dbParameter.Value = relationshipMetaData.SourceId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetId";
            dbParameter.Value = relationshipMetaData.TargetId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@targetType";
            dbParameter.Value = relationshipMetaData.TargetType;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = relationshipMetaData.TenantId;
            dbCommand.Parameters.Add(dbParameter);

            // COUNT is unboxed as an int, and any positive count is a duplicate.
            if ((int)db.ExecuteScalar(dbCommand) <= 0)
            {
                return false;
            }

            return true;
        }

        // To get connection string name
        private static string GetConnectionStringName()
        {
            // The single connection string name that every method passes to CelloDbFactory.
            return "NorbeVexConnectionString";
        }

        // To get TableName of Picklist
        private string GetTableName(string pickupListId)
        {
            // Each call runs the active-list lookup. An inactive list, an unknown id or a list
            // with no TableName all resolve to the shared PickupListValue table, so the result is
            // never null or empty.
            PickupList pickupList = GetPickupListDetails(pickupListId);
            string tableName = "PickupListValue";
            if (pickupList != null)
            {
                if (!string.IsNullOrEmpty(pickupList.TableName))
                {
                    tableName = pickupList.TableName;
                }
            }
            return tableName;
        }

        // To get TableName of Picklist
        private Dictionary<string, string> GetTableNames(string[] pickupListIds)
        {
            // Resolves the table names of many lists in one query. Returns null when none of the
            // ids matches an active list.
            var pickupLists = GetPickupListDetails(pickupListIds);
            var tableName = "PickupListValue";

            if (pickupLists == null || pickupLists.Count < 1)
            {
                return null;
            }

            // Projects each found list to its own table name or to the PickupListValue default.
            // For {L1: "ColorValue", L2: ""} the result is {L1: "ColorValue", L2:
            // "PickupListValue"}.
            return pickupLists.Select(pickuplist => new { Key = pickuplist.Key, Value = string.IsNullOrEmpty(pickuplist.Value.TableName) ? tableName : pickuplist.Value.TableName }).ToDictionary(t => t.Key, t => t.Value);
        }

        // To retrieve pickuplist details from the data reader
        private static PickupList GetPickupListDetailsFromReader(IDataReader dataReader)
        {
            // Reads columns by name, and NULL text columns become empty strings. The status is
            // parsed from the column's text form, which must read as True or False. CreatedOn must
            // hold a value for the conversion to succeed.
            var pickupList = new PickupList()
            {
                Id = dataReader["PickupList_ID"].ToString(),
                Name = dataReader["PickupList_Name"].ToString(),
                TenantCode = dataReader["PickupList_TenantCode"].ToString(),
                TableName = dataReader["PickupList_TableName"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["PickupList_CreatedOn"]),
                CreatedBy = dataReader["PickupList_CreatedBy"].ToString(),
                UpdatedBy = dataReader["PickupList_UpdatedBy"].ToString(),
                Status = Convert.ToBoolean(dataReader["PickupList_Status"].ToString(), CultureInfo.InvariantCulture)
            };

            // The optional update time is set only when the column is not NULL, and NULL text
            // converts to an empty string.
            if (!string.IsNullOrEmpty(dataReader["PickupList_UpdatedOn"].ToString()))
            {
                pickupList.UpdatedOn = Convert.ToDateTime(dataReader["PickupList_UpdatedOn"]);
            }

            return pickupList;
        }

        // To retrieve pickuplist value details from the data reader
        private static PickupListValue GetPickupListValueDetailsFromReader(IDataReader dataReader)
        {
            // Maps a value row by column name, so any query feeding it must return the value-table
            // columns under their own names, as the PLV.* and SPLV.* projections do.
            var pickupListValue = new PickupListValue()
            {
                Id = dataReader["PickupListValue_ID"].ToString(),
                ItemId = dataReader["PickupListValue_ItemID"].ToString(),
                ItemName = dataReader["PickupListValue_ItemName"].ToString(),
                PickupListId = dataReader["PickupListValue_PickupListID"].ToString(),
                Description = dataReader["PickupListValue_Description"].ToString(),
                TenantCode = dataReader["PickupListValue_TenantCode"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["PickupListValue_CreatedOn"]),
                CreatedBy = dataReader["PickupListValue_CreatedBy"].ToString(),
                UpdatedBy = dataReader["PickupListValue_UpdatedBy"].ToString(),
                Status = Convert.ToBoolean(dataReader["PickupListValue_Status"].ToString(), CultureInfo.InvariantCulture)
            };

            // UpdatedOn stays at its default for a value that has never been updated, because a
            // NULL column reads as empty text here.
            if (!string.IsNullOrEmpty(dataReader["PickupListValue_UpdatedOn"].ToString()))
            {
                pickupListValue.UpdatedOn = Convert.ToDateTime(dataReader["PickupListValue_UpdatedOn"]);
            }

            return pickupListValue;
        }
    }
}
