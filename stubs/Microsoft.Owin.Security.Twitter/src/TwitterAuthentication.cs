// Stand-in for Microsoft.Owin.Security.Twitter (TwitterAuthenticationOptions, TwitterAuthenticationProvider,
// TwitterAuthenticatedContext, UseTwitterAuthentication): a sign-in service that can't be had here; see ../../ExternalSignIn.
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.ExternalSignIn;
using Microsoft.Owin.Security.Twitter;
using Microsoft.Owin.Security.Provider;

namespace Microsoft.Owin.Security.Twitter
{
    public class TwitterAuthenticationOptions : AuthenticationOptions, IExternalSignInOptions
    {
        public TwitterAuthenticationOptions()
            : base("Twitter")
        {
            Caption = "Twitter";
            CallbackPath = new PathString("/signin-twitter");
            AuthenticationMode = AuthenticationMode.Passive;
        }

        public string ConsumerKey { get; set; }

        public string ConsumerSecret { get; set; }

        public string Caption
        {
            get { return Description.Caption; }
            set { Description.Caption = value; }
        }

        public PathString CallbackPath { get; set; }

        public string SignInAsAuthenticationType { get; set; }

        public ISecureDataFormat<AuthenticationProperties> StateDataFormat { get; set; }

        public TwitterAuthenticationProvider Provider { get; set; }
    }

    /// <summary>
    /// Only the Authenticated hook exists here; the public provider also has ReturnEndpoint and
    /// ApplyRedirect hooks.
    /// </summary>
    public class TwitterAuthenticationProvider
    {
        public TwitterAuthenticationProvider()
        {
            OnAuthenticated = context => Task.FromResult(0);
        }

        public System.Func<TwitterAuthenticatedContext, Task> OnAuthenticated { get; set; }

        public virtual Task Authenticated(TwitterAuthenticatedContext context)
        {
            return OnAuthenticated(context);
        }
    }

    /// <summary>
    /// Here the context carries only Identity and Properties; the public one also takes the user
    /// id, screen name and access token pair.
    /// </summary>
    public class TwitterAuthenticatedContext : BaseContext
    {
        public TwitterAuthenticatedContext(IOwinContext context)
            : base(context)
        {
        }

        public ClaimsIdentity Identity { get; set; }

        public AuthenticationProperties Properties { get; set; }
    }
}

namespace Owin
{
    public static class TwitterAuthenticationExtensions
    {
        public static IAppBuilder UseTwitterAuthentication(this IAppBuilder app, TwitterAuthenticationOptions options)
        {
            return app.Use(typeof(ExternalSignInMiddleware<TwitterAuthenticationOptions>), app, options);
        }
    }
}
