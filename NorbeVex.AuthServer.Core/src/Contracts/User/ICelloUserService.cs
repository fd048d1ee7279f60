/*
 * Declares asynchronous user reads: one user by ID, a search keyed by string, and a user's
 * tenants. The interface has no access modifier, so it is internal to its assembly.
 */
using NorbeVex.AuthServer.Core.Models.User;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Contracts.User
{
    interface ICelloUserService
    {
       Task<Models.User.User>GetUserAsync(string Id);
       Task<Dictionary<string, Models.User.User>> SearchAsync(UserSearchCondition searchCondition);
       Task<Dictionary<string, string>> GetUserTenantAsync(string Id);
    }
}
