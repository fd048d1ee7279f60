/*
 * Stores the link between an event and a template for a tenant in the EventTemplate table. Two
 * data access styles are mixed. Most methods fill an InsertQuery, DeleteQuery, FetchQuery or
 * UpdateQuery with SQL fragments and parameters and run it through DBAccess. The delete by event
 * and tenant instead builds a DbCommand directly through CelloDbFactory and DbHelper.
 * MapEventTemplate uses that delete to clear every existing link for the pair before adding the
 * new one, so it leaves at most one link per pair.
 */
#region using directives

using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using NorbeVex.DAL;
using NorbeVex.EventScheduler.Model;
using NorbeVex.Library.Helpers;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.Library.Utilities;
using NorbeVex.Library.DataAccessLayer;

#endregion


namespace NorbeVex.EventScheduler.SqlDAL
{

    ///<summary>
    /// Class for EventTemplateDAL
    ///</summary>
    public class EventTemplateDAL : IEventTemplateDAL
    {

#region Protected Methods

        /// <summary>
        /// Gets the ConnectionString name.
        /// </summary>

        private static string GetConnectionStringName()
        {
            // Shared by every query object, DBAccess and Database created in this class.
            return "NorbeVexConnectionString";
        }

#endregion

#region Interface implementation


        public string AddEventTemplate(EventTemplate eventTemplate)
        {

            InsertQuery iQuery = null;
            // The column list below also carries an OUTPUT clause, so the insert returns the
            // generated EventTemplate_Id, which InsertAndReturnGUID reads by that column name.
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();

            //Provide the column Details
            columns.Append(" (EventTemplate_EventId,EventTemplate_TenantId,EventTemplate_TemplateId) OUTPUT Inserted.EventTemplate_Id");
            // The three placeholders pair up in order with the columns above and are filled by the
            // AddParameter calls below.
            values.Append(" (@EventId,@TenantId,@TemplateId) ");




            iQuery = new InsertQuery(GetConnectionStringName());
            iQuery.Columns = columns;
            iQuery.Values = values;
            iQuery.PrimaryTableName = "EventTemplate";

            iQuery.AddParameter("@EventId", eventTemplate.EventId);
            iQuery.AddParameter("@TenantId", eventTemplate.TenantId);
            iQuery.AddParameter("@TemplateId", eventTemplate.TemplateId);

            DBAccess dba = new DBAccess(GetConnectionStringName());
            // The returned id is stored on the passed template as well as returned, so the
            // caller's object carries it after the insert.
            eventTemplate.EventTemplateId = dba.InsertAndReturnGUID(iQuery, "EventTemplate_Id");
            return eventTemplate.EventTemplateId;
        }

        /// <summary>
        /// Removes a single link by its own EventTemplate_Id, whatever event or tenant it belongs
        /// to.
        /// </summary>
        public void DeleteEventTemplate(string eventTempleId)
        {
            DeleteQuery dQuery = null;
            StringBuilder preCondition = new StringBuilder();
            StringBuilder condition = new StringBuilder();
            //Constructing the query
            preCondition.Append("Delete From EventTemplate");
            condition.Append("EventTemplate_Id = @EventTemplateId");
            dQuery = new DeleteQuery(GetConnectionStringName());
            dQuery.Query = preCondition;
            dQuery.Condition = condition;
            dQuery.PrimaryTableName = "EventTemplate";
            //Providing the parameters for the query
            DbParameter paramEventTempleId = dQuery.CreateParameter();
            paramEventTempleId.ParameterName = "@EventTemplateId";
            paramEventTempleId.Value = eventTempleId;
            dQuery.AddParameter(paramEventTempleId);
            DBAccess dba = new DBAccess(GetConnectionStringName());
            //Delete the EventTemplate
            dba.ExecuteNonQuery(dQuery);
        }


        /// <summary>
        /// Removes every link of the event for one tenant, matching both columns with plain
        /// equality; MapEventTemplate calls it to clear old links before inserting a new one.
        /// </summary>
        public void DeleteEventTemplate(string eventId, string tenantId)
        {
            Database dataBase = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = "DELETE FROM EventTemplate WHERE EventTemplate_EventId=@eventId AND EventTemplate_TenantId=@tenantId";
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@eventId", eventId, dataBase, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, dataBase, dbCommand);
            dataBase.ExecuteNonQuery(dbCommand);
        }


