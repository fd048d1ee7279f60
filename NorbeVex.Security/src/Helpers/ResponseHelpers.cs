/*
 * Marks an OWIN response as 401 Unauthorized with a Bearer challenge. The status is set at once
 * and again in an OnSendingHeaders callback, which also appends WWW-Authenticate: Bearer just
 * before the headers go out.
 */
using Microsoft.Owin;
using System.Net;

namespace NorbeVex.Security.Helpers
{
    public static class ResponseHelpers
    {
        public static void Send401(this IOwinContext context)
        {
            context.Response.OnSendingHeaders((state) =>
            {
                var response = (OwinResponse)state;

                response.Headers.Append("WWW-Authenticate", "Bearer");
                response.StatusCode = (int)HttpStatusCode.Unauthorized;
                // ToString("F") gives the enum name "Unauthorized" as the reason phrase.
                response.ReasonPhrase = HttpStatusCode.Unauthorized.ToString("F");
            }, context.Response);

            context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
            context.Response.ReasonPhrase = HttpStatusCode.Unauthorized.ToString();
        }
    }
}
