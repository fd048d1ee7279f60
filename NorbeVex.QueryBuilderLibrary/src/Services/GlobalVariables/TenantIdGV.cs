using NorbeVex.Library;
using NorbeVex.ServiceContracts.GlobalVariableManagement;

namespace NorbeVex.QueryBuilderLibrary.Services.GlobalVariables
{
    /// <summary>
    /// System Variable. Gives the Tenant identifier
    /// </summary>
    public class TenantIdGV : IGlobalVariableProvider
    {
        #region Members

        /// <summary>
        /// Gives the tenant identifier
        /// </summary>
        /// <returns></returns>
        public object GetGlobalVariableValue()
        {
            // Taken from the ambient UserIdentity at call time, so the value follows the identity
            // of the calling context.
            return UserIdentity.TenantID;
        }

        #endregion
    }
}
