using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{
    /// <summary>
    /// Configuration section that lists global variables and names a default provider.
    /// </summary>
    public class GlobalVariableConfiguration : ConfigurationSection
    {
        /// <summary>  
        /// Section Name  
        /// </summary>  
        public const string SectionName = "GlobalVariableProviders";

        /// <summary>  
        /// GlobalVariableProviderProperty
        /// </summary>  
        public const string GlobalVariableProviderProperty = "GlobalVariables";

        /// <summary>  
        /// DefaultProviderProperty
        /// </summary>  
        public const string DefaultProviderProperty = "defaultProvider";

        /// <summary>
        /// Gets or sets default provider name
        /// </summary>
        [ConfigurationProperty(DefaultProviderProperty)]
        public string DefaultProvider
        {
            get
            {
                // Throws NullReferenceException if the attribute yields null. With no default
                // declared, a missing attribute usually reads as an empty string.
                return this[DefaultProviderProperty].ToString();
            }
            set
            {
                this[DefaultProviderProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets a collection of global variable within the config file.
        /// </summary>
        [ConfigurationProperty(GlobalVariableProviderProperty)]
        public NamedElementCollection<GlobalVariable> GlobalVariables
        {
            get
            {
                // Configuration creates the collection even when the element is absent from
                // config, so this is normally non-null.
                return (NamedElementCollection<GlobalVariable>)this[GlobalVariableProviderProperty];
            }
        }
    }
}
