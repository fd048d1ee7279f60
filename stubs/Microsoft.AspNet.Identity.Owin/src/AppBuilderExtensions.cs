// Stand-in for Microsoft.AspNet.Identity.Owin's UseExternalSignInCookie: a short-lived passive
// cookie that external sign-ins write to, made the application's default sign-in type.
using System;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Owin
{
    public static class IdentityAppBuilderExtensions
    {
        public static void UseExternalSignInCookie(this IAppBuilder app, string externalAuthenticationType)
        {
            app.SetDefaultSignInAsAuthenticationType(externalAuthenticationType);
            app.UseCookieAuthentication(new CookieAuthenticationOptions
            {
                AuthenticationType = externalAuthenticationType,
                AuthenticationMode = AuthenticationMode.Passive,
                CookieName = ".AspNet." + externalAuthenticationType,
                ExpireTimeSpan = TimeSpan.FromMinutes(5)
            });
        }
    }
}
