using System.Security.Principal;

namespace NorbeVex.Library
{
    /// <summary>
    /// Provides methods to manage user level and Role level privilege of an identity.
    /// Typically Used to control the access for Menu Item, Module, Entity and Actions to User or Role.
    /// </summary>
    public interface IPermissionProvider
    {
        /// <summary>
        /// Gets the user access list such as Modules, Entity and actions for an user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        string[] GetUserAccessList(string userName);

        /// <summary>
        /// Gets the role access list such as Modules, Entity and actions for roles.
        /// </summary>
        /// <param name="roles">The roles.</param>
        /// <returns></returns>
        string[] GetRoleAccessList(string[] roles);

        /// <summary>
        /// Checks access for User such as Modules, Entity and actions for user and roles.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        bool CheckAccess(string userName, string operation);
    }
}
