#region Namespace

using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Tracking;
using NorbeVex.Model.DataManagement;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Base class of the entities that the DALs, services and views handle. Changes are tracked
    /// through the adapter of the configured tracking provider; without one, tracking stays off.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BaseEntity : ITrackable
    {
        /// <summary>
        /// Stores the entity identifier once it is set
        /// </summary>
        private string entityIdentifier;

        /// <summary>
        /// The tracking adapter, made on first use; a copy of the entity does not take it along
        /// </summary>
        [NonSerialized]
        private ITrackingAdapter trackingAdapter;

        /// <summary>
        /// Gets or sets the identifier (the primary key value) of the record.
        /// </summary>
        [DataMember]
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier. Unless set, it is the name of the type's
        /// EntityIdentifierAttribute, the type name when that name is empty, or null without the
        /// attribute.
        /// </summary>
        [DataMember]
        public string EntityIdentifier
        {
            get
            {
                if (!string.IsNullOrEmpty(this.entityIdentifier))
                {
                    return this.entityIdentifier;
                }

                object[] attributes = this.GetType().GetCustomAttributes(typeof(EntityIdentifierAttribute), true);
                if (attributes.Length == 0)
                {
                    return null;
                }

                string name = ((EntityIdentifierAttribute)attributes[0]).Name;
                return string.IsNullOrEmpty(name) ? this.GetType().Name : name;
            }

            set
            {
                this.entityIdentifier = value;
            }
        }

        /// <summary>
        /// Gets or sets the extended fields row of the record.
        /// </summary>
        [DataMember]
        public ExtendedEntityRow ExtendedRow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the changes of the entity are tracked.
        /// </summary>
        public bool IsTrackingOn
        {
            get
            {
                return this.trackingAdapter != null && this.trackingAdapter.IsTrackingOn;
            }

            set
            {
                // Switching off needs no adapter, so none is made for it.
                if (value ? this.TrackingAdapter != null : this.trackingAdapter != null)
                {
                    this.trackingAdapter.IsTrackingOn = value;
                }
            }
        }

        /// <summary>
        /// Gets the tracking adapter, made by the tracking provider on first use; null when no
        /// provider is configured.
        /// </summary>
        private ITrackingAdapter TrackingAdapter
        {
            get
            {
                if (this.trackingAdapter == null)
                {
                    this.trackingAdapter = TrackingAdapterFactory.GetTrackingAdapter();
                }

                return this.trackingAdapter;
            }
        }

        /// <summary>
        /// Starts tracking: the present state of the entity becomes the baseline.
        /// </summary>
        public void TrackChanges()
        {
            if (this.TrackingAdapter != null)
            {
                this.trackingAdapter.TrackChanges(this);
            }
        }

        /// <summary>
        /// Gets the changes from the baseline to the present state.
        /// </summary>
        /// <returns>The changes, or null when tracking is off.</returns>
        public Changes GetChanges()
        {
            return this.trackingAdapter == null ? null : this.trackingAdapter.GetChanges(this);
        }

        /// <summary>
        /// Gets the changes of deleting the entity: from the baseline to no state.
        /// </summary>
        /// <returns>The changes, or null when tracking is off.</returns>
        public Changes GetDeletedChanges()
        {
            return this.trackingAdapter == null ? null : this.trackingAdapter.GetChanges(null);
        }

        /// <summary>
        /// Accepts the changes and stops tracking.
        /// </summary>
        public void ApplyChanges()
        {
            if (this.trackingAdapter != null)
            {
                this.trackingAdapter.ApplyChanges();
            }
        }
    }
}
