using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class ResponseMessageExtensions
    {
        public static HttpResponseMessage DisableResponseCaching(this HttpResponseMessage httpResponseMessage)
        {
            if (httpResponseMessage == null || httpResponseMessage.Headers.Pragma == null) return httpResponseMessage;

            httpResponseMessage.Headers.Pragma.Add(new NameValueHeaderValue("pragma", "no-cache"));
            httpResponseMessage.Headers.CacheControl = new CacheControlHeaderValue() { NoCache = true, NoStore = true };
            return httpResponseMessage;
        }
    }
}
