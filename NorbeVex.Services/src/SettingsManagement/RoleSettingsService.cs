/*
 * Gives view, update and permanent delete of the settings kept for a role, and every call follows
 * the same pattern. It looks up the access control service, checks the matching role settings
 * privilege, validates the arguments with Guard, then resolves a new role settings DAL and
 * delegates to it. A DbException from the DAL becomes a RoleSettingsException that carries the
 * role id and the original exception; all other exceptions are not caught. The class holds no
 * fields, so calls share no state.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.ServiceModel.Activation;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.Services.SettingsManagement
{
    /// <summary>
    /// External service related to Role Settings.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class RoleSettingsService : IRoleSettingsService
    {
        /// <summary>
        /// Gets the role settings.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns>The role settings</returns>
        public RoleSetting GetRoleSettings(string roleId)
        {
            IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Authorization is checked first; roleId is validated only for callers holding
            // ViewRoleSettings.
            if (!accessControlService.CheckPrivilege(PrivilegeConstants.ViewRoleSettings))
            {
                throw new UnauthorizedAccessException("Permission to access View Role Settings is denied.");
            }

            Guard.NullOrEmpty("roleId", roleId);

            // Starts as null and is set only inside the try, so the method returns exactly what
            // the DAL produced.
            RoleSetting roleSetting = null;

            try
            {
                IRoleSettingsDAL roleSettingsDAL = (IRoleSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(IRoleSettingsDAL));
                roleSetting = roleSettingsDAL.GetRoleSettings(roleId);
            }
            catch (DbException dbex)
            {
                throw new RoleSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while getting the role settings. Role Id : {0}", roleId), dbex);
            }

            return roleSetting;
        }

        /// <summary>
        /// Updates the role settings.
        /// </summary>
        /// <param name="roleSetting">The role setting.</param>
        public void UpdateRoleSettings(RoleSetting roleSetting)
        {
            IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // The condition fails if either privilege is missing, so the caller must hold both
            // AddRoleSettings and UpdateRoleSettings.
            if (!accessControlService.CheckPrivilege(PrivilegeConstants.AddRoleSettings)
                || !accessControlService.CheckPrivilege(PrivilegeConstants.UpdateRoleSettings))
            {
                throw new UnauthorizedAccessException("Permission to access Update Role Settings is denied.");
            }

            // Order matters: roleSetting must pass the null check before RoleId and
            // Setting.Attributes are read by the following guards.
            Guard.Null("roleSetting", roleSetting);
            Guard.NullOrEmpty("roleSetting", roleSetting.RoleId, true);
            Guard.NullOrEmptyEnumerable<System.Collections.Generic.KeyValuePair<string, string>>("roleSetting", roleSetting.Setting.Attributes, true);

            try
            {
                // A DAL instance is resolved on each call rather than stored, so nothing carries
                // over between requests.
                IRoleSettingsDAL roleSettingsDAL = (IRoleSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(IRoleSettingsDAL));
                roleSettingsDAL.UpdateRoleSettings(roleSetting);
            }
            catch (DbException dbex)
            {
                // The inner DbException is preserved, so the database cause stays visible to
                // whoever handles RoleSettingsException.
                throw new RoleSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while updating the role settings. Role ID : {0}", roleSetting.RoleId), dbex);
            }
        }

        /// <summary>
        /// Permanents the delete role settings.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        public void PermanentDeleteRoleSettings(string roleId)
        {
            IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!accessControlService.CheckPrivilege(PrivilegeConstants.DeleteRoleSettings))
            {
                throw new UnauthorizedAccessException("Permission to access Delete Role Settings is denied.");
            }

            // Runs only after DeleteRoleSettings is confirmed; a null or empty roleId is rejected
            // before any DAL work starts.
            Guard.NullOrEmpty("roleId", roleId);

            try
            {
                IRoleSettingsDAL roleSettingsDAL = (IRoleSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(IRoleSettingsDAL));
                roleSettingsDAL.PermanentDeleteRoleSettings(roleId);
            }
            catch (DbException dbex)
            {
                // The invariant culture keeps the formatted message the same whatever culture the
                // request runs under.
                throw new RoleSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting the role settings. Role Id : {0}", roleId), dbex);
            }
        }
    }
}
