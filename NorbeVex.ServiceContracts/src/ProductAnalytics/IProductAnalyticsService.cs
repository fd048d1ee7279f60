using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using NorbeVex.Model.ProductAnalytics;

namespace NorbeVex.ServiceContracts.ProductAnalytics
{
    using ProductAnalytics = NorbeVex.Model.ProductAnalytics.ProductAnalytics;

    /// <summary>
    /// Provide service contract to ProductAnalytics Services
    /// </summary>
    [ServiceContract]
    public interface IProductAnalyticsService
    {
        /// <summary>
        /// Adds the product analytics.
        /// </summary>
        /// <param name="productAnalytics">The product analytics entity.</param> 
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddProductAnalytics")]
        void AddProductAnalytics(ProductAnalytics productAnalytics);

        /// <summary>
        /// Add ProductAnalytics Async
        /// </summary>
        Task AddProductAnalyticsAsync(ProductAnalytics productAnalytics);

        /// <summary>
        /// Gets the product analytics log.
        /// </summary>
        /// <param name="searchConditon">The search conditon.</param>
        /// <returns></returns> 
        [OperationContract]
        [ServiceKnownType(typeof(ProductAnalyticsSearchCondition))]
        [WebInvoke(Method = "POST", UriTemplate = "/GetProductAnalyticsLog")]
        Dictionary<string, ProductAnalytics> GetProductAnalyticsLog(ProductAnalyticsSearchCondition searchConditon);

        /// <summary>
        /// Delete the ProductAnalytics
        /// </summary>
        /// <param name="TenantId">TenantId</param>
        /// <param name="userId">userId</param>
        /// <param name="FromDate">FromDate</param>
        /// <param name="ToDate">ToDate</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/Delete/{tenantId}?userId={userId}&fromDate={FromDate}&toDate={ToDate}", BodyStyle = WebMessageBodyStyle.Wrapped)]
        int Delete(string tenantId, string userId = null, Nullable<DateTime> FromDate = null, Nullable<DateTime> ToDate = null);

        /// <summary>
        /// Get Hot Trial
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/HotTrial")]
        HotTrialSearchResult GetHotTrials(ProductAnalyticsTrialSearchCondition searchCondition);

        /// <summary>
        /// Trial Need Attention
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/TrialNeedAttention")]
        HotTrialSearchResult GetTrialsNeedAttention(ProductAnalyticsTrialSearchCondition searchCondition);

        /// <summary>
        /// Get Customer Need Attention
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustomerNeedAttention")]
        HotTrialSearchResult GetCustomerNeedAttention(ProductAnalyticsTrialSearchCondition searchCondition);

        /// <summary>
        /// Gets the tenant usage statistics.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "/GetTenantUsageStatistics", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Dictionary<string, Dictionary<DateTime, int>> GetTenantUsageStatistics(DateTime? from, DateTime? to);

        /// <summary>
        /// Gets the user usage statictics.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "/GetUserUsageStatictics", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Dictionary<string, Dictionary<DateTime, int>> GetUserUsageStatictics(string tenantId, DateTime? from, DateTime? to);

        /// <summary>
        /// Gets the controller usage statictics.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "/GetControllerUsageStatictics", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Dictionary<string, Dictionary<DateTime, int>> GetControllerUsageStatictics(string tenantId, DateTime? from, DateTime? to);

        /// <summary>
        /// Gets the product usage stats.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="interval">The interval.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "/GetProductUsageStats", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Dictionary<DateTime, int> GetProductUsageStats(string tenantId, DateTime? from, DateTime? to, int interval);

    }
}
