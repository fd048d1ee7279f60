/*
 * Builds a ProductAnalytics record for each request that carries a routing RequestContext, and
 * hands it to IProductAnalyticsService after the rest of the pipeline has run. The RequestContext
 * is read from the OWIN environment, and requests without it pass through with nothing recorded.
 * User and tenant fields come from UserIdentity. Request, response, browser and error details come
 * from the wrapped HttpContext. Any exception while building or saving the record is written to
 * trace and swallowed, so it does not propagate to the caller.
 */
using NorbeVex.Library;
using NorbeVex.Model.ProductAnalytics;
using NorbeVex.Owin.Core.Analytics.Middlewares.Options;
using NorbeVex.ServiceContracts.ProductAnalytics;
using Microsoft.Owin;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web;
using System.Web.Routing;

namespace NorbeVex.Owin.Core.Analytics.Middlewares
{
    public class ProductAnalyticsMiddleware : OwinMiddleware
    {
        private readonly ProductAnalyticsOptions _options;

        public ProductAnalyticsMiddleware(OwinMiddleware next, ProductAnalyticsOptions options) : base(next)
        {
            _options = options;
        }
        /// <summary>
        /// Environment key that holds the routing RequestContext; if the key is absent, no record
        /// is made.
        /// </summary>
        private const string requestContextKey = "System.Web.Routing.RequestContext";
        private const string AJAXRequest = "AJAX";
        private const string WebRequest = "Web";
        private const string WebApiRequest = "WebApi";
        private const string RemoteAddress = "REMOTE_ADDR";
        public override async Task Invoke(IOwinContext context)
        {
            //calling next call in the pipeline
            await Next.Invoke(context);
            ProductAnalytics productanalytics = new ProductAnalytics();
            //if the given key is not available in the owin context then return, because it could be non MVC request or not available
            if (!context.Environment.ContainsKey(requestContextKey))
            {
                return;
            }

            try
            {

                RequestContext requestContext = context.Environment[requestContextKey] as RequestContext;
                HttpContextWrapper httpContextBase = requestContext.HttpContext as HttpContextWrapper;
                long responseLength = 0;
                if (requestContext != null)
                {
                    productanalytics.ActionName = string.Empty;
                    productanalytics.BrowserDetails = JsonConvert.SerializeObject(httpContextBase.Request.Browser);
                    productanalytics.ControllerName = string.Empty;
                    productanalytics.UserId = productanalytics.CreatedBy = UserIdentity.UserId;
                    productanalytics.UserName = UserIdentity.Name;
                    productanalytics.CreatedOn = DateTime.Now;
                    productanalytics.CurrentUrl = requestContext.HttpContext.Request.RawUrl;
                    // AllErrors is used first, then the single Error; when neither is set, an
                    // empty object is serialized, giving "{}".
                    productanalytics.ExceptionDetails = JsonConvert.SerializeObject(requestContext.HttpContext.AllErrors ?? (requestContext.HttpContext.Error ?? new object()));
                    productanalytics.IPAddress = httpContextBase.Request.UserHostAddress;
                    productanalytics.MachineName = httpContextBase.Server.MachineName;
                    productanalytics.RequestMethod = httpContextBase.Request.HttpMethod;
                    // For example, a request sending X-Requested-With: XMLHttpRequest is recorded
                    // as AJAX; any other value, or no header, gives Web.
                    productanalytics.RequestMode = httpContextBase.Request.Headers["X-Requested-With"] != null && httpContextBase.Request.Headers["X-Requested-With"] == "XMLHttpRequest" ? AJAXRequest : WebRequest;
                    productanalytics.ResponseDescription = httpContextBase.Response.StatusDescription;
                    productanalytics.ResponseLength = responseLength;
                    productanalytics.ResponseStatusCode = httpContextBase.Response.StatusCode;
                    // Session can be null, in which case SessionId stays null.
                    productanalytics.SessionId = httpContextBase.Session?.SessionID;
                    productanalytics.Status = true;
                    productanalytics.TenantId = UserIdentity.TenantID;
                    productanalytics.TenantName = string.Empty;
                    productanalytics.TimeStamp = httpContextBase.Timestamp;

                    await ServiceLocator.Resolve<IProductAnalyticsService>().AddProductAnalyticsAsync(productanalytics);
                }
            }
            catch (Exception ex)
            {
                // The exception is only traced and not rethrown, so a missing service or a failed
                // save leaves the response as it is.
                Trace.WriteLine(ex);
            }
        }

    }
}
