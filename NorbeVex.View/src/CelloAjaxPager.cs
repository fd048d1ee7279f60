/*
 * Renders a paging bar for an Ajax-updated grid: a page size dropdown, a "Showing x to y of z"
 * line, hidden fields holding the paging state, and first, previous, numbered, next and last
 * links. The constructor reads page size, number, total and sort values from ViewData, and the
 * action and controller from the controller's value provider. The fluent Set methods can then
 * override any of these. Render comes last: it fills missing route keys and templates, then writes
 * HTML straight to the view's writer, with every page link an Ajax ActionLink carrying the shared
 * route values plus its own page number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Mvc.Html;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;


namespace NorbeVex.View
{
    /// <summary>
    /// User control for rendering ajax pager
    /// </summary>
    public class CelloAjaxPager
    {
        /// <summary>
        /// Html helper for rendering.
        /// </summary>

        private HtmlHelper htmlHelper;

        /// <summary>
        /// Ajax helper for rendering.
        /// </summary>
        private AjaxHelper ajaxHelper;

        /// <summary>
        /// View context for rendering.
        /// </summary>
        private ViewContext viewContext;

        /// <summary>
        /// Buttons with page information.
        /// </summary>
        private readonly System.Web.Routing.RouteValueDictionary linkWithoutPageValuesDictionary;

        /// <summary>
        /// Ajax option for ajax function calls.
        /// </summary>
        private readonly AjaxOptions ajaxOptions;

        /// <summary>
        /// TextWriter for writing output.
        /// </summary>
        private TextWriter outputWriter;

        /// <summary>
        /// Page size for pager.
        /// </summary>
        private int _pageSize = 10;

        /// <summary>
        /// Page number for pager.
        /// </summary>
        private int _pageNo = 1;

        /// <summary>
        /// Total number of rows in the pager.
        /// </summary>
        private int _totalCount = 1;

        /// <summary>
        /// Page size array for dropdown menu.
        /// </summary>
        private int[] _pageSizeArray = PagerConants.PageSizeArray;

        /// <summary>
        /// Length menu compitable with DataTable pager string.
        /// </summary>
        private string _sLengthMenu = "Show {0} entries";

        /// <summary>
        /// Info string compitable with DataTable pager string.
        /// </summary>
        private string _sInfoString = "Showing {0} to {1} of <b>{2}</b> entries";

        /// <summary>
        /// Sort string for sorting the pager.
        /// </summary>
        private string _sortString = string.Empty;

        /// <summary>
        /// Sort direction for sorting the pager.
        /// </summary>
        private string _sortDirection = string.Empty;

        /// <summary>
        /// Action name of the pager.
        /// </summary>
        private string _actionName = string.Empty;

        /// <summary>
        /// Controller name of the pager.
        /// </summary>
        private string _controllerName = string.Empty;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AjaxPager class.
        /// </summary>
        public CelloAjaxPager(AjaxHelper helper, AjaxOptions options, System.Web.Routing.RouteValueDictionary valueDictionary)
        {
            ajaxHelper = helper;
            viewContext = ajaxHelper.ViewContext;
            ajaxOptions = options;
            // A null dictionary becomes an empty one; a given dictionary is kept by reference, so
            // keys added in InitRouteValues show up in the caller's object.
            linkWithoutPageValuesDictionary = valueDictionary ?? new System.Web.Routing.RouteValueDictionary();
            // Output goes to the view's current writer, so the markup appears where the helper is
            // called in the view.
            outputWriter = viewContext.Writer;
            // A separate HtmlHelper over the same view context renders the dropdown and hidden
            // inputs.
            htmlHelper = new HtmlHelper(viewContext, ajaxHelper.ViewDataContainer);
            // Runs after viewContext is set, because it reads the controller's value provider
            // through it.
            SetPageOptionsFromViewData(viewContext.ViewData);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Sets the page-options from model.
        /// </summary>
        private void SetPageOptionsFromViewData(ViewDataDictionary viewData)
        {
            // Each key is read only when present and not null, and its ToString is parsed, so an
            // int or a numeric string both work. A value that fails to parse sets the field to 0
            // rather than keeping the default, since int.TryParse writes 0 on failure.
            if (viewData.ContainsKey(PagerConants.PageSize) && viewData[PagerConants.PageSize] != null)
            {
                int.TryParse(viewData[PagerConants.PageSize].ToString(), out _pageSize);
            }
            if (viewData.ContainsKey(PagerConants.PageNumber) && viewData[PagerConants.PageNumber] != null)
            {
                int.TryParse(viewData[PagerConants.PageNumber].ToString(), out _pageNo);
            }
            if (viewData.ContainsKey(PagerConants.TotalCount) && viewData[PagerConants.TotalCount] != null)
            {
                int.TryParse(viewData[PagerConants.TotalCount].ToString(), out _totalCount);
            }
            // Sort values are copied as strings with no check of their content.
            if (viewData.ContainsKey(PagerConants.SortDirection) && viewData[PagerConants.SortDirection] != null)
                _sortDirection = viewData[PagerConants.SortDirection].ToString();

            if (viewData.ContainsKey(PagerConants.SortString) && viewData[PagerConants.SortString] != null)
                _sortString = viewData[PagerConants.SortString].ToString();
            // Action and controller come from the current request's value provider; both keys must
            // be found, as GetValue's result is dereferenced directly.
            _actionName = viewContext.Controller.ValueProvider.GetValue("action").RawValue.ToString();

            _controllerName = viewContext.Controller.ValueProvider.GetValue("controller").RawValue.ToString();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets the pager values.
        /// </summary>
        public CelloAjaxPager SetPagerValues(int pageNumber, int pageSize, int totalCount)
        {
            // Argument order here is number, size, total, unlike the Pager extension's size,
            // current page, total.
            _pageSize = pageSize;
            _pageNo = pageNumber;
            _totalCount = totalCount;
            return this;
        }

        /// <summary>
        /// Sets the page size array.
        /// </summary>
        public CelloAjaxPager SetPageSizeArray(int[] sizes)
        {
            // The array becomes the dropdown's options. The default is the shared
            // PagerConants.PageSizeArray instance itself, so writing into that array changes every
            // pager that keeps the default.
            _pageSizeArray = sizes;
            return this;
        }

        /// <summary>
        /// Sets the page size of the pager.
        /// </summary>
        public CelloAjaxPager SetPageSize(int pageSize)
        {
            _pageSize = pageSize;
            return this;
        }

        /// <summary>
        /// Sets the page number of the pager.
        /// </summary>
        public CelloAjaxPager SetPageNumber(int pageNumber)
        {
            _pageNo = pageNumber;
            return this;
        }

        /// <summary>
        /// Sets the total items count of the pager.
        /// </summary>
        public CelloAjaxPager SetTotalCount(int totalCount)
        {
            _totalCount = totalCount;
            return this;
        }

        /// <summary>
        /// Sets the string template for rendering.
        /// </summary>
        public CelloAjaxPager SetMenuStrings(string sLengthMenu, string sInfoString)
        {
            // Both are composite format strings: the length menu gets the dropdown HTML as {0},
            // and the info string gets the first item as {0}, the last item as {1} and the total
            // as {2}. Null or empty templates are replaced with the PagerConants defaults at
            // render.
            _sLengthMenu = sLengthMenu;
            _sInfoString = sInfoString;
            return this;
        }

        /// <summary>
        /// Sets the sort string and sort direction of the pager.
        /// </summary>
        public CelloAjaxPager SetSortValues(string sortString, string sortDirection)
        {
            // These go into the hidden fields and also into each link's sortString and
            // sortDirection, unless the route values already hold those keys.
            _sortString = sortString;
            _sortDirection = sortDirection;
            return this;
        }
        /// <summary>
        /// Overrides the names read in the constructor, so links target this action and controller.
        /// Empty strings let InitRouteValues fall back to the action and controller keys in the
        /// route values.
        /// </summary>
        public CelloAjaxPager SetActionAndControllerName(string actionName, string controllerName)
        {
            _actionName = actionName;
            _controllerName = controllerName;
            return this;
        }

        /// <summary>
        /// Renders the pager.
        /// </summary>
        public void Render()
        {
            // Must run first, because the links and hidden fields below read the route keys and
            // defaults it fills.
            InitRouteValues();

            outputWriter.WriteLine("<div class=\"grid-pagination k-pager-wrap k-grid-pager\">");
            outputWriter.WriteLine("<div class=\"grid-pagination-control\">");
            RenderPageSizeMenu();
            outputWriter.WriteLine("<div class=\"pagination\">");
            // The hidden inputs are written inside the pagination div, ahead of the link list.
            RenderHiddenFields();
            // The tenant's Theme setting picks the icon theme when it is present and not empty;
            // otherwise the configured default theme is used.
            if (UserIdentity.TenantSettings != null && UserIdentity.TenantSettings.ContainsKey("Theme") && !string.IsNullOrEmpty(UserIdentity.TenantSettings["Theme"]))
            {
                RenderPagerHtml(UserIdentity.TenantSettings["Theme"]);
            }
            else
            {
                RenderPagerHtml(ConfigHelper.DefaultTheme);
            }

            outputWriter.WriteLine("</div>");
            outputWriter.WriteLine("</div></div>");

        }

        #endregion

        #region Private methods


        private void InitRouteValues()
        {
            // Names are taken from the route values only when empty, so names from the constructor
            // or SetActionAndControllerName take priority.
            if (string.IsNullOrEmpty(_actionName) && linkWithoutPageValuesDictionary.ContainsKey("action"))
            {
                _actionName = linkWithoutPageValuesDictionary["action"].ToString();
            }
            if (string.IsNullOrEmpty(_controllerName) && linkWithoutPageValuesDictionary.ContainsKey("controller"))
            {
                _controllerName = linkWithoutPageValuesDictionary["controller"].ToString();
            }
            // Covers null or empty templates passed to SetMenuStrings.
            if (string.IsNullOrEmpty(_sLengthMenu))
            {
                _sLengthMenu = PagerConants.sLegnthMenu;
            }
            if (string.IsNullOrEmpty(_sInfoString))
            {
                _sInfoString = PagerConants.sInfoString;
            }
            // Each paging key is added only if missing, so the caller's route values take
            // priority: a dictionary already holding pageSize=50 keeps 50 even when _pageSize is
            // 20. No page key is added here, because each link adds its own.
            if (!linkWithoutPageValuesDictionary.ContainsKey("pageSize"))
            {
                linkWithoutPageValuesDictionary.Add("pageSize", _pageSize);
            }
            if (!linkWithoutPageValuesDictionary.ContainsKey("sortString"))
            {
                linkWithoutPageValuesDictionary.Add("sortString", _sortString);
            }
            if (!linkWithoutPageValuesDictionary.ContainsKey("sortDirection"))
            {
                linkWithoutPageValuesDictionary.Add("sortDirection", _sortDirection);
            }
        }

        /// <summary>
        /// Renders the size and info menu part.
        /// </summary>
        private void RenderPageSizeMenu()
        {
            outputWriter.WriteLine("<div class=\"paginate_length\">");
            // Each number serves as both value and text, and the one equal to _pageSize is marked
            // selected; a size not in the array matches no option.
            SelectList list = new SelectList(_pageSizeArray, _pageSize);
            // The dropdown HTML replaces {0} in the length template, giving "Show [dropdown]
            // entries".
            outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, _sLengthMenu, htmlHelper.DropDownList("pageSize", list).ToHtmlString()));
            outputWriter.WriteLine("</div>");

            outputWriter.WriteLine("<div class=\"paginate_info\">");
            // The first item is pageNo*pageSize+1-pageSize and the last is pageNo*pageSize capped
            // at the total. For example, page 3 with size 10 and a total of 25 gives "Showing 21
            // to 25 of 25 entries". A total of 0 on page 1 gives "Showing 1 to 0 of 0".
            outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture,
                _sInfoString,
                (_pageNo * _pageSize) + 1 - _pageSize,
                (_pageNo * _pageSize) < _totalCount ? (_pageNo * _pageSize) : _totalCount,
                _totalCount));
            outputWriter.WriteLine("</div>");
        }

        /// <summary>
        /// Renders the pager hidden fields.
        /// </summary>
        private void RenderHiddenFields()
        {
            // The inputs are named pager_pageSize, pager_pageNumber, pager_sortString and
            // pager_sortDirection, and hold the values this render used.
            outputWriter.WriteLine(htmlHelper.Hidden("pager_pageSize", _pageSize));
            outputWriter.WriteLine(htmlHelper.Hidden("pager_pageNumber", _pageNo));
            outputWriter.WriteLine(htmlHelper.Hidden("pager_sortString", _sortString));
            outputWriter.WriteLine(htmlHelper.Hidden("pager_sortDirection", _sortDirection));
        }

        /// <summary>
        /// Renders the pager
        /// </summary>
        private void RenderPagerHtml(string themeName)
        {
            // The page count rounds up, e.g. 25 items at 10 per page gives 3 pages.
            int sCount = (int)Math.Ceiling((double)this._totalCount / _pageSize);
            int windowSize = 10;

            outputWriter.WriteLine("<ul class=\"pagination pagination-sm\">");
            // On page 1 or lower, first and previous render as disabled links to #; otherwise they
            // link to page 1 and to page pageNo-1.
            if (_pageNo > 1)
            {
                // Any occurrence of the default theme name in the icon markup is swapped for the
                // active theme before the markup is used as link text.
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"first enabled\">{0}</li>",
                    GeneratePageLink(PagerConants.sFirst.Replace(ConfigHelper.DefaultTheme, themeName), 1, "Goto First Page!")));
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"previous enabled\">{0}</li>",
                    GeneratePageLink(PagerConants.sPrevious.Replace(ConfigHelper.DefaultTheme, themeName), _pageNo - 1, "Goto page '{0}'"), "Goto Previous Page!"));
            }
            else
            {
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"first disabled\"><a href=\"#\">{0}</a></li>",
                   PagerConants.sFirst.Replace(ConfigHelper.DefaultTheme, themeName)));
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"previous disabled\"><a href=\"#\">{0}</a></li>",
                   PagerConants.sPrevious.Replace(ConfigHelper.DefaultTheme, themeName)));
            }
            // With at most ten pages every page is listed; the window logic below runs only when
            // there are more.
            int start = 1;
            int end = sCount;
            if (sCount > windowSize)
            {
                // windowRadius is ceil(10/2)-1 = 4, so the window is the current page plus or
                // minus 4. Near the start (windowStart below 4) it becomes pages 1 to 10; near the
                // end (windowEnd past sCount-4) it becomes sCount-10 to sCount. With 20 pages,
                // page 10 gives 6 to 14, page 3 gives 1 to 10 and page 18 gives 10 to 20.
                int windowRadius = (int)Math.Ceiling((double)windowSize / 2) - 1;
                int windowStart = this._pageNo - windowRadius;
                int windowEnd = this._pageNo + windowRadius;
                if (windowStart < 4)
                {
                    windowEnd = windowSize;
                    windowStart = 1;
                }
                else if (windowEnd > sCount - 4)
                {
                    windowEnd = sCount;
                    windowStart = sCount - windowSize;
                }

                // A window that stops within 3 pages of either end is carried to that end, as no
                // first pages or last pages with an ellipsis stand for the pages in between.
                start = windowStart > 3 ? windowStart : 1;
                end = windowEnd < sCount - 3 ? windowEnd : sCount;
            }

            // When the window starts past page 3, links to pages 1 and 2 and an ellipsis come
            // first; with 20 pages on page 10 this shows 1, 2, …, then 6 to 14.
            if (start > 3)
            {
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"enabled\">{0}</li>",
                    GeneratePageLink("1", 1, "Goto page '{0}'")));
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"enabled\">{0}</li>",
                    GeneratePageLink("2", 2, "Goto page '{0}'")));
                outputWriter.WriteLine("<li class=\"disabled\"><a href=\"#\">...</a></li>");
            }

            for (int pageIdx = start; pageIdx <= end; pageIdx++)
            {
                // The current page is a plain marker classed active; every other page in the range
                // is an Ajax link.
                if (pageIdx == this._pageNo)
                    outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"current active\"><a title=\"Current page\" href=\"#\">{0}</a></li>", pageIdx));
                else
                    outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"enabled\">{0}</li>",
                        GeneratePageLink(pageIdx.ToString(), pageIdx, "Goto page '{0}'")));
            }

            // This mirrors the lead-in: an ellipsis and the last two pages follow when the range
            // ends more than three pages before the last. A range ending at 14 of 20 pages gives
            // …, 19, 20.
            if (end < sCount - 3)
            {
                outputWriter.WriteLine("<li class=\"disabled\"><a href=\"#\">...</a></li>");
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"enabled\">{0}</li>",
                    GeneratePageLink((sCount - 1).ToString(), sCount - 1, "Goto page '{0}'")));
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"enabled\">{0}</li>",
                    GeneratePageLink((sCount).ToString(), sCount, "Goto page '{0}'")));
            }
            // On the last page or beyond, next and last are disabled. With a total of 0, sCount is
            // 0, so page 1 disables them too, and the loop above writes no numbers.
            if (this._pageNo < sCount)
            {
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"next enabled\">{0}</li>",
                    GeneratePageLink(PagerConants.sNext.Replace(ConfigHelper.DefaultTheme, themeName), _pageNo + 1, "Goto Next Page!")));
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"last enabled\">{0}</li>",
                    GeneratePageLink(PagerConants.sLast.Replace(ConfigHelper.DefaultTheme, themeName), sCount, "Goto Last Page!")));
            }
            else
            {
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"next disabled\"><a href=\"#\">{0}</a></li>",
                    PagerConants.sNext.Replace(ConfigHelper.DefaultTheme, themeName)));
                outputWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "<li class=\"last disabled\"><a href=\"#\">{0}</a></li>",
                    PagerConants.sLast.Replace(ConfigHelper.DefaultTheme, themeName)));
            }
            outputWriter.WriteLine("</ul>");
        }

        /// <summary>
        /// Generates the link for the pager.
        /// </summary>
        /// <param name="linkText">Text shown in the link.</param>
        /// <param name="pageNumber">Page number of the link.</param>
        /// <param name="title">Hint that needs to be shown for the link.</param>
        /// <returns>Returns the generated html.</returns>
        private string GeneratePageLink(string linkText, int pageNumber, string title = "Goto page '{0}'")
        {
            // Each link copies the shared route values and adds its own page, so links do not
            // affect one another. The shared values must not already hold a page key, because Add
            // throws on a duplicate key.
            System.Web.Routing.RouteValueDictionary dictionary = new System.Web.Routing.RouteValueDictionary(this.linkWithoutPageValuesDictionary) { { "page", pageNumber } };
            Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
            // The title is a format string given the page number, so "Goto page '{0}'" for page 4
            // becomes Goto page '4'. Titles without {0} pass through unchanged.
            htmlAttributes.Add("title", string.Format(CultureInfo.InvariantCulture, title, pageNumber));
            // ActionLink HTML-encodes its link text, so a placeholder is rendered first and then
            // replaced, which lets icon markup through as raw HTML.
            return ajaxHelper.ActionLink("[replaceThis]", _actionName, _controllerName, dictionary, this.ajaxOptions, htmlAttributes).ToHtmlString().Replace("[replaceThis]", linkText);
        }

        #endregion
    }

}
