/*
 * Declares the user operations used around sign-in. These cover profile claims for a subject in a
 * tenant, password authentication by company code, authentication through an external identity,
 * registration, and first-time, password and profile updates. Most methods return a
 * CelloAuthenticationContext, but Get returns user details paired with a list of strings.
 */
using NorbeVex.AuthServer.Core.Models.Authentication;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Collections.Generic;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Identity;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    /// <summary>
    /// Extensibility point for user management / dialog
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// tenantId comes before subjectId, and both are strings, so a call that swaps them still
        /// compiles. Check the argument order at each call site.
        /// </summary>
        Task<IEnumerable<Claim>> GetProfileDataAsync(string tenantId,string subjectId,List<string> additionalClaims);
        Task<CelloAuthenticationContext> UpdateFirsttimeUser(AuthenticationInfo authenticationInfo);
        Task<CelloAuthenticationContext> UpdateUserPassword(AuthenticationInfo authenticationInfo);
        Task<CelloAuthenticationContext> ChangePasswordWithSecurityCheck(AuthenticationInfo authenticationInfo);
        Task<CelloAuthenticationContext> Register(UserRegistrationInfo registrationInfo);
        Task<CelloAuthenticationContext> AuthenticateUserAsync(string companyCode, string userName, string password);
        Task<CelloAuthenticationContext> AuthenticateExternalAsync(string subjectId,string companyCode,
                                                                    string clientId, ExternalIdentity externalIdentity);
        Task<System.Tuple<UserDetails, List<string>>> Get(string Id);
        Task<CelloAuthenticationContext> UpdateUserAuthenticationProfile(UserRegistrationInfo userInfo);
    }
}
