using System.ServiceModel;

namespace NorbeVex.EventScheduler.EventPublishingEngine
{
    /// <summary>
    /// Job service interface
    /// </summary>
    [ServiceContract]
    public interface IJob
    {
        /// <summary>
        /// Executes the event.
        /// </summary>
        /// <param name="eventParameter">The event parameter.</param>
        [OperationContract]
        void Execute(Event eventParameter);
    }
}
