/*
 * Declares the "MenuProvider" section with a defaultProvider name and a "providers" collection
 * whose entries are MenuProviderData, not the ProviderData used by the identity and global context
 * sections.
 */
using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{
    public class MenuProviderConfiguration : ConfigurationSection
    {
        public const string SectionName = "MenuProvider";
        private const string providerProperty = "providers";
        private const string defaultProviderProperty = "defaultProvider";

        [ConfigurationProperty(defaultProviderProperty)]
        public string DefaultProvider
        {
            // Returned as stored text; it is not checked against the names in Provider.
            get { return base[defaultProviderProperty].ToString(); }
            set { base[defaultProviderProperty] = value; }
        }

        [ConfigurationProperty(providerProperty)]
        public NamedElementCollection<MenuProviderData> Provider
        {
            get { return (NamedElementCollection<MenuProviderData>)base[providerProperty]; }
        }
    }
}
