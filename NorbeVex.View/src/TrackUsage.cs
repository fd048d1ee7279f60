namespace NorbeVex.View
{
    using System;
    using System.Diagnostics;
    using System.Web;
    using System.Web.Mvc;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.Tracking;
    using NorbeVex.Library;
    using NorbeVex.Library.Helpers;
    using System.Web.Routing;
    using NorbeVex.Model;

    /// <summary>
    /// A custom Action filter provided to trace the function stack.
    /// </summary>
    [Obsolete("Move the tracking logic to Http module.")]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class TrackUsage : ActionFilterAttribute
    {
        /// <summary>
        /// Gets or sets the trace level.
        /// </summary>
        /// <value>The trace level.</value>
        public TraceLevels TraceLevel { get; set; }

        /// <summary>
        /// Called before the action method is invoked.
        /// </summary>
        /// <param name="ctx">The action executing context.</param>
        public override void OnActionExecuting(ActionExecutingContext ctx)
        {
        }


        /// <summary>
        /// Called after the action method is invoked.
        /// </summary>
        /// <param name="filterContext">The action executed context.</param>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
        }


    }
}
