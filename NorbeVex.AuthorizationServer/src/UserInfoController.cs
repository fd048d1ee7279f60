using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Results;
using NorbeVex.AuthServer.Core.Results.Errors;
using NorbeVex.AuthServer.Core.Services.Tokens;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.UserManagement;

// ReSharper disable once CheckNamespace

namespace NorbeVex.AuthorizationServer.Controllers
{
    /// <summary>
    /// This controller helps in returning the user information to the caller. The user information can be based (or extracted) on client token, open id token.
    /// </summary>
    [RoutePrefix("userinfo")]
    public class UserInfoController : CelloApiController
    {
        private readonly IUserService _userService;
        private readonly IClientService _clientService;
        private readonly IRoleService _roleService;
        private readonly ITokenManager _tokenManager;
        private readonly IUserDetailsService _userDetailsService;

        /// <summary>
        /// Initializes a new instance of the UserInfoController class.
        /// </summary>
        public UserInfoController()
        {
            // Services are resolved from the service locator in the parameterless constructor, so
            // each controller instance gets them from whatever is registered there at construction
            // time.
            this._userService = ServiceLocator.Resolve<IUserService>();
            this._clientService = ServiceLocator.Resolve<IClientService>();
            this._roleService = ServiceLocator.Resolve<IRoleService>();
            this._tokenManager = ServiceLocator.Resolve<ITokenManager>();
            this._userDetailsService = ServiceLocator.Resolve<IUserDetailsService>();
        }

        /// <summary>
        /// Fetches the user information based on provided token i.e client token.
        /// </summary>
        /// <param name="client_id"></param>
        /// <returns></returns>
        public async Task<IHttpActionResult> Get(string client_id)
        {
            if (Request.Headers == null || Request.Headers.Authorization == null || String.IsNullOrEmpty(Request.Headers.Authorization.Parameter))
            {
                return Unauthorized(AuthenticationHeaderHelper.AuthenticateHeader);
            }

            //validate client id
            if (String.IsNullOrEmpty(client_id))
            {
                ReportingService.Report(AuthorizeResource.e_SecurityTokenValidationFailed);
                return new ErrorResult(AuthorizeResource.e_SecurityTokenValidationFailed);
            }

            var clientToken = Request.Headers.Authorization.Parameter;
            ClaimsPrincipal principal = null;
            try
            {
                // Only SecurityTokenValidationException is turned into an error result; any other
                // exception from token validation propagates to the caller.
                principal = this._tokenManager.ValidateToken(clientToken, client_id);
            }
            catch (SecurityTokenValidationException)
            {
                ReportingService.Report(AuthorizeResource.e_SecurityTokenValidationFailed);
                return new ErrorResult(AuthorizeResource.e_SecurityTokenValidationFailed);
            }


            //In Custom token has been issued, client_id claim will have value
            var clientIdClaim = principal.FindFirst("client_id");
            var subClaim = principal.FindFirst(ClaimTypes.NameIdentifier);
            var scope = principal.FindFirst("scope");

            if (clientIdClaim == null || String.IsNullOrEmpty(clientIdClaim.Value))
            {
                if (String.IsNullOrEmpty(client_id))
                {
                    ReportingService.Report(UserInfoResource.msg_clientnull);
                    return Unauthorized(AuthenticationHeaderHelper.AuthenticateHeader);
                }
            }

            // When no claim is found under ClaimTypes.NameIdentifier, the raw "sub" claim is tried
            // so the user id can still be read.
            if (subClaim == null || String.IsNullOrEmpty(subClaim.Value))
            {
                subClaim = principal.FindFirst("sub");
            }

            if (subClaim == null || String.IsNullOrEmpty(subClaim.Value))
            {
                ReportingService.Report(UserInfoResource.msg_useridclaimnull);
                return Unauthorized(AuthenticationHeaderHelper.AuthenticateHeader);
            }
            // The client_id claim inside the token takes precedence over the query parameter; the
            // parameter is used only when the token carries no such claim.
            var cdetail = await this._clientService.GetAsync(clientIdClaim != null ? clientIdClaim.Value : client_id);

            if (cdetail == null)
            {
                ReportingService.Report(UserInfoResource.msg_clientnull);
                return Unauthorized(AuthenticationHeaderHelper.AuthenticateHeader);
            }

            // A missing scope claim is sent as an empty string. The client passed on is the stored
            // client's Id, not the raw value from the token or query.
            return await this.PrepareUserProfile(subClaim.Value, scope != null ? scope.Value : String.Empty, cdetail.Id.ToString());
        }

        /// <summary>
        /// Fetches the user information based on the open id token supplied.
        /// </summary>
        /// <param name="company_code">The company code of the user</param>
        /// <param name="client_id">The client id of the token</param>
        /// <returns>Nullable result if no user has been found</returns>
        public async Task<IHttpActionResult> GetProfile(string company_code, string client_id)
        {
            if (Request.Headers == null || Request.Headers.Authorization == null || String.IsNullOrEmpty(Request.Headers.Authorization.Parameter))
            {
                return Unauthorized(AuthenticationHeaderHelper.AuthenticateHeader);
            }

            //validate client id
            if (String.IsNullOrEmpty(client_id))
            {
                ReportingService.Report(AuthorizeResource.e_SecurityTokenValidationFailed);
                return new ErrorResult(AuthorizeResource.e_SecurityTokenValidationFailed);
            }

            var openIdConnectToken = Request.Headers.Authorization.Parameter;
            ClaimsPrincipal principal = null;
            try
            {
                // The company code is handed to the OpenID Connect validation together with the
                // client id; this action passes it on without checking it.
                principal = this._tokenManager.ValidateOpenIdConnectToken(openIdConnectToken, company_code, client_id);
            }
            catch (SecurityTokenValidationException)
            {
                ReportingService.Report(AuthorizeResource.e_SecurityTokenValidationFailed);
                return new ErrorResult(AuthorizeResource.e_SecurityTokenValidationFailed);
            }

            // The UPN claim is preferred. ClaimTypes.Name is used only when the token has no UPN
            // claim.
            var upn = principal.FindFirst(ClaimTypes.Upn) ??
                       principal.FindFirst(ClaimTypes.Name);

            if (upn == null || String.IsNullOrEmpty(upn.Value))
            {
                ReportingService.Report("Cannot be able to find the user name from the UPN claim");
                return null;
            }

            string emailId = null;

            var email = principal.FindFirst(ClaimTypes.Email);
            if (email != null && !String.IsNullOrEmpty(email.Value))
                emailId = email.Value;


            // No user id or scope is passed, so the profile lookup skips the id step and goes by
            // e-mail first, then by the UPN or name value.
            return await this.PrepareUserProfile(null, null, client_id, upn.Value, emailId, principal);
        }

