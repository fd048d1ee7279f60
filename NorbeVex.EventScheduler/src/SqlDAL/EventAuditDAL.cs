/*
 * Writes and reads audit rows in a SQL Server EventAudit table. Inserts are built by
 * PrepareEventAuditInsertCommand, which creates a parameterised INSERT that returns the new key,
 * and both create methods share it. Searches build a paged query with PrepareSearchQueryCommand
 * and GetActivityLogSearchQuery. They run it against the fixed "EventAuditConnectionString"
 * database and against every configured connection string whose name contains that text, then
 * merge, reorder by CreatedOn and trim the rows in memory. Updates rewrite a whole row, only its
 * status, or a batch of statuses through a SqlDataAdapter. Subject, target and context objects are
 * stored as serializer strings with type metadata, using the static serializer the constructor
 * stores.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Configuration;

using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Library.Helpers;
using NorbeVex.Serialization.Providers;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.EventScheduler.SqlDAL
{
    /// <summary>
    /// SQL Server database layer implementation for event scheduler core library
    /// </summary>
    public class EventAuditDAL : NorbeVex.EventScheduler.DAL.IEventAuditDAL
    {
        /// <summary>
        /// Static, so all instances share one serializer and each constructor call replaces it for
        /// all of them. The static insert, update and reader helpers use whichever serializer was
        /// stored last.
        /// </summary>
        private static IDataSerializer _serializer;

        /// <summary>
        /// Initializes new instance of the EventAuditDAL class.
        /// </summary>
        /// <param name="Serializer">The instance of the IDataSerializer interface</param>
        public EventAuditDAL(IDataSerializer Serializer)
        {
            // At least one instance must be constructed before any value column is written or
            // read, because the static helpers that serialize and deserialize those columns
            // dereference this field.
            _serializer = Serializer;
        }

        /// <summary>
        /// Gets the EventAuditProvider connection string name.
        /// </summary>
        /// <returns>EventAuditProvider connection string name</returns>
        private static string GetConnectionStringName()
        {
            // Inserts and updates always go to this one database. Both search methods hold their
            // own copy of the same literal to find extra audit databases, so changing one without
            // the other separates where rows are written from where they are searched.
            return "EventAuditConnectionString";
        }

        /// <summary>
        /// Creates a log for the specified event.
        /// </summary>
        /// <param name="eventAudit">The instance of the Event object</param>
        /// <returns>The logged activity event identifier</returns>
        public string CreateActivityEventLog(NorbeVex.EventScheduler.EventPublishingEngine.Event eventAudit)
        {
            Database database;
            DbCommand cmd;
            // The helper creates the database and the command and binds every parameter. Nothing
            // touches the server until the scalar call below.
            PrepareEventAuditInsertCommand(eventAudit, out database, out cmd);

            // The statement's only result is the OUTPUT Inserted.EventAudit_Id value, which is the
            // GUID made by NEWID(). It is turned into text and written back onto the caller's
            // event, so that object carries its new key as well as the return value.
            eventAudit.Identifier = database.ExecuteScalar(cmd).ToString();

            return eventAudit.Identifier;
        }

        /// <summary>
        /// Asynchronous counterpart of CreateActivityEventLog. It builds exactly the same command
        /// and differs only in awaiting the execution.
        /// </summary>
        public async Task<string> CreateActivityEventLogAsync(Event eventAudit)
        {
            Database database;
            DbCommand cmd;
            PrepareEventAuditInsertCommand(eventAudit, out database, out cmd);

            // Convert.ToString yields an empty string for a null result, where the synchronous
            // version calls ToString on the result directly.
            eventAudit.Identifier = Convert.ToString(await database.ExecuteScalarAsync(cmd));

            return eventAudit.Identifier;
        }

        /// <summary>
        /// The database and command come back as out values, so each caller can choose synchronous
        /// or asynchronous execution of the same prepared statement.
        /// </summary>
        private static void PrepareEventAuditInsertCommand(Event eventAudit, out Database db, out DbCommand cmd)
        {
            // The column list here and the VALUES list appended below must stay in step one for
            // one; both hold 23 entries. ROWLOCK asks SQL Server for row-level locks. OUTPUT
            // Inserted.EventAudit_Id makes the new key the single value that ExecuteScalar reads.
            StringBuilder sbQuery = new StringBuilder("INSERT INTO EventAudit WITH (ROWLOCK) " +
                "(EventAudit_Id, EventAudit_EventId, EventAudit_TenantId, EventAudit_UserId, " +
                " EventAudit_SubjectId, EventAudit_SubjectType, EventAudit_SubjectValue, EventAudit_SubjectXml, EventAudit_TargetId, EventAudit_TargetType, " +
                " EventAudit_TargetValue, EventAudit_TargetXml, EventAudit_ContextId, EventAudit_ContextType, EventAudit_ContextValue, EventAudit_ContextXml, " +
                " EventAudit_EventStatus, EventAudit_Priority, EventAudit_CreatedOn, EventAudit_CreatedBy, EventAudit_Status, EventAudit_EventParameterValue, " +
                " EventAudit_EventParameterXml ) Output Inserted.EventAudit_Id VALUES ");

            // The key is generated on the server by NEWID(), so any Identifier already set on the
            // event is ignored on insert and overwritten afterwards.
            sbQuery.Append(" (NEWID(),@EventAudit_EventId,");

            // The tenant is resolved by a subquery only when TenantId is null or empty and
            // TenantCode is set. It takes Tenant_Code from the first TenantDetails row whose
            // Tenant_CodeString matches, or NULL if none match. For example, TenantId "" with
            // TenantCode "T1" uses the subquery, while TenantId "42" uses @EventAudit_TenantId
            // whatever the code is.
            if (string.IsNullOrEmpty(eventAudit.TenantId) && !string.IsNullOrEmpty(eventAudit.TenantCode))
            {
                sbQuery.Append("(SELECT TOP(1) Tenant_Code FROM TenantDetails WHERE Tenant_CodeString = @TenantCode)");
            }
            else
            {
                sbQuery.Append("@EventAudit_TenantId");
            }

            sbQuery.Append(",@EventAudit_UserId,@EventAudit_SubjectId");

            sbQuery.Append(", @EventAudit_SubjectType,@EventAudit_SubjectValue, @EventAudit_SubjectXml, @EventAudit_TargetId,@EventAudit_TargetType,@EventAudit_TargetValue, @EventAudit_TargetXml");

            sbQuery.Append(", @EventAudit_ContextId,@EventAudit_ContextType,@EventAudit_ContextValue, @EventAudit_ContextXml, @EventAudit_EventStatus, @EventAudit_Priority");

            // GETDATE() stamps CreatedOn with the database server's local clock, not the caller's.
            // That timestamp is the key the search methods later reorder by.
            sbQuery.Append(", GETDATE(),@EventAudit_CreatedBy, @EventAudit_Status, @EventAudit_EventParameterValue, @EventAudit_EventParameterXml) ");

            // The command comes from the provider factory without a connection set here; the
            // Database object runs it.
            db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sbQuery.ToString();

            DbHelper.AddParameter("@EventAudit_EventId", eventAudit.EventId, db, cmd);
            DbHelper.AddParameter("@EventAudit_UserId", eventAudit.UserId, db, cmd);

            // Both tenant parameters are bound whichever branch built the SQL above, so the text
            // may use only one of them.
            DbHelper.AddNullableParameter("@TenantCode", eventAudit.TenantCode, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_TenantId", eventAudit.TenantId, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_SubjectId", eventAudit.SubjectId, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_SubjectType", eventAudit.SubjectType, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_TargetId", eventAudit.TargetId, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_TargetType", eventAudit.TargetType, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_ContextId", eventAudit.ContextId, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_ContextType", eventAudit.ContextType, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_SubjectXml", eventAudit.SubjectXmlValue, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_TargetXml", eventAudit.TargetXmlValue, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_ContextXml", eventAudit.ContextXmlValue, db, cmd);
            DbHelper.AddNullableParameter("@EventAudit_EventParameterXml", eventAudit.EventParameterXml, db, cmd);

            // Object values are wrapped together with their type by MetadataHelper.GetDataWithType
            // and serialized to text, so ReadActivityEventLogFromReader can rebuild them through
            // GetTypeFromData. A null object is stored as DBNull.
            if (eventAudit.SubjectValue == null)
            {
                DbHelper.AddParameter("@EventAudit_SubjectValue", DBNull.Value, db, cmd);
            }
            else
            {
                DbHelper.AddParameter("@EventAudit_SubjectValue", _serializer.SerializeToString(MetadataHelper.GetDataWithType(eventAudit.SubjectValue)), db, cmd);
            }

            if (eventAudit.TargetValue == null)
            {
                DbHelper.AddParameter("@EventAudit_TargetValue", DBNull.Value, db, cmd);
            }
            else
            {
                DbHelper.AddParameter("@EventAudit_TargetValue", _serializer.SerializeToString(MetadataHelper.GetDataWithType(eventAudit.TargetValue)), db, cmd);
            }

            if (eventAudit.ContextValue == null)
            {
                DbHelper.AddParameter("@EventAudit_ContextValue", DBNull.Value, db, cmd);
            }
            else
            {
                DbHelper.AddParameter("@EventAudit_ContextValue", _serializer.SerializeToString(MetadataHelper.GetDataWithType(eventAudit.ContextValue)), db, cmd);
            }

            // The notification parameter uses CelloXmlSerializer's typed form instead of
            // _serializer. The reader reverses this with DeserializeWithType.
            if (eventAudit.NotificationEventParameter == null)
            {
                DbHelper.AddParameter("@EventAudit_EventParameterValue", DBNull.Value, db, cmd);
            }
            else
            {
                DbHelper.AddParameter("@EventAudit_EventParameterValue", CelloXmlSerializer.SerializeWithType(eventAudit.NotificationEventParameter), db, cmd);
            }

            // Enum values are written as the text from ToString: a named member becomes its name,
            // and a value with no named member becomes its number as text.
            DbHelper.AddParameter("@EventAudit_EventStatus", eventAudit.EventStatus.ToString(), db, cmd);
            DbHelper.AddParameter("@EventAudit_Priority", eventAudit.Priority.ToString(), db, cmd);
            DbHelper.AddParameter("@EventAudit_CreatedBy", eventAudit.CreatedBy, db, cmd);
            DbHelper.AddParameter("@EventAudit_Status", eventAudit.Status, db, cmd);
        }

        /// <summary>
        /// Search for the logged activity event.
        /// </summary>
        /// <param name="searchCondition">The instance of the EventAuditSearchCondition class</param>
        /// <returns>The instance of EventAuditSearchResult class</returns>
        public EventAuditSearchResult SearchActivityEventDetails(EventAuditSearchCondition searchCondition)
        {
            string sortBy = string.Empty;
            string sortExpression = string.Empty;
            if (!string.IsNullOrEmpty(searchCondition.SortString) && NorbeVex.Library.Util.ValidateIdentifier(searchCondition.SortString))
            {
                sortBy = searchCondition.SortString;
            }
            // Only the exact, case-sensitive text "ASC" keeps ascending order. Anything else,
            // including "asc", null or "", becomes DESC.
            sortExpression = searchCondition.SortExpression == "ASC" ? "ASC" : "DESC";

            // Search from all the configured connection strings.
            var connectionStrings = new List<string>();

            // This keeps every configured name that contains the base name but is not equal to it.
            // For example, "EventAuditConnectionString2" qualifies, while
            // "EventAuditConnectionString" itself is left out because it is queried separately
            // below. Both the match and the equality test are case-sensitive.
            const string ConnectionString = "EventAuditConnectionString";
            // This version scans the configuration on every call, unlike the async version, which
            // caches the list.
            for (int i = 0; i < ConfigurationManager.ConnectionStrings.Count; i++)
            {
                if (!ConfigurationManager.ConnectionStrings[i].Name.Equals(ConnectionString) &&
                    ConfigurationManager.ConnectionStrings[i].Name.Contains(ConnectionString))
                {
                    connectionStrings.Add(ConfigurationManager.ConnectionStrings[i].Name);
                }
            }

            var tasks = new List<Task<EventAuditSearchResult>>();
            // First one - fixed connection string for support backward compatible.
            var connTask = Task.Factory.StartNew(() => RunSearchQuery(searchCondition, GetConnectionStringName()));
            tasks.Add(connTask);

            // Now additional
            for (int i = 0; i < connectionStrings.Count; i++)
            {
                // The loop index is passed as the task's state object instead of being captured.
                // The for variable is shared across iterations, so a captured i could already have
                // moved on when the task runs.
                var task = Task.Factory.StartNew((indx) =>
                {
                    int index = (int)indx;
                    return RunSearchQuery(searchCondition, connectionStrings[index]);
                }, i);

                tasks.Add(task);
            }

            // This blocks until every search finishes. If any task throws, WaitAll throws an
            // AggregateException and no partial results are returned.
            Task.WaitAll(tasks.ToArray());

            EventAuditSearchResult aggregateResult = new EventAuditSearchResult() { Result = new Dictionary<string, Event>() };
            if (tasks.Count < 1)
            {
                return aggregateResult;
            }

            foreach (Task<EventAuditSearchResult> item in tasks)
            {
                // Each pass concatenates and rebuilds the dictionary. An EventAudit_Id found in
                // two databases makes ToDictionary throw ArgumentException. TotalCount adds the
                // per-database counts, which stay zero unless SetTotalCount was set.
                aggregateResult.Result = aggregateResult.Result.Concat(item.Result.Result).ToDictionary(x => x.Key, x => x.Value);
                aggregateResult.TotalCount += item.Result.TotalCount;
            }

            if (aggregateResult.Result.Count < 1)
            {
                return aggregateResult;
            }

            // Each database was paged and sorted on its own, so the merged rows are reordered here
            // by CreatedOn. Only the direction is taken from the condition; the SQL sort column is
            // not reused.
            var orderedData = aggregateResult.Result.OrderBy(x => x.Value.CreatedOn).ToList();

            if (sortExpression.Equals("DESC", StringComparison.OrdinalIgnoreCase))
            {
                orderedData = aggregateResult.Result.OrderByDescending(x => x.Value.CreatedOn).ToList();
            }

            // Every database returned its own RowNumber window, so the merged list can hold one
            // page per database. Take keeps RecordEnd - RecordStart + 1 rows from the top. For
            // example, start 11 and end 20 keep 10 rows; start 0 and end 10 keep 11 rows.
            if (searchCondition.RecordStart >= 0 && searchCondition.RecordEnd > 0)
            {
                orderedData = orderedData.Take(searchCondition.RecordEnd - (searchCondition.RecordStart - 1)).ToList();
            }

            // The result is re-keyed by Identifier, which is the same EventAudit_Id text that
            // RunSearchQuery used as the key.
            aggregateResult.Result = orderedData.ToDictionary(x => x.Value.Identifier, x => x.Value);

            return aggregateResult;
        }

        public async Task<EventAuditSearchResult> SearchActivityEventDetailsAsync(Model.EventAuditSearchCondition searchCondition)
        {
            _ = string.Empty;
            string sortExpression = string.Empty;
            if (!string.IsNullOrEmpty(searchCondition.SortString) && NorbeVex.Library.Util.ValidateIdentifier(searchCondition.SortString))
            {
                _ = searchCondition.SortString;
            }

            // Same rule as the synchronous search: only the exact text "ASC" keeps ascending
            // order, and everything else becomes DESC.
            sortExpression = searchCondition.SortExpression == "ASC" ? "ASC" : "DESC";

            // Search from all the configured connection strings.
            List<string> connectionStrings = GetEventAuditConnectionStrings();

            var tasks = new List<Task<EventAuditSearchResult>>();

            EventAuditSearchResult aggregateResult = new EventAuditSearchResult() { Result = new Dictionary<string, Event>() };
            // Databases are queried one after another, each awaited before the next, starting with
            // the base database. This differs from the parallel tasks in the synchronous version.
            EventAuditSearchResult connResult = await RunSearchQueryAsync(searchCondition, GetConnectionStringName());

            // The merge is the same as in the synchronous version: a key present in two databases
            // makes ToDictionary throw, and totals are summed.
            aggregateResult.Result = aggregateResult.Result.Concat(connResult.Result).ToDictionary(x => x.Key, x => x.Value);
            aggregateResult.TotalCount += connResult.TotalCount;

            for (int i = 0; i < connectionStrings.Count; i++)
            {
                EventAuditSearchResult result = await RunSearchQueryAsync(searchCondition, connectionStrings[i]);

                aggregateResult.Result = aggregateResult.Result.Concat(result.Result).ToDictionary(x => x.Key, x => x.Value);
                aggregateResult.TotalCount += result.TotalCount;
            }

            if (aggregateResult.Result.Count < 1)
            {
                return aggregateResult;
            }

            var orderedData = aggregateResult.Result.OrderBy(x => x.Value.CreatedOn).ToList();

            // sortExpression can only be "ASC" or "DESC" here, so this exact comparison behaves
            // the same as the case-insensitive check in the synchronous version.
            if (sortExpression == "DESC")
            {
                orderedData = aggregateResult.Result.OrderByDescending(x => x.Value.CreatedOn).ToList();
            }

            // Same trim as the synchronous search: RecordEnd - RecordStart + 1 rows are kept from
            // the top of the merged order.
            if (searchCondition.RecordStart >= 0 && searchCondition.RecordEnd > 0)
            {
                orderedData = orderedData.Take(searchCondition.RecordEnd - (searchCondition.RecordStart - 1)).ToList();
            }

            aggregateResult.Result = orderedData.ToDictionary(x => x.Value.Identifier, x => x.Value);

            return aggregateResult;
        }

        /// <summary>
        /// Synchronized on a static method locks on the type. Concurrent first callers therefore
        /// cannot fill the shared list twice.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private static List<string> GetEventAuditConnectionStrings()
        {
            // Once the list holds any name, it is returned as is. If no extra connection strings
            // are configured, it stays empty and the configuration is scanned again on every call.
            if (_connectionStrings != null && _connectionStrings.Count > 0)
                return _connectionStrings;

            if (ConfigurationManager.ConnectionStrings == null)
                return _connectionStrings;

            // Same name rule as the synchronous search: the name must contain this text but not
            // equal it, compared case-sensitively.
            const string ConnectionString = "EventAuditConnectionString";
            for (int i = 0; i < ConfigurationManager.ConnectionStrings.Count; i++)
            {
                if (!ConfigurationManager.ConnectionStrings[i].Name.Equals(ConnectionString) &&
                    ConfigurationManager.ConnectionStrings[i].Name.Contains(ConnectionString))
                {
                    _connectionStrings.Add(ConfigurationManager.ConnectionStrings[i].Name);
                }
            }

            return _connectionStrings;
        }
        /// <summary>
        /// Builds the paged command for one database and reads every row into a dictionary keyed by
        /// Identifier. It optionally adds the unpaged match count. Both search methods call it once
        /// per database.
        /// </summary>
        private EventAuditSearchResult RunSearchQuery(EventAuditSearchCondition searchCondition, string connectionString)
        {
            Database database;
            DbCommand dataBaseCommand;
            StringBuilder query;

            PrepareSearchQueryCommand(searchCondition, connectionString, out database, out dataBaseCommand, out query);

            Dictionary<string, Event> lstActivityEventLog = new Dictionary<string, Event>();

            using (IDataReader dataReader = database.ExecuteReader(dataBaseCommand))
            {
                while (dataReader.Read())
                {
                    Event eventAudit = ReadActivityEventLogFromReader(dataReader);

                    // When two rows share an Identifier, the first one read is kept and later ones
                    // are dropped.
                    if (!lstActivityEventLog.ContainsKey(eventAudit.Identifier))
                    {
                        lstActivityEventLog.Add(eventAudit.Identifier, eventAudit);
                    }
                }
            }

            EventAuditSearchResult eventAuditSearchResult = new EventAuditSearchResult { Result = lstActivityEventLog };
            // The count wraps the filter query from before the RowNumber limits in COUNT(*). It
            // reuses the same command, so the parameters that GetActivityLogSearchQuery bound
            // still apply. For example, 250 matching rows with page 1 to 10 give 10 rows in Result
            // and a TotalCount of 250.
            if (searchCondition.SetTotalCount)
            {
                dataBaseCommand.CommandText = "SELECT COUNT(*) FROM ( " + query.ToString() + " ) AS TotalCountTable";
                dataBaseCommand.CommandType = CommandType.Text;
                // The count runs on the command's own Connection, which is opened and closed here
                // around the scalar call.
                dataBaseCommand.Connection.Open();
                // The invariant culture keeps the conversion independent of the thread's locale.
                eventAuditSearchResult.TotalCount = Convert.ToInt32(dataBaseCommand.ExecuteScalar(), CultureInfo.InvariantCulture);
                dataBaseCommand.Connection.Close();
            }

            return eventAuditSearchResult;
        }

        /// <summary>
        /// Async version of RunSearchQuery, with the same keying, duplicate rule and optional
        /// count, using awaited reads.
        /// </summary>
        private async Task<EventAuditSearchResult> RunSearchQueryAsync(EventAuditSearchCondition searchCondition, string connectionString)
        {
            Database database;
            DbCommand dataBaseCommand;
            StringBuilder query;

            PrepareSearchQueryCommand(searchCondition, connectionString, out database, out dataBaseCommand, out query);

            Dictionary<string, Event> lstActivityEventLog = new Dictionary<string, Event>();

            // The reader is disposed when the block ends, before the count below reuses the
            // command.
            using (DbDataReader dataReader = await database.ExecuteReaderAsync(dataBaseCommand))
            {
                while (await dataReader.ReadAsync())
                {
                    // DbDataReader implements IDataReader, so the same mapping method serves both
                    // the synchronous and asynchronous paths.
                    Event eventAudit = ReadActivityEventLogFromReader(dataReader);

                    if (!lstActivityEventLog.ContainsKey(eventAudit.Identifier))
                    {
                        lstActivityEventLog.Add(eventAudit.Identifier, eventAudit);
                    }
                }
            }

            EventAuditSearchResult eventAuditSearchResult = new EventAuditSearchResult { Result = lstActivityEventLog };
            if (searchCondition.SetTotalCount)
            {
                // Same COUNT(*) wrap as the synchronous version, with the parameters already on
                // the command.
                dataBaseCommand.CommandText = "SELECT COUNT(*) FROM ( " + query.ToString() + " ) AS TotalCountTable";
                dataBaseCommand.CommandType = CommandType.Text;
                dataBaseCommand.Connection.Open();
                eventAuditSearchResult.TotalCount = Convert.ToInt32(await dataBaseCommand.ExecuteScalarAsync(), CultureInfo.InvariantCulture);
                dataBaseCommand.Connection.Close();
            }

            return eventAuditSearchResult;
        }
        /// <summary>
        /// Produces the full paged statement in dataBaseCommand and returns the unpaged inner query
        /// through query. The run methods need that inner query to build the count.
        /// </summary>
        private static void PrepareSearchQueryCommand(EventAuditSearchCondition searchCondition, string connectionString, out Database database, out DbCommand dataBaseCommand, out StringBuilder query)
        {
            string sortBy = string.Empty;
            string sortExpression = string.Empty;
            // SortString is placed directly into the ORDER BY text rather than bound as a
            // parameter, so it is used only when Util.ValidateIdentifier accepts it. Otherwise the
            // CreatedOn sort constant is used.
            if (!string.IsNullOrEmpty(searchCondition.SortString) && NorbeVex.Library.Util.ValidateIdentifier(searchCondition.SortString))
            {
                sortBy = searchCondition.SortString;
            }
            else
            {
                sortBy = EventSortStringConstants.EventAuditCreatedOn;
            }

            sortExpression = searchCondition.SortExpression == "ASC" ? "ASC" : "DESC";

            database = CelloDbFactory.CreateDataBase(connectionString);
            dataBaseCommand = database.DbProviderFactory.CreateCommand();
            // ROW_NUMBER numbers the filtered rows from 1 in the chosen sort order; the outer
            // query pages on that number. NOLOCK reads without shared locks, so rows from
            // uncommitted writes can appear.
            query = new StringBuilder(" SELECT ROW_NUMBER() OVER(ORDER BY " + sortBy + " " + sortExpression + ") AS RowNumber, ae.* FROM EventAudit AS ae WITH (NOLOCK) WHERE ");

            // GetActivityLogSearchQuery returns the WHERE body and binds its parameters onto
            // dataBaseCommand as a side effect. The command must therefore exist before this call
            // and must be the one executed. If no criterion is set, nothing follows WHERE.
            query.Append(GetActivityLogSearchQuery(searchCondition, database, dataBaseCommand));

            StringBuilder finalQuery = new StringBuilder();
            // WHERE 1=1 lets each optional bound be appended with a leading AND.
            finalQuery.Append("SELECT * FROM ( " + query.ToString() + " ) AS EventAudit WHERE 1=1");
            // The bounds are integers written straight into the text. For example, start 11 and
            // end 20 add "AND RowNumber >= 11 AND RowNumber <= 20". A bound of zero or below
            // leaves that side open.
            if (searchCondition.RecordStart > 0)
            {
                finalQuery.Append(" AND RowNumber >= " + searchCondition.RecordStart);
            }

            if (searchCondition.RecordEnd > 0)
            {
                finalQuery.Append(" AND RowNumber <= " + searchCondition.RecordEnd);
            }

            dataBaseCommand.CommandText = finalQuery.ToString();
            dataBaseCommand.CommandType = CommandType.Text;
        }
        /// <summary>
        /// Rebuilds an Event from the current row. Plain columns use ToString, which turns DBNull
        /// into an empty string. Nullable columns go through DbHelper.ToNullableString.
        /// </summary>
        private static Event ReadActivityEventLogFromReader(IDataReader dbDataReader)
        {
            Event eventAudit = new Event
            {
                Identifier = dbDataReader["EventAudit_Id"].ToString(),
                EventId = dbDataReader["EventAudit_EventId"].ToString(),
                TenantId = dbDataReader["EventAudit_TenantId"].ToString(),
                UserId = dbDataReader["EventAudit_UserId"].ToString(),
                SubjectId = DbHelper.ToNullableString(dbDataReader, "EventAudit_SubjectId"),
                SubjectType = DbHelper.ToNullableString(dbDataReader, "EventAudit_SubjectType"),
                TargetId = DbHelper.ToNullableString(dbDataReader, "EventAudit_TargetId"),
                TargetType = DbHelper.ToNullableString(dbDataReader, "EventAudit_TargetType"),
                ContextId = DbHelper.ToNullableString(dbDataReader, "EventAudit_ContextId"),
                ContextType = DbHelper.ToNullableString(dbDataReader, "EventAudit_ContextType"),
                SubjectXmlValue = DbHelper.ToNullableString(dbDataReader, "EventAudit_SubjectXml"),
                TargetXmlValue = DbHelper.ToNullableString(dbDataReader, "EventAudit_TargetXml"),
                ContextXmlValue = DbHelper.ToNullableString(dbDataReader, "EventAudit_ContextXml"),
                EventParameterXml = DbHelper.ToNullableString(dbDataReader, "EventAudit_EventParameterXml"),
            };

            // Value columns are restored with GetTypeFromData and the shared static serializer. A
            // null result leaves the property at its default rather than assigning null.
            if (!(dbDataReader["EventAudit_SubjectValue"] is DBNull))
            {
                var data = MetadataHelper.GetTypeFromData(dbDataReader["EventAudit_SubjectValue"].ToString(), _serializer);
                if (data != null)
                {
                    eventAudit.SubjectValue = data;
                }
            }

            if (!(dbDataReader["EventAudit_TargetValue"] is DBNull))
            {
                var data = MetadataHelper.GetTypeFromData(dbDataReader["EventAudit_TargetValue"].ToString(), _serializer);
                if (data != null)
                {
                    eventAudit.TargetValue = data;
                }
            }

            if (!(dbDataReader["EventAudit_ContextValue"] is DBNull))
            {
                var data = MetadataHelper.GetTypeFromData(dbDataReader["EventAudit_ContextValue"].ToString(), _serializer);
                if (data != null)
                {
                    eventAudit.ContextValue = data;
                }
            }

            if (!(dbDataReader["EventAudit_EventParameterValue"] is DBNull))
            {
                // The `as` cast yields null when the deserialized object does not implement
                // IEventParameter.
                eventAudit.NotificationEventParameter = CelloXmlSerializer.DeserializeWithType(dbDataReader["EventAudit_EventParameterValue"].ToString()) as IEventParameter;
            }

            // Status, priority, timestamp and flag are parsed by DbHelper from the text and
            // columns that the insert wrote.
            eventAudit.EventStatus = DbHelper.ToEnum<EventStatus>(dbDataReader, "EventAudit_EventStatus");
            eventAudit.Priority = DbHelper.ToEnum<EventPriority>(dbDataReader, "EventAudit_Priority");
            eventAudit.CreatedOn = DbHelper.ToDateTime(dbDataReader, "EventAudit_CreatedOn");
            // This reads only the columns the insert wrote; the UpdatedBy and UpdatedOn columns
            // set by UpdateActivityEventLogStatus are not mapped back.
            eventAudit.CreatedBy = dbDataReader["EventAudit_CreatedBy"].ToString();
            eventAudit.Status = DbHelper.ToBool(dbDataReader, "EventAudit_Status");

            return eventAudit;
        }

        /// <summary>
        /// Updates the log for the specified activity.
        /// </summary>
        /// <param name="eventAudit">The instance of the Event object</param>
        public void UpdateActivityLog(NorbeVex.EventScheduler.EventPublishingEngine.Event eventAudit)
        {
            // Rewrites every column except the key, Priority, CreatedOn and CreatedBy from the
            // given event, so any field left unset on the event clears the stored value.
            StringBuilder sbQuery = new StringBuilder();
            StringBuilder sbCondition = new StringBuilder();
            sbQuery.Append("UPDATE EventAudit SET ");
            sbQuery.Append("EventAudit_EventId=@EventAudit_EventId,EventAudit_TenantId=@EventAudit_TenantId,EventAudit_UserId=@EventAudit_UserId,EventAudit_SubjectId=@EventAudit_SubjectId," +
                " EventAudit_SubjectType=@EventAudit_SubjectType,EventAudit_SubjectValue=@EventAudit_SubjectValue, EventAudit_SubjectXml = @EventAudit_SubjectXml, EventAudit_TargetId=@EventAudit_TargetId,EventAudit_TargetType=@EventAudit_TargetType,EventAudit_TargetValue=@EventAudit_TargetValue, EventAudit_TargetXml=@EventAudit_TargetXml, EventAudit_ContextId=@EventAudit_ContextId,EventAudit_ContextType=@EventAudit_ContextType, " +
                " EventAudit_ContextValue=@EventAudit_ContextValue, EventAudit_ContextXml=@EventAudit_ContextXml, EventAudit_EventStatus=@EventAudit_EventStatus,EventAudit_Status=@EventAudit_Status, EventAudit_EventParameterValue=@EventAudit_EventParameterValue, EventAudit_EventParameterXml=@EventAudit_EventParameterXml ");

            // The condition names the row by EventAudit_Id, bound to the event's Identifier.
            sbCondition.Append("EventAudit_Id = @EventAudit_Id");

            // UpdateQuery holds the SET text and the condition separately, and the same fixed
            // connection name is used for both it and DBAccess.
            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName()) { Query = sbQuery, Condition = sbCondition };
            updateQuery.PrimaryTableName = "EventAudit";
            updateQuery.AddParameter("@EventAudit_Id", eventAudit.Identifier);
            // String ids and types treat null and "" alike: both are written as NULL.
            if (!string.IsNullOrEmpty(eventAudit.EventId))
            {
                updateQuery.AddParameter("@EventAudit_EventId", eventAudit.EventId);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_EventId", DBNull.Value);
            }

            if (!string.IsNullOrEmpty(eventAudit.TenantId))
            {
                updateQuery.AddParameter("@EventAudit_TenantId", eventAudit.TenantId);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_TenantId", DBNull.Value);
            }

            if (!string.IsNullOrEmpty(eventAudit.UserId))
            {
                updateQuery.AddParameter("@EventAudit_UserId", eventAudit.UserId);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_UserId", DBNull.Value);
            }

            if (!string.IsNullOrEmpty(eventAudit.SubjectId))
            {
                updateQuery.AddParameter("@EventAudit_SubjectId", eventAudit.SubjectId);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_SubjectId", DBNull.Value);
            }

            if (!string.IsNullOrEmpty(eventAudit.SubjectType))
            {
                updateQuery.AddParameter("@EventAudit_SubjectType", eventAudit.SubjectType);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_SubjectType", DBNull.Value);
            }

            if (eventAudit.SubjectValue != null)
            {
                updateQuery.AddParameter("@EventAudit_SubjectValue", _serializer.SerializeToString(MetadataHelper.GetDataWithType(eventAudit.SubjectValue)));
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_SubjectValue", DBNull.Value);
            }

            // The XML columns test only for null, so an empty string is stored as empty text
            // rather than NULL.
            if (eventAudit.SubjectXmlValue != null)
            {
                updateQuery.AddParameter("@EventAudit_SubjectXml", eventAudit.SubjectXmlValue);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_SubjectXml", DBNull.Value);
            }

            if (!string.IsNullOrEmpty(eventAudit.TargetId))
            {
                updateQuery.AddParameter("@EventAudit_TargetId", eventAudit.TargetId);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_TargetId", DBNull.Value);
            }

            if (!string.IsNullOrEmpty(eventAudit.TargetType))
            {
                updateQuery.AddParameter("@EventAudit_TargetType", eventAudit.TargetType);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_TargetType", DBNull.Value);
            }

            if (eventAudit.TargetValue != null)
            {
                updateQuery.AddParameter("@EventAudit_TargetValue", _serializer.SerializeToString(MetadataHelper.GetDataWithType(eventAudit.TargetValue)));
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_TargetValue", DBNull.Value);
            }

            if (eventAudit.TargetXmlValue != null)
            {
                updateQuery.AddParameter("@EventAudit_TargetXml", eventAudit.TargetXmlValue);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_TargetXml", DBNull.Value);
            }

            if (!string.IsNullOrEmpty(eventAudit.ContextId))
            {
                updateQuery.AddParameter("@EventAudit_ContextId", eventAudit.ContextId);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_ContextId", DBNull.Value);
            }

            if (!string.IsNullOrEmpty(eventAudit.ContextType))
            {
                updateQuery.AddParameter("@EventAudit_ContextType", eventAudit.ContextType);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_ContextType", DBNull.Value);
            }

            if (eventAudit.ContextValue != null)
            {
                updateQuery.AddParameter("@EventAudit_ContextValue", _serializer.SerializeToString(MetadataHelper.GetDataWithType(eventAudit.ContextValue)));
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_ContextValue", DBNull.Value);
            }

            if (eventAudit.ContextXmlValue != null)
            {
                updateQuery.AddParameter("@EventAudit_ContextXml", eventAudit.ContextXmlValue);
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_ContextXml", DBNull.Value);
            }

            // Unlike the insert, a numeric status with no named member, such as (EventStatus)99,
            // is written as NULL instead of "99".
            if (Enum.IsDefined(typeof(EventStatus), eventAudit.EventStatus))
            {
                updateQuery.AddParameter("@EventAudit_EventStatus", eventAudit.EventStatus.ToString());
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_EventStatus", DBNull.Value);
            }

            if (eventAudit.NotificationEventParameter != null)
            {
                updateQuery.AddParameter("@EventAudit_EventParameterValue", CelloXmlSerializer.SerializeWithType(eventAudit.NotificationEventParameter));
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_EventParameterValue", DBNull.Value);
            }

            // Unlike the other XML columns, this one turns "" into NULL as well as null.
            if (!string.IsNullOrEmpty(eventAudit.EventParameterXml))
            {
                updateQuery.AddParameter("@EventAudit_EventParameterXml", eventAudit.EventParameterXml.ToString());
            }
            else
            {
                updateQuery.AddParameter("@EventAudit_EventParameterXml", DBNull.Value);
            }

            // Status is bound directly, with no null handling.
            updateQuery.AddParameter("@EventAudit_Status", eventAudit.Status);

            // Runs on the fixed base database, like the insert.
            DBAccess dBAccess = new DBAccess(GetConnectionStringName());
            dBAccess.ExecuteNonQuery(updateQuery);
        }

        /// <summary>
        /// Add parameters to the query
        /// </summary>
        /// <param name="parameterName">The name of the parameter being added</param>
        /// <param name="parameterValue">The value of the parameter being added</param>
        /// <param name="database">The instance of Database class</param>
        /// <param name="dataBaseCommand">The instance of intialized DbCommand class.</param>
        private static void AddParameter(string parameterName, object parameterValue, Database database, DbCommand dataBaseCommand)
        {
            // Thin wrapper so the search-building code binds parameters through DbHelper in one
            // place.
            DbHelper.AddParameter(parameterName, parameterValue, database, dataBaseCommand);
        }

        /// <summary>
        /// Get the search query to get the activity event log detail
        /// </summary>
        /// <param name="condition">The instance of the EventAuditSearchCondition class</param>
        /// <param name="database">The instance of Database class</param>
        /// <param name="databaseCommand">The instance of intialized DbCommand class.</param>
        /// <returns>Sql query for search the activity event log</returns>
        private static string GetActivityLogSearchQuery(EventAuditSearchCondition condition, Database database, DbCommand databaseCommand)
        {
            // Each non-empty criterion adds one equality clause, joined with AND, and binds its
            // parameter onto the shared command. The first clause has no leading AND. The returned
            // text is placed after WHERE by PrepareSearchQueryCommand.
            StringBuilder sbWhere = new StringBuilder();
            if (!string.IsNullOrEmpty(condition.ActivityEventLogId))
            {
                sbWhere.Append(" EventAudit_Id = @EventAuditId");
                AddParameter("@EventAuditId", condition.ActivityEventLogId, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.EventId))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_EventId = @eventId");
                }
                else
                {
                    sbWhere.Append(" EventAudit_EventId = @eventId");
                }

                AddParameter("@eventId", condition.EventId, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.TenantId))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_TenantId = @tenantId");
                }
                else
                {
                    sbWhere.Append(" EventAudit_TenantId = @tenantId");
                }

                AddParameter("@tenantId", condition.TenantId, database, databaseCommand);
            }
            else
            {
                // With no tenant filter, @tenantId is still bound as DBNull even though no clause
                // uses it.
                AddParameter("@tenantId", DBNull.Value, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.UserId))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_UserId = @userId");
                }
                else
                {
                    sbWhere.Append(" EventAudit_UserId = @userId");
                }

                AddParameter("@userId", condition.UserId, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.EventStatus))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_EventStatus = @eventStatus");
                }
                else
                {
                    sbWhere.Append(" EventAudit_EventStatus = @eventStatus");
                }

                AddParameter("@eventStatus", condition.EventStatus, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.SubjectId))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_SubjectId = @eventAuditSubjectId");
                }
                else
                {
                    sbWhere.Append(" EventAudit_SubjectId = @eventAuditSubjectId");
                }

                AddParameter("@eventAuditSubjectId", condition.SubjectId, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.SubjectType))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_SubjectType = @eventAuditSubjectType");
                }
                else
                {
                    sbWhere.Append(" EventAudit_SubjectType = @eventAuditSubjectType");
                }

                AddParameter("@eventAuditSubjectType", condition.SubjectType, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.TargetId))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_TargetId = @eventAuditTargetId");
                }
                else
                {
                    sbWhere.Append(" EventAudit_TargetId = @eventAuditTargetId");
                }

                AddParameter("@eventAuditTargetId", condition.TargetId, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.TargetType))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_TargetType = @eventAuditTargetType");
                }
                else
                {
                    sbWhere.Append(" EventAudit_TargetType = @eventAuditTargetType");
                }

                AddParameter("@eventAuditTargetType", condition.TargetType, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.ContextId))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_ContextId = @eventAuditContextId");
                }
                else
                {
                    sbWhere.Append(" EventAudit_ContextId = @eventAuditContextId");
                }

                AddParameter("@eventAuditContextId", condition.ContextId, database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.ContextType))
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND EventAudit_ContextType = @eventAuditContextType");
                }
                else
                {
                    sbWhere.Append(" EventAudit_ContextType = @eventAuditContextType");
                }

                AddParameter("@eventAuditContextType", condition.ContextType, database, databaseCommand);
            }

            // Style 111 converts CreatedOn to its yyyy/mm/dd text, which drops the time of day on
            // the column side before it is compared with the bound value.
            if (condition.FromLogTime != null && condition.FromLogTime != DateTime.MinValue)
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND CONVERT(VARCHAR(10),EventAudit_CreatedOn,111) >= @FromLogTime");
                }
                else
                {
                    sbWhere.Append(" CONVERT(VARCHAR(10),EventAudit_CreatedOn,111) >= @FromLogTime");
                }

                AddParameter("@FromLogTime", condition.FromLogTime, database, databaseCommand);
            }

            // Same date-only conversion for the upper bound. Either bound can be used alone.
            if (condition.ToLogTime != null && condition.ToLogTime != DateTime.MinValue)
            {
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND CONVERT(VARCHAR(10),EventAudit_CreatedOn,111) <= @ToLogTime");
                }
                else
                {
                    sbWhere.Append(" CONVERT(VARCHAR(10),EventAudit_CreatedOn,111) <= @ToLogTime");
                }

                AddParameter("@ToLogTime", condition.ToLogTime, database, databaseCommand);
            }

            // Each id gets its own numbered parameter. For example, three ids produce
            // "EventAudit_EventId in
            // (@eventAuditEventId0,@eventAuditEventId1,@eventAuditEventId2)". SQL Server caps a
            // single request at 2100 parameters, which limits how many ids fit alongside the other
            // filters.
            if (condition.EventIds != null && condition.EventIds.Length != 0)
            {
                var eventIdParameters = new List<string>();
                for (int i = 0; i < condition.EventIds.Length; i++)
                {
                    string parameterName = "@eventAuditEventId" + i.ToString(CultureInfo.InvariantCulture);
                    eventIdParameters.Add(parameterName);
                    AddParameter(parameterName, condition.EventIds[i], database, databaseCommand);
                }

                var strEventIds = string.Join(",", eventIdParameters);
                // The leading AND is added only when earlier clauses exist; the IN clause itself
                // starts with a space.
                if (sbWhere.Length > 0)
                {
                    sbWhere.Append(" AND");
                }

                sbWhere.Append(" EventAudit_EventId in (" + strEventIds + ")");
            }

            return sbWhere.ToString();
        }

        /// <summary>
        /// Update the status of the event audit.
        /// </summary>
        /// <param name="eventAuditId">The identifier of the event audit to be updated</param>
        /// <param name="eventstatus">The new status of the event audit</param>
        public void UpdateEventAuditStatus(string eventAuditId, string eventstatus)
        {
            // Changes only EventAudit_EventStatus for one row on the base database. The parameter
            // named @EventAudit_Status carries the new status text.
            StringBuilder sbQuery = new StringBuilder();
            StringBuilder sbCondition = new StringBuilder();
            sbQuery.Append("UPDATE EventAudit SET ");
            sbQuery.Append("EventAudit_EventStatus=@EventAudit_Status");
            sbCondition.Append("EventAudit_Id = @EventAudit_Id");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName()) { Query = sbQuery, Condition = sbCondition };
            updateQuery.PrimaryTableName = "EventAudit";
            updateQuery.AddParameter("@EventAudit_Id", eventAuditId);
            updateQuery.AddParameter("@EventAudit_Status", eventstatus);

            //Executing the update query
            DBAccess dBAccess = new DBAccess(GetConnectionStringName());
            dBAccess.ExecuteNonQuery(updateQuery);
        }

        /// <summary>
        /// Update activity log status
        /// </summary>
        /// <param name="eventSchedulerList">The list of event</param>
        public void UpdateActivityEventLogStatus(IList<NorbeVex.EventScheduler.EventPublishingEngine.Event> eventSchedulerList)
        {
            // An empty or null list is rejected before any connection is created.
            if (eventSchedulerList == null || eventSchedulerList.Count == 0)
            {
                throw new ArgumentException("Acivitity event Log list are null or empty.", "eventSchedulerList");
            }

            // This uses a direct SqlConnection built from DbMetaData's entry for the base name, so
            // the batch goes to the same database as the other updates.
            SqlConnection connection = new SqlConnection(DbMetaData.GetConnectionString(GetConnectionStringName()).ConnectionString);
            try
            {
                // Get the data table for the status rows.
                DataTable dataTable = GetActivityEventLogDataTable();

                // Populate the event status rows into the DataTable.
                FillActivityEventLogStatusDataTable(dataTable, eventSchedulerList);

                // Every row in the table was added with NewRow and Rows.Add, so its state is
                // Added. DataAdapter.Update therefore runs InsertCommand once per row, which is
                // why the UPDATE statement is assigned to InsertCommand.
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.InsertCommand = new SqlCommand("Update EventAudit set EventAudit_EventStatus = @EventAudit_EventStatus, "
                    + "EventAudit_UpdatedBy = @EventAudit_UpdatedBy, EventAudit_UpdatedOn = @EventAudit_UpdatedOn  where EventAudit_Id = @EventAudit_Id;", connection);

                // SourceColumn maps each parameter to the column of the same name in each row.
                // FillActivityEventLogStatusDataTable fills only the id and status, so UpdatedBy
                // and UpdatedOn carry the rows' DBNull.
                dataAdapter.InsertCommand.Parameters.Add("@EventAudit_EventStatus", SqlDbType.VarChar).SourceColumn = "EventAudit_EventStatus";
                dataAdapter.InsertCommand.Parameters.Add("@EventAudit_Id", SqlDbType.UniqueIdentifier).SourceColumn = "EventAudit_Id";
                dataAdapter.InsertCommand.Parameters.Add("@EventAudit_UpdatedBy", SqlDbType.VarChar).SourceColumn = "EventAudit_UpdatedBy";
                dataAdapter.InsertCommand.Parameters.Add("@EventAudit_UpdatedOn", SqlDbType.DateTime).SourceColumn = "EventAudit_UpdatedOn";
                // No values from the command are copied back into the DataTable rows.
                dataAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;

                // Update the row.
                dataAdapter.Update(dataTable);
            }
            finally
            {
                // The finally block closes the connection only if it was left open, including when
                // an exception is thrown.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Get activity event log data table.
        /// </summary>
        /// <returns>The data table</returns>
        private static DataTable GetActivityEventLogDataTable()
        {
            // The id column is typed Guid to match the UniqueIdentifier parameter. The other three
            // columns default to string.
            return new DataTable
            {
                Locale = CultureInfo.InvariantCulture,
                Columns =
                        {
                            { "EventAudit_Id", typeof(Guid) },
                            "EventAudit_EventStatus",
                            "EventAudit_UpdatedBy",
                            "EventAudit_UpdatedOn"
                        }
            };
        }

        /// <summary>
        /// Fill activity event log status to data table.
        /// </summary>
        /// <param name="activityEventLogStatusTable">The data table to fill</param>
        /// <param name="activityEventLogList">The list of activity event</param>
        private static void FillActivityEventLogStatusDataTable(DataTable activityEventLogStatusTable, IList<NorbeVex.EventScheduler.EventPublishingEngine.Event> activityEventLogList)
        {
            // One row per event, carrying only its Identifier and EventStatus. Rows are added in
            // list order, which is also the order the adapter runs them.
            foreach (NorbeVex.EventScheduler.EventPublishingEngine.Event eventDetail in activityEventLogList)
            {
                DataRow dataRow = activityEventLogStatusTable.NewRow();
                dataRow["EventAudit_Id"] = eventDetail.Identifier;
                dataRow["EventAudit_EventStatus"] = eventDetail.EventStatus;
                activityEventLogStatusTable.Rows.Add(dataRow);
            }
        }
        /// <summary>
        /// Cache shared by all instances and both search paths. Only GetEventAuditConnectionStrings
        /// fills it, under its type-level lock, and it is never cleared.
        /// </summary>
        private static List<string> _connectionStrings = new List<string>();
    }
}
