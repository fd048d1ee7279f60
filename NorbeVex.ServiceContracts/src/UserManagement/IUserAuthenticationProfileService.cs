using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// IUserAuthenticationProfileService
    /// </summary>
    public interface IUserAuthenticationProfileService
    {
        /// <summary>
        /// Adds the specified user authentication profile.
        /// </summary>
        /// <param name="userAuthenticationProfile">The user authentication profile.</param>
        bool Add(UserAuthenticationProfile userAuthenticationProfile);

        /// <summary>
        /// Removes the specified user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="authenticationTypeId">The authentication type id.</param>
        /// <param name="providerId">The provider id.</param>
        int Remove(string userId, string authenticationTypeId, string providerId);

        /// <summary>
        /// Updates the specified user authentication profile.
        /// </summary>
        /// <param name="userAuthenticationProfile">The user authentication profile.</param>
        int Update(UserAuthenticationProfile userAuthenticationProfile);
    }
}
