/*
 * Keeps one WFTracking row per task run and reads those rows back. A save sends a single SQL batch
 * that updates the run's existing row or inserts a new one, and the list overload just repeats it
 * per item. The read joins tracking rows to their workflow instance to add the workflow and tenant
 * ids, filtered by any set of statuses and an optional tracking id, oldest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// The tracking rows of task runs whose conditions the tracking manager evaluates again:
    /// one row a task run, kept while it is open or queued (a completed run's row is updated, a
    /// completed run without a row gets none).
    /// </summary>
    public class WFTrakingDAL : IWFTrakingDAL
    {
        public void SaveWFTracking(WFTrack wfTrack)
        {
            // This is an upsert keyed on the run id. An existing row gets its status, time and
            // tracking id overwritten whatever the status, while the instance id and map id are
            // written only on insert. A Completed status never creates a row.
            WorkflowDbHelper.Execute(
                "declare @count int; set @count = (SELECT count(WFTaskInstanceRunId) FROM WFTracking where WFTaskInstanceRunId = @wfTaskInstanceRunId); " +
                "if @count>0 Update WFTracking set Status = @status, DateTime = @dateTime, TrackingId = @trackingId where WFTaskInstanceRunId = @wfTaskInstanceRunId; " +
                " else if @status <> '" + WFTrackingStatus.Completed + "' INSERT INTO WFTracking VALUES(@wfTaskInstanceRunId, @wfInstanceId, @status, @dateTime, @mapId, @trackingId);", cmd =>
            {
                // WFtaskInstanceId and WFInstanceId must be GUID strings; new Guid throws
                // otherwise.
                cmd.Parameters.AddWithValue("@wfTaskInstanceRunId", new Guid(wfTrack.WFtaskInstanceId));
                cmd.Parameters.AddWithValue("@wfInstanceId", new Guid(wfTrack.WFInstanceId));
                cmd.Parameters.AddWithValue("@status", wfTrack.WFTrackingStatus.ToString());
                cmd.Parameters.AddWithValue("@dateTime", wfTrack.UpdatedTime);
                cmd.Parameters.AddWithValue("@mapId", (object)wfTrack.MapId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@trackingId", (object)wfTrack.TrackingId ?? DBNull.Value);
            }, null);
        }

        public void SaveWFTracking(List<WFTrack> wfTracList)
        {
            // A null list is a no-op; each item is sent as a separate batch.
            foreach (WFTrack wfTrack in wfTracList ?? new List<WFTrack>())
            {
                SaveWFTracking(wfTrack);
            }
        }

        public List<WFTrack> GetWFTrackDetails(WFTrackingStatus[] status, int maxCount, string trackingId)
        {
            var tracks = new List<WFTrack>();
            // Statuses become named parameters @status0, @status1 and so on, so two statuses give
            // "T.Status IN (@status0, @status1)". A null or empty array applies no status filter
            // at all.
            var statuses = (status ?? new WFTrackingStatus[0]).Select(s => s.ToString()).ToList();
            string statusNames = string.Join(", ", statuses.Select((s, i) => "@status" + i));
            // A maxCount above zero adds TOP (n), and as an int it goes into the text directly;
            // zero or less returns every match.
            WorkflowDbHelper.Execute(
                "SELECT " + (maxCount > 0 ? "TOP (" + maxCount + ") " : string.Empty) + "T.WFTaskInstanceRunId, T.WFInstanceId, T.Status, T.DateTime, T.MapId, T.TrackingId, I.WfId, I.TenantId " +
                "FROM WFTracking T INNER JOIN WFInstance I ON T.WFInstanceId = I.WfInstanceId WHERE " +
                (statuses.Count > 0 ? "T.Status IN (" + statusNames + ")" : "1 = 1") +
                (string.IsNullOrEmpty(trackingId) ? string.Empty : " AND T.TrackingId = @trackingId") + " ORDER BY T.DateTime", cmd =>
            {
                for (int i = 0; i < statuses.Count; i++) cmd.Parameters.AddWithValue("@status" + i, statuses[i]);
                // trackingId must be a GUID string when given, or new Guid throws.
                if (!string.IsNullOrEmpty(trackingId)) cmd.Parameters.AddWithValue("@trackingId", new Guid(trackingId));
            }, reader => tracks.Add(new WFTrack
            {
                WFtaskInstanceId = reader["WFTaskInstanceRunId"].ToString(),
                WFInstanceId = reader["WFInstanceId"].ToString(),
                WFId = reader["WfId"].ToString(),
                TenantId = reader["TenantId"] == DBNull.Value ? null : reader["TenantId"].ToString(),
                MapId = reader["MapId"] as string,
                WFTrackingStatus = (WFTrackingStatus)Enum.Parse(typeof(WFTrackingStatus), reader["Status"].ToString()),
                UpdatedTime = Convert.ToDateTime(reader["DateTime"]),
                TrackingId = reader["TrackingId"] as Guid?
            }));
            return tracks;
        }
    }
}
