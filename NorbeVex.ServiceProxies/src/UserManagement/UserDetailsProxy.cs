using System;
using System.Collections.Generic;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.ServiceProxies.UserManagement
{
  /// <summary>
  /// A static facade with no state of its own. Each member resolves IUserDetailsService from the
  /// ServiceLocator at call time and forwards its arguments unchanged, in the same order. Swapping
  /// the registered service therefore affects every later call, with no restart of this class. No
  /// member checks for null or empty input or catches exceptions here, so validation and failures
  /// come from the resolved service.
  /// </summary>
  public static class UserDetailsProxy
  {

        /// <summary>
        /// Adds the user.
        /// </summary>
        /// <param name="membershipDetails">
        /// The membership details.
        /// </param>
        /// <param name="address">
        /// The address.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <returns>
        /// return user id if successfully saves
        /// </returns>
        public static string AddUser(
            MembershipDetails membershipDetails, 
            Address address, 
            NorbeVex.Model.UserManagement.User user, 
            string tenantId)
        {
            // The tenant id is passed alongside the separate membership, address and user parts.
            // The returned string is handed back as the service produced it, so callers must
            // handle whatever the service returns when the add fails.
            return ServiceLocator.Resolve<IUserDetailsService>().AddUser(membershipDetails, address, user, tenantId);
        }

        /// <summary>
        /// Adds the user.
        /// </summary>
        /// <param name="userDetails">
        /// The user details.
        /// </param>
        /// <returns>
        /// return user id if successfully saves
        /// </returns>
        public static string AddUser(UserDetails userDetails)
        {
          // This overload takes the combined UserDetails object instead of the three separate
          // parts and has no tenant argument.
          return ServiceLocator.Resolve<IUserDetailsService>().AddUser(userDetails);
        }

      /// <summary>
      /// Updates the user.
      /// </summary>
      /// <param name="membershipDetails">
      /// The membership details.
      /// </param>
      /// <param name="user">
      /// The user.
      /// </param>
      /// <param name="address">
      /// The address.
      /// </param>
      public static string UpdateUser(
            MembershipDetails membershipDetails,  
            NorbeVex.Model.UserManagement.User user   , 
            Address address)
        {
          // The parameter order here is membership, user, address, which differs from the AddUser
          // order of membership, address, user. Keep the forwarded order exactly as written when
          // editing either overload.
          return ServiceLocator.Resolve<IUserDetailsService>().UpdateUser(membershipDetails, user,address);
        }

        /// <summary>
        /// Updates the user.
        /// </summary>
        /// <param name="userDetails">
        /// The user details.
        /// </param>
        /// <returns>return user identifier if successfully updated</returns>
        public static string UpdateUser(UserDetails userDetails)
        {
          return ServiceLocator.Resolve<IUserDetailsService>().UpdateUser(userDetails);
        }

      /// <summary>
      /// Deletes the user.
      /// </summary>
      /// <param name="userIdentifier">
      /// The user identifier.
      /// </param>
      public static void DeleteUser(string userIdentifier)
        {
          // This is a separate call from PermanentDeleteUser below; the two are not
          // interchangeable even though both take only the identifier.
          ServiceLocator.Resolve<IUserDetailsService>().DeleteUser(userIdentifier);
        }

        /// <summary>
        /// Moves the user.
        /// </summary>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public static void MoveUser(string userId, string tenantId)
        {
          // The argument order is user id first, then target tenant id. Both are strings, so the
          // compiler will not catch them being swapped.
          ServiceLocator.Resolve<IUserDetailsService>().MoveUser(userId,tenantId);
        }

      /// <summary>
      /// Activates the user.
      /// </summary>
      /// <param name="userId">
      /// The user id.
      /// </param>
        public static void ActivateUser(string userId)
        {
          ServiceLocator.Resolve<IUserDetailsService>().ActivateUser(userId);
        }

        /// <summary>
        /// Permanents the delete user.
        /// </summary>
        /// <param name="userIdentifier">
        /// The user identifier.
        /// </param>
      public static void PermanentDeleteUser(string userIdentifier)
      {
        // This forwards to a distinct service member from DeleteUser. Choose between them
        // deliberately, because the proxy adds no confirmation or guard of its own.
        ServiceLocator.Resolve<IUserDetailsService>().PermanentDeleteUser(userIdentifier);
      }

      /// <summary>
      /// Gets the user details.
      /// </summary>
      /// <param name="companyCode">
      /// The company code.
      /// </param>
      /// <param name="userName">
      /// Name of the user.
      /// </param>
      public static UserDetails GetUserDetails(string companyCode,  string userName)
        {
          // This lookup is keyed by company code and user name, in that order.
          // GetUserDetailsByName below takes user name and tenant id in the reverse position.
          return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetails(companyCode,userName);
        }

      /// <summary>
      /// Gets the name of the user.
      /// </summary>
      /// <param name="userIDs">
      /// The user I ds.
      /// </param>
      public static Dictionary<string, string> GetUserNameForAudit(string[] userIDs)
      {
        // The result maps string keys to string values as built by the service. The array is
        // forwarded as given, so duplicate or null entries reach the service untouched.
        return ServiceLocator.Resolve<IUserDetailsService>().GetUserNameForAudit(userIDs);
      }

      /// <summary>
      /// Gets the user details by name.
      /// </summary>
      /// <param name="userName">
      /// Name of the user.
      /// </param>
      /// <param name="tenantId">
      /// The tenant id.
      /// </param>
        public static UserDetails GetUserDetailsByName(string userName, string tenantId)
        {
          // User name comes first and tenant id second. The single-argument overload below omits
          // the tenant entirely.
          return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsByName(userName,tenantId);
        }

        /// <summary>
        /// Gets the user details by user name.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        public static UserDetails GetUserDetailsByName(string userName)
        {
          return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsByName(userName);
        }

        /// <summary>
        /// Gets the user details by user id.
        /// </summary>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <returns>Return the userDetails object</returns>
        public static UserDetails GetUserDetailsByUserId(string userId)
        {
          // This overload has no tenant argument; use the two-argument form when the tenant must
          // be fixed by the caller.
          return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsByUserId(userId);
        }

        /// <summary>
        /// Gets the user details by user id.
        /// </summary>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <returns>user details object</returns>
        public static UserDetails GetUserDetailsByUserId(string userId, string tenantId)
        {
          return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsByUserId(userId, tenantId);
        }

      /// <summary>
      /// Gets the user identifier by email id.
      /// </summary>
      /// <param name="emailId">
      /// The email id.
      /// </param>
      public static string  GetUserIdByEmailId(string emailId)
      {
        // This returns only the identifier string. GetUserDetailsByEmailId returns the full
        // details object for the same input.
        return ServiceLocator.Resolve<IUserDetailsService>().GetUserIdByEmailId(emailId);
      }

      /// <summary>
      /// Gets all user details by tenant id.
      /// </summary>
      /// <param name="tenantId">
      /// The tenant id.
      /// </param>
      public static Dictionary<string, UserDetails> GetAllUserDetailsByTenantId(string tenantId)
      {
        // GetUserDetailsByTenantId further down also takes a tenant id and returns the same
        // dictionary type but calls a different service member. Keep each proxy mapped to its own
        // member.
        return ServiceLocator.Resolve<IUserDetailsService>().GetAllUserDetailsByTenantId(tenantId);
      }

      /// <summary>
      /// Gets the users in role.
      /// </summary>
      /// <param name="roleId">
      /// The role id.
      /// </param>
      public static Dictionary<string, UserDetails> GetUsersInRole(string roleId)
      {
        return ServiceLocator.Resolve<IUserDetailsService>().GetUsersInRole(roleId);
      }

      /// <summary>
      /// Gets the users in roles.
      /// </summary>
      /// <param name="roleIds">
      /// The role ids.
      /// </param>
      public static Dictionary<string, Dictionary<string, UserDetails>> GetUsersInRoles(string[] roleIds)
      {
        // The outer dictionary is keyed by string and holds one inner user dictionary per entry.
        // Each member of roleIds is forwarded in a single call.
        return ServiceLocator.Resolve<IUserDetailsService>().GetUsersInRoles(roleIds);
      }

        /// <summary>
        /// Gets the user details by privilege.
        /// </summary>
        /// <param name="privilegeIds">
        /// The privilege ids.
        /// </param>
        public static Dictionary<string, Dictionary<string, UserDetails>> GetUserInPrivileges(string[] privilegeIds)
        {
            // This has the same nested shape as GetUsersInRoles but is keyed from privilege ids.
            return ServiceLocator.Resolve<IUserDetailsService>().GetUserInPrivileges(privilegeIds);
        }

      /// <summary>
      /// Gets the user details.
      /// </summary>
      /// <param name="userIds">
      /// The user ids.
      /// </param>
        public static Dictionary<string, UserDetails> GetUserDetails(string[] userIds)
        {
          // This overload shares its name with the two-string GetUserDetails above. It is chosen
          // by the string[] parameter and returns a dictionary rather than a single object.
          return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetails(userIds);
        }

        /// <summary>
        /// Gets the user details for share users.
        /// </summary>
        /// <param name="userIds">The user id.</param>
        public static Dictionary<string, UserDetails> GetUserDetailsForShareUsers(string[] userIds)
        {
            // This calls a different service member from GetUserDetails(string[]) even though the
            // signatures match. Do not merge the two.
            return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsForShareUsers(userIds);
        }

      /// <summary>
      /// Gets the user details by tenant id.
      /// </summary>
      /// <param name="tenantId">
      /// The tenant id.
      /// </param>
      public static Dictionary<string, UserDetails> GetUserDetailsByTenantId(string tenantId)
      {
        return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsByTenantId(tenantId);
      }

        /// <summary>
        /// Gets the user count by tenant ids.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        public static Dictionary<string, Dictionary<int, int>> GetUserCountByTenantIds(string[] tenantIds)
        {
            // The result has a nested integer-to-integer map per string key. The meaning of the
            // inner keys is defined by the service, not here.
            return ServiceLocator.Resolve<IUserDetailsService>().GetUserCountByTenantIds(tenantIds);
        }

        /// <summary>
        /// Gets the user count by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public static Dictionary<bool, int> GetUserCountByTenantId(string tenantId)
        {
            // The single-tenant count is keyed by bool, a different shape from the multi-tenant
            // form above. Callers cannot treat one as a slice of the other.
            return ServiceLocator.Resolve<IUserDetailsService>().GetUserCountByTenantId(tenantId);
        }

        /// <summary>
        /// Searches the user details in current tenant.
        /// </summary>
        /// <param name="tenantCode">
        /// The tenant code.
        /// </param>
        /// <param name="searchValue">
        /// The search value.
        /// </param>
       public static Dictionary<string, UserDetails> SearchUserDetailsInCurrentTenant(string tenantCode, string searchValue )
        {
          // The Search and SearchAll variants call separate service members with identical
          // arguments. Keep each one bound to its own member.
          return ServiceLocator.Resolve<IUserDetailsService>().SearchUserDetailsInCurrentTenant(tenantCode, searchValue);
        }

      /// <summary>
      /// Searches the all user details in current tenant.
      /// </summary>
      /// <param name="tenantCode">
      /// The tenant code.
      /// </param>
      /// <param name="searchValue">
      /// The search value.
      /// </param>
      public static Dictionary<string, UserDetails> SearchAllUserDetailsInCurrentTenant(string tenantCode, string searchValue)
       {
         return ServiceLocator.Resolve<IUserDetailsService>().SearchAllUserDetailsInCurrentTenant(tenantCode, searchValue);
       }


        /// <summary>
        /// Searches the user details in other tenants.
        /// </summary>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <param name="searchValue">The search value.</param>
        public static Dictionary<string, UserDetails> SearchUserDetailsInOtherTenants(string[] tenantCodes, string searchValue)
        {
            // An array of tenant codes is forwarded in one call, alongside a single search value.
            return ServiceLocator.Resolve<IUserDetailsService>().SearchUserDetailsInOtherTenants(tenantCodes, searchValue);
        }

        /// <summary>
        /// Searches the all user details in other tenants.
        /// </summary>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <param name="searchValue">The search value.</param>
        public static Dictionary<string, UserDetails> SearchAllUserDetailsInOtherTenants(string[] tenantCodes, string searchValue)
        {
            return ServiceLocator.Resolve<IUserDetailsService>().SearchAllUserDetailsInOtherTenants(tenantCodes, searchValue);
        }

      /// <summary>
      /// Validates the user.
      /// </summary>
      /// <param name="userName">
      /// Name of the user.
      /// </param>
      /// <param name="password">
      /// The password.
      /// </param>
      /// <param name="companyCode">
      /// The company code.
      /// </param>
      public static bool ValidateUser(string userName, string password, string companyCode)
      {
        // This three-argument form adds a company code. The two-argument overload below omits it,
        // and both return the service's bool directly.
        return ServiceLocator.Resolve<IUserDetailsService>().ValidateUser(userName, password, companyCode);
      }

        /// <summary>
        /// Updates the first time log on.
        /// </summary>
        /// <param name="membershipId">
        /// The membership id.
        /// </param>
        /// <param name="password">
        /// The password.
        /// </param>
        /// <param name="securityQuestion">
        /// The security question.
        /// </param>
        /// <param name="securityAnswer">
        /// The security answer.
        /// </param>
        /// <param name="firstLogOn">
        /// if set to <c>true</c> [first log on].
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public static void UpdateFirstTimeLogOn(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn, string tenantId)
        {
             // The firstLogOn flag and the security question and answer are forwarded as given.
             // UpdateUserPassword reuses this member with fixed values.
             ServiceLocator.Resolve<IUserDetailsService>().UpdateFirstTimeLogOn(membershipId, password, securityQuestion, securityAnswer, firstLogOn, tenantId);
        }

      /// <summary>
      /// Validates the user.
      /// </summary>
      /// <param name="userName">
      /// Name of the user.
      /// </param>
      /// <param name="password">
      /// The password.
      /// </param>
      public static bool ValidateUser(string userName, string password)
      {
          return ServiceLocator.Resolve<IUserDetailsService>().ValidateUser(userName, password);
      } 

      /// <summary>
      /// Validates the security answer.
      /// </summary>
      /// <param name="companyCode">
      /// The company code.
      /// </param>
      /// <param name="userName">
      /// Name of the user.
      /// </param>
      /// <param name="answer">
      /// The answer.
      /// </param>
      public static bool ValidateSecurityAnswer(string companyCode, string userName, string answer)
      {
        return ServiceLocator.Resolve<IUserDetailsService>().ValidateSecurityAnswer(companyCode, userName, answer);
      }

      /// <summary>
      /// Resets the password.
      /// </summary>
      /// <param name="userIds">
      /// The user ids.
      /// </param>
      /// <param name="password">
      /// The password.
      /// </param>
      /// <param name="tenantId">
      /// The tenant Id.
      /// </param>
      public static int ResetPassword(string[] userIds, string password, string tenantId)
      {
        // Only the many-user form returns an int. The other ResetPassword overloads return
        // nothing, so the caller gets no count from them.
        return ServiceLocator.Resolve<IUserDetailsService>().ResetPassword(userIds, password, tenantId);
      }


        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public static void ResetPassword(string userName, string tenantId)
        {
            ServiceLocator.Resolve<IUserDetailsService>().ResetPassword(userName, tenantId);
        }

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        public static void ResetPassword(string userName)
        {
          ServiceLocator.Resolve<IUserDetailsService>().ResetPassword(userName);
        }

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="passwordQuestion">
        /// The password question.
        /// </param>
        /// <param name="passwodAnswer">
        /// The passwod answer.
        /// </param>
        public static void ResetPassword(string userName, string tenantId, string passwordQuestion, string passwodAnswer)
        {
          // With both string parameters, the argument order is user name, tenant id, question,
          // answer. The three-argument overload below drops the tenant id, and because all
          // parameters are strings, the overloads are distinguished only by their count.
          ServiceLocator.Resolve<IUserDetailsService>().ResetPassword(userName, tenantId,passwordQuestion,passwodAnswer );
        }

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        /// <param name="passwordQuestion">
        /// The password question.
        /// </param>
        /// <param name="passwodAnswer">
        /// The passwod answer.
        /// </param>
        public static void ResetPassword(string userName,  string passwordQuestion, string passwodAnswer)
        {
            ServiceLocator.Resolve<IUserDetailsService>().ResetPassword(userName, passwordQuestion, passwodAnswer);
        }

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="oldPassword">
        /// The old password.
        /// </param>
        /// <param name="newPassword">
        /// The new password.
        /// </param>
        public static bool ChangePassword(string userName, string tenantId, string oldPassword, string newPassword)
        {
            // The tenant id sits between the user name and the old password. A misordered call
            // still compiles, since every parameter is a string.
            return ServiceLocator.Resolve<IUserDetailsService>().ChangePassword(userName, tenantId, oldPassword, newPassword);
        }

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        /// <param name="oldPassword">
        /// The old password.
        /// </param>
        /// <param name="newPassword">
        /// The new password.
        /// </param>
        public static bool ChangePassword(string userName, string oldPassword, string newPassword)
        {
          return ServiceLocator.Resolve<IUserDetailsService>().ChangePassword(userName,oldPassword,newPassword);
        }

        /// <summary>
        /// Forgots the password.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        public static void ForgotPassword(string userName)
        {
            ServiceLocator.Resolve<IUserDetailsService>().ForgotPassword(userName);
        }

        /// <summary>
        /// Forgots the password.
        /// </summary>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public static void ForgotPassword(string userName, string tenantId)
        {
            // This is the tenant-scoped form. The one-argument overload above forwards the user
            // name alone.
            ServiceLocator.Resolve<IUserDetailsService>().ForgotPassword(userName, tenantId);
        }

      /// <summary>
      /// Searches the user details.
      /// </summary>
      /// <param name="searchParameters">
      /// The search parameters.
      /// </param>
      public static Dictionary<string, UserDetails> SearchUserDetails(SearchParameters searchParameters)
      {
        return ServiceLocator.Resolve<IUserDetailsService>().SearchUserDetails(searchParameters);
      }

      /// <summary>
      /// Searches the user details.
      /// </summary>
      /// <param name="searchParameters">
      /// The search parameters.
      /// </param>
      /// <param name="tenantId">
      /// The tenant id.
      /// </param>
      public static Dictionary<string, UserDetails> SearchUserDetails(SearchParameters searchParameters, string tenantId)
      {
        // The tenant id overload adds scope. The parameters object is forwarded unchanged in both
        // forms.
        return ServiceLocator.Resolve<IUserDetailsService>().SearchUserDetails(searchParameters, tenantId);
      }

        /// <summary>
        /// Users the details bulk insert.
        /// </summary>
        /// <param name="userDetails">
        /// The user details.
        /// </param>
      public static List<UserBulkInsertError> UserDetailsBulkInsert(List<UserDetails> userDetails)
      {
        // The service's list of UserBulkInsertError is returned as is, so any per-row failures
        // surface through that list.
        return ServiceLocator.Resolve<IUserDetailsService>().UserDetailsBulkInsert(userDetails);
      }

        /// <summary>
        /// Users the details bulk update.
        /// </summary>
        /// <param name="userDetails">
        /// The user details.
        /// </param>
      public static List<UserBulkInsertError> UserDetailsBulkUpdate(List<UserDetails> userDetails)
      {
        // The update path also reports through UserBulkInsertError, the same type as the insert
        // path.
        return ServiceLocator.Resolve<IUserDetailsService>().UserDetailsBulkUpdate(userDetails); 
      }

        /// <summary>
        /// Updates the user password.
        /// </summary>
        /// <param name="membershipId">
        /// The membership id.
        /// </param>
        /// <param name="password">
        /// The password.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public static void UpdateUserPassword(string membershipId, string password, string tenantId)
        {
            // This routes through the first-time log-on update rather than a separate password
            // call. It passes an empty security question, an empty security answer and false for
            // the first-log-on flag, so only the membership id, password and tenant id carry
            // caller data. Changing these three fixed arguments changes what a plain password
            // update sends to the service.
            ServiceLocator.Resolve<IUserDetailsService>().UpdateFirstTimeLogOn(membershipId, password, string.Empty, string.Empty, false, tenantId);
        }
      /// <summary>
      /// Unlocks the user accounts.
      /// </summary>
      /// <param name="userIds">
      /// The user ids.
      /// </param>
        public static int UnLockUserAccounts(string[] userIds)
        {
            // The int result is passed back unchanged from the service.
            return ServiceLocator.Resolve<IUserDetailsService>().UnLockUserAccounts(userIds);
        }

      /// <summary>
      /// Locks the user accounts.
      /// </summary>
      /// <param name="userIds">
      /// The user ids.
      /// </param>
        public static int LockUserAccounts(string[] userIds)
        {
          return ServiceLocator.Resolve<IUserDetailsService>().LockUserAccounts(userIds);
        }

        /// <summary>
        /// Locks all user accounts.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public static int LockAllUserAccounts(string tenantId)
        {
          // The lock-all and unlock-all calls act per tenant id rather than on a list of user ids.
          return ServiceLocator.Resolve<IUserDetailsService>().LockAllUserAccounts(tenantId);
        }

        /// <summary>
        /// Unlocks all user accounts.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public static int UnLockAllUserAccounts(string tenantId)
        {
          return ServiceLocator.Resolve<IUserDetailsService>().UnLockAllUserAccounts(tenantId);
        }

        /// <summary>
        /// Forces the user password reset.
        /// </summary>
        /// <param name="userIds">
        /// The user ids.
        /// </param>
        public static bool ForceUserPasswordReset(string[] userIds)
        {
            // This returns a single bool for the whole array, not a result for each user.
            return ServiceLocator.Resolve<IUserDetailsService>().ForceUserPasswordReset(userIds);
        }

        /// <summary>
        /// Determines whether [is user password forced for change] [the specified membership id].
        /// </summary>
        /// <param name="membershipId">
        /// The membership id.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public static bool IsUserPasswordForcedForChange(string membershipId, string tenantId)
        {
            // This is keyed by membership id and tenant id, the same pair UpdateFirstTimeLogOn
            // takes.
            return ServiceLocator.Resolve<IUserDetailsService>().IsUserPasswordForcedForChange(membershipId, tenantId);
        }

        /// <summary>
        /// Updates the password expiry.
        /// </summary>
        public static void UpdatePasswordExpiry()
        {
            // The proxy is named UpdatePasswordExpiry, but the service member it calls is
            // UpdatePasswordExpirationStatus. It takes no tenant or user argument, so whatever
            // scope the service applies is the only one available through this entry point.
            ServiceLocator.Resolve<IUserDetailsService>().UpdatePasswordExpirationStatus();
        }


        /// <summary>
        /// Gets the user details by email id.
        /// </summary>
        /// <param name="emailId">The email identifier.</param>
        public static UserDetails GetUserDetailsByEmailId(string emailId)
        {
            return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsByEmailId(emailId);
        }

      /// <summary>
      /// Gets the user details by user name.
      /// </summary>
      /// <param name="userName">
      /// Name of the user.
      /// </param>
      public static UserDetails GetUserDetailsByUserName(string userName)
      {
        // This calls a different service member from the one-argument GetUserDetailsByName,
        // despite the matching input.
        return ServiceLocator.Resolve<IUserDetailsService>().GetUserDetailsByUserName(userName);
      }

      /// <summary>
      /// Gets the online users.
      /// </summary>
      /// <param name="tenantId">
      /// The tenant id.
      /// </param>
      public static Dictionary<string, UserDetails> GetOnlineUsers(String tenantId) 
      {
          return ServiceLocator.Resolve<IUserDetailsService>().GetOnlineUsers(tenantId);
      }

      /// <summary>
      /// Gets the online users count.
      /// </summary>
      /// <param name="tenantId">
      /// The tenant id.
      /// </param>
      public static int GetOnlineUsersCount(string tenantId)
      {
          return ServiceLocator.Resolve<IUserDetailsService>().GetOnlineUsersCount(tenantId);
      }

      /// <summary>
      /// Gets the online users count for tenants.
      /// </summary>
      /// <param name="tenantIds">
      /// The tenant ids.
      /// </param>
      public static Dictionary<string, int> GetOnlineUsersCountForTenants(String[] tenantIds)
      {
          // Counts come back in a string-keyed dictionary for the whole array, from one service
          // call.
          return ServiceLocator.Resolve<IUserDetailsService>().GetOnlineUsersCountForTenants(tenantIds);
      }

      /// <summary>
      /// Registers the user.
      /// </summary>
      /// <param name="user">
      /// The user.
      /// </param>
      public static string RegisterUser(UserRegistrationDTO user)
      {
          // This takes a registration DTO rather than UserDetails. The returned string is whatever
          // the service produces.
          return ServiceLocator.Resolve<IUserDetailsService>().RegisterUser(user);
      }

      /// <summary>
      /// Approves the users.
      /// </summary>
      /// <param name="userIds">
      /// The user ids.
      /// </param>
      public static int ApproveUsers(string[] userIds)
      {
          // The int result comes straight from the service.
          return ServiceLocator.Resolve<IUserDetailsService>().ApproveUsers(userIds);
      }
  }
}
