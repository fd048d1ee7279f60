// Stand-in for Enterprise Library's IConfigurationSource and SystemConfigurationSource
// (Microsoft.Practices.EnterpriseLibrary.Common.Configuration): where the blocks read their sections from;
// the system source is the application's own config file.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public interface IConfigurationSource
    {
        ConfigurationSection GetSection(string sectionName);
    }

    public class SystemConfigurationSource : IConfigurationSource
    {
        public ConfigurationSection GetSection(string sectionName)
        {
            return ConfigurationManager.GetSection(sectionName) as ConfigurationSection;
        }
    }
}
