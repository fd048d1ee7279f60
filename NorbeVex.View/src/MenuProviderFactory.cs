/*
 * Creates the menu provider marked as default in the MenuProvider configuration section, loading
 * it by assembly and type name. Each call rereads the section and returns a new instance.
 */
using System;
using System.Web;
using System.Configuration;
using System.Reflection;
using NorbeVex.Library.Configuration;

namespace NorbeVex.View
{
    /// <summary>
    /// Cello Menu Provider Factory
    /// </summary>
    public static class MenuProviderFactory
    {
        static MenuProviderConfiguration menuProviderConfiguration;
        /// <summary>
        /// Gets the menu provider.
        /// </summary>
        /// <returns></returns>
        public static IMenuProvider GetMenuProvider()
        {
            menuProviderConfiguration =(MenuProviderConfiguration)ConfigurationManager.GetSection("MenuProvider");
            // The DefaultProvider name selects one entry from the section's provider list.
            var DefaultProvider = menuProviderConfiguration.Provider.Get(menuProviderConfiguration.DefaultProvider);
            string assembly  = DefaultProvider.Assembly;
            string type = DefaultProvider.Type;

            //Creates instance   
            object provider = Activator.CreateInstance(assembly,type).Unwrap();
            provider.GetType().IsSubclassOf(typeof(IMenuProvider));
            // The cast throws InvalidCastException if the configured type does not implement
            // IMenuProvider.
            return (IMenuProvider)provider;
        }
    }
}
