/*
 * Performs create, read, update and delete on TokenDetail entities through an Entity Framework
 * context, TokenManagementEntities. Every method opens its own short-lived context from
 * TokenContext and disposes it before returning, so no entity stays tracked between calls.
 * GetTokensAsync adds optional filters and returns the matches keyed by their Id as a string.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.SearchConditions;
using NorbeVex.AuthServer.Core.Models.Tokens;
using NorbeVex.DAL;
using NorbeVex.Library.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.SqlDAL
{
    public class TokenManagementDAL : ITokenManagementDAL
    {
        #region private fields
        /// <summary>
        /// This name is looked up through DbMetaData.GetConnectionString to get the connection
        /// string for the context.
        /// </summary>
        private const string _clientEntities = "TokenManagementEntities";
        #endregion

        #region private methods
        /// <summary>
        /// resets the Context for each call
        /// </summary>
        /// <returns></returns>
        private TokenManagementEntities TokenContext()
        {
            // Lazy loading and proxy creation are turned off, so returned entities are plain
            // objects. Their related data is not loaded after the context is disposed.
            return new TokenManagementEntities(DbMetaData.GetConnectionString(_clientEntities).ConnectionString)
            {
                Configuration =
                {
                    LazyLoadingEnabled = false,
                    ProxyCreationEnabled = false
                }
            };
        }
        #endregion

        #region ITokenManagementDAL members
        public async Task<String> AddAsync(TokenDetail tokenDetails)
        {
            // A new Guid is assigned before saving, so the caller's object carries the same Id
            // that is returned.
            tokenDetails.Id = Guid.NewGuid();
            using (var context = TokenContext())
            {
                context.TokenDetails.Add(tokenDetails);
                await context.SaveChangesAsync();
            }
            return tokenDetails.Id.ToString();
        }
        public async Task<Int32> UpdateAsync(TokenDetail tokenDetails)
        {
            using (var context = TokenContext())
            {
                context.TokenDetails.Attach(tokenDetails);
                // Marking the entity Modified makes SaveChanges write every property, so the
                // passed object must hold the full row and an existing Id.
                context.Entry(tokenDetails).State = EntityState.Modified;
                return await context.SaveChangesAsync();
            }
        }

        public async Task<Int32> DeleteAsync(String Id)
        {
            using (var context = TokenContext())
            {
                var gid = Id.ToGuid();
                var t = context.TokenDetails.Where(td => td.Id == gid).FirstOrDefault();
                // A missing Id gives 0 rather than an error, the same count as when nothing is
                // deleted.
                if (t == null)
                    return 0;
                context.TokenDetails.Attach(t);
                context.Entry(t).State = EntityState.Deleted;
                return await context.SaveChangesAsync();
            }
        }
        public async Task<TokenDetail> GetAsync(String Id)
        {
            using (var context = TokenContext())
            {
                var gid = Id.ToGuid();
                // Returns null when no token has this Id.
                return context.TokenDetails.Where(td => td.Id == gid).FirstOrDefault();
            }
        }

        public async Task<Dictionary<string, TokenDetail>> GetTokensAsync(TokenDetailSearchCondition searchCondition)
        {
            // A null condition returns null, not an empty dictionary.
            if (searchCondition == null)
                return null;
            using (var context = TokenContext())
            {
                //query preparation
                var query = context.TokenDetails.AsQueryable();

                //start with token type if it is defined
                if (!String.IsNullOrEmpty(searchCondition.TokenType))
                    query = query.Where(td => td.TokenType == searchCondition.TokenType);
                //condition for including expired and invalidated tokens
                if (searchCondition.Status)
                    query = query.Where(t => t.Status);
                //condition for client id 
                if (!searchCondition.ClientId.IsEmpty())
                    query = query.Where(t => t.ClientId == searchCondition.ClientId);
                // The filters above are combined with AND. The dictionary keys are the Guid Ids in
                // their default string form.
                return query.ToDictionary((t) => t.Id.ToString(), (t) => t);
            }
        }
        #endregion
    }
}
