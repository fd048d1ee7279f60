using System.Collections.Generic;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Models.User;

namespace NorbeVex.AuthServer.Core.Services.User
{
    internal partial class CelloUserService
    {
        /// <summary>
        /// Users matching the condition, keyed by user id; null for a null condition.
        /// </summary>
        public async Task<Dictionary<string, Models.User.User>> SearchAsync(UserSearchCondition searchCondition)
        {
            if (searchCondition == null)
                return null;

            return await _dal.SearchAsync(searchCondition);
        }
    }
}
