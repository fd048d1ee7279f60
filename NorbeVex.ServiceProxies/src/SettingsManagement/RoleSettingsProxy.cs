using NorbeVex.Model.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    /// <summary>
    /// Role Settings service proxy
    /// </summary>
    public static class RoleSettingsProxy
    {
        /// <summary>
        /// Gets the role settings.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        public static RoleSetting GetRoleSettings(string roleId)
        {
            // Same lookup pattern as the package settings proxy, keyed by role id.
            return (ServiceLocator.GetServiceImplementation(typeof(IRoleSettingsService))
                        as IRoleSettingsService).GetRoleSettings(roleId);
        }

        /// <summary>
        /// Updates the role settings.
        /// </summary>
        /// <param name="roleSetting">The role setting.</param>
        public static void UpdateRoleSettings(RoleSetting roleSetting)
        {
            (ServiceLocator.GetServiceImplementation(typeof(IRoleSettingsService))
                        as IRoleSettingsService).UpdateRoleSettings(roleSetting);
        }
        /// <summary>
        /// Permanent delete role settings.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        public static void PermanentDeleteRoleSettings(string roleId)
        {
            (ServiceLocator.GetServiceImplementation(typeof(IRoleSettingsService))
                        as IRoleSettingsService).PermanentDeleteRoleSettings(roleId);
        }
    }
}
