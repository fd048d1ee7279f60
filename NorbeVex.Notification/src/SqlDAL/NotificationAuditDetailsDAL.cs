using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using System.Globalization;
using System.Linq;
using NorbeVex.Notification.Model.Ftp;

namespace NorbeVex.Notification.SqlDAL
{

    /// <summary>
    /// <see cref="INotificationAuditDetailsDAL"/> implementation for an Sql Server 2008 database.
    /// </summary>
    public class NotificationAuditDetailsDAL : INotificationAuditDetailsDAL
    {
        #region Card Methods

        /// <summary>
        /// This method gets the notification audit records with notification status
        /// </summary>
        /// <param name="notificationAuditSearchCondition">Filter Conditions</param>
        /// <returns>Returns the notification audit details with notification status</returns>
        public Dictionary<string, NotificationAudit> GetNotificationAuditDetails(NotificationAuditSearchCondition notificationAuditSearchCondition)
        {
            // Filled by the reader loop below and returned as it stands. The key is the
            // NotificationDestinationId of the built destination. For an audit with no failure row
            // that is its NotificationDispatch_Id. For an audit with a failure row it is the
            // failure id written in by FillNotificationAuditFailureDetails, so one dictionary can
            // hold both kinds of id side by side.
            Dictionary<string, NotificationAudit> notificationAudits = new Dictionary<string, NotificationAudit>();

            // Holds the inner, numbered query. The paging filter is built on its own in batchQuery
            // and wrapped around this text at the end. The search condition must not be null here,
            // because its SortString and SortExpression are read in the very next statement,
            // before any of the null tests further down.
            StringBuilder queryWithRowNumber = new StringBuilder();
            // The sort column comes from the caller, so GetOrderByClause brackets each dotted part
            // and allows only asc or desc, instead of pasting the raw sort text into the ORDER BY.
            queryWithRowNumber.Append("select ROW_NUMBER() over(order by " + GetOrderByClause(notificationAuditSearchCondition.SortString,
                notificationAuditSearchCondition.SortExpression) + ") as RowNumber, NotificationAudit.*,NotificationDispatch.NotificationDispatch_Id, ");
            // The select list takes every audit, failure, details and master column but only the
            // id from NotificationDispatch, and GetNotificationAuditDetailsFromReader reads
            // exactly these names. The inner joins mean that an audit with no matching
            // NotificationDetails row, or details with no master row, never appears in the result,
            // whatever filters are used.
            queryWithRowNumber.Append(" NotificationAuditFailure.*,NotificationDetails.*,NotificationMaster.* from NotificationAudit inner join " +
                "NotificationDetails on NotificationDetails_Id = NotificationAudit_NotificationId inner join NotificationMaster on NotificationDetails_NotificationId = NotificationMaster_Id " +
                "left outer join NotificationDispatch on NotificationDispatch_NotificationAuditId = NotificationAudit_Id");
            // NotificationBatch is joined only so that the batch branch of the WHERE clause can
            // test its dispatched status, and none of its columns are selected. The left joins
            // keep audits that have no dispatch, failure or batch row. The missing columns come
            // back as DBNull, which the reader helpers turn into empty strings through ToString.
            queryWithRowNumber.Append(" left outer join NotificationAuditFailure on NotificationAuditFailure_NotificationAuditId = NotificationAudit_Id left outer join NotificationBatch on NotificationBatch_Id=NotificationAudit_NotificationBatchId");
            // The open parenthesis here is closed by the "))" below. The resulting shape is:
            // Status = 1 AND ( (non-batch audits that succeeded or failed, plus filters) OR (batch
            // audits whose batch completed or failed, plus filters) ).
            queryWithRowNumber.Append(" where NotificationAudit_Status = 1 AND (NotificationAudit_Notificationstatus in('"
                + Convert.ToInt16(NotificationStatus.Success, CultureInfo.InvariantCulture) + "','"
                + Convert.ToInt16(NotificationStatus.Failure, CultureInfo.InvariantCulture) + "') and NotificationAudit_NotificationBatchId is null ");
            // The dispatch and failure filters are added once in each OR branch. Without the copy
            // in the batch branch, batch rows would skip these filters.
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationDispatchId))
            {
                // NotificationDispatch is left-joined, so requiring a dispatch id here also
                // removes non-batch audits that have no dispatch row at all, since a NULL column
                // never equals the parameter. The value for this placeholder is attached to the
                // command only after the whole text has been built.
                queryWithRowNumber.Append(" and NotificationDispatch_Id = @notificationDispatchId ");
            }
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationFailureId))
            {
                // When both a dispatch id and a failure id are given, a row must match both, so
                // only audits that join to that dispatch row and that failure row at the same time
                // are returned.
                queryWithRowNumber.Append(" AND NotificationAuditFailure_Id = @notificationFailureId ");
            }
            if (notificationAuditSearchCondition != null)
            {
                // This status filter applies only to non-batch rows. Batch rows get the same
                // filter further down, tested by whether a failure row is present.
                if (notificationAuditSearchCondition.NotificationStatus.HasValue)
                {
                    // The requested status goes into the SQL as a quoted number and is not bound
                    // as a parameter. Convert.ToInt16 yields the enum member's underlying value,
                    // so a member with value 1 becomes '1'. Because this branch already requires
                    // Success or Failure, asking for any other status leaves the non-batch branch
                    // with no rows.
                    queryWithRowNumber.Append(" and NotificationAudit_NotificationStatus = '"
                        + Convert.ToInt16(notificationAuditSearchCondition.NotificationStatus,
                          CultureInfo.InvariantCulture) + "' ");
                }
            }
            // This branch covers audits tied to a batch. For these, the batch's dispatched status
            // counts, not the audit's own notification status.
            queryWithRowNumber.Append(" or (NotificationAudit_NotificationBatchId is Not Null and NotificationBatch_DispatchedStatus in ('"
                                      + Convert.ToInt16(DispatchStatus.Completed, CultureInfo.InvariantCulture)
                                      + "','" + Convert.ToInt16(DispatchStatus.Failure, CultureInfo.InvariantCulture)
                                      + "')");
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationDispatchId))
            {
                // The same dispatch id test as in the non-batch branch, here limited to batch
                // audits whose batch has completed or failed.
                queryWithRowNumber.Append(" and NotificationDispatch_Id = @notificationDispatchId ");
            }
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationFailureId))
            {
                // The same failure id test, repeated inside the batch branch so that a failure id
                // narrows both kinds of audit alike.
                queryWithRowNumber.Append(" AND NotificationAuditFailure_Id = @notificationFailureId ");
            }
            if (notificationAuditSearchCondition != null)
            {
                if (notificationAuditSearchCondition.NotificationStatus.HasValue)
                {
                    // A batch audit counts as successful when it has no failure row, and as failed
                    // when it has one. This matches the way GetNotificationAuditDetailsFromReader
                    // later sets NotificationStatus.
                    if (notificationAuditSearchCondition.NotificationStatus.Equals(NotificationStatus.Success))
                    {
                        queryWithRowNumber.Append(" AND NotificationAuditFailure_Id is Null");
                    }
                    else
                    {
                        // Every requested status other than Success lands here. So any status, and
                        // not only Failure, selects the batch audits that do have a failure row.
                        queryWithRowNumber.Append(" AND NotificationAuditFailure_Id is not Null");
                    }
                }
            }
            // Closes the batch branch and the outer group. Any condition appended after this
            // applies to both branches.
            queryWithRowNumber.Append("))");

            // A new Database object is created on every call from the connection string read out
            // of configuration, and nothing is cached on the class between calls.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            // The command comes from the database's provider factory and is not yet tied to a
            // connection; database.ExecuteReader runs it later. SetSearchConditions gets this
            // command through an as-cast to SqlCommand and adds parameters to it, so the factory
            // must hand out SqlCommand objects.
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            // Each named parameter is added once, even though both OR branches refer to it. SQL
            // Server lets one named parameter appear many times in a statement.
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationDispatchId))
            {
                // GetSqlParameter sets only the name and the value, so SqlClient infers the
                // parameter type from the string. The name must match the placeholder written into
                // both OR branches above exactly, or the statement fails at run time with an
                // undeclared variable.
                dbCommand.Parameters.Add(GetSqlParameter("@notificationDispatchId", notificationAuditSearchCondition.NotificationDispatchId));
            }
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationFailureId))
            {
                // Bound under the same condition that wrote the failure id placeholder above, so
                // the text and the parameter list stay in step.
                dbCommand.Parameters.Add(GetSqlParameter("@notificationFailureId", notificationAuditSearchCondition.NotificationFailureId));
            }

            // add filters
            SetSearchConditions(notificationAuditSearchCondition, queryWithRowNumber, dbCommand as SqlCommand);
            // SetSearchConditions must already have run when the wrapper below copies
            // queryWithRowNumber with ToString. Any filter appended after that copy would never
            // reach the command text, even though its parameter would sit on the command.
            StringBuilder batchQuery = new StringBuilder();
            // Paging works on the RowNumber alias, which is numbered from 1. For PageNumber 3 and
            // PageSize 20 this gives RowNumber 41 to 60. With PageNumber 0 no bound is added and
            // every matching row is returned.
            if (notificationAuditSearchCondition.PageNumber > 0)
            {
                batchQuery.Append(" where RowNumber >= " + ((notificationAuditSearchCondition.PageNumber - 1) * notificationAuditSearchCondition.PageSize + 1));
            }
            // The upper bound is added only when both PageSize and PageNumber are positive. If
            // PageSize is 0 and PageNumber is positive, only the lower bound holds: 1 for page 1,
            // since (1 - 1) * 0 + 1 = 1.
            if (notificationAuditSearchCondition.PageSize * notificationAuditSearchCondition.PageNumber > 0)
            {
                // Uses "and" when the lower bound already opened the WHERE clause, and starts the
                // clause otherwise.
                batchQuery.Append(batchQuery.Length > 0 ? " and " : " where");
                // PageSize * PageNumber is the last row number of the requested page. For
                // PageNumber 1 and PageSize 25 the lower bound is 1 and this upper bound is 25, so
                // the page holds rows 1 to 25. Both bounds are written as literal numbers, not
                // parameters.
                batchQuery.Append(" RowNumber <= " + (notificationAuditSearchCondition.PageSize * notificationAuditSearchCondition.PageNumber));
            }

            // The numbered query is wrapped as a derived table because SQL Server cannot filter on
            // a ROW_NUMBER alias in the same SELECT that defines it. The wrapper is inserted at
            // position 0 so the paging text built above becomes its WHERE clause.
            batchQuery.Insert(0, "Select * from (" + queryWithRowNumber.ToString() + ") as NotificationAuditDetails");

            // The command text is now the wrapped and paged query. The parameters added earlier
            // stay on the command and bind to the placeholders inside the derived table.
            dbCommand.CommandText = batchQuery.ToString();

            dbCommand.CommandType = CommandType.Text;



            // Returning inside the using block still disposes the reader.
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                // Each row is turned into a full audit, including any XML deserialization for a
                // failure row, before the duplicate check below. Rows whose key is already present
                // are still read in full and then dropped.
                while (reader.Read())
                {
                    // One audit can produce several rows because of the outer joins to dispatch
                    // and failure. Rows are therefore collapsed below.
                    NotificationAudit notificationAudit = GetNotificationAuditDetailsFromReader(reader);
                    // The result is keyed by destination id, and the first row for each key wins.
                    // An audit whose content and destination types match no branch has no
                    // destination, so it is left out of the result.
                    if (notificationAudit.NotificationDestination != null && !notificationAudits.ContainsKey(notificationAudit.NotificationDestination.NotificationDestinationId))
                    notificationAudits.Add(notificationAudit.NotificationDestination.NotificationDestinationId, notificationAudit);
                }
                // An empty dictionary comes back when no row matched, or when no matching row
                // produced a destination.
                return notificationAudits;
            }

        }

        /// <summary>
        /// Appends AND conditions to the query and adds the matching parameters to the command. The
        /// query text and the parameter list must be changed together.
        /// </summary>
        private static void SetSearchConditions(NotificationAuditSearchCondition notificationAuditSearchCondition, StringBuilder queryWithRowNumber, SqlCommand command)
        {
            // A null condition adds nothing and leaves the query and the command as the caller
            // built them. Every condition here starts with and, so it joins correctly only after a
            // complete WHERE clause; both callers append these filters after closing their OR
            // group, which makes each filter apply to both branches.
            if (notificationAuditSearchCondition != null)
            {
                if (!string.IsNullOrEmpty(notificationAuditSearchCondition.TenantId))
                {
                    // A single tenant and a tenant list can both be given. Both conditions are
                    // then ANDed, so only tenants present in both survive.
                    queryWithRowNumber.Append(" and NotificationAudit_TenantId = @tenantId");
                    // The tenant id is bound as a parameter, with its SQL type inferred from the
                    // string value.
                    command.Parameters.Add(GetSqlParameter("@tenantId", notificationAuditSearchCondition.TenantId));
                }
                if (notificationAuditSearchCondition.TenantIds != null
                    && notificationAuditSearchCondition.TenantIds.Length > 0)
                {
                    // The generated names follow the form @tenantIds0, @tenantIds1, and so on.
                    // AddInParameters must use the same prefix so every name is bound.
                    queryWithRowNumber.Append(" and NotificationAudit_TenantId in (" + GetInParameterNames("@tenantIds", notificationAuditSearchCondition.TenantIds) + ")");
                    // Each tenant id becomes its own parameter, so the values never enter the SQL
                    // text. A null entry in the array is bound as an empty string by
                    // AddInParameters.
                    AddInParameters("@tenantIds", notificationAuditSearchCondition.TenantIds, command);
                }
                if (notificationAuditSearchCondition.StartDate.HasValue)
                {
                    // The bounds are inclusive and compare against the full CreatedOn timestamp.
                    // An EndDate at midnight therefore leaves out the rest of that day.
                    queryWithRowNumber.Append(" and NotificationAudit_CreatedOn >= @startDate ");
                    // HasValue was checked, so the boxed value is a DateTime and is compared
                    // directly with the CreatedOn column, time of day included.
                    command.Parameters.Add(GetSqlParameter("@startDate", notificationAuditSearchCondition.StartDate));
                }
                if (notificationAuditSearchCondition.EndDate.HasValue)
                {
                    // With both dates set the filter is an inclusive range. An EndDate earlier
                    // than StartDate matches nothing.
                    queryWithRowNumber.Append(" and NotificationAudit_CreatedOn <= @endDate ");
                    command.Parameters.Add(GetSqlParameter("@endDate", notificationAuditSearchCondition.EndDate));
                }
                // A single ContentType takes precedence, and ContentTypes is read only when no
                // single value is given.
                if (notificationAuditSearchCondition.ContentType.HasValue)
                {
                    queryWithRowNumber.Append(" and NotificationAudit_NotificationContentType = @contentType ");
                    // Convert.ToInt32 turns the nullable enum into its underlying number, so the
                    // column is compared with an int parameter.
                    command.Parameters.Add(GetSqlParameter("@contentType", Convert.ToInt32(notificationAuditSearchCondition.ContentType, CultureInfo.InvariantCulture)));
                }
                else if (notificationAuditSearchCondition.ContentTypes != null)
                {
                    // The enum values are written into the SQL as quoted integers, for example IN
                    // ('1','3'). An empty collection yields IN (''), which matches no integer
                    // type.
                    queryWithRowNumber.Append(" and NotificationAudit_NotificationContentType in ('");
                    IEnumerable<int> contentTypes = notificationAuditSearchCondition.ContentTypes.Select(ct => (int)ct);
                    // String.Join puts ',' between the numbers, and this Append closes the last
                    // quote and the list. With types 2 and 5 the text reads in ('2','5'). The
                    // numbers come from enum members and are written into the text rather than
                    // bound.
                    queryWithRowNumber.Append(String.Join("','", contentTypes) + "') ");
                }
                // The same precedence applies here: a single DestinationType wins over the
                // DestinationTypes list.
                if (notificationAuditSearchCondition.DestinationType.HasValue)
                {
                    queryWithRowNumber.Append(" and NotificationAudit_NotificationDispatchType = @dispatchType ");
                    // The destination type is compared with the column named DispatchType, which
                    // LogPreNotification fills from NotificationDestinationType.
                    command.Parameters.Add(GetSqlParameter("@dispatchType", Convert.ToInt32(notificationAuditSearchCondition.DestinationType, CultureInfo.InvariantCulture)));
                }
                else if (notificationAuditSearchCondition.DestinationTypes != null)
                {
                    queryWithRowNumber.Append(" and NotificationAudit_NotificationDispatchType in ('");
                    IEnumerable<int> destinationTypes = notificationAuditSearchCondition.DestinationTypes.Select(dt => (int)dt);
                    // Works like the content type list: the values are joined into quoted
                    // literals, and an empty list gives in ('') and matches no row.
                    queryWithRowNumber.Append(String.Join("','", destinationTypes) + "') ");
                }
                if (!string.IsNullOrEmpty(notificationAuditSearchCondition.TrackId))
                {
                    // A track id can sit on either the failure row or the dispatch row, so both
                    // are checked with the same parameter.
                    queryWithRowNumber.Append(" and ( NotificationAuditFailure_TrackId = @trackId or NotificationDispatch_TrackId = @trackId) ");
                    // One parameter serves both placeholders in the OR test, so the failure row
                    // and the dispatch row are checked against the same value.
                    command.Parameters.Add(GetSqlParameter("@trackId", notificationAuditSearchCondition.TrackId));

                }
                //check the NotificationMaster_Id in NotificationMaster table
                if (!string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationId))
                {
                    // The search's NotificationId is compared with NotificationMaster_Id, reached
                    // through NotificationDetails. It is not compared with the audit's own
                    // NotificationId column, which the join matches against
                    // NotificationDetails_Id.
                    queryWithRowNumber.Append(" and NotificationMaster_Id = @NotificationMaster_Id ");
                    command.Parameters.Add(GetSqlParameter("@NotificationMaster_Id", notificationAuditSearchCondition.NotificationId));
                }
                if (!string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationName))
                {
                    // The name is wrapped in wildcards for a substring match. Any % or _ typed by
                    // the caller also acts as a LIKE wildcard.
                    queryWithRowNumber.Append(" and NotificationMaster_Name like '%' + @notificationName + '%'");
                    // The '%' concatenation happens inside SQL, so the name is still passed as a
                    // bound value. A name of abc matches any master name that contains abc
                    // anywhere.
                    command.Parameters.Add(GetSqlParameter("@notificationName", notificationAuditSearchCondition.NotificationName));
                }
                if (!string.IsNullOrEmpty(notificationAuditSearchCondition.UserId))
                {
                    // CreatedBy is matched as a substring, not compared for equality.
                    queryWithRowNumber.Append(" and NotificationAudit_CreatedBy like '%' + @userId + '%'");
                    // As with the name, the value is bound and wrapped in wildcards inside SQL. A
                    // user id of 12 therefore also matches created-by values such as 312 or 120.
                    command.Parameters.Add(GetSqlParameter("@userId", notificationAuditSearchCondition.UserId));
                }
            }
        }

        /// <summary>
        /// is is the method for saving notification audit details
        /// This method will add the notification audit details in the table
        /// </summary>
        /// <param name="notificationAudit">return notification audit offline details</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a new notification audit details using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string LogPreNotification(NotificationAudit notificationAudit)
        {
            // NotificationId and CreatedBy are required. TenantId and the other values are passed
            // as given.
            if (notificationAudit == null)
            {
                // Only this check names the parameter. The two checks below throw
                // ArgumentException without a parameter name.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Audit Details is null."), "notificationAudit");
            }
            if (String.IsNullOrEmpty(notificationAudit.NotificationId))
            {
                // NotificationId is stored in NotificationAudit_NotificationId, which the audit
                // search inner-joins to NotificationDetails_Id. An id with no matching details row
                // leaves the audit out of every search.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(notificationAudit.CreatedBy))
            {
                // CreatedBy is later matched as a substring by the UserId filter in
                // SetSearchConditions.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Created By is null or empty."));
            }

            // The OUTPUT clause returns the generated audit id as a one-row result set. That is
            // why the command is run with ExecuteReader and not ExecuteNonQuery.
            String query = " insert into NotificationAudit(NotificationAudit_NotificationContentType, NotificationAudit_NotificationDispatchType, NotificationAudit_NotificationId, NotificationAudit_NotificationStatus, NotificationAudit_CreatedOn, NotificationAudit_CreatedBy, NotificationAudit_NotificationBatchCount, NotificationAudit_Status, NotificationAudit_TenantId) " +
                " OUTPUT Inserted.NotificationAudit_Id values (@NotificationAudit_NotificationContentType, @NotificationAudit_NotificationDispatchType, @NotificationAudit_NotificationId, @NotificationAudit_NotificationStatus, @NotificationAudit_CreatedOn, @NotificationAudit_CreatedBy, @NotificationAudit_NotificationBatchCount, @NotificationAudit_Status, @NotificationAudit_TenantId)";

            // Like every writer here, this builds a new Database object and a new command per
            // call, and nothing is shared between calls.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            // out put parameter

            SqlParameter notificationAuditId = new SqlParameter();
            // Holds the generated id as an output parameter, though the id itself is read from the
            // result set below.
            notificationAuditId.ParameterName = "NotificationAudit_Id";
            notificationAuditId.Direction = ParameterDirection.Output;
            notificationAuditId.DbType = DbType.Guid;
            dbCommand.Parameters.Add(notificationAuditId);


            SqlParameter notificationIdParameter = new SqlParameter();
            notificationIdParameter.ParameterName = "@NotificationAudit_NotificationId";
            notificationIdParameter.Value = notificationAudit.NotificationId;
            dbCommand.Parameters.Add(notificationIdParameter);
            SqlParameter contentTypeParameter = new SqlParameter();
            contentTypeParameter.ParameterName = "@NotificationAudit_NotificationContentType";
            // The enum is assigned as the parameter value directly. The readers convert the column
            // back with Convert.ToInt32 and Enum.ToObject, so the stored value is expected to be
            // the enum's number.
            contentTypeParameter.Value = notificationAudit.NotificationContentType;
            dbCommand.Parameters.Add(contentTypeParameter);
            SqlParameter typeparameter = new SqlParameter();
            typeparameter.ParameterName = "@NotificationAudit_NotificationDispatchType";
            // NotificationDestinationType is stored in the DispatchType column, which the
            // DestinationType and DestinationTypes filters of SetSearchConditions test.
            typeparameter.Value = notificationAudit.NotificationDestinationType;
            dbCommand.Parameters.Add(typeparameter);
            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@NotificationAudit_NotificationStatus";
            // This stored status decides whether a non-batch audit shows up in the audit search,
            // which keeps only Success and Failure. An audit logged with any other status stays
            // out of the search until UpdateNotificationAuditDetailsStatus changes it.
            statusParameter.Value = notificationAudit.NotificationStatus;
            dbCommand.Parameters.Add(statusParameter);

            SqlParameter createdByParamter = new SqlParameter();
            createdByParamter.ParameterName = "@NotificationAudit_CreatedBy";
            // Stored as given, after the empty check above.
            createdByParamter.Value = notificationAudit.CreatedBy;
            dbCommand.Parameters.Add(createdByParamter);

            SqlParameter createdDateParamter = new SqlParameter();
            createdDateParamter.ParameterName = "@NotificationAudit_CreatedOn";
            // The time comes from the application server's local clock, not the database clock.
            createdDateParamter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdDateParamter);

            SqlParameter batchCountParamter = new SqlParameter();
            batchCountParamter.ParameterName = "@NotificationAudit_NotificationBatchCount";
            // A BatchCount of zero or less is stored as NULL. The audit reader reads it back only
            // when a batch id is present.
            if (notificationAudit.BatchCount > 0)
            {
                // For example a BatchCount of 40 is stored as 40, and the audit reader reads it
                // back as 40 once the audit has a batch id.
                batchCountParamter.Value = notificationAudit.BatchCount;
            }
            else
            {
                batchCountParamter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(batchCountParamter);

            SqlParameter statusInsert = new SqlParameter();
            statusInsert.ParameterName = "@NotificationAudit_Status";
            // Only audits whose Status column equals 1 are returned by the search and count
            // queries, so the value stored here decides whether the audit is listed at all.
            statusInsert.Value = notificationAudit.Status;
            dbCommand.Parameters.Add(statusInsert);

            SqlParameter tenantIdParam = new SqlParameter();
            tenantIdParam.ParameterName = "@NotificationAudit_TenantId";
            // TenantId is not checked. The tenant filters of SetSearchConditions compare against
            // this column.
            tenantIdParam.Value = notificationAudit.TenantId;
            dbCommand.Parameters.Add(tenantIdParam);

            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                // Only the first row is read, since a single-row insert produces one OUTPUT row.
                // An empty string means no row came back.
                while (reader.Read())
                {
                    // GetGuid requires the first result column to be a GUID. Guid.ToString gives
                    // the 36-character hyphenated form, and that string is what the caller passes
                    // back as the audit id.
                    Guid auditId = reader.GetGuid(0);
                    return auditId.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// This is the method for updating notification audit details status
        /// </summary>
        /// <param name="notificationAuditId">Notification Audit Identifier</param>
        /// <param name="notificationStatus">Notification Status</param>
        /// <param name="notificationAuditUpdatedBy">Notification Updated By</param>
        /// <remarks>
        /// You should update a notification audit details status using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public void UpdateNotificationAuditDetailsStatus(string notificationAuditId, NotificationStatus notificationStatus, string notificationAuditUpdatedBy)
        {
            // Only the audit id is checked. The status and updatedBy are passed on to DbHelper
            // without checks.
            if (String.IsNullOrEmpty(notificationAuditId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Audit Identifier is null or empty."), "notificationAuditId");
            }
            // Only the status and the update stamp change. If the id matches no row, the update is
            // a silent no-op.
            String query = " update NotificationAudit set NotificationAudit_NotificationStatus = @NotificationAudit_NotificationStatus, NotificationAudit_UpdatedOn = @NotificationAudit_UpdatedOn, NotificationAudit_UpdatedBy = @NotificationAudit_UpdatedBy where NotificationAudit_Id = @NotificationAudit_Id ";

            // Opens a fresh Database for this single update.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;
            // Parameters here go through DbHelper, which fits the command from the provider
            // factory. Some other methods in this class build SqlParameter objects directly.
            DbHelper.AddParameter("@NotificationAudit_Id", notificationAuditId, database, dbCommand);
            // The status is handed to DbHelper as the enum value. The search queries compare this
            // column with the numbers of Success and Failure, so the status set here decides
            // whether a non-batch audit becomes visible.
            DbHelper.AddParameter("@NotificationAudit_NotificationStatus", notificationStatus, database, dbCommand);
            DbHelper.AddParameter("@NotificationAudit_UpdatedBy", notificationAuditUpdatedBy, database, dbCommand);
            // UpdatedOn takes the application's local time, the same clock LogPreNotification used
            // for CreatedOn.
            DbHelper.AddParameter("@NotificationAudit_UpdatedOn", DateTime.Now, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// this method is the notification content saving method
        /// this method helps to add a notification content into the notification content table
        /// </summary>
        /// <param name="notificationContent">Notification Content</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a notification content by using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddNotificationContent(INotificationContent notificationContent)
        {
            // NotificationAuditId, CreatedBy and UpdatedBy are required. The content id itself is
            // not checked here.
            if (notificationContent == null)
            {
                // The null check comes first so that the property checks that follow cannot
                // dereference null.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Details is null."), "notificationContent");
            }
            if (String.IsNullOrEmpty(notificationContent.NotificationAuditId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Audit Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(notificationContent.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content created by is null or empty."));
            }
            if (String.IsNullOrEmpty(notificationContent.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content updated by is null or empty."));
            }
            // The content id is written as given and is not generated by the database, so the
            // caller chooses it. GetNotificationContentDetails later looks content up by this id,
            // and the typed text, file or system row must reuse it.
            String query = "insert into NotificationContent(NotificationContent_Id, NotificationContent_TemplateId, NotificationContent_NotificationAuditId," +
                    "NotificationContent_CreatedOn,NotificationContent_CreatedBy,NotificationContent_UpdatedOn,NotificationContent_UpdatedBy,NotificationContent_Status) " +
                    " values(@contentId, @templateId, @notificationAuditId," +
                    "@NotificationContent_CreatedOn,@NotificationContent_CreatedBy,@NotificationContent_UpdatedOn,@NotificationContent_UpdatedBy,@NotificationContent_Status) ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter idParameter = new SqlParameter();
            idParameter.ParameterName = "@contentId";
            // NotificationContentId is not checked, so whatever value it holds reaches the insert
            // unchanged.
            idParameter.Value = notificationContent.NotificationContentId;
            dbCommand.Parameters.Add(idParameter);
            SqlParameter templateIdParameter = new SqlParameter();
            templateIdParameter.ParameterName = "@templateId";
            // Content without a template, or whose template has no id, stores a NULL template id.
            if (notificationContent.Template != null
                && !String.IsNullOrEmpty(notificationContent.Template.TemplateId))
            {
                // The template id is the only value taken from the nested Template object.
                templateIdParameter.Value = notificationContent.Template.TemplateId;
            }
            else
            {
                templateIdParameter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(templateIdParameter);
            SqlParameter auditIdParameter = new SqlParameter();
            auditIdParameter.ParameterName = "@notificationAuditId";
            // Ties the content row to its audit. GetNotificationContentDetailsFromReader copies
            // this column back into NotificationAuditId.
            auditIdParameter.Value = notificationContent.NotificationAuditId;
            dbCommand.Parameters.Add(auditIdParameter);

            SqlParameter notificationContentCreatedOnParameter = new SqlParameter();
            notificationContentCreatedOnParameter.ParameterName = "@NotificationContent_CreatedOn";
            // CreatedOn and UpdatedOn come from two separate DateTime.Now calls, so on a new row
            // they can differ by a few ticks.
            notificationContentCreatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(notificationContentCreatedOnParameter);

            SqlParameter notificationContentCreatedByParameter = new SqlParameter();
            notificationContentCreatedByParameter.ParameterName = "@NotificationContent_CreatedBy";
            notificationContentCreatedByParameter.Value = notificationContent.CreatedBy;
            dbCommand.Parameters.Add(notificationContentCreatedByParameter);
            SqlParameter notificationContentUpdatedOnParameter = new SqlParameter();
            notificationContentUpdatedOnParameter.ParameterName = "@NotificationContent_UpdatedOn";
            notificationContentUpdatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(notificationContentUpdatedOnParameter);

            SqlParameter notificationContentUpdatedByParameter = new SqlParameter();
            notificationContentUpdatedByParameter.ParameterName = "@NotificationContent_UpdatedBy";
            notificationContentUpdatedByParameter.Value = notificationContent.UpdatedBy;
            dbCommand.Parameters.Add(notificationContentUpdatedByParameter);

            SqlParameter notificationContentStatusParameter = new SqlParameter();
            notificationContentStatusParameter.ParameterName = "@NotificationContent_Status";
            // Unlike AddNotificationContentAndDispatch, this stores the Status carried by the
            // content object.
            notificationContentStatusParameter.Value = notificationContent.Status;
            dbCommand.Parameters.Add(notificationContentStatusParameter);
            // The content id is returned only when the insert reported affected rows. Otherwise an
            // empty string is returned.
            if (database.ExecuteNonQuery(dbCommand) > 0)
            {
                // ExecuteNonQuery gives 1 for the single inserted row, so a normal insert returns
                // the caller's content id.
                return notificationContent.NotificationContentId;
            }

            return String.Empty;
        }

        /// <summary>
        /// this method is the notification content saving method along with notification destination
        /// this method helps to add a notification content into the notification content table
        /// after adding notification content table, it will add a notification destination for this notification
        /// </summary>
        /// <param name="notificationContent">Notification Content</param>
        /// <param name="notificationDestination">Nnotification Destination</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a notification content by using below queries
        /// 1. insert into NotificationContent
        /// 2. insert into NotificationDispatch
        /// </remarks>
        public string AddNotificationContentAndDispatch(INotificationContent notificationContent, INotificationDestination notificationDestination)
        {

            // Both arguments are dereferenced without a null check, so a null argument throws
            // NullReferenceException and not ArgumentException.
            if (String.IsNullOrEmpty(notificationContent.NotificationAuditId))
            {
                // These checks cover the content's audit id and user fields and the destination's
                // user fields. Neither the content id nor the destination id is checked.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Audit Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(notificationContent.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content created by is null or empty."));
            }
            if (String.IsNullOrEmpty(notificationContent.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content updated by is null or empty."));
            }
            if (String.IsNullOrEmpty(notificationDestination.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification destination created by is null or empty."));
            }
            if (String.IsNullOrEmpty(notificationDestination.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification destination updated by is null or empty."));
            }
            // The content insert and the dispatch insert are sent as one batch in a single
            // command, with the content insert first. A ROWLOCK hint is set on each.
            StringBuilder query = new StringBuilder("insert into NotificationContent With (rowlock) (NotificationContent_Id, NotificationContent_TemplateId, NotificationContent_NotificationAuditId," +
                    "NotificationContent_CreatedOn,NotificationContent_CreatedBy,NotificationContent_UpdatedOn,NotificationContent_UpdatedBy,NotificationContent_Status) ")
            .Append(" values(@contentId, @templateId, @notificationAuditId," +
                    "@NotificationContent_CreatedOn,@NotificationContent_CreatedBy,@NotificationContent_UpdatedOn,@NotificationContent_UpdatedBy,@NotificationContent_Status) ");

            // The dispatch row takes its audit id from the destination object, not from the
            // content. Each row therefore points at whatever audit id its own object carries.
            query.Append(" insert into NotificationDispatch With (rowlock) (NotificationDispatch_Id, NotificationDispatch_NotificationAuditId,NotificationDispatch_CreatedOn,NotificationDispatch_CreatedBy,NotificationDispatch_UpdatedOn,NotificationDispatch_UpdatedBy,NotificationDispatch_Status,NotificationDispatch_TrackId) " +
                   " values(@NotificationDispatch_Id, @NotificationDispatch_NotificationAuditId,@NotificationDispatch_CreatedOn,@NotificationDispatch_CreatedBy,@NotificationDispatch_UpdatedOn,@NotificationDispatch_UpdatedBy,@NotificationDispatch_Status,@NotificationDispatch_TrackId) ");

            // One command carries both inserts, so both are sent together in a single execution.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            #region NotificationContentParameters

            // The content and dispatch parameters share one command, so their names must stay
            // distinct; the two sets use different prefixes for that.
            DbHelper.AddParameter("@contentId", notificationContent.NotificationContentId, database, dbCommand);
            if (notificationContent.Template != null
                && !String.IsNullOrEmpty(notificationContent.Template.TemplateId))
            {
                DbHelper.AddParameter("@templateId", notificationContent.Template.TemplateId, database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@templateId", DBNull.Value, database, dbCommand);
            }
            DbHelper.AddParameter("@notificationAuditId", notificationContent.NotificationAuditId, database, dbCommand);
            DbHelper.AddParameter("@NotificationContent_CreatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@NotificationContent_CreatedBy", notificationContent.CreatedBy, database, dbCommand);
            DbHelper.AddParameter("@NotificationContent_UpdatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@NotificationContent_UpdatedBy", notificationContent.UpdatedBy, database, dbCommand);
            // The combined insert always stores Status = true and ignores the Status of the passed
            // objects. AddNotificationContent stores the object's own Status.
            DbHelper.AddParameter("@NotificationContent_Status", true, database, dbCommand);
            #endregion

            #region NotificationDispatchParameters
            // The destination id becomes NotificationDispatch_Id. The audit search returns that
            // value, and FillNotificationContentDestinationDetails uses it as both the content id
            // and the destination id for audits without a failure.
            DbHelper.AddParameter("@NotificationDispatch_Id", notificationDestination.NotificationDestinationId, database, dbCommand);
            DbHelper.AddParameter("@NotificationDispatch_NotificationAuditId", notificationDestination.NotificationAuditId, database, dbCommand);
            DbHelper.AddParameter("@NotificationDispatch_CreatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@NotificationDispatch_CreatedBy", notificationDestination.CreatedBy, database, dbCommand);
            DbHelper.AddParameter("@NotificationDispatch_UpdatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@NotificationDispatch_UpdatedBy", notificationDestination.UpdatedBy, database, dbCommand);
            // Dispatch status is fixed to true here, as it is for the content row.
            DbHelper.AddParameter("@NotificationDispatch_Status", true, database, dbCommand);
            // An empty track id is stored as NULL, so searches by track id never match it.
            if (String.IsNullOrEmpty(notificationDestination.TrackId))
            {
                DbHelper.AddParameter("@NotificationDispatch_TrackId", DBNull.Value, database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@NotificationDispatch_TrackId", notificationDestination.TrackId, database, dbCommand);
            }
            #endregion

            // ExecuteNonQuery sums the rows from both statements. So any positive count returns
            // the content id.
            if (database.ExecuteNonQuery(dbCommand) > 0)
            {
                return notificationContent.NotificationContentId;
            }

            return String.Empty;
        }

        /// <summary>
        /// This method is for adding text content details into notification content and then to text content notification
        /// this method helps to add a text message content into the notification content table
        /// after adding notification content table, it will add a text message content for this notification
        /// </summary>
        /// <param name="textMessageContent">Text Message Notification Content</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a text message content by using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddTextMessageContent(TextMessageContent textMessageContent)
        {
            // ProcessedContent is required, but Content and Subject may be empty.
            if (textMessageContent == null)
            {
                // Only the null object throws with a parameter name. The later checks throw
                // without one.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Text Message Content Details is null."), "textMessageContent");
            }
            if (String.IsNullOrEmpty(textMessageContent.NotificationContentId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(textMessageContent.ProcessedContent))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Processed Content is null or empty."));
            }
            if (String.IsNullOrEmpty(textMessageContent.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Text Notification Content created by is null or empty."));
            }
            if (String.IsNullOrEmpty(textMessageContent.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Text Notification Content updated by is null or empty."));
            }

            // Only the TextNotificationContent row is written. The base NotificationContent row
            // with the same id must come from AddNotificationContent or
            // AddNotificationContentAndDispatch, because GetNotificationContentDetails starts from
            // NotificationContent and only left-joins this table.
            String query = "insert into TextNotificationContent(TextNotificationContent_NotificationContentId, TextNotificationContent_Content, TextNotificationContent_ProcessedContent, TextNotificationContent_AttachmentFileFolderPath, TextNotificationContent_AttachmentFiles," +
                   "TextNotificationContent_CreatedOn,TextNotificationContent_CreatedBy,TextNotificationContent_UpdatedOn,TextNotificationContent_UpdatedBy,TextNotificationContent_Status, TextNotificationContent_Subject) " +
                   " values(@TextNotificationContent_NotificationContentId, @TextNotificationContent_Content, @TextNotificationContent_ProcessedContent, @TextNotificationContent_AttachmentFileFolderPath, @TextNotificationContent_AttachmentFiles," +
                   "@TextNotificationContent_CreatedOn,@TextNotificationContent_CreatedBy,@TextNotificationContent_UpdatedOn,@TextNotificationContent_UpdatedBy, @TextNotificationContent_Status, @TextNotificationContent_Subject) ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter notificationIdParameter = new SqlParameter();
            notificationIdParameter.ParameterName = "@TextNotificationContent_NotificationContentId";
            // This id is the join key to NotificationContent_Id in GetNotificationContentDetails.
            notificationIdParameter.Value = textMessageContent.NotificationContentId;
            dbCommand.Parameters.Add(notificationIdParameter);

            SqlParameter contentParamter = new SqlParameter();
            contentParamter.ParameterName = "@TextNotificationContent_Content";
            // Content is held as an object and converted with ToString. A null or empty result is
            // stored as NULL.
            if (textMessageContent.Content != null && !string.IsNullOrEmpty(textMessageContent.Content.ToString()))
            {
                // For a StringBuilder, which is what the reader puts into Content, ToString gives
                // the whole text built up in it.
                contentParamter.Value = textMessageContent.Content.ToString();
            }
            else
            {
                contentParamter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(contentParamter);

            SqlParameter processedContentParamter = new SqlParameter();
            processedContentParamter.ParameterName = "@TextNotificationContent_ProcessedContent";
            // The processed text is stored unchanged and read back into ProcessedContent by
            // GetTextNotificationContentDetailsFromReader.
            processedContentParamter.Value = textMessageContent.ProcessedContent;
            dbCommand.Parameters.Add(processedContentParamter);

            SqlParameter attachmentFilePathParamter = new SqlParameter();
            attachmentFilePathParamter.ParameterName = "@TextNotificationContent_AttachmentFileFolderPath";
            // An empty folder path is stored as NULL. The reader turns NULL back into an empty
            // string, not null.
            if (string.IsNullOrEmpty(textMessageContent.AttachmentFileFolderPath))
            {
                attachmentFilePathParamter.Value = DBNull.Value;
            }
            else
            {
                attachmentFilePathParamter.Value = textMessageContent.AttachmentFileFolderPath;
            }
            dbCommand.Parameters.Add(attachmentFilePathParamter);

            SqlParameter attachmentFilesParamter = new SqlParameter();
            attachmentFilesParamter.ParameterName = "@TextNotificationContent_AttachmentFiles";
            // Attachment names are stored as one comma-joined string. For example,
            // {"a.pdf","b.txt"} becomes "a.pdf,b.txt", and the reader splits it back on commas.
            if (textMessageContent.AttachmentFiles != null && textMessageContent.AttachmentFiles.Length > 0)
            {
                attachmentFilesParamter.Value = String.Join(",", textMessageContent.AttachmentFiles);
            }
            else
            {
                attachmentFilesParamter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(attachmentFilesParamter);

            SqlParameter createdOnParamter = new SqlParameter();
            createdOnParamter.ParameterName = "@TextNotificationContent_CreatedOn";
            // CreatedOn and UpdatedOn are both set from the application clock at insert time.
            createdOnParamter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdOnParamter);

            SqlParameter createdByParamter = new SqlParameter();
            createdByParamter.ParameterName = "@TextNotificationContent_CreatedBy";
            createdByParamter.Value = textMessageContent.CreatedBy;
            dbCommand.Parameters.Add(createdByParamter);

            SqlParameter updatedOnParamter = new SqlParameter();
            updatedOnParamter.ParameterName = "@TextNotificationContent_UpdatedOn";
            updatedOnParamter.Value = DateTime.Now;
            dbCommand.Parameters.Add(updatedOnParamter);

            SqlParameter updatedByParamter = new SqlParameter();
            updatedByParamter.ParameterName = "@TextNotificationContent_UpdatedBy";
            updatedByParamter.Value = textMessageContent.UpdatedBy;
            dbCommand.Parameters.Add(updatedByParamter);

            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@TextNotificationContent_Status";
            // Status comes from the object here. The combined insert with an email dispatch fixes
            // it to true instead.
            statusParameter.Value = textMessageContent.Status;
            dbCommand.Parameters.Add(statusParameter);

            SqlParameter subjectPrameter = new SqlParameter();
            subjectPrameter.ParameterName = "@TextNotificationContent_Subject";
            // Subject is passed without a null check, and the reader turns a NULL subject into an
            // empty string.
            subjectPrameter.Value = textMessageContent.Subject;
            dbCommand.Parameters.Add(subjectPrameter);
            // The row count is not checked, so the id is returned whether or not a row was
            // written.
            database.ExecuteNonQuery(dbCommand);
            // The caller's id is echoed back; no value is generated by the database.
            return textMessageContent.NotificationContentId;
        }

        /// <summary>
        /// This method is for adding File content details into notification content and then to File content notification
        /// this method helps to add a file message content into the notification content table
        /// after adding notification content table, it will add a file message content for this notification
        /// </summary>
        /// <param name="fileContent">File Notification Content</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a file content by using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddFileContent(FileContent fileContent)
        {
            // Only the null object throws with a parameter name. The content id and user checks
            // throw without one.
            if (fileContent == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "File Content Details is null."), "fileContent");
            }
            if (String.IsNullOrEmpty(fileContent.NotificationContentId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(fileContent.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "File Notification Content created by is null or empty."));
            }
            if (String.IsNullOrEmpty(fileContent.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "File Notification Content updated by is null or empty."));
            }

            // FileType, FilePath and FileName are optional. An empty value in any of them is
            // stored as NULL.
            String query = "insert into FileNotificationContent(FileNotificationContent_NotificationContentId, FileNotificationContent_FileType, FileNotificationContent_ArchivedFilePath, FileNotificationContent_FileName," +
                   "FileNotificationContent_CreatedOn,FileNotificationContent_CreatedBy,FileNotificationContent_UpdatedOn,FileNotificationContent_UpdatedBy,FileNotificationContent_Status) " +
                   " values(@FileNotificationContent_NotificationContentId, @FileNotificationContent_FileType, @FileNotificationContent_ArchivedFilePath,@FileNotificationContent_FileName," +
                   "@FileNotificationContent_CreatedOn,@FileNotificationContent_CreatedBy,@FileNotificationContent_UpdatedOn,@FileNotificationContent_UpdatedBy,@FileNotificationContent_Status)";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter notificationIdParameter = new SqlParameter();
            notificationIdParameter.ParameterName = "@FileNotificationContent_NotificationContentId";
            // Join key to NotificationContent_Id. A base NotificationContent row with this id must
            // exist for GetNotificationContentDetails to find the file row.
            notificationIdParameter.Value = fileContent.NotificationContentId;
            dbCommand.Parameters.Add(notificationIdParameter);

            SqlParameter fileTypeParamter = new SqlParameter();
            fileTypeParamter.ParameterName = "@FileNotificationContent_FileType";
            if (string.IsNullOrEmpty(fileContent.FileType))
            {
                fileTypeParamter.Value = DBNull.Value;
            }
            else
            {
                // The file type is kept as free text. The reader leaves FileType at its default
                // when the column is NULL.
                fileTypeParamter.Value = fileContent.FileType;
            }
            dbCommand.Parameters.Add(fileTypeParamter);

            SqlParameter filePathParameter = new SqlParameter();
            filePathParameter.ParameterName = "@FileNotificationContent_ArchivedFilePath";
            // FilePath is written to the ArchivedFilePath column.
            if (string.IsNullOrEmpty(fileContent.FilePath))
            {
                filePathParameter.Value = DBNull.Value;
            }
            else
            {
                filePathParameter.Value = fileContent.FilePath;
            }
            dbCommand.Parameters.Add(filePathParameter);


            SqlParameter fileNameParamter = new SqlParameter();
            fileNameParamter.ParameterName = "@FileNotificationContent_FileName";
            if (string.IsNullOrEmpty(fileContent.FileName))
            {
                fileNameParamter.Value = DBNull.Value;
            }
            else
            {
                // The reader reads FileName back only when the column is not empty.
                fileNameParamter.Value = fileContent.FileName;
            }
            dbCommand.Parameters.Add(fileNameParamter);

            SqlParameter createdOnParamter = new SqlParameter();
            createdOnParamter.ParameterName = "@FileNotificationContent_CreatedOn";
            // Both timestamps use the application clock.
            createdOnParamter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdOnParamter);

            SqlParameter createdByParamter = new SqlParameter();
            createdByParamter.ParameterName = "@FileNotificationContent_CreatedBy";
            createdByParamter.Value = fileContent.CreatedBy;
            dbCommand.Parameters.Add(createdByParamter);

            SqlParameter updatedOnParamter = new SqlParameter();
            updatedOnParamter.ParameterName = "@FileNotificationContent_UpdatedOn";
            updatedOnParamter.Value = DateTime.Now;
            dbCommand.Parameters.Add(updatedOnParamter);

            SqlParameter updatedByParamter = new SqlParameter();
            updatedByParamter.ParameterName = "@FileNotificationContent_UpdatedBy";
            updatedByParamter.Value = fileContent.UpdatedBy;
            dbCommand.Parameters.Add(updatedByParamter);

            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@FileNotificationContent_Status";
            // Status comes from the object, while AddFileContentAndDispatch always writes true.
            statusParameter.Value = fileContent.Status;
            dbCommand.Parameters.Add(statusParameter);

            // The affected row count is not checked, so the method returns the id even if nothing
            // was written.
            database.ExecuteNonQuery(dbCommand);

            return fileContent.NotificationContentId;
        }

        /// <summary>
        /// This method is for adding system content details into notification content and then to text content notification
        /// this method helps to add a system content content into the notification content table
        /// after adding notification content table, it will add a system notification content for this notification
        /// </summary>
        /// <param name="systemNotificationContent">System Notification Content</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a text message content by using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddSystemNotificationContent(SystemNotificationContent systemNotificationContent)
        {
            // Checks follow the same shape as for text content: the object, its id, the processed
            // text and both user fields.
            if (systemNotificationContent == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "System Notification Content Details is null."), "systemNotificationContent");
            }
            if (String.IsNullOrEmpty(systemNotificationContent.NotificationContentId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationContent.ProcessedContent))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Processed Content is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationContent.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "System Notification Content created by is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationContent.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "System Notification Content updated by is null or empty."));
            }

            // CreatedOn comes from GETDATE(), the database server's clock, while most other
            // inserts here pass DateTime.Now from the application. Timestamps from the two sources
            // can differ.
            String query = "insert into SystemNotificationContent(SystemNotificationContent_NotificationContentId, SystemNotificationContent_Content, SystemNotificationContent_ProcessedContent, SystemNotificationContent_CreatedOn, SystemNotificationContent_CreatedBy, SystemNotificationContent_Status) " +
                   " values(@SystemNotificationContent_NotificationContentId, @SystemNotificationContent_Content, @SystemNotificationContent_ProcessedContent, Getdate(),@SystemNotificationContent_CreatedBy,@SystemNotificationContent_Status) ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter notificationIdParameter = new SqlParameter();
            notificationIdParameter.ParameterName = "@SystemNotificationContent_NotificationContentId";
            // Join key to NotificationContent_Id in GetNotificationContentDetails.
            notificationIdParameter.Value = systemNotificationContent.NotificationContentId;
            dbCommand.Parameters.Add(notificationIdParameter);

            SqlParameter contentParamter = new SqlParameter();
            contentParamter.ParameterName = "@SystemNotificationContent_Content";
            if (systemNotificationContent.Content != null && !string.IsNullOrEmpty(systemNotificationContent.Content.ToString()))
            {
                // As with text content, a non-empty Content is stored through ToString and an
                // empty one as NULL.
                contentParamter.Value = systemNotificationContent.Content.ToString();
            }
            else
            {
                contentParamter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(contentParamter);

            SqlParameter processedContentParamter = new SqlParameter();
            processedContentParamter.ParameterName = "@SystemNotificationContent_ProcessedContent";
            // ProcessedContent is the one body value that is required, and it is read back
            // unchanged.
            processedContentParamter.Value = systemNotificationContent.ProcessedContent;
            dbCommand.Parameters.Add(processedContentParamter);

            SqlParameter createdByParamter = new SqlParameter();
            createdByParamter.ParameterName = "@SystemNotificationContent_CreatedBy";
            // CreatedBy is the only user column this insert writes.
            createdByParamter.Value = systemNotificationContent.CreatedBy;
            dbCommand.Parameters.Add(createdByParamter);

            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@SystemNotificationContent_Status";
            // Status is taken from the object.
            statusParameter.Value = systemNotificationContent.Status;
            dbCommand.Parameters.Add(statusParameter);

            // The row count is ignored and the content id is returned unconditionally.
            database.ExecuteNonQuery(dbCommand);

            return systemNotificationContent.NotificationContentId;
        }

        /// <summary>
        /// This method is for adding text content detials along with text notifcation destination
        /// this will add the text message content into the text notification content table
        /// after adding the content will add the notification destination details into the table
        /// </summary>
        /// <param name="textMessageContent">Text Notification Content</param>
        /// <param name="emailDestination">Email Notification Destination</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a text message content by using below queries
        /// 1. insert into TextNotificationContent
        /// 2. insert into EmailNotificationDispatch
        /// </remarks>
        public string AddTextMessageContentAndDispatch(TextMessageContent textMessageContent, EmailDestination emailDestination)
        {
            // The arguments are not null-checked first, so a null argument throws
            // NullReferenceException.
            if (string.IsNullOrEmpty(textMessageContent.NotificationContentId))
            {
                // The content checks come first, then the destination checks, so the first failing
                // check decides which ArgumentException is thrown.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(textMessageContent.ProcessedContent))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Processed Content is null or empty."));
            }
            if (String.IsNullOrEmpty(textMessageContent.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Text Notification Content created by is null or empty."));
            }
            if (String.IsNullOrEmpty(textMessageContent.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Text Notification Content updated by is null or empty."));
            }

            // The email destination must carry an id, a sender, a recipient and an SMTP address.
            // The SMTP user name and password, secondary recipients, BCC and port are optional.
            if (string.IsNullOrEmpty(emailDestination.NotificationDestinationId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Destination Details Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.SenderAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Sender Address is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.RecipientAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Recipient Address is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.SmtpAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Smtp Address is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Email Notification destination created by is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Email Notification destination updated by is null or empty."));
            }

            // The text content row and the email dispatch row are inserted in one batch, one
            // command.
            StringBuilder query = new StringBuilder("insert into TextNotificationContent(TextNotificationContent_NotificationContentId, TextNotificationContent_Content, TextNotificationContent_ProcessedContent, TextNotificationContent_AttachmentFileFolderPath, TextNotificationContent_AttachmentFiles," +
                   "TextNotificationContent_CreatedOn,TextNotificationContent_CreatedBy,TextNotificationContent_UpdatedOn,TextNotificationContent_UpdatedBy,TextNotificationContent_Status, TextNotificationContent_Subject) ")
            .Append(" values(@TextNotificationContent_NotificationContentId, @TextNotificationContent_Content, @TextNotificationContent_ProcessedContent, @TextNotificationContent_AttachmentFileFolderPath, @TextNotificationContent_AttachmentFiles," +
                   "@TextNotificationContent_CreatedOn,@TextNotificationContent_CreatedBy,@TextNotificationContent_UpdatedOn,@TextNotificationContent_UpdatedBy, @TextNotificationContent_Status, @TextNotificationContent_Subject) ");

            // The email dispatch row is keyed by the destination id. That same id is the
            // NotificationDispatch_Id the reader joins on.
            query.Append("insert into EmailNotificationDispatch(EmailNotificationDispatch_NotificationDispatchId, EmailNotificationDispatch_SenderAddress, EmailNotificationDispatch_RecipientAddress,EmailNotificationDispatch_SecondaryRecipientAddress,EmailNotificationDispatch_SmtpAddress, EmailNotificationDispatch_SmtpPassword, " +
                   " EmailNotificationDispatch_SmtpUserName, EmailNotificationDispatch_CreatedOn,EmailNotificationDispatch_CreatedBy,EmailNotificationDispatch_UpdatedOn,EmailNotificationDispatch_UpdatedBy,EmailNotificationDispatch_Status,EmailNotificationDispatch_Bcc,EmailNotificationDispatch_PortNumber,EmailNotificationDispatch_EnableSSL) " +
                   " values(@EmailNotificationDispatch_NotificationDispatchId, @EmailNotificationDispatch_SenderAddress, @EmailNotificationDispatch_RecipientAddress,@EmailNotificationDispatch_SecondaryRecipientAddress, @EmailNotificationDispatch_SmtpAddress, @EmailNotificationDispatch_SmtpPassword," +
                   "@EmailNotificationDispatch_SmtpUserName, " +
                   " @EmailNotificationDispatch_CreatedOn,@EmailNotificationDispatch_CreatedBy,@EmailNotificationDispatch_UpdatedOn,@EmailNotificationDispatch_UpdatedBy,@EmailNotificationDispatch_Status,@EmailNotificationDispatch_Bcc,@EmailNotificationDispatch_PortNumber,@sslStatus) ");

            // Only the typed rows are written here: TextNotificationContent and
            // EmailNotificationDispatch. The base NotificationContent and NotificationDispatch
            // rows with the same ids must be written separately, because the content and
            // destination lookups start from those base tables.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            #region TextNotificationContent parameters

            // Same parameter names as AddTextMessageContent, but bound through DbHelper instead of
            // direct SqlParameter objects.
            DbHelper.AddParameter("@TextNotificationContent_NotificationContentId", textMessageContent.NotificationContentId, database, dbCommand);
            if (textMessageContent.Content != null && !string.IsNullOrEmpty(textMessageContent.Content.ToString()))
            {
                DbHelper.AddParameter("@TextNotificationContent_Content", textMessageContent.Content.ToString(), database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@TextNotificationContent_Content", DBNull.Value, database, dbCommand);
            }
            // ProcessedContent is bound as given; it was checked as non-empty above.
            DbHelper.AddParameter("@TextNotificationContent_ProcessedContent", textMessageContent.ProcessedContent, database, dbCommand);

            if (string.IsNullOrEmpty(textMessageContent.AttachmentFileFolderPath))
            {
                DbHelper.AddParameter("@TextNotificationContent_AttachmentFileFolderPath", DBNull.Value, database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@TextNotificationContent_AttachmentFileFolderPath", textMessageContent.AttachmentFileFolderPath, database, dbCommand);
            }

            if (textMessageContent.AttachmentFiles != null && textMessageContent.AttachmentFiles.Length > 0)
            {
                DbHelper.AddParameter("@TextNotificationContent_AttachmentFiles", String.Join(",", textMessageContent.AttachmentFiles), database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@TextNotificationContent_AttachmentFiles", DBNull.Value, database, dbCommand);
            }
            DbHelper.AddParameter("@TextNotificationContent_CreatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@TextNotificationContent_CreatedBy", textMessageContent.CreatedBy, database, dbCommand);
            DbHelper.AddParameter("@TextNotificationContent_UpdatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@TextNotificationContent_UpdatedBy", textMessageContent.UpdatedBy, database, dbCommand);
            // Status is fixed to true here, unlike AddTextMessageContent, which stores the
            // object's Status.
            DbHelper.AddParameter("@TextNotificationContent_Status", true, database, dbCommand);
            // Subject is optional and is bound without a null check.
            DbHelper.AddParameter("@TextNotificationContent_Subject", textMessageContent.Subject, database, dbCommand);
            #endregion

            #region EmailNotificationDispatch Parameters
            DbHelper.AddParameter("@EmailNotificationDispatch_NotificationDispatchId", emailDestination.NotificationDestinationId, database, dbCommand);
            // Sender, recipient and SMTP address were checked as non-empty above and are stored as
            // given.
            DbHelper.AddParameter("@EmailNotificationDispatch_SenderAddress", emailDestination.SenderAddress, database, dbCommand);
            DbHelper.AddParameter("@EmailNotificationDispatch_RecipientAddress", emailDestination.RecipientAddress, database, dbCommand);
            if (emailDestination.SecondaryRecipientAddress != null && emailDestination.SecondaryRecipientAddress.Length > 0)
            {
                // The secondary recipients are stored comma-joined. An empty array is stored as
                // NULL.
                DbHelper.AddParameter("@EmailNotificationDispatch_SecondaryRecipientAddress", String.Join(",", emailDestination.SecondaryRecipientAddress), database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@EmailNotificationDispatch_SecondaryRecipientAddress", DBNull.Value, database, dbCommand);
            }
            DbHelper.AddParameter("@EmailNotificationDispatch_SmtpAddress", emailDestination.SmtpAddress, database, dbCommand);
            // A null SMTP password or user name is stored as an empty string, not NULL. The reader
            // maps empty values back to empty strings.
            DbHelper.AddParameter("@EmailNotificationDispatch_SmtpPassword", emailDestination.SmtpPassword == null ? string.Empty : emailDestination.SmtpPassword, database, dbCommand);
            DbHelper.AddParameter("@EmailNotificationDispatch_SmtpUserName", emailDestination.SmtpUserName == null ? string.Empty : emailDestination.SmtpUserName, database, dbCommand);
            // CreatedOn and UpdatedOn both use the application clock.
            DbHelper.AddParameter("@EmailNotificationDispatch_CreatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@EmailNotificationDispatch_CreatedBy", emailDestination.CreatedBy, database, dbCommand);
            DbHelper.AddParameter("@EmailNotificationDispatch_UpdatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@EmailNotificationDispatch_UpdatedBy", emailDestination.UpdatedBy, database, dbCommand);
            // The email dispatch row is stored with Status true, whatever the destination object
            // holds.
            DbHelper.AddParameter("@EmailNotificationDispatch_Status", true, database, dbCommand);
            if (emailDestination.Bcc != null && emailDestination.Bcc.Length > 0)
            {
                // BCC addresses are stored comma-joined and split on commas when read.
                DbHelper.AddParameter("@EmailNotificationDispatch_Bcc", string.Join(",", emailDestination.Bcc), database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@EmailNotificationDispatch_Bcc", DBNull.Value, database, dbCommand);
            }
            // A port of zero or less is stored as NULL. The reader then leaves PortNumber at its
            // default.
            if (emailDestination.PortNumber > 0)
                DbHelper.AddParameter("@EmailNotificationDispatch_PortNumber", emailDestination.PortNumber, database, dbCommand);
            else
                DbHelper.AddParameter("@EmailNotificationDispatch_PortNumber", DBNull.Value, database, dbCommand);

            // The parameter is created with a boolean so its type is bit, and then given the real
            // SSL flag.
            dbCommand.Parameters.Add(new SqlParameter("@sslStatus", false));
            dbCommand.Parameters["@sslStatus"].Value = emailDestination.EnableSSL;
            #endregion

            // Both inserts run as one batch, and the row count is ignored.
            database.ExecuteNonQuery(dbCommand);
            // Returns the content id and not the destination id, even though both rows were
            // written.
            return textMessageContent.NotificationContentId;
        }

        /// <summary>
        /// this method is for adding file content details along with ftp notifcation destination
        /// this will add the file content into the file notification content table
        /// after adding the content will add the notification destination details into the table
        /// </summary>
        /// <param name="fileContent">File Notification Content</param>
        /// <param name="ftpDestination">Ftp Notification Destination</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a file content by using below queries
        /// 1. insert into FileNotificationContent
        /// 2. insert into FtpNotificationDispatch
        /// </remarks>
        public string AddFileContentAndDispatch(FileContent fileContent, FtpDestination ftpDestination)
        {
            // Content and destination are checked before any SQL is built, so invalid input never
            // reaches the database.
            if (fileContent == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "File Content Details is null."), "fileContent");
            }
            if (String.IsNullOrEmpty(fileContent.NotificationContentId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(fileContent.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "File Notification Content created by is null or empty."));
            }
            if (String.IsNullOrEmpty(fileContent.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "File Notification Content updated by is null or empty."));
            }

            // The destination null check sits after the content checks, so invalid content is
            // reported first even when the destination is also null.
            if (ftpDestination == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Destination Details is null."), "ftpDestination");
            }

            if (String.IsNullOrEmpty(ftpDestination.NotificationDestinationId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Destination Details Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.FtpAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Address is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.UserName))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp User Name is null or empty."));
            }
            // A password is required for FTP. By contrast, the email path accepts an empty SMTP
            // password.
            if (String.IsNullOrEmpty(ftpDestination.Password))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Password is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Notification destination created by is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Notification destination updated by is null or empty."));
            }
            // The file content row and the FTP dispatch row go in one batch with ROWLOCK hints,
            // content first.
            StringBuilder query = new StringBuilder("insert into FileNotificationContent With (rowlock) (FileNotificationContent_NotificationContentId, FileNotificationContent_FileType, FileNotificationContent_ArchivedFilePath, FileNotificationContent_FileName," +
                   "FileNotificationContent_CreatedOn,FileNotificationContent_CreatedBy,FileNotificationContent_UpdatedOn,FileNotificationContent_UpdatedBy,FileNotificationContent_Status) ")
            .Append(" values(@FileNotificationContent_NotificationContentId, @FileNotificationContent_FileType, @FileNotificationContent_ArchivedFilePath,@FileNotificationContent_FileName," +
                   "@FileNotificationContent_CreatedOn,@FileNotificationContent_CreatedBy,@FileNotificationContent_UpdatedOn,@FileNotificationContent_UpdatedBy,@FileNotificationContent_Status) ");

            // The FTP dispatch row is keyed by the destination id, which must match a
            // NotificationDispatch_Id for GetNotificationDestinationDetails to find it.
            query.Append(" insert into FtpNotificationDispatch With (rowlock) (FtpNotificationDispatch_NotificationDispatchId,FtpNotificationDispatch_FtpAddress,FtpNotificationDispatch_Password,FtpNotificationDispatch_UserName,FtpNotificationDispatch_IsSecured, " +
                   "FtpNotificationDispatch_CreatedOn,FtpNotificationDispatch_CreatedBy,FtpNotificationDispatch_UpdatedOn,FtpNotificationDispatch_UpdatedBy,FtpNotificationDispatch_Status) " +
                   " values(@FtpNotificationDispatch_NotificationDispatchId,@FtpNotificationDispatch_FtpAddress,@FtpNotificationDispatch_Password,@FtpNotificationDispatch_UserName,@FtpNotificationDispatch_IsSecured, " +
                   "@FtpNotificationDispatch_CreatedOn,@FtpNotificationDispatch_CreatedBy,@FtpNotificationDispatch_UpdatedOn,@FtpNotificationDispatch_UpdatedBy,@FtpNotificationDispatch_Status) ");

            // Both inserts share this one command and run in one execution.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            #region FileNotificationContent Parameters
            // File content values are bound the same way as in AddFileContent: an empty type, path
            // or name becomes NULL.
            DbHelper.AddParameter("@FileNotificationContent_NotificationContentId", fileContent.NotificationContentId, database, dbCommand);
            if (string.IsNullOrEmpty(fileContent.FileType))
            {
                DbHelper.AddParameter("@FileNotificationContent_FileType", DBNull.Value, database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@FileNotificationContent_FileType", fileContent.FileType, database, dbCommand);
            }
            if (string.IsNullOrEmpty(fileContent.FilePath))
            {
                DbHelper.AddParameter("@FileNotificationContent_ArchivedFilePath", DBNull.Value, database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@FileNotificationContent_ArchivedFilePath", fileContent.FilePath, database, dbCommand);
            }

            if (string.IsNullOrEmpty(fileContent.FileName))
            {
                DbHelper.AddParameter("@FileNotificationContent_FileName", DBNull.Value, database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@FileNotificationContent_FileName", fileContent.FileName, database, dbCommand);
            }
            DbHelper.AddParameter("@FileNotificationContent_CreatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@FileNotificationContent_CreatedBy", fileContent.CreatedBy, database, dbCommand);
            DbHelper.AddParameter("@FileNotificationContent_UpdatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@FileNotificationContent_UpdatedBy", fileContent.UpdatedBy, database, dbCommand);
            // The file content row is stored with Status true here, whatever the object's Status.
            DbHelper.AddParameter("@FileNotificationContent_Status", true, database, dbCommand);
            #endregion


            #region FtpNotificationDispatch Parameters

            DbHelper.AddParameter("@FtpNotificationDispatch_NotificationDispatchId", ftpDestination.NotificationDestinationId, database, dbCommand);
            DbHelper.AddParameter("@FtpNotificationDispatch_FtpAddress", ftpDestination.FtpAddress, database, dbCommand);
            // The password, checked as non-empty above, is stored in
            // FtpNotificationDispatch_Password and read back unchanged by
            // GetFtpNotificationDestinationDetailsFromReader.
            DbHelper.AddParameter("@FtpNotificationDispatch_Password", ftpDestination.Password, database, dbCommand);

            DbHelper.AddParameter("@FtpNotificationDispatch_UserName", ftpDestination.UserName, database, dbCommand);
            // The IsSecured flag is stored as given.
            DbHelper.AddParameter("@FtpNotificationDispatch_IsSecured", ftpDestination.IsSecured, database, dbCommand);
            DbHelper.AddParameter("@FtpNotificationDispatch_CreatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@FtpNotificationDispatch_CreatedBy", ftpDestination.CreatedBy, database, dbCommand);
            DbHelper.AddParameter("@FtpNotificationDispatch_UpdatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@FtpNotificationDispatch_UpdatedBy", ftpDestination.UpdatedBy, database, dbCommand);
            // The FTP dispatch row also gets Status true.
            DbHelper.AddParameter("@FtpNotificationDispatch_Status", true, database, dbCommand);
            #endregion
            // The row count is ignored.
            database.ExecuteNonQuery(dbCommand);
            // Returns the content id; the destination id is not returned.
            return fileContent.NotificationContentId;
        }

        /// <summary>
        /// This method is for adding system content details along with system notification destination
        /// this will add the system notification content into the system notification content table
        /// after adding the content will add the system notification destination details into the table
        /// </summary>
        /// <param name="systemNotificationContent">System Notification Content</param>
        /// <param name="systemNotificationDestination">System Notification Destination</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a system notification content by using below queries
        /// 1. insert into SystemNotificationContent
        /// 2. insert into SystemNotificationDispatch
        /// </remarks>
        public string AddSystemNotificationContentAndDispatch(SystemNotificationContent systemNotificationContent, SystemNotificationDestination systemNotificationDestination)
        {
            // Neither argument is null-checked before it is dereferenced.
            if (String.IsNullOrEmpty(systemNotificationContent.NotificationContentId))
            {
                // The content checks come first, then the destination checks.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Content Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationContent.ProcessedContent))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Processed Content is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationContent.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "System Notification Content created by is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationContent.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "System Notification Content updated by is null or empty."));
            }

            if (String.IsNullOrEmpty(systemNotificationDestination.NotificationDestinationId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Destination Details Identifier is null or empty."));
            }
            // MapId is required for a system destination, since it is the only
            // destination-specific column.
            if (String.IsNullOrEmpty(systemNotificationDestination.MapId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Map Id is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationDestination.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "SYstem Notification destination created by is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationDestination.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "System Notification destination updated by is null or empty."));
            }

            // As in AddSystemNotificationContent, CreatedOn here comes from the database clock
            // through GETDATE().
            StringBuilder query = new StringBuilder("insert into SystemNotificationContent(SystemNotificationContent_NotificationContentId, SystemNotificationContent_Content, SystemNotificationContent_ProcessedContent, SystemNotificationContent_CreatedOn, SystemNotificationContent_CreatedBy, SystemNotificationContent_Status) ")
                .Append(" values(@SystemNotificationContent_NotificationContentId, @SystemNotificationContent_Content, @SystemNotificationContent_ProcessedContent, Getdate(),@SystemNotificationContent_CreatedBy,@SystemNotificationContent_Status) ");

            // The system dispatch insert follows the content insert in the same batch. Its id must
            // match a NotificationDispatch_Id for the destination lookup to find it.
            query.Append(" insert into SystemNotificationDispatch(SystemNotificationDispatch_NotificationDispatchId, SystemNotificationDispatch_MapId, SystemNotificationDispatch_CreatedOn, " +
                   " SystemNotificationDispatch_CreatedBy, SystemNotificationDispatch_UpdatedOn, SystemNotificationDispatch_UpdatedBy, SystemNotificationDispatch_Status) " +
                   " values(@SystemNotificationDispatch_NotificationDispatchId, @SystemNotificationDispatch_MapId, @SystemNotificationDispatch_CreatedOn, " +
                   "@SystemNotificationDispatch_CreatedBy, @SystemNotificationDispatch_UpdatedOn, @SystemNotificationDispatch_UpdatedBy, @SystemNotificationDispatch_Status) ");

            // A fresh Database per call, as elsewhere.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;
            #region SystemNotificationContent Parameters

            // The system content parameters use the same names as in AddSystemNotificationContent,
            // bound through DbHelper.
            DbHelper.AddParameter("@SystemNotificationContent_NotificationContentId", systemNotificationContent.NotificationContentId, database, dbCommand);
            if (systemNotificationContent.Content != null && !string.IsNullOrEmpty(systemNotificationContent.Content.ToString()))
            {
                DbHelper.AddParameter("@SystemNotificationContent_Content", systemNotificationContent.Content.ToString(), database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@SystemNotificationContent_Content", DBNull.Value, database, dbCommand);
            }
            DbHelper.AddParameter("@SystemNotificationContent_ProcessedContent", systemNotificationContent.ProcessedContent, database, dbCommand);
            DbHelper.AddParameter("@SystemNotificationContent_CreatedBy", systemNotificationContent.CreatedBy, database, dbCommand);
            // Status is fixed to true for the content row.
            DbHelper.AddParameter("@SystemNotificationContent_Status", true, database, dbCommand);
            #endregion

            #region SystemNotificationDispatch Parameters

            // The destination id keys the system dispatch row.
            DbHelper.AddParameter("@SystemNotificationDispatch_NotificationDispatchId", systemNotificationDestination.NotificationDestinationId, database, dbCommand);
            DbHelper.AddParameter("@SystemNotificationDispatch_MapId", systemNotificationDestination.MapId, database, dbCommand);
            // The dispatch CreatedOn comes from DateTime.Now, while the content row in the same
            // batch takes GETDATE(). The two rows' creation times therefore come from different
            // clocks.
            DbHelper.AddParameter("@SystemNotificationDispatch_CreatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@SystemNotificationDispatch_CreatedBy", systemNotificationDestination.CreatedBy, database, dbCommand);
            DbHelper.AddParameter("@SystemNotificationDispatch_UpdatedOn", DateTime.Now, database, dbCommand);
            DbHelper.AddParameter("@SystemNotificationDispatch_UpdatedBy", systemNotificationDestination.UpdatedBy, database, dbCommand);
            // Status is fixed to true for the dispatch row as well.
            DbHelper.AddParameter("@SystemNotificationDispatch_Status", true, database, dbCommand);

            #endregion

            // The row count is ignored, and the content id is returned regardless.
            database.ExecuteNonQuery(dbCommand);

            return systemNotificationContent.NotificationContentId;
        }

        /// <summary>
        /// this method is for saving a system notification destination
        /// </summary>
        /// <param name="notificationDestination">Notification Destination</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a notification destination by using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddNotificationDispatch(INotificationDestination notificationDestination)
        {
            // The destination id is not validated here, unlike the type-specific Add methods.
            if (notificationDestination == null)
            {
                // Besides the destination id, the audit id is also taken without a check; only the
                // user fields must be present.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Destination Details is null."), "notificationDestination");
            }
            if (String.IsNullOrEmpty(notificationDestination.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification destination created by is null or empty."));
            }
            if (String.IsNullOrEmpty(notificationDestination.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification destination updated by is null or empty."));
            }

            // This base row is what the audit search joins to NotificationAudit through
            // NotificationDispatch_NotificationAuditId, and what GetNotificationDestinationDetails
            // starts from.
            String query = "insert into NotificationDispatch(NotificationDispatch_Id, NotificationDispatch_NotificationAuditId,NotificationDispatch_CreatedOn,NotificationDispatch_CreatedBy,NotificationDispatch_UpdatedOn,NotificationDispatch_UpdatedBy,NotificationDispatch_Status,NotificationDispatch_TrackId) " +
                   " values(@NotificationDispatch_Id, @NotificationDispatch_NotificationAuditId,@NotificationDispatch_CreatedOn,@NotificationDispatch_CreatedBy,@NotificationDispatch_UpdatedOn,@NotificationDispatch_UpdatedBy,@NotificationDispatch_Status,@NotificationDispatch_TrackId) ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter idParameter = new SqlParameter();
            idParameter.ParameterName = "@NotificationDispatch_Id";
            // The destination id becomes the base dispatch id, and the typed email, FTP or system
            // row must reuse it.
            idParameter.Value = notificationDestination.NotificationDestinationId;
            dbCommand.Parameters.Add(idParameter);
            SqlParameter notificationAuditIdParameter = new SqlParameter();
            notificationAuditIdParameter.ParameterName = "@NotificationDispatch_NotificationAuditId";
            // Links the dispatch row to its audit. Without a matching audit id the audit search
            // cannot reach this row.
            notificationAuditIdParameter.Value = notificationDestination.NotificationAuditId;
            dbCommand.Parameters.Add(notificationAuditIdParameter);
            SqlParameter notificationDispatchCreatedOnParameter = new SqlParameter();
            notificationDispatchCreatedOnParameter.ParameterName = "@NotificationDispatch_CreatedOn";
            // CreatedOn and UpdatedOn come from separate DateTime.Now calls.
            notificationDispatchCreatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(notificationDispatchCreatedOnParameter);

            SqlParameter notificationDispatchCreatedByParameter = new SqlParameter();
            notificationDispatchCreatedByParameter.ParameterName = "@NotificationDispatch_CreatedBy";
            notificationDispatchCreatedByParameter.Value = notificationDestination.CreatedBy;
            dbCommand.Parameters.Add(notificationDispatchCreatedByParameter);
            SqlParameter notificationDispatchUpdatedOnParameter = new SqlParameter();
            notificationDispatchUpdatedOnParameter.ParameterName = "@NotificationDispatch_UpdatedOn";
            notificationDispatchUpdatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(notificationDispatchUpdatedOnParameter);

            SqlParameter notificationDispatchUpdatedByParameter = new SqlParameter();
            notificationDispatchUpdatedByParameter.ParameterName = "@NotificationDispatch_UpdatedBy";
            notificationDispatchUpdatedByParameter.Value = notificationDestination.UpdatedBy;
            dbCommand.Parameters.Add(notificationDispatchUpdatedByParameter);

            SqlParameter notificationDispatchStatusParameter = new SqlParameter();
            notificationDispatchStatusParameter.ParameterName = "@NotificationDispatch_Status";
            // This method stores the destination's own Status, whereas the combined insert fixes
            // it to true.
            notificationDispatchStatusParameter.Value = notificationDestination.Status;
            dbCommand.Parameters.Add(notificationDispatchStatusParameter);

            SqlParameter trackIdParameter = new SqlParameter();
            trackIdParameter.ParameterName = "@NotificationDispatch_TrackId";
            if (string.IsNullOrEmpty(notificationDestination.TrackId))
            {
                trackIdParameter.Value = DBNull.Value;
            }
            else
            {
                // A non-empty track id is stored, so the TrackId filter can match it.
                trackIdParameter.Value = notificationDestination.TrackId;
            }
            dbCommand.Parameters.Add(trackIdParameter);

            // The destination id is returned only when a row was inserted. Otherwise an empty
            // string is returned.
            if (database.ExecuteNonQuery(dbCommand) > 0)
            {
                // A normal single-row insert gives 1, so the caller's destination id is returned.
                return notificationDestination.NotificationDestinationId;
            }

            return String.Empty;
        }

        /// <summary>
        /// This method is for saving a email notification destination details
        /// </summary>
        /// <param name="emailDestination">Email Notification Destination</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a email notification destination by using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddEmailNotificationDispatch(EmailDestination emailDestination)
        {
            // Guard.Null is used here, while most other methods check for null by hand.
            Guard.Null("emailDestination", emailDestination, false);
            // The required fields match those checked in AddTextMessageContentAndDispatch. The
            // optional ones are the SMTP credentials, secondary recipients, BCC and port.
            if (string.IsNullOrEmpty(emailDestination.NotificationDestinationId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Destination Details Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.SenderAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Sender Address is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.RecipientAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Recipient Address is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.SmtpAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Smtp Address is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Email Notification destination created by is null or empty."));
            }
            if (String.IsNullOrEmpty(emailDestination.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Email Notification destination updated by is null or empty."));
            }

            // Writes only the typed email row. The base NotificationDispatch row with the same id
            // comes from AddNotificationDispatch or the combined content-and-dispatch insert.
            String query = "insert into EmailNotificationDispatch(EmailNotificationDispatch_NotificationDispatchId, EmailNotificationDispatch_SenderAddress, EmailNotificationDispatch_RecipientAddress,EmailNotificationDispatch_SecondaryRecipientAddress,EmailNotificationDispatch_SmtpAddress, EmailNotificationDispatch_SmtpPassword, " +
                   " EmailNotificationDispatch_SmtpUserName, EmailNotificationDispatch_CreatedOn,EmailNotificationDispatch_CreatedBy,EmailNotificationDispatch_UpdatedOn,EmailNotificationDispatch_UpdatedBy,EmailNotificationDispatch_Status,EmailNotificationDispatch_Bcc,EmailNotificationDispatch_PortNumber,EmailNotificationDispatch_EnableSSL) " +
                   " values(@EmailNotificationDispatch_NotificationDispatchId, @EmailNotificationDispatch_SenderAddress, @EmailNotificationDispatch_RecipientAddress,@EmailNotificationDispatch_SecondaryRecipientAddress, @EmailNotificationDispatch_SmtpAddress, @EmailNotificationDispatch_SmtpPassword," +
                   "@EmailNotificationDispatch_SmtpUserName, " +
                   " @EmailNotificationDispatch_CreatedOn,@EmailNotificationDispatch_CreatedBy,@EmailNotificationDispatch_UpdatedOn,@EmailNotificationDispatch_UpdatedBy,@EmailNotificationDispatch_Status,@EmailNotificationDispatch_Bcc,@EmailNotificationDispatch_PortNumber,@sslStatus) ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter emailDispatchIdParameter = new SqlParameter();
            emailDispatchIdParameter.ParameterName = "@EmailNotificationDispatch_NotificationDispatchId";
            // This id must equal the base NotificationDispatch_Id for the destination lookup to
            // join it.
            emailDispatchIdParameter.Value = emailDestination.NotificationDestinationId;
            dbCommand.Parameters.Add(emailDispatchIdParameter);

            SqlParameter senderAddressParameter = new SqlParameter();
            senderAddressParameter.ParameterName = "@EmailNotificationDispatch_SenderAddress";
            senderAddressParameter.Value = emailDestination.SenderAddress;
            dbCommand.Parameters.Add(senderAddressParameter);

            SqlParameter recipientAddressParameter = new SqlParameter();
            recipientAddressParameter.ParameterName = "@EmailNotificationDispatch_RecipientAddress";
            recipientAddressParameter.Value = emailDestination.RecipientAddress;
            dbCommand.Parameters.Add(recipientAddressParameter);

            SqlParameter secondaryAddressParameter = new SqlParameter();
            secondaryAddressParameter.ParameterName = "@EmailNotificationDispatch_SecondaryRecipientAddress";
            if (emailDestination.SecondaryRecipientAddress != null && emailDestination.SecondaryRecipientAddress.Length > 0)
            {
                // Secondary recipients are comma-joined, so {"r1","r2"} is stored as r1,r2, and
                // the email reader splits them back on commas.
                secondaryAddressParameter.Value = String.Join(",", emailDestination.SecondaryRecipientAddress);
            }
            else
            {
                secondaryAddressParameter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(secondaryAddressParameter);


            SqlParameter smtpAddressParameter = new SqlParameter();
            smtpAddressParameter.ParameterName = "@EmailNotificationDispatch_SmtpAddress";
            // The SMTP address is stored as given, after the empty check.
            smtpAddressParameter.Value = emailDestination.SmtpAddress;
            dbCommand.Parameters.Add(smtpAddressParameter);

            SqlParameter smtpPasswordParameter = new SqlParameter();
            smtpPasswordParameter.ParameterName = "@EmailNotificationDispatch_SmtpPassword";
            // A null value becomes an empty string, which matches the combined insert path.
            smtpPasswordParameter.Value = emailDestination.SmtpPassword == null ? string.Empty : emailDestination.SmtpPassword;
            dbCommand.Parameters.Add(smtpPasswordParameter);

            SqlParameter smtpUserName = new SqlParameter();
            smtpUserName.ParameterName = "@EmailNotificationDispatch_SmtpUserName";
            smtpUserName.Value = emailDestination.SmtpUserName == null ? string.Empty : emailDestination.SmtpUserName;
            dbCommand.Parameters.Add(smtpUserName);


            SqlParameter createdOnParameter = new SqlParameter();
            createdOnParameter.ParameterName = "@EmailNotificationDispatch_CreatedOn";
            createdOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdOnParameter);

            SqlParameter createdByParameter = new SqlParameter();
            createdByParameter.ParameterName = "@EmailNotificationDispatch_CreatedBy";
            createdByParameter.Value = emailDestination.CreatedBy;
            dbCommand.Parameters.Add(createdByParameter);
            SqlParameter updatedOnParameter = new SqlParameter();
            updatedOnParameter.ParameterName = "@EmailNotificationDispatch_UpdatedOn";
            updatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(updatedOnParameter);

            SqlParameter updatedByParameter = new SqlParameter();
            updatedByParameter.ParameterName = "@EmailNotificationDispatch_UpdatedBy";
            updatedByParameter.Value = emailDestination.UpdatedBy;
            dbCommand.Parameters.Add(updatedByParameter);

            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@EmailNotificationDispatch_Status";
            // Status comes from the object here, while the combined email insert fixes it to true.
            statusParameter.Value = emailDestination.Status;
            dbCommand.Parameters.Add(statusParameter);

            SqlParameter bccParameter = new SqlParameter();
            bccParameter.ParameterName = "@EmailNotificationDispatch_Bcc";
            if (emailDestination.Bcc != null && emailDestination.Bcc.Length > 0)
            {
                // BCC addresses are comma-joined in the same way as the secondary recipients.
                bccParameter.Value = string.Join(",", emailDestination.Bcc);
            }
            else
            {
                bccParameter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(bccParameter);
            SqlParameter portNumberParameter = new SqlParameter();
            portNumberParameter.ParameterName = "@EmailNotificationDispatch_PortNumber";
            // A port of zero or less is stored as NULL.
            if (emailDestination.PortNumber > 0)
            {
                // For example port 587 is stored as 587 and read back by the email reader. A port
                // of 0 is stored as NULL and leaves PortNumber at its default on read.
                portNumberParameter.Value = emailDestination.PortNumber;
            }
            else
            {
                portNumberParameter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(portNumberParameter);
            // Same bit-typed SSL parameter as in AddTextMessageContentAndDispatch.
            dbCommand.Parameters.Add(new SqlParameter("@sslStatus", false));
            dbCommand.Parameters["@sslStatus"].Value = emailDestination.EnableSSL;
            // The row count is ignored, and the destination id is returned regardless.
            database.ExecuteNonQuery(dbCommand);

            return emailDestination.NotificationDestinationId;
        }

        /// <summary>
        /// This method is for saving a ftp notification destination details
        /// </summary>
        /// <param name="ftpDestination">Ftp Notification Destination</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a ftp notification destination by using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddFtpNotificationDispatch(FtpDestination ftpDestination)
        {
            // Every FTP field except IsSecured and Status must be present. The null object throws
            // with a parameter name, and the other checks throw without one.
            if (ftpDestination == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Destination Details is null."), "ftpDestination");
            }

            if (String.IsNullOrEmpty(ftpDestination.NotificationDestinationId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Destination Details Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.FtpAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Address is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.UserName))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp User Name is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.Password))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Password is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Notification destination created by is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDestination.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Notification destination updated by is null or empty."));
            }

            // The FTP password is stored as given.
            String query = "insert into FtpNotificationDispatch(FtpNotificationDispatch_NotificationDispatchId,FtpNotificationDispatch_FtpAddress,FtpNotificationDispatch_Password,FtpNotificationDispatch_UserName,FtpNotificationDispatch_IsSecured, FtpNotificationDispatch_CreatedOn,FtpNotificationDispatch_CreatedBy,FtpNotificationDispatch_UpdatedOn,FtpNotificationDispatch_UpdatedBy,FtpNotificationDispatch_Status) " +
                   " values(@FtpNotificationDispatch_NotificationDispatchId,@FtpNotificationDispatch_FtpAddress,@FtpNotificationDispatch_Password,@FtpNotificationDispatch_UserName,@FtpNotificationDispatch_IsSecured, @FtpNotificationDispatch_CreatedOn,@FtpNotificationDispatch_CreatedBy,@FtpNotificationDispatch_UpdatedOn,@FtpNotificationDispatch_UpdatedBy,@FtpNotificationDispatch_Status) ";

            // Writes only the typed FTP row. The matching base NotificationDispatch row must exist
            // for GetNotificationDestinationDetails to find this one.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter ftpDispatchIdParameter = new SqlParameter();
            ftpDispatchIdParameter.ParameterName = "@FtpNotificationDispatch_NotificationDispatchId";
            // Must equal the base NotificationDispatch_Id.
            ftpDispatchIdParameter.Value = ftpDestination.NotificationDestinationId;
            dbCommand.Parameters.Add(ftpDispatchIdParameter);

            SqlParameter ftpAddressParameter = new SqlParameter();
            ftpAddressParameter.ParameterName = "@FtpNotificationDispatch_FtpAddress";
            ftpAddressParameter.Value = ftpDestination.FtpAddress;
            dbCommand.Parameters.Add(ftpAddressParameter);

            SqlParameter passwordParameter = new SqlParameter();
            passwordParameter.ParameterName = "@FtpNotificationDispatch_Password";
            passwordParameter.Value = ftpDestination.Password;
            dbCommand.Parameters.Add(passwordParameter);

            SqlParameter userNameParameter = new SqlParameter();
            userNameParameter.ParameterName = "@FtpNotificationDispatch_UserName";
            userNameParameter.Value = ftpDestination.UserName;
            dbCommand.Parameters.Add(userNameParameter);

            SqlParameter isSecuredParameter = new SqlParameter();
            isSecuredParameter.ParameterName = "@FtpNotificationDispatch_IsSecured";
            // IsSecured is read back with Convert.ToBoolean by
            // GetFtpNotificationDestinationDetailsFromReader.
            isSecuredParameter.Value = ftpDestination.IsSecured;
            dbCommand.Parameters.Add(isSecuredParameter);

            SqlParameter createdOnParameter = new SqlParameter();
            createdOnParameter.ParameterName = "@FtpNotificationDispatch_CreatedOn";
            createdOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdOnParameter);

            SqlParameter createdByParameter = new SqlParameter();
            createdByParameter.ParameterName = "@FtpNotificationDispatch_CreatedBy";
            createdByParameter.Value = ftpDestination.CreatedBy;
            dbCommand.Parameters.Add(createdByParameter);
            SqlParameter updatedOnParameter = new SqlParameter();
            updatedOnParameter.ParameterName = "@FtpNotificationDispatch_UpdatedOn";
            updatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(updatedOnParameter);

            SqlParameter updatedByParameter = new SqlParameter();
            updatedByParameter.ParameterName = "@FtpNotificationDispatch_UpdatedBy";
            updatedByParameter.Value = ftpDestination.UpdatedBy;
            dbCommand.Parameters.Add(updatedByParameter);

            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@FtpNotificationDispatch_Status";
            // Status comes from the object, while the combined FTP insert fixes it to true.
            statusParameter.Value = ftpDestination.Status;
            dbCommand.Parameters.Add(statusParameter);

            // The row count is ignored.
            database.ExecuteNonQuery(dbCommand);

            return ftpDestination.NotificationDestinationId;
        }

        /// <summary>
        /// This method is for saving a sytem notification destination details
        /// </summary>
        /// <param name="systemNotificationDestination">System Notification Destination</param>
        /// <returns></returns>
        /// <remarks>
        /// You should add a system notification destination by using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddSystemNotificationDispatch(SystemNotificationDestination systemNotificationDestination)
        {
            // MapId and the audit columns are required. Status is taken from the object.
            Guard.Null("systemNotificationDestination", systemNotificationDestination, false);
            if (String.IsNullOrEmpty(systemNotificationDestination.NotificationDestinationId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Destination Details Identifier is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationDestination.MapId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Map Id is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationDestination.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "SYstem Notification destination created by is null or empty."));
            }
            if (String.IsNullOrEmpty(systemNotificationDestination.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "System Notification destination updated by is null or empty."));
            }

            // Only the typed system row is written. The base NotificationDispatch row with the
            // same id must be added separately for the lookups to find it.
            String query = "insert into SystemNotificationDispatch(SystemNotificationDispatch_NotificationDispatchId, SystemNotificationDispatch_MapId, SystemNotificationDispatch_CreatedOn, SystemNotificationDispatch_CreatedBy, SystemNotificationDispatch_UpdatedOn, SystemNotificationDispatch_UpdatedBy, SystemNotificationDispatch_Status) " +
                   " values(@SystemNotificationDispatch_NotificationDispatchId, @SystemNotificationDispatch_MapId, @SystemNotificationDispatch_CreatedOn, @SystemNotificationDispatch_CreatedBy, @SystemNotificationDispatch_UpdatedOn, @SystemNotificationDispatch_UpdatedBy, @SystemNotificationDispatch_Status) ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter systemDispatchIdParameter = new SqlParameter();
            systemDispatchIdParameter.ParameterName = "@SystemNotificationDispatch_NotificationDispatchId";
            systemDispatchIdParameter.Value = systemNotificationDestination.NotificationDestinationId;
            dbCommand.Parameters.Add(systemDispatchIdParameter);

            SqlParameter mapIdParameter = new SqlParameter();
            mapIdParameter.ParameterName = "@SystemNotificationDispatch_MapId";
            // MapId is stored as given and read back unchanged by
            // GetSystemNotificationDestinationDetailsFromReader.
            mapIdParameter.Value = systemNotificationDestination.MapId;
            dbCommand.Parameters.Add(mapIdParameter);

            SqlParameter createdOnParameter = new SqlParameter();
            createdOnParameter.ParameterName = "@SystemNotificationDispatch_CreatedOn";
            createdOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdOnParameter);

            SqlParameter createdByParameter = new SqlParameter();
            createdByParameter.ParameterName = "@SystemNotificationDispatch_CreatedBy";
            createdByParameter.Value = systemNotificationDestination.CreatedBy;
            dbCommand.Parameters.Add(createdByParameter);
            SqlParameter updatedOnParameter = new SqlParameter();
            updatedOnParameter.ParameterName = "@SystemNotificationDispatch_UpdatedOn";
            updatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(updatedOnParameter);

            SqlParameter updatedByParameter = new SqlParameter();
            updatedByParameter.ParameterName = "@SystemNotificationDispatch_UpdatedBy";
            updatedByParameter.Value = systemNotificationDestination.UpdatedBy;
            dbCommand.Parameters.Add(updatedByParameter);

            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@SystemNotificationDispatch_Status";
            statusParameter.Value = systemNotificationDestination.Status;
            dbCommand.Parameters.Add(statusParameter);

            // The row count is ignored, and the destination id is returned regardless.
            database.ExecuteNonQuery(dbCommand);

            return systemNotificationDestination.NotificationDestinationId;
        }

        /// <summary>
        /// This method is for updating audit details for the specified notification batchid
        /// </summary>
        /// <param name="batchId">Notification Batch Identifier</param>
        /// <param name="auditId">Notification Audit Identifier</param>
        /// <param name="updatedUserId">Notification Audit Updated By / User</param>
        /// <remarks>
        /// You should  update a audit details using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public void UpdateAuditDetails(string batchId, string auditId, string updatedUserId)
        {
            // All three ids are required, and an audit is linked to its batch by setting the batch
            // id.
            if (String.IsNullOrEmpty(batchId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Batch Identifier is null or empty."), "batchId");
            }
            if (String.IsNullOrEmpty(auditId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Audit Identifier is null or empty."), "auditId");
            }
            if (String.IsNullOrEmpty(updatedUserId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Updated User Identifier is null or empty."), "updatedUserId");
            }
            // This sets the audit's batch link. From then on the audit queries judge this audit by
            // the batch's dispatched status, not its own.
            String query = "update NotificationAudit set NotificationAudit_NotificationBatchId = @NotificationAudit_NotificationBatchId," +
                "NotificationAudit_UpdatedOn = @NotificationAudit_UpdatedOn," +
                "NotificationAudit_UpdatedBy=@NotificationAudit_UpdatedBy where NotificationAudit_Id= @NotificationAudit_Id";

            // A fresh Database is built for the update.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            SqlParameter batchIdParameter = new SqlParameter();
            batchIdParameter.ParameterName = "@NotificationAudit_NotificationBatchId";
            // The batch id is bound as given. The audit search left-joins NotificationBatch on
            // this value, so an id with no batch row makes the audit fail the batch branch's
            // dispatched-status test; the non-batch branch no longer applies either, because the
            // batch id is now set.
            batchIdParameter.Value = batchId;
            dbCommand.Parameters.Add(batchIdParameter);
            SqlParameter notificationAuditIdParameter = new SqlParameter();
            notificationAuditIdParameter.ParameterName = "@NotificationAudit_Id";
            // If no audit has this id, the update changes nothing and no error is raised.
            notificationAuditIdParameter.Value = auditId;
            dbCommand.Parameters.Add(notificationAuditIdParameter);
            SqlParameter updatedByParameter = new SqlParameter();
            updatedByParameter.ParameterName = "@NotificationAudit_UpdatedBy";
            updatedByParameter.Value = updatedUserId;
            dbCommand.Parameters.Add(updatedByParameter);

            SqlParameter updatedOnParameter = new SqlParameter();
            updatedOnParameter.ParameterName = "@NotificationAudit_UpdatedOn";
            // UpdatedOn uses the application clock.
            updatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(updatedOnParameter);

            // The affected row count is not returned to the caller.
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// This method is used to save a notification batch details
        /// </summary>
        /// <param name="notificationBatch">Notification Batch Details</param>
        /// <returns></returns>
        /// <remarks>
        /// You should save batch details using <see cref=" System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddNotificationBatchDetails(NotificationBatch notificationBatch)
        {
            // Only the object and CreatedBy are checked. Comments, priority, the combine flag and
            // status are taken as given.
            if (notificationBatch == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Batch Details are null."), "notificationBatch");
            }
            if (String.IsNullOrEmpty(notificationBatch.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Batch Details created by is null or empty."));
            }
            // As with audits, OUTPUT returns the new batch id, which is read from the reader
            // below.
            String query = "Insert into NotificationBatch(NotificationBatch_NotificationContentType,NotificationBatch_NotificationDispatchType,NotificationBatch_Comments,NotificationBatch_Priority,NotificationBatch_Combine,NotificationBatch_CreatedBy,NotificationBatch_CreatedOn,NotificationBatch_Status) OUTPUT Inserted.NotificationBatch_Id " +
                " values(@NotificationBatch_NotificationContentType,@NotificationBatch_NotificationDispatchType,@NotificationBatch_Comments,@NotificationBatch_Priority,@NotificationBatch_Combine,@NotificationBatch_CreatedBy,@NotificationBatch_CreatedOn,@NotificationBatch_Status) ";

            // The insert does not write NotificationBatch_DispatchedStatus.
            // GetNotificationBatchDetails explicitly keeps batches whose dispatched status is
            // NULL.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            // out put parameter

            SqlParameter notificationBatchId = new SqlParameter();
            // Same output-parameter pattern as LogPreNotification: the id is read from the OUTPUT
            // result set and not from this parameter.
            notificationBatchId.ParameterName = "NotificationBatch_Id";
            notificationBatchId.Direction = ParameterDirection.Output;
            notificationBatchId.DbType = DbType.Guid;
            dbCommand.Parameters.Add(notificationBatchId);


            SqlParameter contentTypeParameter = new SqlParameter();
            contentTypeParameter.ParameterName = "@NotificationBatch_NotificationContentType";
            // ContentType and DestinationType are passed as enum values.
            // GetNotificationBatchDetailsFromReader converts them back with Convert.ToInt32 and
            // Enum.ToObject.
            contentTypeParameter.Value = notificationBatch.ContentType;
            dbCommand.Parameters.Add(contentTypeParameter);
            SqlParameter destinationTypeParameter = new SqlParameter();
            destinationTypeParameter.ParameterName = "@NotificationBatch_NotificationDispatchType";
            destinationTypeParameter.Value = notificationBatch.DestinationType;
            dbCommand.Parameters.Add(destinationTypeParameter);


            SqlParameter commentsParameter = new SqlParameter();
            commentsParameter.ParameterName = "@NotificationBatch_Comments";
            // An empty comment becomes NULL, and the batch reader returns a NULL comment as an
            // empty string.
            if (string.IsNullOrEmpty(notificationBatch.Comments))
            {
                commentsParameter.Value = DBNull.Value;
            }
            else
            {
                commentsParameter.Value = notificationBatch.Comments;
            }
            dbCommand.Parameters.Add(commentsParameter);

            SqlParameter notificationPriorityParameter = new SqlParameter();
            notificationPriorityParameter.ParameterName = "@NotificationBatch_Priority";
            // Priority is stored as its integer value, and the batch reader converts it back with
            // Enum.ToObject.
            notificationPriorityParameter.Value = (int)notificationBatch.Priority;
            dbCommand.Parameters.Add(notificationPriorityParameter);


            SqlParameter clubParameter = new SqlParameter();
            clubParameter.ParameterName = "@NotificationBatch_Combine";
            // Combine is stored as given and read back with Convert.ToBoolean.
            clubParameter.Value = notificationBatch.Combine;
            dbCommand.Parameters.Add(clubParameter);

            SqlParameter createdByParamter = new SqlParameter();
            createdByParamter.ParameterName = "@NotificationBatch_CreatedBy";
            createdByParamter.Value = notificationBatch.CreatedBy;
            dbCommand.Parameters.Add(createdByParamter);

            SqlParameter createdDateParamter = new SqlParameter();
            createdDateParamter.ParameterName = "@NotificationBatch_CreatedOn";
            createdDateParamter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdDateParamter);

            SqlParameter batchStatusParamter = new SqlParameter();
            batchStatusParamter.ParameterName = "@NotificationBatch_Status";
            // The batch Status is taken from the object.
            batchStatusParamter.Value = notificationBatch.Status;
            dbCommand.Parameters.Add(batchStatusParamter);
            // ExecuteReader is needed to read the OUTPUT row that carries the new batch id.
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                // Only the first OUTPUT row is used. An empty string means no id came back.
                while (reader.Read())
                {
                    // GetGuid requires the first column to be a GUID. The id is returned in the
                    // Guid.ToString form.
                    Guid batchId = reader.GetGuid(0);
                    return batchId.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// This method gets the notification audit id based on the notification batch identifier
        /// </summary>
        /// <param name="batchId">Notification Batch Identifier</param>
        /// <returns>Returns the notification audit identifier</returns>
        public string GetAuditId(string batchId)
        {
            // ExecuteScalar reads the first column of the first row. If several audits share a
            // batch, only one id is returned, and which one is not defined because there is no
            // ORDER BY.
            String query = "select NotificationAudit_Id from NotificationAudit where NotificationAudit_NotificationBatchId = @batchId";

            // The batch id is not checked before the query runs.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("batchId", batchId, database, dbCommand);
            Object auditId = database.ExecuteScalar(dbCommand);
            // No row gives null, and a NULL column gives DBNull, whose ToString is empty. Either
            // way the caller gets an empty string.
            if (auditId != null)
            {
                return auditId.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// this method is used for inserting notification failure details into notification failure table
        /// </summary>
        /// <param name="notificationAuditId">Notification Audit Id</param>
        /// <param name="serializedNotificationContent">Serialized notification content details</param>
        /// <param name="serializedNotificationDestination">Serializeds notification destination details</param>
        /// <param name="userId">User Id</param>
        /// <param name="trackId">Track Identifier</param>
        /// <remarks>
        /// You should add a notification failure details using <see cref="System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public string AddNotificationFailureDetails(string notificationAuditId, string serializedNotificationContent, string serializedNotificationDestination, string userId, string trackId)
        {
            // The track id is optional, and an empty value is stored as NULL.
            if (string.IsNullOrEmpty(notificationAuditId))
            {
                // The audit id, both serialized payloads and the user id are required. The first
                // three checks name their parameter, and the user id check does not.
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Audit Id is null or empty."), "notificationAuditId");
            }

            if (string.IsNullOrEmpty(serializedNotificationContent))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Serialized Notification Content is null or empty."), "serializedNotificationContent");
            }

            if (string.IsNullOrEmpty(serializedNotificationDestination))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Serialized Notification Destination is null or empty."), "serializedNotificationDestination");
            }
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "User Id is null or empty."));
            }

            // The failure row is what the audit search left-joins through
            // NotificationAuditFailure_NotificationAuditId. Once it exists,
            // GetNotificationAuditDetailsFromReader reports the audit as Failure and rebuilds its
            // content and destination from these payloads.
            String query = "insert into NotificationAuditFailure(NotificationAuditFailure_NotificationAuditId,NotificationAuditFailure_NotificationContent,NotificationAuditFailure_NotificationDispatch," +
                " NotificationAuditFailure_CreatedBy,NotificationAuditFailure_CreatedOn,NotificationAuditFailure_UpdatedBy,NotificationAuditFailure_UpdatedOn,NotificationAuditFailure_Status,NotificationAuditFailure_TrackId) OUTPUT Inserted.NotificationAuditFailure_Id" +
                " values(@NotificationAuditFailure_NotificationAuditId,@NotificationAuditFailure_NotificationContent,@NotificationAuditFailure_NotificationDispatch,@NotificationAuditFailure_CreatedBy" +
                ",@NotificationAuditFailure_CreatedOn,@NotificationAuditFailure_UpdatedBy,@NotificationAuditFailure_UpdatedOn,@NotificationAuditFailure_Status,@NotificationAuditFailure_TrackId) ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;

            // out put parameter

            SqlParameter auditFailureId = new SqlParameter();
            // Output parameter as in LogPreNotification; the id is read from the OUTPUT row
            // further down.
            auditFailureId.ParameterName = "NotificationAuditFailure_Id";
            auditFailureId.Direction = ParameterDirection.Output;
            auditFailureId.DbType = DbType.Guid;
            dbCommand.Parameters.Add(auditFailureId);

            SqlParameter auditIdParameter = new SqlParameter();
            auditIdParameter.ParameterName = "@NotificationAuditFailure_NotificationAuditId";
            // Links the failure to its audit. The audit search finds the failure only through this
            // column.
            auditIdParameter.Value = notificationAuditId;
            dbCommand.Parameters.Add(auditIdParameter);
            SqlParameter contentParameter = new SqlParameter();
            contentParameter.ParameterName = "@NotificationAuditFailure_NotificationContent";
            // This text is later passed to CelloXmlSerializer.DeserializeUsingXmlSerializer as a
            // TextMessageContent or a FileContent, chosen by the audit's content type, so it must
            // be in that form for the failure to be rebuilt.
            contentParameter.Value = serializedNotificationContent;
            dbCommand.Parameters.Add(contentParameter);
            SqlParameter destinationParameter = new SqlParameter();
            destinationParameter.ParameterName = "@NotificationAuditFailure_NotificationDispatch";
            // Likewise deserialized later as an EmailDestination or an FtpDestination, chosen by
            // the audit's destination type.
            destinationParameter.Value = serializedNotificationDestination;
            dbCommand.Parameters.Add(destinationParameter);

            SqlParameter createdByParamter = new SqlParameter();
            createdByParamter.ParameterName = "@NotificationAuditFailure_CreatedBy";
            // The same user is recorded as creator and as updater.
            createdByParamter.Value = userId;
            dbCommand.Parameters.Add(createdByParamter);

            SqlParameter createdDateParamter = new SqlParameter();
            createdDateParamter.ParameterName = "@NotificationAuditFailure_CreatedOn";
            createdDateParamter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdDateParamter);

            SqlParameter updatedByParamter = new SqlParameter();
            updatedByParamter.ParameterName = "@NotificationAuditFailure_UpdatedBy";
            updatedByParamter.Value = userId;
            dbCommand.Parameters.Add(updatedByParamter);

            SqlParameter updatedDateParamter = new SqlParameter();
            updatedDateParamter.ParameterName = "@NotificationAuditFailure_UpdatedOn";
            updatedDateParamter.Value = DateTime.Now;
            dbCommand.Parameters.Add(updatedDateParamter);

            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@NotificationAuditFailure_Status";
            // The failure row's Status is always true.
            statusParameter.Value = true;
            dbCommand.Parameters.Add(statusParameter);

            SqlParameter trackIdParameter = new SqlParameter();
            trackIdParameter.ParameterName = "@NotificationAuditFailure_TrackId";
            if (string.IsNullOrEmpty(trackId))
            {
                trackIdParameter.Value = DBNull.Value;
            }
            else
            {
                // A non-empty track id lets the TrackId filter find the audit through its failure
                // row.
                trackIdParameter.Value = trackId;
            }
            dbCommand.Parameters.Add(trackIdParameter);

            // OUTPUT returns the new failure row's id, and the first row read is returned.
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // The failure id is returned as a GUID string. The audit reader later uses
                    // this id as the content id and destination id of the rebuilt objects.
                    Guid auditId = reader.GetGuid(0);
                    return auditId.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// This method is used to get the batch details for the list of batch identifiers
        /// </summary>
        /// <param name="batchIds">List of Batch Identifiers</param>
        /// <returns>Return list of notification batch details</returns>
        public Dictionary<string, NotificationBatch> GetNotificationBatchDetails(string[] batchIds)
        {
            // An empty list is rejected here, before GetInParameterNames could fall back to its ''
            // placeholder.
            if (batchIds == null || batchIds.Length <= 0)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Batch Identifiers are null or empty."));
            }
            // Batches whose dispatched status is NULL are kept explicitly. A plain != test would
            // drop them, because NULL fails every comparison.
            String query = "select * from NotificationBatch where NotificationBatch_Id in (" + GetInParameterNames("@batchId", batchIds)
                + ") and (NotificationBatch_DispatchedStatus is null or NotificationBatch_DispatchedStatus != @NotificationBatch_DispatchedStatus)";

            // A fresh Database per call.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;
            // Binds @batchId0, @batchId1 and so on, matching the names GetInParameterNames wrote
            // into the IN list.
            AddInParameters("@batchId", batchIds, dbCommand);
            SqlParameter batchDispatchStatusParam = new SqlParameter();
            batchDispatchStatusParam.ParameterName = "@NotificationBatch_DispatchedStatus";
            // Batches with dispatched status 2 are left out. The value is a raw integer here,
            // while other queries use DispatchStatus members.
            batchDispatchStatusParam.Value = 2;
            dbCommand.Parameters.Add(batchDispatchStatusParam);
            // Keyed by batch id as read from NotificationBatch_Id.
            Dictionary<string, NotificationBatch> notificationBatches = new Dictionary<string, NotificationBatch>();
            using (IDataReader notificationBatchReader = database.ExecuteReader(dbCommand))
            {
                while (notificationBatchReader.Read())
                {
                    // Each row becomes a full NotificationBatch, with optional columns left at
                    // their defaults when NULL.
                    NotificationBatch notificationBatch = GetNotificationBatchDetailsFromReader(notificationBatchReader);
                    // Dictionary.Add throws if the same batch id is read twice.
                    notificationBatches.Add(notificationBatch.BatchId, notificationBatch);
                }
                // Batch ids with no row, or whose row was filtered out by the status test, are
                // simply absent from the dictionary.
                return notificationBatches;
            }
        }

        /// <summary>
        /// This method is used to update the notification batch details with dispatched status
        /// </summary>
        /// <param name="notificationBatchDispatchedStatus">List of Notification Batch (Id and Dispatched Status)</param>
        public void UpdateNotificationBatchDispatchedStatus(Dictionary<string, DispatchStatus> notificationBatchDispatchedStatus)
        {
            // A null or empty map is rejected. Inside it, entries with null or empty keys are
            // skipped and do not throw.
            if (notificationBatchDispatchedStatus == null || notificationBatchDispatchedStatus.Count <= 0)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Batch details with status is null or empty."), "notificationBatchDispatchedStatus");
            }
            // Iterates the keys and looks each value up again by key; the dictionary is not
            // changed during the loop.
            foreach (string batchId in notificationBatchDispatchedStatus.Keys)
            {
                if (!String.IsNullOrEmpty(batchId))
                {
                    // Each batch is updated by its own command, so a failure partway leaves the
                    // earlier updates in place.
                    UpdateNotificationBatchDispatchedStatus(batchId, notificationBatchDispatchedStatus[batchId]);
                }
            }
        }

        /// <summary>
        /// This method is used to update the notification batch dispatched status
        /// </summary>
        /// <param name="batchId">Notification Batch Identifier</param>
        /// <param name="dispatchedStatus">Notification Batch Dispatched Status</param>
        /// <remarks>
        /// You need to update a batch details using <see cref=" System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public void UpdateNotificationBatchDispatchedStatus(string batchId, DispatchStatus dispatchedStatus)
        {
            // The status needs no check: any enum value, named or not, is stored as its number.
            if (string.IsNullOrEmpty(batchId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Notification Batch Identifier is null or empty."), "batchId");
            }

            // This is the column the audit search tests for Completed or Failure. Setting it moves
            // every audit linked to this batch into or out of the search results at once.
            String query = "update NotificationBatch set NotificationBatch_DispatchedStatus = @NotificationBatch_DispatchedStatus where NotificationBatch_Id = @NotificationBatch_Id ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;
            SqlParameter batchStatusParameter = new SqlParameter();
            batchStatusParameter.ParameterName = "@NotificationBatch_DispatchedStatus";
            // The status is stored as the enum's integer value, and the audit queries compare
            // against that integer.
            batchStatusParameter.Value = (int)dispatchedStatus;
            dbCommand.Parameters.Add(batchStatusParameter);
            SqlParameter batchIdParamter = new SqlParameter();
            batchIdParamter.ParameterName = "@NotificationBatch_Id";
            // No row changes if the batch id matches none, and no error is raised.
            batchIdParamter.Value = batchId;
            dbCommand.Parameters.Add(batchIdParamter);

            // The row count is ignored.
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// This method is  used for saving ftp details
        /// </summary>
        /// <param name="ftpDetails">Ftp Details</param>
        /// <remarks>
        /// You need to save ftp data using <see cref=" System.Data.IDbCommand.ExecuteNonQuery()"/>.
        /// </remarks>
        public void AddBatchFtpDetails(FtpDetails ftpDetails)
        {
            // Every FTP field is required except StatusMessage, which is stored as NULL when
            // empty.
            if (ftpDetails == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Details is null."), "ftpDetails");
            }

            if (String.IsNullOrEmpty(ftpDetails.BatchId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Batch Id is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDetails.FtpAddress))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp Address is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDetails.FtpUserName))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp User Name is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDetails.FtpPassword))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Ftp password is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDetails.FileName))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "File Name is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDetails.FilePath))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "File Path is null or empty."));
            }

            if (String.IsNullOrEmpty(ftpDetails.CreatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Created By is null or empty."));
            }
            if (String.IsNullOrEmpty(ftpDetails.UpdatedBy))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Updated By is null or empty."));
            }

            // Inserts one FTP transfer record for a batch. The batch id is stored as given and is
            // not looked up in NotificationBatch here.
            String query = "Insert into BatchFtpDetails(BatchFtpDetails_BatchId,BatchFtpDetails_FtpAddress,BatchFtpDetails_FtpUserName,BatchFtpDetails_FtpPassword,BatchFtpDetails_FilePath,BatchFtpDetails_FileName,BatchFtpDetails_FtpStatus,BatchFtpDetails_StatusMessage" +
                ", BatchFtpDetails_CreatedBy, BatchFtpDetails_CreatedOn,BatchFtpDetails_UpdatedBy,BatchFtpDetails_UpdatedOn,BatchFtpDetails_Status,BatchFtpDetails_IsSecured) " +
                " values (@BatchFtpDetails_BatchId,@BatchFtpDetails_FtpAddress,@BatchFtpDetails_FtpUserName,@BatchFtpDetails_FtpPassword,@BatchFtpDetails_FilePath,@BatchFtpDetails_FileName,@BatchFtpDetails_FtpStatus,@BatchFtpDetails_StatusMessage,@BatchFtpDetails_CreatedBy" +
                ", @BatchFtpDetails_CreatedOn,@BatchFtpDetails_UpdatedBy,@BatchFtpDetails_UpdatedOn,@BatchFtpDetails_Status,@BatchFtpDetails_IsSecured)";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();

            dbCommand.CommandType = CommandType.Text;


            SqlParameter batchIdParameter = new SqlParameter();
            batchIdParameter.ParameterName = "@BatchFtpDetails_BatchId";
            batchIdParameter.Value = ftpDetails.BatchId;
            dbCommand.Parameters.Add(batchIdParameter);
            SqlParameter addressParameter = new SqlParameter();
            addressParameter.ParameterName = "BatchFtpDetails_FtpAddress";
            addressParameter.Value = ftpDetails.FtpAddress;
            dbCommand.Parameters.Add(addressParameter);
            SqlParameter userNameParameter = new SqlParameter();
            userNameParameter.ParameterName = "@BatchFtpDetails_FtpUserName";
            userNameParameter.Value = ftpDetails.FtpUserName;
            dbCommand.Parameters.Add(userNameParameter);

            SqlParameter passwordParameter = new SqlParameter();
            passwordParameter.ParameterName = "@BatchFtpDetails_FtpPassword";
            // The FTP password is stored as given.
            passwordParameter.Value = ftpDetails.FtpPassword;
            dbCommand.Parameters.Add(passwordParameter);

            SqlParameter filePathParameter = new SqlParameter();
            filePathParameter.ParameterName = "@BatchFtpDetails_FilePath";
            filePathParameter.Value = ftpDetails.FilePath;
            dbCommand.Parameters.Add(filePathParameter);

            SqlParameter fileNameParameter = new SqlParameter();
            fileNameParameter.ParameterName = "@BatchFtpDetails_FileName";
            fileNameParameter.Value = ftpDetails.FileName;
            dbCommand.Parameters.Add(fileNameParameter);
            SqlParameter statusParameter = new SqlParameter();
            statusParameter.ParameterName = "@BatchFtpDetails_FtpStatus";
            // FtpStatus is taken from the object without conversion.
            statusParameter.Value = ftpDetails.FtpStatus;
            dbCommand.Parameters.Add(statusParameter);

            SqlParameter statusMessageParameter = new SqlParameter();
            statusMessageParameter.ParameterName = "@BatchFtpDetails_StatusMessage";
            if (!string.IsNullOrEmpty(ftpDetails.StatusMessage))
            {
                statusMessageParameter.Value = ftpDetails.StatusMessage;
            }
            else
            {
                statusMessageParameter.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(statusMessageParameter);

            SqlParameter createdByParameter = new SqlParameter();
            createdByParameter.ParameterName = "@BatchFtpDetails_CreatedBy";
            createdByParameter.Value = ftpDetails.CreatedBy;
            dbCommand.Parameters.Add(createdByParameter);

            SqlParameter createdOnParameter = new SqlParameter();
            createdOnParameter.ParameterName = "@BatchFtpDetails_CreatedOn";
            createdOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(createdOnParameter);

            SqlParameter updatedByParameter = new SqlParameter();
            updatedByParameter.ParameterName = "@BatchFtpDetails_UpdatedBy";
            updatedByParameter.Value = ftpDetails.UpdatedBy;
            dbCommand.Parameters.Add(updatedByParameter);

            SqlParameter updatedOnParameter = new SqlParameter();
            updatedOnParameter.ParameterName = "@BatchFtpDetails_UpdatedOn";
            updatedOnParameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(updatedOnParameter);

            SqlParameter batchStatusParameter = new SqlParameter();
            batchStatusParameter.ParameterName = "@BatchFtpDetails_Status";
            // The row status is always stored as true.
            batchStatusParameter.Value = true;
            dbCommand.Parameters.Add(batchStatusParameter);

            SqlParameter batchSecuredStatusParameter = new SqlParameter();
            batchSecuredStatusParameter.ParameterName = "@BatchFtpDetails_IsSecured";
            // IsSecured is stored as given.
            batchSecuredStatusParameter.Value = ftpDetails.IsSecured;
            dbCommand.Parameters.Add(batchSecuredStatusParameter);
            // The row count is ignored, and nothing is returned.
            database.ExecuteNonQuery(dbCommand);
        }

        #endregion

        /// <summary>
        /// This method gets the notification audit details in log page under action column
        /// </summary>
        /// <param name="notificationAuditSearchCondition">Notification Audit Search Condition</param>
        /// <returns>Returns the Notification Audits based on the filter condition</returns>
        [Obsolete("Use GetNotificationAuditDetails method")]
        public Dictionary<NotificationStatus, List<NotificationAudit>> GetNotificationAuditDetailsWithNotificationStatus(NotificationAuditSearchCondition notificationAuditSearchCondition)
        {
            // Groups audits by Success or Failure instead of keying them by destination, and does
            // not collapse duplicate rows. An audit that joins to several dispatch or failure rows
            // therefore appears once per row.
            Dictionary<NotificationStatus, List<NotificationAudit>> notificationAuditList = new Dictionary<NotificationStatus, List<NotificationAudit>>();

            StringBuilder queryWithRowNumber = new StringBuilder();
            // Shares the sort handling with GetNotificationAuditDetails. The condition must not be
            // null, as its sort fields are read here.
            queryWithRowNumber.Append("select ROW_NUMBER() over(order by " + GetOrderByClause(notificationAuditSearchCondition.SortString,
                notificationAuditSearchCondition.SortExpression) + ") as RowNumber, NotificationAudit.*,NotificationDispatch.NotificationDispatch_Id, ");
            queryWithRowNumber.Append(" NotificationAuditFailure.*,NotificationDetails.*,NotificationMaster.* from NotificationAudit inner join " +
                "NotificationDetails on NotificationDetails_Id = NotificationAudit_NotificationId inner join NotificationMaster on NotificationDetails_NotificationId = NotificationMaster_Id " +
                "left outer join NotificationDispatch on NotificationDispatch_NotificationAuditId = NotificationAudit_Id");
            queryWithRowNumber.Append(" left outer join NotificationAuditFailure on NotificationAuditFailure_NotificationAuditId = NotificationAudit_Id left outer join NotificationBatch on NotificationBatch_Id=NotificationAudit_NotificationBatchId");
            // Unlike GetNotificationAuditDetails, neither OR branch carries its own filters. The
            // three closing parentheses at the end of the next Append close the batch branch and
            // the outer group, so every filter appended later applies to both branches.
            queryWithRowNumber.Append(" where NotificationAudit_Status = 1 and (NotificationAudit_NotificationBatchId is null and (NotificationAudit_NotificationStatus in ('" +
                Convert.ToInt16(NotificationStatus.Success, CultureInfo.InvariantCulture) + "','" + Convert.ToInt16(NotificationStatus.Failure,
                CultureInfo.InvariantCulture) + "')) ");
            queryWithRowNumber.Append(" or (NotificationAudit_NotificationBatchId is Not Null and NotificationBatch_DispatchedStatus in ('"
                + Convert.ToInt16(DispatchStatus.Completed, CultureInfo.InvariantCulture) + "','"
                + Convert.ToInt16(DispatchStatus.Failure, CultureInfo.InvariantCulture) + "')))");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            // This text is replaced by the paged query further down, after the filters below have
            // been appended.
            dbCommand.CommandText = queryWithRowNumber.ToString();

            dbCommand.CommandType = CommandType.Text;
            // This method applies a smaller set of filters: tenant, tenant list, notification id,
            // dates, a single content type, a single destination type and track id. The dispatch
            // id, failure id, status, type lists, name and user filters are not applied. The dates
            // here test UpdatedOn, not CreatedOn.
            if (notificationAuditSearchCondition != null)
            {
                if (!string.IsNullOrEmpty(notificationAuditSearchCondition.TenantId))
                {
                    queryWithRowNumber.Append(" and NotificationAudit_TenantId = @tenantId");
                    dbCommand.Parameters.Add(GetSqlParameter("@tenantId", notificationAuditSearchCondition.TenantId));
                }
                //check the NotificationMaster_Id in NotificationMaster table
                if (!string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationId))
                {
                    queryWithRowNumber.Append(" and NotificationMaster_Id = @NotificationMaster_Id");
                    dbCommand.Parameters.Add(GetSqlParameter("@NotificationMaster_Id", notificationAuditSearchCondition.NotificationId));
                }
                if (notificationAuditSearchCondition.TenantIds != null
                    && notificationAuditSearchCondition.TenantIds.Length > 0)
                {
                    queryWithRowNumber.Append(" and NotificationAudit_TenantId in (" + GetInParameterNames("@tenantIds", notificationAuditSearchCondition.TenantIds) + ")");
                    AddInParameters("@tenantIds", notificationAuditSearchCondition.TenantIds, dbCommand);
                }
                if (notificationAuditSearchCondition.StartDate.HasValue)
                {
                    // Style 101 formats the date as mm/dd/yyyy and converts it back, which drops
                    // the time of day, so only UpdatedOn's date is compared. An audit whose
                    // UpdatedOn is NULL fails both date tests.
                    queryWithRowNumber.Append(" and CONVERT(datetime,CONVERT(varchar, NotificationAudit_UpdatedOn,101),101)  >= @startDate ");
                    dbCommand.Parameters.Add(GetSqlParameter("@startDate", notificationAuditSearchCondition.StartDate));
                }
                if (notificationAuditSearchCondition.EndDate.HasValue)
                {
                    // Because the time is dropped, an audit updated at any hour of the EndDate's
                    // day matches an EndDate set to midnight of that day.
                    queryWithRowNumber.Append(" and CONVERT(datetime,CONVERT(varchar, NotificationAudit_UpdatedOn,101),101)  <= @endDate ");
                    dbCommand.Parameters.Add(GetSqlParameter("@endDate", notificationAuditSearchCondition.EndDate));
                }
                if (notificationAuditSearchCondition.ContentType.HasValue)
                {
                    queryWithRowNumber.Append(" and NotificationAudit_NotificationContentType = @contentType ");
                    dbCommand.Parameters.Add(GetSqlParameter("@contentType", Convert.ToInt32(notificationAuditSearchCondition.ContentType, CultureInfo.InvariantCulture)));
                }
                if (notificationAuditSearchCondition.DestinationType.HasValue)
                {
                    queryWithRowNumber.Append(" and NotificationAudit_NotificationDispatchType = @dispatchType ");
                    dbCommand.Parameters.Add(GetSqlParameter("@dispatchType", Convert.ToInt32(notificationAuditSearchCondition.DestinationType, CultureInfo.InvariantCulture)));
                }
                if (!string.IsNullOrEmpty(notificationAuditSearchCondition.TrackId))
                {
                    queryWithRowNumber.Append(" and ( NotificationAuditFailure_TrackId = @trackId or NotificationDispatch_TrackId = @trackId) ");
                    dbCommand.Parameters.Add(GetSqlParameter("@trackId", notificationAuditSearchCondition.TrackId));

                }
            }

            StringBuilder batchQuery = new StringBuilder();
            // Same paging arithmetic as GetNotificationAuditDetails.
            if (notificationAuditSearchCondition.PageNumber > 0)
            {
                batchQuery.Append(" where RowNumber >= " + ((notificationAuditSearchCondition.PageNumber - 1) * notificationAuditSearchCondition.PageSize + 1));
            }
            if (notificationAuditSearchCondition.PageSize * notificationAuditSearchCondition.PageNumber > 0)
            {
                batchQuery.Append(batchQuery.Length > 0 ? " and " : " where");
                batchQuery.Append(" RowNumber <= " + (notificationAuditSearchCondition.PageSize * notificationAuditSearchCondition.PageNumber));
            }

            batchQuery.Insert(0, "Select * from (" + queryWithRowNumber.ToString() + ") as NotificationAuditDetails");

            // Replaces the earlier command text with the filtered and paged query.
            dbCommand.CommandText = batchQuery.ToString();

            // CommandType stays as set above, and the reader is disposed when the using block
            // ends.
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    NotificationAudit notificationAudit = GetNotificationAuditDetailsFromReader(reader);
                    // Each row is added to the Success or Failure list, chosen by the reader's
                    // failure-row test.
                    FillNotificationAuditDetailsList(notificationAuditList, notificationAudit);
                }
                // Only statuses that occurred get a key, so a page with no failures has no Failure
                // entry at all.
                return notificationAuditList;
            }
        }

        /// <summary>
        /// This method gets the notification audit count based on the filter condition
        /// </summary>
        /// <param name="notificationAuditSearchCondition">Notification Audit Search Condition</param>
        /// <returns>Returns the notification audit count based on the filter condition</returns>
        public int GetNotificationAuditDetailsCount(NotificationAuditSearchCondition notificationAuditSearchCondition)
        {

            // Builds the same filtered query as GetNotificationAuditDetails, without the
            // ROW_NUMBER, the wrapper or paging, so the sort fields are never read.
            StringBuilder queryWithRowNumber = new StringBuilder();
            // Counts joined rows, not distinct audits. An audit with more than one dispatch or
            // failure row is counted once per row.
            queryWithRowNumber.Append("select Count(NotificationAudit_Id) ");
            // Same joins as the audit search, so the inner joins also drop audits without details
            // or master rows from the count.
            queryWithRowNumber.Append("from NotificationAudit inner join " +
                "NotificationDetails on NotificationDetails_Id = NotificationAudit_NotificationId inner join NotificationMaster on NotificationDetails_NotificationId = NotificationMaster_Id " +
                "left outer join NotificationDispatch on NotificationDispatch_NotificationAuditId = NotificationAudit_Id");
            queryWithRowNumber.Append(" left outer join NotificationAuditFailure on NotificationAuditFailure_NotificationAuditId = NotificationAudit_Id left outer join NotificationBatch on NotificationBatch_Id=NotificationAudit_NotificationBatchId");
            // The OR grouping matches GetNotificationAuditDetails, so the dispatch, failure and
            // status filters are added in each branch.
            queryWithRowNumber.Append(" where NotificationAudit_Status = 1 AND (NotificationAudit_Notificationstatus in('"
                + Convert.ToInt16(NotificationStatus.Success, CultureInfo.InvariantCulture) + "','"
                + Convert.ToInt16(NotificationStatus.Failure, CultureInfo.InvariantCulture) + "') and NotificationAudit_NotificationBatchId is null ");
            // Every use of the condition in this method is guarded by a null test, and
            // SetSearchConditions accepts null, so a null condition counts all rows that pass the
            // status and batch tests.
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationDispatchId))
            {
                queryWithRowNumber.Append(" and NotificationDispatch_Id = @notificationDispatchId ");
            }
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationFailureId))
            {
                queryWithRowNumber.Append(" AND NotificationAuditFailure_Id = @notificationFailureId ");
            }
            if (notificationAuditSearchCondition != null)
            {
                if (notificationAuditSearchCondition.NotificationStatus.HasValue)
                {
                    // A quoted numeric literal, as in GetNotificationAuditDetails. A status other
                    // than Success or Failure leaves the non-batch branch empty.
                    queryWithRowNumber.Append(" and NotificationAudit_NotificationStatus = '"
                        + Convert.ToInt16(notificationAuditSearchCondition.NotificationStatus,
                          CultureInfo.InvariantCulture) + "' ");
                }
            }
            // The batch branch and the outer group are closed below, so the filters added after
            // that apply to both branches.
            queryWithRowNumber.Append(" or (NotificationAudit_NotificationBatchId is Not Null and NotificationBatch_DispatchedStatus in ('"
                                      + Convert.ToInt16(DispatchStatus.Completed, CultureInfo.InvariantCulture)
                                      + "','" + Convert.ToInt16(DispatchStatus.Failure, CultureInfo.InvariantCulture)
                                      + "')");
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationDispatchId))
            {
                queryWithRowNumber.Append(" and NotificationDispatch_Id = @notificationDispatchId ");
            }
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationFailureId))
            {
                queryWithRowNumber.Append(" AND NotificationAuditFailure_Id = @notificationFailureId ");
            }
            if (notificationAuditSearchCondition != null
                && notificationAuditSearchCondition.NotificationStatus.HasValue)
            {
                if (notificationAuditSearchCondition.NotificationStatus.Equals(NotificationStatus.Success))
                {
                    // Batch audits count as Success only when no failure row joins to them.
                    queryWithRowNumber.Append(" AND NotificationAuditFailure_Id is Null");
                }
                else
                {
                    queryWithRowNumber.Append(" AND NotificationAuditFailure_Id is not Null");
                }
            }
            // Closes the batch branch and the outer group, so the filters added by
            // SetSearchConditions apply to both.
            queryWithRowNumber.Append("))");
            // A fresh Database is created for the count.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationDispatchId))
            {
                dbCommand.Parameters.Add(GetSqlParameter("@notificationDispatchId", notificationAuditSearchCondition.NotificationDispatchId));
            }
            if (notificationAuditSearchCondition != null
                && !string.IsNullOrEmpty(notificationAuditSearchCondition.NotificationFailureId))
            {
                dbCommand.Parameters.Add(GetSqlParameter("@notificationFailureId", notificationAuditSearchCondition.NotificationFailureId));
            }

            // add filters
            SetSearchConditions(notificationAuditSearchCondition, queryWithRowNumber, dbCommand as SqlCommand);

            // Paging is not applied, so the count covers every matching joined row. It can be
            // larger than the total number of entries GetNotificationAuditDetails returns across
            // all pages, since that method keeps one entry per destination id.
            dbCommand.CommandText = queryWithRowNumber.ToString();

            dbCommand.CommandType = CommandType.Text;

            // The cast assumes COUNT returns an int, which holds unless the count exceeds int
            // range.
            return (int)database.ExecuteScalar(dbCommand);
        }

        /// <summary>
        /// This method gets the notification content details based on the content identifiers
        /// </summary>
        /// <param name="contentIds">List of content ids</param>
        /// <returns>Returns the notification content details based on the content identifiers</returns>
        public Dictionary<string, INotificationContent> GetNotificationContentDetails(string[] contentIds)
        {
            // Ids with no NotificationContent row are absent from the result.
            Dictionary<string, INotificationContent> notificationContents = new Dictionary<string, INotificationContent>();
            StringBuilder queryWithRowNumber = new StringBuilder();
            // Left joins return the row from whichever of the text, file or system detail tables
            // holds the content. GetNotificationContentDetailsFromReader picks by which id column
            // is filled.
            queryWithRowNumber.Append("select NotificationContent.NotificationContent_NotificationAuditId, TextNotificationContent.*,FileNotificationContent.*,SystemNotificationContent.* from NotificationContent ");
            // Each detail table is joined on its own content-id column. If more than one of them
            // holds a given id, the reader takes text first, then file, then system.
            queryWithRowNumber.Append(" left outer join TextNotificationContent on TextNotificationContent.TextNotificationContent_NotificationContentId = NotificationContent_Id");
            queryWithRowNumber.Append(" left outer join FileNotificationContent on FileNotificationContent_NotificationContentId = NotificationContent_Id");
            queryWithRowNumber.Append(" left outer join SystemNotificationContent on SystemNotificationContent_NotificationContentId = NotificationContent_Id");
            // A null or empty id list yields IN (''), which matches no id.
            queryWithRowNumber.Append(" where NotificationContent_Id in (" + GetInParameterNames("@contentId", contentIds) + ")");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = queryWithRowNumber.ToString();

            dbCommand.CommandType = CommandType.Text;
            // Binds @contentId0, @contentId1 and so on. With a null or empty array nothing is
            // bound, and the IN list holds only ''.
            AddInParameters("@contentId", contentIds, dbCommand);
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    INotificationContent notificationContent = GetNotificationContentDetailsFromReader(reader);
                    // The first row per content id is kept.
                    if (!notificationContents.ContainsKey(notificationContent.NotificationContentId))
                        notificationContents.Add(notificationContent.NotificationContentId, notificationContent);
                }
                // Returned as filled; an empty array gives an empty dictionary.
                return notificationContents;
            }
        }

        /// <summary>
        /// This method gets the notification destination details based on the destination identifiers
        /// </summary>
        /// <param name="destinationIds">List of destination ids</param>
        /// <returns>Returns the destination details based on the destination identifiers</returns>
        public Dictionary<string, INotificationDestination> GetNotificationDestinationDetails(string[] destinationIds)
        {
            // Keyed by destination id.
            Dictionary<string, INotificationDestination> notificationDestinations = new Dictionary<string, INotificationDestination>();
            StringBuilder queryWithRowNumber = new StringBuilder();
            // The track id and audit id come from the base dispatch row, and the type-specific
            // columns from whichever detail table matched.
            queryWithRowNumber.Append("select NotificationDispatch.NotificationDispatch_NotificationAuditId, NotificationDispatch.NotificationDispatch_TrackId, EmailNotificationDispatch.*, FtpNotificationDispatch.*, SystemNotificationDispatch.* from NotificationDispatch ");
            // Each typed table joins on its NotificationDispatchId column. The reader checks
            // email, then FTP, then system.
            queryWithRowNumber.Append(" left outer join EmailNotificationDispatch on EmailNotificationDispatch.EmailNotificationDispatch_NotificationDispatchId = NotificationDispatch_Id");
            queryWithRowNumber.Append(" left outer join FtpNotificationDispatch on FtpNotificationDispatch_NotificationDispatchId = NotificationDispatch_Id");
            queryWithRowNumber.Append(" left outer join SystemNotificationDispatch on SystemNotificationDispatch_NotificationDispatchId = NotificationDispatch_Id");
            // A null or empty id array gives IN ('') and so an empty dictionary.
            queryWithRowNumber.Append(" where NotificationDispatch_Id in (" + GetInParameterNames("@destinationId", destinationIds) + ")");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = queryWithRowNumber.ToString();

            dbCommand.CommandType = CommandType.Text;
            // Binds the @destinationId names written into the IN list.
            AddInParameters("@destinationId", destinationIds, dbCommand);
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    INotificationDestination notificationDestination = GetNotificationDestinationDetailsFromReader(reader);
                    // Dispatch rows with no email, FTP or system detail row give null and are
                    // skipped.
                    if (notificationDestination != null)
                    {
                        // Dictionary.Add throws ArgumentException if the same destination id is
                        // read twice, for example when one dispatch id has two rows in the same
                        // typed table.
                        notificationDestinations.Add(notificationDestination.NotificationDestinationId, notificationDestination);
                    }
                }
                // Dispatch ids with no typed row are left out.
                return notificationDestinations;
            }
        }

        /// <summary>
        /// This method updates the notificationAuditid with dispatch status
        /// </summary>
        /// <param name="dispatchStatuses">dispatchStatus</param> 
        public void UpdateNotificationAuditStatus(Dictionary<string, DispatchStatus> dispatchStatuses)
        {
            // Each key is a batch id. The audit found for that batch is set to Success whatever
            // status the entry holds, and the fixed id is stored as the updater.
            foreach (KeyValuePair<string, DispatchStatus> dispatchStatus in dispatchStatuses)
            {
                // A batch with no audit gives an empty id, which makes
                // UpdateNotificationAuditDetailsStatus throw ArgumentException.
                string auditId = GetAuditId(dispatchStatus.Key);
                // Each entry costs two round trips, the scalar select in GetAuditId and the
                // update, each on its own Database object.
                UpdateNotificationAuditDetailsStatus(auditId, NotificationStatus.Success, "3398F837-B988-4708-999D-D3DFE11875B3");
            }
        }
        /// <summary>
        /// Reads the named connection string from the application configuration on every call;
        /// nothing is cached.
        /// </summary>
        private static string GetConnectionString()
        {
            // If the named connection string is missing from the configuration, this throws
            // NullReferenceException.
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ToString();
        }

        /// <summary>
        /// Turns the caller's sort column and direction into the ORDER BY text inside the
        /// ROW_NUMBER clause of both audit search methods.
        /// </summary>
        private static string GetOrderByClause(string sortString, string sortExpression)
        {
            // Each dotted part is bracketed, and any closing bracket inside it is doubled. For
            // example, "NotificationAudit.NotificationAudit_CreatedOn" becomes
            // "[NotificationAudit].[NotificationAudit_CreatedOn]", and "a]b" becomes "[a]]b]".
            string[] parts = (sortString ?? string.Empty).Trim().Split('.');
            // Each part is handled on its own, so a table-qualified column keeps its dots between
            // the bracketed parts.
            for (int index = 0; index < parts.Length; index++)
            {
                // TrimStart and TrimEnd remove brackets the caller already supplied, so
                // [NotificationAudit_CreatedOn] and NotificationAudit_CreatedOn give the same
                // result instead of doubled brackets.
                string part = parts[index].Trim().TrimStart('[').TrimEnd(']');
                parts[index] = "[" + part.Replace("]", "]]") + "]";
            }
            // Any direction text starting with "desc", in any case, gives desc. Everything else,
            // including null, gives asc.
            string direction = !string.IsNullOrEmpty(sortExpression)
                && sortExpression.Trim().StartsWith("desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
            // For the sort column NotificationAudit_CreatedOn and the direction DESC, the result
            // is [NotificationAudit_CreatedOn] desc.
            return string.Join(".", parts) + " " + direction;
        }

        /// <summary>
        /// Produces the comma-separated placeholder list for an IN clause. AddInParameters must be
        /// called with the same prefix and array so that each placeholder gets a value.
        /// </summary>
        private static string GetInParameterNames(string parameterPrefix, string[] values)
        {
            // An empty list returns the literal '' so the IN clause stays valid SQL.
            if (values == null || values.Length == 0)
            {
                return "''";
            }
            // One name per value, in array order, so the indexes line up with those
            // AddInParameters uses.
            string[] parameterNames = new string[values.Length];
            for (int index = 0; index < values.Length; index++)
            {
                // Builds names from the prefix plus a zero-based index. For "@batchId" and three
                // values this gives "@batchId0,@batchId1,@batchId2".
                parameterNames[index] = parameterPrefix + index.ToString(CultureInfo.InvariantCulture);
            }
            // Only names go into the SQL text; the values never appear in it.
            return string.Join(",", parameterNames);
        }

        /// <summary>
        /// Must use the same prefix and indexes as GetInParameterNames. Null values are bound as
        /// empty strings.
        /// </summary>
        private static void AddInParameters(string parameterPrefix, string[] values, DbCommand command)
        {
            // A null array adds nothing, matching the '' placeholder GetInParameterNames returns.
            // An empty array adds nothing either, because the loop never runs.
            if (values == null)
            {
                return;
            }
            for (int index = 0; index < values.Length; index++)
            {
                // The cast to object lets ?? fall back to an empty string. With the prefix
                // @tenantIds, index 2 gets the name @tenantIds2.
                command.Parameters.Add(GetSqlParameter(parameterPrefix + index.ToString(CultureInfo.InvariantCulture), (object)values[index] ?? string.Empty));
            }
        }

        /// <summary>
        /// Maps one NotificationBatch row into a NotificationBatch. Nullable columns are tested by
        /// whether their ToString is empty, since DBNull.ToString gives an empty string.
        /// </summary>
        private static NotificationBatch GetNotificationBatchDetailsFromReader(IDataReader notificationBatchReader)
        {
            NotificationBatch notificationBatch = new NotificationBatch();
            // The batch id is read as text, so a GUID column comes back in its string form.
            notificationBatch.BatchId = notificationBatchReader["NotificationBatch_Id"].ToString();
            // The indexer returns DBNull and not null, so this test always passes, and a NULL
            // comment becomes an empty string.
            if (notificationBatchReader["NotificationBatch_Comments"] != null)
            {
                notificationBatch.Comments = notificationBatchReader["NotificationBatch_Comments"].ToString();
            }
            // Convert.ToInt32 on a NULL column throws InvalidCastException, so content and
            // dispatch type must be present. Enum.ToObject also accepts numbers that match no
            // named member.
            notificationBatch.ContentType = (NotificationContentType)Enum.ToObject(typeof(NotificationContentType), 
                Convert.ToInt32(notificationBatchReader["NotificationBatch_NotificationContentType"], CultureInfo.InvariantCulture));
            notificationBatch.DestinationType = (NotificationDestinationType)Enum.ToObject(typeof(NotificationDestinationType), 
                Convert.ToInt32(notificationBatchReader["NotificationBatch_NotificationDispatchType"], CultureInfo.InvariantCulture));
            // Priority is parsed only when the column has a value. Otherwise it keeps the default
            // from NotificationBatch.
            if (notificationBatchReader["NotificationBatch_Priority"] != null
                && !string.IsNullOrEmpty( notificationBatchReader["NotificationBatch_Priority"].ToString() ))
            {
                // The value goes through its text form and int.Parse, so a stored 2 yields the
                // Priority member whose value is 2.
                int priority = int.Parse(notificationBatchReader["NotificationBatch_Priority"].ToString(),
                                         CultureInfo.InvariantCulture);
                notificationBatch.Priority = (Priority) Enum.ToObject(typeof (Priority), priority);
            }
            // Combine must not be NULL; Convert.ToBoolean throws on DBNull.
            notificationBatch.Combine = Convert.ToBoolean(notificationBatchReader["NotificationBatch_Combine"], CultureInfo.InvariantCulture);

            if (notificationBatchReader["NotificationBatch_DispatchedStatus"] != null
                && !string.IsNullOrEmpty(notificationBatchReader["NotificationBatch_DispatchedStatus"].ToString()))
            {
                // Set only for a non-NULL column; otherwise DispatchStatus keeps the
                // NotificationBatch default.
                notificationBatch.DispatchStatus = (DispatchStatus)Enum.ToObject(typeof(DispatchStatus), 
                    Convert.ToInt32(notificationBatchReader["NotificationBatch_DispatchedStatus"], CultureInfo.InvariantCulture));
            }
            notificationBatch.CreatedBy = notificationBatchReader["NotificationBatch_CreatedBy"].ToString();
            // CreatedOn must be present; Convert.ToDateTime throws on DBNull.
            notificationBatch.CreatedOn = Convert.ToDateTime(notificationBatchReader["NotificationBatch_CreatedOn"], CultureInfo.InvariantCulture);
            notificationBatch.Status = Convert.ToBoolean(notificationBatchReader["NotificationBatch_Status"], CultureInfo.InvariantCulture);
            // UpdatedBy and UpdatedOn are optional and are skipped when NULL.
            if (notificationBatchReader["NotificationBatch_UpdatedBy"] != null && !string.IsNullOrEmpty(notificationBatchReader["NotificationBatch_UpdatedBy"].ToString()))
            {
                notificationBatch.UpdatedBy = notificationBatchReader["NotificationBatch_UpdatedBy"].ToString();
            }
            if (notificationBatchReader["NotificationBatch_UpdatedOn"] != null && !string.IsNullOrEmpty(notificationBatchReader["NotificationBatch_UpdatedOn"].ToString()))
            {
                notificationBatch.UpdatedOn = Convert.ToDateTime(notificationBatchReader["NotificationBatch_UpdatedOn"], CultureInfo.InvariantCulture);
            }
            return notificationBatch;
        }

        /// <summary>
        /// Builds a parameter with only a name and a value, leaving SqlClient to infer the SQL type
        /// from the value's .NET type.
        /// </summary>
        private static SqlParameter GetSqlParameter(string parameterName, object parameterValue)
        {
            return new SqlParameter { ParameterName = parameterName, Value = parameterValue };
        }

        /// <summary>
        /// Turns one joined audit row into a NotificationAudit with its NotificationDetails and
        /// with either failure-based or id-only content and destination.
        /// </summary>
        private static NotificationAudit GetNotificationAuditDetailsFromReader(IDataReader dataReader)
        {
            NotificationAudit notificationAudit = new NotificationAudit();
            // Reads the columns selected by the audit query, so they must stay in its SELECT list.
            notificationAudit.Id = dataReader["NotificationAudit_Id"].ToString();
            // Content and dispatch types must be present; Convert.ToInt32 throws on NULL.
            notificationAudit.NotificationContentType = (NotificationContentType)Enum.ToObject(typeof(NotificationContentType), Convert.ToInt32(dataReader["NotificationAudit_NotificationContentType"], CultureInfo.InvariantCulture));
            notificationAudit.NotificationDestinationType = (NotificationDestinationType)Enum.ToObject(typeof(NotificationDestinationType), Convert.ToInt32(dataReader["NotificationAudit_NotificationDispatchType"], CultureInfo.InvariantCulture));
            // Convert.ToInt32 here also throws on a NULL status column, even though the value is
            // overwritten further down.
            notificationAudit.NotificationStatus = (NotificationStatus)Enum.ToObject(typeof(NotificationStatus), Convert.ToInt32(dataReader["NotificationAudit_NotificationStatus"], CultureInfo.InvariantCulture));
            notificationAudit.NotificationId = dataReader["NotificationAudit_NotificationId"].ToString();
            // A NULL tenant id becomes an empty string.
            notificationAudit.TenantId = dataReader["NotificationAudit_TenantId"].ToString();
            // BatchDetails holds only the batch id, and BatchCount is read only for batch audits.
            // A NULL count becomes 0.
            if (dataReader["NotificationAudit_NotificationBatchId"] != null && !string.IsNullOrEmpty(dataReader["NotificationAudit_NotificationBatchId"].ToString()))
            {
                // Only BatchId is filled in the nested batch. Its other fields keep their
                // defaults, because no NotificationBatch columns are selected.
                notificationAudit.BatchDetails = new NotificationBatch { BatchId = dataReader["NotificationAudit_NotificationBatchId"].ToString() };
                // For example, a stored count of 5 becomes 5.
                notificationAudit.BatchCount = !string.IsNullOrEmpty(dataReader["NotificationAudit_NotificationBatchCount"].ToString()) ? Convert.ToInt32(dataReader["NotificationAudit_NotificationBatchCount"].ToString(), CultureInfo.InvariantCulture) : 0;
            }
            // CreatedBy, CreatedOn and Status must be present in the row. UpdatedBy may be NULL
            // and then becomes an empty string.
            notificationAudit.CreatedBy = dataReader["NotificationAudit_CreatedBy"].ToString();
            notificationAudit.CreatedOn = Convert.ToDateTime(dataReader["NotificationAudit_CreatedOn"], CultureInfo.InvariantCulture);
            notificationAudit.Status = Convert.ToBoolean(dataReader["NotificationAudit_Status"], CultureInfo.InvariantCulture);
            notificationAudit.UpdatedBy = dataReader["NotificationAudit_UpdatedBy"].ToString();
            // UpdatedOn stays at its default when the column is NULL.
            if (!string.IsNullOrEmpty(dataReader["NotificationAudit_UpdatedOn"].ToString()))
            {
                notificationAudit.UpdatedOn = Convert.ToDateTime(dataReader["NotificationAudit_UpdatedOn"], CultureInfo.InvariantCulture);
            }
            // The stored status is replaced below. A row with a failure id becomes Failure, and
            // any other row becomes Success.
            string notificationFailureId = dataReader["NotificationAuditFailure_Id"].ToString();
            // Details are filled for every row, failed or not.
            notificationAudit.NotificationDetails = FillNotificationDetailsFromReader(dataReader);
            if (!string.IsNullOrEmpty(notificationFailureId))
            {
                notificationAudit.NotificationStatus = NotificationStatus.Failure;
                FillNotificationAuditFailureDetails(notificationAudit, dataReader);
            }
            else
            {
                notificationAudit.NotificationStatus = NotificationStatus.Success;
                FillNotificationContentDestinationDetails(notificationAudit, dataReader);
            }
            return notificationAudit;
        }

        /// <summary>
        /// Copies the NotificationDetails columns, plus the master's name and description, into a
        /// NotificationDetails object.
        /// </summary>
        private static NotificationDetails FillNotificationDetailsFromReader(IDataReader dataReader)
        {
            // CreatedOn and UpdatedOn here use Convert.ToDateTime without a culture, unlike the
            // audit fields.
            NotificationDetails notificationDetails = new NotificationDetails()
            {
                Id = dataReader["NotificationDetails_Id"].ToString(),
                NotificationId = dataReader["NotificationDetails_NotificationId"].ToString(),
                NotificationName = dataReader["NotificationMaster_Name"].ToString(),
                Description = dataReader["NotificationMaster_Description"].ToString(),
                TenantId = dataReader["NotificationDetails_TenantId"].ToString(),
                CreatedBy = dataReader["NotificationDetails_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["NotificationDetails_CreatedOn"]),
                UpdatedBy = dataReader["NotificationDetails_UpdatedBy"].ToString(),
                Status = Convert.ToBoolean(dataReader["NotificationDetails_Status"], CultureInfo.InvariantCulture)
            };
            // UpdatedOn is set only when the column is not NULL.
            if (!string.IsNullOrEmpty(dataReader["NotificationDetails_UpdatedOn"].ToString()))
            {
                notificationDetails.UpdatedOn = Convert.ToDateTime(dataReader["NotificationDetails_UpdatedOn"]);
            }
            return notificationDetails;
        }

        /// <summary>
        /// Builds id-only content and destination objects for an audit without a failure row,
        /// choosing the classes by the audit's content and destination types.
        /// </summary>
        private static void FillNotificationContentDestinationDetails(NotificationAudit notificationAudit, IDataReader dataReader)
        {
            // The dispatch id is used as both the content id and the destination id of the built
            // objects.
            string notificationContentId = dataReader["NotificationDispatch_Id"].ToString();
            // An audit with no dispatch row gets neither object, and GetNotificationAuditDetails
            // then leaves it out because its destination is null.
            if (!string.IsNullOrEmpty(notificationContentId))
            {
                // The batch and non-batch variant of each type map to the same class.
                if (notificationAudit.NotificationContentType.Equals(NotificationContentType.BatchText)
                    || notificationAudit.NotificationContentType.Equals(NotificationContentType.Text))
                {
                    notificationAudit.NotificationContent = new TextMessageContent { NotificationContentId = notificationContentId };
                }
                else if (notificationAudit.NotificationContentType.Equals(NotificationContentType.BatchFile)
                    || notificationAudit.NotificationContentType.Equals(NotificationContentType.File))
                {
                    notificationAudit.NotificationContent = new FileContent { NotificationContentId = notificationContentId };
                }
                else if (notificationAudit.NotificationContentType.Equals(NotificationContentType.BatchSystemNotification)
                    || notificationAudit.NotificationContentType.Equals(NotificationContentType.SystemNotification))
                {
                    notificationAudit.NotificationContent = new SystemNotificationContent { NotificationContentId = notificationContentId };
                }
                // A content type outside text, file and system leaves NotificationContent null.
                // The destination is chosen independently here.
                if (notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.BatchEmail)
                    || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.Email))
                {
                    notificationAudit.NotificationDestination = new EmailDestination { NotificationDestinationId = notificationContentId };
                }
                else if (notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.BatchFtp)
                    || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.Ftp) || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.BatchSftp)
                    || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.Sftp))
                {
                    // SFTP and batch SFTP are built as FtpDestination, like plain FTP.
                    notificationAudit.NotificationDestination = new FtpDestination { NotificationDestinationId = notificationContentId };
                }
                else if (notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.BatchSystemNotification)
                    || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.SystemNotification))
                {
                    notificationAudit.NotificationDestination = new SystemNotificationDestination { NotificationDestinationId = notificationContentId };
                }
            }
        }

        /// <summary>
        /// The content and destination are rebuilt from the XML saved with the failure. Only text
        /// and file content and email and FTP destinations are deserialized.
        /// </summary>
        private static void FillNotificationAuditFailureDetails(NotificationAudit notificationAudit, IDataReader dataReader)
        {
            // NULL payload columns read as empty strings, and their blocks below are skipped.
            string serializedNotificationContent = dataReader["NotificationAuditFailure_NotificationContent"].ToString();
            string serializedNotificationDestination = dataReader["NotificationAuditFailure_NotificationDispatch"].ToString();
            if (!string.IsNullOrEmpty(serializedNotificationContent))
            {
                if (notificationAudit.NotificationContentType.Equals(NotificationContentType.BatchText)
                    || notificationAudit.NotificationContentType.Equals(NotificationContentType.Text))
                {
                    // Deserializes the XML saved by AddNotificationFailureDetails; the type must
                    // match what was serialized.
                    notificationAudit.NotificationContent = CelloXmlSerializer.DeserializeUsingXmlSerializer<TextMessageContent>(serializedNotificationContent);
                }
                else if (notificationAudit.NotificationContentType.Equals(NotificationContentType.BatchFile)
                    || notificationAudit.NotificationContentType.Equals(NotificationContentType.File))
                {
                    notificationAudit.NotificationContent = CelloXmlSerializer.DeserializeUsingXmlSerializer<FileContent>(serializedNotificationContent);
                }
                // The content and destination ids are replaced by the failure id. So failed audits
                // are keyed by failure id in GetNotificationAuditDetails.
                if (notificationAudit.NotificationContent != null)
                {
                    // Overwrites whatever content id the XML held with the failure id.
                    notificationAudit.NotificationContent.NotificationContentId = dataReader["NotificationAuditFailure_Id"].ToString();
                }
            }
            if (!string.IsNullOrEmpty(serializedNotificationDestination))
            {
                if (notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.BatchEmail)
                    || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.Email))
                {
                    // Email destinations are rebuilt with all their fields from the saved XML.
                    notificationAudit.NotificationDestination = CelloXmlSerializer.DeserializeUsingXmlSerializer<EmailDestination>(serializedNotificationDestination);
                }
                else if (notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.BatchFtp)
                    || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.Ftp) || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.BatchSftp)
                    || notificationAudit.NotificationDestinationType.Equals(NotificationDestinationType.Sftp))
                {
                    // SFTP types also deserialize as FtpDestination.
                    notificationAudit.NotificationDestination = CelloXmlSerializer.DeserializeUsingXmlSerializer<FtpDestination>(serializedNotificationDestination);
                }
                if (notificationAudit.NotificationDestination != null)
                {
                    notificationAudit.NotificationDestination.NotificationDestinationId = dataReader["NotificationAuditFailure_Id"].ToString();
                }
            }
        }

        /// <summary>
        /// Groups audits by Success or Failure. The list for a status is created when the first
        /// audit with that status arrives.
        /// </summary>
        private static void FillNotificationAuditDetailsList(Dictionary<NotificationStatus, List<NotificationAudit>> notificationAuditList, NotificationAudit notificationAudit)
        {
            // The audit reader only ever sets Success or Failure, so every audit lands in one of
            // the two lists.
            if (notificationAudit.NotificationStatus.Equals(NotificationStatus.Success))
            {
                if (notificationAuditList.ContainsKey(NotificationStatus.Success))
                {
                    notificationAuditList[NotificationStatus.Success].Add(notificationAudit);
                }
                else
                {
                    notificationAuditList.Add(NotificationStatus.Success, new List<NotificationAudit> { notificationAudit });
                }
            }
            else if (notificationAudit.NotificationStatus.Equals(NotificationStatus.Failure))
            {
                if (notificationAuditList.ContainsKey(NotificationStatus.Failure))
                {
                    notificationAuditList[NotificationStatus.Failure].Add(notificationAudit);
                }
                else
                {
                    notificationAuditList.Add(NotificationStatus.Failure, new List<NotificationAudit> { notificationAudit });
                }
            }
        }

        /// <summary>
        /// Builds the typed content for one row from whichever detail table matched.
        /// </summary>
        private static INotificationContent GetNotificationContentDetailsFromReader(IDataReader dataReader)
        {
            INotificationContent notificationContent = null;
            string textContentId = dataReader["TextNotificationContent_NotificationContentId"].ToString();
            string fileContentId = dataReader["FileNotificationContent_NotificationContentId"].ToString();
            string systemContentId = dataReader["SystemNotificationContent_NotificationContentId"].ToString();
            // Checks text, then file, then system. The first filled id decides the type, and null
            // comes back when none is filled.
            if (!string.IsNullOrEmpty(textContentId))
            {
                notificationContent = GetTextNotificationContentDetailsFromReader(dataReader);
            }
            else if (!string.IsNullOrEmpty(fileContentId))
            {
                notificationContent = GetFileNotificationContentDetailsFromReader(dataReader);
            }
            else if (!string.IsNullOrEmpty(systemContentId))
            {
                notificationContent = GetSystemNotificationContentDetailsFromReader(dataReader);
            }
            if (notificationContent != null)
            {
                // The audit id comes from the base NotificationContent row.
                notificationContent.NotificationAuditId = dataReader["NotificationContent_NotificationAuditId"].ToString();
            }
            return notificationContent;
        }

        /// <summary>
        /// Maps the FileNotificationContent columns. Optional columns that are NULL leave the
        /// FileContent defaults in place.
        /// </summary>
        private static FileContent GetFileNotificationContentDetailsFromReader(IDataReader dataReader)
        {
            FileContent notificationContent = new FileContent();
            notificationContent.NotificationContentId = dataReader["FileNotificationContent_NotificationContentId"].ToString();
            if (!string.IsNullOrEmpty(dataReader["FileNotificationContent_ArchivedFilePath"].ToString()))
            {
                // ArchivedFilePath is read back into FilePath, the reverse of the insert.
                notificationContent.FilePath = dataReader["FileNotificationContent_ArchivedFilePath"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["FileNotificationContent_FileType"].ToString()))
            {
                notificationContent.FileType = dataReader["FileNotificationContent_FileType"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["FileNotificationContent_FileName"].ToString()))
            {
                notificationContent.FileName = dataReader["FileNotificationContent_FileName"].ToString();
            }
            notificationContent.CreatedBy = dataReader["FileNotificationContent_CreatedBy"].ToString();
            // CreatedOn and Status must be present; Convert throws on DBNull.
            notificationContent.CreatedOn = Convert.ToDateTime(dataReader["FileNotificationContent_CreatedOn"], CultureInfo.InvariantCulture);
            notificationContent.Status = Convert.ToBoolean(dataReader["FileNotificationContent_Status"], CultureInfo.InvariantCulture);
            notificationContent.UpdatedBy = dataReader["FileNotificationContent_UpdatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["FileNotificationContent_UpdatedOn"].ToString()))
            {
                notificationContent.UpdatedOn = Convert.ToDateTime(dataReader["FileNotificationContent_UpdatedOn"], CultureInfo.InvariantCulture);
            }
            return notificationContent;
        }

        /// <summary>
        /// Maps the TextNotificationContent columns into a TextMessageContent.
        /// </summary>
        private static TextMessageContent GetTextNotificationContentDetailsFromReader(IDataReader dataReader)
        {
            TextMessageContent notificationContent = new TextMessageContent();
            notificationContent.NotificationContentId = dataReader["TextNotificationContent_NotificationContentId"].ToString();
            // ProcessedContent and Subject are read as text, so NULL becomes an empty string.
            notificationContent.ProcessedContent = dataReader["TextNotificationContent_ProcessedContent"].ToString();
            notificationContent.Subject = dataReader["TextNotificationContent_Subject"].ToString();
            if (!string.IsNullOrEmpty(dataReader["TextNotificationContent_Content"].ToString()))
            {
                // Content is rebuilt as a StringBuilder, matching the ToString used on insert. A
                // NULL column leaves Content unset.
                notificationContent.Content = new StringBuilder(dataReader["TextNotificationContent_Content"].ToString());
            }
            // A NULL folder path is read back as an empty string.
            notificationContent.AttachmentFileFolderPath = dataReader["TextNotificationContent_AttachmentFileFolderPath"].ToString();
            // A file name that contains a comma comes back as two entries, since the stored list
            // is split on every comma.
            if (!string.IsNullOrEmpty(dataReader["TextNotificationContent_AttachmentFiles"].ToString()))
            {

                // Reverses the comma join used on insert, for example "a.pdf,b.txt" becomes
                // {"a.pdf","b.txt"}.
                notificationContent.AttachmentFiles = dataReader["TextNotificationContent_AttachmentFiles"].ToString().Split(new char[] { ',' });
            }
            notificationContent.CreatedBy = dataReader["TextNotificationContent_CreatedBy"].ToString();
            // CreatedOn and Status must be present.
            notificationContent.CreatedOn = Convert.ToDateTime(dataReader["TextNotificationContent_CreatedOn"], CultureInfo.InvariantCulture);
            notificationContent.Status = Convert.ToBoolean(dataReader["TextNotificationContent_Status"], CultureInfo.InvariantCulture);
            notificationContent.UpdatedBy = dataReader["TextNotificationContent_UpdatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["TextNotificationContent_UpdatedOn"].ToString()))
            {
                notificationContent.UpdatedOn = Convert.ToDateTime(dataReader["TextNotificationContent_UpdatedOn"], CultureInfo.InvariantCulture);
            }
            return notificationContent;
        }

        /// <summary>
        /// Maps the SystemNotificationContent columns. CreatedOn here is the database time written
        /// by GETDATE().
        /// </summary>
        private static SystemNotificationContent GetSystemNotificationContentDetailsFromReader(IDataReader dataReader)
        {
            SystemNotificationContent notificationContent = new SystemNotificationContent();
            notificationContent.NotificationContentId = dataReader["SystemNotificationContent_NotificationContentId"].ToString();
            notificationContent.ProcessedContent = dataReader["SystemNotificationContent_ProcessedContent"].ToString();
            if (!string.IsNullOrEmpty(dataReader["SystemNotificationContent_Content"].ToString()))
            {
                notificationContent.Content = new StringBuilder(dataReader["SystemNotificationContent_Content"].ToString());
            }
            notificationContent.CreatedBy = dataReader["SystemNotificationContent_CreatedBy"].ToString();
            notificationContent.CreatedOn = Convert.ToDateTime(dataReader["SystemNotificationContent_CreatedOn"]);
            notificationContent.Status = Convert.ToBoolean(dataReader["SystemNotificationContent_Status"], CultureInfo.InvariantCulture);
            // UpdatedBy becomes an empty string when NULL; the system content inserts do not write
            // it.
            notificationContent.UpdatedBy = dataReader["SystemNotificationContent_UpdatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["SystemNotificationContent_UpdatedOn"].ToString()))
            {
                notificationContent.UpdatedOn = Convert.ToDateTime(dataReader["SystemNotificationContent_UpdatedOn"]);
            }
            return notificationContent;
        }

        /// <summary>
        /// Picks the typed destination from whichever dispatch table matched and fills in the base
        /// dispatch fields. Returns null when none matched.
        /// </summary>
        private static INotificationDestination GetNotificationDestinationDetailsFromReader(IDataReader dataReader)
        {
            INotificationDestination notificationDestination = null;
            string emailDestinationId = dataReader["EmailNotificationDispatch_NotificationDispatchId"].ToString();
            string ftpDestinationId = dataReader["FtpNotificationDispatch_NotificationDispatchId"].ToString();
            string systemDestinationId = dataReader["SystemNotificationDispatch_NotificationDispatchId"].ToString();
            // Checks email, then FTP, then system. The first filled detail id decides the type.
            if (!string.IsNullOrEmpty(emailDestinationId))
            {
                notificationDestination = GetEmailNotificationDestinationDetailsFromReader(dataReader);
            }
            else if (!string.IsNullOrEmpty(ftpDestinationId))
            {
                notificationDestination = GetFtpNotificationDestinationDetailsFromReader(dataReader);
            }
            else if (!string.IsNullOrEmpty(systemDestinationId))
            {
                notificationDestination = GetSystemNotificationDestinationDetailsFromReader(dataReader);
            }
            if (notificationDestination != null)
            {
                // The audit id and track id come from the base NotificationDispatch row, not the
                // typed row.
                notificationDestination.NotificationAuditId = dataReader["NotificationDispatch_NotificationAuditId"].ToString();
                // A NULL track id comes back as an empty string.
                notificationDestination.TrackId = dataReader["NotificationDispatch_TrackId"].ToString();
            }
            return notificationDestination;
        }

        /// <summary>
        /// Maps the FtpNotificationDispatch columns into an FtpDestination.
        /// </summary>
        private static INotificationDestination GetFtpNotificationDestinationDetailsFromReader(IDataReader dataReader)
        {
            FtpDestination notificationDestination = new FtpDestination();
            notificationDestination.NotificationDestinationId = dataReader["FtpNotificationDispatch_NotificationDispatchId"].ToString();
            notificationDestination.FtpAddress = dataReader["FtpNotificationDispatch_FtpAddress"].ToString();
            notificationDestination.UserName = dataReader["FtpNotificationDispatch_UserName"].ToString();
            // The password is read back exactly as stored.
            notificationDestination.Password = dataReader["FtpNotificationDispatch_Password"].ToString();
            // IsSecured must be non-NULL; Convert.ToBoolean throws on DBNull.
            notificationDestination.IsSecured = Convert.ToBoolean(dataReader["FtpNotificationDispatch_IsSecured"], CultureInfo.InvariantCulture);
            notificationDestination.CreatedBy = dataReader["FtpNotificationDispatch_CreatedBy"].ToString();
            notificationDestination.CreatedOn = Convert.ToDateTime(dataReader["FtpNotificationDispatch_CreatedOn"], CultureInfo.InvariantCulture);
            notificationDestination.Status = Convert.ToBoolean(dataReader["FtpNotificationDispatch_Status"], CultureInfo.InvariantCulture);
            notificationDestination.UpdatedBy = dataReader["FtpNotificationDispatch_UpdatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["FtpNotificationDispatch_UpdatedOn"].ToString()))
            {
                notificationDestination.UpdatedOn = Convert.ToDateTime(dataReader["FtpNotificationDispatch_UpdatedOn"], CultureInfo.InvariantCulture);
            }
            return notificationDestination;
        }

        /// <summary>
        /// Maps the SystemNotificationDispatch columns; only MapId is type-specific.
        /// </summary>
        private static INotificationDestination GetSystemNotificationDestinationDetailsFromReader(IDataReader dataReader)
        {
            SystemNotificationDestination notificationDestination = new SystemNotificationDestination();
            notificationDestination.NotificationDestinationId = dataReader["SystemNotificationDispatch_NotificationDispatchId"].ToString();
            notificationDestination.MapId = dataReader["SystemNotificationDispatch_MapId"].ToString();
            notificationDestination.CreatedBy = dataReader["SystemNotificationDispatch_CreatedBy"].ToString();
            // CreatedOn is converted without a culture here.
            notificationDestination.CreatedOn = Convert.ToDateTime(dataReader["SystemNotificationDispatch_CreatedOn"]);
            notificationDestination.Status = Convert.ToBoolean(dataReader["SystemNotificationDispatch_Status"], CultureInfo.InvariantCulture);
            notificationDestination.UpdatedBy = dataReader["SystemNotificationDispatch_UpdatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["SystemNotificationDispatch_UpdatedOn"].ToString()))
            {
                notificationDestination.UpdatedOn = Convert.ToDateTime(dataReader["SystemNotificationDispatch_UpdatedOn"]);
            }
            return notificationDestination;
        }

        /// <summary>
        /// Maps the EmailNotificationDispatch columns, reversing the comma joins and NULL rules of
        /// the email inserts.
        /// </summary>
        private static INotificationDestination GetEmailNotificationDestinationDetailsFromReader(IDataReader dataReader)
        {
            EmailDestination notificationDestination = new EmailDestination();
            notificationDestination.NotificationDestinationId = dataReader["EmailNotificationDispatch_NotificationDispatchId"].ToString();
            notificationDestination.RecipientAddress = dataReader["EmailNotificationDispatch_RecipientAddress"].ToString();
            notificationDestination.SenderAddress = dataReader["EmailNotificationDispatch_SenderAddress"].ToString();
            // Sender, recipient and SMTP address are required on insert and are read back as text.
            notificationDestination.SmtpAddress = dataReader["EmailNotificationDispatch_SmtpAddress"].ToString();
            // Empty and NULL values both come back as an empty string, which matches how nulls
            // were stored.
            notificationDestination.SmtpUserName = string.IsNullOrEmpty(dataReader["EmailNotificationDispatch_SmtpUserName"].ToString()) ? string.Empty : dataReader["EmailNotificationDispatch_SmtpUserName"].ToString();
            notificationDestination.SmtpPassword = string.IsNullOrEmpty(dataReader["EmailNotificationDispatch_SmtpPassword"].ToString()) ? string.Empty : dataReader["EmailNotificationDispatch_SmtpPassword"].ToString();
            if (!string.IsNullOrEmpty(dataReader["EmailNotificationDispatch_SecondaryRecipientAddress"].ToString()))
            {
                // Splits the comma-joined addresses written on insert.
                notificationDestination.SecondaryRecipientAddress = dataReader["EmailNotificationDispatch_SecondaryRecipientAddress"].ToString().Split(new char[] { ',' });
            }
            notificationDestination.CreatedBy = dataReader["EmailNotificationDispatch_CreatedBy"].ToString();
            notificationDestination.CreatedOn = Convert.ToDateTime(dataReader["EmailNotificationDispatch_CreatedOn"], CultureInfo.InvariantCulture);
            notificationDestination.Status = Convert.ToBoolean(dataReader["EmailNotificationDispatch_Status"], CultureInfo.InvariantCulture);
            notificationDestination.UpdatedBy = dataReader["EmailNotificationDispatch_UpdatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["EmailNotificationDispatch_UpdatedOn"].ToString()))
            {
                notificationDestination.UpdatedOn = Convert.ToDateTime(dataReader["EmailNotificationDispatch_UpdatedOn"], CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrEmpty(dataReader["EmailNotificationDispatch_Bcc"].ToString()))
            {
                // BCC is split on commas, so a list stored as r1,r2 gives two entries.
                notificationDestination.Bcc = dataReader["EmailNotificationDispatch_Bcc"].ToString().Split(new char[] { ',' });
            }
            if (!string.IsNullOrEmpty(dataReader["EmailNotificationDispatch_PortNumber"].ToString()))
            {
                // PortNumber is set only for a non-NULL column; otherwise it keeps the
                // EmailDestination default.
                notificationDestination.PortNumber = Convert.ToInt32(dataReader["EmailNotificationDispatch_PortNumber"], CultureInfo.InvariantCulture);
            }
            // A NULL SSL column reads as false.
            notificationDestination.EnableSSL = !string.IsNullOrEmpty(dataReader["EmailNotificationDispatch_EnableSSL"].ToString()) && Convert.ToBoolean(dataReader["EmailNotificationDispatch_EnableSSL"].ToString(), CultureInfo.InvariantCulture);
            return notificationDestination;
        }

        /// <summary>
        /// Creates the parameter through the SqlCommand's own CreateParameter and adds it with the
        /// given name and value. The SQL type is inferred from the value.
        /// </summary>
        private static void AddParameter(string parameterName, object paramterValue, SqlCommand sqlCommand)
        {
            SqlParameter sqlParameter = sqlCommand.CreateParameter();
            sqlParameter.ParameterName = parameterName;
            sqlParameter.Value = paramterValue;
            sqlCommand.Parameters.Add(sqlParameter);
        }
    }
}
