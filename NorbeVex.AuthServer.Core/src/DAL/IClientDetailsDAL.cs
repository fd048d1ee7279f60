/*
 * Declares persistence of client registrations. It covers add, update, hard and soft delete, and
 * lookup by ID or URI. It also covers search and duplicate checks on URI, on name, or on the
 * client as a whole.
 */
using NorbeVex.AuthServer.Core.Models.Clients;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.DAL
{
    public interface IClientDetailsDAL
    {
        Task<string> AddAsync(ClientDetail client);
        Task<bool> IsClientUriDuplicate(ClientSearchCondition clientSearchCondition);
        Task<bool> IsClientNameDuplicate(ClientSearchCondition clientSearchCondition);
        /// <summary>
        /// IClientService has no counterpart to IsClientDuplicate; it exposes only the URI and name
        /// checks.
        /// </summary>
        Task<bool> IsClientDuplicate(ClientSearchCondition clientSearchCondition);
        /// <summary>
        /// Update and both delete methods return an int rather than the entity.
        /// </summary>
        Task<int> UpdateAsync(ClientDetail client);
        Task<int> DeleteAsync(string clientId);
        Task<int> SoftDeleteAsync(string clientId);
        Task<ClientDetail>GetAsync(string clientId);
        Task<ClientDetail> GetByUriAsync(string clientUri);
        Task<Dictionary<string, ClientDetail>> GetClientsAsync(ClientSearchCondition searchCondition);
    }
}
