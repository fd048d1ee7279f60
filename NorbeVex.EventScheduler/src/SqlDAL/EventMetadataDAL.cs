/*
 * Reads and writes event rows in the Events table for several tenants. A row with a NULL tenant is
 * shared by everyone, and a row with a tenant id belongs to that tenant. Each method builds its
 * SQL from fixed text plus named parameters, opens a Database from one connection string name and
 * runs a single command. The three reads return shared events plus the caller's own, each carrying
 * the caller's template id from a left join on EventTemplate, and all three convert rows through
 * ReadEventFromReader. Delete and update touch only rows whose tenant matches exactly.
 */
#region using directives

using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.Model;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.Utilities;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.DAL;


#endregion

namespace NorbeVex.EventScheduler.SqlDAL
{

    public class EventMetadataDAL : IEventMetadataDAL
    {

#region Protected Methods

        /// <summary>
        /// Gets the ConnectionString name.
        /// </summary>

        private static string getConnectionStringName()
        {
            // Every method in the class opens its Database from this one name, so changing it
            // moves all event queries to another connection.
            return "NorbeVexConnectionString";
        }

#endregion

        #region Interface Implementations

        public Dictionary<string, EventMetadata> GetAllEventMetadata(string tenantId)
        {

            // The left join keeps events that have no template for this tenant; their template
            // column is simply NULL instead of the event being dropped.
            string selectQuery = @"SELECT e.Event_Id,e.Event_Name,e.Event_Category,e.Event_Description, e.Event_TenantId, et.EventTemplate_TemplateId FROM Events e ";
            selectQuery += @" LEFT OUTER JOIN EventTemplate et ON et.EventTemplate_EventId=e.Event_Id AND et.EventTemplate_TenantId=@tenantId";
            // With an empty tenantId the filter closes right after IS NULL, so only shared events
            // come back; otherwise tenant "T1" gives WHERE (Event_TenantId IS NULL OR
            // Event_TenantId = @tenantId).
            selectQuery += @" WHERE (Event_TenantId  IS NULL " + (String.IsNullOrEmpty(tenantId) ? ")" : "OR Event_TenantId = @tenantId)");

            Database dataBase = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = selectQuery;
            dbCommand.CommandType = CommandType.Text;
            // The join always names @tenantId, so the parameter is added even when the WHERE
            // clause leaves it out.
            DbHelper.AddNullableParameter("@tenantId", tenantId, dataBase, dbCommand);
            Dictionary<string, EventMetadata> eventList = new Dictionary<string, EventMetadata>();
            using (IDataReader dataReader = dataBase.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    EventMetadata restrictEvent = ReadEventFromReader(dataReader);
                    // The join can give one event several rows when several EventTemplate rows
                    // match it for the tenant; only the first row read for each Event_Id is kept.
                    if (!eventList.ContainsKey(restrictEvent.EventId))
                        eventList.Add(restrictEvent.EventId, restrictEvent);
                }
            }

            return eventList;
        }


