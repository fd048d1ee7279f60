// Stand-in for Enterprise Library's AuthorizationFactory and IAuthorizationProvider (Microsoft.Practices.EnterpriseLibrary.Security):
// builds the provider named in the securityConfiguration section, through the assembler its
// configuration class names. No caller asks a provider anything, so the contract declares no members.
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.Security.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Security
{
    public interface IAuthorizationProvider
    {
    }

    public static class AuthorizationFactory
    {
        public static IAuthorizationProvider GetAuthorizationProvider(string authorizationProviderName)
        {
            IConfigurationSource source = new SystemConfigurationSource();
            SecuritySettings settings = (SecuritySettings)source.GetSection(SecuritySettings.SectionName);
            AuthorizationProviderData data = settings == null ? null : settings.AuthorizationProviders.Get(authorizationProviderName);
            if (data == null)
                throw new ConfigurationErrorsException("The authorization provider '" + authorizationProviderName + "' is not configured.");
            return ConfiguredObjectFactory.Create<IAuthorizationProvider, AuthorizationProviderData>(data, source);
        }
    }
}
