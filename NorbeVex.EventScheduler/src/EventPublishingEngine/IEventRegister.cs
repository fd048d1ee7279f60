using System.ServiceModel;

namespace NorbeVex.EventScheduler.EventPublishingEngine
{
    /// <summary>
    /// Event register interface
    /// </summary>
    [ServiceContract]
    public interface IEventRegister
    {
        /// <summary>
        /// Registers the event.
        /// </summary>
        /// <param name="applicationEvent">The application event.</param>
        [OperationContract]
        void RegisterEvent(Event applicationEvent);
    }
}
