// Stand-in for Microsoft.Owin.Security's Owin.AppBuilderSecurityExtensions and the data protection
// extensions: the default sign-in type and the data protector of an application.
using System;
using Microsoft.Owin.Security.DataProtection;

namespace Owin
{
    public static class AppBuilderSecurityExtensions
    {
        private const string DefaultSignInAsAuthenticationType = "SecurityConstants.DefaultSignInAsAuthenticationType";

        public static string GetDefaultSignInAsAuthenticationType(this IAppBuilder app)
        {
            object value;
            if (app.Properties.TryGetValue(DefaultSignInAsAuthenticationType, out value) && value is string)
            {
                return (string)value;
            }
            throw new InvalidOperationException("No default sign-in authentication type is set: call SetDefaultSignInAsAuthenticationType first.");
        }

        public static void SetDefaultSignInAsAuthenticationType(this IAppBuilder app, string authenticationType)
        {
            app.Properties[DefaultSignInAsAuthenticationType] = authenticationType;
        }
    }

    public static class AppBuilderExtensions
    {
        private const string ProviderKey = "security.DataProtectionProvider";

        public static void SetDataProtectionProvider(this IAppBuilder app, IDataProtectionProvider dataProtectionProvider)
        {
            app.Properties[ProviderKey] = dataProtectionProvider;
        }

        public static IDataProtectionProvider GetDataProtectionProvider(this IAppBuilder app)
        {
            object value;
            return app.Properties.TryGetValue(ProviderKey, out value) ? value as IDataProtectionProvider : null;
        }

        /// <summary>The host's provider when it set one, else the machine's own (DPAPI).</summary>
        public static IDataProtector CreateDataProtector(this IAppBuilder app, params string[] purposes)
        {
            var provider = app.GetDataProtectionProvider() ?? new DpapiDataProtectionProvider(AppName(app));
            return provider.Create(purposes);
        }

        private static string AppName(IAppBuilder app)
        {
            object value;
            // Without a host.AppName string this stub names the DPAPI provider "Owin"; the public
            // extension throws instead.
            return app.Properties.TryGetValue("host.AppName", out value) && value is string ? (string)value : "Owin";
        }
    }
}
