using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{
    /// <summary>
    /// A provider entry of a configuration section: the type to create and the assembly that
    /// holds it.
    /// </summary>
    public class ProviderData : NamedConfigurationElement
    {
        private const string typeProperty = "type";
        private const string assemblyProperty = "assembly";

        [ConfigurationProperty(typeProperty, IsRequired = true)]
        public string Type
        {
            get { return (string)this[typeProperty]; }
            set { this[typeProperty] = value; }
        }

        [ConfigurationProperty(assemblyProperty, IsRequired = true)]
        public string Assembly
        {
            get { return (string)this[assemblyProperty]; }
            set { this[assemblyProperty] = value; }
        }
    }

    /// <summary>
    /// A provider entry of the "dalConnectionStringManager" section.
    /// </summary>
    public class DALConnectionStringProviderData : ProviderData
    {
    }

    /// <summary>
    /// A provider entry of the "MenuProvider" section.
    /// </summary>
    public class MenuProviderData : ProviderData
    {
    }

    /// <summary>
    /// A provider entry of the permission section.
    /// </summary>
    public class PermissionProviderData : ProviderData
    {
    }

    /// <summary>
    /// A post-processor entry of the "TenantProvisionSetting" section.
    /// </summary>
    public class PostProcessor : ProviderData
    {
    }

    /// <summary>
    /// A provider entry of a <see cref="ProviderConfiguration"/> section.
    /// </summary>
    public class Provider : ProviderData
    {
    }
}
