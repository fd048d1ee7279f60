/*
 * Holds one tracking record for a workflow task instance: its ids, tenant, current and previous
 * tracking status, update time and an optional tracking id. It has no behaviour and no
 * serialization attributes.
 */
using System;

namespace NorbeVex.WorkFlow.Model
{
    public class WFTrack
    {
        public string WFtaskInstanceId
        {
            get;
            set;
        }

        public string WFInstanceId
        {
            get;
            set;
        }

        public string WFId
        {
            get;
            set;
        }

        public string MapId
        {
            get;
            set;
        }
        public WFTrackingStatus WFTrackingStatus
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable, unlike the current status, so a record can carry no previous status at all.
        /// </summary>
        public WFTrackingStatus? WFTrackingPreviousStatus
        {
            get;
            set;
        }
        public DateTime UpdatedTime
        {
            get;
            set;
        }

        public Guid? TrackingId
        {
            set;
            get;
        }

        public string TenantId
        {
            set;
            get;
        }
    }
}
