/*
 * Forwards change-tracking saves and date-range lookups to the ITrackingService that the
 * ServiceLocator supplies. The service is resolved again on each call, and the class holds no
 * state, so its calls have no required order.
 */
using System;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.Tracking;
using NorbeVex.Library.Tracking;

namespace NorbeVex.ServiceProxies.Tracking
{
    public static class TrackingServiceProxy
    {
        public static void SaveChanges(string entityName, string entityReference, Changes change)
        {
            ((ITrackingService)ServiceLocator.GetServiceImplementation(typeof(ITrackingService))).SaveChanges(entityName, entityReference, change);
        }

        public static Changes[] GetChanges(string entityName, string entityReference, DateTime startDate, DateTime endDate)
        {
            // Both dates go to the service unchecked, so no start-before-end rule is enforced
            // here.
            return ((ITrackingService)ServiceLocator.GetServiceImplementation(typeof(ITrackingService))).GetChanges(entityName, entityReference, startDate, endDate);
        }
    }
}
