// Stand-in for Microsoft.Owin.Security.Google (GoogleOAuth2AuthenticationOptions, GoogleOAuth2AuthenticationProvider,
// GoogleOAuth2AuthenticatedContext, UseGoogleAuthentication): a sign-in service that can't be had here; see ../../ExternalSignIn.
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.ExternalSignIn;
using Microsoft.Owin.Security.Google;
using Microsoft.Owin.Security.Provider;

namespace Microsoft.Owin.Security.Google
{
    public class GoogleOAuth2AuthenticationOptions : AuthenticationOptions, IExternalSignInOptions
    {
        public GoogleOAuth2AuthenticationOptions()
            : base("Google")
        {
            Caption = "Google";
            CallbackPath = new PathString("/signin-google");
            AuthenticationMode = AuthenticationMode.Passive;
        }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string Caption
        {
            get { return Description.Caption; }
            set { Description.Caption = value; }
        }

        public PathString CallbackPath { get; set; }

        public string SignInAsAuthenticationType { get; set; }

        public ISecureDataFormat<AuthenticationProperties> StateDataFormat { get; set; }

        public GoogleOAuth2AuthenticationProvider Provider { get; set; }
    }

    /// <summary>
    /// Only the Authenticated hook exists here; the public provider also has ReturnEndpoint and
    /// ApplyRedirect hooks.
    /// </summary>
    public class GoogleOAuth2AuthenticationProvider
    {
        public GoogleOAuth2AuthenticationProvider()
        {
            OnAuthenticated = context => Task.FromResult(0);
        }

        public System.Func<GoogleOAuth2AuthenticatedContext, Task> OnAuthenticated { get; set; }

        public virtual Task Authenticated(GoogleOAuth2AuthenticatedContext context)
        {
            return OnAuthenticated(context);
        }
    }

    /// <summary>
    /// Here the context carries only Identity and Properties; the public one also takes the user's
    /// profile and tokens and exposes them.
    /// </summary>
    public class GoogleOAuth2AuthenticatedContext : BaseContext
    {
        public GoogleOAuth2AuthenticatedContext(IOwinContext context)
            : base(context)
        {
        }

        public ClaimsIdentity Identity { get; set; }

        public AuthenticationProperties Properties { get; set; }
    }
}

namespace Owin
{
    public static class GoogleAuthenticationExtensions
    {
        public static IAppBuilder UseGoogleAuthentication(this IAppBuilder app, GoogleOAuth2AuthenticationOptions options)
        {
            return app.Use(typeof(ExternalSignInMiddleware<GoogleOAuth2AuthenticationOptions>), app, options);
        }
    }
}
