/*
 * Builds the tenant grid for the signed-in tenant and activates or deactivates a tenant's license.
 * LoadTenantDetails narrows tenant IDs in stages (overdue amounts, license package or status,
 * child-tenant counts), runs one paged tenant search, then fetches licenses, plans, user counts,
 * partitions and billing data in bulk for that page. It merges them into TenantViewModel rows
 * stored in ViewData. Known service exceptions become model errors rather than escaping. The
 * activate and deactivate actions report through TempData and then redirect to Index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using NorbeVex.AuthServer.Client;
using NorbeVex.AuthServer.Extensions;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceProxies;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Exceptions;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.PartitionManagement.ServiceProxies;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.View;
using TormeLia.Models;

namespace TormeLia.Controllers
{
    public partial class TenantController : CelloController
    {
        #region " Private "

        /// <summary>
        /// Loads the tenant details.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        private void LoadTenantDetails(TenantViewSearch searchCondition)
        {
            try
            {
                // The caller's own tenant is loaded first because its type list decides below
                // whether billing data is fetched at all.
                Tenant currentTenant = TenantProxy.GetTenantInfo(this.TenantId);
                this.ViewBag.currentTenant = currentTenant;

                // Compares the tenant's type IDs against two fixed IDs; the result gates the
                // overdue filter, overdue amounts, payment settings and bill statistics.
                bool isIsvOrReseller = (currentTenant.Types != null) && currentTenant.Types.Any(x => (x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15" || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"));
                this.ViewBag.IsIsvOrReseller = isIsvOrReseller;

                TenantDetailsSearchCondition tsc = new TenantDetailsSearchCondition();
                // The waiting and rejected list is searched with no other filter and is stored
                // before any early return, so the view gets it even when the main search is cut
                // short.
                tsc.ApprovalStatus = new string[] { "WaitingForApproval", "Rejected" };
                TenantDetailsSearchResult waitingTenants = TenantProxy.SearchTenantDetails(tsc);
                this.ViewData["WaitingTenants"] = waitingTenants != null ? waitingTenants.Items : null;
                // Declared outside the filter block so that overdue amounts fetched for filtering
                // can be reused for the page rows instead of being fetched a second time.
                Dictionary<Guid, double> overdues = null;

                // Holds the current set of candidate tenant IDs; null means "no ID restriction" in
                // the searches below.
                Guid[] tenantIds = null;
                // The overdue filter is ignored unless the current tenant passed the type check
                // above. Tenants are kept by whether their overdue is above zero, as requested.
                if (searchCondition.HasOverdue.HasValue && isIsvOrReseller)
                {
                    overdues = BillingProxy.GetTenantOverdues(null);
                    if (overdues != null && overdues.Count > 0)
                    {
                        // Keeps the keys whose "overdue above zero" test equals the requested
                        // flag: with HasOverdue true and amounts {A: 12.5, B: 0}, only A stays;
                        // with false, only B stays.
                        tenantIds = overdues.Where(t => (t.Value > 0) == searchCondition.HasOverdue.Value).Select(y => y.Key).ToArray();
                    }

                    // Only an empty result for "has overdue" ends the load with no rows; with
                    // HasOverdue false, an empty match leaves tenantIds null and the search is not
                    // narrowed by ID.
                    if (searchCondition.HasOverdue.Value && (tenantIds == null || tenantIds.Length == 0))
                        return;
                }

                Dictionary<Guid, TenantLicense> tenantLicenses = null;
                TenantLicenseStatus? searchStatus = null;
                Dictionary<Guid, int> totalChildTenantCounts = null;

                // These checks run in order, so if several flags are set the last one wins: Trial
                // over Invalid over Valid.
                if (searchCondition.OnlyActive != null) searchStatus = TenantLicenseStatus.Valid;
                if (searchCondition.OnlyDeactivated != null)
                    searchStatus = TenantLicenseStatus.Invalid;
                if (searchCondition.OnlyTrial != null)
                    searchStatus = TenantLicenseStatus.Trial;

                // The license service is queried only when a real package or a status filter is
                // present; an empty Guid counts as no package.
                if ((searchCondition.PackageId != null &&
                     searchCondition.PackageId != Guid.Empty) || searchStatus != null)
                {
                    TenantLicenseSearchCondition licenseSearchCondition = new TenantLicenseSearchCondition();
                    licenseSearchCondition.PackageIds = (searchCondition.PackageId == null ||
                                                        searchCondition.PackageId == Guid.Empty)
                                                           ? null
                                                           : new[]
                                                              {
                                                                  (Guid)
                                                                  searchCondition.PackageId
                                                              };
                    licenseSearchCondition.LicenseStatus = searchStatus;

                    // Kept in tenantLicenses so the page rows can reuse it and the unfiltered
                    // license lookup further down is skipped.
                    tenantLicenses = LicenseProxy.SearchTenantLicenses(licenseSearchCondition);

                    if (tenantLicenses != null && tenantLicenses.Count > 0)
                    {
                        // Replaces any ID list from the overdue step instead of intersecting with
                        // it; when no license matches, tenantIds keeps its previous value.
                        tenantIds = tenantLicenses.Keys.ToArray();
                    }
                }

                if (searchCondition.HasChildTenants == true)
                {
                    // Passes the current candidate IDs, which may be null; the counts are kept for
                    // the page rows so the later child-count call is skipped.
                    totalChildTenantCounts = TenantRelationProxy.GetAllChildTenantsCount(tenantIds);

                    if (totalChildTenantCounts != null && totalChildTenantCounts.Count > 0)
                    {
                        // Keeps only tenants with at least one child, e.g. {A: 3, B: 0} yields
                        // [A].
                        tenantIds = (from x in totalChildTenantCounts where x.Value > 0 select x.Key).ToArray();
                    }
                    // HasChildTenants is already known to be true here, so this returns with no
                    // rows when no candidate has children.
                    if (((bool)searchCondition.HasChildTenants) && (tenantIds == null || tenantIds.Length == 0))
                        return;
                }

                TenantDetailsSearchCondition searchTenantCondition = new TenantDetailsSearchCondition();
                searchTenantCondition.TenantName = searchCondition.SearchText;
                searchTenantCondition.IsSelfRegistered = searchCondition.OnlySelfRegistered;
                // IsNew restricts results to tenants created this calendar year; otherwise 0 is
                // sent for the year.
                searchTenantCondition.CreatedYear = searchCondition.IsNew == true ? DateTime.Today.Year : 0;
                searchTenantCondition.EnableAutoDebit = searchCondition.HasAutoDebit;
                // Only an explicit false is sent to the search; true was handled through tenantIds
                // above, and null means no filter.
                searchTenantCondition.HasChildTenants = searchCondition.HasChildTenants == false ? false : (bool?)null;
                // The main grid lists approved tenants only, which keeps it apart from the waiting
                // list fetched earlier.
                searchTenantCondition.ApprovalStatus = new string[] { "Approved" };
                searchTenantCondition.TenantIds = tenantIds;
                searchTenantCondition.WithOutPaymentAccount = searchCondition.WithoutPaymentAccount;
                searchTenantCondition.PageSize = searchCondition.PageSize;
                searchTenantCondition.PageNo = searchCondition.PageNo;
                searchTenantCondition.TenantTypeId = searchCondition.TenantType;
                TenantDetailsSearchResult tenantDetailsSearchResult = TenantProxy.SearchTenantDetails(searchTenantCondition);

                // With no search result, TotalCount and TenantDetails are left unset in ViewData.
                if (tenantDetailsSearchResult == null || tenantDetailsSearchResult.TotalCount == 0)
                    return;

                Dictionary<string, Tenant> pageTenants = tenantDetailsSearchResult.Items;
                this.ViewData["TotalCount"] = tenantDetailsSearchResult.TotalCount;
                // The tenant search keys items by string ID, while license, billing and
                // child-count services are keyed by Guid, so both forms are kept.
                string[] tenantIdsStr = pageTenants.Select(x => x.Key).ToArray();

                Guid[] ids = tenantIdsStr.Select(x => Guid.Parse(x)).ToArray();

                //Get licenses if taken were not filtered previously
                if (tenantLicenses == null)
                {
                    // Fetches licenses for just this page's tenants when no license filter ran
                    // earlier.
                    tenantLicenses = LicenseProxy.SearchTenantLicenses(new TenantLicenseSearchCondition { TenantIds = ids });  
                }

                    List<TenantViewModel> dataItems = new List<TenantViewModel>();

                Dictionary<Guid, PricePlan> allPlans = null;
                Dictionary<Guid, BillStatistics> billStats = null;
                Dictionary<Guid, PaymentAccountSetting> paymentAccountSettings = null;

                // Price plans are requested only for licenses that carry a plan ID; the current
                // tenant's ID is passed as the second argument of the plan lookup.
                if (tenantLicenses != null && tenantLicenses.Any(x => !string.IsNullOrEmpty(x.Value.PricePlanId)))
                {
                    Guid[] planIds = tenantLicenses.Where(x => !string.IsNullOrEmpty(x.Value.PricePlanId)).Select(x => Guid.Parse(x.Value.PricePlanId)).ToArray();
                    allPlans = BillingPlanProxy.GetPricePlans(planIds, Guid.Parse(TenantId));
                }

                Dictionary<string, Dictionary<int, int>> usersCountByTenantIds = UserDetailsProxy.GetUserCountByTenantIds(tenantIdsStr);
                Dictionary<string, int> onlineUsersCount = UserDetailsProxy.GetOnlineUsersCountForTenants(tenantIdsStr);
                Dictionary<string, PackageDetails> allPackageDetails = LicenseProxy.GetAllPackageDetails();
                Dictionary<Guid, NorbeVex.PartitionManagement.Model.DataPartition> dataPartitions = NorbeVex.PartitionManagement.ServiceProxies.DataPartitionProxy.GetAllDataPartition();
                // Partition names are re-keyed by the Guid's string form so they can be matched
                // against the string DataPartitionId on each tenant.
                Dictionary<string, string> dpDictionary = (dataPartitions != null && dataPartitions.Count > 0) ? dataPartitions.ToDictionary(c => c.Key.ToString(), c => c.Value.DataPartitionName) : null;

                if (totalChildTenantCounts == null)
                {
                    totalChildTenantCounts = TenantRelationProxy.GetAllChildTenantsCount(ids);
                }

                // Billing-related data is loaded only for the tenant types matched above; for
                // other tenants the rows get no payment account, an empty BillStatistics and zero
                // overdue.
                if (isIsvOrReseller)
                {
                    if (overdues == null)
                    {
                        overdues = BillingProxy.GetTenantOverdues(ids);
                    }

                    // Bill statistics cover the current calendar year, from January 1 to December
                    // 31.
                    DateTime fromDate = DateTime.ParseExact("01/01/" + DateTime.Now.Year, "MM/d/yyyy", CultureInfo.InvariantCulture);
                    DateTime? toDate = DateTime.ParseExact("12/31/" + DateTime.Now.Year, "MM/d/yyyy", CultureInfo.InvariantCulture);

                    paymentAccountSettings = PaymentProxy.GetChildAccountSettings(ids);
                    billStats = BillingProxy.GetBillStatistics(new BillStatisticsSearchCondition { TenantIds = ids, FromDate = fromDate, ToDate = toDate });
                }

                foreach (KeyValuePair<string, Tenant> item in pageTenants)
                {
                    string id = item.Key;
                    Guid tid = Guid.Parse(id);
                    // Tenants without a license entry are dropped, so a page can hold fewer rows
                    // than PageSize while TotalCount still counts them.
                    if (!tenantLicenses.ContainsKey(tid))
                    {
                        continue;
                    }

                    TenantLicense tenantLicense = tenantLicenses[tid];

                    PackageDetails packageDetails = (allPackageDetails != null && allPackageDetails.ContainsKey(tenantLicense.PackageId)) ? allPackageDetails[tenantLicense.PackageId] : null;
                    PaymentAccountSetting accountSetting = (paymentAccountSettings != null && paymentAccountSettings.ContainsKey(tid)) ? paymentAccountSettings[tid] : null;
                    // A missing statistics entry becomes an empty BillStatistics object rather
                    // than null.
                    BillStatistics stats = (billStats != null && billStats.ContainsKey(tid)) ? billStats[tid] : new BillStatistics();

                    int childCount = (totalChildTenantCounts != null && totalChildTenantCounts.ContainsKey(tid)) ? totalChildTenantCounts[tid] : 0;
                    int onlineUsers = (onlineUsersCount != null && onlineUsersCount.ContainsKey(id)) ? onlineUsersCount[id] : 0;
                    Dictionary<int, int> usersCount = (usersCountByTenantIds != null && usersCountByTenantIds.ContainsKey(id)) ? usersCountByTenantIds[id] : null;

                    PricePlan allocatedPlan = null;
                    if (!string.IsNullOrEmpty(tenantLicense.PricePlanId) && allPlans != null)
                    {
                        Guid pricePlanId = Guid.Parse(tenantLicense.PricePlanId);
                        allocatedPlan = allPlans.ContainsKey(pricePlanId) ? allPlans[pricePlanId] : null;
                    }

                    string dataPartitionId = item.Value.TenantDetails.DataPartitionId;
                    // Falls back to "NA" when the tenant has no partition ID or the ID is not
                    // among the known partitions.
                    string dataPartitionName = (!string.IsNullOrEmpty(dataPartitionId) && dpDictionary != null && dpDictionary.ContainsKey(dataPartitionId)) ? dpDictionary[dataPartitionId] : "NA";

                    string logo = string.Empty;
                    // TotalUsers adds only the counts under keys 1 and 0 of the tenant's
                    // user-count dictionary: {0: 3, 1: 7, 2: 4} gives 10. Usage fields are left
                    // null here, and Logo is always empty.
                    dataItems.Add(new TenantViewModel
                    {
                        Tenant = item.Value,
                        TenantDetails = item.Value.TenantDetails,
                        License = tenantLicense,
                        Types = item.Value.Types,
                        Plan = allocatedPlan,
                        PaymentAccount = accountSetting,
                        UsageAmounts = null,
                        ChildUsageAmounts = null,
                        UsageDetails = null,
                        PackageDetails = packageDetails,
                        TotalUsers = usersCount != null ? (usersCount.ContainsKey(1) ? usersCount[1] : 0) +
                                     (usersCount.ContainsKey(0) ? usersCount[0] : 0) : 0,
                        OnlineUsers = onlineUsers,
                        TotalChildTenants = childCount,
                        Logo = logo,
                        BillStatistics = stats,
                        OverallOverdue = (overdues != null && overdues.ContainsKey(tid)) ? overdues[tid] : 0,
                        DataPartitionName = dataPartitionName
                    });
                }

                // Set only after all rows are built, so an exception part-way through leaves
                // TenantDetails unset.
                this.ViewData["TenantDetails"] = dataItems;
            }
            #region " Catch "
            catch (UnauthorizedAccessException accessEx)
            {
                // Each handled exception type is passed to the exception service and then reported
                // as a model error; access failures get their own message and the rest share the
                // tenant-list message. Exception types not listed here propagate to the caller.
                ExceptionService.HandleException(accessEx, DefaultPolicy);
                this.ModelState.AddModelError("Error", Resources.TenantResource.e_Access);
            }
            catch (TenantException dbex)
            {
                ExceptionService.HandleException(dbex, DefaultPolicy);
                this.ModelState.AddModelError("Error", Resources.TenantResource.e_TenantList);
            }
            catch (LicenseException le)
            {
                ExceptionService.HandleException(le, DefaultPolicy);
                this.ModelState.AddModelError("Error", Resources.TenantResource.e_TenantList);
            }
            catch (BillingException be)
            {
                ExceptionService.HandleException(be, DefaultPolicy);
                this.ModelState.AddModelError("Error", Resources.TenantResource.e_TenantList);
            }
            catch (NorbeVex.PartitionManagement.Model.PartitionManagementException dpe)
            {
                ExceptionService.HandleException(dpe, DefaultPolicy);
                ModelState.AddModelError("Error", Resources.TenantResource.e_TenantList);
            }
            catch (UserDetailException ue)
            {
                ExceptionService.HandleException(ue, DefaultPolicy);
                this.ModelState.AddModelError("Error", Resources.TenantResource.e_TenantList);
            }
            #endregion
        }

        /// <summary>
        /// Adds the usages.
        /// </summary>
        /// <param name="packageDetails">The package details.</param>
        /// <param name="usageAmounts">The usage amounts.</param>
        /// <returns></returns>
        private static List<Tuple<string, double, double, double, bool>> GetUsages(PackageDetails packageDetails, Dictionary<string, double> usageAmounts)
        {
            // Each tuple holds usage name, available amount, used amount, maximum capacity and the
            // "exhausts soon" flag, in that order.
            List<Tuple<string, double, double, double, bool>> usages = new List<Tuple<string, double, double, double, bool>>();

            // A missing package or usage map is treated as an empty map, which yields an empty
            // list.
            Dictionary<string, PackageUsage> packageUsages = (packageDetails != null && packageDetails.PackageUsageDetails != null) ? packageDetails.PackageUsageDetails : new Dictionary<string, PackageUsage>();

            // Make all the package usages to be available to send them to UI.
            if (packageUsages.Count != usageAmounts.Count)
            {
                // Missing codes are added to the caller's usageAmounts dictionary with value 0, so
                // the caller sees these entries after the call.
                foreach (KeyValuePair<string, PackageUsage> entry in packageUsages)
                {
                    if (!usageAmounts.ContainsKey(entry.Value.UsageCode))
                    {
                        usageAmounts.Add(entry.Value.UsageCode, 0);
                    }
                }
            }

            // Rows are ordered by usage name for display.
            foreach (KeyValuePair<string, PackageUsage> entry in packageUsages.OrderBy(x => x.Value.UsageName))
            {
                // A null maximum capacity counts as 0, and the flag below is then never set.
                double maxCapacity = entry.Value.MaximumCapacity ?? 0;
                double usagesAmount = (usageAmounts != null && usageAmounts.ContainsKey(entry.Value.UsageCode)) ? usageAmounts[entry.Value.UsageCode] : 0;

                // Available can go negative when usage exceeds capacity: max 100, used 120 gives
                // -20.
                double available = maxCapacity - usagesAmount;

                bool isExhaustsSoon = false;
                // Flags the usage when what remains is at or below the threshold share of
                // capacity; for example, max 100 and used 90 leave 10, which is flagged when 10 is
                // at or below 100 × (UsageThreshold / 100).
                if (maxCapacity > 0 && available <= maxCapacity * (entry.Value.UsageThreshold / 100))
                {
                    isExhaustsSoon = true;
                }

                usages.Add(Tuple.Create(entry.Value.UsageName, available, usagesAmount, maxCapacity, isExhaustsSoon));
            }

            return usages;
        }


        #endregion

        #region " Public "

        public ActionResult TenantList()
        {
            // This action only forwards to Index, which renders the list.
            return RedirectToAction("Index");
        }

        /// <summary>
        /// DeActivates the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public ActionResult DeActivateTenant(string tenantId)
        {
            // Only TempData is set for an empty ID; whether the calls below run depends on
            // ModelState alone.
            if (string.IsNullOrEmpty(tenantId))
            {
                this.TempData["Error"] = Resources.TenantResource.e_InvalidTenantId;
            }

            if (this.ModelState.IsValid)
            {
                try
                {
                    // Looks up the target tenant with the current TenantId as the second argument;
                    // a null result is reported instead of deactivating.
                    Tenant currentTenant = TenantProxy.GetTenantDetailsByTenantId(tenantId, TenantId);
                    if (currentTenant == null)
                    {
                        this.TempData["Error"] = Resources.TenantResource.e_TenantDetailsNotFound;
                    }
                    else
                    {
                        // Deactivation happens only through the tenant's license; the tenant
                        // record is not changed here.
                        LicenseProxy.DeactivateTenantLicense(tenantId);

                        this.TempData["Message"] = string.Format(CultureInfo.InvariantCulture, Resources.TenantResource.s_DeActivate, currentTenant.TenantDetails.TenantName);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and its message is shown through TempData, and the
                    // action still redirects to Index.
                    ExceptionService.HandleException(ex, DefaultPolicy);
                    this.TempData["Error"] = ex.Message;
                }
            }

            return RedirectToAction("Index");
        }

        /// <summary>
        /// Activates the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public ActionResult ActivateTenant(string tenantId)
        {
            // As in DeActivateTenant, an empty ID only sets TempData and does not itself stop the
            // calls below.
            if (string.IsNullOrEmpty(tenantId))
            {
                this.TempData["Error"] = Resources.TenantResource.e_InvalidTenantId;
            }

            if (this.ModelState.IsValid)
            {
                try
                {
                    Tenant currentTenant = TenantProxy.GetTenantDetailsByTenantId(tenantId, TenantId);
                    if (currentTenant == null)
                    {
                        this.TempData["Error"] = Resources.TenantResource.e_TenantDetailsNotFound;
                    }
                    else
                    {
                        // The license is activated before any billing work, so a later billing
                        // failure leaves the license active and shows the error message.
                        LicenseProxy.ActivateTenantLicense(tenantId);

                        // Billing is adjusted only for tenants that have a payment account;
                        // tenants without one are just activated.
                        PaymentAccountSetting paymentAccount = NorbeVex.Billing.ServiceProxies.PaymentProxy.GetAccountSetting(Guid.Parse(tenantId));

                        if (paymentAccount != null)
                        {
                            TenantLicense currentLicense = LicenseProxy.GetTenantLicense(tenantId);

                            // The plan and billing setting are both looked up under the parent
                            // tenant's ID, using the plan attached to the tenant's current
                            // license.
                            PricePlan allocatedPlan = BillingPlanProxy.GetPricePlan(Guid.Parse(currentLicense.PricePlanId), Guid.Parse(currentTenant.TenantDetails.ParentTenantId));

                            BillingSetting billingSetting = BillingProxy.GetBillingSetting(allocatedPlan.BillFrequency, Guid.Parse(currentTenant.TenantDetails.ParentTenantId));

                            if (billingSetting != null)
                            {
                                // When the global prepaid setting flag is on, the shared billing
                                // setting is left untouched and only an invoice is generated.
                                if (!ConfigHelper.ApplyGlobalBillSettingForPrepaidMode)
                                {
                                    billingSetting.TenantId = Guid.Parse(tenantId);
                                    // Moves the cycle to start today while keeping the gap between
                                    // start and charge day: StartDay 1 and ChargeDay 5, activated
                                    // on the 20th, become StartDay 20 and ChargeDay 24.
                                    billingSetting.ChargeDay = DateTime.Now.Day + (billingSetting.ChargeDay - billingSetting.StartDay);
                                    billingSetting.StartDay = DateTime.Now.Day;
                                    BillingProxy.UpdateBillingSetting(billingSetting);
                                }

                                // Generate invoice after update billingsetting only!
                                BillingProxy.GenerateInvoice(Guid.Parse(tenantId));
                            }

                        }

                        // The success message is set whether or not billing work ran; an exception
                        // above replaces it with the error path.
                        this.TempData["Message"] = string.Format(CultureInfo.InvariantCulture, Resources.TenantResource.s_Activate, currentTenant.TenantDetails.TenantName);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionService.HandleException(ex, DefaultPolicy);
                    this.TempData["Error"] = ex.Message;
                }
            }

            return RedirectToAction("Index");
        }

        #endregion
    }
}
