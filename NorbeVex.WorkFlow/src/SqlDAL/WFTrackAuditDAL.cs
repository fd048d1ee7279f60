/*
 * Writes and searches rows of the WFTrackAudit table, each recording one move of a task run from a
 * previous tracking status to a current one. The save path sends one SQL batch per audit through
 * WorkflowDbHelper.Execute, and that batch decides on the server whether the row is written. The
 * search path builds a WHERE clause from whichever filter fields are set and joins each audit row
 * to its task run and workflow instance. It reads the rows ordered by time and then cuts a page
 * out of the list in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// The audit of the tracking statuses a task run went through (a completed status is kept
    /// only for a run that was tracked).
    /// </summary>
    public class WFTrackAuditDAL : IWFTrackAuditDAL
    {
        /// <summary>
        /// A null list is treated as empty, so nothing is written; each audit gets its own Execute
        /// call and a freshly generated row id.
        /// </summary>
        public void SaveWFTrackAuditDetails(List<WFTrackAudit> wfTrackAuditDetails)
        {
            foreach (WFTrackAudit audit in wfTrackAuditDetails ?? new List<WFTrackAudit>())
            {
                // @count starts at 1, so the insert runs for any status other than Completed. For
                // Completed it becomes the number of WFTracking rows for the run, so a run with no
                // tracking row gets no audit row. The insert names no columns, so the parameter
                // order must match the table's column order.
                WorkflowDbHelper.Execute(
                    "declare @count int; set @count = 1; if @CurrentStatus = '" + WFTrackingStatus.Completed + "' set @count = (SELECT count(WFTaskInstanceRunId) FROM WFTracking where WFTaskInstanceRunId = @WFTaskInstanceRunId); " +
                    "if @count>0 INSERT INTO WFTrackAudit VALUES(@Id, @WFTaskInstanceRunId, @PreviousStatus, @CurrentStatus, @DateTime);", cmd =>
                {
                    cmd.Parameters.AddWithValue("@Id", Guid.NewGuid());
                    // new Guid throws for a run id that is not a GUID string, before the command
                    // is executed.
                    cmd.Parameters.AddWithValue("@WFTaskInstanceRunId", new Guid(audit.WfTaskInstanceRunId));
                    // A missing previous status, as for the first audit of a run, is stored as
                    // NULL.
                    cmd.Parameters.AddWithValue("@PreviousStatus", audit.PreviousStatus.HasValue ? (object)audit.PreviousStatus.Value.ToString() : DBNull.Value);
                    cmd.Parameters.AddWithValue("@CurrentStatus", audit.CurrentStatus.ToString());
                    cmd.Parameters.AddWithValue("@DateTime", audit.UpdatedTime);
                }, null);
            }
        }

        public List<WFTrackAudit> SearchWFTrackAuditDetails(WFTrackAuditSearchParameter searchParameter)
        {
            var audits = new List<WFTrackAudit>();
            // "1 = 1" keeps the WHERE clause valid when no filter is set and lets every real
            // condition be joined with AND.
            var conditions = new List<string> { "1 = 1" };
            if (!string.IsNullOrEmpty(searchParameter.TenantId)) conditions.Add("I.TenantId = @tenantId");
            if (!string.IsNullOrEmpty(searchParameter.WfInstanceId)) conditions.Add("R.WfInstanceId = @wfInstanceId");
            if (!string.IsNullOrEmpty(searchParameter.WfTaskInstanceRunId)) conditions.Add("A.WFTaskInstanceRunId = @taskRunId");
            // DateTime.MinValue marks an unset date, so that value never filters.
            if (searchParameter.FromDate != DateTime.MinValue) conditions.Add("A.DateTime >= @fromDate");
            if (searchParameter.ToDate != DateTime.MinValue) conditions.Add("A.DateTime <= @toDate");
            if (searchParameter.PreviousStatus.HasValue) conditions.Add("A.PreviousStatus = @previousStatus");
            if (searchParameter.CurrentStatus.HasValue) conditions.Add("A.CurrentStatus = @currentStatus");
            WorkflowDbHelper.Execute("SELECT A.WFTaskInstanceRunId, R.WfInstanceId, A.PreviousStatus, A.CurrentStatus, A.DateTime FROM WFTrackAudit A " +
                "INNER JOIN WFInstanceTaskRun R ON A.WFTaskInstanceRunId = R.WfInstanceTaskRunId INNER JOIN WFInstance I ON R.WfInstanceId = I.WfInstanceId WHERE " +
                string.Join(" AND ", conditions) + " ORDER BY A.DateTime", cmd =>
            {
                // Every parameter is added even when its condition was not appended; unused ones
                // are simply not referenced by the query text.
                cmd.Parameters.AddWithValue("@tenantId", (object)searchParameter.TenantId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@wfInstanceId", (object)searchParameter.WfInstanceId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@taskRunId", (object)searchParameter.WfTaskInstanceRunId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@fromDate", searchParameter.FromDate);
                cmd.Parameters.AddWithValue("@toDate", searchParameter.ToDate);
                cmd.Parameters.AddWithValue("@previousStatus", searchParameter.PreviousStatus.HasValue ? (object)searchParameter.PreviousStatus.Value.ToString() : DBNull.Value);
                cmd.Parameters.AddWithValue("@currentStatus", searchParameter.CurrentStatus.HasValue ? (object)searchParameter.CurrentStatus.Value.ToString() : DBNull.Value);
            }, reader => audits.Add(new WFTrackAudit
            {
                WfTaskInstanceRunId = reader["WFTaskInstanceRunId"].ToString(),
                WfInstanceId = reader["WfInstanceId"].ToString(),
                PreviousStatus = reader["PreviousStatus"] == DBNull.Value ? (WFTrackingStatus?)null : (WFTrackingStatus)Enum.Parse(typeof(WFTrackingStatus), reader["PreviousStatus"].ToString()),
                CurrentStatus = (WFTrackingStatus)Enum.Parse(typeof(WFTrackingStatus), reader["CurrentStatus"].ToString()),
                UpdatedTime = Convert.ToDateTime(reader["DateTime"])
            }));
            // Paging happens after all matching rows are read. RecordStart is 1-based and
            // RecordEnd is inclusive: start 11 and end 20 skip 10 rows and take 10. Start 0 is
            // raised to 1, and an end below the start gives a non-positive Take and so an empty
            // list. RecordEnd 0 or less returns every row.
            if (searchParameter.RecordEnd > 0)
            {
                int start = Math.Max(searchParameter.RecordStart, 1);
                audits = audits.Skip(start - 1).Take(searchParameter.RecordEnd - start + 1).ToList();
            }
            return audits;
        }
    }
}