        /// <summary>
        /// Placeholder for saving the user information; returns no result.
        /// </summary>
        /// <returns></returns>
        public async Task<IHttpActionResult> PutAsync()
        {
            return null;
        }

        /// <summary>
        /// Placeholder for updating the user information; returns no result.
        /// </summary>
        /// <returns></returns>
        public async Task<IHttpActionResult> PostAsync()
        {
            return null;
        }

        /// <summary>
        /// Builds the user information.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="clientId">The client id.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="emailId">The email id.</param>
        /// <param name="principal">The principal.</param>
        /// <returns></returns>
        private async Task<IHttpActionResult> PrepareUserProfile(string userId, string scope, string clientId, string userName = null, string emailId = null, ClaimsPrincipal principal = null)
        {
            string[] roles;

            // TryGetUserProfile returns null when every lookup misses or every key is empty; that
            // case falls through to the token-only profile below.
            var result = await this.TryGetUserProfile(userId, userName, emailId);

            //Oops, no approved user exists in the system with that user id
            if (result == null || result.Item1 == null)
            {
                var sub = principal != null ? principal.FindFirst(ClaimTypes.NameIdentifier) : null;
                // For an unknown user, only token data is returned. user_id falls back to the
                // principal's NameIdentifier and then to an empty string. user_email falls back to
                // the user name, for example "jdoe@x" when no e-mail claim exists.
                return new ProfileResult(new { user_id = userId ?? (sub != null ? sub.Value : string.Empty), user_name = userName, user_email = emailId ?? userName, client_id = clientId, scopes = scope });
            }

            var userdetail = result.Item1;
            // A tenant code is required because the role lookup below is keyed by it; a record
            // without membership details is rejected here.
            if (userdetail == null || userdetail.MembershipDetails == null || String.IsNullOrEmpty(userdetail.MembershipDetails.TenantCode))
            {
                ReportingService.Report(UserInfoResource.msg_profilenull);
                return Unauthorized(AuthenticationHeaderHelper.AuthenticateHeader);
            }

            // The caller's user id wins when given; otherwise the stored identifier of the matched
            // record is used for the role lookup.
            var uId = String.IsNullOrEmpty(userId) ? userdetail.User.Identifier : userId;

            // A non-empty role list from the user service is used as is. Lookups by e-mail or user
            // name always carry a null list, so in those cases roles always come from the role
            // service for the tenant.
            roles = result.Item2 != null && result.Item2.Count > 0 ? result.Item2.ToArray() : this._roleService.GetUserRoles(uId, userdetail.MembershipDetails.TenantCode);

            // Roles are sent as one comma-separated string, e.g. ["Admin","User"] gives
            // "Admin,User", and an empty or null list gives "".
            return new ProfileResult(new
            {
                user_id = userdetail.User.Identifier,
                user_name = userdetail.MembershipDetails.UserName,
                given_name = userdetail.User.FirstName,
                family_name = userdetail.User.LastName,
                user_email = userdetail.MembershipDetails.EmailId,
                tenant_code = userdetail.MembershipDetails.TenantCode,
                user_roles = roles != null && roles.Length > 0 ? String.Join(",", roles) : String.Empty,
                client_id = clientId,
                scopes = scope
            });
        }

        /// <summary>
        /// Tries the get user profile.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="emailId">The email id.</param>
        /// <returns></returns>
        private async Task<Tuple<UserDetails, List<string>>> TryGetUserProfile(string userId, string userName, string emailId)
        {
            // Lookups run in a fixed order (user id, then e-mail, then user name) and stop at the
            // first hit, so an id match is never overridden by an e-mail or name match.
            Tuple<UserDetails, List<string>> result = null;

            //First fallback will be the user id
            if (!String.IsNullOrEmpty(userId))
            {
                result = await this._userService.Get(userId);
            }

            //Second fallback will be the email id
            if (result == null && !String.IsNullOrEmpty(emailId))
            {
                var user = this._userDetailsService.GetUserDetailsByEmailId(emailId);

                // A record without membership details is treated as not found, so the next
                // fallback still gets a chance.
                if (user != null && user.MembershipDetails != null)
                    result = new Tuple<UserDetails, List<string>>(user, null);

            }

            //Third fallback will be the user name
            if (result == null && !String.IsNullOrEmpty(userName))
            {
                var user = this._userDetailsService.GetUserDetailsByUserName(userName);

                if (user != null && user.MembershipDetails != null)
                    result = new Tuple<UserDetails, List<string>>(user, null);
            }
            // Item2 is null for e-mail and user-name matches; only the user-id lookup can supply
            // roles here.
            return result;
        }
    }
}
