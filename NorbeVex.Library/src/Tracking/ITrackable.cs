using System.ServiceModel;

namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// Allows to keep track of changes on objects and take action based on them.
    /// </summary>
    [ServiceContract]
    public interface ITrackable
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is tracking on.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is tracking on; otherwise, <c>false</c>.
        /// </value>
        bool IsTrackingOn { get; set; }
        /// <summary>
        /// Start tracking the object
        /// </summary>
        [OperationContract]
        void TrackChanges();

        /// <summary>
        /// Get the changes made to the object
        /// </summary>
        /// <returns>Returns the changed data</returns>
        [OperationContract]
        Changes GetChanges();

        /// <summary>
        /// Apply the changes made to the object
        /// </summary>
        [OperationContract]
        void ApplyChanges();
    }
}
