/*
 * Stores and queries row-level permissions in the UserEntityPermission table and its child table
 * UserEntityOtherPermission through ADO.NET text commands. Each public method reads one Database
 * from _getDatabase, builds its SQL in a StringBuilder, binds values with DbHelper.AddParameter
 * and runs it, then maps the reader into models or into dictionaries keyed by entity, reference,
 * field, privilege or user. Shared filter text comes from UpdateQueryParameters,
 * FormQueryFromParameters and GetFilterQuery. Id lists written straight into IN clauses pass
 * through JoinSqlValues, which doubles quotes. Deletes that remove parent rows remove their child
 * rows in the same batch and before them, and several lookups match rows for the user, for one of
 * the given roles, or with neither set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.SqlDAL.AccessControlManagement
{
    /// <summary>
    /// This Dal implemented with The ADO.NET
    /// </summary>
    public class UserEntityPermissionDAL : IUserEntityPermissionDAL
    {
        #region Common

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <value>The name of the connection string.</value>
        private static string _getConnectionStringName
        {
            // The name is passed with the tenant id to the factory in _getDatabase, so changing it
            // changes which configured connection every method in this class uses.
            get { return "UserEntityPermissionConnectionString"; }
        }

        /// <summary>
        /// Reads the user entity permission from reader.
        /// </summary>
        /// <param name="dbDataReader">The database data reader.</param>
        /// <returns></returns>
        private static UserEntityPermission ReadUserEntityPermissionFromReader(IDataReader dbDataReader)
        {
            // Maps the current row of a reader that carries every UserEntityPermission column by
            // name, as Search selects them. The optional text and flag columns are set only when
            // their text is non-empty, so a NULL leaves the model's default in place. CreatedOn
            // and Status are converted without a NULL check: Convert.ToDateTime rejects DBNull and
            // Convert.ToBoolean rejects empty text, so those columns must hold values.
            UserEntityPermission userEntityPermission = new UserEntityPermission();

            // Id and EntityId are copied as text with no empty check, so a NULL here becomes an
            // empty string rather than null.
            userEntityPermission.Id = userEntityPermission.Id = dbDataReader["Id"].ToString();
            userEntityPermission.EntityId = dbDataReader["EntityId"].ToString();

            if (!(string.IsNullOrEmpty(dbDataReader["ReferenceId"].ToString())))
            {
                userEntityPermission.ReferenceId = dbDataReader["ReferenceId"].ToString();
            }

            if (!(string.IsNullOrEmpty(dbDataReader["ReferenceName"].ToString())))
            {
                userEntityPermission.ReferenceName = dbDataReader["ReferenceName"].ToString();
            }

            if (!(string.IsNullOrEmpty(dbDataReader["FieldIdentifier"].ToString())))
            {
                userEntityPermission.FieldIdentifier = dbDataReader["FieldIdentifier"].ToString();
            }

            if (!(string.IsNullOrEmpty(dbDataReader["UserId"].ToString())))
            {
                userEntityPermission.UserId = dbDataReader["UserId"].ToString();
            }

            if (!(string.IsNullOrEmpty(dbDataReader["RoleId"].ToString())))
            {
                userEntityPermission.RoleId = dbDataReader["RoleId"].ToString();
            }

            userEntityPermission.TenantId = dbDataReader["TenantId"].ToString();

            if (!(string.IsNullOrEmpty(dbDataReader["ViewPermission"].ToString())))
            {
                // Each flag is converted from its text, so the column value must print as True or
                // False; a bool does, while text such as 1 would make Convert.ToBoolean throw
                // FormatException.
                userEntityPermission.ViewPermission = Convert.ToBoolean(dbDataReader["ViewPermission"].ToString(), CultureInfo.InvariantCulture);
            }

            if (!(string.IsNullOrEmpty(dbDataReader["AddPermission"].ToString())))
            {
                userEntityPermission.AddPermission = Convert.ToBoolean(dbDataReader["AddPermission"].ToString());
            }

            if (!(string.IsNullOrEmpty(dbDataReader["EditPermission"].ToString())))
            {
                userEntityPermission.EditPermission = Convert.ToBoolean(dbDataReader["EditPermission"].ToString());
            }

            if (!(string.IsNullOrEmpty(dbDataReader["DeletePermission"].ToString())))
            {
                userEntityPermission.DeletePermission = Convert.ToBoolean(dbDataReader["DeletePermission"].ToString());
            }

            userEntityPermission.CreatedBy = dbDataReader["CreatedBy"].ToString();
            userEntityPermission.CreatedOn = Convert.ToDateTime(dbDataReader["CreatedOn"]);

            if (!(string.IsNullOrEmpty(dbDataReader["UpdatedBy"].ToString())))
            {
                userEntityPermission.UpdatedBy = dbDataReader["UpdatedBy"].ToString();
            }

            // Create does not write UpdatedOn and only Update sets it, so the column can be NULL;
            // the DBNull test skips it rather than letting Convert.ToDateTime throw.
            if (!(dbDataReader["UpdatedOn"] is DBNull) && !(string.IsNullOrEmpty(dbDataReader["UpdatedOn"].ToString())))
            {
                userEntityPermission.UpdatedOn = Convert.ToDateTime(dbDataReader["UpdatedOn"]);
            }

            userEntityPermission.Status = Convert.ToBoolean(dbDataReader["Status"].ToString());

            return userEntityPermission;
        }

        /// <summary>
        /// Passes the fixed connection-string name and the current UserIdentity tenant id to the
        /// factory on every read, and keeps no field, so a change of tenant takes effect on the
        /// next call. Each method reads it once and uses that one instance to create the command,
        /// bind its parameters and execute it.
        /// </summary>
        private static Database _getDatabase
        {
            get { return CelloDbFactory.CreateDataBase(_getConnectionStringName, UserIdentity.TenantID); }
        }

        private static void UpdateQueryParameters(string userId, string tenantId, string entityId, string[] referenceIds, StringBuilder query)
        {
            if (!string.IsNullOrEmpty(userId))
                query.Append("AND UserId=@userId ");

            if (!string.IsNullOrEmpty(tenantId))
                query.Append("AND tenantId=@tenantId ");

            if (!string.IsNullOrEmpty(entityId))
                query.Append(" AND EntityId=@entityId ");

            if (!string.IsNullOrEmpty(entityId) && referenceIds != null && referenceIds.Length > 0)
                query.Append(" AND ReferenceId IN ('" + JoinSqlValues(referenceIds) + "')");
        }

        /// <summary>
        /// Escapes the given value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles every single quote so the value stays inside one quoted SQL literal: a'b
            // becomes a''b. A null value stays null, which string.Join in JoinSqlValues writes as
            // an empty item.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Joins the given values for use inside a quoted SQL IN list.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The escaped and joined values.</returns>
        private static string JoinSqlValues(IEnumerable<string> values)
        {
            // Writes the items separated by ',' but without the outer quotes, which every caller
            // adds itself as IN ('...'). For a and b this gives a','b, so the clause reads IN
            // ('a','b'). An empty sequence gives an empty string, and the clause IN ('') then
            // matches only an empty value.
            return string.Join("','", values.Select(v => EscapeSqlValue(v)));
        }

        /// <summary>
        /// Determines whether the given sort column is a plain column name.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns><c>true</c> if the column can be used in an ORDER BY clause.</returns>
        private static bool IsValidSortColumn(string column)
        {
            // Accepts only letters, digits, underscores and dots, because the column name is
            // written straight into the ORDER BY text. EntityId passes; CreatedOn DESC fails on
            // the space and an empty string fails the length test, so Search and the count then
            // keep EntityId.
            return column.Length > 0 && column.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.');
        }

        /// <summary>
        /// Determines whether the given sort direction is ASC or DESC.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns><c>true</c> if the direction is valid.</returns>
        private static bool IsValidSortDirection(string direction)
        {
            // Trims before the case-insensitive compare, so ' desc ' is accepted; the caller then
            // writes its own untrimmed value, which SQL reads the same way.
            string trimmed = direction.Trim();
            return string.Equals(trimmed, "ASC", StringComparison.OrdinalIgnoreCase) || string.Equals(trimmed, "DESC", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether the given flag column value is set. A null or empty value is not set.
        /// </summary>
        /// <param name="value">The column value.</param>
        /// <returns><c>true</c> if the flag is set.</returns>
        private static bool IsFlagSet(object value)
        {
            // Convert.ToString turns both null and DBNull into an empty string, so a NULL flag
            // column reads as false instead of reaching Convert.ToBoolean, which throws on empty
            // text.
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return !string.IsNullOrEmpty(text) && Convert.ToBoolean(text, CultureInfo.InvariantCulture);
        }

        #endregion

        #region User Entity Permission

        ///<summary>
        /// Creates the specified user entity permission.
        ///</summary>
        ///<param name="userEntityPermission">The User Entity Permission.</param>
        public string Create(UserEntityPermission userEntityPermission)
        {
            // Inserts one row and reads back the Id the database generated through OUTPUT
            // Inserted.Id, then stores it on the passed model and returns it. CreatedOn comes from
            // the server clock through GetDate, and UpdatedBy and UpdatedOn are not written. The
            // value is read with GetGuid, so the Id column must be a uniqueidentifier; if no row
            // comes back, the model's previous Id is returned unchanged.
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO UserEntityPermission (EntityId,ReferenceId,ReferenceName,FieldIdentifier,UserId,RoleId,TenantId,ViewPermission,AddPermission,EditPermission,DeletePermission,CreatedBy,CreatedOn,[Status]) OUTPUT Inserted.Id ");
            sb.Append("VALUES (@EntityId,@ReferenceId,@ReferenceName,@FieldIdentifier,@UserId,@RoleId,@TenantId,@ViewPermission,@AddPermission,@EditPermission,@DeletePermission,@CreatedBy,GetDate(),@Status)");

            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();
            dataBaseCommand.CommandText = sb.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            // Every @name in the VALUES list must be bound by this helper; it turns empty text and
            // unset flags into DBNull.
            AddUserEntityPermissionParameters(userEntityPermission, dataBase, dataBaseCommand);
            using (IDataReader dbDataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                if (dbDataReader.Read())
                {
                    userEntityPermission.Id = dbDataReader.GetGuid(0).ToString();
                }
            }
            return userEntityPermission.Id;
        }

        ///<summary>
        /// Deletes the specified user entity permission identifier.
        ///</summary>
        ///<param name="userEntityPermissionId">The user entity permission identifier.</param>
        public void Delete(string userEntityPermissionId)
        {
            // Runs both deletes in one batch with the single bound value @Id: the child privilege
            // rows for the permission first, then the permission row itself, so no
            // UserEntityOtherPermission row is left pointing at the removed Id. An Id that matches
            // no row deletes nothing and raises no error.
            StringBuilder sb = new StringBuilder("DELETE FROM UserEntityOtherPermission WHERE UserEntityPermissionId =@id ");
            sb.Append("DELETE FROM UserEntityPermission WHERE Id=@Id");

            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();
            dataBaseCommand.CommandText = sb.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@Id", userEntityPermissionId, dataBase, dataBaseCommand);

            dataBase.ExecuteNonQuery(dataBaseCommand);
        }

        /// <summary>
        /// Deletes the permissions.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="referenceIds">The reference ids.</param>
        public void DeletePermissions(string userId, string tenantId, string entityId, string[] referenceIds)
        {
            //Delete other permissions first
            StringBuilder sb = new StringBuilder("DELETE FROM UserEntityOtherPermission WHERE UserEntityPermissionId IN ( ");
            // The child delete comes first because its subquery reads the parent Ids from
            // UserEntityPermission; placed after the parent delete it would find no parents and
            // leave the child rows behind.
            sb.Append(" Select Id from UserEntityPermission Where 1=1 ");
            UpdateQueryParameters(userId, tenantId, entityId, referenceIds, sb);
            sb.Append(") ");

            StringBuilder sb1 = new StringBuilder("DELETE FROM UserEntityPermission WHERE 1 = 1 ");
            // The same filter is appended to both statements, so the parent delete removes exactly
            // the rows whose children the first statement removed. When userId, tenantId and
            // entityId are all empty no condition is added, and both statements then match every
            // parent row.
            UpdateQueryParameters(userId, tenantId, entityId, referenceIds, sb1);

            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();
            // The two statements are joined with a space and run as one batch on one command.
            dataBaseCommand.CommandText = string.Format(CultureInfo.InvariantCulture, "{0} {1}", sb, sb1);
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@entityId", entityId, dataBase, dataBaseCommand);

            // These two are bound under the same tests that made UpdateQueryParameters write their
            // clauses, so every parameter named in the text has a value.
            if (!string.IsNullOrEmpty(userId))
                DbHelper.AddParameter("@userId", userId, dataBase, dataBaseCommand);

            if (!string.IsNullOrEmpty(tenantId))
                DbHelper.AddParameter("@tenantId", tenantId, dataBase, dataBaseCommand);


            dataBase.ExecuteNonQuery(dataBaseCommand);
        }

        /// <summary>
        /// Deletes the permissions.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="entityReferences">The entity references.</param>
        public void DeletePermissions(string userId, string tenantId, string[] entityIds, Dictionary<string, List<string>> entityReferences)
        {
            // Builds one batch from two parts: a child delete whose IN list is a UNION of one
            // SELECT per entity, then one parent DELETE per entity. The loop index ties each
            // entity to its own parameter @entityId0, @entityId1 and so on. For entityIds e1 and
            // e2 with references {e1: [r1]}, the UNION holds a SELECT with AND EntityId=@entityId0
            // AND ReferenceId IN ('r1') and a SELECT with AND EntityId=@entityId1, and two DELETE
            // statements with the same conditions follow.
            StringBuilder innerQuery = new StringBuilder();
            StringBuilder deleteInnerQuery = new StringBuilder();

            StringBuilder deleteOtherPermissionQuery = new StringBuilder("DELETE FROM UserEntityOtherPermission WHERE UserEntityPermissionId IN ( ");

            for (int iEntity = 0; iEntity < entityIds.Length; iEntity++)
            {
                string entityId = entityIds[iEntity];
                // UNION goes only between SELECTs, so the first entity's SELECT starts the list
                // with no keyword before it.
                if (deleteInnerQuery.Length > 0)
                    deleteInnerQuery.Append(" UNION ");
                deleteInnerQuery.Append("SELECT Id FROM UserEntityPermission WHERE 1 = 1 ");
                innerQuery.Append("DELETE FROM UserEntityPermission WHERE 1 = 1 ");
                FormQueryFromParameters(userId, tenantId, entityReferences, innerQuery, iEntity, entityId);
                // The same clauses go into the parent DELETE and into the matching SELECT, so each
                // parent statement removes the rows whose children the UNION selected.
                FormQueryFromParameters(userId, tenantId, entityReferences, deleteInnerQuery, iEntity, entityId);
            }

            Database database = _getDatabase;
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            // The format closes the IN parenthesis after the UNION and puts the parent deletes
            // last, so the children are removed while their parent Ids can still be found.
            dbCommand.CommandText = string.Format(CultureInfo.InvariantCulture, "{0} {1} ) {2}", deleteOtherPermissionQuery, deleteInnerQuery, innerQuery);
            dbCommand.CommandType = CommandType.Text;

            for (int i = 0; i < entityIds.Length; i++)
            {
                var entityId = entityIds[i];
                // The name built here must carry the same index suffix that
                // FormQueryFromParameters wrote for this entity.
                DbHelper.AddParameter(string.Format(CultureInfo.InvariantCulture, "@entityId{0}", i), entityId, database, dbCommand);
            }

            // These two are bound even when null or empty, while their clauses appear only for
            // non-empty values.
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);

            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Appends the AND clauses for one entity of the multi-entity DeletePermissions, using the
        /// index i as the suffix of that entity's parameter. The reference filter is looked up by
        /// entity id, so an entity with no key in entityReferences is filtered by user, tenant and
        /// entity only; a found list is written as quoted literals. Each clause ends in a space, so
        /// the next statement of the batch can follow directly.
        /// </summary>
        private static void FormQueryFromParameters(string userId, string tenantId, Dictionary<string, List<string>> entityReferences, StringBuilder deleteQuery, int i, string entityId)
        {
            if (!string.IsNullOrEmpty(userId))
                deleteQuery.Append("AND UserId=@userId ");

            if (!string.IsNullOrEmpty(tenantId))
                deleteQuery.Append("AND tenantId=@tenantId ");

            if (!string.IsNullOrEmpty(entityId))
                deleteQuery.Append(string.Format(CultureInfo.InvariantCulture, "AND EntityId=@entityId{0} ", i));

            if (!string.IsNullOrEmpty(entityId) && entityReferences != null && entityReferences.Count > 0
                && entityReferences.ContainsKey(entityId))
                deleteQuery.Append(" AND ReferenceId IN ('" + JoinSqlValues(entityReferences[entityId]) + "') ");
        }

        /// <summary>
        /// Adds the user entity permission parameters.
        /// </summary>
        /// <param name="userEntityPermission">The user entity permission.</param>
        /// <param name="database">The database.</param>
        /// <param name="dataBaseCommand">The data base command.</param>
        private static void AddUserEntityPermissionParameters(UserEntityPermission userEntityPermission, Database database, DbCommand dataBaseCommand)
        {
            // Binds every parameter of the INSERT in Create. Null or empty text and unset nullable
            // flags are sent as DBNull so the columns store NULL rather than an empty string,
            // while TenantId, CreatedBy and Status are sent as they are. For a model with an empty
            // RoleId and ViewPermission true, @RoleId gets DBNull and @ViewPermission gets true.
            if (string.IsNullOrEmpty(userEntityPermission.EntityId))
                DbHelper.AddParameter("@EntityId", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@EntityId", userEntityPermission.EntityId, database, dataBaseCommand);

            if (string.IsNullOrEmpty(userEntityPermission.ReferenceId))
                DbHelper.AddParameter("@ReferenceId", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@ReferenceId", userEntityPermission.ReferenceId, database, dataBaseCommand);

            if (string.IsNullOrEmpty(userEntityPermission.ReferenceName))
                DbHelper.AddParameter("@ReferenceName", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@ReferenceName", userEntityPermission.ReferenceName, database, dataBaseCommand);

            if (string.IsNullOrEmpty(userEntityPermission.FieldIdentifier))
                DbHelper.AddParameter("@FieldIdentifier", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@FieldIdentifier", userEntityPermission.FieldIdentifier, database, dataBaseCommand);

            if (string.IsNullOrEmpty(userEntityPermission.UserId))
                DbHelper.AddParameter("@UserId", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@UserId", userEntityPermission.UserId, database, dataBaseCommand);

            if (string.IsNullOrEmpty(userEntityPermission.RoleId))
                DbHelper.AddParameter("@RoleId", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@RoleId", userEntityPermission.RoleId, database, dataBaseCommand);

            if (!userEntityPermission.ViewPermission.HasValue)
                DbHelper.AddParameter("@ViewPermission", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@ViewPermission", userEntityPermission.ViewPermission, database, dataBaseCommand);

            if (!userEntityPermission.AddPermission.HasValue)
                DbHelper.AddParameter("@AddPermission", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@AddPermission", userEntityPermission.AddPermission, database, dataBaseCommand);

            if (!userEntityPermission.EditPermission.HasValue)
                DbHelper.AddParameter("@EditPermission", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@EditPermission", userEntityPermission.EditPermission, database, dataBaseCommand);

            if (!userEntityPermission.DeletePermission.HasValue)
                DbHelper.AddParameter("@DeletePermission", DBNull.Value, database, dataBaseCommand);
            else
                DbHelper.AddParameter("@DeletePermission", userEntityPermission.DeletePermission, database, dataBaseCommand);

            DbHelper.AddParameter("@TenantId", userEntityPermission.TenantId, database, dataBaseCommand);
            DbHelper.AddParameter("@CreatedBy", userEntityPermission.CreatedBy, database, dataBaseCommand);
            DbHelper.AddParameter("@Status", userEntityPermission.Status, database, dataBaseCommand);
        }

        ///<summary>
        /// Searches the specified user entity permission search condition.
        ///</summary>
        ///<param name="userEntityPermissionSearchCondition">The user entity permission search condition.</param>
        ///<returns>
        ///List of UserEntityPermissions
        ///</returns>
        public Dictionary<string, UserEntityPermission> Search(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition)
        {
            // Returns one page of permission rows keyed by Id. The condition must not be null,
            // because its sort fields are read here before GetFilterQuery's own null check. The
            // sort column and direction are written into the SQL text, so they are taken only when
            // the validators accept them; otherwise the order is EntityId ASC.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            string sortString = "EntityId";
            string sortExpression = "ASC";

            if (userEntityPermissionSearchCondition.SortString != null && IsValidSortColumn(userEntityPermissionSearchCondition.SortString))
            {
                sortString = userEntityPermissionSearchCondition.SortString;
            }

            if (userEntityPermissionSearchCondition.SortExpression != null && IsValidSortDirection(userEntityPermissionSearchCondition.SortExpression))
            {
                sortExpression = userEntityPermissionSearchCondition.SortExpression;
            }

            StringBuilder queryBuilder = new StringBuilder();
            // ROW_NUMBER numbers the filtered rows in sort order inside a derived table, so the
            // outer query can cut a page by RowNum. WHERE 1 = 1 lets every filter clause start
            // with AND.
            queryBuilder.Append("SELECT ROW_NUMBER() OVER (ORDER BY " + sortString + " " + sortExpression + ") AS RowNum,Id,EntityId,ReferenceId,ReferenceName,FieldIdentifier,UserId,RoleId,TenantId,ViewPermission,AddPermission,EditPermission,DeletePermission,CreatedBy,CreatedOn,UpdatedBy,UpdatedOn,[Status] FROM UserEntityPermission WHERE 1 = 1 ");
            // GetFilterQuery both returns the clauses and binds their parameters onto this
            // command, so it receives the same command that runs the query, and is called once for
            // it.
            StringBuilder queryFilter = GetFilterQuery(userEntityPermissionSearchCondition, dataBase, dataBaseCommand, sortString, sortExpression);

            StringBuilder finalQueryBuilder = new StringBuilder();

            if (queryFilter.Length > 0)
            {
                queryBuilder.Append(queryFilter);
            }

            finalQueryBuilder.Append(string.Format("SELECT * FROM ( {0} ) AS UEP", queryBuilder.ToString()));

            // Paging applies only when both bounds are positive and start does not exceed end. For
            // RecordStart 11 and RecordEnd 20 the outer query keeps RowNum 11 to 20, the second
            // page of ten; any other pair, such as 0 and 20, returns every matching row.
            if (userEntityPermissionSearchCondition.RecordStart > 0 && userEntityPermissionSearchCondition.RecordEnd > 0 &&
                userEntityPermissionSearchCondition.RecordStart <= userEntityPermissionSearchCondition.RecordEnd)
            {
                finalQueryBuilder.Append(string.Format(" WHERE RowNum>={0} AND RowNum<={1} ", userEntityPermissionSearchCondition.RecordStart, userEntityPermissionSearchCondition.RecordEnd));
            }

            // The outer ORDER BY is added only when the caller gave a sort string, even one the
            // validator rejected; without it the outer query has no ORDER BY and SQL does not
            // promise the row order.
            if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.SortString))
            {
                finalQueryBuilder.Append(" ORDER BY RowNum");
            }

            dataBaseCommand.CommandText = finalQueryBuilder.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            using (IDataReader dbDataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                // The dictionary is filled and returned inside the using block, so the reader is
                // disposed as the method returns.
                Dictionary<string, UserEntityPermission> userEntityPermissions = new Dictionary<string, UserEntityPermission>();
                while (dbDataReader.Read())
                {
                    // A row whose Id was already read is skipped, so the first row for each Id
                    // wins and the dictionary holds one model per Id.
                    if (!userEntityPermissions.ContainsKey(dbDataReader["Id"].ToString()))
                    {
                        UserEntityPermission userEntityPermission = ReadUserEntityPermissionFromReader(dbDataReader);
                        userEntityPermissions.Add(userEntityPermission.Id, userEntityPermission);
                    }

                }
                return userEntityPermissions;
            }
        }

        /// <summary>
        /// Turns each set field of the condition into an AND clause on a named parameter and binds
        /// that parameter onto the given command at the same time, so the text and its bindings
        /// stay in step. Empty text, null flags and DateTime.MinValue mean no filter, and a null
        /// condition gives an empty builder. Search and GetUserEntityPermissionCount each call it
        /// once on a fresh command and append the result after WHERE 1 = 1.
        /// </summary>
        private static StringBuilder GetFilterQuery(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition, Database database, DbCommand dataBaseCommand, string sortString, string sortExpression)
        {
            StringBuilder queryAppend = new StringBuilder();

            if (userEntityPermissionSearchCondition != null)
            {
                if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.ReferenceId))
                {
                    queryAppend.Append(" And ReferenceId = @ReferenceId");
                    DbHelper.AddParameter("@ReferenceId", userEntityPermissionSearchCondition.ReferenceId, database, dataBaseCommand);
                }

                if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.ReferenceName))
                {
                    queryAppend.Append(" AND ReferenceName = @ReferenceName");
                    DbHelper.AddParameter("@ReferenceName", userEntityPermissionSearchCondition.ReferenceName, database, dataBaseCommand);
                }

                if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.FieldIdentifier))
                {
                    queryAppend.Append(" AND FieldIdentifier = @FieldIdentifier");
                    DbHelper.AddParameter("@FieldIdentifier", userEntityPermissionSearchCondition.FieldIdentifier, database, dataBaseCommand);
                }

                if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.TenantId))
                {
                    queryAppend.Append(" AND TenantId = @TenantId");
                    DbHelper.AddParameter("@TenantId", userEntityPermissionSearchCondition.TenantId, database, dataBaseCommand);
                }

                if (userEntityPermissionSearchCondition.ViewPermission != null)
                {
                    queryAppend.Append(" AND ViewPermission = @ViewPermission");
                    // The nullable flag is unwrapped through Convert.ToBoolean, so the parameter
                    // carries a plain bool.
                    DbHelper.AddParameter("@ViewPermission", Convert.ToBoolean(userEntityPermissionSearchCondition.ViewPermission, CultureInfo.InvariantCulture), database, dataBaseCommand);
                }

                if (userEntityPermissionSearchCondition.AddPermission != null)
                {
                    queryAppend.Append(" AND AddPermission = @AddPermission");
                    DbHelper.AddParameter("@AddPermission", Convert.ToBoolean(userEntityPermissionSearchCondition.AddPermission, CultureInfo.InvariantCulture), database, dataBaseCommand);
                }

                if (userEntityPermissionSearchCondition.EditPermission != null)
                {
                    queryAppend.Append(" AND EditPermission = @EditPermission");
                    DbHelper.AddParameter("@EditPermission", Convert.ToBoolean(userEntityPermissionSearchCondition.EditPermission, CultureInfo.InvariantCulture), database, dataBaseCommand);
                }

                if (userEntityPermissionSearchCondition.DeletePermission != null)
                {
                    queryAppend.Append(" AND DeletePermission = @DeletePermission");
                    DbHelper.AddParameter("@DeletePermission", Convert.ToBoolean(userEntityPermissionSearchCondition.DeletePermission, CultureInfo.InvariantCulture), database, dataBaseCommand);
                }

                if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.CreatedBy))
                {
                    queryAppend.Append(" AND CreatedBy = @CreatedBy");
                    DbHelper.AddParameter("@CreatedBy", userEntityPermissionSearchCondition.CreatedBy, database, dataBaseCommand);
                }

                // DateTime.MinValue stands for no filter; any other date must equal CreatedOn
                // exactly, time of day included.
                if (userEntityPermissionSearchCondition.CreatedOn != DateTime.MinValue)
                {
                    queryAppend.Append(" AND CreatedOn = @CreatedOn");
                    DbHelper.AddParameter("@CreatedOn", userEntityPermissionSearchCondition.CreatedOn, database, dataBaseCommand);
                }

                if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.UpdatedBy))
                {
                    queryAppend.Append(" AND UpdatedBy = @UpdatedBy");
                    DbHelper.AddParameter("@UpdatedBy", userEntityPermissionSearchCondition.UpdatedBy, database, dataBaseCommand);
                }

                if (userEntityPermissionSearchCondition.UpdatedOn != null &&
                    userEntityPermissionSearchCondition.UpdatedOn != DateTime.MinValue)
                {
                    queryAppend.Append(" AND UpdatedOn = @UpdatedOn");
                    DbHelper.AddParameter("@UpdatedOn", userEntityPermissionSearchCondition.UpdatedOn, database, dataBaseCommand);
                }

                // Status filters only when true; a false Status adds no clause, so active and
                // inactive rows both match.
                if (userEntityPermissionSearchCondition.Status)
                {
                    queryAppend.Append(" AND [Status] = @Status");
                    DbHelper.AddParameter("@Status", userEntityPermissionSearchCondition.Status, database, dataBaseCommand);
                }

                if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.EntityId))
                {
                    queryAppend.Append(" AND EntityId = @EntityId");
                    DbHelper.AddParameter("@EntityId", userEntityPermissionSearchCondition.EntityId, database, dataBaseCommand);
                }

                if (!string.IsNullOrEmpty(userEntityPermissionSearchCondition.UserId))
                {
                    queryAppend.Append(" AND UserId = @UserId");
                    DbHelper.AddParameter("@UserId", userEntityPermissionSearchCondition.UserId, database, dataBaseCommand);
                }

                if (userEntityPermissionSearchCondition.RoleIds != null && userEntityPermissionSearchCondition.RoleIds.Count > 0)
                {
                    // Role ids are written as quoted literals, and rows with no RoleId also match:
                    // roles r1 and r2 give AND (RoleId IN ('r1','r2') OR RoleId is NULL).
                    queryAppend.Append(" AND (RoleId IN ('" + JoinSqlValues(userEntityPermissionSearchCondition.RoleIds) + "') OR RoleId is NULL)");
                }

            }

            return queryAppend;
        }

        ///<summary>
        /// Gets the user entity permission count.
        ///</summary>
        ///<param name="userEntityPermissionSearchCondition">The user entity permission search condition.</param>
        ///<returns>User entity permission count</returns>
        public int GetUserEntityPermissionCount(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition)
        {
            // Counts the rows Search would match before paging, using the same GetFilterQuery
            // clauses so the total and the pages agree on the filter. The sort column and
            // direction are checked as in Search but take no part in the COUNT text, which has no
            // ORDER BY. A null condition fails here on its sort fields.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            string sortString = "EntityId";
            string sortExpression = "ASC";

            if (userEntityPermissionSearchCondition.SortString != null && IsValidSortColumn(userEntityPermissionSearchCondition.SortString))
            {
                sortString = userEntityPermissionSearchCondition.SortString;
            }

            if (userEntityPermissionSearchCondition.SortExpression != null && IsValidSortDirection(userEntityPermissionSearchCondition.SortExpression))
            {
                sortExpression = userEntityPermissionSearchCondition.SortExpression;
            }

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT COUNT(*) FROM UserEntityPermission WHERE 1 = 1 ");
            StringBuilder queryFilter = GetFilterQuery(userEntityPermissionSearchCondition, dataBase, dataBaseCommand, sortString, sortExpression);

            if (queryFilter.Length > 0)
            {
                queryBuilder.Append(queryFilter);
            }

            dataBaseCommand.CommandText = queryBuilder.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            // ExecuteScalar returns the single COUNT value, which Convert.ToInt32 turns into the
            // result.
            return Convert.ToInt32(dataBase.ExecuteScalar(dataBaseCommand));
        }

        ///<summary>
        /// Updates the specified user entity permission.
        ///</summary>
        ///<param name="userEntityPermission">The user entity permission.</param>
        public void Update(UserEntityPermission userEntityPermission)
        {
            // Overwrites every editable column of the row with the given Id, stamps UpdatedOn with
            // the server clock and leaves CreatedBy and CreatedOn as they were. Unlike the INSERT
            // helper, EntityId is bound as given, while empty reference, field, user, role and
            // updater text and unset flags become NULL. An Id that matches no row changes nothing
            // and raises no error.
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE UserEntityPermission SET EntityId=@EntityId,ReferenceId=@ReferenceId,ReferenceName=@ReferenceName,FieldIdentifier=@FieldIdentifier,UserId=@UserId,RoleId=@RoleId,TenantId=@TenantId,ViewPermission=@ViewPermission,AddPermission=@AddPermission,EditPermission=@EditPermission,DeletePermission=@DeletePermission,UpdatedBy=@UpdatedBy,UpdatedOn=GETDATE(),[Status]=@Status");
            sb.Append(" WHERE Id = @Id");

            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();
            dataBaseCommand.CommandText = sb.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@Id", userEntityPermission.Id, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@EntityId", userEntityPermission.EntityId, dataBase, dataBaseCommand);

            if (!String.IsNullOrEmpty(userEntityPermission.ReferenceId))
                DbHelper.AddParameter("@ReferenceId", userEntityPermission.ReferenceId, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@ReferenceId", DBNull.Value, dataBase, dataBaseCommand);

            if (!String.IsNullOrEmpty(userEntityPermission.ReferenceName))
                DbHelper.AddParameter("@ReferenceName", userEntityPermission.ReferenceName, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@ReferenceName", DBNull.Value, dataBase, dataBaseCommand);

            if (!String.IsNullOrEmpty(userEntityPermission.FieldIdentifier))
                DbHelper.AddParameter("@FieldIdentifier", userEntityPermission.FieldIdentifier, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@FieldIdentifier", DBNull.Value, dataBase, dataBaseCommand);

            if (!String.IsNullOrEmpty(userEntityPermission.UserId))
                DbHelper.AddParameter("@UserId", userEntityPermission.UserId, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@UserId", DBNull.Value, dataBase, dataBaseCommand);

            if (!String.IsNullOrEmpty(userEntityPermission.RoleId))
                DbHelper.AddParameter("@RoleId", userEntityPermission.RoleId, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@RoleId", DBNull.Value, dataBase, dataBaseCommand);

            DbHelper.AddParameter("@TenantId", userEntityPermission.TenantId, dataBase, dataBaseCommand);

            if (userEntityPermission.ViewPermission != null)
                DbHelper.AddParameter("@ViewPermission", userEntityPermission.ViewPermission, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@ViewPermission", DBNull.Value, dataBase, dataBaseCommand);

            if (userEntityPermission.AddPermission != null)
                DbHelper.AddParameter("@AddPermission", userEntityPermission.AddPermission, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@AddPermission", DBNull.Value, dataBase, dataBaseCommand);

            if (userEntityPermission.EditPermission != null)
                DbHelper.AddParameter("@EditPermission", userEntityPermission.EditPermission, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@EditPermission", DBNull.Value, dataBase, dataBaseCommand);

            if (userEntityPermission.DeletePermission != null)
                DbHelper.AddParameter("@DeletePermission", userEntityPermission.DeletePermission, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@DeletePermission", DBNull.Value, dataBase, dataBaseCommand);

            if (!String.IsNullOrEmpty(userEntityPermission.UpdatedBy))
                DbHelper.AddParameter("@UpdatedBy", userEntityPermission.UpdatedBy, dataBase, dataBaseCommand);
            else
                DbHelper.AddParameter("@UpdatedBy", DBNull.Value, dataBase, dataBaseCommand);

            DbHelper.AddParameter("@Status", userEntityPermission.Status, dataBase, dataBaseCommand);

            dataBase.ExecuteNonQuery(dataBaseCommand);
        }

        ///<summary>
        /// Gets the reference id by entity.
        ///</summary>
        ///<param name="userId">The user id.</param>
        ///<param name="roleIds">Role Ids</param>
        ///<param name="entityId">The entity id.</param>
        ///<param name="operation">entity operation.</param>
        ///<returns>
        /// List of reference ids
        ///</returns>
        public string[] GetReferenceIdByEntity(string userId, string[] roleIds, string entityId, EntityOperation operation)
        {
            // Lists the distinct reference ids on one entity from active rows that have neither
            // user nor role, or that belong to userId or to one of roleIds, where the flag for the
            // operation is set. For userId u1, roles r1 and r2 and View, the condition reads
            // Status=@status AND ((UserId IS NULL AND RoleId IS NULL) OR UserId=@userId OR RoleId
            // IN ('r1','r2')) AND ViewPermission=1. Rows with an empty or NULL ReferenceId are
            // left out of the result.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            List<string> referenceIds = new List<string>();

            StringBuilder query = new StringBuilder();
            query.Append(@"SELECT DISTINCT ReferenceId FROM UserEntityPermission WHERE EntityId=@entityId AND Status=@status AND ((UserId IS NULL AND RoleId IS NULL)");

            if (!String.IsNullOrEmpty(userId))
                query.Append(" OR UserId=@userId");

            if (roleIds != null && roleIds.Length > 0)
                query.Append(" OR RoleId IN ('" + JoinSqlValues(roleIds) + "')");

            // This parenthesis closes the OR group, so the flag test that follows applies to every
            // alternative and not only to the last one.
            query.Append(")");

            // An operation other than these four adds no flag test, so every matching active row
            // counts.
            switch (operation)
            {
                case EntityOperation.Add:
                    query.Append(" AND AddPermission=1");
                    break;
                case EntityOperation.View:
                    query.Append(" AND ViewPermission=1");
                    break;
                case EntityOperation.Edit:
                    query.Append(" AND EditPermission=1");
                    break;
                case EntityOperation.Delete:
                    query.Append(" AND DeletePermission=1");
                    break;
            }

            dataBaseCommand.CommandText = query.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            // @userId is bound even when null or empty, though its clause appears only when userId
            // has a value.
            DbHelper.AddParameter("@userId", userId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@entityId", entityId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@status", true, dataBase, dataBaseCommand);

            using (IDataReader dataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                while (dataReader.Read())
                {
                    if (!string.IsNullOrEmpty(dataReader["ReferenceId"].ToString()))
                    {
                        if (referenceIds.Contains(dataReader["ReferenceId"].ToString()) == false)
                        {
                            referenceIds.Add(dataReader["ReferenceId"].ToString());
                        }
                    }
                }
            }
            return referenceIds.ToArray();
        }

        ///<summary>
        /// Gets the reference id by entities.
        ///</summary>
        ///<param name="userId">The user id.</param>
        ///<param name="roleIds">Role Ids</param>
        ///<param name="entityIds">The entity id.</param>
        ///<param name="operation">entity operation.</param>
        ///<returns>
        /// List of reference ids
        ///</returns>
        public Dictionary<string, string[]> GetReferenceIdByEntities(string userId, string[] roleIds, string[] entityIds, EntityOperation operation)
        {
            // Runs the match of GetReferenceIdByEntity for many entities in one query and groups
            // the reference ids by entity. Entity ids go into the IN list as quoted literals, and
            // an entity with no matching row has no key in the result. Unlike the single-entity
            // version, a NULL ReferenceId is kept, as an empty string. For rows (r1,e1), (r2,e1)
            // and (r3,e2), the result is {e1: [r1, r2], e2: [r3]}.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            Dictionary<string, string[]> referenceIdsByEntityId = new Dictionary<string, string[]>();

            Dictionary<string, List<string>> dataByEntityId = new Dictionary<string, List<string>>();

            StringBuilder query = new StringBuilder();
            query.Append(@"SELECT DISTINCT ReferenceId, EntityId FROM UserEntityPermission WHERE EntityId IN ('" + JoinSqlValues(entityIds) + "') AND ((UserId IS NULL AND RoleId IS NULL)");

            if (!String.IsNullOrEmpty(userId))
                query.Append(" OR UserId=@userId");

            if (roleIds != null && roleIds.Length > 0)
                query.Append(" OR RoleId IN ('" + JoinSqlValues(roleIds) + "')");

            query.Append(")");

            switch (operation)
            {
                case EntityOperation.Add:
                    query.Append(" AND AddPermission=1");
                    break;
                case EntityOperation.View:
                    query.Append(" AND ViewPermission=1");
                    break;
                case EntityOperation.Edit:
                    query.Append(" AND EditPermission=1");
                    break;
                case EntityOperation.Delete:
                    query.Append(" AND DeletePermission=1");
                    break;
            }

            query.Append(" AND Status=@status");
            // Ordering by EntityId groups the rows per entity in the reader; the grouping below
            // goes through a dictionary and so does not depend on that order.
            query.Append(" ORDER BY EntityId ASC");

            dataBaseCommand.CommandText = query.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userId", userId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@status", true, dataBase, dataBaseCommand);

            using (IDataReader dataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                while (dataReader.Read())
                {
                    string entityIdValue = dataReader["EntityId"].ToString();

                    if (!dataByEntityId.ContainsKey(entityIdValue))
                    {
                        dataByEntityId.Add(entityIdValue, new List<string>());
                    }

                    if (!dataByEntityId[entityIdValue].Contains(dataReader["ReferenceId"].ToString()))
                    {
                        dataByEntityId[entityIdValue].Add(dataReader["ReferenceId"].ToString());
                    }
                }
            }

            // Each list is copied into an array for the return type; within an entity the ids keep
            // the order the reader gave them.
            foreach (KeyValuePair<string, List<string>> item in dataByEntityId)
            {
                referenceIdsByEntityId.Add(item.Key, item.Value.ToArray());
            }

            return referenceIdsByEntityId;
        }

        ///<summary>
        /// Gets the reference id by entity.
        ///</summary>
        ///<param name="userId">The user id.</param>
        ///<param name="roleIds">Role Ids</param>
        ///<param name="entityId">The entity id.</param>
        ///<param name="operation">entity operations.</param>
        ///<returns>
        /// List of reference ids
        ///</returns>
        public Dictionary<string, string[]> GetReferenceIdByOperations(string userId, string[] roleIds, string entityId, EntityOperation[] operation)
        {
            // Answers several operations for one entity in one query and returns reference ids per
            // operation, keyed by the flag column names AddPermission, ViewPermission,
            // EditPermission and DeletePermission. Rows match by the same user, role or neither
            // test as GetReferenceIdByEntity, among active rows only, and NULL reference ids are
            // kept as empty strings.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            Dictionary<string, List<string>> permissions = new Dictionary<string, List<string>>();

            Dictionary<string, string[]> referenceIds = new Dictionary<string, string[]>();

            // One empty bucket is created per requested operation before the query, so every
            // requested operation is a key in the result even with no rows, and an operation
            // listed twice still gets one bucket.
            foreach (EntityOperation item in operation)
            {
                switch (item)
                {
                    case EntityOperation.Add:
                        if (!permissions.ContainsKey("AddPermission"))
                        {
                            permissions.Add("AddPermission", new List<string>());
                        }
                        break;
                    case EntityOperation.View:
                        if (!permissions.ContainsKey("ViewPermission"))
                        {
                            permissions.Add("ViewPermission", new List<string>());
                        }
                        break;
                    case EntityOperation.Edit:
                        if (!permissions.ContainsKey("EditPermission"))
                        {
                            permissions.Add("EditPermission", new List<string>());
                        }
                        break;
                    case EntityOperation.Delete:
                        if (!permissions.ContainsKey("DeletePermission"))
                        {
                            permissions.Add("DeletePermission", new List<string>());
                        }
                        break;
                    default:
                        break;
                }
            }

            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM UserEntityPermission WHERE EntityId=@entityId AND ((UserId IS NULL AND RoleId IS NULL)");

            if (!String.IsNullOrEmpty(userId))
                query.Append(" OR UserId=@userId");

            if (roleIds != null && roleIds.Length > 0)
                query.Append(" OR RoleId IN ('" + JoinSqlValues(roleIds) + "')");

            query.Append(")");

            StringBuilder roleQuery = new StringBuilder();

            // The requested flags are joined with OR, so a row is read when it grants any one of
            // them, and the read loop then sorts it into buckets. View and Edit give AND (
            // ViewPermission=1 OR EditPermission=1 ). With no known operation the group stays
            // empty and no flag test is added, so all matching active rows are read but no bucket
            // receives them.
            foreach (EntityOperation item in operation)
            {
                switch (item)
                {
                    case EntityOperation.Add:
                        if (roleQuery.Length > 0)
                        {
                            roleQuery.Append(" OR");
                        }
                        roleQuery.Append(" AddPermission=1");
                        break;
                    case EntityOperation.View:
                        if (roleQuery.Length > 0)
                        {
                            roleQuery.Append(" OR");
                        }
                        roleQuery.Append(" ViewPermission=1");
                        break;
                    case EntityOperation.Edit:
                        if (roleQuery.ToString().Length > 0)
                        {
                            roleQuery.Append(" OR");
                        }
                        roleQuery.Append(" EditPermission=1");
                        break;
                    case EntityOperation.Delete:
                        if (roleQuery.ToString().Length > 0)
                        {
                            roleQuery.Append(" OR");
                        }
                        roleQuery.Append(" DeletePermission=1");
                        break;
                    default:
                        break;
                }
            }

            if (roleQuery.Length > 0)
            {
                query.Append(" AND ( " + roleQuery.ToString() + " )");
            }

            query.Append(" AND Status=@status");
            // Ordering by ReferenceId makes each bucket list its ids in ascending order, since ids
            // are appended as rows arrive.
            query.Append(" ORDER BY ReferenceId ASC");

            dataBaseCommand.CommandText = query.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userId", userId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@entityId", entityId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@status", true, dataBase, dataBaseCommand);

            using (IDataReader dataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                while (dataReader.Read())
                {
                    // A row is added to every requested bucket whose flag it sets. For example, a
                    // row with ViewPermission=1 and EditPermission=1, read for View and Edit,
                    // lands in both buckets. A null flag column counts as not granted.
                    foreach (EntityOperation item in operation)
                    {
                        switch (item)
                        {
                            case EntityOperation.Add:
                                // The bucket is indexed directly because the first loop created
                                // one for every operation this inner loop can meet.
                                if (IsFlagSet(dataReader["AddPermission"]) && permissions["AddPermission"].Contains(dataReader["ReferenceId"].ToString()) == false)
                                {
                                    permissions["AddPermission"].Add(dataReader["ReferenceId"].ToString());
                                }
                                break;
                            case EntityOperation.View:
                                if (IsFlagSet(dataReader["ViewPermission"]) && permissions["ViewPermission"].Contains(dataReader["ReferenceId"].ToString()) == false)
                                {
                                    permissions["ViewPermission"].Add(dataReader["ReferenceId"].ToString());
                                }
                                break;
                            case EntityOperation.Edit:
                                if (IsFlagSet(dataReader["EditPermission"]) && permissions["EditPermission"].Contains(dataReader["ReferenceId"].ToString()) == false)
                                {
                                    permissions["EditPermission"].Add(dataReader["ReferenceId"].ToString());
                                }
                                break;
                            case EntityOperation.Delete:
                                if (IsFlagSet(dataReader["DeletePermission"]) && permissions["DeletePermission"].Contains(dataReader["ReferenceId"].ToString()) == false)
                                {
                                    permissions["DeletePermission"].Add(dataReader["ReferenceId"].ToString());
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

                foreach (KeyValuePair<string, List<string>> item in permissions)
                {
                    // Every bucket becomes an array, an empty one for an operation no row granted.
                    referenceIds.Add(item.Key, item.Value.ToArray());
                }
                return referenceIds;
            }
        }        

        ///<summary>
        /// Gets the reference id by field.
        ///</summary>
        ///<param name="userId">The user id.</param>
        ///<param name="fieldId">The field id.</param>
        ///<param name="operation">entity operation.</param>
        ///<returns>
        /// List of reference ids
        ///</returns>
        public string[] GetReferenceIdByField(string userId, string fieldId, EntityOperation operation)
        {
            // Lists distinct reference ids of active rows for one field identifier that belong
            // directly to userId; unlike the entity lookups, rows for roles or with no user do not
            // match. Empty or NULL reference ids are left out, and an operation outside the four
            // known ones adds no flag test.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            List<string> referenceIds = null;

            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM UserEntityPermission WHERE UserId=@userId AND FieldIdentifier=@fieldId AND Status=@status");

            switch (operation)
            {
                case EntityOperation.Add:
                    query.Append(" AND AddPermission=1");
                    break;
                case EntityOperation.View:
                    query.Append(" AND ViewPermission=1");
                    break;
                case EntityOperation.Edit:
                    query.Append(" AND EditPermission=1");
                    break;
                case EntityOperation.Delete:
                    query.Append(" AND DeletePermission=1");
                    break;
            }

            dataBaseCommand.CommandText = query.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userId", userId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@fieldId", fieldId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@status", true, dataBase, dataBaseCommand);

            using (IDataReader dataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                referenceIds = new List<string>();
                while (dataReader.Read())
                {
                    if (!string.IsNullOrEmpty(dataReader["ReferenceId"].ToString()))
                    {
                        if (referenceIds.Contains(dataReader["ReferenceId"].ToString()) == false)
                        {
                            referenceIds.Add(dataReader["ReferenceId"].ToString());
                        }
                    }
                }
            }
            return referenceIds.ToArray();
        }

        ///<summary>
        /// Gets the reference id by fields.
        ///</summary>
        ///<param name="userId">The user id.</param>
        ///<param name="fieldIds">The field ids.</param>
        ///<param name="operation">entity operation.</param>
        ///<returns>
        /// List of reference ids
        ///</returns>
        public Dictionary<string, string[]> GetReferenceIdByFields(string userId, string[] fieldIds, EntityOperation operation)
        {
            // Runs the lookup of GetReferenceIdByField for several field identifiers at once and
            // groups the reference ids by field. Field ids go into the IN list as quoted literals;
            // a field with no matching row has no key, and a NULL ReferenceId is kept as an empty
            // string. The space after @status keeps it apart from the ORDER BY that follows.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            Dictionary<string, List<string>> dataByFieldId = new Dictionary<string, List<string>>();

            StringBuilder query = new StringBuilder();

            query.Append(@"SELECT * FROM UserEntityPermission WHERE UserId=@userId AND FieldIdentifier IN ('" + JoinSqlValues(fieldIds) + "')");

            switch (operation)
            {
                case EntityOperation.Add:
                    query.Append(" AND AddPermission=1");
                    break;
                case EntityOperation.View:
                    query.Append(" AND ViewPermission=1");
                    break;
                case EntityOperation.Edit:
                    query.Append(" AND EditPermission=1");
                    break;
                case EntityOperation.Delete:
                    query.Append(" AND DeletePermission=1");
                    break;
            }

            query.Append(" AND Status=@status ");
            query.Append("ORDER BY FieldIdentifier ASC");

            dataBaseCommand.CommandText = query.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userId", userId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@status", true, dataBase, dataBaseCommand);

            using (IDataReader dataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                string FieldIdentifierValue = string.Empty;
                while (dataReader.Read())
                {
                    FieldIdentifierValue = dataReader["FieldIdentifier"].ToString();

                    if (!dataByFieldId.ContainsKey(FieldIdentifierValue))
                    {
                        dataByFieldId.Add(FieldIdentifierValue, new List<string>());
                    }

                    if (!dataByFieldId[FieldIdentifierValue].Contains(dataReader["ReferenceId"].ToString()))
                    {
                        dataByFieldId[FieldIdentifierValue].Add(dataReader["ReferenceId"].ToString());
                    }
                }
            }
            // ToDictionary copies each list into an array, giving {fieldId: referenceIds} with
            // each id at most once per field.
            return dataByFieldId.ToDictionary(x => x.Key, x => x.Value.ToArray());
        }       

        ///<summary>
        /// Gets the reference id by privilege.
        ///</summary>
        ///<param name="userId">The user id.</param>
        ///<param name="roleIds">Role Ids</param>
        ///<param name="entityId">The entity id.</param>
        ///<param name="privilege">privilege.</param>
        ///<returns>
        /// List of reference ids
        ///</returns>
        public string[] GetReferenceIdByPrivilege(string userId, string[] roleIds, string entityId, string privilege)
        {
            // Finds reference ids whose permission row carries the given extra privilege in
            // UserEntityOtherPermission, joined on the parent Id. Only active parents that have
            // neither user nor role, or belong to userId or to one of roleIds, match, since the
            // status test is on uep. An empty entityId drops the entity test, so matches from any
            // entity are returned; GetReferenceIdByPrivileges instead reads an empty entityId as
            // EntityId IS NULL. Empty or NULL reference ids are left out.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            List<string> referenceIds = new List<string>();

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append(@"SELECT uep.*, ueop.* FROM UserEntityPermission AS uep INNER JOIN UserEntityOtherPermission AS ueop ON uep.Id = ueop.UserEntityPermissionId");
            queryBuilder.Append(" WHERE ((UserId IS NULL AND RoleId IS NULL)");

            if (!string.IsNullOrEmpty(userId))
                queryBuilder.Append(" OR UserId = @userId");

            if (roleIds != null && roleIds.Length > 0)
                queryBuilder.Append(" OR RoleId IN ('" + JoinSqlValues(roleIds) + "')");

            queryBuilder.Append(" )");

            if (!string.IsNullOrEmpty(entityId))
                queryBuilder.Append(" AND EntityId = @entityId");

            queryBuilder.Append(" AND Privilege=@privilege");
            queryBuilder.Append(" AND uep.[Status]=@status");

            dataBaseCommand.CommandText = queryBuilder.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            // Parameters are bound only when their clauses were written, under the same tests.
            if (!string.IsNullOrEmpty(userId))
                DbHelper.AddParameter("@userId", userId, dataBase, dataBaseCommand);

            if (!string.IsNullOrEmpty(entityId))
                DbHelper.AddParameter("@entityId", entityId, dataBase, dataBaseCommand);

            DbHelper.AddParameter("@privilege", privilege, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@status", true, dataBase, dataBaseCommand);

            using (IDataReader dataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                while (dataReader.Read())
                {
                    if (!string.IsNullOrEmpty(dataReader["ReferenceId"].ToString()))
                    {
                        if (referenceIds.Contains(dataReader["ReferenceId"].ToString()) == false)
                        {
                            referenceIds.Add(dataReader["ReferenceId"].ToString());
                        }
                    }
                }
            }
            return referenceIds.ToArray();
        }

        ///<summary>
        /// Gets the reference id by privilege.
        ///</summary>
        ///<param name="userId">The user id.</param>
        ///<param name="roleIds">Role Ids</param>
        ///<param name="entityId">The entity id.</param>
        ///<param name="privileges">privilege collection.</param>
        ///<returns>
        /// List of reference ids
        ///</returns>
        public Dictionary<string, string[]> GetReferenceIdByPrivileges(string userId, string[] roleIds, string entityId, string[] privileges)
        {
            // Returns reference ids grouped by privilege for several privileges at once. One
            // bucket is created per distinct requested privilege before the query, so each
            // requested privilege is a key in the result, with an empty array when no row grants
            // it, and the read loop can index its bucket directly. A privilege listed twice gets
            // one bucket.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            Dictionary<string, List<string>> dataByPrivilege = new Dictionary<string, List<string>>();

            Dictionary<string, string[]> referenceIdsByPrivilege = new Dictionary<string, string[]>();

            foreach (string item in privileges)
            {
                if (!dataByPrivilege.ContainsKey(item))
                {
                    dataByPrivilege.Add(item, new List<string>());
                }
            }

            StringBuilder queryBuilder = new StringBuilder();

            queryBuilder.Append(@"SELECT uep.*, ueop.* FROM UserEntityPermission AS uep INNER JOIN UserEntityOtherPermission AS ueop ON uep.Id = ueop.UserEntityPermissionId");
            queryBuilder.Append(" WHERE ((UserId IS NULL AND RoleId IS NULL)");

            if (!string.IsNullOrEmpty(userId))
                queryBuilder.Append(" OR UserId=@userId");

            if (roleIds != null && roleIds.Length > 0)
                queryBuilder.Append(" OR RoleId IN ('" + JoinSqlValues(roleIds) + "')");

            queryBuilder.Append(" )");

            // Without an entity id only rows whose EntityId is NULL match, unlike the
            // single-privilege version, which then drops the entity test.
            if (!string.IsNullOrEmpty(entityId))
                queryBuilder.Append(" AND EntityId=@entityId");
            else
                queryBuilder.Append(" AND EntityId IS NULL");

            // Privileges go into the IN list as quoted literals; Export and Print give AND
            // Privilege IN ('Export','Print').
            queryBuilder.Append(" AND Privilege IN ('" + JoinSqlValues(privileges) + "') AND uep.[Status]=@status");

            dataBaseCommand.CommandText = queryBuilder.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            if (!String.IsNullOrEmpty(userId))
                DbHelper.AddParameter("@userId", userId, dataBase, dataBaseCommand);

            if (!String.IsNullOrEmpty(entityId))
                DbHelper.AddParameter("@entityId", entityId, dataBase, dataBaseCommand);

            DbHelper.AddParameter("@status", true, dataBase, dataBaseCommand);

            using (IDataReader dataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                string privilegeValue = string.Empty;
                while (dataReader.Read())
                {
                    privilegeValue = dataReader["Privilege"].ToString();

                    // A NULL ReferenceId is kept as an empty string, and each id appears at most
                    // once per privilege.
                    if (!dataByPrivilege[privilegeValue].Contains(dataReader["ReferenceId"].ToString()))
                    {
                        dataByPrivilege[privilegeValue].Add(dataReader["ReferenceId"].ToString());
                    }
                }
            }

            foreach (KeyValuePair<string, List<string>> item in dataByPrivilege)
            {
                referenceIdsByPrivilege.Add(item.Key, item.Value.ToArray());
            }

            return referenceIdsByPrivilege;
        }

        ///<summary>
        /// Gets the user entity other privileges.
        ///</summary>
        ///<param name="userEntityPermissionIds">user entity permission ids.</param>
        ///<returns>
        ///List of UserEntityOtherPrivilege
        ///</returns>
        public Dictionary<string, UserEntityOtherPrivilege[]> GetUserEntityOtherPrivileges(string[] userEntityPermissionIds)
        {
            // Loads the active extra-privilege rows for a set of parent permission ids and groups
            // them by parent id. The ids go into the IN list as quoted literals, and a parent with
            // no active row has no key. Every row becomes its own UserEntityOtherPrivilege, with
            // UpdatedBy and UpdatedOn set only when the row holds them.
            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();

            Dictionary<string, List<UserEntityOtherPrivilege>> dataByUserEntityPermissionId = new Dictionary<string, List<UserEntityOtherPrivilege>>();
            Dictionary<string, UserEntityOtherPrivilege[]> userEntityOtherPrivileges = new Dictionary<string, UserEntityOtherPrivilege[]>();

            StringBuilder query = new StringBuilder();

            query.Append(@"SELECT * FROM UserEntityOtherPermission WHERE UserEntityPermissionId IN ('" + JoinSqlValues(userEntityPermissionIds) + "') AND Status=@status");

            dataBaseCommand.CommandText = query.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@status", true, dataBase, dataBaseCommand);

            using (IDataReader dataReader = dataBase.ExecuteReader(dataBaseCommand))
            {
                while (dataReader.Read())
                {
                    UserEntityOtherPrivilege userEntityOtherPrivilege = new UserEntityOtherPrivilege();
                    userEntityOtherPrivilege.OtherPermissionId = dataReader["OtherPermissionId"].ToString();
                    userEntityOtherPrivilege.UserEntityPermissionId = dataReader["UserEntityPermissionId"].ToString();
                    userEntityOtherPrivilege.Privilege = dataReader["Privilege"].ToString();
                    userEntityOtherPrivilege.CreatedBy = dataReader["CreatedBy"].ToString();
                    userEntityOtherPrivilege.CreatedOn = Convert.ToDateTime(dataReader["CreatedOn"]);

                    if (!string.IsNullOrEmpty(dataReader["UpdatedBy"].ToString()))
                    {
                        userEntityOtherPrivilege.UpdatedBy = dataReader["UpdatedBy"].ToString();
                    }

                    // UpdatedOn is tested for DBNull first because Convert.ToDateTime cannot
                    // convert it; an empty UpdatedBy is simply left unset.
                    if (!(dataReader["UpdatedOn"] is DBNull) && !string.IsNullOrEmpty(dataReader["UpdatedOn"].ToString()))
                    {
                        userEntityOtherPrivilege.UpdatedOn = Convert.ToDateTime(dataReader["UpdatedOn"]);
                    }

                    // Rows are grouped by parent id and keep the reader's order within each group,
                    // which the query does not fix.
                    if (!dataByUserEntityPermissionId.ContainsKey(userEntityOtherPrivilege.UserEntityPermissionId))
                    {
                        dataByUserEntityPermissionId.Add(userEntityOtherPrivilege.UserEntityPermissionId, new List<UserEntityOtherPrivilege>());
                    }

                    dataByUserEntityPermissionId[userEntityOtherPrivilege.UserEntityPermissionId].Add(userEntityOtherPrivilege);
                }
            }

            foreach (KeyValuePair<string, List<UserEntityOtherPrivilege>> ite in dataByUserEntityPermissionId)
            {
                userEntityOtherPrivileges.Add(ite.Key, ite.Value.ToArray());
            }
            return userEntityOtherPrivileges;
        }

        ///<summary>
        /// Deletes the user entity other privilege.
        ///</summary>
        ///<param name="userEntityPermissionId">user entity permission id.</param>
        public void DeleteUserEntityOtherPrivilege(string userEntityPermissionId)
        {
            // Removes every extra-privilege row of one parent, active or not; the parent
            // permission row itself stays.
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM UserEntityOtherPermission WHERE UserEntityPermissionId = @userEntityPermissionId");

            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();
            dataBaseCommand.CommandText = sb.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userEntityPermissionId", userEntityPermissionId, dataBase, dataBaseCommand);

            dataBase.ExecuteNonQuery(dataBaseCommand);
        }

        ///<summary>
        /// Inserts the user entity other privileges.
        ///</summary>
        ///<param name="userEntityPermissionId">user entity permission id.</param>
        ///<param name="privileges">privilege.</param>
        public void InsertUserEntityOtherPrivileges(string userEntityPermissionId, string[] privileges)
        {
            // Writes one row per privilege in a single multi-row INSERT. The parent id and each
            // privilege are written as quoted literals after EscapeSqlValue, while CreatedBy comes
            // from the current UserIdentity and Status is always true. For parent p1 with
            // privileges Export and Print the values read ('p1','Export',
            // @CreatedBy,GETDATE(),@Status), ('p1','Print', @CreatedBy,GETDATE(),@Status);
            // followed by the semicolon. Existing rows of the parent are not removed.
            StringBuilder query = new StringBuilder();
            StringBuilder insertValues = new StringBuilder();
            query.Append("INSERT INTO UserEntityOtherPermission(UserEntityPermissionId,Privilege,CreatedBy,CreatedOn,Status) VALUES");

            foreach (var item in privileges)
            {
                // A comma goes before every tuple except the first.
                if (insertValues.Length > 0)
                    insertValues.Append(", ");

                insertValues.Append(" ('" + EscapeSqlValue(userEntityPermissionId) + "','" + EscapeSqlValue(item) + "', @CreatedBy,GETDATE(),@Status)");
            }
            insertValues.Append(";");
            query.Append(insertValues);

            Database dataBase = _getDatabase;
            DbCommand dataBaseCommand = dataBase.DbProviderFactory.CreateCommand();
            dataBaseCommand.CommandText = query.ToString();
            dataBaseCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@CreatedBy", UserIdentity.UserId, dataBase, dataBaseCommand);
            DbHelper.AddParameter("@Status", true, dataBase, dataBaseCommand);

            dataBase.ExecuteNonQuery(dataBaseCommand);
        }

        /// <summary>
        /// Collects, per reference id, the privilege names a user holds directly on one entity in
        /// one tenant, from active rows only. The LEFT JOIN returns one row per extra privilege, or
        /// one row with a NULL Privilege when the parent has none, and the flag names are built
        /// from every joined row. Each set flag adds an EntityPrivilegePrefix constant followed by
        /// the entity id, and an extra privilege is added as its raw text. A NULL ReferenceId is
        /// keyed as an empty string.
        /// </summary>
        public Dictionary<string, List<string>> GetPermissionsforUserEntity(string userId, string entityId, string tenantId)
        {
            StringBuilder qry = new StringBuilder();
            qry.Append("Select * From UserEntityPermission AS UEP");
            qry.Append(" LEFT JOIN UserEntityOtherPermission AS UEOP ON UEP.Id = UEOP.UserEntityPermissionId ");
            // The Status test names UEP because both joined tables have a Status column.
            qry.Append(" Where UserId=@userId AND EntityId=@entityId AND TenantId = @tenantId AND UEP.Status = 1 ");
            
            Database db = _getDatabase;

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = qry.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, db, dbCommand);
            DbHelper.AddParameter("@entityId", entityId, db, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCommand);
            Dictionary<string, List<string>> permissions = new Dictionary<string, List<string>>();
            using(IDataReader rdr = db.ExecuteReader(dbCommand))
            {
                while (rdr.Read())
                {                    
                    string entityIdValue = rdr["EntityId"].ToString();
                    string referenceId = rdr["ReferenceId"].ToString();                    

                    if (!permissions.ContainsKey(referenceId))
                    {
                        permissions.Add(referenceId, new List<string>());
                    }                   

                    // The flag columns must read as True or False. An empty flag is read as not
                    // set.
                    if (IsFlagSet(rdr["ViewPermission"]))
                    {                       
                        permissions[referenceId].Add(string.Format(CultureInfo.InvariantCulture, "{0}{1}", EntityPrivilegePrefix.ViewPrefix, entityIdValue));
                    }

                    if (IsFlagSet(rdr["AddPermission"]))
                    {
                        permissions[referenceId].Add(string.Format(CultureInfo.InvariantCulture, "{0}{1}", EntityPrivilegePrefix.AddPrefix, entityIdValue));
                    }

                    if (IsFlagSet(rdr["EditPermission"]))
                    {
                        permissions[referenceId].Add(string.Format(CultureInfo.InvariantCulture, "{0}{1}", EntityPrivilegePrefix.EditPrefix, entityIdValue));
                    }

                    if (IsFlagSet(rdr["DeletePermission"]))
                    {
                        permissions[referenceId].Add(string.Format(CultureInfo.InvariantCulture, "{0}{1}", EntityPrivilegePrefix.DeletePrefix, entityIdValue));
                    }

                    // With no joined extra-privilege row the column is DBNull, whose text is
                    // empty, so nothing is added.
                    if ((rdr["Privilege"]!=null) && !string.IsNullOrEmpty(Convert.ToString(rdr["Privilege"])))
                    {
                        permissions[referenceId].Add(string.Format(CultureInfo.InvariantCulture, "{0}", Convert.ToString(rdr["Privilege"])));
                    }
                }
            }
            return permissions;
        }

        /// <summary>
        /// Runs the lookup of GetPermissionsforUserEntity for many entities, nesting the names by
        /// entity id and then by reference id. A null or empty entityIds drops the entity test, so
        /// every entity the user has active rows for in the tenant is returned. Both dictionary
        /// levels are created here before FillPrivileges runs, since it indexes them directly.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<string>>> GetPermissionsforUserEntities(string userId, string[] entityIds, string tenantId)
        {
            StringBuilder qry = new StringBuilder();
            qry.Append("Select * From UserEntityPermission AS UEP");
            qry.Append(" LEFT JOIN UserEntityOtherPermission AS UEOP ON UEP.Id = UEOP.UserEntityPermissionId ");
            qry.Append(" Where UserId=@userId AND TenantId = @tenantId AND UEP.Status = 1 ");
            if (entityIds != null && entityIds.Length > 0)
                qry.Append(" AND EntityId in ('" + JoinSqlValues(entityIds) + "')");

            Database db = _getDatabase;

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = qry.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, db, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCommand);

            Dictionary<string, Dictionary<string, List<string>>> entityPermissions = new Dictionary<string, Dictionary<string, List<string>>>();
            using (IDataReader rdr = db.ExecuteReader(dbCommand))
            {
                while (rdr.Read())
                {
                    string entityIdValue = rdr["EntityId"].ToString();
                    string referenceId = rdr["ReferenceId"].ToString();

                    if (!entityPermissions.ContainsKey(entityIdValue))
                    {
                        entityPermissions.Add(entityIdValue, new Dictionary<string, List<string>>());
                    }

                    if (!entityPermissions[entityIdValue].ContainsKey(referenceId))
                    {
                        entityPermissions[entityIdValue].Add(referenceId, new List<string>());
                    }

                    FillPrivileges(entityPermissions, rdr, entityIdValue, referenceId);
                }
            }
            return entityPermissions;
        }

        /// <summary>
        /// Reads the active permissions of every user in the tenant and nests the names by user id,
        /// entity id and reference id. The reference ids of all entries in entityReferences are
        /// flattened into one IN list, so a reference listed under e1 also matches rows of e2, and
        /// that list applies only when entityIds is non-empty too. Rows with no UserId gather under
        /// an empty-string user key.
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<string,List<string>>>> GetUserPermissionsforEntities(string[] entityIds, string tenantId, Dictionary<string, List<string>> entityReferences)
        {
            StringBuilder qry = new StringBuilder();
            qry.Append("Select * From UserEntityPermission AS UEP");
            qry.Append(" LEFT JOIN UserEntityOtherPermission AS UEOP ON UEP.Id = UEOP.UserEntityPermissionId ");
            qry.Append(" Where TenantId = @tenantId AND UEP.Status = 1 ");
            if (entityIds != null && entityIds.Length > 0)
                qry.Append(" AND EntityId in ('" + JoinSqlValues(entityIds) + "')");

            if (entityIds != null && entityIds.Length > 0 && entityReferences != null && entityReferences.Count > 0)
            {
                List<string> refIds = new List<string>();
                // For {e1: [r1, r2], e2: [r3]} the flattened list is r1, r2, r3 and the clause
                // reads AND ReferenceId in ('r1','r2','r3').
                entityReferences.Values.ToList().ForEach((refs) =>
                {
                    refIds.AddRange(refs);
                });

                qry.Append(" AND ReferenceId in ('" + JoinSqlValues(refIds) + "')");
            }

            Database db = _getDatabase;

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = qry.ToString();
            dbCommand.CommandType = CommandType.Text;            
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCommand);

            Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> userEntityReferencePermissions = new Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>();
            using (IDataReader rdr = db.ExecuteReader(dbCommand))
            {
                while (rdr.Read())
                {
                    string userId = rdr["UserId"].ToString();
                    string entityIdValue = rdr["EntityId"].ToString();
                    string referenceId = rdr["ReferenceId"].ToString();

                    if (!userEntityReferencePermissions.ContainsKey(userId))
                    {
                        userEntityReferencePermissions.Add(userId, new Dictionary<string, Dictionary<string, List<string>>>());
                    }

                    if (!userEntityReferencePermissions[userId].ContainsKey(entityIdValue))
                    {
                        userEntityReferencePermissions[userId].Add(entityIdValue, new Dictionary<string, List<string>>());
                    }

                    if (!userEntityReferencePermissions[userId][entityIdValue].ContainsKey(referenceId))
                    {
                        userEntityReferencePermissions[userId][entityIdValue].Add(referenceId, new List<string>());
                    }

                    // FillPrivileges receives this user's inner map, whose entity and reference
                    // levels were just ensured above.
                    FillPrivileges(userEntityReferencePermissions[userId], rdr, entityIdValue, referenceId);
                }
            }
            return userEntityReferencePermissions;
        }

        /// <summary>
        /// Counts, per user and entity, the active rows in the tenant that have at least one of the
        /// four flags set. The LEFT JOIN runs before grouping, so a parent with three extra
        /// privileges adds 3 and a parent with none adds 1: for one user, two such parents on e1
        /// give {user: {e1: 4}}. A null or empty entityIds drops the entity test.
        /// </summary>
        public Dictionary<string, Dictionary<string,int>> GetUserEntityPermissionsCount(string[] entityIds, string tenantId)
        {
            StringBuilder qry = new StringBuilder("Select UserId,EntityId,count(*)  AS PCount From UserEntityPermission AS UEP ");
            qry.Append("LEFT JOIN UserEntityOtherPermission AS UEOP ON UEP.Id = UEOP.UserEntityPermissionId ");
            // The UEP alias keeps the tenant and status tests on the parent row, since
            // UserEntityOtherPermission has its own Status column.
            qry.Append(" Where UEP.TenantId = @tenantId AND UEP.Status = 1 AND ");
            qry.Append(" (UEP.EditPermission = 1 OR UEP.ViewPermission=1 or UEP.AddPermission =1 or UEP.DeletePermission =1) ");

            if (entityIds != null && entityIds.Length > 0)
                qry.Append(" AND EntityId in ('" + JoinSqlValues(entityIds) + "')");

            // GROUP BY yields each user and entity pair once, so the assignment below sets each
            // count a single time.
            qry.Append(" GROUP BY UserId,EntityId");

            Database db = _getDatabase;

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = qry.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCommand);

            Dictionary<string, Dictionary<string, int>> userEntityPermissions = new Dictionary<string, Dictionary<string,int>>();
            using (IDataReader rdr = db.ExecuteReader(dbCommand))
            {
                while (rdr.Read())
                {
                    string userId = rdr["UserId"].ToString();
                    string entityId = rdr["EntityId"].ToString();
                    int count = Convert.ToInt32(rdr["PCount"].ToString());

                    if (!userEntityPermissions.ContainsKey(userId))
                    {
                        userEntityPermissions.Add(userId, new Dictionary<string, int>());
                    }
                    if (!userEntityPermissions[userId].ContainsKey(entityId))
                    {
                        userEntityPermissions[userId].Add(entityId, 0);
                    }
                    userEntityPermissions[userId][entityId] = count;
                }
            }

            return userEntityPermissions;
        }

        /// <summary>
        /// Builds names such as View_ plus the entity id for each set flag, then adds the raw extra
        /// privilege name. Each name is added only if the list does not already hold it, so the
        /// repeated rows from the left join collapse. The flag columns must read as True or False,
        /// and an empty value is read as not set. The entity and reference keys must
        /// already exist in the map.
        /// </summary>
        private static void FillPrivileges(Dictionary<string, Dictionary<string, List<string>>> entityPermissions, IDataReader rdr, string entityIdValue, string referenceId)
        {
            string priv = null;

            if (IsFlagSet(rdr["ViewPermission"]))
            {
                priv = string.Format(CultureInfo.InvariantCulture, "View_{0}", entityIdValue);
                if (!entityPermissions[entityIdValue][referenceId].Contains(priv))
                {
                    entityPermissions[entityIdValue][referenceId].Add(priv);
                }
            }

            if (IsFlagSet(rdr["AddPermission"]))
            {
                priv = string.Format(CultureInfo.InvariantCulture, "Add_{0}", entityIdValue);

                if (!entityPermissions[entityIdValue][referenceId].Contains(priv))
                {
                    entityPermissions[entityIdValue][referenceId].Add(priv);
                }
            }

            if (IsFlagSet(rdr["EditPermission"]))
            {
                priv = string.Format(CultureInfo.InvariantCulture, "Edit_{0}", entityIdValue);
                if (!entityPermissions[entityIdValue][referenceId].Contains(priv))
                {
                    entityPermissions[entityIdValue][referenceId].Add(priv);
                }
            }

            if (IsFlagSet(rdr["DeletePermission"]))
            {
                priv = string.Format(CultureInfo.InvariantCulture, "Delete_{0}", entityIdValue);
                if (!entityPermissions[entityIdValue][referenceId].Contains(priv))
                {
                    entityPermissions[entityIdValue][referenceId].Add(priv);
                }
            }

            // A parent with no joined extra-privilege row gives a DBNull Privilege whose text is
            // empty, so only its flag names are added.
            if ((rdr["Privilege"] != null) && !string.IsNullOrEmpty(Convert.ToString(rdr["Privilege"])))
            {
                priv = string.Format(CultureInfo.InvariantCulture, "{0}", Convert.ToString(rdr["Privilege"]));
                if (!entityPermissions[entityIdValue][referenceId].Contains(priv))
                {
                    entityPermissions[entityIdValue][referenceId].Add(priv);
                }
            }
        }

        #endregion
    }
}