        public EventTemplate GetEventTemplateDetailsByEventTemplateId(string eventTemplateId)
        {
            IDataReader dbDataReader = null;
            try
            {
                //Constructing the query 
                StringBuilder selectCondition = new StringBuilder();
                // The inner join with Events means a link whose event row no longer exists is not
                // returned.
                selectCondition.Append("select EventTemplate_Id,EventTemplate_EventId,EventTemplate_TenantId,EventTemplate_TemplateId from EventTemplate et inner join Events e on et.EventTemplate_EventId=e.Event_Id ");

                //From here we define all stuff requried for a fetch operation
                FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
                fetchQuery.SelectCondition = selectCondition;
                fetchQuery.PrimaryTableName = "EventTemplate";
                //Build a filter condition for fetching
                StringBuilder filterConditions = new StringBuilder();
                filterConditions.Append("EventTemplate_Id = @EventTemplateId ");
                fetchQuery.FilterCondition = filterConditions;
                ///tell the SQlFecthOperation which table we are querying
                //provide values for the Parameters for sql query
                fetchQuery.PrimaryTableName = "EventTemplate";
                DbParameter paramTemplateId = fetchQuery.CreateParameter();
                paramTemplateId.ParameterName = "@EventTemplateId";

                paramTemplateId.Value = eventTemplateId;
                fetchQuery.AddParameter(paramTemplateId);


                DBAccess db = new DBAccess(GetConnectionStringName());
                dbDataReader = db.ExecuteReader(fetchQuery);
                EventTemplate eventTemplate = new EventTemplate();
                // With no matching row the method returns a new, unfilled EventTemplate rather
                // than null, so callers cannot test for null to detect a missing link.
                if (dbDataReader.Read())
                {
                    eventTemplate = ReadEventTemplateFromReader(dbDataReader);
                }
                return eventTemplate;
            }
            finally
            {
                // The reader is closed in finally so it is released whether the read succeeds or
                // throws.
                if (dbDataReader != null && !dbDataReader.IsClosed)
                    dbDataReader.Close();
            }
        }


        /// <summary>
        /// Reads the event template from reader.
        /// </summary>
        /// <param name="dbDataReader">The dbDataReader.</param>
        private static EventTemplate ReadEventTemplateFromReader(IDataReader dbDataReader)
        {
            // Every column is read with ToString, so a NULL column, such as a missing tenant,
            // comes back as an empty string rather than null.
            return new EventTemplate()
            {
                EventTemplateId = dbDataReader["EventTemplate_Id"].ToString(),
                EventId = dbDataReader["EventTemplate_EventId"].ToString(),
                TenantId = dbDataReader["EventTemplate_TenantId"].ToString(),
                TemplateId = dbDataReader["EventTemplate_TemplateId"].ToString()
            };
        }

