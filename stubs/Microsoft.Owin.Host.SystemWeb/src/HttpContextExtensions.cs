// Stand-in for Microsoft.Owin.Host.SystemWeb's System.Web.HttpContextExtensions: the OWIN context
// of an ASP.NET request.
using Microsoft.Owin;

namespace System.Web
{
    public static class HttpContextExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            return GetOwinContext(new HttpContextWrapper(context));
        }

        public static IOwinContext GetOwinContext(this HttpContextBase context)
        {
            var environment = context.Items["owin.Environment"] as Collections.Generic.IDictionary<string, object>;
            if (environment == null)
            {
                throw new InvalidOperationException("No OWIN environment: the OWIN module did not run for this request.");
            }
            return new OwinContext(environment);
        }

        public static IOwinContext GetOwinContext(this HttpRequest request)
        {
            return GetOwinContext(request.RequestContext.HttpContext);
        }

        public static IOwinContext GetOwinContext(this HttpRequestBase request)
        {
            return GetOwinContext(request.RequestContext.HttpContext);
        }
    }
}
