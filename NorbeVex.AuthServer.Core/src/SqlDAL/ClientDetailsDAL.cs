/*
 * Stores and queries client detail records through an Entity Framework context that is built fresh
 * for each call from a named connection string. Every method opens and disposes its own context,
 * so no tracked state carries over between calls and the entities returned are detached. Writes
 * report the row count from SaveChangesAsync, and -1 means the id matched no row. Searches and
 * duplicate checks start from active clients (Status true), add one filter for each
 * search-condition field that is set, and exclude the caller's own Id.
 */
namespace NorbeVex.AuthServer.Core.SqlDAL
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using Ancilliary;
    using DAL;
    using Library.DataAccessLayer;
    using Models;
    using Models.Clients;

    public class ClientDetailsDAL : IClientDetailsDAL
    {
        /// <summary>
        /// Key under which DbMetaData looks up the connection string for the client store.
        /// </summary>
        private const string _clientEntities = "ClientManagementEntities";

        /// <summary>
        /// Lazy loading and proxy creation are turned off because every caller disposes the context
        /// before its entity is used, so related data is never loaded later and plain objects are
        /// returned.
        /// </summary>
        private ClientManagementEntities CurrentContext()
        {
            var context = new ClientManagementEntities(DbMetaData.GetConnectionString(_clientEntities).ConnectionString);

            context.Configuration.LazyLoadingEnabled = false;
            context.Configuration.ProxyCreationEnabled = false;

            return context;
        }

        public async Task<string> AddAsync(ClientDetail client)
        {
            using (var context = CurrentContext())
            {
                // Any Id the caller set is overwritten, so the returned string is always a new
                // GUID in its default hyphenated 36-character form.
                client.Id = Guid.NewGuid();
                context.ClientDetails.Add(client);

                try
                {
                    await context.SaveChangesAsync();
                }
                catch (Exception)
                {
                    throw;
                }

                return client.Id.ToString();
            }
        }

        public async Task<int> UpdateAsync(ClientDetail client)
        {
            using (var context = CurrentContext())
            {
                // Attaching and marking the entity Modified writes every mapped column from the
                // caller's object, so properties the caller left unset are saved as their default
                // values.
                context.ClientDetails.Attach(client);
                context.Entry(client).State = EntityState.Modified;
                int returnRes = await context.SaveChangesAsync();

                return returnRes;
            }
        }

        public async Task<int> DeleteAsync(string clientId)
        {
            using (var context = CurrentContext())
            {
                var gid = clientId.ToGuid();

                var client =
                        await
                            context.ClientDetails
                                   .Where(c => c.Id == gid)
                                   .FirstOrDefaultAsync();
                // -1 separates "no such client" from a save count, which is 1 for one deleted row.
                if (client == null)
                {
                    return -1;
                }

                context.ClientDetails.Attach(client);
                // The row is removed when the changes are saved, and the affected-row count is
                // returned.
                context.Entry(client).State = EntityState.Deleted;
                int returnRes = await context.SaveChangesAsync();

                return returnRes;
            }
        }

        public async Task<ClientDetail> GetAsync(string clientId)
        {
            using (var context = CurrentContext())
            {
                var gid = clientId.ToGuid();

                // Status is not checked, so a soft-deleted client is still returned; the result is
                // null when no row has this Id.
                return
                    context.ClientDetails.Where(cd => cd.Id == gid).FirstOrDefault();
            }
        }

        /// <summary>
        /// A null condition yields null rather than an empty dictionary. Results are keyed by the
        /// Id's string form, and ToDictionary throws if two rows share a key, so this relies on Id
        /// being unique.
        /// </summary>
        public async Task<Dictionary<string, ClientDetail>> GetClientsAsync(ClientSearchCondition searchCondition)
        {
            if (searchCondition == null)
            {
                return null;
            }

            using (var context = CurrentContext())
            {
                var query =
                          context
                              .ClientDetails
                              .Where(c => c.Status == true);

                if (searchCondition.Id != Guid.Empty)
                {
                    query = query.Where(cd => cd.Id == searchCondition.Id);
                }

                if (!String.IsNullOrEmpty(searchCondition.Name))
                {
                    // Contains becomes a substring match, so a Name of "Port" matches "Portal" and
                    // "Import"; Uri and TenantId below require exact equality.
                    query = query.Where(cd => cd.Name.Contains(searchCondition.Name));
                }

                if (!String.IsNullOrEmpty(searchCondition.Uri))
                {
                    query = query.Where(cd => cd.Uri == searchCondition.Uri);
                }

                if (searchCondition.TenantId != Guid.Empty)
                {
                    query = query.Where(cd => cd.TenantId == searchCondition.TenantId);
                }

                if (searchCondition.ClientType != null)
                {
                    if (searchCondition.ClientType != null)
                    {
                        // "F" formatting gives the enum member's name, or for a flags combination
                        // the names joined by ", ", so the stored column must hold exactly that
                        // text.
                        var strClientType = (searchCondition.ClientType).Value.ToString("F");

                        query = query.Where(cd => cd.ClientType == strClientType);
                    }
                }

                if (searchCondition.ApplicationTypes != null)
                {
                    if (searchCondition.ApplicationTypes != null)
                    {
                        var appType = (searchCondition.ApplicationTypes).Value.ToString("F");

                        query = query.Where(cd => cd.ApplicationTypes == appType);
                    }
                }

                if (searchCondition.PublicAccessible != null)
                {
                    if (searchCondition.PublicAccessible != null)
                    {
                        // Only true narrows the result; false adds no filter and returns public
                        // and non-public clients alike.
                        if (searchCondition.PublicAccessible.Value)
                        {
                            query = query.Where(c => c.PublicAccessAllowed == true);
                        }
                    }
                }

                // With IncludeAllClients the Status field of the condition is not consulted.
                if (searchCondition.IncludeAllClients)
                {
                    return query.ToDictionary(t => t.Id.ToString(), t => t);
                }
                else
                {
                    if (!searchCondition.Status)
                    {
                        query = query.Where(cd => cd.Status == false);
                    }

                    return query.ToDictionary(t => t.Id.ToString(), t => t);
                }
            }
        }

        /// <summary>
        /// A soft delete keeps the row but sets Status false, so it drops out of the searches and
        /// duplicate checks, which require Status true, while GetAsync and GetByUriAsync still find
        /// it.
        /// </summary>
        public async Task<int> SoftDeleteAsync(string clientId)
        {
            using (var context = CurrentContext())
            {
                var gid = clientId.ToGuid();

                var client =
                        await
                            context.ClientDetails
                                   .Where(c => c.Id == gid)
                                   .FirstOrDefaultAsync();
                if (client == null)
                {
                    return -1;
                }
                else
                {
                    client.Status = false;
                }

                context.ClientDetails.Attach(client);
                // Marking the entity Modified saves every column, not only Status.
                context.Entry(client).State = EntityState.Modified;

                int returnValue = await context.SaveChangesAsync();

                return returnValue;
            }
        }

        public async Task<ClientDetail> GetByUriAsync(string clientUri)
        {
            using (var context = CurrentContext())
            {
                // Status is not filtered and no order is given, so if several rows share the Uri,
                // which one comes back is not fixed; null means no match.
                return
                    await
                    context.ClientDetails.Where(c => c.Uri == clientUri).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// True when another active client has this Uri within the tenant. Excluding the given Id
        /// lets an edit pass: when client X keeps its own Uri u in tenant T and no other active
        /// client uses u, the result is false. Each filter applies only when its field is set, so
        /// an empty Uri makes any other active client count.
        /// </summary>
        public async Task<bool> IsClientUriDuplicate(ClientSearchCondition clientSearchCondition)
        {
            using (var context = CurrentContext())
            {
                var query = context.ClientDetails.Where(c => c.Status == true);

                if (!String.IsNullOrEmpty(clientSearchCondition.Uri))
                {
                    query = query.Where(c => c.Uri == clientSearchCondition.Uri);
                }

                if (!clientSearchCondition.TenantId.IsEmpty())
                {
                    query = query.Where(c => c.TenantId == clientSearchCondition.TenantId);
                }

                if (!clientSearchCondition.Id.IsEmpty())
                {
                    query = query.Where(c => c.Id != clientSearchCondition.Id);
                }

                // ToList loads every matching row into memory before counting.
                return query.ToList().Count > 0;
            }
        }

        public async Task<bool> IsClientNameDuplicate(ClientSearchCondition clientSearchCondition)
        {
            using (var context = CurrentContext())
            {
                // Status is a boolean here, so this filter is the same as Status == true in the
                // other queries.
                var query = context.ClientDetails.Where(c => c.Status);

                if (!String.IsNullOrEmpty(clientSearchCondition.Name))
                {
                    // Only an existing name equal to the given name counts as a duplicate.
                    query = query.Where(c => c.Name == clientSearchCondition.Name);
                }

                if (!clientSearchCondition.TenantId.IsEmpty())
                {
                    query = query.Where(c => c.TenantId == clientSearchCondition.TenantId);
                }

                if (!clientSearchCondition.Id.IsEmpty())
                {
                    query = query.Where(c => c.Id != clientSearchCondition.Id);
                }

                return query.ToList().Count > 0;
            }
        }

        /// <summary>
        /// Any other active client in the tenant with the same application type and client type
        /// counts as a duplicate; Name and Uri play no part. When neither type is given, any other
        /// active client in the tenant counts.
        /// </summary>
        public async Task<bool> IsClientDuplicate(ClientSearchCondition clientSearchCondition)
        {
            using (var context = CurrentContext())
            {
                var query = context.ClientDetails.Where(c => c.Status == true);

                if (!clientSearchCondition.TenantId.IsEmpty())
                {
                    query = query.Where(c => c.TenantId == clientSearchCondition.TenantId);
                }

                if (!clientSearchCondition.Id.IsEmpty())
                {
                    query = query.Where(c => c.Id != clientSearchCondition.Id);
                }

                if (clientSearchCondition.ApplicationTypes != null)
                {
                    if (clientSearchCondition.ApplicationTypes != null)
                    {
                        // Formatting as in GetClientsAsync, so the comparison is against the enum
                        // name text stored in the column.
                        var appType = (clientSearchCondition.ApplicationTypes).Value.ToString("F");

                        query = query.Where(c => c.ApplicationTypes == appType);
                    }
                }

                if (clientSearchCondition.ClientType != null)
                {
                    if (clientSearchCondition.ClientType != null)
                    {
                        var clientType = (clientSearchCondition.ClientType).Value.ToString("F");

                        query = query.Where(c => c.ClientType == clientType);
                    }
                }

                return query.ToList().Count > 0;
            }
        }
    }
}
