using NorbeVex.AuthServer.Core.Models.User;

namespace NorbeVex.AuthServer.Core.Models.Status
{
    public enum UserStatus
    {
        /// <summary>
        /// The members are numbered implicitly from 0, so insert new ones only at the end to keep
        /// existing values stable.
        /// </summary>
        None = 0, //Master User/General Error
        InvalidCompanyCode, //Tenant doesnt exist
        AccountDeactivated, //AD Check
        InvalidTenantLicense, //Tenant license doesnt exist
        WaitingApproval, //No Roles - Manual Login
        LicenseExpired,//License Expired
        PasswordChangeForced, //Control with Configuration
        ForgotPassword, //Control with Configuration
        FirstTimeUser, //Control with Configuration
        NoUserRoles, //View User -No access at all
        SessionActive, //Already logged in
        RequiresRegistration, //Global user with no tenant access leads to self-sign up
        Undefined, //No status read yet (the authorization server's sign-in)
        Locked, //Too many failed sign-ins; waits out the tenant's retry period
        Active, //Account in use
        PasswordExpired, //Password older than the tenant allows
        InvalidUsernamePassword, //User name or password wrong
        ForgotSecurityQuestions, //Password reset through the security question
    }
}
