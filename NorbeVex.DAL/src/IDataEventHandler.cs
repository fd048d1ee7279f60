namespace NorbeVex.DAL
{
    /// <summary>
    /// Interface for Register the Events
    /// </summary>
    public interface IDataEventHandler
    {
        /// <summary>
        /// Subscribe for Events
        /// </summary>
        void SubscribeForEvents(BaseDAL dal);
    }
}
