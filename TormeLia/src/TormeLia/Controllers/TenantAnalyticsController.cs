/*
 * Serves the tenant analytics pages through three pairs of actions: a search-form action that
 * fills the visit-frequency dropdown, and a result action that pages through hot trials, trials
 * needing attention or customers needing attention from the product analytics service proxy. Every
 * search and result action first calls SetFrequence, which parses the HotTrialFrequency app
 * setting once into a static label-to-range map shared by all requests. Each result action binds
 * its search condition from form fields under its own prefix and fills in a default frequency
 * range when none is given; the two trial searches also default the start date. It then puts
 * paging, the condition and the dropdown into ViewData and labels each returned item by its used
 * percentage. Format, access and analytics errors in a result action are logged and shown as a
 * model error instead of failing the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NorbeVex.View;
using NorbeVex.Library;
using System.Configuration;
using NorbeVex.Model.ProductAnalytics;
using NorbeVex.ServiceContracts.ProductAnalytics;

namespace TormeLia.Controllers
{
    public class TenantAnalyticsController : CelloController
    {
        /// <summary>
        /// Exception-handling policy name passed to ExceptionService.HandleException by every catch
        /// block below.
        /// </summary>
        private const string DefaultPolicy = "GlobalExceptionLogger";
        /// <summary>
        /// Maps each label from the HotTrialFrequency setting to a one-entry dictionary of lower
        /// bound to upper bound; the sample setting gives ReallyHot {70:100}, Hot {60:70}, WarmUp
        /// {50:60}. Being static, it is filled by SetFrequence and then shared by every request and
        /// controller instance.
        /// </summary>
        private static Dictionary<string, Dictionary<int, int>> frequnctSetting = new Dictionary<string, Dictionary<int, int>>();
        //
        // GET: /TenantAnalytics/

        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Action helps loads the search criteria for Hot Trial
        /// </summary>
        public PartialViewResult HotTrialSearch()
        {
            // Must run before the list is built, or on a first request the dropdown holds only
            // -All-. A malformed number in the setting throws here, outside any catch.
            SetFrequence();
            // Preselects 70,100, which matches the ReallyHot entry of the sample setting.
            ViewData["ApplicationFreq"] = GetApplicationFrequenceList("70,100");
            return PartialView("HotTrialSearch");
        }
        /// <summary>
        /// Action helps to get the Hot Trial Application base on search the condition
        /// </summary>
        /// <param name="page">page number</param>
        /// <param name="pageSize">pagesize</param>
        public PartialViewResult HotTrial(ProductAnalyticsTrialSearchCondition searchCondition, int pageSize = 10, int page = 1)
        {
            HotTrialSearchResult searchResult = null;
            try
            {
                SetFrequence();
                // Overlays the bound condition with form values carrying the HotTrial prefix, such
                // as HotTrial.VisitFrequently.
                TryUpdateModel(searchCondition, "HotTrial");
                // Paging is set after binding, so the action parameters win over any posted paging
                // fields.
                searchCondition.PageNo = page;
                searchCondition.PageSize = pageSize;

                // With neither date given, the search starts two months back, e.g. on 15 May it
                // starts 15 March; if only the end date is given the start stays empty.
                searchCondition.TrialFromDate = (searchCondition.TrialFromDate.HasValue || searchCondition.TrialToDate.HasValue) ? searchCondition.TrialFromDate : DateTime.Today.AddMonths(-2).Date;

                // An empty frequency falls back to 70,100, the same range the search form
                // preselects.
                searchCondition.VisitFrequently = string.IsNullOrEmpty(searchCondition.VisitFrequently) ? "70,100" : searchCondition.VisitFrequently;

                ViewData["PageNumber"] = searchCondition.PageNo;
                ViewData["PageSize"] = searchCondition.PageSize;
                ViewData["SearchCondition"] = searchCondition;

                // Built from the effective range so the result's dropdown marks the range that was
                // actually searched.
                ViewData["ApplicationFreq"] = GetApplicationFrequenceList(searchCondition.VisitFrequently);
                searchResult = NorbeVex.ServiceProxies.ProductAnalytics.ProductAnalyticsProxy.GetHotTrials(searchCondition);

                // A null result leaves TotalCount and TrialList unset and the view gets a null
                // model.
                if (searchResult != null)
                {
                    ViewData["TotalCount"] = searchResult.TotalCount;
                    // SetFrequncyText labels the items in place, so TrialList and the returned
                    // model are the same list.
                    ViewData["TrialList"] = SetFrequncyText(searchResult.Items);
                }

            }
            catch (FormatException exp)
            {
                // Only these three exception types are logged and turned into an Error model
                // entry; the view then renders with whatever ViewData was set before the throw,
                // and any other exception propagates.
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            catch (UnauthorizedAccessException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            catch (ProductAnalyticsException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            return PartialView("HotTrialResult", searchResult != null ? searchResult.Items : null);
        }

        /// <summary>
        /// Action helps loads the search criteria for Trial application needing attentions
        /// </summary>
        public PartialViewResult TrialsNeedingAttentionSearch()
        {
            SetFrequence();
            // Preselects 0,40; when no configured range is written exactly so, as with the sample
            // setting, no item is marked selected.
            ViewData["ApplicationFreq"] = GetApplicationFrequenceList("0,40");

            return PartialView("TrialAttentionSearch");
        }
        /// <summary>
        /// Action helps to get the Trial application needing attentions base on search the condition
        /// </summary>
        /// <param name="page">page number</param>
        /// <param name="pageSize">pagesize</param>
        public PartialViewResult TrialNeedAttention(FormCollection formCollection, int pageSize = 10, int page = 1)
        {
            HotTrialSearchResult searchResult = null;

            try
            {
                SetFrequence();

                // The condition is created here and filled only from form fields prefixed
                // TrialNeedAtt.
                ProductAnalyticsTrialSearchCondition searchCondition = new ProductAnalyticsTrialSearchCondition();
                TryUpdateModel(searchCondition, "TrialNeedAtt");

                searchCondition.PageNo = page;
                searchCondition.PageSize = pageSize;

                // Same two-month default start as HotTrial when both dates are missing.
                searchCondition.TrialFromDate = (searchCondition.TrialFromDate.HasValue || searchCondition.TrialToDate.HasValue) ? searchCondition.TrialFromDate : DateTime.Today.AddMonths(-2);

                // Defaults to the 0,40 low-usage range, matching the search form's preselection.
                searchCondition.VisitFrequently = string.IsNullOrEmpty(searchCondition.VisitFrequently) ? "0,40" : searchCondition.VisitFrequently;

                ViewData["PageNumber"] = searchCondition.PageNo;
                ViewData["PageSize"] = searchCondition.PageSize;

                ViewData["SearchCondition"] = searchCondition;
                ViewData["ApplicationFreq"] = GetApplicationFrequenceList(searchCondition.VisitFrequently);

                searchResult = NorbeVex.ServiceProxies.ProductAnalytics.ProductAnalyticsProxy.GetTrialsNeedAttention(searchCondition);

                if (searchResult != null)
                {
                    ViewData["TotalCount"] = searchResult.TotalCount;
                    ViewData["TrialList"] = SetFrequncyText(searchResult.Items);
                }

            }
            catch (FormatException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            catch (UnauthorizedAccessException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            catch (ProductAnalyticsException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            return PartialView("TrialAttentionResult", searchResult != null ? searchResult.Items : null);
        }

        /// <summary>
        /// Action helps loads the search criteria For Customer application needing attentions
        /// </summary>
        public PartialViewResult CustomerNeedingAttentionSearch()
        {
            SetFrequence();
            // Same 0,40 preselection as the trials-needing-attention form.
            ViewData["ApplicationFreq"] = GetApplicationFrequenceList("0,40");
            return PartialView("CustomerNeedingAttentionSearch");
        }
        /// <summary>
        /// Action helps to get the Customer application needing attentions base on search the condition
        /// </summary>
        /// <param name="page">page number</param>
        /// <param name="pageSize">pagesize</param>
        public PartialViewResult CustomerNeedAttention(ProductAnalyticsTrialSearchCondition searchCondition, int pageSize = 10, int page = 1)
        {
            HotTrialSearchResult searchResult = null;
            try
            {
                SetFrequence();
                // Binds fields prefixed Customer; unlike the trial searches no start date is
                // defaulted, so the dates reach the service as submitted.
                TryUpdateModel(searchCondition, "Customer");
                searchCondition.PageNo = page;
                searchCondition.PageSize = pageSize;

                searchCondition.VisitFrequently = string.IsNullOrEmpty(searchCondition.VisitFrequently) ? "0,40" : searchCondition.VisitFrequently;

                ViewData["PageNumber"] = searchCondition.PageNo;
                ViewData["PageSize"] = searchCondition.PageSize;
                ViewData["SearchCondition"] = searchCondition;
                ViewData["ApplicationFreq"] = GetApplicationFrequenceList(searchCondition.VisitFrequently);

                searchResult = NorbeVex.ServiceProxies.ProductAnalytics.ProductAnalyticsProxy.GetCustomerNeedAttention(searchCondition);

                if (searchResult != null)
                {
                    ViewData["TotalCount"] = searchResult.TotalCount;
                    // Stored under CustomerList rather than TrialList.
                    ViewData["CustomerList"] = SetFrequncyText(searchResult.Items);
                }
            }
            catch (FormatException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            catch (UnauthorizedAccessException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            catch (ProductAnalyticsException exp)
            {
                ExceptionService.HandleException(exp, DefaultPolicy);
                ModelState.AddModelError("Error", exp.Message);
            }
            // Ajax and ordinary requests both get the CustomerNeedingAttentionResult partial with
            // the items, or a null model when the service returned nothing.
            return Request.IsAjaxRequest() ? PartialView("CustomerNeedingAttentionResult", searchResult != null ? searchResult.Items : null) : PartialView("CustomerNeedingAttentionResult", searchResult != null ? searchResult.Items : null);
        }

        // Get the application frequence list from config
        private List<SelectListItem> GetApplicationFrequenceList(string selectedValue)
        {
            // The list starts with -All- (value -1), followed by one item per configured range
            // whose value is low,high and whose text is its label.
            List<SelectListItem> items = new List<SelectListItem>();
            items.Add(new SelectListItem() { Value = "-1", Text = "-All-" });

            foreach (KeyValuePair<string, Dictionary<int, int>> entry in frequnctSetting)
            {
                foreach (KeyValuePair<int, int> frequnctEntry in entry.Value)
                {
                    // Selection is an exact string match after trimming the ends, so 70,100 marks
                    // ReallyHot but 70, 100 with an inner space marks nothing. A null
                    // selectedValue would throw here; every caller passes a non-empty value.
                    if (selectedValue.Trim() == string.Format("{0},{1}", frequnctEntry.Key, frequnctEntry.Value).Trim())
                        items.Add(new SelectListItem() { Value = string.Format("{0},{1}", frequnctEntry.Key, frequnctEntry.Value), Text = entry.Key, Selected = true });
                    else
                        items.Add(new SelectListItem() { Value = string.Format("{0},{1}", frequnctEntry.Key, frequnctEntry.Value), Text = entry.Key });
                }
            }

            return items;
        }

        //Used to setting frequnce text base on used percentage
        private List<ProductAnalyticsTrial> SetFrequncyText(List<ProductAnalyticsTrial> ProductAnalyticsList)
        {
            // Each item keeps the label of the last range it falls into in the map's enumeration
            // order; an item in no range keeps whatever visitFrequency it already had.
            foreach (ProductAnalyticsTrial productAnalyticsTrial in ProductAnalyticsList)
            {
                foreach (KeyValuePair<string, Dictionary<int, int>> entry in frequnctSetting)
                {
                    foreach (KeyValuePair<int, int> frequnctEntry in entry.Value)
                    {
                        // ex 50-60 or 60-75
                        if (frequnctEntry.Key == 0)
                        {
                            // A range starting at 0 includes both ends, so 0 and 40 both match
                            // 0,40.
                            if (productAnalyticsTrial.UsedPercentage >= frequnctEntry.Key && productAnalyticsTrial.UsedPercentage <= frequnctEntry.Value)
                            {
                                productAnalyticsTrial.visitFrequency = entry.Key;
                            }
                        }
                        else if (productAnalyticsTrial.UsedPercentage > frequnctEntry.Key && productAnalyticsTrial.UsedPercentage <= frequnctEntry.Value)
                        {
                            // Other ranges exclude their lower bound: under the sample setting 65
                            // and 70 both become Hot, and exactly 50 matches nothing.
                            productAnalyticsTrial.visitFrequency = entry.Key;
                        }
                        else if (frequnctEntry.Value == 100)
                        {
                            // Reached only when the value is outside (low, high], so for a range
                            // ending at 100 this catches values above 100: 105 gets ReallyHot
                            // under the sample setting.
                            if (productAnalyticsTrial.UsedPercentage > frequnctEntry.Key)
                            {
                                productAnalyticsTrial.visitFrequency = entry.Key;
                            }
                        }
                    }
                }
            }

            // The same list object that came in, now with labels set.
            return ProductAnalyticsList;
        }

        //sample setting in config file 
        //key="HotTrialFrequency" 
        //value="ReallyHot:70,100|Hot:60,70|WarmUp:50,60"/>
        private void SetFrequence()
        {
            // Parses at most once per process. If the setting is absent the map stays empty and
            // every call checks again.
            if (frequnctSetting.Count > 0)
                return;

            if (ConfigurationManager.AppSettings["HotTrialFrequency"] != null)
            {
                string hotTrialFrequency = ConfigurationManager.AppSettings["HotTrialFrequency"];
                foreach (string hf in hotTrialFrequency.Split('|'))
                {
                    string[] hfSetting = hf.Split(':');
                    // Pieces without a colon are skipped; anything after a second colon is
                    // ignored.
                    if (hfSetting.Length >= 2)
                    {
                        string keyText = hfSetting[0];
                        string values = hfSetting[1];
                        string[] valueOfDic = values.Split(',');
                        Dictionary<int, int> rangeOfValue = new Dictionary<int, int>();
                        // A label whose range lacks a comma is still added with an empty range, so
                        // it shows in neither the dropdown nor the labelling.
                        if (valueOfDic.Length >= 2)
                        {
                            // Only the first two comma parts are used, so 70,100,5 gives 70 to
                            // 100. Non-numeric bounds make Convert.ToInt32 throw FormatException;
                            // labels added before the bad piece remain, the map is non-empty, and
                            // later calls do not parse again.
                            rangeOfValue.Add(Convert.ToInt32(valueOfDic[0]), Convert.ToInt32(valueOfDic[1]));
                        }
                        // A repeated label makes Dictionary.Add throw ArgumentException, leaving
                        // the same partly filled map.
                        frequnctSetting.Add(keyText, rangeOfValue);
                    }
                }

            }
        }


    }
}
