/*
 * Enforces page-level URL permissions after authentication. It skips anonymous requests, URLs
 * rejected by HttpModuleHelper.ValidateUrl, paths under /api and the access-denied page itself.
 * When tenant codes appear in URL segments, it strips the routed tenant code from the front of the
 * raw URL. It then asks UISecurityManager whether the remaining URL is allowed, and redirects to
 * the access-denied page if it is not.
 */
using System;
using System.Threading;
using System.Web;
using NorbeVex.Library;
using System.Configuration;
using System.Web.Routing;
using System.IO;
using System.Web.Compilation;

namespace NorbeVex.View
{
    public sealed class UrlSecurityHttpModule : IHttpModule
    {
        private static string AccessDeniedUrl = ConfigurationManager.AppSettings["AccessDeniedUrl"] ?? "/Error/AccessDenied";
        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.PostAuthenticateRequest += context_PostAuthenticateRequest;
        }

        private void context_PostAuthenticateRequest(object sender,
            EventArgs e)
        {
            if (Thread.CurrentPrincipal.Identity == null || !Thread.CurrentPrincipal.Identity.IsAuthenticated)
                return;

            if (!HttpModuleHelper.ValidateUrl())
                return;

            if (HttpContext.Current.Request.Path.StartsWith("/api", StringComparison.OrdinalIgnoreCase))
                return;

            string baseUrl = HttpContext.Current.Request.RawUrl;

            // The suffix match exempts the redirect target from checking, which stops denied users
            // from looping through redirects.
            if (HttpContext.Current.Request.Path.TrimEnd('/').EndsWith(AccessDeniedUrl.TrimEnd('/'), System.StringComparison.OrdinalIgnoreCase))
                return;

            if (Thread.CurrentPrincipal.Identity == null || !Thread.CurrentPrincipal.Identity.IsAuthenticated)
                return;

            if (NorbeVex.Library.Helpers.ConfigHelper.TenantCodeInUrlSegment)
            {
                var tenantCode = string.Empty;
                // Builds a throwaway HttpContext from the current scheme, host, port and raw URL
                // so that routing can resolve route values. It is null when no route matches.
                var segments = RouteTable.Routes.GetRouteData(new HttpContextWrapper(new HttpContext(new HttpRequest(null, new UriBuilder(HttpContext.Current.Request.Url.Scheme, HttpContext.Current.Request.Url.Host, HttpContext.Current.Request.Url.Port, baseUrl).ToString(), string.Empty), new HttpResponse(new StringWriter()))))?.Values;
                if (segments != null && segments.ContainsKey("tenantcode"))
                    tenantCode = segments["tenantcode"].ToString();
                if (!string.IsNullOrEmpty(tenantCode))
                    if (baseUrl.StartsWith("/" + tenantCode))
                        baseUrl = baseUrl.Remove(0, tenantCode.Length + 1);
            }

            if (!UISecurityManager.CheckPermission(baseUrl))
                HttpContext.Current.Response.Redirect(AccessDeniedUrl, endResponse: true);
        }
    }
}
