using NorbeVex.Library;
using NorbeVex.ServiceContracts.GlobalVariableManagement;

namespace NorbeVex.QueryBuilderLibrary.Services.GlobalVariables
{
    /// <summary>
    /// System Variable gives the User Identifier
    /// </summary>
    public class UserIdentityGV : IGlobalVariableProvider
    {
        #region Members

        /// <summary>
        /// Gives the value
        /// </summary>
        /// <returns>User identifier</returns>
        public object GetGlobalVariableValue()
        {

            // Read from UserIdentity on every call, so the value is never cached across users.
            return UserIdentity.UserId;
        }

        #endregion
    }
}