        public Dictionary<string, EventTemplate> GetEventTemplateDetails(EventTemplateSearchcondition eventTemplateSearchCondition)
        {
            IDataReader dbDataReader = null;
            FetchQuery fetchQuery = null;
            EventTemplate eventTemplate = null;
            try
            {
                //Constructing the query 
                StringBuilder selectCondition = new StringBuilder();
                // Same join as the lookup by id: only links whose event still exists in Events are
                // listed.
                selectCondition.Append("select EventTemplate_Id,EventTemplate_EventId,EventTemplate_TenantId,EventTemplate_TemplateId from EventTemplate et inner join Events e on et.EventTemplate_EventId=e.Event_Id ");

                //From here we define all stuff requried for a fetch operation
                fetchQuery = new FetchQuery(GetConnectionStringName());
                fetchQuery.SelectCondition = selectCondition;
                fetchQuery.PrimaryTableName = "EventTemplate";
                //Build a filter condition for fetching
                StringBuilder filterConditions = new StringBuilder();

                // Each filter is optional; a null search condition, or one with all fields empty,
                // adds no filter text at all.
                if (eventTemplateSearchCondition != null)
                {
                    if (!String.IsNullOrEmpty(eventTemplateSearchCondition.TenantId))
                    {
                        filterConditions.Append(" EventTemplate_TenantId = @tenantId");
                        DbParameter paramTenantId = fetchQuery.CreateParameter();
                        paramTenantId.ParameterName = "@tenantId";
                        paramTenantId.Value = eventTemplateSearchCondition.TenantId;
                        fetchQuery.AddParameter(paramTenantId);
                    }

                    if (!String.IsNullOrEmpty(eventTemplateSearchCondition.TemplateId))
                    {
                        // The " And " joiner is added only when an earlier filter is present:
                        // tenant "T1" plus template "X" gives " EventTemplate_TenantId = @tenantId
                        // And EventTemplate_TemplateId = @eventTemplate_TemplateId", while
                        // template "X" alone gives just the second clause.
                        if (filterConditions.Length > 0)
                        {
                            filterConditions.Append(" And EventTemplate_TemplateId = @eventTemplate_TemplateId");
                        }
                        else
                        {
                            filterConditions.Append(" EventTemplate_TemplateId = @eventTemplate_TemplateId");
                        }
                        DbParameter paramTmpltId = fetchQuery.CreateParameter();
                        paramTmpltId.ParameterName = "@eventTemplate_TemplateId";
                        paramTmpltId.Value = eventTemplateSearchCondition.TemplateId;
                        fetchQuery.AddParameter(paramTmpltId);
                    }

                    if (!String.IsNullOrEmpty(eventTemplateSearchCondition.EventId))
                    {
                        // Same rule for the event filter, which can follow either the tenant
                        // clause or the template clause.
                        if (filterConditions.Length > 0)
                        {
                            filterConditions.Append(" And EventTemplate_EventId = @eventId");
                        }
                        else
                        {
                            filterConditions.Append(" EventTemplate_EventId = @eventId");
                        }
                        DbParameter paramEventId = fetchQuery.CreateParameter();
                        paramEventId.ParameterName = "@eventId";
                        paramEventId.Value = eventTemplateSearchCondition.EventId;
                        fetchQuery.AddParameter(paramEventId);
                    }
                }
                fetchQuery.FilterCondition = filterConditions;
                ///tell the SQlFecthOperation which table we are querying
                fetchQuery.PrimaryTableName = "EventTemplate";



                DBAccess db = new DBAccess(GetConnectionStringName());
                dbDataReader = db.ExecuteReader(fetchQuery);
                Dictionary<string, EventTemplate> eventTemplates = new Dictionary<string, EventTemplate>();
                while (dbDataReader.Read())
                {
                    eventTemplate = ReadEventTemplateFromReader(dbDataReader);
                    // Results are keyed by EventTemplate_Id; a repeated id keeps the first row
                    // read.
                    if (!eventTemplates.ContainsKey(eventTemplate.EventTemplateId))
                        eventTemplates.Add(eventTemplate.EventTemplateId, eventTemplate);
                }

                return eventTemplates;
            }
            finally
            {
                if (dbDataReader != null)
                    dbDataReader.Close();
            }
        }

        public void UpdateEventTemplate(EventTemplate eventTemplate)
        {

            UpdateQuery uQuery = null;

            // A null template is rejected up front, before any query object is built.
            if (eventTemplate == null)
                throw new ArgumentException("eventTemplate is null", "eventTemplate");

            StringBuilder preCondition = new StringBuilder();
            StringBuilder condition = new StringBuilder();

            //Provide the column Details
            preCondition.Append("UPDATE EventTemplate SET ");
            // All three data columns are overwritten from the passed object, including any field
            // left unset on it; the row is chosen by EventTemplate_Id alone.
            preCondition.Append("EventTemplate_EventId=@EventId,EventTemplate_TenantId=@TenantId,EventTemplate_TemplateId=@TemplateId");
            condition.Append("EventTemplate_Id = @EventTemplateId");

            uQuery = new UpdateQuery(GetConnectionStringName());
            uQuery.Query = preCondition;
            uQuery.Condition = condition;

            //Provide the parameters
            uQuery.PrimaryTableName = "EventTemplate";

            uQuery.AddParameter("@EventTemplateId", eventTemplate.EventTemplateId);
            uQuery.AddParameter("@EventId", eventTemplate.EventId);
            uQuery.AddParameter("@TenantId", eventTemplate.TenantId);
            uQuery.AddParameter("@TemplateId", eventTemplate.TemplateId);


            DBAccess dba = new DBAccess(GetConnectionStringName());
            dba.ExecuteNonQuery(uQuery);
        }

