using System;
using System.Collections.Generic;
using System.Web;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Services;
using NorbeVex.Library;
using NorbeVex.Library.IdentityProviders;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceProxies.UserManagement;

namespace NorbeVex.AuthorizationServer.Controllers
{
    /// <summary>
    /// Members the authentication controller's pieces call that none of them holds: the role and
    /// identity provider lookups, the company's default authentication type, the data the
    /// sign-in takes from the request and the wait a locked user has to sit out before signing in
    /// again (kept in the membership: its lock, its failed sign-ins and the time they count from).
    /// </summary>
    public partial class AuthenticationController : CelloApiController
    {
        private static readonly ExternalIdentityProviderService _externalIdentityProviderService = new ExternalIdentityProviderService();

        private IRoleService _roleServiceInstance;

        /// <summary>
        /// The role service, resolved when a registration first needs the tenant's default role.
        /// </summary>
        private IRoleService _roleService
        {
            get { return _roleServiceInstance ?? (_roleServiceInstance = ServiceLocator.Resolve<IRoleService>()); }
        }

        /// <summary>
        /// The authentication type a registration offers: the application's setting, or the
        /// company's own when it has one.
        /// </summary>
        private string DefaultAuthenticationType { get; set; }

        /// <summary>
        /// The kind of sign-in a message built here stands for: the local login form's.
        /// </summary>
        private static string GetButtonKind()
        {
            return IdentityProviderConstants.Local;
        }

        /// <summary>
        /// What the request tells about where a sign-in comes from: its URL, the client's address
        /// and browser.
        /// </summary>
        private Dictionary<string, object> GetCommonRequestingContextClaims()
        {
            var claims = new Dictionary<string, object>();
            claims["requesturl"] = Request.RequestUri.AbsoluteUri;
            var context = HttpContext.Current;
            if (context != null)
            {
                claims["ipaddress"] = context.Request.UserHostAddress;
                claims["useragent"] = context.Request.UserAgent;
            }

            return claims;
        }
    
        /// <summary>
        /// Whether the user still has to wait before signing in again (the time failed sign-ins
        /// count from lies ahead), with Locked as status; otherwise the status is Locked when the
        /// membership is locked out or has reached the tenant's maximum of failed sign-ins (0: no
        /// maximum), else Active. The user is named by id or by user name.
        /// </summary>
        private static bool IsIdleUser(string userName, out UserStatus status, int maximumLoginAttempts)
        {
            status = UserStatus.Active;
            var details = GetUserDetails(userName);
            if (details == null || details.MembershipDetails == null)
            {
                return false;
            }

            var membership = details.MembershipDetails;
            if (membership.FailedPasswordAttemptWindowStart > DateTime.UtcNow)
            {
                status = UserStatus.Locked;
                return true;
            }

            if (membership.IsLockedOut || (maximumLoginAttempts > 0 && membership.FailedPasswordAttemptCount >= maximumLoginAttempts))
            {
                status = UserStatus.Locked;
            }

            return false;
        }

        /// <summary>
        /// Locks the user's membership for Locked, unlocks it for any other status.
        /// </summary>
        private static void UpdateUserStatus(string userName, UserStatus status)
        {
            UpdateMembership(userName, m => m.IsLockedOut = status == UserStatus.Locked);
        }

        private static void UpdateLoginFailureCount(string userName, int failureCount)
        {
            UpdateMembership(userName, m => m.FailedPasswordAttemptCount = failureCount);
        }

        /// <summary>
        /// Sign-ins before the given time are refused: failed sign-ins count from then on.
        /// </summary>
        private static void UpdateNextLoginAcceptTime(string userName, DateTime acceptTime)
        {
            UpdateMembership(userName, m => m.FailedPasswordAttemptWindowStart = acceptTime);
        }

        private static void UpdateMembership(string userName, Action<MembershipDetails> change)
        {
            var details = GetUserDetails(userName);
            if (details != null && details.MembershipDetails != null)
            {
                change(details.MembershipDetails);
                UserDetailsProxy.UpdateUser(details);
            }
        }

        private static UserDetails GetUserDetails(string userName)
        {
            Guid userId;
            return Guid.TryParse(userName, out userId) ? UserDetailsProxy.GetUserDetailsByUserId(userName) : UserDetailsProxy.GetUserDetailsByName(userName);
        }
    }
}
