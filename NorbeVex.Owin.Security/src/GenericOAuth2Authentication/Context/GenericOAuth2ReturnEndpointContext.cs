using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Provider;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication.Context
{
    /// <summary>
    /// The callback request, before the signed-in identity is handed to the sign-in type and the
    /// browser is sent back to where the challenge started.
    /// </summary>
    public class GenericOAuth2ReturnEndpointContext : ReturnEndpointContext
    {
        public GenericOAuth2ReturnEndpointContext(IOwinContext context, AuthenticationTicket ticket)
            : base(context, ticket)
        {
        }
    }
}
