namespace NorbeVex.AuthServer.Core.Services.Validators
{
    using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
    using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
    using NorbeVex.Library;
    using NorbeVex.ServiceContracts.LicenseManagement;
    using NorbeVex.ServiceContracts.TenantManagement;
    using NorbeVex.ServiceContracts.UserManagement;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using System.Linq;
    using Contracts.Claims;
    using Models.Status;

    /// <summary>
    /// This class contains methods to validate and return a user based on the username
    /// and company code.
    /// </summary>
    public class UserValidator : BaseValidator, IUserValidator
    {
        /// <summary>
        /// Instance of User Service
        /// </summary>
        IUserDetailsService _userService;

        /// <summary>
        /// Instance of Tenant Service
        /// </summary>
        ITenantService _tenantService;

        IRoleMapper _roleMapper;

        /// <summary>
        /// Constructor. Instantiates the Services from the ServiceLocater.
        /// </summary>
        public UserValidator()
        {
            _userService = ServiceLocator.Resolve<IUserDetailsService>();
            _tenantService = ServiceLocator.Resolve<ITenantService>();
            _roleMapper = ServiceLocator.Resolve<IRoleMapper>();
        }

        /// <summary>
        /// Method to return the authentication context based on user name and encrypted user password.
        /// </summary>
        /// <param name="userName">The username of the user</param>
        /// <param name="password">The encrypted password of the user</param>
        /// <param name="companyCode">The tenant code of the user's tenant</param>
        /// <returns>
        /// The authentication context that represents the validation status
        /// </returns>
        public async Task<NorbeVex.AuthServer.Core.Models.CelloAuthenticationContext> ValidateUserDetails(string userName, string password, string companyCode, string tenantId)
        {
            // Initial validation for username, password and company code
            var authContext = ValidateUserDetails(userName, password, companyCode);

            // A null context means the credentials were accepted. A context that carries a tenant
            // id is also let through, so only contexts without a tenant id are treated as
            // failures.
            if (authContext != null && string.IsNullOrEmpty(authContext.TenantId))
            {
                // Failure during validation. Will be the case when username, password or company code validation fails
                return authContext;
            }
            else
            {
                // A caller-supplied tenant id wins. When the credentials passed, authContext is
                // null, so the tenant id is resolved from the company code.
                return GetAndValidateUser(null, companyCode, tenantId ?? (authContext != null ? authContext.TenantId : _tenantService.GetTenantIdFromTenantCode(companyCode)), userName);
            }
        }

        /// <summary>
        /// Method to return the authentication context based on user id, tenant id and redirect claims
        /// </summary>
        /// <param name="userId">The unique user id of the user</param>
        /// <param name="tenantId">The unique tenant id of the user's tenant</param>
        /// <returns>
        /// The authentication context that represents the validation status
        /// </returns>
        public async Task<Models.CelloAuthenticationContext> ValidateExternalUser(string userId, string companyCode, string tenantId)
        {
            // No user name is passed, so the lookup goes by user id.
            return GetAndValidateUser(userId, companyCode, tenantId);
        }

        #region Private Methods

        
        /// <summary>
        /// Method to return the authentication context based on user name and encrypted user password.
        /// Also validates the username, company code and password specified in the request
        /// Also contains exception handling that could be made with while validating username and password.
        /// </summary>
        /// <param name="userName">The username of the user</param>
        /// <param name="password">The encrypted password of the user</param>
        /// <param name="companyCode">The tenant code of the user's tenant</param>
        /// <returns>
        /// The authentication context that represents the validation status
        /// </returns>
        private NorbeVex.AuthServer.Core.Models.CelloAuthenticationContext ValidateUserDetails(string userName, string password, string companyCode)
        {
            try
            {
                // Missing input gets the same generic fetch error as an unknown user, so the
                // response does not reveal which field was empty.
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password) ||
                    string.IsNullOrEmpty(companyCode))
                {
                    return new Models.CelloAuthenticationContext(
                        AuthServerResourceManager.GetResourceString("Exception_UserFetch"));
                }

