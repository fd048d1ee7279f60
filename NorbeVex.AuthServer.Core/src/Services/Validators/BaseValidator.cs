/*
 * Decides a user's authentication outcome by checking the tenant, licence, payment profile and
 * roles, then the user's own status flags. UserStatusValidation drives the flow:
 * PrepareTenantRolesAndPrivileges either returns an error context or fills the caller's role list,
 * using GetUserRoles for the lookup, and the status checks then pick the context to return. The
 * service dependencies are resolved once in the constructor through ServiceLocator and shared by
 * all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Library.Helpers;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Billing.ServiceContracts;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Library;
using System.Security.Claims;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Billing.Model;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services.Validators
{
    public class BaseValidator
    {
        ILicenseService _licenseService;
        IRoleService _roleService;
        IPaymentService _paymentService;
        ITenantService _tenantService;
        IUserActivityService _userActivityService;

        /// <summary>
        /// Each service is resolved here once and reused by every later call on this instance.
        /// </summary>
        public BaseValidator()
        {
            _licenseService = ServiceLocator.Resolve<ILicenseService>();
            _roleService = ServiceLocator.Resolve<IRoleService>();
            _paymentService = ServiceLocator.Resolve<IPaymentService>();
            _tenantService = ServiceLocator.Resolve<ITenantService>();
            _userActivityService = ServiceLocator.Resolve<IUserActivityService>();
        }


        protected internal Core.Models.CelloAuthenticationContext UserStatusValidation(NorbeVex.Model.UserManagement.UserDetails userDetails)
        {
            // This list is filled by PrepareTenantRolesAndPrivileges only when roles are found.
            // Each context returned below carries the roles as one Role claim joined by commas,
            // e.g. Admin and User become "Admin,User".
            var userRoles = new List<string>();

            var authContext = PrepareTenantRolesAndPrivileges(userDetails, userRoles);

            if (authContext.IsError)
                return authContext;

            Core.Models.CelloAuthenticationContext statusClaim = null;

            authContext.RedirectClaims.Add(new System.Security.Claims.Claim(ClaimTypes.Role, string.Join(",", userRoles)));

            // The status checks run in a fixed order and the first match wins: forced password
            // change, then active session, then first-time user. A first-time user with a forced
            // change therefore falls through to the first-time case.
            if (userDetails.MembershipDetails.IsUserPasswordChangeForced && !userDetails.MembershipDetails.IsFirstTimeUser)
            {
                statusClaim = new Core.Models.CelloAuthenticationContext(Core.Models.Status.UserStatus.PasswordChangeForced.ToString())
                {
                    UserAuthenticationStatus = Core.Models.Status.UserStatus.PasswordChangeForced
                };

                statusClaim.RedirectClaims.Add(new System.Security.Claims.Claim(ClaimTypes.Role, string.Join(",", userRoles)));
                return statusClaim;
            }

            // The session lookup only runs when activity tracing is enabled in configuration,
            // because && skips the service call otherwise.
            if (ConfigHelper.CanTraceUserActivity() && _userActivityService.IsSessionActive(userDetails.User.UserId))
            {
                statusClaim = new Core.Models.CelloAuthenticationContext(Core.Models.Status.UserStatus.SessionActive.ToString())
                {
                    UserAuthenticationStatus = Core.Models.Status.UserStatus.SessionActive
                };

                statusClaim.RedirectClaims.Add(new System.Security.Claims.Claim(ClaimTypes.Role, string.Join(",", userRoles)));
                return statusClaim;
            }

            if (userDetails.MembershipDetails.IsFirstTimeUser)
            {
                statusClaim = new Core.Models.CelloAuthenticationContext(Core.Models.Status.UserStatus.FirstTimeUser.ToString())
                {
                    UserAuthenticationStatus = Core.Models.Status.UserStatus.FirstTimeUser
                };

                statusClaim.RedirectClaims.Add(new System.Security.Claims.Claim(ClaimTypes.Role, string.Join(",", userRoles)));
                return statusClaim;
            }

            // With no status flag set, the success context uses the details' Identifier, falling
            // back to the user's Identifier when that is null, together with the membership user
            // name.
            statusClaim = new Core.Models.CelloAuthenticationContext(userDetails.Identifier ?? userDetails.User.Identifier, userDetails.MembershipDetails.UserName);
            statusClaim.RedirectClaims.Add(new System.Security.Claims.Claim(ClaimTypes.Role, string.Join(",", userRoles)));

            return statusClaim;
        }

       internal Core.Models.CelloAuthenticationContext PrepareTenantRolesAndPrivileges(UserDetails userDetails, List<string> userRoles)
        {
            // A missing tenant, or one whose status is not true, ends validation as
            // AccountDeactivated before roles or licence are looked up.
            Tenant tenantDetails = _tenantService.GetTenantDetailsByTenantId(userDetails.MembershipDetails.TenantCode);
            if (tenantDetails == null || !tenantDetails.TenantDetails.Status.Equals(true))
                return new Core.Models.CelloAuthenticationContext(Core.Models.Status.UserStatus.AccountDeactivated.ToString());

            // Result blocks on the role lookup; GetUserRoles contains no await, so it completes
            // synchronously.
            string[] roles = GetUserRoles(userDetails, tenantDetails).Result;

            var tenantLicense = _licenseService.GetTenantLicense(userDetails.MembershipDetails.TenantCode);

            //check whether tenant has valid license or not 
            if (tenantLicense == null)
                return new Core.Models.CelloAuthenticationContext(Core.Models.Status.UserStatus.InvalidTenantLicense.ToString());

            //if trial expired and autodebit enabled and user not in tenant admin, validate profile details
            if (tenantLicense.TrialEndDate != null && tenantLicense.TrialEndDate.Value < DateTime.Now
                && tenantDetails.TenantDetails.EnableAutoDebit && roles != null && !roles.Contains("GR$Tenant_Admin"))
            {
                // This block is reached only when the trial has ended, auto-debit is on and the
                // user has roles that exclude GR$Tenant_Admin. Guid.Parse throws if the tenant
                // code is not a GUID.
                PaymentAccountSetting tenantProfile = _paymentService.GetAccountSetting(Guid.Parse(tenantDetails.TenantDetails.TenantCode));

                // The payment profile must exist, be active and have a StoreKey with exactly one
                // slash: "a/b" passes, while "a" or "a/b/c" fail and are reported as an invalid
                // licence.
                if (tenantProfile == null
                    || string.IsNullOrEmpty(tenantProfile.StoreKey)
                    || tenantProfile.StoreKey.Split('/').Length != 2
                    || !tenantProfile.Status)
                    return new Core.Models.CelloAuthenticationContext(Core.Models.Status.UserStatus.InvalidTenantLicense.ToString());
            }

            // A null role array skips the payment check above and ends here as NoUserRoles. On
            // success the roles are copied into the caller's list and the context is built with a
            // null argument.
            if (roles != null && roles.Length > 0)
            {
                userRoles.AddRange(roles);
                return new Core.Models.CelloAuthenticationContext(null);
            }
            else
            {
                return new Core.Models.CelloAuthenticationContext(Core.Models.Status.UserStatus.NoUserRoles.ToString());
            }
        }

        /// <summary>
        /// The tenant lookup passes the tenant code twice and falls back to the user's roles
        /// without a tenant when it finds none. The roles are kept only if a role searched in the
        /// membership tenant has a RoleId among them, and then the whole array is returned, not
        /// just the matches: R1,R9 against tenant roles R1,R2 returns R1,R9, while no overlap
        /// returns null.
        /// </summary>
        internal async Task<string[]> GetUserRoles(UserDetails userDetails, Tenant tenantDetails)
        {
            //1 get user roles at tenant
            //2. Check if user at tenant > if not get from primary tenant
            //then check whether user roles are available in tenant roles, if yes return user roles, else return null
            string[] roles = _roleService.GetUserRolesForTenant(userDetails.User.UserId, tenantDetails.TenantDetails.TenantCode, tenantDetails.TenantDetails.TenantCode);

            //Check in primary tenant if roles are not available
            if ((roles == null || roles.Length == 0))
                roles = _roleService.GetUserRoles(userDetails.User.UserId);

            if (roles != null && roles.Length > 0)
            {
                var tenantRoles = _roleService.SearchRolesInCurrentTenant(string.Empty, userDetails.MembershipDetails.TenantCode);
                if (tenantRoles != null && tenantRoles.Any(x => roles.Contains(x.RoleId)))
                    return roles;
            }

            return null;
        }
    }
}
