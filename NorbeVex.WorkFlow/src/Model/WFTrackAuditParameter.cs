/*
 * Defines two plain data holders without behaviour. The first is an audit entry recording a task
 * run's change from an optional previous status to a current one at a given time. The second holds
 * criteria for searching such entries: tenant, ids, a date range, optional statuses, a record
 * window, sort settings and total-count fields.
 */
using System;

namespace NorbeVex.WorkFlow.Model
{
    public class WFTrackAudit
    {
        public string WfInstanceId
        {
            set;
            get;
        }

        public string WfTaskInstanceRunId
        {
            set;
            get;
        }

        public WFTrackingStatus? PreviousStatus
        {
            set;
            get;
        }

        public WFTrackingStatus CurrentStatus
        {
            set;
            get;
        }

        public DateTime UpdatedTime
        {
            set;
            get;
        }
    }

    public class WFTrackAuditSearchParameter
    {
        public string TenantId
        {
            set;
            get;
        }
        public string WfInstanceId
        {
            set;
            get;
        }

        public string WfTaskInstanceRunId
        {
            set;
            get;
        }

        /// <summary>
        /// FromDate and ToDate are not nullable, so when left unset each holds DateTime.MinValue
        /// rather than no value.
        /// </summary>
        public DateTime FromDate
        {
            set;
            get;
        }

        public DateTime ToDate
        {
            set;
            get;
        }

        public WFTrackingStatus? PreviousStatus
        {
            set;
            get;
        }

        /// <summary>
        /// Both status criteria are nullable, so null stays distinct from every status value.
        /// </summary>
        public WFTrackingStatus? CurrentStatus
        {
            set;
            get;
        }


        public int RecordStart
        {
            set;
            get;
        }

        public int RecordEnd
        {
            set;
            get;
        }

        public string SortString
        {
            set;
            get;
        }

        public string SortExpression
        {
            set;
            get;
        }

        /// <summary>
        /// Nullable, so null is distinct from false; TotalCount likewise can stay null.
        /// </summary>
        public bool? SetTotalCount
        {
            set;
            get;
        }

        public int? TotalCount
        {
            set;
            get;
        }
    }
}
