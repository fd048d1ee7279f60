using System;
using System.Collections.Generic;
using NorbeVex.Model.ProductAnalytics;

using System.Threading.Tasks;

namespace NorbeVex.DAL.ProductAnalytics
{
    using ProductAnalytics = NorbeVex.Model.ProductAnalytics.ProductAnalytics;
    /// <summary>
    /// Product Analytics
    /// </summary>
    public interface IProductAnalyticsDAL
    {
        /// <summary>
        /// Adds the product analytics.
        /// </summary>
        /// <param name="productAnalytics">The product analytics.</param>
        Task AddProductAnalyticsAsync(ProductAnalytics productAnalytics);
        /// <summary>
        /// Synchronous counterpart of AddProductAnalyticsAsync; it takes the same ProductAnalytics
        /// entity, so callers can choose either form without changing the data they pass.
        /// </summary>
        void AddProductAnalytics(ProductAnalytics productAnalytics);
        /// <summary>
        /// Searches the specified condition.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns>List of SystemModified ProductAnalytics</returns>
        Dictionary<string, ProductAnalytics> Search(ProductAnalyticsSearchCondition condition);
        /// <summary>
        /// Asynchronous form of Search, taking the same ProductAnalyticsSearchCondition and
        /// yielding the same dictionary shape, so results from either form can be handled by one
        /// code path.
        /// </summary>
        Task<Dictionary<string, ProductAnalytics>> SearchAsync(ProductAnalyticsSearchCondition condition);
        /// <summary>
        /// Deletes the specified tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="FromDate">From date.</param>
        /// <param name="ToDate">To date.</param>
        /// <returns>Number of rows affected</returns>
        int Delete(string tenantId, string userId, DateTime? FromDate, DateTime? ToDate);
        /// <summary>
        /// Gets the hot trials.
        /// </summary>
        /// <param name="TenantTrialList">The tenant trial list.</param>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns></returns>
        HotTrialSearchResult GetHotTrials(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition);
        /// <summary>
        /// Asynchronous form of GetHotTrials. The tenant trial list and search condition are the
        /// same two inputs as the synchronous method, and the result is a HotTrialSearchResult in
        /// both cases.
        /// </summary>
        Task<HotTrialSearchResult> GetHotTrialsAsync(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition);
        /// <summary>
        /// Gets the trials need attention.
        /// </summary>
        /// <param name="TenantTrialList">The tenant trial list.</param>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns></returns>
        HotTrialSearchResult GetTrialsNeedAttention(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition);
        /// <summary>
        /// Asynchronous form of GetTrialsNeedAttention, with the same tenant trial list and search
        /// condition as the synchronous method. It returns the same HotTrialSearchResult type used
        /// for hot trials, so one result type serves all three trial queries.
        /// </summary>
        Task<HotTrialSearchResult> GetTrialsNeedAttentionAsync(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition);
        /// <summary>
        /// Gets the customer need attention.
        /// </summary>
        /// <param name="TenantTrialList">The tenant trial list.</param>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns></returns>
        HotTrialSearchResult GetCustomerNeedAttention(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition);
        /// <summary>
        /// Asynchronous form of GetCustomerNeedAttention. Like the other trial queries it takes the
        /// tenant trial list plus a search condition and returns a HotTrialSearchResult, matching
        /// its synchronous counterpart.
        /// </summary>
        Task<HotTrialSearchResult> GetCustomerNeedAttentionAsync(List<ProductAnalyticsTrial> TenantTrialList, ProductAnalyticsTrialSearchCondition searchCondition);
        /// <summary>
        /// Gets the user usage statistics.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<DateTime, int>> GetUserUsageStatistics(string tenantId, DateTime? from, DateTime? to);

        /// <summary>
        /// Gets the controller usage statistics.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<DateTime, int>> GetControllerUsageStatistics(string tenantId, DateTime? from, DateTime? to);

        /// <summary>
        /// Gets the tenant usage statistics.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<DateTime, int>> GetTenantUsageStatistics(DateTime? from, DateTime? to);

        /// <summary>
        /// Gets the product usage stats.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="interval">The interval.</param>
        /// <returns></returns>
        Dictionary<DateTime, int> GetProductUsageStats(string tenantId, DateTime? from, DateTime? to, int interval);
    }
}
