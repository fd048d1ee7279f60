/*
 * Declares the service-level authorization code store. It works with AuthorizationCodeDetail
 * rather than AuthorizationCode, and it fetches by ID instead of by search condition.
 */
using NorbeVex.AuthServer.Core.Models.Authorization;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    /// <summary>
    /// Authorization Code Service
    /// </summary>
    public interface IAuthorizationCodeService
    {
        Task<string> StoreAsync(string id, AuthorizationCodeDetail code);
        Task RemoveAsync(string id);
        Task<AuthorizationCodeDetail> GetAsync(string id);
    }
}
