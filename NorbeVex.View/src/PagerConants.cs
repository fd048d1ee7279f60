/*
 * Holds the strings and defaults that CelloAjaxPager shares: Font Awesome icon markup for the
 * first, previous, next and last links, the ViewData keys it reads page and sort values from, the
 * default length and info templates, and the page size choices.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Routing;
using NorbeVex.Library.Helpers;

namespace NorbeVex.View
{
    public class PagerConants
    {
        #region Constants
        public const string sFirst = "<i class='fa fa-step-backward'></i>";
        public const string sPrevious = "<i class='fa fa-chevron-left'></i>";
        public const string sNext = "<i class='fa fa-chevron-right'></i>";
        public const string sLast = "<i class='fa fa-step-forward'></i>";
        public const string PageSize = "PageSize";
        public const string PageNumber = "PageNumber";
        public const string TotalCount = "TotalCount";
        public const string SortString = "SortString";
        public const string SortDirection = "SortDirection";
        public const string sLegnthMenu = "Show {0} entries";
        public const string sInfoString = "Showing {0} to {1} of <b>{2}</b> entries";
        /// <summary>
        /// This is a static, writable array, and every pager using the default holds this same
        /// instance.
        /// </summary>
        public static int[] PageSizeArray = new int[] { 10, 20, 50, 100 };

        #endregion

    }

}
