using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Provider;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication.Context
{
    /// <summary>
    /// A challenge about to send the browser to the provider's authorize address.
    /// </summary>
    public class GenericOAuth2ApplyRedirectContext : BaseContext<GenericOAuth2AuthenticationOptions>
    {
        public GenericOAuth2ApplyRedirectContext(IOwinContext context, GenericOAuth2AuthenticationOptions options,
            AuthenticationProperties properties, string redirectUri)
            : base(context, options)
        {
            Properties = properties;
            RedirectUri = redirectUri;
        }

        /// <summary>The authorize address with its query, state included.</summary>
        public string RedirectUri { get; private set; }

        public AuthenticationProperties Properties { get; private set; }
    }
}
