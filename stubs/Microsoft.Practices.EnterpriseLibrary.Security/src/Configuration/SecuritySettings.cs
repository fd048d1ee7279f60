// Stand-in for Enterprise Library's security configuration (Microsoft.Practices.EnterpriseLibrary.Security.Configuration),
// in its plainest form:
//   <securityConfiguration><authorizationProviders>
//     <add name="RuleProvider" type="NorbeVex.Library.Provider.AuthorizationRuleProvider, NorbeVex.Library" />
//   </authorizationProviders></securityConfiguration>
using System;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Security.Configuration
{
    /// <summary>
    /// This stub reads only the authorizationProviders collection, while Enterprise Library's
    /// section also holds security cache providers and the default provider names.
    /// </summary>
    public class SecuritySettings : ConfigurationSection
    {
        public const string SectionName = "securityConfiguration";

        [ConfigurationProperty("authorizationProviders")]
        public NamedElementCollection<AuthorizationProviderData> AuthorizationProviders
        {
            get { return (NamedElementCollection<AuthorizationProviderData>)this["authorizationProviders"]; }
        }
    }

    public class AuthorizationProviderData : NameTypeConfigurationElement
    {
        public AuthorizationProviderData()
        {
        }

        public AuthorizationProviderData(string name, Type type)
            : base(name, type)
        {
        }
    }
}
