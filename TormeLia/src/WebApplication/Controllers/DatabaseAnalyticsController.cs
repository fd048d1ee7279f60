/*
 * Serves the database analytics pages: Index builds the full or partial page for a chosen tenant,
 * SearchDatabaseAnalytics reruns a search posted from that page, and GetDatabaseName returns
 * database choices as JSON for the selected servers. Both page actions fetch data through
 * GetDatabaseAnalyticsDetails, which can change the filter on the search condition it is given,
 * and then pass it to ProcessAnalyticsDetails, which scales the metrics and keys them by date.
 * Results and dropdown lists reach the views through ViewData and ViewBag. Caught errors are
 * logged under one policy and added to ModelState under one key. The tenant list is only filled
 * for users in the product admin role.
 */
using NorbeVex.DbAnalytics.Helper;
using NorbeVex.DbAnalytics.Model;
using DbAnalytics = NorbeVex.DbAnalytics.ServiceProxies.DbAnalyticsServiceProxy;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using TenantMgmt = NorbeVex.ServiceProxies.TenantManagement.TenantProxy;
using NorbeVex.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace WebApplication.Controllers
{
    /// <summary>
    /// This is controller to handle the database analytics request.
    /// </summary>
    public class DatabaseAnalyticsController : CelloController
    {
        /// <summary>
        /// Policy name passed to every ExceptionService.HandleException call in this controller.
        /// </summary>
        private const string DefaultPolicy = "GlobalExceptionLogger";

        /// <summary>
        /// Every ModelState error in this controller is added under this one key.
        /// </summary>
        private const string ErrorKey = "Error";

        /// <summary>
        /// Shown instead of the exception's own message when an UnauthorizedAccessException is
        /// caught.
        /// </summary>
        private const string AccessDeniedMessage = "You don't have permission to access this service.";

        /// <summary>
        /// Gets the database analytics.
        /// </summary>        
        /// <param name="tenantId">The tenantId</param>
        /// <param name="filter">The filter option</param>
        /// <returns>
        /// Return to view
        /// </returns>        
        public ActionResult Index(string tenantId, string filter)
        {
            try
            {
                // The tenant list is null for users outside the admin role, so for them the page
                // shows no analytics.
                Dictionary<string, TenantDetails> tenantList = this.GetTenants();
                this.ViewData["TenantList"] = tenantList;
                // The tenantId must be one of the approved tenants; a missing or unknown id leaves
                // the page with only the tenant list.
                if (tenantList != null && !string.IsNullOrWhiteSpace(tenantId)
                    && tenantList.ContainsKey(tenantId))
                {
                    DbAnalyticsSearchCondition searchCondition = new DbAnalyticsSearchCondition()
                        {
                            Filter = DbAnalytcisHelper.ParseEnum<DbAnalyticsFilter>(filter),
                            TenantId = tenantId
                        };

                    if (searchCondition.Filter.Equals(DbAnalyticsFilter.Days))
                    {
                        // AddDays keeps the current time of day, so the range ends at this moment
                        // one day earlier rather than at a midnight.
                        searchCondition.EndDate = DateTime.Now.AddDays(-1);
                    }

                    List<DatabaseAnalytics> analyticsDetails = this.GetDatabaseAnalyticsDetails(searchCondition);
                    if (analyticsDetails != null && analyticsDetails.Count > 0)
                    {
                        // The server dropdown is filled only when the search found data.
                        this.GetServerNameList(searchCondition.TenantId, searchCondition.Filter);
                        if (searchCondition.Filter.Equals(DbAnalyticsFilter.Days))
                        {
                            // The list is known to be non-empty here, so FirstOrDefault always
                            // returns real earliest and latest dates.
                            DateTime first = analyticsDetails.OrderBy(c => c.AnalyticsMetrics.AnalyticsDate)
                                                             .Select(c => c.AnalyticsMetrics.AnalyticsDate)
                                                             .FirstOrDefault();
                            DateTime last = analyticsDetails.OrderByDescending(c => c.AnalyticsMetrics.AnalyticsDate)
                                                            .Select(c => c.AnalyticsMetrics.AnalyticsDate)
                                                            .FirstOrDefault();
                            // Offsets are in days relative to today's midnight and can be
                            // fractional: a record from noon three days ago gives -2.5, and one
                            // from midnight ten days ago gives -10.
                            ViewBag.analyticsStartDate = (first - DateTime.Now.Date).TotalDays;
                            ViewBag.analyticsEndDate = (last - DateTime.Now.Date).TotalDays;
                            // The metric and operand dropdowns are only built for the daily view,
                            // and they preselect the condition's current values.
                            ViewData["DbAnalyticsMetrics"] = new SelectList(Enum.GetNames(
                            typeof(DbAnalyticsMetrics)), searchCondition.Metrics);
                            ViewData["DbAnalyticsOperands"] = new SelectList(Enum.GetNames(
                            typeof(DbAnalyticsOperands)), searchCondition.SearchOperand);
                        }

                        // GetDatabaseAnalyticsDetails may have switched the shared condition to
                        // Hours, so the filter read here is the one actually used.
                        ViewBag.AnalyticsDetails = this.ProcessAnalyticsDetails(analyticsDetails, searchCondition.Filter);
                    }
                }
            }
            catch (ArgumentNullException ane)
            {
                // ArgumentNullException must be caught before ArgumentException because it derives
                // from it; the reverse order would not compile.
                this.ModelState.AddModelError(ErrorKey, ane.Message);
                ExceptionService.HandleException(ane, DatabaseAnalyticsController.DefaultPolicy);
            }
            catch (ArgumentException ae)
            {
                this.ModelState.AddModelError(ErrorKey, ae.Message);
                ExceptionService.HandleException(ae, DatabaseAnalyticsController.DefaultPolicy);
            }
            catch (UnauthorizedAccessException ua)
            {
                this.ModelState.AddModelError(ErrorKey, AccessDeniedMessage);
                ExceptionService.HandleException(ua, DatabaseAnalyticsController.DefaultPolicy);
            }
            catch (TenantException te)
            {
                this.ModelState.AddModelError(ErrorKey, te.Message);
                ExceptionService.HandleException(te, DatabaseAnalyticsController.DefaultPolicy);
            }
            catch (DbAnalyticsException dbAE)
            {
                this.ModelState.AddModelError(ErrorKey, dbAE.Message);
                ExceptionService.HandleException(dbAE, DatabaseAnalyticsController.DefaultPolicy);
            }

            // This runs after success and after any caught error, so an error still renders the
            // page with its ModelState message.
            if (this.Request.IsAjaxRequest())  // is it a AJAX request?
            {
                return PartialView("PartialDatabaseAnalytics");
            }

            return View();
        }

        /// <summary>
        /// Call preview page
        /// </summary>
        /// <param name="searchCondition">The search condition</param>
        /// <param name="tenantId">The tenant id</param>
        /// <param name="filter">The filter</param>
        /// <returns>
        /// Return Partial View
        /// </returns>
        public PartialViewResult SearchDatabaseAnalytics(DbAnalyticsSearchCondition searchCondition, string tenantId,
                                                                string filter)
        {
            try
            {
                // A null condition or a blank tenantId or filter skips the search and records an
                // error instead.
                if (searchCondition == null || string.IsNullOrWhiteSpace(tenantId) ||
                    string.IsNullOrWhiteSpace(filter))
                {

                    this.ModelState.AddModelError(ErrorKey, "Given tenantId/filter is not valid");
                }
                else
                {
                    // The tenant and filter from the request parameters replace any values bound
                    // into the posted condition.
                    searchCondition.TenantId = tenantId;
                    searchCondition.Filter = DbAnalytcisHelper.ParseEnum<DbAnalyticsFilter>(filter);

                    // If "All" is among the selected servers, the whole list becomes null, even
                    // when specific names were also picked.
                    if (searchCondition.ServerNames != null && searchCondition.ServerNames.Count > 0
                        && searchCondition.ServerNames.Contains("All"))
                    {
                        searchCondition.ServerNames = null;
                    }

                    if (searchCondition.DbNames != null && searchCondition.DbNames.Count > 0
                        && searchCondition.DbNames.Contains("All"))
                    {
                        searchCondition.DbNames = null;
                    }

                    // C# evaluates arguments left to right, so searchCondition.Filter is read
                    // after GetDatabaseAnalyticsDetails may have changed it to Hours.
                    ViewBag.AnalyticsDetails = this.ProcessAnalyticsDetails(this.GetDatabaseAnalyticsDetails(searchCondition),
                        searchCondition.Filter);
                }
            }
            catch (ArgumentNullException ane)
            {
                ExceptionService.HandleException(ane, DatabaseAnalyticsController.DefaultPolicy);
                this.ModelState.AddModelError(ErrorKey, ane.Message);
            }
            catch (UnauthorizedAccessException ua)
            {
                this.ModelState.AddModelError(ErrorKey, AccessDeniedMessage);
                ExceptionService.HandleException(ua, DatabaseAnalyticsController.DefaultPolicy);
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, DatabaseAnalyticsController.DefaultPolicy);
                this.ModelState.AddModelError(ErrorKey, ae.Message);
            }
            catch (DbAnalyticsException dbAE)
            {
                ExceptionService.HandleException(dbAE, DatabaseAnalyticsController.DefaultPolicy);
                this.ModelState.AddModelError(ErrorKey, dbAE.Message);
            }

            // The preview partial is returned in every case, with either results or ModelState
            // errors.
            return this.PartialView("PreviewDatabaseAnalytics");
        }

        /// <summary>
        /// Gets Database Name based on server name
        /// </summary>
        /// <param name="serverName">Server Name</param>
        /// <param name="tenantId"> The tenant id</param>
        /// <param name="filter"> The filter value</param>
        /// <returns>
        /// List of databases
        /// </returns>
        public JsonResult GetDatabaseName(List<string> serverName, string tenantId, string filter)
        {
            // This check comes before the try block, so a missing tenantId or filter returns error
            // JSON without calling the service.
            if (string.IsNullOrEmpty(tenantId) || string.IsNullOrEmpty(filter))
            {
                return this.Json(new { error = Resources.TenantResource.e_InvalidRequest });
            }

            try
            {
                List<SelectListItem> databases = this.LoadDatabaseNames(serverName, tenantId, filter);
                // Json is called without JsonRequestBehavior.AllowGet, so MVC rejects GET requests
                // to this action; it has to be called with POST.
                return this.Json(databases);
            }
            catch (UnauthorizedAccessException UnAE)
            {
                // Only these two exception types are turned into error JSON; any other exception
                // propagates to the caller.
                ExceptionService.HandleException(UnAE, DatabaseAnalyticsController.DefaultPolicy);
                return this.Json(new { error = AccessDeniedMessage });
            }
            catch (DbAnalyticsException dbAE)
            {
                ExceptionService.HandleException(dbAE, DatabaseAnalyticsController.DefaultPolicy);
                return this.Json(new { error = dbAE.Message });
            }
        }

        /// <summary>
        /// Gets the database analytics details.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns>
        /// Returns Database Analytics List
        /// </returns>
        private List<DatabaseAnalytics> GetDatabaseAnalyticsDetails(DbAnalyticsSearchCondition condition)
        {
            // A Days search whose start and end dates are equal is switched to Hours, so a single
            // day is shown hour by hour. The change is made on the condition object itself, so
            // callers see the new filter.
            if (condition.Filter.Equals(DbAnalyticsFilter.Days))
            {
                if (condition.StartDate.HasValue && condition.EndDate.HasValue)
                {
                    if (condition.StartDate.Equals(condition.EndDate))
                    {
                        condition.StartDate = condition.EndDate;
                        condition.Filter = DbAnalyticsFilter.Hours;
                    }
                }
            }

            // Records the filter actually sent to the service, so the view can read it.
            ViewBag.Filter = condition.Filter;

            return DbAnalytics.SearchDatabaseAnalytics(condition);
        }

        /// <summary>
        /// Gets the tenants.
        /// </summary>
        /// <returns>
        /// Returns Tenants
        /// </returns>
        private Dictionary<string, TenantDetails> GetTenants()
        {
            // Only users in this role get a tenant list; all other users get null.
            if (NorbeVex.Library.UserIdentity.IsInRole("GR$Product_Admin"))
            {
                // The as cast gives null if the service returns a different collection type, and
                // that is treated the same as no tenants.
                Dictionary<string, TenantDetails> tenants = TenantMgmt.GetAllActiveTenantDetails() as Dictionary<string, TenantDetails>;

                if (tenants == null || tenants.Count == 0) return null;

                // Only approved tenants are kept, so the result can be an empty dictionary rather
                // than null.
                tenants = tenants
                    .Where(x => x.Value.ApprovalStatus == "Approved")
                    .ToDictionary(x => x.Key, y => y.Value);

                return tenants;
            }

            return null;
        }
        
        /// <summary>
        /// Gets the database analytics.
        /// </summary>
        /// <param name="analyticsList">The analytics list.</param>
        /// <param name="filter">The filter value</param>
        /// <returns>
        /// Processed Analytics Details
        /// </returns>        
        private Dictionary<DateTime, AnalyticsMetrics> ProcessAnalyticsDetails(List<DatabaseAnalytics> analyticsList,
            DbAnalyticsFilter filter)
        {
            if (analyticsList == null || analyticsList.Count < 1) return null;

            // Filters other than Days and Weeks, such as Hours, divide by 1 and keep the raw
            // values.
            double sweepCount = 1;

            if (DbAnalyticsFilter.Days.Equals(filter))
            {
                // Raw values are divided by the sweep count to give per-sweep averages. With
                // SweepCount 24, a Days value of 48 becomes 2, and under Weeks the divisor is 168,
                // so 48 becomes 0.286 after rounding to three places.
                sweepCount = ConfigHelper.SweepCount;
            }
            else if (DbAnalyticsFilter.Weeks.Equals(filter))
            {
                sweepCount = ConfigHelper.SweepCount * 7;
            }

            // ToDictionary throws ArgumentException if two records share an AnalyticsDate; both
            // page actions catch that as ArgumentException.
            return analyticsList.Select(y => new AnalyticsMetrics
            {
                AnalyticsDate = y.AnalyticsMetrics.AnalyticsDate,
                MemoryUsage = Math.Round((y.AnalyticsMetrics.MemoryUsage / sweepCount), 3),
                CpuTime = Math.Round((y.AnalyticsMetrics.CpuTime / sweepCount), 3),
                Reads = Math.Round((y.AnalyticsMetrics.Reads / sweepCount), 3),
                Writes = Math.Round((y.AnalyticsMetrics.Writes / sweepCount), 3),
                LogicalReads = Math.Round((y.AnalyticsMetrics.LogicalReads / sweepCount), 3),
                NewConnection = Math.Round((y.AnalyticsMetrics.NewConnection / sweepCount), 3),
                TotalConnection = Math.Round((y.AnalyticsMetrics.TotalConnection / sweepCount), 3),
            }).ToDictionary(c => c.AnalyticsDate, c => c);
        }

        /// <summary>
        /// Gets Server Names.
        /// </summary>
        /// <param name="serverNameList">The server names</param>
        private void GetServerNameList(List<string> serverNameList)
        {
            // Starts empty so that "All" is still offered when no server names are given.
            List<SelectListItem> serverlist = new List<SelectListItem>();
            if (serverNameList != null && serverNameList.Count > 0)
            {
                serverlist = serverNameList.OrderBy(c => c)
                                  .Select(item => new SelectListItem { Text = item, Value = item }).ToList();
            }

            // "All" is always first and preselected; SearchDatabaseAnalytics treats a selected
            // "All" as no server list.
            serverlist.Insert(0, new SelectListItem() { Text = "All", Value = "All", Selected = true });
            this.ViewBag.ServerListItem = serverlist;
        }

        /// <summary>
        /// Gets Server Names.
        /// </summary>
        /// <param name="tenantId">The tenant id</param>
        /// <param name="filter">Search filter</param>
        private void GetServerNameList(string tenantId, DbAnalyticsFilter filter)
        {
            // The server list comes from the service for this tenant and filter. It is sorted, and
            // "All" is placed in front as the default choice.
            List<string> serverNameList = DbAnalytics.GetServerNames(tenantId, filter);
            List<SelectListItem> serverlist = new List<SelectListItem>();
            if (serverNameList != null && serverNameList.Count > 0)
            {
                serverlist = serverNameList.OrderBy(c => c)
                                  .Select(item => new SelectListItem { Text = item, Value = item }).ToList();
            }

            serverlist.Insert(0, new SelectListItem() { Text = "All", Value = "All", Selected = true });
            this.ViewBag.ServerListItem = serverlist;

        }

        /// <summary>
        /// Loads the database names.
        /// </summary>
        /// <param name="serverNames">The server names.</param>
        /// <param name="tenantId">The tenant id</param>
        /// <param name="filter">The filter value</param>
        /// <returns>
        /// Database List
        /// </returns>         
        private List<SelectListItem> LoadDatabaseNames(List<string> serverNames, string tenantId, string filter)
        {
            List<SelectListItem> databases = new List<SelectListItem>();

            // The service is only queried when specific servers are chosen; with none, or with
            // "All" among them, only the "All" item is returned.
            if (serverNames != null && serverNames.Count > 0 && !serverNames.Contains("All"))
            {
                List<string> databaseNames = DbAnalytics.GetDatabaseNames(tenantId,
                    serverNames, DbAnalytcisHelper.ParseEnum<DbAnalyticsFilter>(filter));

                // A null result from the service is treated as no databases.
                if (databaseNames != null)
                {
                    databases = databaseNames.OrderBy(c => c)
                                  .Select(item => new SelectListItem { Text = item, Value = item }).ToList();
                }
            }

            // "All" is put first and preselected here too, matching how SearchDatabaseAnalytics
            // handles a selected "All" in DbNames.
            databases.Insert(0, new SelectListItem() { Text = "All", Value = "All", Selected = true });
            return databases;
        }
    }
}