        public Dictionary<string, EventMetadata> GetEventMetadataByEventIds(string[] eventIds, string tenantId)
        {

            Database dataBase = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            StringBuilder selectQuery = new StringBuilder(" SELECT e.Event_Id,e.Event_Name,e.Event_Category,e.Event_Description,e.Event_TenantId,et.EventTemplate_TemplateId FROM Events e LEFT OUTER JOIN EventTemplate et ON et.EventTemplate_EventId=e.Event_Id AND et.EventTemplate_TenantId=@tenantId");

            List<string> eventIdParameters = new List<string>();
            if (eventIds != null)
            {
                // Each id gets its own numbered parameter, so ["a","b"] produces @eventId0 and
                // @eventId1 and the filter IN (@eventId0,@eventId1); a null element is sent as an
                // empty string.
                for (int index = 0; index < eventIds.Length; index++)
                {
                    string parameterName = "@eventId" + index;
                    eventIdParameters.Add(parameterName);
                    DbHelper.AddParameter(parameterName, eventIds[index] ?? String.Empty, dataBase, dbCommand);
                }
            }

            // With no ids the list becomes IN (NULL), which matches no row, so a null or empty
            // array yields an empty dictionary rather than every event.
            selectQuery.Append(" WHERE Event_Id IN (" + (eventIdParameters.Count > 0 ? String.Join(",", eventIdParameters) : "NULL") + ") AND (Event_TenantId  IS NULL " + (String.IsNullOrEmpty(tenantId) ? ")" : "OR Event_TenantId = @tenantId)"));

            dbCommand.CommandText = selectQuery.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddNullableParameter("@tenantId", tenantId, dataBase, dbCommand);
            Dictionary<string, EventMetadata> eventList = new Dictionary<string, EventMetadata>();
            using (IDataReader dataReader = dataBase.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    EventMetadata restrictEvent = ReadEventFromReader(dataReader);
                    if (!eventList.ContainsKey(restrictEvent.EventId))
                        eventList.Add(restrictEvent.EventId, restrictEvent);
                }
            }
            return eventList;
        }

        public EventMetadata GetEventMetadataByEventId(string eventId, string tenantId)
        {
            string selectQuery = @"SELECT e.Event_Id,e.Event_Name,e.Event_Category,e.Event_Description,e.Event_TenantId,et.EventTemplate_TemplateId FROM Events e ";
            selectQuery += @" LEFT OUTER JOIN EventTemplate et ON et.EventTemplate_EventId=e.Event_Id AND et.EventTemplate_TenantId=@tenantId ";
            selectQuery += @" WHERE e.Event_Id = @eventId AND (Event_TenantId  IS NULL " + (String.IsNullOrEmpty(tenantId) ? ")" : "OR Event_TenantId = @tenantId)");

            Database dataBase = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = selectQuery;
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@eventId", eventId, dataBase, dbCommand);
            DbHelper.AddNullableParameter("@tenantId", tenantId, dataBase, dbCommand);
            using (IDataReader dataReader = dataBase.ExecuteReader(dbCommand))
            {
                // Only the first row is used; further join rows for the same event are ignored,
                // and no row at all gives null.
                if (dataReader.Read())
                    return ReadEventFromReader(dataReader);
            }
            return null;

        }

        /// <summary>
        /// Reads the eventMetadata from the reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>

        private static EventMetadata ReadEventFromReader(IDataReader dataReader)
        {
            EventMetadata eventMetdata = new EventMetadata();
            // Event_Id and Event_Name are read with ToString, while the optional columns go
            // through DbHelper.ToNullableString; the template column is NULL for events without a
            // template for this tenant.
            eventMetdata.EventId = dataReader["Event_Id"].ToString();
            eventMetdata.EventName = dataReader["Event_Name"].ToString();
            eventMetdata.TenantId = DbHelper.ToNullableString(dataReader, "Event_TenantId");
            eventMetdata.Category = DbHelper.ToNullableString(dataReader, "Event_Category");
            eventMetdata.Description = DbHelper.ToNullableString(dataReader, "Event_Description");
            eventMetdata.TemplateId = DbHelper.ToNullableString(dataReader, "EventTemplate_TemplateId");
            return eventMetdata;
        }

        public string AddEventMetadata(EventMetadata eventMetadata)
        {
            Database dataBase = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            // The OUTPUT clause makes the insert return the database-generated Event_Id as a
            // single value, which ExecuteScalar picks up below.
            dbCommand.CommandText = "insert into Events (Event_Name, Event_Category, Event_Description, Event_TenantId) OUTPUT Inserted.Event_Id values (@Event_Name, @Event_Category, @Event_Description, @tenantId)";
            DbHelper.AddParameter("@Event_Name", eventMetadata.EventName, dataBase, dbCommand);
            DbHelper.AddNullableParameter("@Event_Category", eventMetadata.Category, dataBase, dbCommand);
            DbHelper.AddNullableParameter("@Event_Description", eventMetadata.Description, dataBase, dbCommand);
            DbHelper.AddNullableStringParameter("@tenantId", eventMetadata.TenantId, dataBase, dbCommand, true);
            // The new id is written back onto the passed object as well as returned.
            eventMetadata.EventId = dataBase.ExecuteScalar(dbCommand).ToString();
            return eventMetadata.EventId;
        }

        public void DeleteEventMetadata(string eventId, string tenantId)
        {
            // Unlike the reads, the tenant must match exactly: an empty tenantId deletes only a
            // shared event, and a tenant id deletes only that tenant's event, never a shared one.
            string deleteQuery = @"Delete From Events where Event_Id = @Event_Id AND Event_TenantId " + (String.IsNullOrEmpty(tenantId) ? " IS NULL" : " = @tenantId");

            Database dataBase = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = deleteQuery;
            DbHelper.AddParameter("@Event_Id", eventId, dataBase, dbCommand);
            DbHelper.AddNullableStringParameter("@tenantId", tenantId, dataBase, dbCommand, false);
            dataBase.ExecuteNonQuery(dbCommand);
        }

        public void UpdateEventMetadata(EventMetadata eventMetadata)
        {
            // The row is found by id plus an exact tenant match, as in DeleteEventMetadata;
            // Event_TenantId itself is not changed by this statement.
            string updateQuery = @"UPDATE Events SET Event_Name=@Event_Name,Event_Category=@Event_Category,Event_Description=@Event_Description where Event_Id = @Event_Id AND Event_TenantId " + (String.IsNullOrEmpty(eventMetadata.TenantId) ? " IS NULL" : " = @tenantId");
            Database dataBase = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = updateQuery;
            DbHelper.AddParameter("@Event_Id", eventMetadata.EventId, dataBase, dbCommand);
            DbHelper.AddParameter("@Event_Name", eventMetadata.EventName, dataBase, dbCommand);
            DbHelper.AddNullableParameter("@Event_Category", eventMetadata.Category, dataBase, dbCommand);
            DbHelper.AddNullableParameter("@Event_Description", eventMetadata.Description, dataBase, dbCommand);
            DbHelper.AddNullableStringParameter("@tenantId", eventMetadata.TenantId, dataBase, dbCommand, true);
            dataBase.ExecuteNonQuery(dbCommand);
        }
        ///<summary>
        /// Determines whether the specified event id is duplicate.
        ///</summary>
        ///<returns>
        ///	<c>true</c> if it is duplicate; otherwise, <c>false</c>.
        ///</returns>
        public bool CheckDuplicateEvents(string eventId, string eventName, string tenantId)
        {
            Database dataBase = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();

            // Names are compared across shared events and the tenant's own, so a tenant cannot
            // reuse the name of a shared event.
            StringBuilder checkDuplicateQuery = new StringBuilder("SELECT Count(Event_Id) FROM Events where Event_Name = @eventName AND (Event_TenantId  IS NULL " + (String.IsNullOrEmpty(tenantId) ? ")" : "OR Event_TenantId = @tenantId)"));


            // When an id is given, that event is left out of the count, so saving an existing
            // event under its unchanged name is not reported as a duplicate; event 5 keeping its
            // own name counts 0.
            if (!String.IsNullOrEmpty(eventId))
            {
                checkDuplicateQuery.Append(" and Event_Id != @eventId ");
                DbHelper.AddParameter("@eventId", eventId, dataBase, dbCommand);
            }
            dbCommand.CommandText = checkDuplicateQuery.ToString();
            DbHelper.AddParameter("@eventName", eventName, dataBase, dbCommand);
            DbHelper.AddNullableStringParameter("@tenantId", tenantId, dataBase, dbCommand, false);
            // COUNT comes back boxed as an int, which the cast unboxes; any count above zero means
            // the name is taken.
            return ((int)dataBase.ExecuteScalar(dbCommand)) > 0;
        }
        #endregion


    }
}
