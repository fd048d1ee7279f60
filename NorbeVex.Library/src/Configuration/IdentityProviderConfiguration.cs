/*
 * Declares the "IdentityProvider" section: a defaultProvider name and a ProviderData collection
 * under "providers", using the same keys as GlobalContextProviderConfiguration.
 */
using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{
    public class IdentityProviderConfiguration : ConfigurationSection
    {
        public const string SectionName = "IdentityProvider";
        private const string providerProperty = "providers";
        private const string defaultProviderProperty = "defaultProvider";

        /// <summary>
        /// The public parameterless constructor lets the configuration system create the section;
        /// it sets nothing itself, so its values come from the configuration loaded into it.
        /// </summary>
        public IdentityProviderConfiguration()
        {

        }

        [ConfigurationProperty(defaultProviderProperty)]
        public string DefaultProvider
        {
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
