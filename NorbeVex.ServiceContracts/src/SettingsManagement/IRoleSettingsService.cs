using System.ServiceModel;
using NorbeVex.Model.SettingsManagement;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Provide service contract to Role Settings Services
    /// </summary>
    [ServiceContract]
    public interface IRoleSettingsService
    {
        /// <summary>
        /// Gets the role settings.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        [OperationContract]
        RoleSetting GetRoleSettings(string roleId);

        /// <summary>
        /// Updates the role settings.
        /// </summary>
        /// <param name="roleSetting">The role setting.</param>
        [OperationContract]
        void UpdateRoleSettings(RoleSetting roleSetting);

        /// <summary>
        /// Permanents the delete role settings.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        [OperationContract]
        void PermanentDeleteRoleSettings(string roleId);
    }
}
