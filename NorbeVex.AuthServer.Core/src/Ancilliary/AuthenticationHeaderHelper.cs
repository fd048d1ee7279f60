/*
 * Supplies an AuthenticationHeaderValue with scheme Basic and parameter www-Authenticate; every
 * read builds a new instance, so callers never share one.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    using System.Diagnostics;

    [DebuggerStepThrough]
    public static class AuthenticationHeaderHelper
    {
        public static AuthenticationHeaderValue AuthenticateHeader
        {
            get
            {
                var header = new AuthenticationHeaderValue("Basic", "www-Authenticate");
                return header;
            }
            private set
            {
            }
        }
    }
}
