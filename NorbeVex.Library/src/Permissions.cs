using System;
using System.Configuration;
using NorbeVex.Library.Configuration;
using NorbeVex.Library;
using System.Threading;


namespace NorbeVex.Library
{
    /// <summary>
    /// Client library to validate the access permission based on the roles.
    /// </summary>
    public static class Permissions
    {
        private static PermissionConfigurationSection permissionConfigurationSection;

        private static IPermissionProvider permissionProvider;

        /// <summary>
        /// Initializes the Permission service
        /// </summary>
        public static void Initialize()
        {
            permissionConfigurationSection = (PermissionConfigurationSection)ConfigurationManager.GetSection("permissionManager");
            string assemblyName = permissionConfigurationSection.PermissionProvider.Get(permissionConfigurationSection.DefaultProvider).Assembly;
            string typeName = permissionConfigurationSection.PermissionProvider.Get(permissionConfigurationSection.DefaultProvider).Type;
            object objLogger = Activator.CreateInstance(assemblyName, typeName).Unwrap();
            permissionProvider = (IPermissionProvider)objLogger;
        }

        /// <summary>
        /// Get all the allowed operations based on the user's roles.
        /// </summary>
        /// <returns>List of allowed operation codes.</returns>
        public static string[] GetUserAccessList()
        {
            // Initialization is lazy and has no lock, so concurrent first calls may each build a
            // provider.
            if (permissionProvider == null)
                Initialize();

            // Access is looked up by the current principal's name, not by the identity providers
            // above.
            return permissionProvider.GetUserAccessList(GetCurrentUserName());
        }

        /// <summary>
        /// Get all the allowed operations based on the passed roles.
        /// </summary>
        /// <param name="roles">Roles to check for operations.</param>
        /// <returns>List of allowed operation codes.</returns>
        public static string[] GetRoleAccessList(string[] roles)
        {
            if (permissionProvider == null)
                Initialize();

            return permissionProvider.GetRoleAccessList(roles);
        }

        /// <summary>
        /// Checks the authorization for the current user to perform the given operation.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns>True if authorized else false</returns>
        public static bool CheckAccess(string operation)
        {
            if (permissionProvider == null)
                Initialize();

            return permissionProvider.CheckAccess(GetCurrentUserName(), operation);
        }

        /// <summary>
        /// This throws if Thread.CurrentPrincipal or its Identity is null. Anonymous users usually
        /// have an empty name.
        /// </summary>
        private static string GetCurrentUserName()
        {
            return Thread.CurrentPrincipal.Identity.Name;
        }
    }
}
