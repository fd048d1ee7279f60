// Stand-in for Enterprise Library's ConfigurationElementTypeAttribute (Microsoft.Practices.EnterpriseLibrary.Common.Configuration):
// names the configuration element class that describes the class it is put on.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType)
        {
            ConfigurationType = configurationType;
        }

        public Type ConfigurationType { get; private set; }
    }
}
