/*
 * Each public method turns an empty tenant id into the caller's tenant before any data access, and
 * gets a data access object from DALImplementationFactory at the moment of use. Passwords and
 * answers are always encrypted under the tenant they are stored and compared in, so a comparison
 * is between encrypted values. After a write that changes a membership, most methods remove that
 * membership from MembershipCacheService, and only once the store call has returned. Sign-in,
 * security-answer and reset methods record failed attempts on the membership. The bulk methods run
 * AddUser or UpdateUser for each user and gather the failures.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using NorbeVex.DAL;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.DAL.UserManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Exceptions;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;

namespace NorbeVex.Services.UserManagement
{
    /// <summary>
    /// The users of the tenants: their user, membership and address rows through the user
    /// details, membership and user DALs. A tenant id that is not given is the current user's
    /// tenant; a company code is a tenant's code string. Passwords and security answers are kept
    /// as the password encryption service encrypts them for the tenant, so a password is checked
    /// by looking the membership up with its encrypted form.
    /// </summary>
    public class UserDetailsService : IUserDetailsService
    {
        #region Add, update and delete

        /// <summary>
        /// The tenant id is written onto the user before the call to the other overload; a null or
        /// empty one is changed to the caller's tenant there, so this overload never stores an
        /// empty tenant.
        /// </summary>
        public string AddUser(MembershipDetails membershipDetails, Address address, User user, string tenantId)
        {
            Guard.Null("user", user);
            user.TenantId = tenantId;
            return AddUser(new UserDetails { MembershipDetails = membershipDetails, Address = address, User = user });
        }

        /// <summary>
        /// Adds the user with its membership and address. A user without a password gets the
        /// configured default password, or a generated one when the configuration says so; the
        /// confirmation mail carries it when the "SendConfirmation" setting is on.
        /// </summary>
        public string AddUser(UserDetails userDetails)
        {
            Guard.Null("userDetails", userDetails);
            Guard.Null("userDetails.User", userDetails.User);
            Guard.Null("userDetails.MembershipDetails", userDetails.MembershipDetails);
            Guard.NullOrEmpty("userDetails.MembershipDetails.UserName", userDetails.MembershipDetails.UserName);

            // The resolved tenant goes on both the user and the membership; the membership's
            // TenantCode gets the tenant id, not the tenant's code string.
            string tenantId = TenantOrCurrent(userDetails.User.TenantId);
            userDetails.User.TenantId = tenantId;
            userDetails.MembershipDetails.TenantCode = tenantId;
            // Duplicates are checked before anything is written, so a taken user name or email id
            // throws and nothing is stored.
            CheckDuplicates(userDetails.MembershipDetails, tenantId);

            // The plain password stays in this local so the confirmation mail can carry it; the
            // membership only ever holds the encrypted form.
            string password = userDetails.MembershipDetails.Password;
            if (string.IsNullOrEmpty(password))
            {
                // A generated password is used when the configuration asks for one or no default
                // is set. For example, auto-generate off with a default of "X" gives "X";
                // auto-generate off with no default still gives a generated password.
                password = ConfigHelper.AutoGenerateUserPassword || string.IsNullOrEmpty(ConfigHelper.DefaultUserPassword)
                    ? new PasswordGenerator().GeneratePassword()
                    : ConfigHelper.DefaultUserPassword;
            }

            userDetails.MembershipDetails.Password = Encrypt(tenantId, password);
            // A status left null means active; an explicit false is kept.
            userDetails.MembershipDetails.Status = userDetails.MembershipDetails.Status ?? true;
            userDetails.User.Status = userDetails.User.Status ?? true;
            // CreatedBy is the signed-in caller, not the user being added.
            userDetails.User.CreatedBy = UserIdentity.UserId;
            userDetails.User.CreatedOn = DateTime.Now;

            try
            {
                // Only a DbException is turned into a UserDetailException. The user is stored
                // before the mail step, so an exception from the mail that is not a DbException
                // reaches the caller after the user already exists.
                string userId = UserDetailDAL.Create(new DataCreateRequest(userDetails, tenantId));
                // The mail goes only when the setting parses as a boolean true; a missing or
                // unparsable value leaves it off.
                if (IsSettingOn(MembershipConstants.SendConfirmationKey))
                {
                    SendEmailHelper.SendConfirmationMail(userDetails, ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId), password);
                }
                return userId;
            }
            catch (DbException exception)
            {
                throw new UserDetailException("Exception while adding the user " + userDetails.MembershipDetails.UserName, exception);
            }
        }

        /// <summary>
        /// Same path as AddUser, with its tenant defaulting, duplicate checks and optional mail.
        /// </summary>
        public string CreateCommonTenantUser(UserDetails userDetails)
        {
            return AddUser(userDetails);
        }

        public string UpdateUser(MembershipDetails membershipDetails, User user, Address address)
        {
            return UpdateUser(new UserDetails { MembershipDetails = membershipDetails, User = user, Address = address });
        }

        /// <summary>
        /// Updates the user; a password given with it is stored encrypted, none keeps the old one.
        /// </summary>
        public string UpdateUser(UserDetails userDetails)
        {
            Guard.Null("userDetails", userDetails);
            Guard.Null("userDetails.User", userDetails.User);
            Guard.Null("userDetails.MembershipDetails", userDetails.MembershipDetails);
            // The user id is required here, unlike AddUser, because the update is addressed by it.
            Guard.NullOrEmpty("userDetails.User.UserId", userDetails.User.UserId);

            // Unlike AddUser, the user's own TenantId is not overwritten; only the membership gets
            // the resolved tenant.
            string tenantId = TenantOrCurrent(userDetails.User.TenantId);
            userDetails.MembershipDetails.TenantCode = tenantId;
            CheckDuplicates(userDetails.MembershipDetails, tenantId);
            // The password is encrypted as given, so it must arrive in plain form; an already
            // encrypted value would be encrypted a second time.
            if (!string.IsNullOrEmpty(userDetails.MembershipDetails.Password))
            {
                userDetails.MembershipDetails.Password = Encrypt(tenantId, userDetails.MembershipDetails.Password);
            }
            userDetails.User.UpdatedBy = UserIdentity.UserId;
            userDetails.User.UpdatedOn = DateTime.Now;

            try
            {
                UserDetailDAL.Update(new DataUpdateRequest(userDetails.User.UserId, userDetails, tenantId));
                // The cache entry is cleared only after the update returns, using the membership
                // id supplied in the request, so the next read loads the new row.
                MembershipCacheService.RemoveMembershipById(userDetails.MembershipDetails.MembershipId);
                return userDetails.User.UserId;
            }
            catch (DbException exception)
            {
                throw new UserDetailException("Exception while updating the user " + userDetails.User.UserId, exception);
            }
        }

        /// <summary>
        /// Deactivates the user and its membership.
        /// </summary>
        public void DeleteUser(string userId)
        {
            // The user is loaded first so that the tenant and membership id come from the stored
            // row rather than the caller; an unknown id throws UserDetailException.
            UserDetails userDetails = GetExistingUser(userId);
            UserDetailDAL.SoftDelete(new DataDeleteRequest(userId, userDetails, userDetails.User.TenantId));
            MembershipCacheService.RemoveMembershipById(userDetails.User.MembershipId);
        }

        public void MoveUser(string userId, string tenantId)
        {
            // Both ids are used as given: the tenant is not defaulted to the caller's and the user
            // is not looked up first.
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("tenantId", tenantId);
            MembershipDAL.MoveUser(userId, tenantId);
        }

        public void ActivateUser(string userId)
        {
            UserDetails userDetails = GetExistingUser(userId);
            // The user row and the membership are activated by two separate calls, and the cache
            // is cleared after both.
            UserDAL.ActivateUser(userId);
            MembershipDAL.ActivateMemberShip(userDetails.User.MembershipId);
            MembershipCacheService.RemoveMembershipById(userDetails.User.MembershipId);
        }

        /// <summary>
        /// Removes the user with its membership and address.
        /// </summary>
        public void PermanentDeleteUser(string userIdentifier)
        {
            UserDetails userDetails = GetExistingUser(userIdentifier);
            // Delete, where DeleteUser calls SoftDelete; the same stored tenant and membership id
            // are used for the request and the cache removal.
            UserDetailDAL.Delete(new DataDeleteRequest(userIdentifier, userDetails, userDetails.User.TenantId));
            MembershipCacheService.RemoveMembershipById(userDetails.User.MembershipId);
        }

        #endregion

        #region Read

        public UserDetails GetUserDetails(string companyCode, string userName)
        {
            // The company code becomes a tenant id through the tenant details DAL; an empty code
            // is refused by the guard before that lookup.
            return GetUserDetailsByName(userName, TenantIdOfCode(companyCode));
        }

        /// <summary>
        /// The user of the tenant with the user name, or null.
        /// </summary>
        public UserDetails GetUserDetailsByName(string userName, string tenantId)
        {
            Guard.NullOrEmpty("userName", userName);
            tenantId = TenantOrCurrent(tenantId);
            // The membership is found first; when there is none, null is returned without
            // searching user details, and when there is one it is handed to the DAL along with the
            // search.
            MembershipDetails membership = FindMembership(userName, tenantId, null);
            if (membership == null)
            {
                return null;
            }
            return UserDetailDAL.GetUserDetailsByName(new DataSearchRequest(new UserDetailsSearchCondition { UserName = userName, TenantId = tenantId }, tenantId), membership);
        }

        public UserDetails GetUserDetailsByName(string userName)
        {
            // Both this overload and GetUserDetailsByUserName search the caller's tenant.
            return GetUserDetailsByName(userName, null);
        }

        public UserDetails GetUserDetailsByUserName(string userName)
        {
            return GetUserDetailsByName(userName, null);
        }

        public UserDetails GetUserDetailsByUserId(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            // No tenant is passed, unlike the overload below that narrows the fetch to one tenant.
            return UserDetailDAL.Fetch(new DataFetchRequest(userId));
        }

        public UserDetails GetUserDetailsByUserId(string userId, string tenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            return UserDetailDAL.Fetch(new DataFetchRequest(userId, tenantId));
        }

        public string GetUserIdByEmailId(string emailId)
        {
            Guard.NullOrEmpty("emailId", emailId);
            return UserDetailDAL.GetUserIdByEmailId(emailId);
        }

        public UserDetails GetUserDetailsByEmailId(string emailId)
        {
            string userId = GetUserIdByEmailId(emailId);
            // Two lookups: email to user id, then user id to details; no id found gives null.
            return string.IsNullOrEmpty(userId) ? null : GetUserDetailsByUserId(userId);
        }

        /// <summary>
        /// Every user of the tenant, active or not.
        /// </summary>
        public Dictionary<string, UserDetails> GetAllUserDetailsByTenantId(string tenantId)
        {
            return Search(new UserDetailsSearchCondition { TenantId = TenantOrCurrent(tenantId) }, TenantOrCurrent(tenantId));
        }

        /// <summary>
        /// The active users of the tenant.
        /// </summary>
        public Dictionary<string, UserDetails> GetUserDetailsByTenantId(string tenantId)
        {
            return Search(new UserDetailsSearchCondition { TenantId = TenantOrCurrent(tenantId), Status = true }, TenantOrCurrent(tenantId));
        }

        public Dictionary<string, UserDetails> GetUserDetails(string[] userIds)
        {
            // An empty or null list is answered without a DAL call, and a null result from the DAL
            // becomes an empty dictionary so callers can always enumerate.
            if (userIds == null || userIds.Length == 0)
            {
                return new Dictionary<string, UserDetails>();
            }
            return UserDetailDAL.Search(new DataSearchRequest(userIds)) ?? new Dictionary<string, UserDetails>();
        }

        public Dictionary<string, UserDetails> GetUserDetailsForShareUsers(string[] userIds)
        {
            return GetUserDetails(userIds);
        }

        public Dictionary<string, UserDetails> GetUsersInRole(string roleId)
        {
            Guard.NullOrEmpty("roleId", roleId);
            return GetUserDetails(RoleDAL.GetUsersInRole(roleId));
        }

        public Dictionary<string, Dictionary<string, UserDetails>> GetUsersInRoles(string[] roleIds)
        {
            Guard.Null("roleIds", roleIds);
            // Distinct keeps ToDictionary from failing on a repeated key: ["r1", "r1"] gives one
            // entry. Each role is a separate DAL lookup.
            return roleIds.Distinct().ToDictionary(roleId => roleId, GetUsersInRole);
        }

        /// <summary>
        /// By privilege, the users of the current tenant whose roles hold it.
        /// </summary>
        public Dictionary<string, Dictionary<string, UserDetails>> GetUserInPrivileges(string[] privilegeIds)
        {
            Guard.Null("privilegeIds", privilegeIds);
            // The roles searched are the caller's tenant roles plus the global roles, with each
            // role id kept once.
            string tenantId = UserIdentity.TenantID;
            var roles = RoleDAL.GetAllTenantRoleDetails(tenantId).Select(r => r.RoleId).Concat(RoleDAL.GetAllGlobalRoleDetails().Select(r => r.RoleId)).Distinct().ToArray();
            // With no roles at all, the privilege DAL is not called and every privilege ends up
            // with an empty dictionary.
            var rolePrivileges = roles.Length == 0 ? new List<Model.AccessControlManagement.RolePrivilege>()
                : DALImplementationFactory.Resolve<IPrivilegeDAL>().GetPrivilegesForRolesAndPrivileges(tenantId, roles, privilegeIds).Values.ToList();

            var result = new Dictionary<string, Dictionary<string, UserDetails>>();
            // Every distinct requested privilege gets a key. For example, with role privileges
            // (R1, P1) and (R2, P1), a request for P1 and P2 gives P1 the users in R1 or R2 within
            // the tenant, and P2 an empty dictionary.
            foreach (string privilegeId in privilegeIds.Distinct())
            {
                string[] privilegeRoles = rolePrivileges.Where(rp => rp.PrivilegeId == privilegeId).Select(rp => rp.RoleId).Distinct().ToArray();
                result[privilegeId] = privilegeRoles.Length == 0 ? new Dictionary<string, UserDetails>() : GetUserDetails(RoleDAL.GetUsersInRoles(privilegeRoles, tenantId));
            }
            return result;
        }

        public Dictionary<string, Dictionary<int, int>> GetUserCountByTenantIds(string[] tenantIds)
        {
            Guard.Null("tenantIds", tenantIds);
            return UserDetailDAL.GetUserCountByTenantIds(tenantIds);
        }

        public Dictionary<bool, int> GetUserCountByTenantId(string tenantId)
        {
            // The counts come keyed by a boolean, straight from the membership DAL.
            return MembershipDAL.GetMembershipCounts(TenantOrCurrent(tenantId));
        }

        public Dictionary<string, UserDetails> SearchUserDetailsInCurrentTenant(string tenantCode, string searchValue)
        {
            // The tenantCode argument is used as a tenant id; Status = true keeps only active
            // users, while the "All" variant below leaves Status unset.
            return Search(new UserDetailsSearchCondition { TenantId = TenantOrCurrent(tenantCode), SearchValue = searchValue, Status = true }, TenantOrCurrent(tenantCode));
        }

        public Dictionary<string, UserDetails> SearchAllUserDetailsInCurrentTenant(string tenantCode, string searchValue)
        {
            return Search(new UserDetailsSearchCondition { TenantId = TenantOrCurrent(tenantCode), SearchValue = searchValue }, TenantOrCurrent(tenantCode));
        }

        public Dictionary<string, UserDetails> SearchUserDetailsInOtherTenants(string[] tenantCodes, string searchValue)
        {
            Guard.Null("tenantCodes", tenantCodes);
            // The condition lists the tenants itself, so the request carries no single tenant.
            return Search(new UserDetailsSearchCondition { TenantIds = tenantCodes.ToList(), SearchValue = searchValue, Status = true }, null);
        }

        public Dictionary<string, UserDetails> SearchAllUserDetailsInOtherTenants(string[] tenantCodes, string searchValue)
        {
            Guard.Null("tenantCodes", tenantCodes);
            return Search(new UserDetailsSearchCondition { TenantIds = tenantCodes.ToList(), SearchValue = searchValue }, null);
        }

        public Dictionary<string, UserDetails> SearchUserDetails(SearchParameters searchParameters)
        {
            return SearchUserDetails(searchParameters, null);
        }

        public Dictionary<string, UserDetails> SearchUserDetails(SearchParameters searchParameters, string tenantId)
        {
            Guard.Null("searchParameters", searchParameters);
            // The condition object from the parameters is changed in place when it is given.
            UserDetailsSearchCondition condition = searchParameters.searchCondition ?? new UserDetailsSearchCondition();
            // Only a condition naming no tenant at all is narrowed to the given or current tenant;
            // one that names tenants keeps them.
            if (string.IsNullOrEmpty(condition.TenantId) && (condition.TenantIds == null || condition.TenantIds.Count == 0))
            {
                condition.TenantId = TenantOrCurrent(tenantId);
            }
            return Search(condition, TenantOrCurrent(tenantId));
        }

        public Dictionary<string, UserDetails> GetOnlineUsers(string tenantId)
        {
            return UserDetailDAL.GetOnlineUsers(TenantOrCurrent(tenantId));
        }

        public int GetOnlineUsersCount(string tenantId)
        {
            tenantId = TenantOrCurrent(tenantId);
            Dictionary<string, int> counts = UserDetailDAL.GetOnlineUsersCount(new[] { tenantId });
            // A tenant missing from the result counts as 0, so a tenant with no online users gives
            // 0 rather than an exception.
            return counts != null && counts.ContainsKey(tenantId) ? counts[tenantId] : 0;
        }

        public Dictionary<string, int> GetOnlineUsersCountForTenants(string[] tenantIds)
        {
            Guard.Null("tenantIds", tenantIds);
            return UserDetailDAL.GetOnlineUsersCount(tenantIds);
        }

        public Dictionary<string, string> GetUserNameForAudit(string[] userIds)
        {
            // Empty input is answered without a DAL call.
            if (userIds == null || userIds.Length == 0)
            {
                return new Dictionary<string, string>();
            }
            return UserDetailDAL.GetUserNameForAudit(userIds);
        }

        #endregion

        #region Sign-in and passwords

        public bool ValidateUser(string userName, string password, string companyCode)
        {
            // The company code is resolved to a tenant id first; an empty code fails in
            // TenantIdOfCode.
            return Validate(userName, password, TenantIdOfCode(companyCode));
        }

        public bool ValidateUser(string userName, string password)
        {
            return Validate(userName, password, UserIdentity.TenantID);
        }

        /// <summary>
        /// True when the answer is the user's security answer; a wrong answer is counted.
        /// </summary>
        public bool ValidateSecurityAnswer(string companyCode, string userName, string answer)
        {
            string tenantId = TenantIdOfCode(companyCode);
            MembershipDetails membership = FindMembership(userName, tenantId, null);
            // An unknown user or an empty answer returns false without counting a failure, since
            // no attempt is recorded without a membership.
            if (membership == null || string.IsNullOrEmpty(answer))
            {
                return false;
            }
            // The stored answer is encrypted, so the given answer is encrypted under the same
            // tenant and the two encrypted strings are compared.
            if (Encrypt(tenantId, answer) == membership.PasswordAnswer)
            {
                return true;
            }
            // Only a wrong, non-empty answer for an existing membership increments the answer
            // failure count.
            MembershipDAL.UpdatePasswordAnswerFailureAttempt(membership.MembershipId);
            return false;
        }

        public void UpdateFirstTimeLogOn(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn)
        {
            UpdateFirstTimeLogOn(membershipId, password, securityQuestion, securityAnswer, firstLogOn, UserIdentity.TenantID);
        }

        /// <summary>
        /// Stores the new password with the security question and answer the user chose.
        /// </summary>
        public void UpdateFirstTimeLogOn(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn, string tenantId)
        {
            Guard.NullOrEmpty("membershipId", membershipId);
            Guard.NullOrEmpty("password", password);
            tenantId = TenantOrCurrent(tenantId);
            // An empty security answer is passed through as it is; a non-empty one is encrypted
            // like the password.
            MembershipDAL.UpdatePasswordAndSecurityAnswer(membershipId, Encrypt(tenantId, password), securityQuestion,
                string.IsNullOrEmpty(securityAnswer) ? securityAnswer : Encrypt(tenantId, securityAnswer), firstLogOn, tenantId);
            // The expiry period restarts and the cache is cleared after the new password is
            // stored, so the next read sees both.
            UpdatePasswordExpirationDate(membershipId, tenantId);
            MembershipCacheService.RemoveMembershipById(membershipId);
        }

        public int ResetPassword(string[] userIds, string password, string tenantId)
        {
            Guard.Null("userIds", userIds);
            Guard.NullOrEmpty("password", password);
            tenantId = TenantOrCurrent(tenantId);
            // One encrypted value is written for every listed user; the result is the count the
            // DAL returns.
            return MembershipDAL.ResetPassword(userIds, Encrypt(tenantId, password), tenantId);
        }

        /// <summary>
        /// Gives the user a new password and mails it.
        /// </summary>
        public void ResetPassword(string userName, string tenantId)
        {
            // A null tenant is defaulted inside the lookup, and an unknown user throws
            // UserDetailException before any password changes.
            UserDetails userDetails = GetExistingUser(userName, tenantId);
            // The value placed on the user for the mail is the stored, encrypted password returned
            // by SetNewPassword.
            userDetails.MembershipDetails.Password = SetNewPassword(userDetails);
            SendEmailHelper.ResetPasswordMail(userDetails);
        }

        public void ResetPassword(string userName)
        {
            ResetPassword(userName, null);
        }

        /// <summary>
        /// Resets the password when the question and answer are the user's.
        /// </summary>
        public void ResetPassword(string userName, string tenantId, string passwordQuestion, string passwordAnswer)
        {
            tenantId = TenantOrCurrent(tenantId);
            MembershipDetails membership = FindMembership(userName, tenantId, null);
            // The question is compared as plain text and the answer in encrypted form; an empty
            // answer never matches.
            if (membership == null || membership.PasswordQuestion != passwordQuestion || string.IsNullOrEmpty(passwordAnswer)
                || membership.PasswordAnswer != Encrypt(tenantId, passwordAnswer))
            {
                // A failure is counted only when the membership exists; either way the mismatch
                // throws rather than returning false.
                if (membership != null)
                {
                    MembershipDAL.UpdatePasswordAnswerFailureAttempt(membership.MembershipId);
                }
                throw new UserDetailException("The security question and answer do not match the user " + userName);
            }
            // The reset looks the user up again by name in the same tenant, then stores and mails
            // a new password.
            ResetPassword(userName, tenantId);
        }

        public void ResetPassword(string userName, string passwordQuestion, string passwordAnswer)
        {
            ResetPassword(userName, null, passwordQuestion, passwordAnswer);
        }

        /// <summary>
        /// Changes the password when the old one is the user's.
        /// </summary>
        public bool ChangePassword(string userName, string tenantId, string oldPassword, string newPassword)
        {
            Guard.NullOrEmpty("newPassword", newPassword);
            tenantId = TenantOrCurrent(tenantId);
            // Validate both counts a wrong old password and records a successful sign-in, so a
            // successful change also updates the login details.
            if (!Validate(userName, oldPassword, tenantId))
            {
                return false;
            }
            UserDetails userDetails = GetExistingUser(userName, tenantId);
            // The new password is written for this one user through the same call the bulk reset
            // uses.
            MembershipDAL.ResetPassword(new[] { userDetails.User.UserId }, Encrypt(tenantId, newPassword), tenantId);
            // Expiry restarts before the cache is cleared, matching the order in
            // UpdateFirstTimeLogOn.
            UpdatePasswordExpirationDate(userDetails.User.MembershipId, tenantId);
            MembershipCacheService.RemoveMembershipById(userDetails.User.MembershipId);
            return true;
        }

        public bool ChangePassword(string userName, string oldPassword, string newPassword)
        {
            return ChangePassword(userName, null, oldPassword, newPassword);
        }

        public void ForgotPassword(string userName)
        {
            ForgotPassword(userName, null);
        }

        /// <summary>
        /// Mails the user its password: the present one when the "ForgotPasswordMode" setting is
        /// "Send", otherwise a new one.
        /// </summary>
        public void ForgotPassword(string userName, string tenantId)
        {
            tenantId = TenantOrCurrent(tenantId);
            UserDetails userDetails = GetExistingUser(userName, tenantId);
            // The mode setting is compared ignoring case, so "send" and "SEND" also select the
            // send branch; a missing setting falls to the new-password branch.
            if (string.Equals(ConfigurationManager.AppSettings[MembershipConstants.ForgotPasswordModeKey], MembershipConstants.ForgotPasswordModeValueSend, StringComparison.OrdinalIgnoreCase))
            {
                // The membership is read by id to get its stored password, which is the encrypted
                // form, and that is what goes into the mail.
                MembershipDetails membership = MembershipDAL.GetMembershipDetails(new DataSearchRequest(new UserDetailsSearchCondition { MembershipId = userDetails.User.MembershipId }, tenantId));
                userDetails.MembershipDetails.Password = membership.Password;
            }
            else
            {
                userDetails.MembershipDetails.Password = SetNewPassword(userDetails);
            }
            SendEmailHelper.ForgotPasswordMail(userDetails);
        }

        public Dictionary<string, UserDetails> GetPasswordExpiredUser(string tenantId)
        {
            return PasswordExpiryDAL.GetExpiredMembershipIds(new DataFetchRequest(TenantOrCurrent(tenantId)));
        }

        /// <summary>
        /// Starts the membership's password period anew, as long as the configured expiry days.
        /// </summary>
        public bool UpdatePasswordExpirationDate(string membershipId, string tenantId)
        {
            Guard.NullOrEmpty("membershipId", membershipId);
            int days = ConfigHelper.PasswordExpiryDays;
            // Zero or negative expiry days turn expiry off: false is returned and nothing is
            // written.
            if (days <= 0)
            {
                return false;
            }
            DateTime now = DateTime.Now;
            // For example, 90 configured days and a change now gives an expiration date exactly 90
            // days from now; the caller is recorded as creator.
            var expiry = new UserPasswordExpiry { MembershipId = membershipId, PasswordChangedDate = now, ExpirationDate = now.AddDays(days), Status = true, CreatedBy = UserIdentity.UserId };
            return PasswordExpiryDAL.UpdateUserPasswordExpiration(new DataCreateRequest(expiry, TenantOrCurrent(tenantId)));
        }

        public bool CheckPasswordsExpired(string membershipId)
        {
            Guard.NullOrEmpty("membershipId", membershipId);
            // The single membership id is sent as a one-element array.
            return PasswordExpiryDAL.GetExpiryStatus(new DataSearchRequest(new[] { membershipId }));
        }

        public bool ForceUserPasswordReset(string[] userIds)
        {
            Guard.Null("userIds", userIds);
            return MembershipDAL.ForceUserPasswordReset(userIds);
        }

        public bool IsUserPasswordForcedForChange(string membershipId, string tenantId)
        {
            Guard.NullOrEmpty("membershipId", membershipId);
            return MembershipDAL.IsUserPasswordForcedForChange(membershipId);
        }

        public Dictionary<string, MembershipDetails> UpdatePasswordExpirationStatus()
        {
            return PasswordExpiryDAL.UpdatePasswordExpirationStatus();
        }

        public int UnLockUserAccounts(string[] userIds)
        {
            Guard.Null("userIds", userIds);
            return MembershipDAL.UnLockUserAccounts(userIds);
        }

        public int LockUserAccounts(string[] userIds)
        {
            Guard.Null("userIds", userIds);
            return MembershipDAL.LockUserAccounts(userIds);
        }

        public int LockAllUserAccounts(string tenantId)
        {
            // An empty tenant locks every account of the caller's own tenant.
            return MembershipDAL.LockAllUserAccounts(TenantOrCurrent(tenantId));
        }

        public int UnLockAllUserAccounts(string tenantId)
        {
            return MembershipDAL.UnLockAllUserAccounts(TenantOrCurrent(tenantId));
        }

        /// <summary>
        /// True when the key is the tenant's client validator key and the user is an active,
        /// unlocked user of the tenant.
        /// </summary>
        public bool ValidateWCFUser(string userName, string wcfSharedKey, string tenantId)
        {
            // All three inputs are required; a missing one returns false before any lookup.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(wcfSharedKey) || string.IsNullOrEmpty(tenantId))
            {
                return false;
            }
            string key = ServiceLocator.Resolve<ITenantClientValidatorSettingService>().GetDecrpytClientValidatorSecretKey(tenantId);
            // The key must equal the tenant's decrypted secret exactly, with a case-sensitive
            // comparison; a tenant with no key set never validates.
            if (string.IsNullOrEmpty(key) || key != wcfSharedKey)
            {
                return false;
            }
            MembershipDetails membership = FindMembership(userName, tenantId, null);
            // A membership whose Status is null passes, as does true; only false, a missing
            // membership or a lockout fail.
            return membership != null && membership.Status != false && !membership.IsLockedOut;
        }

        #endregion

        #region Bulk and registration

        /// <summary>
        /// Adds each user; a user that fails is reported with its error and the others go on.
        /// </summary>
        public List<UserBulkInsertError> UserDetailsBulkInsert(List<UserDetails> userDetails)
        {
            // The user id AddUser returns is not kept; only failures are reported.
            return ForEachUser(userDetails, user => AddUser(user));
        }

        public List<UserBulkInsertError> UserDetailsBulkUpdate(List<UserDetails> userDetails)
        {
            return ForEachUser(userDetails, user => UpdateUser(user));
        }

        /// <summary>
        /// A user's own registration: the user is added unapproved and told by mail.
        /// </summary>
        public string RegisterUser(UserRegistrationDTO user)
        {
            Guard.Null("user", user);
            Guard.NullOrEmpty("user.TenantId", user.TenantId);
            // A self-registered user starts unapproved and not as a first-time user; an empty
            // password gets the default or generated one inside AddUser.
            var userDetails = new UserDetails
            {
                User = new User { TenantId = user.TenantId, FirstName = user.FirstName, LastName = user.LastName },
                MembershipDetails = new MembershipDetails { UserName = user.UserName, Password = user.Password, EmailId = user.Email, IsApproved = false, IsFirstTimeUser = false }
            };
            string userId = AddUser(userDetails);
            // The mail is sent after AddUser returns, so it sees the membership with its password
            // already encrypted by AddUser.
            SendEmailHelper.SendRegistrationMail(userDetails);
            return userId;
        }

        /// <summary>
        /// Approves the users' memberships and tells each user.
        /// </summary>
        public int ApproveUsers(string[] userIds)
        {
            Guard.Null("userIds", userIds);
            // Ids with no user are dropped by this lookup, so they are neither approved nor
            // mailed.
            Dictionary<string, UserDetails> users = GetUserDetails(userIds);
            // The returned count is what the DAL reports for the memberships it was given.
            int count = MembershipDAL.ApproveMemberships(users.Values.Select(u => u.User.MembershipId).ToArray());
            foreach (UserDetails user in users.Values)
            {
                // Each approved membership is removed from the cache before its user is notified.
                MembershipCacheService.RemoveMembershipById(user.User.MembershipId);
                SendEmailHelper.NotifyUserOfApproval(user, null);
            }
            return count;
        }

        #endregion

        #region Private

        /// <summary>
        /// Each of these properties resolves a new reference on every read; no DAL instance is kept
        /// in a field.
        /// </summary>
        private static IUserDetailDAL UserDetailDAL
        {
            get { return DALImplementationFactory.Resolve<IUserDetailDAL>(); }
        }

        private static IMembershipDAL MembershipDAL
        {
            get { return DALImplementationFactory.Resolve<IMembershipDAL>(); }
        }

        private static IUserDAL UserDAL
        {
            get { return DALImplementationFactory.Resolve<IUserDAL>(); }
        }

        private static IRoleDAL RoleDAL
        {
            get { return DALImplementationFactory.Resolve<IRoleDAL>(); }
        }

        private static IUserPasswordExpiryDAL PasswordExpiryDAL
        {
            get { return DALImplementationFactory.Resolve<IUserPasswordExpiryDAL>(); }
        }

        private static string TenantOrCurrent(string tenantId)
        {
            // An empty string counts the same as null and becomes the caller's tenant.
            return string.IsNullOrEmpty(tenantId) ? UserIdentity.TenantID : tenantId;
        }

        private static string TenantIdOfCode(string companyCode)
        {
            Guard.NullOrEmpty("companyCode", companyCode);
            return DALImplementationFactory.Resolve<ITenantDetailsDAL>().GetTenantIdFromTenantCode(companyCode);
        }

        private static string Encrypt(string tenantId, string value)
        {
            // The tenant id goes into every encryption, and each comparison in this class encrypts
            // under the same tenant the stored value is looked up in.
            return ServiceLocator.Resolve<IPasswordEncrptionService>().EncryptPassword(tenantId, value);
        }

        private static bool IsSettingOn(string key)
        {
            bool on;
            // Only a value bool.TryParse reads as true turns the setting on: "true" or "True" do,
            // while "1", "yes" or a missing key do not.
            return bool.TryParse(ConfigurationManager.AppSettings[key], out on) && on;
        }

        /// <summary>
        /// The membership of the user in the tenant, with the encrypted password when one is given.
        /// </summary>
        private static MembershipDetails FindMembership(string userName, string tenantId, string encryptedPassword)
        {
            // An empty name or tenant returns null without calling the DAL.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(tenantId))
            {
                return null;
            }
            // A null password leaves the search to name and tenant alone; a given one must match
            // the stored encrypted password as well.
            var condition = new UserDetailsSearchCondition { UserName = userName, TenantId = tenantId, Password = encryptedPassword };
            return MembershipDAL.GetMembershipDetails(new DataSearchRequest(condition, tenantId));
        }

        /// <summary>
        /// A user signs in with the password of an active, approved and unlocked membership; a
        /// wrong password is counted, a right one noted as the last sign-in.
        /// </summary>
        private static bool Validate(string userName, string password, string tenantId)
        {
            // An empty password fails at once and is not counted as a failed attempt.
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            MembershipDetails membership = FindMembership(userName, tenantId, null);
            // Status, approval and lockout are checked before the password, so a wrong password on
            // a locked or inactive membership is never counted.
            if (membership == null || membership.Status == false || !membership.IsApproved || membership.IsLockedOut)
            {
                return false;
            }
            // A second lookup with the encrypted password decides the match; no match counts a
            // failure, and a match records the sign-in below.
            if (FindMembership(userName, tenantId, Encrypt(tenantId, password)) == null)
            {
                MembershipDAL.UpdatePasswordFailureAttempt(membership.MembershipId);
                return false;
            }
            MembershipDAL.UpdateLoginDetails(membership.MembershipId);
            return true;
        }

        private static void CheckDuplicates(MembershipDetails membership, string tenantId)
        {
            // The name check always runs and carries the membership id in its condition as well as
            // the name and tenant.
            var byName = new UserDetailsSearchCondition { UserName = membership.UserName, TenantId = tenantId, MembershipId = membership.MembershipId };
            if (MembershipDAL.CheckDuplicateUserName(new DataSearchRequest(byName, tenantId)))
            {
                throw new DuplicateUserNameException("The user name " + membership.UserName + " is taken in the tenant.");
            }
            // The email check runs only when an email id is given.
            if (!string.IsNullOrEmpty(membership.EmailId))
            {
                var byEmail = new UserDetailsSearchCondition { EmailId = membership.EmailId, TenantId = tenantId, MembershipId = membership.MembershipId };
                if (MembershipDAL.CheckDuplicateEmailId(new DataSearchRequest(byEmail, tenantId)))
                {
                    throw new DuplicateEmailIDException("The email id " + membership.EmailId + " is taken in the tenant.");
                }
            }
        }

        private static Dictionary<string, UserDetails> Search(UserDetailsSearchCondition condition, string tenantId)
        {
            // A null result from the DAL becomes an empty dictionary.
            return UserDetailDAL.Search(new DataSearchRequest(condition, tenantId)) ?? new Dictionary<string, UserDetails>();
        }

        private UserDetails GetExistingUser(string userId)
        {
            // Looks up by user id across tenants and throws when there is no such user, so callers
            // never receive null.
            UserDetails userDetails = GetUserDetailsByUserId(userId);
            if (userDetails == null)
            {
                throw new UserDetailException("No user has the id " + userId);
            }
            return userDetails;
        }

        private UserDetails GetExistingUser(string userName, string tenantId)
        {
            // The tenant may be null here; GetUserDetailsByName defaults it to the caller's
            // tenant.
            UserDetails userDetails = GetUserDetailsByName(userName, tenantId);
            if (userDetails == null)
            {
                throw new UserDetailException("The tenant has no user " + userName);
            }
            return userDetails;
        }

        /// <summary>
        /// Stores a generated password for the user and returns it as stored, encrypted: the mails decrypt it.
        /// </summary>
        private static string SetNewPassword(UserDetails userDetails)
        {
            string tenantId = userDetails.User.TenantId;
            // The plain generated value is not kept; only its encryption under the user's stored
            // tenant is written and returned.
            string password = Encrypt(tenantId, new PasswordGenerator().GeneratePassword());
            MembershipDAL.ResetPassword(new[] { userDetails.User.UserId }, password, tenantId);
            MembershipCacheService.RemoveMembershipById(userDetails.User.MembershipId);
            return password;
        }

        private static List<UserBulkInsertError> ForEachUser(List<UserDetails> userDetails, Action<UserDetails> action)
        {
            Guard.Null("userDetails", userDetails);
            var errors = new List<UserBulkInsertError>();
            // The users are handled one by one in list order, so those before a failure stay added
            // or updated.
            foreach (UserDetails user in userDetails)
            {
                try
                {
                    action(user);
                }
                catch (Exception exception) when (exception is BaseException || exception is ArgumentException)
                {
                    // A user with no membership details is reported with a null user name.
                    errors.Add(new UserBulkInsertError { UserName = user.MembershipDetails != null ? user.MembershipDetails.UserName : null, Message = exception.Message });
                }
            }
            return errors;
        }

        #endregion
    }
}
