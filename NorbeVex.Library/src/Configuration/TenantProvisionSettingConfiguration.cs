/*
 * Declares the "TenantProvisionSetting" section: a defaultProvider name and a collection of
 * PostProcessor entries stored under the "PostProcess" key rather than "providers".
 */
using NorbeVex.EL.Common.Configuration;
using System.Configuration;

namespace NorbeVex.Library.Configuration
{
    public class TenantProvisionSettingConfiguration : ConfigurationSection
    {
        public const string SectionName = "TenantProvisionSetting";
        /// <summary>
        /// Public like SectionName, so outside code can refer to the same key strings used in the
        /// attributes below.
        /// </summary>
        public const string tenantSettingProviderProperty = "PostProcess";
        public const string defaultProviderProperty = "defaultProvider";

        public TenantProvisionSettingConfiguration()
        {

        }

        [ConfigurationProperty(defaultProviderProperty)]
        public string DefaultProvider
        {
            get { return base[defaultProviderProperty].ToString(); }
            set { base[defaultProviderProperty] = value; }
        }

        [ConfigurationProperty(tenantSettingProviderProperty)]
        public NamedElementCollection<PostProcessor> PostProcessProvider
        {
            get { return (NamedElementCollection<PostProcessor>)base[tenantSettingProviderProperty]; }
        }
    }
}
