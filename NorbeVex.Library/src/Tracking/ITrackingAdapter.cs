namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// Contract for Tracking Adapter
    /// </summary>
    public interface ITrackingAdapter
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is on or off while tracking the changes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is tracking on; otherwise, <c>false</c>.
        /// </value>
        bool IsTrackingOn { get; set; }

        /// <summary>
        /// Track changes made to the object instance
        /// </summary>
        /// <param name="obj">An instance of the object for which changes are tracked</param>
        void TrackChanges(object obj);

        /// <summary>
        /// Get Changes made to the object
        /// </summary>
        /// <param name="obj">An instance of the object for which changes are tracked</param>
        /// <returns>An instance of Changes which contains details</returns>
        Changes GetChanges(object obj);

        /// <summary>
        /// Apply changes to an object instance
        /// </summary>
        void ApplyChanges();
    }
}
