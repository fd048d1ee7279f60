using System;
using NorbeVex.GenericUtilities;

namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// Class to track changes for an object
    /// </summary>
    [Serializable]
    public class TrackingAdapter : ITrackingAdapter
    {
        bool isTrackingOn;
        public bool IsTrackingOn
        {
            get
            {
                return isTrackingOn;
            }
            set
            {
                isTrackingOn = value;
            }
        }


        Changes changes;

        /// <summary>
        /// Constructor for changetracking 
        /// </summary>
        public TrackingAdapter()
        {
            changes = new Changes();
        }

        /// <summary>
        /// Track changes over any object
        /// </summary>
        /// <param name="obj">Any complex (or) value type</param>
        public void TrackChanges(object obj)
        {
            isTrackingOn = true;
            // A deep clone, so later edits to obj appear as differences instead of also changing
            // the baseline.
            changes.Baseline = CloneUtility.DeepClone(obj);
        }

        public Changes GetChanges(object obj)
        {
            // Null before TrackChanges is called, and again after ApplyChanges.
            if (!isTrackingOn)
                return null;
            changes.Current = CloneUtility.DeepClone(obj);
            ChangeBuilder builder = new ChangeBuilder(changes);
            builder.BuildChange();
            return changes;
        }

        public void ApplyChanges()
        {
            isTrackingOn = false;
            // Baseline becomes a bare object, not null; the same Changes instance is reused by the
            // next TrackChanges.
            changes.Baseline = new object();
        }

    }
}
