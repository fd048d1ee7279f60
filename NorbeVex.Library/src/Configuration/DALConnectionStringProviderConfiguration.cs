/*
 * Declares the "dalConnectionStringManager" configuration section, which holds a default provider
 * name and a named collection of DALConnectionStringProviderData entries under the "providers"
 * key.
 */
using NorbeVex.EL.Common.Configuration;
using System.Configuration;


namespace NorbeVex.Library.Configuration
{
    public class DALConnectionStringProviderConfiguration : ConfigurationSection
    {
        public const string SectionName = "dalConnectionStringManager";
        /// <summary>
        /// These key constants are public, so outside code can use the same names that the
        /// ConfigurationProperty attributes and the indexer lookups below use.
        /// </summary>
        public const string dalConnectionStringProviderProperty = "providers";
        public const string defaultProviderProperty = "defaultProvider";

        public DALConnectionStringProviderConfiguration()
        {

        }

        [ConfigurationProperty(defaultProviderProperty)]
        public string DefaultProvider
        {
            get { return base[defaultProviderProperty].ToString(); }
            set { base[defaultProviderProperty] = value; }
        }

        [ConfigurationProperty(dalConnectionStringProviderProperty)]
        public NamedElementCollection<DALConnectionStringProviderData> DALConnectionStringProvider
        {
            get { return (NamedElementCollection<DALConnectionStringProviderData>)base[dalConnectionStringProviderProperty]; }
        }
    }
}
