/*
 * Declares the "permissionManager" section: a defaultProvider name and a collection of
 * PermissionProviderData entries read from the "providers" key.
 */
using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{
    public class PermissionConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "permissionManager";
        private const string permissionProviderProperty = "providers";
        private const string defaultProviderProperty = "defaultProvider";

        /// <summary>
        /// The parameterless constructor is used when the section is created; it sets nothing.
        /// </summary>
        public PermissionConfigurationSection()
        {

        }

        [ConfigurationProperty(defaultProviderProperty)]
        public string DefaultProvider
        {
            get { return base[defaultProviderProperty].ToString(); }
            set { base[defaultProviderProperty] = value; }
        }


        /// <summary>
        /// Only a getter is declared, so the collection object itself cannot be replaced, whereas
        /// DefaultProvider also has a setter.
        /// </summary>
        [ConfigurationProperty(permissionProviderProperty)]
        public NamedElementCollection<PermissionProviderData> PermissionProvider
        {
            get { return (NamedElementCollection<PermissionProviderData>)base[permissionProviderProperty]; }
        }
    }
}
