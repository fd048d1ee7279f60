/*
 * Web API action filter that rejects requests with invalid model state and records tracking data
 * for each action. Before the action runs, invalid binding produces a 400 JSON response and the
 * action is skipped. After the action, its name, its controller, its exception and whether
 * DisableTrackUsage is present are stored in the HttpContext Items for later code to read.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using NorbeVex.View;
using NorbeVex.View.WebApi.ResponseModel;
using Newtonsoft.Json;
using System.Web;
using NorbeVex.Library;
using System.Linq;
using NorbeVex.Library.Helpers;
using System.Web.UI;
using System.Collections.Generic;

namespace NorbeVex.View.WebApi
{
    public class CelloActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var modelState = actionContext.ModelState;
            if (!modelState.IsValid)
            {
                var errors = new Dictionary<string, object>();
                foreach (string key in modelState.Keys)
                {
                    var state = modelState[key];
                    if (state.Errors.Any())
                    {
                        // Only the first error for each key is kept, and keys without errors are
                        // left out; a field with two messages reports just the first.
                        errors.Add(key, state.Errors.First().ErrorMessage);
                    }
                }
                var response = new AjaxResponse<string, Dictionary<string, object>>("Validation", errors);
                    // Setting Response inside OnActionExecuting short-circuits the pipeline, so
                    // the action method is never invoked.
                    actionContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(response)),
                    ReasonPhrase = "Input data validation error"
                };
            }
            else
            {
                base.OnActionExecuting(actionContext);
            }

        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            base.OnActionExecuted(actionExecutedContext);

            HttpActionContext actionContext = actionExecutedContext.ActionContext;

            string actionName = actionContext.ActionDescriptor.ActionName;
            string controllerName = actionContext.ActionDescriptor.ControllerDescriptor.ControllerName;
            var disableTrackUsages = actionContext.ActionDescriptor.GetCustomAttributes<DisableTrackUsage>();
            var requestContext = actionExecutedContext.Request.Properties["MS_HttpContext"] as HttpContextWrapper;

            // The tracking flag is true when the action carries at least one DisableTrackUsage
            // attribute. The exception entry is null when the action completed without one.
            requestContext.Items["CelloTrack_DisableTracking"] = disableTrackUsages != null && disableTrackUsages.Count > 0;
            requestContext.Items["CelloTrack_ActionName"] = actionName;
            requestContext.Items["CelloTrack_ControllerName"] = controllerName;
            requestContext.Items["CelloTrack_Exception"] = actionExecutedContext.Exception;
        }
    }
}
