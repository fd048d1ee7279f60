/*
 * Authenticates users of one tenant and reads user profiles from a directory. The four
 * collaborators are resolved once from the service locator in the constructor.
 * AuthenticateUserAsync checks its inputs and maps the company code to a tenant id. It then
 * validates the user before the tenant and returns the first error context it meets. On success it
 * builds a fresh context from the validated subject id and the tenant's redirect claims. Get takes
 * its company code from the app settings instead of a parameter and asks the directory provider
 * for the profile and its claim names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthServer.Core.Models.Identity;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.AuthServer.Core.Services.Validators;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// LDAPUserService
    /// </summary>
    public class LDAPUserService : IUserService
    {
        /// <summary>
        /// Set once in the constructor and shared by every call on this instance.
        /// </summary>
        private ITenantService _tenantService;
        private IUserValidator _userValidator;
        private ITenantValidator _tenantValidator;
        private IConsentService _consentService;


        /// <summary>
        /// Each lookup happens here once, so later calls use whatever the locator returned when
        /// this instance was built.
        /// </summary>
        public LDAPUserService()
        {
            _tenantService = ServiceLocator.Resolve<ITenantService>();
            _userValidator = ServiceLocator.Resolve<IUserValidator>();
            _tenantValidator = ServiceLocator.Resolve<ITenantValidator>();
            _consentService = ServiceLocator.Resolve<IConsentService>();
        }

        /// <summary>
        /// Authenticate user
        /// <para>Checks the association to tenant, client and cross checks password.</para>
        /// </summary>
        public async Task<CelloAuthenticationContext> AuthenticateUserAsync(string companyCode, string userName, string password)
        {
            // Empty or null inputs produce an error context carrying a localized message instead
            // of an exception. The checks run in the order company code, user name, password, so
            // only the first failure is reported.
            if (string.IsNullOrEmpty(companyCode))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));
            if (string.IsNullOrEmpty(userName))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserNameInvalid"));
            if (string.IsNullOrEmpty(password))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_PasswordInvalid"));

            // The tenant id is required by the user validator below. A company code that maps to
            // no tenant is reported with the same message as an empty one, so the caller cannot
            // tell the two cases apart.
            string tenantId = _tenantService.GetTenantIdFromTenantCode(companyCode);
            if (string.IsNullOrEmpty(tenantId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));

            // Credentials are checked before the tenant, so a bad password is reported even when
            // tenant validation would also fail. The validator's error context is returned
            // unchanged.
            var userContext = await _userValidator.ValidateUserDetails(userName, password, companyCode, tenantId);
            if (userContext.IsError)
                return userContext;

            // Kept aside because the returned context is built from scratch, and from the user
            // validation result only this subject id is carried over.
            string subjectId = userContext.Subject;

            // Tenant validation needs only the company code. Any error context it returns goes
            // back to the caller as is.
            var tenantContext = await _tenantValidator.ValidateTenant(companyCode);
            if (tenantContext.IsError)
                return tenantContext;

            // For example, subject "abc" from user validation and redirect claims R from tenant
            // validation give a context with subject "abc", the caller's user name and R. Nothing
            // else from either validated context is copied.
            var morphedContext = new CelloAuthenticationContext(subjectId, userName)
            {
                RedirectClaims = tenantContext.RedirectClaims
            };
            return morphedContext;
        }


        public Task<CelloAuthenticationContext> AuthenticateExternalAsync(string subjectId, string companyCode, string clientId, ExternalIdentity externalIdentity)
        {
            throw new NotImplementedException(string.Format(System.Globalization.CultureInfo.InvariantCulture, AuthServerResourceManager.GetResourceString("Exception_NotImplemented"), "LDAP", "External Authentication"));
        }

        /// <summary>
        /// fetches the user profile properties
        /// </summary>
        public async Task<Tuple<UserDetails, List<string>>> Get(string Id)
        {
            // The Id parameter alone does not pick the tenant: the tenant comes from the
            // configured single-tenant company code. A missing setting throws instead of returning
            // null.
            string companyCode = AppSettingHelpers.GetValue<string>("SingleTenantCompanyCode");
            if (string.IsNullOrEmpty(companyCode))
            {
                throw new UnauthorizedAccessException("Invalid or Missing Company Code");
            }
            
            try
            {
                // If the code maps to no tenant, control falls through to the final null return
                // without logging anything.
                var tenantId = this._tenantService.GetTenantIdFromTenantCode(companyCode);
                if (!string.IsNullOrEmpty(tenantId))
                {
                    string[] claimListAsString;
                    // The provider fills claimListAsString through the out parameter, and that
                    // array becomes the list in the second item of the tuple.
                    var userInfo = LightweightDirectoryProvider.GetUserProfileInfoFromDirectory(Id, tenantId, out claimListAsString);
                    var userInfoWithClaims = new Tuple<UserDetails, List<string>>(userInfo, claimListAsString.ToList());
                    return userInfoWithClaims;
                }
            }
            catch (LDAPException ex)
            {
                // Only directory and tenant exceptions are caught. Each is logged at Information
                // level on a task that is not awaited, and the method then returns null. Any other
                // exception reaches the caller.
                Task.Run(() =>
                {
                    LogService.Write("The exception : " + ex.Message + " occured at : \n" + System.Environment.StackTrace, TraceEventType.Information);
                });
            }
            catch (TenantException ex)
            {
                Task.Run(() =>
                {
                    LogService.Write("The exception : " + ex.Message + " occured at : \n" + System.Environment.StackTrace, TraceEventType.Information);
                });
            }
            // Null means no profile, whether the tenant was unknown or an exception was caught.
            return null;
        }

        public Task<IEnumerable<Claim>> GetProfileDataAsync(string tenantId, string subjectId, List<string> additionalClaims)
        {
            throw new NotImplementedException();
        }

        public Task<CelloAuthenticationContext> UpdateFirsttimeUser(AuthenticationInfo authenticationInfo)
        {
            throw new NotImplementedException();
        }

        public Task<CelloAuthenticationContext> UpdateUserPassword(AuthenticationInfo authenticationInfo)
        {
            throw new NotImplementedException();
        }

        public Task<CelloAuthenticationContext> ChangePasswordWithSecurityCheck(AuthenticationInfo authenticationInfo)
        {
            throw new NotImplementedException();
        }

        public Task<CelloAuthenticationContext> Register(UserRegistrationInfo registrationInfo)
        {
            throw new NotImplementedException();
        }

        public Task<CelloAuthenticationContext> UpdateUserAuthenticationProfile(UserRegistrationInfo userInfo)
        {
            throw new NotImplementedException();
        }
    }
}
