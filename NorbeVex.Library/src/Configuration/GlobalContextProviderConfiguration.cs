/*
 * Declares the "GlobalContextProvider" section: a defaultProvider name plus a named collection of
 * ProviderData entries under "providers", the same element type that IdentityProviderConfiguration
 * uses.
 */
using NorbeVex.EL.Common.Configuration;
using System.Configuration;

namespace NorbeVex.Library.Configuration
{
    public class GlobalContextProviderConfiguration : ConfigurationSection
    {
        public const string SectionName = "GlobalContextProvider";
        private const string providerProperty = "providers";
        private const string defaultProviderProperty = "defaultProvider";

        [ConfigurationProperty(defaultProviderProperty)]
        public string DefaultProvider
        {
            // The default provider is returned as a plain string; nothing here checks that it
            // names an entry in Provider.
            get { return base[defaultProviderProperty].ToString(); }
            set { base[defaultProviderProperty] = value; }
        }

        [ConfigurationProperty(providerProperty)]
        public NamedElementCollection<ProviderData> Provider
        {
            get { return (NamedElementCollection<ProviderData>)base[providerProperty]; }
        }
    }
}
