namespace NorbeVex.Library.Configsections
{
    using NorbeVex.EL.Common.Configuration;
    using System.Configuration;

    /// <summary>
    ///  Represents the privilege provider configuration section
    /// </summary>
    public class PriviligeProviderConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Name of the configuration section
        /// </summary>
        public const string SectionName = "PriviligeProvider";

        // Configuration property names
        private const string providerProperty = "providers";

        private const string defaultProviderProperty = "defaultProvider";

        /// <summary>
        /// Get and Set the DefaultProvider value in PriviligeProvider
        /// </summary>
        [ConfigurationProperty(defaultProviderProperty)]
        public string DefaultProvider
        {
            // The attribute is read and written through the base property bag under the same key
            // that is declared on the property, so the constant and the attribute name must stay
            // equal.
            get { return base[defaultProviderProperty].ToString();}
            set { base[defaultProviderProperty] = value; }
        }

        /// <summary>
        /// Gets the configured privilege providers
        /// </summary>
        [ConfigurationProperty(providerProperty)]
        public NamedElementCollection<PrivilgeProviderData> Provider
        {
            get
            {
                // There is no setter, so entries come only from the providers element in the
                // configuration file.
                return (NamedElementCollection<PrivilgeProviderData>)base[providerProperty];
            }
        }
    }
}
