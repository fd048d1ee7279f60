using System.Configuration;

namespace NorbeVex.EL.Common.Configuration
{
    /// <summary>
    /// A configuration element identified by its "name" attribute.
    /// </summary>
    public class NamedConfigurationElement : ConfigurationElement
    {
        public const string NameProperty = "name";

        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        [ConfigurationProperty(NameProperty, IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this[NameProperty]; }
            set { this[NameProperty] = value; }
        }
    }
}
