/*
 * Forwards product analytics logging, deletion, trial searches and usage statistics to
 * IProductAnalyticsService, which is resolved with ServiceLocator.Resolve on every call and
 * invoked directly without a local variable. The alias declared inside the namespace is needed
 * because the enclosing namespace is itself named ProductAnalytics, so without it the bare name
 * would bind to the namespace instead of the model type.
 */
using NorbeVex.Library;
using NorbeVex.Model.ProductAnalytics;
using NorbeVex.ServiceContracts.ProductAnalytics;
using System.Collections.Generic;
using System;
namespace NorbeVex.ServiceProxies.ProductAnalytics
{
    using ProductAnalytics = NorbeVex.Model.ProductAnalytics.ProductAnalytics;

    public static class ProductAnalyticsProxy
    {
        public static void AddProductAnalytics(ProductAnalytics productAnalytics)
        {
            ServiceLocator.Resolve<IProductAnalyticsService>().AddProductAnalytics(productAnalytics);
        }

        public static Dictionary<string, ProductAnalytics> GetProductAnalyticsLog(ProductAnalyticsSearchCondition searchConditon)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().GetProductAnalyticsLog(searchConditon);
        }

        /// <summary>
        /// Only tenantId is required; userId, fromDate and toDate default to null and are forwarded
        /// as null when omitted, so the service decides how a null narrows the delete. Default
        /// values are compiled into each call site, so changing them here reaches callers only when
        /// those callers are rebuilt.
        /// </summary>
        public static int Delete(string tenantId, string userId = null, DateTime? fromDate = null, DateTime? toDate = null)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().Delete(tenantId, userId, fromDate, toDate);
        }

        /// <summary>
        /// GetHotTrials, GetTrialsNeedAttention and GetCustomerNeedAttention take the same
        /// condition type and return the same HotTrialSearchResult; they differ only in which
        /// service method they call.
        /// </summary>
        public static HotTrialSearchResult GetHotTrials(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().GetHotTrials(searchCondition);
        }

        public static HotTrialSearchResult GetTrialsNeedAttention(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().GetTrialsNeedAttention(searchCondition);
        }

        public static HotTrialSearchResult GetCustomerNeedAttention(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().GetCustomerNeedAttention(searchCondition);
        }

        public static Dictionary<string, Dictionary<DateTime, int>> GetTenantUsageStatistics(DateTime? from,
            DateTime? to)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().GetTenantUsageStatistics(from, to);
        }

        public static Dictionary<string, Dictionary<DateTime, int>> GetUserUsageStatictics(string tenantId, DateTime? from, DateTime? to)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().GetUserUsageStatictics(tenantId, from, to);
        }

        public static Dictionary<string, Dictionary<DateTime, int>> GetControllerUsageStatictics(string tenantId, DateTime? from, DateTime? to)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().GetControllerUsageStatictics(tenantId, from, to);
        }

        /// <summary>
        /// The interval is forwarded as a bare int alongside the optional date range; the proxy
        /// does not check it.
        /// </summary>
        public static Dictionary<DateTime, int> GetProductUsageStats(string tenantId, DateTime? from, DateTime? to, int interval)
        {
            return ServiceLocator.Resolve<IProductAnalyticsService>().GetProductUsageStats(tenantId,from,to,interval);
        }
    }
}
