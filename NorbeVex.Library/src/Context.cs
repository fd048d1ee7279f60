namespace NorbeVex.Library
{
    /// <summary>
    /// Static facade over the privilege context: it holds no context state itself, and every call
    /// goes to whichever provider the factory returns at that moment.
    /// </summary>
    public static class Context
    {
        /// <summary>
        /// Holds only the provider fetched by the most recent call, and every method overwrites it
        /// before use, so no method relies on a value left by an earlier call.
        /// </summary>
        private static IPrivilegeContextProvider privilegeContextProvider;
        /// <summary>
        /// Sets the privilege context.
        /// </summary>
        public static void SetPrivilegeContext(string privilegeName)
        {
            // Fetched on each call rather than once, so the provider the factory is set to give
            // takes effect on the next call here.
            privilegeContextProvider = PrivilegeContextProviderFactory.
                                                  GetPrivilegeContextProvider();

            privilegeContextProvider.SetPrivilegeContext(privilegeName);
        }

        /// <summary>
        /// Gets the current privilege context.
        /// </summary>
        public static PrivilegeContext GetCurrentPrivilegeContext()
        {
            privilegeContextProvider = PrivilegeContextProviderFactory.
                                         GetPrivilegeContextProvider();

            // What counts as the current context, and how it is tied to the request, is decided by
            // the provider.
            return privilegeContextProvider.GetCurrentPrivilegeContext();
        }

        /// <summary>
        /// Elevates Privilege.
        /// </summary>
        public static void ElevatePrivilege()
        {
            privilegeContextProvider = PrivilegeContextProviderFactory.
                                         GetPrivilegeContextProvider();

            // Elevation is tracked separately from product-admin rights, and
            // ClearPrivilegeElevation undoes it.
            privilegeContextProvider.ElevatePrivilege();
        }

        /// <summary>
        /// Clear elevated privilege.
        /// </summary>
        public static void ClearPrivilegeElevation()
        {
            privilegeContextProvider = PrivilegeContextProviderFactory.
                                         GetPrivilegeContextProvider();

            privilegeContextProvider.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Determines whether  privilege is elevated or not.
        /// </summary>
        public static bool IsElevatedPrivilege()
        {
            privilegeContextProvider = PrivilegeContextProviderFactory.
                                         GetPrivilegeContextProvider();

            return privilegeContextProvider.IsElevatedPrivilege();
        }

        /// <summary>
        /// Sets the Product Admin Privilege.
        /// </summary>
        public static void SetProductAdminPrivilege()
        {
            // Marks the context as running with product-administrator rights until
            // ClearProductAdminPrivilege is called.
            privilegeContextProvider = PrivilegeContextProviderFactory.
                                         GetPrivilegeContextProvider();

            privilegeContextProvider.SetProductAdminPrivilege();
        }

        /// <summary>
        /// Clear Context's ProductAdmin Privilege.
        /// </summary>
        public static void ClearProductAdminPrivilege()
        {
            privilegeContextProvider = PrivilegeContextProviderFactory.
                                         GetPrivilegeContextProvider();

            privilegeContextProvider.ClearProductAdminPrivilege();
        }

        /// <summary>
        /// Determines whether privilege is product admin privilege or not.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is product admin privilege]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsProductAdminPrivilege()
        {
            privilegeContextProvider = PrivilegeContextProviderFactory.
                                         GetPrivilegeContextProvider();

            return privilegeContextProvider.IsProductAdminPrivilege();
        }
    }
}
