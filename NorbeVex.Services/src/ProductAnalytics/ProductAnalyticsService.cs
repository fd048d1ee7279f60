using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceModel.Activation;
using System.Threading.Tasks;
using NorbeVex.DAL.ProductAnalytics;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.ProductAnalytics;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.ProductAnalytics;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;

namespace NorbeVex.Services.ProductAnalytics
{
    using ProductAnalytics = NorbeVex.Model.ProductAnalytics.ProductAnalytics;

    /// <summary>
    /// Referred IProductAnalyticsService interface
    /// <seealso cref="NorbeVex.ServiceContracts.ProductAnalytics.IProductAnalyticsService"/>
    /// </summary>
    /// <seealso cref="NorbeVex.ServiceContracts.ProductAnalytics.IProductAnalyticsService" />
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class ProductAnalyticsService : IProductAnalyticsService
    {
        /// <summary>
        /// Exception policy name used when a database error is handled while recording an entry.
        /// </summary>
        private const string DefaultPolicy = "GlobalExceptionLogger";

        /// <summary>
        /// Members of this role may work across all tenants. For other callers, the tenant-scoped
        /// methods below replace the tenant id with the caller's own tenant.
        /// </summary>
        private const string ProductAdminRoleId = "GR$Product_Admin";

        /// <summary>
        /// Method to save data in database.
        /// </summary>
        /// <param name="productAnalytics">
        /// Product analytics entry.
        /// </param>
        /// <example>
        /// This sample shows how to call AddProductAnalytics method. 
        /// <code>
        /// ProductAnalyticsServiceClient client = new ProductAnalyticsServiceClient();
        /// ProductAnalytics productAnalytics = new ProductAnalytics();
        ///     productAnalytics.APICall = ApiName;
        ///     productAnalytics.ClassName = ClassName;
        ///     productAnalytics.ExceptionOccurred = ex;
        ///     productAnalytics.InputParamIDs = paramString;
        ///     productAnalytics.MethodName = MethodName;
        ///     productAnalytics.ObjectID = idInfo;
        ///     productAnalytics.ObjectType = objecttype;
        ///     productAnalytics.OutputParamIDs = resultString;
        ///     productAnalytics.RelatedObjectID = relatedIdInfo;
        ///     productAnalytics.RelatedObjectType = relatedobjecttype;
        ///     productAnalytics.RequestText = ApiName;
        ///     productAnalytics.ResponceText = "";
        ///     productAnalytics.TenantId = tenantId;
        ///     productAnalytics.UserId = userId;
        /// client.AddProductAnalytics(productAnalytics);
        /// </code>
        /// </example>
        public void AddProductAnalytics(ProductAnalytics productAnalytics)
        {
            // A null entry is logged and ignored rather than thrown, so recording analytics does
            // not fail the caller for that reason.
            if (productAnalytics == null)
            {
                LogService.Write("Product Analytics object cannot be null");
                return;
            }

            try
            {
                IProductAnalyticsDAL productAnalyticsDAL = DALImplementationFactory.Resolve<IProductAnalyticsDAL>();
                productAnalyticsDAL.AddProductAnalytics(productAnalytics);
            }
            catch (DbException dbException)
            {
                ExceptionService.HandleException(dbException, ProductAnalyticsService.DefaultPolicy);
            }
        }

        /// <summary>
        /// Method to save data in database.
        /// </summary>
        /// <param name="productAnalytics">
        /// Product analytics entry.
        /// </param>
        public Task AddProductAnalyticsAsync(ProductAnalytics productAnalytics)
        {
            if (productAnalytics == null)
            {
                LogService.Write("Product Analytics object cannot be null");
                // A completed task is returned so callers can await it on the null path too.
                return Task.FromResult<object>(null);
            }

            try
            {
                IProductAnalyticsDAL productAnalyticsDAL = DALImplementationFactory.Resolve<IProductAnalyticsDAL>();
                productAnalyticsDAL.AddProductAnalyticsAsync(productAnalytics);
            }
            catch (DbException dbException)
            {
                ExceptionService.HandleException(dbException, ProductAnalyticsService.DefaultPolicy);
            }

            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Gets the product analytics log.
        /// </summary>
        /// <param name="condition">
        /// The product analytics search condition.
        /// </param>
        /// <returns>
        /// <see cref="Dictionary{string, ProductAnalytics}" />.
        /// </returns>
        /// <example>
        /// This sample shows how to call GetProductAnalyticsLog method for ProductAnalyticsService class.
        /// <code>
        /// ProductAnalyticsSearchCondition condition = new ProductAnalyticsSearchCondition();
        /// ProductAnalyticsService client = new ProductAnalyticsService();
        /// Dictionary{string ,ProductAnalytics} dictionary = client.GetProductAnalyticsLog(condition);
        /// </code>
        /// </example>
        /// <exception cref="System.ArgumentNullException">If the condition is null.</exception>
        /// <exception cref="ProductAnalyticsException">Error while retriving product analytics log.</exception>
        public Dictionary<string, ProductAnalytics> GetProductAnalyticsLog(ProductAnalyticsSearchCondition condition)
        {
            // The condition must be non-null before its TenantId is read below.
            Guard.Null("condition", condition, false);

            // For non-admins, TenantId goes through Guard and is then overwritten with the
            // caller's tenant, so they can only search their own tenant's logs.
            if (!UserIdentity.IsInRole(ProductAdminRoleId))
            {
                Guard.NullOrEmpty("condition.TenantId", condition.TenantId, true);
                condition.TenantId = UserIdentity.TenantID;
            }

            try
            {
                var analytics = DALImplementationFactory.Resolve<IProductAnalyticsDAL>().Search(condition);

                if (analytics != null && analytics.Count > 0)
                {
                    // Tenant ids are deduplicated, so there is one lookup for many entries.
                    // Entries whose tenant is not returned keep TenantName unset.
                    var tenantIds = analytics.Select(x => x.Value.TenantId).Distinct().ToArray();

                    var tenantSearchResult = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsForShareUsers(tenantIds);

                    if (tenantSearchResult != null && tenantSearchResult.Count > 0)
                    {
                        foreach (var analyticsValue in analytics.Values)
                        {
                            if (tenantSearchResult.ContainsKey(analyticsValue.TenantId))
                            {
                                analyticsValue.TenantName = tenantSearchResult[analyticsValue.TenantId].TenantName;
                            }
                        }
                    }

                    // User ids are not deduplicated: three entries by one user send that id three
                    // times. Entries without a returned name keep UserName unset.
                    var userIds = analytics.Select(c => c.Value.UserId).ToArray();

                    var idNameDictionary = ServiceLocator.Resolve<IUserDetailsService>().GetUserNameForAudit(userIds);

                    if (idNameDictionary != null && idNameDictionary.Count > 0)
                    {
                        foreach (var analyticsValue in analytics.Values)
                        {
                            if (idNameDictionary.ContainsKey(analyticsValue.UserId))
                            {
                                analyticsValue.UserName = idNameDictionary[analyticsValue.UserId];
                            }
                        }
                    }
                }

                return analytics;
            }
            catch (DbException ex)
            {
                // Only database errors are wrapped. Errors from the tenant or user services reach
                // the caller unchanged, and so does an empty or null search result.
                throw new ProductAnalyticsException("Error occured while searching product analytics logs", ex);
            }
        }

        /// <summary>
        /// Gets the tenant usage statistics.
        /// </summary>
        /// <param name="from">
        /// The from date.
        /// </param>
        /// <param name="to">
        /// The to date.
        /// </param>
        /// <returns>
        /// <see cref="Dictionary{string, Dictionary{DateTime, int}}" />.
        /// </returns>
        /// <exception cref="ProductAnalyticsException">Error while search product analytics logs</exception>
        /// <example>
        /// This sample shows how to call GetTenantUsageStatistics method for ProductAnalyticsService class.  
        /// <code>
        /// ProductAnalyticsService client = new ProductAnalyticsService();
        /// Dictionary{string, Dictionary{DateTime,int}} dictionary = client.GetTenantUsageStatistics(from, to);
        /// </code>
        /// </example>
        public Dictionary<string, Dictionary<DateTime, int>> GetTenantUsageStatistics(DateTime? from, DateTime? to)
        {
            try
            {
                return DALImplementationFactory.Resolve<IProductAnalyticsDAL>().GetTenantUsageStatistics(from, to);
            }
            catch (DbException ex)
            {
                throw new ProductAnalyticsException("Error while search product analytics logs", ex);
            }
        }

        /// <summary>
        /// Gets the user usage statictics.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="from">
        /// The from date.
        /// </param>
        /// <param name="to">
        /// The to date.
        /// </param>
        /// <returns>
        /// <see cref="Dictionary{string, Dictionary{DateTime, int}}" />.
        /// </returns>
        /// <exception cref="ProductAnalyticsException">Error while search product analytics logs</exception>
        /// <example>
        /// This sample shows how to call GetUserUsageStatistics method for ProductAnalyticsService class.  
        /// <code>
        /// ProductAnalyticsService client = new ProductAnalyticsService();
        /// Dictionary{string, Dictionary{DateTime,int}} dictionary = client.GetUserUsageStatictics(tenantId, from, to);
        /// </code>
        /// </example>
        public Dictionary<string, Dictionary<DateTime, int>> GetUserUsageStatictics(string tenantId, DateTime? from, DateTime? to)
        {
            // The check runs before the role test, so non-admins must also pass a value, even
            // though it is replaced with their own tenant.
            Guard.NullOrEmpty("tenantId", tenantId, false);

            if (!UserIdentity.IsInRole(ProductAdminRoleId))
            {
                tenantId = UserIdentity.TenantID;
            }

            try
            {
                return DALImplementationFactory.Resolve<IProductAnalyticsDAL>().GetUserUsageStatistics(tenantId, from, to);
            }
            catch (DbException ex)
            {
                throw new ProductAnalyticsException("Error while search product analytics logs", ex);
            }
        }

        /// <summary>
        /// Gets the controller usage statictics.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="from">
        /// The from date.
        /// </param>
        /// <param name="to">
        /// The to date.
        /// </param>
        /// <returns>
        /// <see cref="Dictionary{string, Dictionary{DateTime, int}}" />.
        /// </returns>
        /// <exception cref="ProductAnalyticsException">Error while search product analytics logs</exception>
        /// <example>
        /// This sample shows how to call GetControllerUsageStatistics method for ProductAnalyticsService class.  
        /// <code>
        /// ProductAnalyticsService client = new ProductAnalyticsService();
        /// Dictionary{string, Dictionary{DateTime,int}} dictionary = client.GetControllerUsageStatictics(tenantId, from, to);
        /// </code>
        /// </example>
        public Dictionary<string, Dictionary<DateTime, int>> GetControllerUsageStatictics(string tenantId, DateTime? from, DateTime? to)
        {
            try
            {
                // Here no guard is applied, so an admin's null or empty tenantId goes to the DAL
                // as given.
                if (!UserIdentity.IsInRole(ProductAdminRoleId))
                {
                    tenantId = UserIdentity.TenantID;
                }

                return DALImplementationFactory.Resolve<IProductAnalyticsDAL>().GetControllerUsageStatistics(tenantId, from, to);
            }
            catch (DbException ex)
            {
                throw new ProductAnalyticsException("Error while search product analytics logs", ex);
            }
        }

        /// <summary>
        /// Gets the product usage stats.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="from">
        /// The from date.
        /// </param>
        /// <param name="to">
        /// The to date.
        /// </param>
        /// <param name="interval">
        /// The interval.
        /// </param>
        /// <returns>
        /// <see cref="Dictionary{DateTime, int}" />.
        /// </returns>
        /// <exception cref="ProductAnalyticsException">Error while search product analytics logs</exception>
        public Dictionary<DateTime, int> GetProductUsageStats(string tenantId, DateTime? from, DateTime? to, int interval)
        {
            try
            {
                if (!UserIdentity.IsInRole(ProductAdminRoleId))
                {
                    tenantId = UserIdentity.TenantID;
                }

                return DALImplementationFactory.Resolve<IProductAnalyticsDAL>().GetProductUsageStats(tenantId, from, to, interval);
            }
            catch (DbException ex)
            {
                throw new ProductAnalyticsException("Error while search product analytics logs", ex);
            }
        }

        /// <summary>
        /// Deletes the specified tenant id.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="fromDate">
        /// From date.
        /// </param>
        /// <param name="toDate">
        /// To date.
        /// </param>
        /// <returns>
        /// count of deleted product analytics log.
        /// </returns>
        public int Delete(string tenantId, string userId = null, DateTime? fromDate = null, DateTime? toDate = null)
        {
            // This is checked before the role test, so non-admins must pass a tenant id even
            // though it is replaced with their own.
            if (String.IsNullOrEmpty(tenantId))
            {
                throw new ArgumentNullException("tenantId");
            }

            // Non-admins can delete only within their own tenant. userId and the date range are
            // passed to the DAL unchanged.
            if (!UserIdentity.IsInRole(ProductAdminRoleId))
            {
                tenantId = UserIdentity.TenantID;
            }

            try
            {
                return
                DALImplementationFactory.Resolve<IProductAnalyticsDAL
                    >().Delete(tenantId, userId, fromDate, toDate);
            }
            catch (DbException ex)
            {
                throw new ProductAnalyticsException("Error Occured while searching product analytics logs", ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Gets the hot trials.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns>
        ///   <see cref="HotTrialSearchResult" />.
        /// </returns>
        public HotTrialSearchResult GetHotTrials(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            HotTrialSearchResult hotTrialSearchResult = null;

            try
            {
                // A null trial list, meaning no qualifying tenants, returns null without querying.
                // An empty list still goes to the DAL.
                var trialList = GetTenantsInTrialList(searchCondition);

                if (trialList == null)
                {
                    return null;
                }

                hotTrialSearchResult = DALImplementationFactory.Resolve<IProductAnalyticsDAL>().GetHotTrials(trialList, searchCondition);
            }
            catch (DbException ex)
            {
                throw new ProductAnalyticsException("Error Occured while searching product analytics logs", ex);
            }

            return hotTrialSearchResult;
        }

        /// <summary>
        /// Gets the trials need attention.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns>
        ///    <see cref="HotTrialSearchResult" />.
        /// </returns>
        public HotTrialSearchResult GetTrialsNeedAttention(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            HotTrialSearchResult hotTrialSearchResult = null;

            try
            {
                var trialList = GetTenantsInTrialList(searchCondition);

                if (trialList == null)
                {
                    return null;
                }

                hotTrialSearchResult = DALImplementationFactory.Resolve<IProductAnalyticsDAL>().GetTrialsNeedAttention(trialList, searchCondition);
            }
            catch (DbException ex)
            {
                throw new ProductAnalyticsException("Error Occured while searching product analytics logs", ex);
            }

            return hotTrialSearchResult;
        }

        /// <summary>
        /// Gets the customer need attention.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns>
        ///    <see cref="HotTrialSearchResult" />.
        /// </returns>
        public HotTrialSearchResult GetCustomerNeedAttention(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            HotTrialSearchResult hotTrialSearchResult = null;

            try
            {
                // Unlike the two trial searches, this one starts from every approved tenant that
                // has a license, not only from trial licenses.
                var trialList = GetTenantsList(searchCondition);

                if (trialList == null)
                {
                    return null;
                }

                hotTrialSearchResult = DALImplementationFactory.Resolve<IProductAnalyticsDAL>().GetCustomerNeedAttention(trialList, searchCondition);
            }
            catch (DbException ex)
            {
                throw new ProductAnalyticsException("Error Occured while searching product analytics logs", ex);
            }

            return hotTrialSearchResult;
        }

        /// <summary>
        /// Builds one entry per approved tenant that has a license whose trial has not ended.
        /// Licenses with no TrialEndDate are kept. The start date is the tenant's creation date.
        /// Returns null when there are no approved tenants or no licenses.
        /// </summary>
        private static List<ProductAnalyticsTrial> GetTenantsList(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();

            ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();

            var detailsResult = tenantService.SearchTenantDetails(new TenantDetailsSearchCondition { ApprovalStatus = new[] { "Approved" } });

            if (detailsResult == null || detailsResult.TotalCount == 0)
            {
                return null;
            }

            // Tenant keys must be GUID strings; Guid.Parse throws FormatException otherwise.
            var tenantIdsInApproved = detailsResult.Items.Keys.Select(x => Guid.Parse(x)).ToArray();

            var tenantLicenses = licenseService.SearchTenantLicenses(new TenantLicenseSearchCondition
            {
                TenantIds = tenantIdsInApproved
            });

            if (tenantLicenses == null || tenantLicenses.Count == 0)
            {
                return null;
            }

            var trialList = new List<ProductAnalyticsTrial>();

            foreach (var keyValuePair in detailsResult.Items)
            {
                var tenantId = Guid.Parse(keyValuePair.Key);

                var tenantLicense = tenantLicenses.ContainsKey(tenantId) ? tenantLicenses[tenantId] : null;

                if (tenantLicense == null)
                {
                    continue;
                }

                // A trial that ended at or before now is skipped. For example, a trial that ended
                // yesterday is dropped, and a license with no end date is kept.
                if (tenantLicense.TrialEndDate.HasValue && tenantLicense.TrialEndDate.Value <= DateTime.Now)
                {
                    continue;
                }

                var productAnalyticsTrial = new ProductAnalyticsTrial
                {
                    TenantId = tenantId.ToString(),
                    TrialFromDate = keyValuePair.Value.TenantDetails.CreatedOn
                };

                trialList.Add(productAnalyticsTrial);
            }

            return trialList;
        }

        /// <summary>
        /// Tenants whose license status is TrialExpire are intersected with approved tenants. Only
        /// those whose trial window contains now are kept: ValidityStart is at or before now, and
        /// TrialEndDate is at or after now. They are then narrowed by the optional search range.
        /// Returns null when there are no such licenses or no approved tenant among them.
        /// </summary>
        private static List<ProductAnalyticsTrial> GetTenantsInTrialList(ProductAnalyticsTrialSearchCondition searchCondition)
        {
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();

            ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();

            Guid[] tenantIds = null;

            var tenantLicenses = licenseService.SearchTenantLicenses(new TenantLicenseSearchCondition { LicenseStatus = TenantLicenseStatus.TrialExpire });

            if (tenantLicenses != null && tenantLicenses.Count > 0)
            {
                tenantIds = tenantLicenses.Keys.ToArray();
            }
            else
            {
                return null;
            }

            var detailsResult = tenantService.SearchTenantDetails(new TenantDetailsSearchCondition { ApprovalStatus = new[] { "Approved" }, TenantIds = tenantIds });

            if (detailsResult == null || detailsResult.TotalCount == 0)
            {
                return null;
            }

            var details = detailsResult.Items.Values.Select(x => x.TenantDetails);

            var trialList = new List<ProductAnalyticsTrial>();

            foreach (var tenantDetails in details)
            {
                var tenantCode = tenantDetails.TenantCode; ;

                // TenantCode must be a GUID string so it can match the license keys; Guid.Parse
                // throws FormatException otherwise.
                var tenantCodeToGuid = Guid.Parse(tenantDetails.TenantCode);

                var tenantLicense = tenantLicenses.ContainsKey(tenantCodeToGuid) ? tenantLicenses[tenantCodeToGuid] : null;

                if (tenantLicense == null)
                {
                    continue;
                }

                ProductAnalyticsTrial productAnalyticsTrial = null;

                // For example, a trial that started 10 days ago and ends in 5 days is kept. One
                // that ended yesterday, or starts tomorrow, is skipped. Licenses with no end date
                // never appear in the result.
                if (tenantLicense.TrialEndDate == null || tenantLicense.TrialEndDate.Value < DateTime.Now || tenantLicense.ValidityStart > DateTime.Now)
                {
                    continue;
                }

                // With both bounds, the whole trial must lie inside the range: it starts on or
                // after TrialFromDate and ends on or before TrialToDate. For example, with a range
                // of day 1 to day 30, a trial from day 5 to day 20 is kept, and one from day 5 to
                // day 35 is dropped.
                if (searchCondition.TrialFromDate != null && searchCondition.TrialToDate != null)
                {
                    if (tenantLicense.ValidityStart < searchCondition.TrialFromDate)
                    {
                        continue;
                    }

                    if (tenantLicense.TrialEndDate == null || tenantLicense.TrialEndDate.Value > searchCondition.TrialToDate)
                    {
                        continue;
                    }

                    productAnalyticsTrial = new ProductAnalyticsTrial
                                                {
                                                    TenantId = tenantCode,
                                                    TrialFromDate = tenantLicense.ValidityStart,
                                                    TrialToDate = tenantLicense.TrialEndDate.Value
                                                };

                    trialList.Add(productAnalyticsTrial);
                }
                else if (searchCondition.TrialFromDate != null)
                {
                    if (tenantLicense.ValidityStart < searchCondition.TrialFromDate)
                    {
                        continue;
                    }

                    productAnalyticsTrial = new ProductAnalyticsTrial
                    {
                        TenantId = tenantCode,
                        TrialFromDate = tenantLicense.ValidityStart,
                        TrialToDate = tenantLicense.TrialEndDate ?? tenantLicense.TrialEndDate
                    };

                    trialList.Add(productAnalyticsTrial);
                }
                else if (searchCondition.TrialToDate != null)
                {
                    if (tenantLicense.TrialEndDate == null)
                    {
                        continue;
                    }

                    if (tenantLicense.TrialEndDate.Value > searchCondition.TrialToDate)
                    {
                        continue;
                    }

                    productAnalyticsTrial = new ProductAnalyticsTrial
                    {
                        TenantId = tenantCode,
                        TrialFromDate = tenantLicense.ValidityStart,
                        TrialToDate = tenantLicense.TrialEndDate.Value
                    };

                    trialList.Add(productAnalyticsTrial);
                }
                else
                {
                    productAnalyticsTrial = new ProductAnalyticsTrial
                    {
                        TenantId = tenantCode,
                        TrialFromDate = tenantLicense.ValidityStart,
                        TrialToDate = tenantLicense.TrialEndDate.Value
                    };

                    trialList.Add(productAnalyticsTrial);
                }
            }

            return trialList;
        }
    }
}