                // Success returns null rather than a context; the public overload relies on that
                // to continue with the user lookup.
                if (_userService.ValidateUser(userName, password, companyCode))
                {
                    return null;
                }
                else
                {
                    // On a failed credential check, the tenant is resolved so the code can tell an
                    // unknown user apart from a wrong password.
                    string tenantId = _tenantService.GetTenantIdFromTenantCode(companyCode);
                    if (string.IsNullOrEmpty(tenantId))
                    {
                        return new Models.CelloAuthenticationContext(
                            AuthServerResourceManager.GetResourceString("Exception_UserFetch"));
                    }
                    else
                    {
                        NorbeVex.Model.UserManagement.UserDetails details = _userService.GetUserDetailsByName(userName, tenantId);

                        // If the user has no membership in this tenant, registration is requested
                        // instead of reporting a plain failure.
                        if (details == null || details.MembershipDetails == null || string.IsNullOrEmpty(details.MembershipDetails.TenantCode))
                        {
                            return new NorbeVex.AuthServer.Core.Models.CelloAuthenticationContext(
                                AuthServerResourceManager.GetResourceString("Exception_AuthenticationFailed"))
                            {
                                UserAuthenticationStatus = NorbeVex.AuthServer.Core.Models.Status.UserStatus.RequiresRegistration
                            };
                        }

                        // The user exists but the credentials were rejected; the generic fetch
                        // message keeps the wrong-password case indistinguishable.
                        return new Models.CelloAuthenticationContext(
                            AuthServerResourceManager.GetResourceString("Exception_UserFetch"));
                    }
                }
            }
            catch (UserApprovalPendingException e)
            {
                // Logging is fired off without being awaited so the response is not delayed; any
                // failure while logging is not observed. Each account exception maps to its own
                // resource message.
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserNotApproved"));
            }
            catch (UserDetailException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserFetch"));
            }
            catch (LicenseException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_LicenseException"));
            }
            catch (UserPasswordExpirationException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserPasswordExpired"));
            }
            catch (UserDeactivateException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserDeactivated"));
            }
            catch (UserLockedOutException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserAccountLocked"));
            }
            catch (UserPasswordPenultimateFailureAttempt e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserPasswordPenultimateAttempt"));
            }
        }

        
        /// <summary>
        /// Method to return the authentication context based on user id, tenant id and redirect claims
        /// </summary>
        /// <param name="userId">The unique user id of the user</param>
        /// <param name="tenantId">The unique tenant id of the user's tenant</param>
        /// <returns>
        /// The authentication context that represents the validation status
        /// </returns>
        private NorbeVex.AuthServer.Core.Models.CelloAuthenticationContext GetAndValidateUser(string userId, string companyCode, string tenantId, string userName = null)
        {
            NorbeVex.Model.UserManagement.UserDetails details = null;
            try
            {
                // The id lookup is used only when a user id is given and no user name is;
                // otherwise the name is used, even when it is null.
                if (!string.IsNullOrEmpty(userId) &&
                    string.IsNullOrEmpty(userName))
                {
                    details = _userService.GetUserDetailsByUserId(userId, tenantId);
                }
                else
                {
                    details = _userService.GetUserDetailsByName(userName, tenantId);
                }
                // A user with no membership or tenant code is reported as not found.
                if (details == null || details.MembershipDetails == null || string.IsNullOrEmpty(details.MembershipDetails.TenantCode))
                {
                    return new Models.CelloAuthenticationContext(
                        AuthServerResourceManager.GetResourceString("Exception_UserFetch"));
                }
            }
            catch (UserDetailException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserFetch"));
            }
            catch (LicenseException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_LicenseException"));
            }
            catch (UserPasswordExpirationException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserPasswordExpired"));
            }
            catch (UserDeactivateException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserDeactivated"));
            }
            catch (UserLockedOutException e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserAccountLocked"));
            }
            catch (UserPasswordPenultimateFailureAttempt e)
            {
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionLogger"));
                return new Models.CelloAuthenticationContext(
                    AuthServerResourceManager.GetResourceString("Exception_UserPasswordPenultimateAttempt"));
            }

            // This runs only when the lookup succeeded; every failure path above has already
            // returned.
            var authContext = UserStatusValidation(details);

            if (authContext.RedirectClaims != null && authContext.RedirectClaims.Count > 0)
            {
                // The role claim type is matched case-insensitively. Only the first role claim is
                // mapped and replaced; any further role claims stay unmapped.
                if (authContext.RedirectClaims.Any(rc => rc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", System.StringComparison.OrdinalIgnoreCase)))
                {
                    var claim = _roleMapper.MapClaim(authContext.RedirectClaims.FirstOrDefault(rc => rc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", System.StringComparison.OrdinalIgnoreCase)));
                    authContext.RedirectClaims.Remove(authContext.RedirectClaims.FirstOrDefault(rc => rc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", System.StringComparison.OrdinalIgnoreCase)));
                    // The mapped claim goes to the end of the list, so claim order changes after
                    // mapping.
                    authContext.RedirectClaims.Add(claim);
                }
            }
            return authContext;
        }
        #endregion
    }
}
