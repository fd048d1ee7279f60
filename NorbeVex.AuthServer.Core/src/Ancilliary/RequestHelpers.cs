using System.Linq;
using System.Net.Http;
using System.Web;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    using System.Diagnostics;

    using Microsoft.Owin;

    public static class RequestHelpers
    {
        /// <summary>
        /// Returns the IP address from the HttpRequestMessage against the MS_HttpContext type.
        /// MS_HttpContext type will be populated through a straight IIS Http
        /// </summary>
        /// <param name="request">The request to open by convention</param>
        /// <returns>string</returns>
        [DebuggerStepThrough]
        public static string IpAddress(this HttpRequestMessage request)
        {
            string result = null;

            // The IIS context is checked first, and the OWIN context is used only when the IIS key
            // is absent. The result is null when neither key exists, or when the IIS entry is not
            // an HttpContextWrapper.
            if (request.Properties.ContainsKey("MS_HttpContext"))
            {
                var property = request.Properties["MS_HttpContext"] as HttpContextWrapper;
                if (property != null)
                {
                    result = property.Request.UserHostAddress;
                }
            }
            else if (request.Properties.ContainsKey("MS_OwinContext"))
            {
                // This is a direct cast, so a value of any other type throws InvalidCastException.
                var context = (OwinContext)request.Properties["MS_OwinContext"];
                result = context.Request.RemoteIpAddress;
            }

            return result;
        }
    }
}
