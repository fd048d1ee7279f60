/*
 * Holds one change-tracking record: untyped baseline, delta and current snapshots, a per-key
 * change-status map, and who made the change and when. Each value is exposed as a data-member
 * property so the whole record can be serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// Data structure for change tracking
    /// </summary>
    [Serializable]
    [DataContract]
    public class Changes
    {
        /// <summary>
        /// Typed as object so any graph can be stored; TrackingAdapter puts a deep clone here when
        /// tracking starts.
        /// </summary>
        private object baseline;
        [DataMember]
        public object Baseline
        {
            get { return baseline; }
            set { baseline = value; }
        }
        private object delta;
        [DataMember]
        public object Delta
        {
            get { return delta; }
            set { delta = value; }
        }
        private object current;
        [DataMember]
        public object Current
        {
            get { return current; }
            set { current = value; }
        }
        /// <summary>
        /// Stays null until assigned, since nothing here creates it.
        /// </summary>
        private Dictionary<string, ChangeStatus> changeSet;
        [DataMember]
        public Dictionary<string, ChangeStatus> ChangeSet
        {
            get { return changeSet; }
            set { changeSet = value; }
        }
        /// <summary>
        /// Holds DateTime.MinValue unless set.
        /// </summary>
        private DateTime _changedDate;
        [DataMember]
        public DateTime ChangedDate
        {
            get { return _changedDate; }
            set { _changedDate = value; }
        }
        private string _changedBy;
        [DataMember]
        public string ChangedBy
        {
            get { return _changedBy; }
            set { _changedBy = value; }
        }
    }
}
