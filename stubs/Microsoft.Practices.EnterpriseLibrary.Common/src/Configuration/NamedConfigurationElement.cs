// Stand-in for Enterprise Library's NamedConfigurationElement (Microsoft.Practices.EnterpriseLibrary.Common.Configuration):
// a configuration element keyed by its "name" attribute.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class NamedConfigurationElement : ConfigurationElement
    {
        private const string nameProperty = "name";

        public NamedConfigurationElement()
        {
        }

        public NamedConfigurationElement(string name)
        {
            Name = name;
        }

        [ConfigurationProperty(nameProperty, IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this[nameProperty]; }
            set { this[nameProperty] = value; }
        }
    }
}
