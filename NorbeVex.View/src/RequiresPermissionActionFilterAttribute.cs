namespace NorbeVex.View
{
    using System;
    using System.Web.Mvc;
    using NorbeVex.Library;

    /// <summary>
    /// RequiresPermissionActionFilterAttribute class to check whether user has the required roles or not.
    /// </summary>
    /// <seealso cref="System.Web.Mvc.ActionFilterAttribute" />
    public class RequiresPermissionActionFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Gets or sets the authorization rule.
        /// </summary>
        /// <value>
        /// The authorization rule.
        /// </value>
        public string AuthorizationRule { get; set; }

        /// <summary>
        /// Called prior to the action filter is invoked.
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // An unset or empty rule allows every request. Otherwise the thread principal must
            // satisfy the rule, or the action is stopped before it runs.
            if (!string.IsNullOrEmpty(this.AuthorizationRule) && !AuthorizationManager.CheckRule(AuthorizationRule, System.Threading.Thread.CurrentPrincipal))
            {
                throw new AccessViolationException(string.Format("Invalid Access"));
            }
            
        }
    }
}
