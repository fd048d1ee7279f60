/*
 * Action filter that compresses the response body by wrapping HttpResponse.Filter before the
 * action runs. It uses gzip, or deflate when only deflate is accepted. The Accept-Encoding header
 * is read from HttpContext.Current rather than from the filter context.
 */
using System;
using System.IO.Compression;
using System.Web;
using System.Web.Mvc;

namespace NorbeVex.View
{
    public class ContentCompressionActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            GzipPage();
            base.OnActionExecuting(filterContext);
        }

        public static bool IsGzipSupported
        {
            get
            {
                // This is a plain substring test: any header text containing gzip or deflate
                // counts, with no parsing of quality values.
                string acceptEncoding = HttpContext.Current.Request.Headers["Accept-Encoding"];
                if (!string.IsNullOrEmpty(acceptEncoding) && (acceptEncoding.Contains("gzip") || acceptEncoding.Contains("deflate")))
                {
                    return true;
                }
                return false;
            }
            private set
            {
            }
        }

        public static void GzipPage()
        {
            HttpResponse response = HttpContext.Current.Response;
            if (!IsGzipSupported)
            {
                return;
            }
            string acceptEncoding = HttpContext.Current.Request.Headers["Accept-Encoding"];
            // gzip wins when both appear. Any earlier Content-Encoding header is removed so that
            // only one value is sent.
            if (!string.IsNullOrEmpty(acceptEncoding) && acceptEncoding.Contains("gzip"))
            {
                response.Filter = new GZipStream(response.Filter, CompressionLevel.Optimal);
                response.Headers.Remove("Content-Encoding");
                response.Headers.Add("Content-Encoding", "gzip");
            }
            else if (!string.IsNullOrEmpty(acceptEncoding) && acceptEncoding.Contains("deflate"))
            {
                response.Filter = new DeflateStream(response.Filter, CompressionLevel.Optimal);
                response.Headers.Remove("Content-Encoding");
                response.Headers.Add("Content-Encoding", "deflate");
            }
            // Vary tells caches that the body depends on Accept-Encoding; it is reached only when
            // compression was applied.
            response.AppendHeader("vary", "Accept-Encoding");
        }
    }
}
