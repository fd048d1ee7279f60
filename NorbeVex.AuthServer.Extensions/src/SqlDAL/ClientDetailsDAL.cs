/*
 * Looks up client registrations in the ClientDetails table: a single client by Id, by Uri, or for
 * a tenant, and filtered lists or counts. Searches and the three duplicate checks share
 * GetQueryFromSearchCondition, which appends AND clauses and a closing ORDER BY to a "WHERE 1 = 1"
 * prefix. The callers then bind the full parameter set whether or not each clause was added. Every
 * row becomes a ClientDetail through GetClientDetailsFromDataReader, which reads columns by name
 * from SELECT *. The single-row lookups return the first row read and dispose the reader as the
 * return leaves the using block, or return null when no row comes back.
 */
using ClientDetail = NorbeVex.AuthServer.Core.Models.Clients.ClientDetail;
using ClientSearchCondition = NorbeVex.AuthServer.Core.Models.Clients.ClientSearchCondition;
using NorbeVex.AuthServer.Extensions.Models;
using NorbeVex.DAL;
using ProductAdminConstants = NorbeVex.Library.ProductAdminConstants;
using NorbeVex.ServiceContracts.AccessControlManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace NorbeVex.AuthServer.Extensions.SqlDAL
{
    /// <summary>
    /// Holds no instance state; every method builds and runs its own query against the
    /// NorbeVexConnectionString connection.
    /// </summary>
    public class ClientDetailsDAL
    {
        private static string CelloConnectionStringName
        {
            get { return "NorbeVexConnectionString"; }
        }


        /// <summary>
        /// Returns the active client with the given Id, or null if there is none or it is inactive.
        /// </summary>
        public ClientDetail Get(string clientId)
        {
            StringBuilder selectStatement = new StringBuilder();
            selectStatement.Append("SELECT * FROM ClientDetails AS CD WHERE Status =1 ");
            selectStatement.Append(" AND Id=@clientId ORDER BY CD.Name ");
            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName);
            fetchQuery.SelectCondition = selectStatement;
            fetchQuery.AddParameter("@clientId", clientId);
            using (IDataReader reader = new DBAccess(CelloConnectionStringName).ExecuteReader(fetchQuery)) { while (reader.Read()) { return GetClientDetailsFromDataReader(reader); } }
            return null;
        }

        /// <summary>
        /// A null condition yields null rather than an empty dictionary. Otherwise the result maps
        /// each matching client's Id string to the client.
        /// </summary>
        public Dictionary<string, ClientDetail> GetClients(ClientSearchCondition searchCondition)
        {
            if (searchCondition == null)
                return null;

            StringBuilder selectStatement = new StringBuilder();
            selectStatement.Append("SELECT * FROM ClientDetails WHERE 1 =1 ");
            GetQueryFromSearchCondition(searchCondition, selectStatement);

            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName);
            fetchQuery.SelectCondition = selectStatement;
            fetchQuery.AddParameter("@id", searchCondition.Id);
            // The name and uri values are wrapped in % for substring LIKE matching. For example,
            // Name "portal" is bound as "%portal%" and matches "Admin portal v2". These parameters
            // are bound even when the LIKE clause was not appended, because the SQL then just
            // never refers to them.
            fetchQuery.AddParameter("@name", "%" + searchCondition.Name + "%");
            fetchQuery.AddParameter("@uri", "%" + searchCondition.Uri + "%");
            fetchQuery.AddParameter("@tenantId", searchCondition.TenantId);
            // The "F" format binds the enum member's name, so the stored column is compared
            // against the enum name as text.
            fetchQuery.AddParameter("@clientType", searchCondition.ClientType.Value.ToString("F"));
            fetchQuery.AddParameter("@appType", searchCondition.ApplicationTypes.Value.ToString("F"));
            fetchQuery.AddParameter("@flow", searchCondition.Flows);
            DBAccess ddb = new DBAccess(CelloConnectionStringName);
            Dictionary<string, ClientDetail> clients = new Dictionary<string, ClientDetail>();
            using (IDataReader reader = ddb.ExecuteReader(fetchQuery))
            {
                while (reader.Read())
                {
                    var c = GetClientDetailsFromDataReader(reader);
                    if (c != null)
                    {
                        // The dictionary is keyed by client Id; if an Id came back twice, the
                        // first row read is kept.
                        if (!clients.ContainsKey(c.Id.ToString()))
                        {
                            clients.Add(c.Id.ToString(), c);
                        }
                    }
                }
            }

            return clients;
        }


        /// <summary>
        /// Matches Uri exactly (no LIKE), among active clients only, and returns the first matching
        /// row or null.
        /// </summary>
        public ClientDetail GetByUri(string clientUri)
        {
            StringBuilder selectStatement = new StringBuilder();
            selectStatement.Append("SELECT * FROM ClientDetails WHERE Status =1 AND Uri=@uri ");
            DBAccess ddb = new DBAccess(CelloConnectionStringName);
            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName);
            fetchQuery.SelectCondition = selectStatement;
            fetchQuery.AddParameter("@uri", clientUri);
            using (IDataReader reader = ddb.ExecuteReader(fetchQuery))
            {
                while (reader.Read())
                {
                    return GetClientDetailsFromDataReader(reader);
                }
            }

            return null;
        }

        /// <summary>
        /// Matches either the given tenant's client with the requested application type and flow,
        /// or the product admin tenant's MultiTenantAccess client with the same flow. The query has
        /// no ORDER BY, so when both exist, the row returned is whichever the reader yields first.
        /// Status is not filtered here.
        /// </summary>
        public ClientDetail GetTenantClient(ClientSearchCondition searchCondition)
        {
            StringBuilder selectStatement = new StringBuilder("select *  from ClientDetails where ");
            selectStatement.Append("(tenantid = @tenantId and Applicationtypes=@appType AND Flows=@flow) ");
            selectStatement.Append(" or (tenantid=@productAdminTenantId and ApplicationTypes=@multiTenantType AND Flows=@flow)");

            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName) { SelectCondition = selectStatement };
            fetchQuery.AddParameter("@productAdminTenantId", ProductAdminConstants.ProductAdminTenantId);
            fetchQuery.AddParameter("@tenantId", searchCondition.TenantId);
            fetchQuery.AddParameter("@appType", searchCondition.ApplicationTypes.Value.ToString("F"));
            fetchQuery.AddParameter("@multiTenantType", ApplicationTypes.MultiTenantAccess.ToString("F"));
            fetchQuery.AddParameter("@flow", searchCondition.Flows);
            using (IDataReader reader = new DBAccess(CelloConnectionStringName).ExecuteReader(fetchQuery)) { while (reader.Read()) { return GetClientDetailsFromDataReader(reader); } }
            return null;
        }

        /// <summary>
        /// Get Client Details
        /// </summary>
        /// <param name="dr"></param>
        /// <returns>ClientDetail</returns>
        private static ClientDetail GetClientDetailsFromDataReader(IDataReader dr)
        {
            // Reads every column by name, so it relies on SELECT * returning all of these columns.
            // Null UpdatedOn and UpdatedBy become empty strings through DBNull.ToString and map to
            // DateTime.MinValue and Guid.Empty. The booleans are parsed from the text "True" or
            // "False" and the lifetimes from integer text, so a null in those columns throws.
            // Status is always set to true, whatever the row holds.
            return new ClientDetail
            {
                Id = Guid.Parse(dr["Id"].ToString()),
                TenantId = Guid.Parse(dr["TenantId"].ToString()),
                Name = dr["Name"].ToString(),
                Description = dr["Description"].ToString(),
                Secret = dr["Secret"].ToString(),
                Uri = dr["Uri"].ToString(),
                LogoUri = dr["LogoUri"].ToString(),
                ApplicationTypes = dr["ApplicationTypes"].ToString(),
                RequireConsent = Convert.ToBoolean(dr["RequireConsent"].ToString()),
                AllowRememberConsent =  Convert.ToBoolean(dr["AllowRememberConsent"].ToString()),
                Flows = dr["Flows"].ToString(),
                RedirectUris = dr["RedirectUris"].ToString(),
                SigningKeyType = dr["SigningKeyType"].ToString(),
                IdentityTokenLifetime = Convert.ToInt64(dr["IdentityTokenLifetime"].ToString()),
                AccessTokenLifetime = Convert.ToInt64(dr["AccessTokenLifetime"].ToString()),
                RefreshTokenLifetime = Convert.ToInt64(dr["RefreshTokenLifetime"].ToString()),
                AuthorizationCodeLifetime = Convert.ToInt64(dr["AuthorizationCodeLifetime"].ToString()),
                ScopeRestrictions = dr["ScopeRestrictions"].ToString(),
                AccessTokenType = dr["AccessTokenType"].ToString(),
                CreatedBy = Guid.Parse(dr["CreatedBy"].ToString()),
                CreatedOn = Convert.ToDateTime(dr["CreatedOn"].ToString()),
                UpdatedOn = !string.IsNullOrEmpty(dr["UpdatedOn"].ToString()) ? Convert.ToDateTime(dr["UpdatedOn"].ToString()) : DateTime.MinValue,
                UpdatedBy = string.IsNullOrEmpty(dr["UpdatedBy"].ToString()) ? Guid.Empty : Guid.Parse(dr["UpdatedBy"].ToString()),
                Status = true,
                PublicAccessAllowed = Convert.ToBoolean(dr["PublicAccessAllowed"].ToString()),
                ClientType = dr["ClientType"].ToString()
            };
        }

        /// <summary>
        /// Appends only the filters whose condition fields are set: a non-empty Guid, a non-empty
        /// string, or a nullable with a value. It ends by appending ORDER BY Name, so callers must
        /// not add clauses after calling it. A null condition appends nothing, not even the ORDER
        /// BY.
        /// </summary>
        private static void GetQueryFromSearchCondition(ClientSearchCondition searchCondition, StringBuilder query)
        {
            if (searchCondition == null)
                return;

            if (searchCondition.Id != Guid.Empty)
            {
                query.Append(" AND Id = @id ");
            }

            if (!string.IsNullOrEmpty(searchCondition.Name))
            {
                query.Append(" AND Name like @name ");
            }

            if (!string.IsNullOrEmpty(searchCondition.Uri))
            {
                query.Append(" AND Uri like @uri ");
            }

            if (searchCondition.TenantId != Guid.Empty)
            {
                query.Append(" AND TenantId = @tenantId ");
            }

            if (searchCondition.ClientType.HasValue && searchCondition.ClientType.HasValue)
            {
                query.Append(" AND ClientType = @clientType ");
            }

            if (searchCondition.ApplicationTypes.HasValue && searchCondition.ApplicationTypes.HasValue)
            {
                query.Append(" AND ApplicationTypes = @appType ");
            }

            // Only a true PublicAccessible value narrows the result; false or null leaves public
            // access unfiltered.
            if (searchCondition.PublicAccessible.HasValue && searchCondition.PublicAccessible.HasValue)
            {
                if (searchCondition.PublicAccessible.Value)
                    query.Append(" AND PublicAccessAllowed = 1 ");
            }

            // Status = 1 is added when IncludeAllClients is false or Status is false. Inactive
            // clients are included only when IncludeAllClients is true and Status is true.
            if (!searchCondition.IncludeAllClients)
                query.Append(" AND Status = 1 ");

            if (!searchCondition.Status)
                query.Append(" AND Status = 1 ");

            // This is the only clause that uses @flow; GetClients binds it, but the three
            // duplicate-count methods below do not.
            if (!string.IsNullOrEmpty(searchCondition.Flows))
            {
                query.Append(" AND Flows = @flow ");
            }

            query.Append(" ORDER BY Name ");
        }

        /// <summary>
        /// Counts the clients that match the condition's filters and reports whether at least one
        /// exists. The caller decides which filters apply, for example by setting Uri and TenantId.
        /// </summary>
        public bool IsClientUriDuplicate(ClientSearchCondition clientSearchCondition)
        {
            StringBuilder selectStatement = new StringBuilder();
            selectStatement.Append("SELECT COUNT(*) FROM ClientDetails WHERE 1 = 1 ");
            GetQueryFromSearchCondition(clientSearchCondition, selectStatement);
            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName);
            fetchQuery.SelectCondition = selectStatement;
            fetchQuery.AddParameter("@id", clientSearchCondition.Id);
            fetchQuery.AddParameter("@name", "%" + clientSearchCondition.Name + "%");
            fetchQuery.AddParameter("@uri", "%" + clientSearchCondition.Uri + "%");
            fetchQuery.AddParameter("@tenantId", clientSearchCondition.TenantId);
            fetchQuery.AddParameter("@clientType", clientSearchCondition.ClientType.Value.ToString("F"));
            fetchQuery.AddParameter("@appType", clientSearchCondition.ApplicationTypes.Value.ToString("F"));
            DBAccess ddb = new DBAccess(CelloConnectionStringName);
            // COUNT(*) comes back as an int from ExecuteScalar; any count of 1 or more means a
            // matching client already exists.
            return (int)ddb.ExecuteScalar(fetchQuery)>0;
        }

        /// <summary>
        /// Its SQL and parameters are the same as IsClientUriDuplicate's, so which clients count as
        /// a match depends only on the fields the caller sets, such as Name for a substring match.
        /// </summary>
        public bool IsClientNameDuplicate(ClientSearchCondition searchCondition)
        {
            StringBuilder selectStatement = new StringBuilder();
            selectStatement.Append("SELECT COUNT(*) FROM ClientDetails WHERE 1 = 1 ");
            GetQueryFromSearchCondition(searchCondition, selectStatement);

            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName);
            fetchQuery.SelectCondition = selectStatement;
            fetchQuery.AddParameter("@id", searchCondition.Id);
            fetchQuery.AddParameter("@name", "%" + searchCondition.Name + "%");
            fetchQuery.AddParameter("@uri", "%" + searchCondition.Uri + "%");
            fetchQuery.AddParameter("@tenantId", searchCondition.TenantId);
            fetchQuery.AddParameter("@clientType", searchCondition.ClientType.Value.ToString("F"));
            fetchQuery.AddParameter("@appType", searchCondition.ApplicationTypes.Value.ToString("F"));
            DBAccess ddb = new DBAccess(CelloConnectionStringName);
            return (int)ddb.ExecuteScalar(fetchQuery) > 0;
        }

        /// <summary>
        /// Its query is the same as the two methods above. The name only marks its use as a general
        /// check across whichever filters the condition carries.
        /// </summary>
        public bool IsClientDuplicate(ClientSearchCondition searchCondition)
        {
            StringBuilder selectStatement = new StringBuilder();
            selectStatement.Append("SELECT COUNT(*) FROM ClientDetails WHERE 1 = 1 ");
            GetQueryFromSearchCondition(searchCondition, selectStatement);
            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName);
            fetchQuery.SelectCondition = selectStatement;
            fetchQuery.AddParameter("@id", searchCondition.Id);
            fetchQuery.AddParameter("@name", "%" + searchCondition.Name + "%");
            fetchQuery.AddParameter("@uri", "%" + searchCondition.Uri + "%");
            fetchQuery.AddParameter("@tenantId", searchCondition.TenantId);
            fetchQuery.AddParameter("@clientType", searchCondition.ClientType.Value.ToString("F"));
            fetchQuery.AddParameter("@appType", searchCondition.ApplicationTypes.Value.ToString("F"));
            DBAccess ddb = new DBAccess(CelloConnectionStringName);
            return (int)ddb.ExecuteScalar(fetchQuery) > 0;
        }
    }
}
