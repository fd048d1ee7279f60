/*
 * Passes an event to the IEventRegister resolved from ServiceLocator on each call, and returns
 * nothing.
 */
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.Library;

namespace NorbeVex.EventScheduler.ServiceProxies
{
    public static class EventRegisterProxy
    {
        public static void RegisterEvent(Event applicationEvent)
        {
            ServiceLocator.Resolve<IEventRegister>().RegisterEvent(applicationEvent);
        }
    }
}
