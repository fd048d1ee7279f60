/*
 * Records and queries metered usage per tenant by forwarding each call to the IMeteringService
 * implementation resolved through ServiceLocator.Resolve at call time. Nothing is cached or
 * validated, and arguments and results pass through unchanged.
 */
using System;
using System.Collections.Generic;

using NorbeVex.Library;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Model.LicenseManagement;
namespace NorbeVex.ServiceProxies.LicenseManagement
{
    public static class MeteringProxy
    {
        /// <summary>
        /// Increment and decrement both return the service's bool. The amount is a double passed as
        /// given, so the proxy neither rejects negative amounts nor turns a decrement into a
        /// negative increment.
        /// </summary>
        public static bool IncrementMeterUsage(string tenantIdentifier, string usageName, double amount)
        {
            return ServiceLocator.Resolve<IMeteringService>().IncrementMeterUsage(tenantIdentifier, usageName, amount);
        }

        public static bool DecrementMeterUsage(string tenantIdentifier, string usageName, double amount)
        {
            return ServiceLocator.Resolve<IMeteringService>().DecrementMeterUsage(tenantIdentifier, usageName, amount);
        }

        public static double GetMeterUsage(string tenantIdentifier, string usageName)
        {
            return ServiceLocator.Resolve<IMeteringService>().GetMeterUsage(tenantIdentifier, usageName);
        }

        /// <summary>
        /// Both dates are nullable and are forwarded as null when omitted. How an open start or end
        /// is treated is up to the service.
        /// </summary>
        public static Dictionary<string, List<MeteringLog>> GetMeteringLogDetails(string tenantId, DateTime? startDate, DateTime? endDate)
        {
            return ServiceLocator.Resolve<IMeteringService>().GetMeteringLogDetails(tenantId, startDate, endDate);
        }

        public static UsageSearchResult SearchUsageDetails(UsageSearchCondition condition)
        {
            return ServiceLocator.Resolve<IMeteringService>().SearchUsageDetails(condition);
        }

        public static MeteringSearchResult SearchMeteringLog(MeteringSearchCondition meteringSearchCondition)
        {
            return ServiceLocator.Resolve<IMeteringService>().SearchMeteringLog(meteringSearchCondition);
        }

        /// <summary>
        /// Here the dates are not nullable, so callers must supply both bounds. The child-tenant
        /// variant takes a parent tenant id and returns the service's nested dictionary unchanged.
        /// </summary>
        public static Dictionary<string, double> GetUsageAmount(string[] usageCodes, DateTime fromDate, DateTime toDate, string tenantId)
        {
            return ServiceLocator.Resolve<IMeteringService>().GetUsageAmount(usageCodes, fromDate, toDate, tenantId);
        }

        public static Dictionary<string, Dictionary<string, double>> GetChildTenantsUsageAmount(string[] usageCodes, DateTime fromDate, DateTime toDate, string parentTenantId)
        {
            return ServiceLocator.Resolve<IMeteringService>().GetChildTenantsUsageAmount(usageCodes, fromDate, toDate, parentTenantId);
        }
    }
}
