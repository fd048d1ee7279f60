/*
 * Adds paging helpers to AjaxHelper for views. All the Pager overloads lead into the one that
 * takes an action name and a RouteValueDictionary. That method builds a CelloAjaxPager, sets its
 * page number, size and total, and renders it straight into the view's writer, so every Pager
 * overload returns an empty string. CelloPager instead returns a pager that has not been rendered
 * yet. It fills in default Ajax options and merges the current route values under any given
 * values, so the caller can chain setters and then call Render.
 */
using System.Web.Mvc;
using System.Web.Routing;
using NorbeVex.Library;
using System.Web.Mvc.Ajax;
using NorbeVex.Library.Helpers;

namespace NorbeVex.View
{
    /// <summary>
    /// Ajax paging extensions
    /// </summary>
    public static class AjaxPagingExtensions
    {
        public static string Pager(this AjaxHelper ajaxHelper, AjaxOptions ajaxOptions,
            int pageSize, int currentPage, int totalItemCount)
        {
            return Pager(ajaxHelper, ajaxOptions, pageSize, currentPage, totalItemCount, null, (RouteValueDictionary)null);
        }

        public static string Pager(this AjaxHelper ajaxHelper, AjaxOptions ajaxOptions,
            int pageSize, int currentPage, int totalItemCount, string actionName)
        {
            return Pager(ajaxHelper, ajaxOptions, pageSize, currentPage, totalItemCount, actionName, (RouteValueDictionary)null);
        }


        public static string Pager(this AjaxHelper ajaxHelper, AjaxOptions ajaxOptions,
            int pageSize, int currentPage, int totalItemCount, object values)
        {
            // An anonymous object's properties become route values on every page link, e.g. new {
            // id = 5 } adds id=5 to each link.
            return Pager(ajaxHelper, ajaxOptions, pageSize, currentPage, totalItemCount, null, new RouteValueDictionary(values));
        }

        public static string Pager(this AjaxHelper ajaxHelper, AjaxOptions ajaxOptions,
            int pageSize, int currentPage, int totalItemCount, string actionName, object values)
        {
            return Pager(ajaxHelper, ajaxOptions, pageSize, currentPage, totalItemCount, actionName, new RouteValueDictionary(values));
        }

        public static string Pager(this AjaxHelper ajaxHelper, AjaxOptions ajaxOptions,
            int pageSize, int currentPage, int totalItemCount, RouteValueDictionary valuesDictionary)
        {
            return Pager(ajaxHelper, ajaxOptions, pageSize, currentPage, totalItemCount, null, valuesDictionary);
        }

        public static string Pager(this AjaxHelper ajaxHelper, AjaxOptions ajaxOptions,
            int pageSize, int currentPage, int totalItemCount, string actionName, RouteValueDictionary valuesDictionary)
        {
            // A missing dictionary is replaced so the pager always has one to add keys to. A
            // dictionary passed in is used as is, so it gains the action key here and the paging
            // keys during rendering.
            if (valuesDictionary == null)
            {
                valuesDictionary = new RouteValueDictionary();
            }
            // An action value already in the dictionary takes priority over actionName, which also
            // keeps Add from meeting a duplicate key.
            if (!string.IsNullOrEmpty(actionName) && !valuesDictionary.ContainsKey("action"))
            {
                valuesDictionary.Add("action", actionName);
            }

            CelloAjaxPager pager = new CelloAjaxPager(ajaxHelper, ajaxOptions, valuesDictionary);

            // These setters override the page values the pager's constructor read from ViewData.
            pager.SetPageNumber(currentPage).SetPageSize(pageSize).SetTotalCount(totalItemCount);

            // Render writes the markup to the view's writer itself, so nothing is returned as
            // HTML.
            pager.Render();

            return string.Empty;
        }

        public static CelloAjaxPager CelloPager(this AjaxHelper ajaxHelper, AjaxOptions ajaxOptions = null, object valueObjects = null)
        {
            RouteValueDictionary rvd = null;
            // Without options, links update the element with id divResult and show the element
            // with id loading, animated over 500 ms.
            if (ajaxOptions == null)
            {
                ajaxOptions = new AjaxOptions()
                {
                    UpdateTargetId = "divResult",
                    LoadingElementDuration = 500,
                    LoadingElementId = "loading"
                };
            }
            // Given values take priority: a current route value is added only when the given
            // object lacks that key, e.g. new { id = 5 } over a route with id=9 keeps id=5.
            if (valueObjects != null)
            {
                rvd = new RouteValueDictionary(valueObjects);

                foreach (var item in ajaxHelper.ViewContext.RouteData.Values)
                {
                    if (!rvd.ContainsKey(item.Key))
                        rvd.Add(item.Key, item.Value);
                }
            }
            else
            {
                // With no values, the pager works on the request's RouteData.Values object itself,
                // so the paging keys it adds at render also appear in the current route data.
                rvd = ajaxHelper.ViewContext.RouteData.Values;
            }
            return new CelloAjaxPager(ajaxHelper, ajaxOptions, rvd);
        }
    }
}
