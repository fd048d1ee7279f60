namespace NorbeVex.EventScheduler.EventPublishingEngine
{
    /// <summary>
    /// Parameters a job or notification takes from an event (such as WFJobParameter); stored
    /// with the event audit.
    /// </summary>
    public interface IEventParameter
    {
    }
}
