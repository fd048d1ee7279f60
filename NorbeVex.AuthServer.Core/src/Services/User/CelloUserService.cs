/*
 * Looks up users and their tenant codes through a user data-access object created once per
 * instance. Tenant codes are read from the user cache first, and only a cache miss reaches the
 * data store.
 */
using NorbeVex.AuthServer.Core.Contracts.User;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models.User;
using NorbeVex.AuthServer.Core.Services.CacheServices;
using NorbeVex.AuthServer.Core.SqlDAL;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services.User
{
    internal partial class CelloUserService : ICelloUserService
    {
        private IUserDAL _dal;

        public CelloUserService()
        {
            _dal = new UserDAL();
        }

        public async Task<Models.User.User> GetUserAsync(string Id)
        {
            // Null or empty ids return null right away, so the data layer never receives them.
            if (string.IsNullOrEmpty(Id))
                return null;

            return await _dal.GetUserAsync(Id);
        }

        public async Task<Dictionary<string, string>> GetUserTenantAsync(string Id)
        {
            if (string.IsNullOrEmpty(Id))
                return null;

            //Get from cache
            string tenantCode = CelloUserCacheService.Get(Id);
            // A cache hit returns a one-entry dictionary that maps the requested Id to its cached
            // tenant code, without querying the data store.
            if (!string.IsNullOrEmpty(tenantCode))
                return new Dictionary<string, string>() { { Id, tenantCode } };

            Dictionary<string, string> dictTenantCode = await _dal.GetUserTenantAsync(Id);
            // On a miss, the whole dictionary from the data layer is added to the cache, so later
            // calls for those ids are served from it.
            CelloUserCacheService.Add(dictTenantCode);

            return dictTenantCode;
        }
    }
}
