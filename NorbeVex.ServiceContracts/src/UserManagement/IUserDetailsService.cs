using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Model;
using NorbeVex.Model.UserManagement;
using NorbeVex.Model.TenantManagement;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// IUserDetailsService interface includes all the service methods that needs to be implemented by API Service concrete class.
    /// </summary>
    [ServiceContract]
    public interface IUserDetailsService
    {
        #region User Manipulation Methods

        /// <summary>
        /// Adds the user.
        /// </summary>
        /// <param name="membershipDetails">The membership Details.</param>
        /// <param name="address">The address.</param>
        /// <param name="user">The user.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "AddUserWithDetails")]
        [WebInvoke(Method = "POST", UriTemplate = "/AddUserWithDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddUser(MembershipDetails membershipDetails, Address address, User user, string tenantId);

        /// <summary>
        /// Adds the user.
        /// </summary>
        /// <param name="userDetails">The user details.</param>
        [OperationContract(Name = "AddUser")]
        [WebInvoke(Method = "POST", UriTemplate = "/AddUser")]
        string AddUser(UserDetails userDetails);

        /// <summary>
        /// Creates the common tenant user.
        /// </summary>
        /// <param name="userDetails">The user details.</param>
        [OperationContract]
        string CreateCommonTenantUser(UserDetails userDetails);

        /// <summary>
        /// Updates the user.
        /// </summary>
        /// <param name="membershipDetails">The membership Details.</param>
        /// <param name="user">The user.</param>
        /// <param name="address">The address.</param>
        [OperationContract(Name = "UpdateUserWithDetails")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateUserWithDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdateUser(MembershipDetails membershipDetails, User user, Address address);

        /// <summary>
        /// Updates the user.
        /// </summary>
        /// <param name="userDetails">The user details.</param>
        [OperationContract(Name = "UpdateUser")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateUser")]
        string UpdateUser(UserDetails userDetails);

        /// <summary>
        /// Deactivate User
        /// </summary>
        /// <param name="userId">The user id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeactivateUser/{userId}")]
        void DeleteUser(string userId);

        /// <summary>
        /// Moves the user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        void MoveUser(string userId, string tenantId);

        /// <summary>
        /// Activate User
        /// </summary>
        /// <param name="userId">The user id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ActivateUser/{userId}")]
        void ActivateUser(string userId);

        /// <summary>
        /// Permanently Deletes the user
        /// </summary>
        /// <param name="userIdentifier">The user id.</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteUser/{userIdentifier}")]
        void PermanentDeleteUser(string userIdentifier);

        #endregion

        #region Get User Methods

        /// <summary>
        /// Gets the user details by company code and user name.
        /// </summary>
        /// <param name="companyCode">The company code.</param>
        /// <param name="userName">Name of the user.</param>
        /// <returns>User Details, null if user not found or tenant not active</returns>
        [OperationContract(Name = "GetUserDetailsByCompanyCodeAndUserName")]
        [WebGet(UriTemplate = "/GetUserDetailsByCompanyCode/{userName}/{companyCode}")]
        UserDetails GetUserDetails(string companyCode, string userName);

        /// <summary>
        /// Gets the user details by name and tenant id.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        [OperationContract(Name = "GetUserDetailsByNameAndTenantId")]
        [WebGet(UriTemplate = "/GetUserDetailsByNameAndTenantId/{userName}/{tenantId}")]
        UserDetails GetUserDetailsByName(string userName, string tenantId);

        /// <summary>
        /// Gets the user details by name.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        [OperationContract(Name = "GetUserDetailsByName")]
        [WebGet(UriTemplate = "/GetUserDetailsByName/{userName}")]
        UserDetails GetUserDetailsByName(string userName);

        /// <summary>
        /// Gets the user details by user name.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUserDetailsByUserName/{userName}")]
        UserDetails GetUserDetailsByUserName(string userName);

        /// <summary>
        /// Gets the user details by user id.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        [OperationContract(Name = "GetUserDetailsByUserId")]
        [WebGet(UriTemplate = "/GetUserDetailsByUserId/{userId}")]
        UserDetails GetUserDetailsByUserId(string userId);

        /// <summary>
        /// Gets the user details by user id.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "GetUserDetailsByUserIdAndOperationTenantId")]
        [WebGet(UriTemplate = "/GetUserDetailsById/{userId}/{tenantId}")]
        UserDetails GetUserDetailsByUserId(string userId, string tenantId);

        /// <summary>
        /// Gets the user id by email id.
        /// </summary>
        /// <param name="emailId">The email id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUserIdByEmailId/{emailId}")]
        string GetUserIdByEmailId(string emailId);

        /// <summary>
        /// Gets all user details by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllUserDetailsByTenantId/{tenantId}")]
        Dictionary<string, UserDetails> GetAllUserDetailsByTenantId(string tenantId);

        /// <summary>
        /// Gets the users in role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUsersInRole/{roleId}")]
        Dictionary<string, UserDetails> GetUsersInRole(string roleId);

        /// <summary>
        /// Gets the users in roles.
        /// </summary>
        /// <param name="roleIds">The role ids.</param>
        /// <returns>
        /// Dictionary with Key as roleId and Value as Dictionary of User Details. 
        /// Each inner dictionary contains users who are mapped to the role.
        /// </returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetUsersInRoles")]
        Dictionary<string, Dictionary<string, UserDetails>> GetUsersInRoles(string[] roleIds);

        /// <summary>
        /// Gets the user in privileges.
        /// </summary>
        /// <param name="privilegeIds">The privilege ids.</param>
        /// <returns>Dictionary with Key as privilegeid and value as Dictionary of users who are all mapped to the particular privilege.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetUserInPrivileges")]
        Dictionary<string, Dictionary<string, UserDetails>> GetUserInPrivileges(string[] privilegeIds);

        /// <summary>
        /// Gets the user details.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetUserDetailsByUserIds")]
        Dictionary<string, UserDetails> GetUserDetails(string[] userIds);

        /// <summary>
        /// Gets the user details for share users.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        [OperationContract]
        Dictionary<string, UserDetails> GetUserDetailsForShareUsers(string[] userIds);

        /// <summary>
        /// Gets the user details by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUserDetailsByTenantId/{tenantId}")]
        Dictionary<string, UserDetails> GetUserDetailsByTenantId(string tenantId);

        /// <summary>
        /// Gets the user count by tenant ids.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns>Returns Dictionary with Key as tenantId and Value as Dictionary containing Key as isActive (integer) and Value as UserCount.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetUserCountByTenantIds")]
        Dictionary<string, Dictionary<int, int>> GetUserCountByTenantIds(string[] tenantIds);

        /// <summary>
        /// Gets the user count by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUserCountByTenantId/{tenantId}")]
        Dictionary<bool, int> GetUserCountByTenantId(string tenantId);

        /// <summary>
        /// Search user details in current tenant
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="searchValue">The search value.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, UserDetails> SearchUserDetailsInCurrentTenant(string tenantCode, string searchValue);

        /// <summary>
        /// Search all user details in current tenant
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="searchValue">The search value.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, UserDetails> SearchAllUserDetailsInCurrentTenant(string tenantCode, string searchValue);

        /// <summary>
        /// Search userDetails in other tenants
        /// </summary>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <param name="searchValue">The search value.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, UserDetails> SearchUserDetailsInOtherTenants(string[] tenantCodes, string searchValue);

        /// <summary>
        /// Search all userDetails in other tenants
        /// </summary>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <param name="searchValue">The search value.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, UserDetails> SearchAllUserDetailsInOtherTenants(string[] tenantCodes, string searchValue);

        #endregion
               
        #region User Login Methods

        /// <summary>
        /// Validate User with Company code
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="companyCode">The company code.</param>
        [OperationContract(Name = "ValidateUserWithCompanyCode")]
        [WebGet(UriTemplate = "/ValidateUser/{userName}/{password}/{companyCode}")]
        bool ValidateUser(string userName, string password, string companyCode);

        /// <summary>
        /// Validates the security answer.
        /// </summary>
        /// <param name="companyCode">The company code.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="answer">The answer.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/ValidateSecurityAnswer/{companyCode}/{userName}/{answer}")]
        bool ValidateSecurityAnswer(string companyCode, string userName, string answer);
        
        /// <summary>
        /// Updates the first time log on.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        /// <param name="password">The password.</param>
        /// <param name="securityQuestion">The security question.</param>
        /// <param name="securityAnswer">The security answer.</param>
        /// <param name="firstLogOn">if set to <c>true</c> [first log on].</param>
        [OperationContract(Name = "UpdateFirstTimeLogOnDetails")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateFirstTimeLogOnDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        [Obsolete]
        void UpdateFirstTimeLogOn(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn);


        /// <summary>
        /// Updates the first time log on.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        /// <param name="password">The password.</param>
        /// <param name="securityQuestion">The security question.</param>
        /// <param name="securityAnswer">The security answer.</param>
        /// <param name="firstLogOn">if set to <c>true</c> [first log on].</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateFirstTimeLogOn", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateFirstTimeLogOn(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn, string tenantId);

        /// <summary>
        /// Validate User
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        [OperationContract(Name = "ValidateUser")]
        [WebGet(UriTemplate = "/ValidateUserOld/{userName}/{password}")]
        [Obsolete("Use the other overload provided")]
        bool ValidateUser(string userName, string password);

        #endregion

        #region Password Methods

        /// <summary>
        /// Resets the password by user Ids and Tenant Id.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <param name="password">The password.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "ResetPasswordByUserIdsAndTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/ResetPasswordByUserIdsAndTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        int ResetPassword(string[] userIds, string password, string tenantId);

        /// <summary>
        /// Reset Password
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "ResetPasswordWithTenantId")]        
        [WebInvoke(Method = "POST", UriTemplate = "/ResetPasswordByUserName/{userName}/{tenantId}")]
        void ResetPassword(string userName, string tenantId);

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        [OperationContract(Name = "ResetPassword")]
        [Obsolete("Use the overload with tenantId parameter.")]
        void ResetPassword(string userName);

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="passwordQuestion">The password question.</param>
        /// <param name="passwordAnswer">The password answer.</param>
        [OperationContract(Name = "ResetPasswordWithTenantIdAndQuestionAnswer")]
        [WebInvoke(Method = "POST", UriTemplate = "/ResetPassword/{userName}/{tenantId}/{passwordQuestion}/{passwordAnswer}")]
        void ResetPassword(string userName, string tenantId, string passwordQuestion, string passwordAnswer);

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="passwordQuestion">The password question.</param>
        /// <param name="passwordAnswer">The password answer.</param>
        [OperationContract(Name = "ResetPasswordWithQuestionAnswer")]
        [Obsolete("Use the overload with tenantId parameter.")]
        [WebInvoke(Method = "POST", UriTemplate = "/ResetPassword/{userName}/{passwordQuestion}/{passwordAnswer}")]
        void ResetPassword(string userName, string passwordQuestion, string passwordAnswer);

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        [OperationContract(Name = "ChangePasswordWithTenantId")]        
        [WebInvoke(Method = "POST", UriTemplate = "/ChangePassword/{userName}/{tenantId}/{oldPassword}/{newPassword}")]
        bool ChangePassword(string userName, string tenantId, string oldPassword, string newPassword);

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        [OperationContract(Name = "ChangePassword")]
        [Obsolete("Use the overload with tenantId parameter.")]
        [WebInvoke(Method = "POST", UriTemplate = "/ChangePassword/{userName}/{oldPassword}/{newPassword}")]
        bool ChangePassword(string userName, string oldPassword, string newPassword);
        
        /// <summary>
        /// Generates a new password and send a mail.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        [OperationContract(Name = "ForgotPassword")]
        [Obsolete("Use the overload with tenantId parameter.")]
        [WebInvoke(Method = "POST", UriTemplate = "/ForgotPassword/{userName}")]
        void ForgotPassword(string userName);

        /// <summary>
        /// Generates a new password and send a mail.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "ForgotPasswordWithTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/ForgotPassword/{userName}/{tenantId}")]
        void ForgotPassword(string userName, string tenantId);

        /// <summary>
        /// Gets the password expired user.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPasswordExpiredUser/{tenantId}")]
        Dictionary<string, UserDetails> GetPasswordExpiredUser(string tenantId);

        /// <summary>
        /// Updates the password expiration date.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdatePasswordExpirationDate/{membershipId}/{tenantId}")]
        bool UpdatePasswordExpirationDate(string membershipId, string tenantId);

        /// <summary>
        /// Checks the passwords expired.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/CheckPasswordsExpired/{membershipId}")]
        bool CheckPasswordsExpired(string membershipId);

        /// <summary>
        /// Forces the user password reset.
        /// </summary>
        /// <param name="userIds">The user ids array.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ForceUserPasswordReset", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool ForceUserPasswordReset(string[] userIds);

        /// <summary>
        /// Determines whether [is user password forced for change] [the specified membership id].
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/IsUserPasswordForcedForChange/{membershipId}/{tenantId}")]
        bool IsUserPasswordForcedForChange(string membershipId, string tenantId);

        /// <summary>
        /// Updates the password expiration status.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdatePasswordExpirationStatus")]
        Dictionary<string, MembershipDetails> UpdatePasswordExpirationStatus();

        #endregion

        #region User Account Methods

        /// <summary>
        /// Unlocks the user accounts.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UnLockUserAccounts", BodyStyle = WebMessageBodyStyle.Wrapped)]
        int UnLockUserAccounts(string[] userIds);

        /// <summary>
        /// Locks the user accounts.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/LockUserAccounts", BodyStyle = WebMessageBodyStyle.Wrapped)]
        int LockUserAccounts(string[] userIds);

        /// <summary>
        /// Locks all user accounts.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/LockAllUserAccounts/{tenantId}")]
        int LockAllUserAccounts(string tenantId);

        /// <summary>
        /// UnLocks all user accounts.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UnLockAllUserAccounts/{tenantId}")]
        int UnLockAllUserAccounts(string tenantId);

        #endregion

        #region Old WCF Methods

        /// <summary>
        /// Validates the WCF user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="wcfSharedKey">The WCF shared key.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/ValidateWCFUser/{userName}/{wcfSharedKey}/{tenantId}")]
        bool ValidateWCFUser(string userName, string wcfSharedKey, string tenantId);

        #endregion

        #region Others

        /// <summary>
        /// Gets the user details by email id.
        /// </summary>
        /// <param name="emailId">The email id.</param>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/GetUserDetailsByEmailId/{emailId}")]
        UserDetails GetUserDetailsByEmailId(string emailId);

        /// <summary>
        /// Search User Details
        /// </summary>
        /// <param name="searchParameters">The search parameters.</param>
        /// <returns>Collection of users</returns>
        [OperationContract]
        [ServiceKnownType(typeof(UserDetailsSearchCondition))]
        [WebInvoke(Method = "POST", UriTemplate = "/SearchUserDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, UserDetails> SearchUserDetails(SearchParameters searchParameters);

        /// <summary>
        /// Search Users
        /// </summary>
        /// <param name="searchParameters">The search parameters.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Collection of Users</returns>
        [OperationContract(Name = "SearchUserDetailsByTenantId")]
        [ServiceKnownType(typeof(UserDetailsSearchCondition))]
        [WebInvoke(Method = "POST", UriTemplate = "/SearchUserDetailsByTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, UserDetails> SearchUserDetails(SearchParameters searchParameters, string tenantId);

        /// <summary>
        /// Bulk insert system users
        /// </summary>
        /// <param name="userDetails">List of user details</param>
        /// <returns>success if no error</returns>
        [OperationContract]
        List<UserBulkInsertError> UserDetailsBulkInsert(List<UserDetails> userDetails);

        /// <summary>
        /// Bulk Update users
        /// </summary>
        /// <param name="userDetails">List of UserDetails</param>
        /// <returns>Success if all users updated</returns>
        [OperationContract]
        List<UserBulkInsertError> UserDetailsBulkUpdate(List<UserDetails> userDetails);

        /// <summary>
        /// Gets the online users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/GetOnlineUsers/{tenantId}")]
        Dictionary<string, UserDetails> GetOnlineUsers(string tenantId);

        /// <summary>
        /// Gets the online users count.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/GetOnlineUsersCount/{tenantId}")]
        int GetOnlineUsersCount(string tenantId);

        /// <summary>
        /// Gets the online users count for tenants.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetOnlineUsersCountForTenants")]
        Dictionary<string, int> GetOnlineUsersCountForTenants(string[] tenantIds);

        /// <summary>
        /// Gets the name of the user for audit.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetUserNameForAudit")]
        Dictionary<string, string> GetUserNameForAudit(string[] userIds);

        #region User Registration

        /// <summary>
        /// Registers the user.
        /// </summary>
        /// <param name="user">The user.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RegisterUser")]
        string RegisterUser(UserRegistrationDTO user);

        /// <summary>
        /// Approves the users.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ApproveUsers")]
        int ApproveUsers(string[] userIds);

        #endregion

        #endregion
    }
}
