/*
 * Searches log entries and manages exception subscriptions by forwarding each call to the
 * ILoggerService implementation from ServiceLocator.Resolve, resolved on every call, with no
 * caching or checks in between.
 */
using System;
using System.Collections.Generic;
using NorbeVex.ServiceContracts.Logger;
using NorbeVex.Model.Logger;
using NorbeVex.Library;

namespace NorbeVex.ServiceProxies.Logger
{
    public static class LoggerProxy
    {
        public static CelloLogEntrySearchResult SearchLog(CelloLogEntrySearchCondition searchCondition)
        {
            return ServiceLocator.Resolve<ILoggerService>().SearchLog(searchCondition);
        }

        public static ExceptionSubscription GetExceptionSubscription(Guid id)
        {
            return ServiceLocator.Resolve<ILoggerService>().GetExceptionSubscription(id);
        }

        /// <summary>
        /// The returned Guid has the same type as the id taken by GetExceptionSubscription and
        /// DeleteExceptionSubscription. The proxy neither generates nor checks it.
        /// </summary>
        public static Guid SaveExceptionSubscription(ExceptionSubscription entity)
        {
            return ServiceLocator.Resolve<ILoggerService>().SaveExceptionSubscription(entity);
        }

        public static List<ExceptionSubscription> GetAllExceptionSubscriptions()
        {
            return ServiceLocator.Resolve<ILoggerService>().GetAllExceptionSubscriptions();
        }

        public static void DeleteExceptionSubscription(Guid id)
        {
            ServiceLocator.Resolve<ILoggerService>().DeleteExceptionSubscription(id);
        }
    }

}
