using NorbeVex.AuthServer.Core.Models;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts.Validators
{
    public interface IUserValidator
    {
        /// <summary>
        /// Validates username and password credentials for authentication
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        Task<CelloAuthenticationContext> ValidateUserDetails(string userName, string password, string companyCode, string tenantId);
        /// <summary>
        /// No password is passed here; the user was already signed in by an external provider.
        /// </summary>
        Task<CelloAuthenticationContext> ValidateExternalUser(string userId, string companyCode, string tenantId);
    }
}
