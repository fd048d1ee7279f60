using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.Configuration;

namespace NorbeVex.Library.Containers
{
    /// <summary>
    /// Names and builds the unity containers of the configuration: a tenant's container is the
    /// base container's name followed by "_" and the tenant id.
    /// </summary>
    internal static class ContainerHelper
    {
        internal static string GetContainerName(string containerName, string tenantId)
        {
            return string.IsNullOrEmpty(tenantId) ? containerName : containerName + "_" + tenantId;
        }

        /// <summary>
        /// Builds the named container of the section, or returns null when the section has none.
        /// </summary>
        internal static IUnityContainer GetUnityContainerFromConfig(UnityConfigurationSection section, string containerName)
        {
            if (section == null || section.Containers[containerName] == null)
            {
                return null;
            }

            var container = new UnityContainer();
            section.Containers[containerName].Configure(container);
            return container;
        }
    }
}
