namespace NorbeVex.View
{
    using System;
    using System.Net;
    using System.Web.Mvc;
    using NorbeVex.Library;

    /// <summary>
    /// Lets an action run for the product admin's tenant, and for any other tenant only when
    /// AllowTenant is set. A refused request of an action with a page of its own (HasPage) throws
    /// UnauthorizedAccessException for the site's error page; otherwise it answers 403.
    /// </summary>
    public class TenantFilterAttribute : ActionFilterAttribute
    {
        public bool AllowTenant { get; set; }

        public bool HasPage { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (this.AllowTenant || ProductAdminConstants.IsProductAdminTenant)
            {
                return;
            }

            if (this.HasPage)
            {
                throw new UnauthorizedAccessException("Invalid Access");
            }

            filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Forbidden);
        }
    }
}
