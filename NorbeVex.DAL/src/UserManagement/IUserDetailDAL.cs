using System;
using System.Collections.Generic;
using NorbeVex.Model.UserManagement;
using System.Data;

namespace NorbeVex.DAL.UserManagement
{
    /// <summary>
    /// IUserDetail DAL.
    /// </summary>
    public interface IUserDetailDAL : IEntityDAL<UserDetails>
    {
        /// <summary>
        /// Gets the user details by NAME (firstname, lastname). 
        ///  </summary>
        /// <param name="dataSearchRequest"> search conditions.</param>
        /// <param name="membershipDetails">The membership details.</param>
        /// <returns></returns>
        UserDetails GetUserDetailsByName(DataSearchRequest dataSearchRequest, MembershipDetails membershipDetails);

        /// <summary>
        /// Gets the user count.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<int, int>> GetUserCountByTenantIds(string[] tenantIds);

        /// <summary>
        /// Users the details bulk insert.
        /// </summary>
        /// <param name="dtMembershipDetails">The dt membership details.</param>
        /// <param name="dtAddressDetails">The dt address details.</param>
        /// <param name="dtUserDetails">The dt user details.</param>
        void UserDetailsBulkInsert(DataTable dtMembershipDetails,
                                        DataTable dtAddressDetails,
                                        DataTable dtUserDetails);

        /// <summary>
        /// Gets the active user count.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        int GetActiveUserCount(string tenantCode);

        /// <summary>
        /// Gets the all user count.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        int GetAllUserCount(string tenantCode);

        /// <summary>
        /// Gets the user id by email id.
        /// </summary>
        /// <param name="emailId">The email id.</param>
        /// <returns></returns>
        String GetUserIdByEmailId(string emailId);

        /// <summary>
        /// Users the details bulk update.
        /// </summary>
        /// <param name="membershipDetailsTable">The membership details table.</param>
        /// <param name="updateAddressDetailsTable">The update address details table.</param>
        /// <param name="insertAddressDetailsTable">The insert address details table.</param>
        /// <param name="userDetailsTable">The user details table.</param>
        void UserDetailsBulkUpdate(DataTable membershipDetailsTable,
                                    DataTable updateAddressDetailsTable,
                                    DataTable insertAddressDetailsTable,
                                    DataTable userDetailsTable);

        /// <summary>
        /// To get the userId of users within a particular tenant
        /// </summary>
        /// <param name="tenantId">the tenantId to which i want to get the users </param>
        /// <returns>List of userId.</returns>
        List<string> GetUserIdsFromTenantId(string tenantId);

        /// <summary>
        /// Gets the online users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, UserDetails> GetOnlineUsers(string tenantId);

        /// <summary>
        /// Gets the online users count.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns></returns>
        Dictionary<string, int> GetOnlineUsersCount(string[] tenantIds);

        /// <summary>
        /// Gets the name of the name for audit.
        /// </summary>
        /// <param name="userIDs">The user I ds.</param>
        /// <returns></returns>
        Dictionary<string, string> GetUserNameForAudit(string[] userIDs);
    }
}
