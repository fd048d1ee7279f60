// Stand-in for Microsoft.Owin.Security.Facebook (FacebookAuthenticationOptions, FacebookAuthenticationProvider,
// FacebookAuthenticatedContext, UseFacebookAuthentication): a sign-in service that can't be had here; see ../../ExternalSignIn.
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.ExternalSignIn;
using Microsoft.Owin.Security.Facebook;
using Microsoft.Owin.Security.Provider;

namespace Microsoft.Owin.Security.Facebook
{
    public class FacebookAuthenticationOptions : AuthenticationOptions, IExternalSignInOptions
    {
        public FacebookAuthenticationOptions()
            : base("Facebook")
        {
            Caption = "Facebook";
            CallbackPath = new PathString("/signin-facebook");
            AuthenticationMode = AuthenticationMode.Passive;
            Scope = new List<string>();
        }

        public string AppId { get; set; }

        public string AppSecret { get; set; }

        public string Caption
        {
            get { return Description.Caption; }
            set { Description.Caption = value; }
        }

        public PathString CallbackPath { get; set; }

        public string SignInAsAuthenticationType { get; set; }

        public ISecureDataFormat<AuthenticationProperties> StateDataFormat { get; set; }

        public IList<string> Scope { get; private set; }

        public FacebookAuthenticationProvider Provider { get; set; }
    }

    /// <summary>
    /// Only the Authenticated hook exists here; the public provider also has ReturnEndpoint and
    /// ApplyRedirect hooks.
    /// </summary>
    public class FacebookAuthenticationProvider
    {
        public FacebookAuthenticationProvider()
        {
            OnAuthenticated = context => Task.FromResult(0);
        }

        public System.Func<FacebookAuthenticatedContext, Task> OnAuthenticated { get; set; }

        public virtual Task Authenticated(FacebookAuthenticatedContext context)
        {
            return OnAuthenticated(context);
        }
    }

    /// <summary>
    /// Here the context carries only Identity and Properties; the public one is also built from the
    /// user's profile and access token and exposes them.
    /// </summary>
    public class FacebookAuthenticatedContext : BaseContext
    {
        public FacebookAuthenticatedContext(IOwinContext context)
            : base(context)
        {
        }

        public ClaimsIdentity Identity { get; set; }

        public AuthenticationProperties Properties { get; set; }
    }
}

namespace Owin
{
    public static class FacebookAuthenticationExtensions
    {
        public static IAppBuilder UseFacebookAuthentication(this IAppBuilder app, FacebookAuthenticationOptions options)
        {
            return app.Use(typeof(ExternalSignInMiddleware<FacebookAuthenticationOptions>), app, options);
        }
    }
}
