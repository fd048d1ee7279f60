/*
 * Stores, finds and deletes authorization codes in a SQL database through Entity Framework. Each
 * public method opens its own short-lived context from the private factory, so no tracked entities
 * carry over between calls. RemoveAsync parses its string id as a Guid to find the row it deletes.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.SearchConditions;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.AuthServer.Core.SqlDAL
{
    public class AuthorizationCodeDAL : IAuthorizationCodeDAL
    {
        /// <summary>
        /// Builds a new context for each call with proxies and lazy loading turned off, so returned
        /// entities are plain objects and related data is never loaded on access.
        /// </summary>
        private AuthorizationCodeEntities AuthorizationContext()
        {
            return new AuthorizationCodeEntities(DbMetaData.GetConnectionString("AuthorizationCodeEntities").ConnectionString)
            {
                Configuration =
                {
                    ProxyCreationEnabled = false,
                    LazyLoadingEnabled = false
                }
            };
        }

        public async Task<string> StoreAsync(string id, AuthorizationCode code)
        {
            using (var scope = AuthorizationContext())
            {
                // The caller's string id becomes the entity key before insertion and is returned
                // unchanged. With no await in this method, SaveChanges runs synchronously and the
                // returned task is already complete.
                code.Id = id.ToGuid();
                scope.AuthorizationCodes.Add(code);
                scope.SaveChanges();
                return id;
            }
        }

        public async Task<AuthorizationCode> GetAsync(AuthorizationCodeSearchCondition searchCondition)
        {
            using (var scope = AuthorizationContext())
            {
                // Only codes whose Status is true are candidates. Each non-empty criterion then
                // narrows the query further, so a CompanyCode plus a ClientId returns only rows
                // matching both. FirstOrDefault yields null when nothing matches.
                var query = scope.AuthorizationCodes.Where(ac => ac.Status == true);
                // A null search condition fails this check, so the first active code is returned
                // unfiltered.
                if (searchCondition is AuthorizationCodeSearchCondition)
                {
                    if (!string.IsNullOrEmpty(searchCondition.CompanyCode))
                    {
                        query = query.Where(c => c.CompanyCode == searchCondition.CompanyCode);
                    }
                    if (!searchCondition.SubjectId.IsEmpty())
                    {
                        query = query.Where(c => c.SubjectId == searchCondition.SubjectId);
                    }
                    if (!searchCondition.ClientId.IsEmpty())
                    {
                        query = query.Where(c => c.ClientId == searchCondition.ClientId);
                    }
                    if (!searchCondition.Id.IsEmpty())
                    {
                        query = query.Where(c => c.Id == searchCondition.Id);
                    }
                    return query.FirstOrDefault();
                }

                return query.FirstOrDefault();
            }
        }

        public async Task RemoveAsync(string id)
        {
            using (var scope = AuthorizationContext())
            {
                // Guid.Parse throws FormatException when the id is not Guid text.
                var Id = Guid.Parse(id);
                var code = scope.AuthorizationCodes.Where(ac => ac.Id == Id).FirstOrDefault();
                scope.Entry(code).State = EntityState.Deleted;
                await scope.SaveChangesAsync();
            }
        }
    }
}
