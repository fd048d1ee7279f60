using NorbeVex.Model.SettingsManagement;


namespace NorbeVex.DAL.SettingsManagement
{
    /// <summary>
    /// RoleSettingDAL
    /// </summary>
    public interface IRoleSettingsDAL
    {
        /// <summary>
        /// Gets the role settings.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        RoleSetting GetRoleSettings(string roleId);

        /// <summary>
        /// Updates the role settings.
        /// </summary>
        /// <param name="roleSetting">The role setting.</param>
        void UpdateRoleSettings(RoleSetting roleSetting);

        /// <summary>
        /// Permanents the delete role settings.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        void PermanentDeleteRoleSettings(string roleId);
    }
}
