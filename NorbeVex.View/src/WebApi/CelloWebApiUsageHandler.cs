/*
 * Wraps Web API calls so that, after the response is produced, tracking data is recorded for
 * authenticated requests that HttpModuleHelper marks for tracking. This data includes the response
 * size, status code and reason phrase.
 */
using System;
using System.Web;
using System.Threading.Tasks;
using NorbeVex.Library;
using System.Net.Http;
using System.IO;
using System.Threading;

namespace NorbeVex.View.WebApi
{
    /// <summary>
    /// Delegating Handler to track API requests
    /// </summary>
    public class CelloWebApiUsageHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var ctx = request.Properties["MS_HttpContext"] as HttpContextWrapper;
            var trackRequest = HttpModuleHelper.TrackRequest(ctx);
            var httpCtx = HttpContext.Current;
            return base.SendAsync(request, cancellationToken).ContinueWith(task =>
            {
                // The continuation may run on a thread without the request's HttpContext, so the
                // captured context is restored before UserIdentity and HttpModuleHelper read it.
                HttpContext.Current = httpCtx;
                if (trackRequest && UserIdentity.TenantSettings?.ContainsKey("EnableProductAnalytics") == true)
                {
                    trackRequest = !Convert.ToBoolean(UserIdentity.TenantSettings?["EnableProductAnalytics"] ?? "False");
                }
                if (trackRequest && System.Threading.Thread.CurrentPrincipal?.Identity?.IsAuthenticated == true)
                {
                    long responseSize = 0;
                    // The size is measured by copying the whole body into memory, blocking until
                    // the copy completes; responses without content count as zero bytes.
                    if (task.Result.Content != null)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            task.Result.Content.CopyToAsync(ms).Wait();
                            responseSize = ms.Length;
                        }
                    }
                    
                    HttpModuleHelper.AddTackdataToDatabase(responseSize, ctx, (int)task.Result.StatusCode, task.Result.ReasonPhrase);
                }
                return task.Result;
            }
            );
        }
    }
}
