using System.Collections.Generic;
using System.Configuration;

using NorbeVex.Model.UserManagement;


namespace NorbeVex.DAL.UserManagement
{
    /// <summary>
    /// Membership DAL
    /// </summary>
    public interface IMembershipDAL : IEntityDAL<MembershipDetails>
    {
        /// <summary>
        /// Approves the membership.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        void ApproveMembership(string membershipId);

        /// <summary>
        /// Approves the memberships.
        /// </summary>
        /// <param name="membershipIds">The membership ids.</param>
        int ApproveMemberships(string[] membershipIds);

        /// <summary>
        /// Checks the duplicate username.
        /// </summary>
        /// <param name="dataSearchRequest">Search condition.</param>
        /// <returns></returns>
        bool CheckDuplicateUserName(DataSearchRequest dataSearchRequest);

        /// <summary>
        /// Checks the duplicate emailid.
        /// </summary>
        /// <param name="dataSearchRequest">Search condition.</param>
        /// <returns></returns>
        bool CheckDuplicateEmailId(DataSearchRequest dataSearchRequest);

        /// <summary>
        /// Updates the password failure attempt.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        void UpdatePasswordFailureAttempt(string membershipId);

        /// <summary>
        /// Updates the password answer failure attempt.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        void UpdatePasswordAnswerFailureAttempt(string membershipId);

        /// <summary>
        /// Updates the login details.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        void UpdateLoginDetails(string membershipId);

        /// <summary>
        /// Updates the password and security answer.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        /// <param name="password">The password.</param>
        /// <param name="securityQuestion">The security question.</param>
        /// <param name="securityAnswer">The security answer.</param>
        /// <param name="firstLogOn">if set to <c>true</c> [first log on].</param>
        void UpdatePasswordAndSecurityAnswer(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn);

        /// <summary>
        /// Updates the password and security answer.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        /// <param name="password">The password.</param>
        /// <param name="securityQuestion">The security question.</param>
        /// <param name="securityAnswer">The security answer.</param>
        /// <param name="firstLogOn">if set to <c>true</c> [first log on].</param>
        /// <param name="tenantId">The tenant id.</param>
        void UpdatePasswordAndSecurityAnswer(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn, string tenantId);

        /// <summary>
        /// Moves the user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        void MoveUser(string userId, string tenantId);

        /// <summary>
        /// Looks up a single MembershipDetails by a DataSearchRequest rather than by id. The search
        /// request is the same input type used by CheckDuplicateUserName and CheckDuplicateEmailId,
        /// so one request can drive both the duplicate checks and this lookup.
        /// </summary>
        MembershipDetails GetMembershipDetails(DataSearchRequest dataSearchRequest);

        /// <summary>
        /// Gets the duplicate user name detail.
        /// </summary>
        /// <param name="userNames">The user names.</param>
        /// <returns></returns>
        Dictionary<string, List<string>> GetDuplicateUserNameDetails(Dictionary<string, List<string>> userNames);

        /// <summary>
        /// Gets the duplicate email id details.
        /// </summary>
        /// <param name="emailIds">The email ids.</param>
        /// <returns></returns>
        List<string> GetDuplicateEmailIds(List<string> emailIds);

        /// <summary>
        /// Gets the duplicate email id details.
        /// </summary>
        /// <param name="membershipDetails">The membership details.</param>
        /// <returns></returns>
        Dictionary<string, string> GetDuplicateEmailMembershipIds(List<MembershipDetails> membershipDetails);

        /// <summary>
        /// Gets the duplicate userName details.
        /// </summary>
        /// <param name="membershipDetails">The membership details.</param>
        /// <returns></returns>
        Dictionary<string, string> GetDuplicateUserNameMembershipIds(List<MembershipDetails> membershipDetails);

        /// <summary>
        /// Activates memberShip.
        /// </summary>
        /// <param name="memberShipId">The memberShip id.</param>
        void ActivateMemberShip(string memberShipId);

        /// <summary>
        /// Forces the user password reset.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <returns></returns>
        bool ForceUserPasswordReset(string[] userIds);

        /// <summary>
        /// Determines whether [is user password forced reset] [the specified membership id].
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        /// <returns>
        /// 	<c>true</c> if [is user password forced reset] [the specified membership id]; otherwise, <c>false</c>.
        /// </returns>
        bool IsUserPasswordForcedForChange(string membershipId);

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <param name="password">The password.</param>
        /// <param name="tenantId">The tenant id.</param>
        int ResetPassword(string[] userIds, string password, string tenantId);

        /// <summary>
        /// Unlocks the user accounts.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <returns></returns>
        int UnLockUserAccounts(string[] userIds);

        /// <summary>
        /// Locks the user accounts.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <returns></returns>
        int LockUserAccounts(string[] userIds);

        /// <summary>
        /// Locks the user accounts by membership id.
        /// </summary>
        /// <param name="membershipIds">The membership ids.</param>
        /// <returns></returns>
        int LockUserAccountsByMembershipId(string[] membershipIds);

        /// <summary>
        /// Locks all user accounts.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        int LockAllUserAccounts(string tenantId);

        /// <summary>
        /// Unlocks all user accounts.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        int UnLockAllUserAccounts(string tenantId);

        /// <summary>
        /// Validates the WCF user.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="connectionStringSettings">The connection string settings.</param>
        /// <returns></returns>
        bool ValidateWcfUser(string tenantId, string userName, ConnectionStringSettings connectionStringSettings);

        /// <summary>
        /// Gets the membership counts by user activation status.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<bool, int> GetMembershipCounts(string tenantId);

        /// <summary>
        /// Gets the membership details by UserName.
        /// </summary>
        /// <param name="userName">membership UserName</param>
        /// <returns></returns>
        Dictionary<string, string> GetMembershipDetailsByUserName(string userName);
    }
}
