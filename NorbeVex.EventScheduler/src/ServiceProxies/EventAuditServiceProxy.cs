/*
 * Forwards audit reads, creation and status updates to whichever IEventAuditService implementation
 * ServiceLocator supplies. Each method looks the implementation up again on its own call, casts
 * it, and passes the service's result back unchanged. The class holds no state, so the calls need
 * no particular order.
 */
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;
using System;
using System.Collections.Generic;

namespace NorbeVex.EventScheduler.ServiceProxies
{
    public static class EventAuditServiceProxy
    {
        public static Dictionary<string, Event> GetAllActivityEventLogDetails(string eventId, string tenantId)
        {
            // GetServiceImplementation is given a Type, so the result needs a cast; an object that
            // does not implement IEventAuditService throws InvalidCastException here.
            return ((IEventAuditService)ServiceLocator.GetServiceImplementation(typeof(IEventAuditService))).GetEventAudits(eventId, tenantId);
        }

        public static string AddActivityEventLog(Event eventLog)
        {
            return ((IEventAuditService)ServiceLocator.GetServiceImplementation(typeof(IEventAuditService))).CreateEventAudit(eventLog);
        }

        public static void UpdateEventAuditStatus(string eventAuditId, string eventAuditStatus)
        {
            ((IEventAuditService)ServiceLocator.GetServiceImplementation(typeof(IEventAuditService))).UpdateEventAuditStatus(eventAuditId, eventAuditStatus);
        }


        public static EventAuditSearchResult GetEventAuditDetails(EventAuditSearchCondition eventAuditSearchCondition)
        {
            return ((IEventAuditService)ServiceLocator.GetServiceImplementation(typeof(IEventAuditService))).GetEventAuditDetails(eventAuditSearchCondition);
        }

        /// <summary>
        /// Takes the same search condition as GetEventAuditDetails, but returns a dictionary
        /// instead of an EventAuditSearchResult.
        /// </summary>
        [Obsolete]
        public static Dictionary<string, Event> SearchEventAuditDetails(EventAuditSearchCondition eventAuditSearchCondition)
        {
            return ((IEventAuditService)ServiceLocator.GetServiceImplementation(typeof(IEventAuditService))).SearchEventAuditDetails(eventAuditSearchCondition);
        }
    }
}
