using System.Xml.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The enum the defines the workflow tracking status
    /// </summary>
    public enum WFTrackingStatus
    {
        /// <summary>
        /// The default tracking status
        /// </summary>
        Open,

        /// <summary>
        /// The queued tracking status
        /// </summary>
        Queued,

        /// <summary>
        /// The completed tracking status
        /// </summary>
        Completed

    }
}
