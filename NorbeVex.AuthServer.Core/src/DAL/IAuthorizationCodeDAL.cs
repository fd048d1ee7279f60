/*
 * Declares persistence of authorization codes. StoreAsync saves a code under an ID and returns a
 * string, GetAsync finds a code by search condition, and RemoveAsync deletes by ID.
 */
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.SearchConditions;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.DAL
{
    public interface IAuthorizationCodeDAL
    {
        Task<string>StoreAsync(string id, AuthorizationCode code);
        Task<AuthorizationCode> GetAsync(AuthorizationCodeSearchCondition searchCondition);
        Task RemoveAsync(string id);
    }
}
