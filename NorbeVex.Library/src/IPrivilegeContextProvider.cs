namespace NorbeVex.Library
{
    /// <summary>
    /// Each Set or Elevate call has a matching Clear. Pair them, for example in try/finally, so a
    /// raised privilege or product admin state doesn't outlive the operation that needed it.
    /// </summary>
    public interface IPrivilegeContextProvider
    {
        /// <summary>
        /// Sets the privilege context.
        /// </summary>
        /// <param name="privilegeName">Name of the privilege.</param>
        void SetPrivilegeContext(string privilegeName);

        /// <summary>
        /// Gets the privilege context.
        /// </summary>
        /// <returns></returns>
        PrivilegeContext GetCurrentPrivilegeContext();

        /// <summary>
        /// Elevates the privilege.
        /// </summary>
        void ElevatePrivilege();

        /// <summary>
        /// Clears the privilege elevation.
        /// </summary>
        void ClearPrivilegeElevation();

        /// <summary>
        /// Determines whether [is elevated privilege].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is elevated privilege]; otherwise, <c>false</c>.
        /// </returns>
        bool IsElevatedPrivilege();

        /// <summary>
        /// Sets the product admin privilege.
        /// </summary>
        void SetProductAdminPrivilege();

        /// <summary>
        /// Clears the product admin privilege.
        /// </summary>
        void ClearProductAdminPrivilege();
        
        /// <summary>
        /// Determines whether [is product admin privilege].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is product admin privilege]; otherwise, <c>false</c>.
        /// </returns>
        bool IsProductAdminPrivilege();
    }
}
