/*
 * Declares client management that mirrors IClientDetailsDAL method by method, except that it lacks
 * IsClientDuplicate. It covers lookups, add, update, hard and soft delete, and the name and URI
 * duplicate checks.
 */
using NorbeVex.AuthServer.Core.Models.Clients;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    public interface IClientService
    {
        Task<ClientDetail> GetAsync (string clientId);
        /// <summary>
        /// Returns a Task even though its name lacks the Async suffix used by its DAL counterpart,
        /// GetByUriAsync.
        /// </summary>
        Task<ClientDetail> GetByUri(string clientUri);
        Task<Dictionary < string, ClientDetail>> GetClientsAsync(ClientSearchCondition searchCondition);
        Task<string>AddAsync (ClientDetail client);
        Task<int> UpdateAsync(ClientDetail client);
        Task<int> DeleteAsync(string clientId);
        Task<int> SoftDeleteAsync(string clientId);
        Task<bool> IsClientUriDuplicate(ClientSearchCondition clientSearchCondition);
        Task<bool> IsClientNameDuplicate(ClientSearchCondition clientSearchCondition);
    }
}
