/*
 * Base MVC controller that requires authorization, keeps TempData in the cache through
 * CacheTempDataProvider, and records tracking data for each request in HttpContext.Items.
 * OnActionExecuting stores the controller name, the action name and whether the action carries
 * DisableTrackUsage. OnException adds the exception to the same items and reads those names back
 * to build the error view's HandleErrorInfo.
 */
using System.Web;
using System.Web.Caching;
using System;
using System.Linq;
using System.Reflection;
using NorbeVex.Library;
using System.Web.Mvc;
using System.Web.SessionState;
using System.Web.Routing;
using NorbeVex.View;
using NorbeVex.Library.Helpers;

namespace NorbeVex.View
{
    /// <summary>
    /// Represents the NorbeVex base Controller
    /// </summary>
    [Authorize]
    public abstract class CelloController : Controller
    {
        private const string policyName = "GlobalExceptionLogger";

        /// <summary>
        /// Replaces MVC's default session-based TempData with the cache and cookie scheme of
        /// CacheTempDataProvider.
        /// </summary>
        protected override ITempDataProvider CreateTempDataProvider()
        {
            return new CacheTempDataProvider();
        }

        protected override void OnAuthorization(AuthorizationContext filterContext)
        {
            base.OnAuthorization(filterContext);
        }

        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Ajax calls without an authenticated user get status 401 and skip the base handler;
            // only the status code is set here, no result.
            if (Request.IsAjaxRequest() && (!Request.IsAuthenticated || User == null))
            {
                filterContext.RequestContext.HttpContext.Response.StatusCode = 401;
            }
            else
            {
                base.OnActionExecuting(filterContext);
            }

            // Only the first action run in a request records the names, so later actions that
            // share the request's Items do not overwrite them.
            if (!filterContext.HttpContext.Items.Contains("CelloTrack_ControllerName"))
            {
                string actionName = filterContext.ActionDescriptor.ActionName;
                string controllerName = filterContext.ActionDescriptor.ControllerDescriptor.ControllerName;

                // Any DisableTrackUsage on the action, including inherited ones, marks tracking as
                // disabled.
                var disabletrackingArray = filterContext.ActionDescriptor.GetCustomAttributes(typeof(DisableTrackUsage), true);

                filterContext.HttpContext.Items["CelloTrack_ControllerName"] = controllerName;
                filterContext.HttpContext.Items["CelloTrack_ActionName"] = actionName;
                filterContext.HttpContext.Items["CelloTrack_DisableTracking"] = disabletrackingArray != null && disabletrackingArray.Length > 0;

            }

        }

        protected override void OnException(ExceptionContext exceptionContext)
        {
            // The exception is logged through the GlobalExceptionLogger policy before anything
            // else, including an UnauthorizedAccessException.
            ExceptionService.HandleException(exceptionContext.Exception, policyName);

            base.OnException(exceptionContext);

            exceptionContext.HttpContext.Items["CelloTrack_Exception"] = exceptionContext.Exception;

            // These are null when the exception came before OnActionExecuting stored the names.
            string action = exceptionContext.HttpContext.Items["CelloTrack_ActionName"] as string;
            string controller = exceptionContext.HttpContext.Items["CelloTrack_ControllerName"] as string;

            // An UnauthorizedAccessException is left unhandled and keeps propagating. Any other
            // exception is marked handled and replaced by an error view: the partial one for Ajax
            // requests and the full one otherwise.
            if (!(exceptionContext.Exception is UnauthorizedAccessException))
            {
                HandleErrorInfo ehi = new HandleErrorInfo(exceptionContext.Exception, controller, action);
                if (Request.IsAjaxRequest())
                {
                    exceptionContext.Result = View(ConfigHelper.ErrorPartialViewPagePath, ehi);
                }
                else
                {
                    exceptionContext.Result = View(ConfigHelper.ErrorViewPagePath, ehi);
                }
                exceptionContext.ExceptionHandled = true;
            }
        }
    }
}