        /// <summary>
        /// Replaces the event's link for the tenant: the delete runs first and removes every
        /// existing row for the pair before any insert.
        /// </summary>
        public void MapEventTemplate(string eventId, string templateId, string tenantId)
        {
            // delete if exists
            DeleteEventTemplate(eventId, tenantId);

            // An empty templateId leaves only the delete in effect, so passing no template removes
            // the mapping; otherwise one fresh link is inserted.
            if (!String.IsNullOrEmpty(templateId))
            {
                EventTemplate eventTemplate = new EventTemplate();
                eventTemplate.EventId = eventId;
                eventTemplate.TenantId = tenantId;
                eventTemplate.TemplateId = templateId;
                AddEventTemplate(eventTemplate);
            }
        }

        public EventTemplate GetEventTemplate(string eventId, string tenantId)
        {
            IDataReader dbDataReader = null;
            FetchQuery fetchQuery = null;
            try
            {
                //Constructing the query 
                StringBuilder selectCondition = new StringBuilder();
                // Unlike the other reads, this query has no join with Events and selects only the
                // id and template columns.
                selectCondition.Append("select EventTemplate_Id, EventTemplate_TemplateId from EventTemplate ");

                //From here we define all stuff requried for a fetch operation
                fetchQuery = new FetchQuery(GetConnectionStringName());
                fetchQuery.SelectCondition = selectCondition;
                fetchQuery.PrimaryTableName = "EventTemplate";
                //Build a filter condition for fetching
                StringBuilder filterConditions = new StringBuilder();

                // An empty tenantId or eventId drops that filter, so the query then spans links of
                // every tenant or every event.
                if (!String.IsNullOrEmpty(tenantId))
                {
                    filterConditions.Append(" EventTemplate_TenantId = @tenantId");
                    DbParameter paramTenantId = fetchQuery.CreateParameter();
                    paramTenantId.ParameterName = "@tenantId";
                    paramTenantId.Value = tenantId;
                    fetchQuery.AddParameter(paramTenantId);
                }

                if (!String.IsNullOrEmpty(eventId))
                {
                    if (filterConditions.Length > 0)
                    {
                        filterConditions.Append(" And EventTemplate_EventId = @eventId");
                    }
                    else
                    {
                        filterConditions.Append(" EventTemplate_EventId = @eventId");
                    }
                    DbParameter paramEventId = fetchQuery.CreateParameter();
                    paramEventId.ParameterName = "@eventId";
                    paramEventId.Value = eventId;
                    fetchQuery.AddParameter(paramEventId);
                }


                fetchQuery.FilterCondition = filterConditions;
                ///tell the SQlFecthOperation which table we are querying
                fetchQuery.PrimaryTableName = "EventTemplate";



                DBAccess db = new DBAccess(GetConnectionStringName());

                // The result is created before reading, so when no row matches, the method returns
                // an EventTemplate with neither property set rather than null.
                EventTemplate detail = new EventTemplate();
                dbDataReader = db.ExecuteReader(fetchQuery);
                // Each row overwrites the same object, so with several matching rows the last one
                // read wins; rows for templates A then B return B.
                while (dbDataReader.Read())
                {
                    detail.TemplateId = dbDataReader["EventTemplate_TemplateId"].ToString();
                    detail.EventTemplateId = dbDataReader["EventTemplate_Id"].ToString();
                }

                return detail;
            }
            finally
            {
                // Closing in finally releases the reader on both normal return and exception.
                if (dbDataReader != null)
                    dbDataReader.Close();
            }
        }

        #endregion
    }
}
