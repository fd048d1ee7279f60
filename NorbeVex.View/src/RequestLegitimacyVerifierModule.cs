namespace NorbeVex.View
{
    using System;
    using System.Text.RegularExpressions;
    using System.Web;
    using NorbeVex.Library.Helpers;

    /// <summary>
    /// Http Module to verify whether an incoming request is from a legitimate source or not. Protects against malicious scripts submitting data.
    /// </summary>
    public class RequestLegitimacyVerifierModule : IHttpModule
    {
        /// <summary>
        /// HTTP request type for HTTP POST.
        /// </summary>
        private const string PostRequestType = "POST";

        #region IHttpModule Members

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Initializes the module and subscribes to the begin request event.
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.BeginRequest += OnBeginRequest;
        }

        /// <summary>
        /// Handles the begin request event.
        /// </summary>
        public void OnBeginRequest(object source, EventArgs eventArgs)
        {
            var httpApplication = (HttpApplication)source;
            var context = httpApplication.Context;

            // Verify only POST requests
            if (!context.Request.RequestType.Equals(PostRequestType, StringComparison.OrdinalIgnoreCase))
            {
                // Only POST requests are checked, and every other method passes.
                return;
            }

            // Verify HTTP Referer
            if (context.Request.UrlReferrer == null)
            {
                // POST requests without a Referer header pass unchecked.
                return;
            }

            // The configured value is used as a regular expression against the request path. A
            // match skips the origin check.
            var allowedFileExt = ConfigHelper.AllowableFileExtensions();

            if (Regex.IsMatch(
                    context.Request.Url.AbsolutePath,
                    allowedFileExt, RegexOptions.IgnoreCase))
            {
                return;
            }

            var urlReferrer = context.Request.UrlReferrer;
            var requestUrl = context.Request.Url;
            if (!urlReferrer.Host.Equals(requestUrl.Host, StringComparison.OrdinalIgnoreCase)
                || !urlReferrer.Port.Equals(requestUrl.Port)
                || !urlReferrer.Scheme.Equals(requestUrl.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                CancelRequest(httpApplication);
            }
        }

        private static void CancelRequest(HttpApplication httpApplication)
        {
            var context = httpApplication.Context;
            // CompleteRequest skips the remaining pipeline events up to EndRequest, so the handler
            // never runs. The 403 status is still set before the response is sent.
            httpApplication.CompleteRequest();
            context.Response.StatusCode = 403;
            context.Response.StatusDescription = "This request was not recognized as a legitimate request";            
        }

        #endregion
    }
}
