using NorbeVex.AuthServer.Core.Models.User;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.DAL
{
    /// <summary>
    /// Data Access Layer for internal user management (tenants and users)
    /// </summary>
    interface IUserDAL
    {
        /// <summary>
        /// Internal to this assembly and only consumed within Core.
        /// </summary>
        Task<User> GetUserAsync(string Id);
        Task<Dictionary<string, User>> SearchAsync(UserSearchCondition searchCondition);
        Task<Dictionary<string, string>> GetUserTenantAsync(string Id);


    }
}
