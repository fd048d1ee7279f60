using System.Collections.Generic;
using NorbeVex.Model.UserManagement;
namespace NorbeVex.DAL.UserManagement
{
    /// <summary>
    /// IUserPasswordExpiry 
    /// </summary>
    public interface IUserPasswordExpiryDAL
    {
        /// <summary>
        /// Get User password expiration and warning details
        /// </summary>
        /// <param name="request"> search conditions (tenantId, userId)</param>
        /// <returns>boolean : the bool value which determines whether the user password already is expired</returns>
        bool GetExpiryStatus(DataSearchRequest request);

        /// <summary>
        /// Update User Password Expiration and WarnningHours
        /// </summary>
        /// <param name="dataCreateRequest">dataCreateRequest</param>
        /// <returns>returns bool status</returns>
        bool UpdateUserPasswordExpiration(DataCreateRequest dataCreateRequest);

        /// <summary>
        /// Gets the expired membership ids.
        /// </summary>
        /// <param name="dataFetchRequest">The data fetch request.</param>
        /// <returns>the dictionary of details of membership Ids which has been expired and User Name "Key"membershipIds</returns>
        Dictionary<string, UserDetails> GetExpiredMembershipIds(DataFetchRequest dataFetchRequest);

        /// <summary>
        /// Gets the Expired MembershipIds and Update Membership Is Expired flag to 1
        /// </summary>
        /// <returns>A dictionary of "key" membershipIds and {tenantCode, email address, and user name} "Values"</returns>
        Dictionary<string, MembershipDetails> UpdatePasswordExpirationStatus();

        /// <summary>
        /// Gets the user membership ids.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <returns></returns>
        IList<string> GetUserMembershipIDs(string[] userIds);

        /// <summary>
        /// Updates the password expiry.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="newExpiryDays">The new expiry days.</param>
        void UpdatePasswordExpiryPerTenant(string tenantId, int newExpiryDays);

        /// <summary>
        /// To Get NotEnlistedUsers
        /// </summary>
        /// <returns></returns>
        List<string> GetNotEnlistedUsers(string tenantId);
    }
}
