using System;
using System.Security.Claims;
using Microsoft.Owin;
using Microsoft.Owin.Logging;

namespace NorbeVex.Security.Options.BasicAuthentication
{
    /// <summary>
    /// Settings for the basic authentication middleware. AuthenticationType becomes the
    /// authentication type of the signed-in identity, and CodePage is passed to the header parser
    /// when the Base64 credentials are decoded. Every delegate is optional and skipped when null.
    /// </summary>
    public class CelloBasicAuthenticationOptions : CelloMiddlewareOptions
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        public override ILogger Logger { get; set; }

        /// <summary>
        /// Authentication type
        /// </summary>
        public string AuthenticationType { get; set; }

        /// <summary>
        /// Before authentication delegate
        /// </summary>
        public Action<IOwinContext> OnBeforeAuthenticate { get; set; }

        /// <summary>
        /// After authentication delegate
        /// </summary>
        public Action<IOwinContext> OnAfterAuthenticate { get; set; }

        /// <summary>
        /// Authentication successful delegate
        /// </summary>
        public Action<IOwinContext, ClaimsPrincipal> OnAuthenticated { get; set; }

        /// <summary>
        /// Authentication failed delegate
        /// </summary>
        public Action<IOwinContext> OnAuthenticationFailed { get; set; }

        /// <summary>
        /// Code page
        /// </summary>
        public int CodePage { get; set; }
    }
}
