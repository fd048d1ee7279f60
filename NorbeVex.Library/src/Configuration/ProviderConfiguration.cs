/*
 * Declares a provider section with no SectionName constant, read from the capitalized keys
 * "Providers" and "DefaultProvider", which as XML names differ from the lowercase keys of the
 * other provider sections here.
 */
using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{
    public class ProviderConfiguration : ConfigurationSection
    {
        private const string providerProperty = "Providers";
        /// <summary>
        /// Public, so outside code can refer to the same key string.
        /// </summary>
        public const string DefaultProviderProperty = "DefaultProvider";

        [ConfigurationProperty(DefaultProviderProperty)]
        public string DefaultProvider
        {
            get { return base[DefaultProviderProperty].ToString(); }
            set { base[DefaultProviderProperty] = value; }
        }

        [ConfigurationProperty(providerProperty)]
        public NamedElementCollection<Provider> Provider
        {
            get { return (NamedElementCollection<Provider>)base[providerProperty]; }
        }
    }
}
