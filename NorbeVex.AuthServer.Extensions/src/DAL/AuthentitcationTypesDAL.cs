/*
 * Reads active authentication providers, and active authentication types joined to their active
 * providers, from the NorbeVexConnectionString database, and returns them as dictionaries keyed by
 * the Id Guid's string form. Each public method builds its SQL in a StringBuilder, adding filter
 * clauses and their parameters only when the caller passes filter values. It runs the SQL through
 * FetchQuery and DBAccess and turns each row into a model with the private reader mappers. Column
 * aliases carry AT or AP prefixes so that both mappers can read the same joined row without the
 * two tables' like-named columns clashing.
 */
using AuthenticationProvider = NorbeVex.AuthServer.Core.Models.Consents.AuthenticationProvider;
using AuthenticationType = NorbeVex.AuthServer.Core.Models.Consents.AuthenticationType;
using NorbeVex.AuthServer.Extensions.Models;
using NorbeVex.DAL;
using NorbeVex.ServiceContracts.AccessControlManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace NorbeVex.AuthServer.Extensions.DAL
{
    /// <summary>
    /// Holds no instance state; every call opens its own query against the same connection string
    /// name.
    /// </summary>
    public class AuthentitcationTypesDAL
    {
        private static string CelloConnectionStringName
        {
            get { return "NorbeVexConnectionString"; }
        }

        /// <summary>
        /// A null or empty providerId returns every active provider; otherwise the result has at
        /// most the provider whose Id matches.
        /// </summary>
        public Dictionary<string, AuthenticationProvider> GetAuthenticationProviders(string providerId)
        {
            StringBuilder selectStatement = new StringBuilder();
            selectStatement.Append("SELECT AP.Id AS APId,AP.Name AS APName,AP.Description AS APDescription,AP.CreatedOn AS APCreatedOn,AP.CreatedBy AS APCreatedBy, ");
            selectStatement.Append(" AP.UpdatedOn AS APUpdatedOn,AP.UpdatedBy AS APUpdatedBy,AP.Status AS APStatus ");
            selectStatement.Append(" FROM AuthenticationProviders AS AP WHERE AP.Status =1 ");

            // The clause and its parameter are guarded by the same test, so @providerId is bound
            // exactly when the SQL refers to it.
            if (!String.IsNullOrEmpty(providerId))
                selectStatement.Append(" AND Id=@providerId ");

            selectStatement.Append(" ORDER BY AP.Name ");

            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName);
            fetchQuery.SelectCondition = selectStatement;
            if (!String.IsNullOrEmpty(providerId))
                fetchQuery.AddParameter("@providerId", providerId);
            DBAccess ddb = new DBAccess(CelloConnectionStringName);
            Dictionary<string, AuthenticationProvider> authenticationProviders = new Dictionary<string, AuthenticationProvider>();
            using (IDataReader reader = ddb.ExecuteReader(fetchQuery))
            {
                while (reader.Read())
                {
                    var a = GetAuthenticationProviderFromReader(reader);
                    // Rows are keyed by Id; if the same Id came back twice, the first row read is
                    // kept and later ones are skipped.
                    if (!authenticationProviders.ContainsKey(a.Id.ToString()))
                    {
                        authenticationProviders.Add(a.Id.ToString(), a);
                    }
                }
            }


            return authenticationProviders;

        }

        /// <summary>
        /// Each returned type carries its provider, built from the provider columns of the same
        /// joined row, so no second query is needed.
        /// </summary>
        public Dictionary<string, AuthenticationType> GetAuthenticationTypes(string[] providers)
        {
            StringBuilder selectStatement = new StringBuilder();

            selectStatement.Append("SELECT AT.Id AS ATId,AT.Name AS ATName,AT.Description AS ATDescription,AT.Links AS ATLINKS,AT.Mode AS ATMODE,AT.ProviderId AS ATProviderId,");
            selectStatement.Append(" AT.CreatedBy AS ATCreatedBy,AT.CreatedOn AS ATCreatedOn,AT.UpdatedOn AS ATUpdatedOn,AT.UpdatedBy AS ATUpdatedBy,AT.Status AS ATStatus, ");
            selectStatement.Append(" AP.Id AS APId,AP.Name AS APName,AP.Description AS APDescription,AP.CreatedOn AS APCreatedOn,AP.CreatedBy AS APCreatedBy, ");
            selectStatement.Append(" AP.UpdatedOn AS APUpdatedOn,AP.UpdatedBy AS APUpdatedBy,AP.Status AS APStatus ");
            selectStatement.Append(" FROM AuthenticationTypes AS AT ");
            // The Status filters sit in the join condition, so a type is returned only when both
            // it and its provider are active.
            selectStatement.Append(" INNER JOIN AuthenticationProviders AS AP ON AT.ProviderId = AP.Id AND AT.Status = 1 AND AP.Status = 1 ");
            // Builds one named parameter per provider so the IN list is parameterised. For
            // example, providers ["x","y"] gives " WHERE AP.Id IN (@provider0,@provider1)". A null
            // or empty array adds no WHERE clause and returns types for all active providers.
            if (providers != null && providers.Length > 0)
            {
                string[] providerParameters = new string[providers.Length];
                for (int i = 0; i < providers.Length; i++)
                    providerParameters[i] = "@provider" + i;
                selectStatement.Append(" WHERE AP.Id IN (" + string.Join(",", providerParameters) + ")");
            }

            selectStatement.Append(" ORDER BY AT.Name, AP.Name ");


            FetchQuery fetchQuery = new FetchQuery(CelloConnectionStringName);
            fetchQuery.SelectCondition = selectStatement;
            // With an empty array this loop binds nothing, which matches the SQL, since no IN
            // clause was added in that case.
            if (providers != null)
            {
                for (int i = 0; i < providers.Length; i++)
                    fetchQuery.AddParameter("@provider" + i, providers[i]);
            }

            DBAccess ddb = new DBAccess(CelloConnectionStringName);
            Dictionary<string, AuthenticationType> authenticationTypes = new Dictionary<string, AuthenticationType>();
            using (IDataReader reader = ddb.ExecuteReader(fetchQuery))
            {
                while (reader.Read())
                {
                    AuthenticationType authType = GetAuthenticationTypeFromReader(reader);
                    authType.AuthenticationProvider = GetAuthenticationProviderFromReader(reader);
                    // Keyed by the type's Id, so if a type appeared in more than one joined row,
                    // only the first row's type and provider are kept.
                    if (!authenticationTypes.ContainsKey(authType.Id.ToString()))
                    {
                        authenticationTypes.Add(authType.Id.ToString(), authType);
                    }
                }
            }

            return authenticationTypes;

        }

        /// <summary>
        /// Get Authentication Types
        /// </summary>
        /// <param name="dr"></param>
        /// <returns>AuthenticationType</returns>
        private static AuthenticationType GetAuthenticationTypeFromReader(IDataReader dr)
        {
            // Reads by column alias, so it needs the AT-prefixed aliases from
            // GetAuthenticationTypes. A null UpdatedBy or UpdatedOn becomes an empty string
            // through DBNull.ToString and maps to Guid.Empty or DateTime.MinValue. The other Guid
            // and date columns are parsed directly, so a null or malformed value there throws.
            // Status is set to true without reading the column, which matches the query's Status =
            // 1 filter.
            return new AuthenticationType
            {
                Id = Guid.Parse(dr["ATId"].ToString()),
                Name = dr["ATName"].ToString(),
                Description = dr["ATDescription"].ToString(),
                Links = dr["ATLINKS"].ToString(),
                Mode = dr["ATMODE"].ToString(),
                ProviderId = Guid.Parse(dr["ATProviderId"].ToString()),
                CreatedBy = Guid.Parse(dr["ATCreatedBy"].ToString()),
                CreatedOn = Convert.ToDateTime(dr["ATCreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dr["ATUpdatedBy"].ToString()) ? Guid.Empty : Guid.Parse(dr["ATUpdatedBy"].ToString()),
                UpdatedOn = string.IsNullOrEmpty(dr["ATUpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dr["ATUpdatedOn"].ToString()),
                Status = true
            };
        }

        /// <summary>
        /// Get Authentication Provider From DataReader
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns> 
        private static AuthenticationProvider GetAuthenticationProviderFromReader(IDataReader dr)
        {
            // Shared by both public methods, so each query must supply the AP-prefixed aliases.
            // Null update columns map to Guid.Empty or DateTime.MinValue in the same way as for
            // types.
            return new AuthenticationProvider
            {
                Id = Guid.Parse(dr["APId"].ToString()),
                Name = dr["APName"].ToString(),
                Description = dr["APDescription"].ToString(),
                CreatedOn = Convert.ToDateTime(dr["APCreatedOn"].ToString()),
                CreatedBy = Guid.Parse(dr["APCreatedBy"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dr["APUpdatedBy"].ToString()) ? Guid.Empty : Guid.Parse(dr["APUpdatedBy"].ToString()),
                UpdatedOn = string.IsNullOrEmpty(dr["APUpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dr["APUpdatedOn"].ToString()),
                Status = true
            };
        }
    }
}
