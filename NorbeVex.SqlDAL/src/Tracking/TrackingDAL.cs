/*
 * Keeps a per-entity change history in database tables whose names are the entity's schema table
 * name plus "History". Saving turns a Changes object into a History record through Serializer and
 * inserts it as one row; reading selects the rows for one reference ID within optional date bounds
 * and turns each row back into a Changes object. The public overloads only work out the history
 * table name, and for reads the ID column name, then hand off to the private static SaveChanges
 * and GetChangeDetails. Both paths open the database named by GetConnectionStringName, and the
 * metadata lookups depend on the current UserIdentity.
 */
namespace NorbeVex.SqlDAL.Tracking
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using NorbeVex.Configuration;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.DAL.Tracking;
    using NorbeVex.Library.Tracking;
    using NorbeVex.Library;

    /// <summary>
    /// DAL class to interact with DB for the tracking changes
    /// </summary>
    public class TrackingDAL : ITrackingDAL
    {
        /// <summary>
        /// Uses the caller's schema table name directly; entityName is not read here. When Delta is
        /// null nothing is written. For example, "dbo.Customer" becomes the target table
        /// "dbo.CustomerHistory".
        /// </summary>
        public void SaveChanges(string entityName, string entitySchemaTableName, string entityReference, NorbeVex.Library.Tracking.Changes changes)
        {
            //If the changed values is null then return
            if (changes.Delta == null)
                return;

            // The suffix is added here, so callers must pass the base table name; a name that
            // already ends in "History" would get it twice.
            entitySchemaTableName += "History";

            SaveChanges(entityReference, changes, entitySchemaTableName);
        }

        #region ITrackingDAL Members

        /// <summary>
        /// Records changes to database
        /// </summary>
        /// <param name="entityName">Entity Name.</param>
        /// <param name="entityReference">Business entity reference.</param>
        /// <param name="changes">Changes record.</param>
        public void SaveChanges(string entityName, string entityReference, Changes changes)
        {
            //If the changed values is null then return
            if (changes.Delta == null)
                return;

            // Looks in configuration metadata first; only when that gives no usable
            // SchemaTableName does the code fall back to the tenant-scoped lookup in GetTableName.
            CelloConfigurationManager configManager = new CelloConfigurationManager();
            NorbeVex.Model.DataManagement.EntityMetaData entityMetaData = configManager.GetEntityMetadata(entityName);
            if (entityMetaData != null && !string.IsNullOrEmpty(entityMetaData.SchemaTableName))
            {
                // Hands off to the explicit-table overload, which adds the "History" suffix
                // itself, so the suffix is not added here.
                this.SaveChanges(entityName, entityMetaData.SchemaTableName, entityReference, changes);
                return;
            }

            // Fallback path: GetTableName reads the metadata for the current tenant and checks it
            // with Guard before returning the table name.
            string tableName = GetTableName(entityName) + "History";

            SaveChanges(entityReference, changes, tableName);
        }

        /// <summary>
        /// Gets the entity changes between the start and end date.
        /// </summary>
        /// <param name="entityName">Entity Name.</param>
        /// <param name="entityReference">Business entity reference.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        /// <returns>Changes record.</returns>
        public Changes[] GetChanges(string entityName, string entityReference, DateTime startDate, DateTime endDate)
        {
            // Unlike the write overload, reads always resolve the table through the tenant-scoped
            // GetTableName, with no configuration lookup first.
            string tableName = GetTableName(entityName) + "History";

            // The history key column is named after the last dotted segment plus "ID", so
            // "dbo.CustomerHistory" gives "CustomerHistoryID"; a name with no dot splits into
            // itself.
            List<string> tables = tableName.Split('.').ToList();
            string historyIdColumn = tables[tables.Count - 1] + "ID";

            return GetChangeDetails(entityReference, tableName, startDate, endDate, historyIdColumn);
        }

        /// <summary>
        /// Gets the entity changes between the start and end date.
        /// </summary>
        /// <param name="entityName">Entity Name.</param>
        /// <param name="entityReference">Business entity reference.</param>
        /// <param name="entitySchemaTableName">Entity schema table name</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        /// <returns>Changes record.</returns>
        public Changes[] GetChanges(string entityName, string entityReference, string entitySchemaTableName, DateTime startDate, DateTime endDate)
        {
            // Same suffix rule as the explicit-table SaveChanges, so reads and writes hit the same
            // table for the same input.
            entitySchemaTableName += "History";

            // Both branches produce the same list, because Split on a string with no dot returns a
            // one-element array holding the whole string.
            List<string> tables = entitySchemaTableName.Contains(".")
                                        ? entitySchemaTableName.Split('.').ToList()
                                        : new List<string> { entitySchemaTableName };

            string historyIdColumn = tables[tables.Count - 1] + "ID";

            return GetChangeDetails(entityReference, entitySchemaTableName, startDate, endDate, historyIdColumn);
        }

        #endregion

        /// <summary>
        /// Gets the change details from database
        /// </summary>
        /// <param name="entityReference">Business entity reference</param>
        /// <param name="tableName">Table name from where records needs to be retrieved</param>
        /// <param name="startDate">Start date - Track Changes</param>
        /// <param name="endDate">End date - Track Changes</param>
        /// <param name="historyIdColumn">Identity Column</param>
        /// <returns>Returns all changes</returns>
        private static Changes[] GetChangeDetails(string entityReference, string tableName
                                                    , DateTime startDate, DateTime endDate
                                                    , string historyIdColumn)
        {
            StringBuilder query = new StringBuilder();
            // The table name is placed into the SQL text because identifiers cannot be bound as
            // parameters; the reference value is bound as @entityReference.
            query.Append("select * from " + tableName + " where ReferenceID=@entityReference ");

            // DateTime.MinValue and DateTime.MaxValue mean no bound on that side. For example, a
            // startDate of MinValue with a real endDate adds only the upper ChangedDate filter.
            if (startDate > DateTime.MinValue && startDate < DateTime.MaxValue)
            {
                query.Append(" and ChangedDate  >= @startDate ");
            }

            if (endDate > DateTime.MinValue && endDate < DateTime.MaxValue)
            {
                query.Append(" and ChangedDate <= @endDate ");
            }

            // Newest first; the returned array keeps this order.
            query.Append(" order by ChangedDate DESC ");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();

            cmd.CommandText = query.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@id";
            param.Value = Guid.NewGuid().ToString();
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@entityReference";
            param.Value = entityReference;
            cmd.Parameters.Add(param);

            // This condition must match the one that added @startDate to the query text, so that
            // each placeholder in the SQL has a bound parameter.
            if (startDate > DateTime.MinValue && startDate < DateTime.MaxValue)
            {
                param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@startDate";
                param.Value = startDate;
                cmd.Parameters.Add(param);
            }

            // Mirrors the endDate check above for the same reason.
            if (endDate > DateTime.MinValue && endDate < DateTime.MaxValue)
            {
                param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@endDate";
                param.Value = endDate;
                cmd.Parameters.Add(param);
            }

            IDataReader reader = null;
            List<Changes> changes = new List<Changes>();

            try
            {
                // The reader is assigned inside the try so the finally block can close it whenever
                // ExecuteReader succeeded.
                reader = db.ExecuteReader(cmd);
                while (reader.Read())
                {
                    // Column names are fixed apart from the ID column, whose name comes from the
                    // caller-derived historyIdColumn; a table without that column fails at this
                    // indexer.
                    History history = new History
                    {
                        Id = reader[historyIdColumn].ToString(),
                        ReferenceId = reader["ReferenceID"].ToString(),
                        SnapShot = reader["Snapshot"].ToString(),
                        Changes = reader["Changes"].ToString(),
                        ChangedBy = reader["ChangedBy"].ToString()
                    };

                    // A database NULL converts to an empty string through ToString, so missing
                    // dates leave ChangedDate at its default instead of failing in Convert.
                    if (!string.IsNullOrEmpty(reader["ChangedDate"].ToString()))
                    {
                        history.ChangedDate = Convert.ToDateTime(reader["ChangedDate"]);
                    }

                    if (!string.IsNullOrEmpty(reader["ChangeAction"].ToString()))
                    {
                        // The action is stored as an integer and cast directly to ChangeStatus;
                        // values outside the enum are not rejected here.
                        history.ChangeAction = (ChangeStatus)Convert.ToInt32(reader["ChangeAction"], CultureInfo.InvariantCulture);
                    }

                    Serializer serializer = new Serializer();
                    // Each row is rebuilt into a Changes object through the same Serializer that
                    // SaveChanges uses to write it.
                    Changes change = serializer.Deserialize(history);
                    changes.Add(change);
                }
            }
            finally
            {
                // Closing in finally releases the reader even when a column lookup, a conversion
                // or deserialization throws partway through the rows.
                if (reader != null)
                    reader.Close();
            }

            return changes.ToArray();
        }

        /// <summary>
        /// Gets the connection string name to be used for database connection.
        /// </summary>
        /// <returns>Connection string name.</returns>
        private static string GetConnectionStringName()
        {
            // Reads and writes share this one connection string name, so history is stored apart
            // from whatever database holds the entities themselves.
            return "TrackingConnectionString";
        }

        /// <summary>
        /// Gets the table name for the given entity name.
        /// </summary>
        /// <param name="entityName">Entity name.</param>
        /// <returns>Table name.</returns>
        private static string GetTableName(string entityName)
        {
            var extendedSchemaDAL = new ExtendedSchemaDAL();
            // Metadata is scoped to the tenant of the current UserIdentity, so the same entity
            // name can map to different tables for different tenants.
            NorbeVex.Model.DataManagement.EntityMetaData entityMetaData = extendedSchemaDAL.GetEntityMetaData(entityName, UserIdentity.TenantID);

            Guard.Null("entityMetaData", entityMetaData, false);
            Guard.NullOrEmpty("entityMetaData", entityMetaData.SchemaTableName, true);

            return entityMetaData.SchemaTableName;
        }

        /// <summary>
        /// Saves the change details in database.
        /// </summary>
        /// <param name="entityReference">Business entity reference.</param>
        /// <param name="changes">Change record.</param>
        /// <param name="tableName">Table Name</param>
        private static void SaveChanges(string entityReference, Changes changes, string tableName)
        {
            // Serialization runs before any database work, so a null History record ends the call
            // with an ArgumentException before anything is inserted.
            Serializer serializer = new Serializer();
            History history = serializer.Serialize(changes);

            if (history == null)
                throw new ArgumentException("Xml not genereated successfully.");

            StringBuilder query = new StringBuilder();
            // ChangedDate and ChangedBy come from this method rather than from the Changes object;
            // the history key column is not listed, so the database is expected to supply it.
            query.Append("Insert into " + tableName + " (ReferenceId,SnapShot,Changes,ChangedDate,ChangedBy,ChangeAction) values(@entityReference,@snapShot,@change,@changedDate,@changedBy,@changeAction) ");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();

            cmd.CommandText = query.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@entityReference";
            param.Value = entityReference;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@snapShot";
            param.Value = history.SnapShot;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@change";
            param.Value = history.Changes;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@changedDate";
            // DateTime.Now gives the server's local time at insert, which GetChangeDetails later
            // compares against the caller's start and end dates.
            param.Value = DateTime.Now;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@changedBy";
            // The author is taken from the current UserIdentity, not from anything in changes.
            param.Value = UserIdentity.UserId;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@changeAction";
            param.Value = history.ChangeAction;
            cmd.Parameters.Add(param);

            // Writes exactly one history row per call, with no transaction opened in this method.
            db.ExecuteNonQuery(cmd);
        }
    }
}
