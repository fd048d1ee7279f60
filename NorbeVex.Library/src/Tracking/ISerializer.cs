namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// Contract for Serializer
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// serialize changes
        /// </summary>
        /// <param name="changes">An instance of Changes object contains the changed values</param>
        /// <returns>History</returns>
        History Serialize(Changes changes);

        /// <summary>
        /// deserialize historyDetails
        /// </summary>
        /// <param name="historyDetails">Changes</param>
        /// <returns>Changes</returns>
        Changes Deserialize(History historyDetails);
    }
}
