/*
 * Serves authentication providers and types for the web client from a process cache, and queries
 * AuthenticationTypesService when the cache entry is empty. Providers come back as an Id-to-Name
 * map. Types come back grouped by provider Id, and each group maps a type Id to its Name. Both
 * methods catch only DbException: they log it on a background task and return null, and null is
 * also returned when no data exists.
 */
#region USING DIRECTIVES

using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Extensions.Models;
using NorbeVex.AuthServer.Extensions.Services;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.TenantManagement;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

#endregion USING DIRECTIVES

namespace NorbeVexWebClient.Services
{
    public static class AuthenticationService
    {
        #region PRIVATE FIELDS

        /// <summary>
        /// Policy name passed to ExceptionService.HandleException in both catch blocks.
        /// </summary>
        private const string LoggingPolicy = "GlobalExceptionLogger";
        /// <summary>
        /// Prefix joined with Providers or Types to form the two cache keys, for example
        /// "AuthDetailsKey_Providers".
        /// </summary>
        private const string CacheKey = "AuthDetailsKey_";
        private const string Providers = "Providers";
        private const string Types = "Types";

        /// <summary>
        /// Shared instance created by the static constructor; only GetAuthenticationProviders uses
        /// it, while GetAuthenticationTypes creates new instances on each call.
        /// </summary>
        private static readonly AuthenticationTypesService authService;

        #endregion PRIVATE FIELDS

        #region CONSTRUCTOR

        static AuthenticationService()
        {
            authService = null;
            authService = new AuthenticationTypesService();
        }

        #endregion CONSTRUCTOR

        #region PUBLIC METHODS

        /// <summary>
        /// To get the Providers from the database.
        /// </summary>
        public static Dictionary<string, string> GetAuthenticationProviders()
        {
            try
            {
                // The as-cast yields null when the entry is missing or holds another type, and
                // either case falls through to a database load.
                Dictionary<string, string> authProviders = CacheManager.GetData($"{CacheKey}{Providers}") as Dictionary<string, string>;

                if (authProviders != null && authProviders.Count > 0)
                {
                    return authProviders;
                }

                Dictionary<string, AuthenticationProvider> providers = authService.GetAuthenticationProviders(null);

                // An empty result returns null without being cached, so the next call queries
                // again.
                if (providers == null || providers.Count < 1)
                {
                    return null;
                }

                // Keys are provider Ids as strings; a duplicate Id makes ToDictionary throw
                // ArgumentException, which this catch does not handle.
                authProviders = providers.OrderBy(o => o.Value.Name)
                                         .ToDictionary(t => t.Value.Id.ToString(), t => t.Value.Name);
                CacheManager.AddToCache($"{CacheKey}{Providers}", authProviders);
                return authProviders;
            }
            catch (DbException exception)
            {
                // The logging task is not awaited, so the caller gets null without waiting for the
                // log write.
                Task.Run(() => ExceptionService.HandleException(exception, LoggingPolicy));
                return null;
            }
        }

        /// <summary>
        /// To get the Types from the database.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetAuthenticationTypes(string providerId)
        {
            try
            {
                Dictionary<string, AuthenticationType> types = CacheManager.GetData($"{CacheKey}{Types}") as Dictionary<string, AuthenticationType>;

                if (types == null || types.Count < 1)
                {
                    // A null or empty providerId is passed as a null filter, which loads types for
                    // all providers.
                    types = new AuthenticationTypesService().GetAuthenticationTypes(!string.IsNullOrEmpty(providerId) ? new[] { providerId } : null);

                    if (types == null || types.Count < 1)
                    {
                        return null;
                    }

                    CacheManager.AddToCache($"{CacheKey}{Types}", types);
                }

                Dictionary<string, AuthenticationType> authTypres = null;

                // The returned grouping is always built from this fresh query, filtered to one
                // provider when providerId is given, whatever the cache held.
                if (!string.IsNullOrEmpty(providerId))
                {
                    authTypres = new AuthenticationTypesService().GetAuthenticationTypes(new[] { providerId });
                }
                else
                {
                    authTypres = new AuthenticationTypesService().GetAuthenticationTypes(null);
                }

                // Keys are added lowercased but looked up with the raw ToString, so this comparer
                // is what makes them match: a ProviderId printing "ABC" is stored as "abc" and
                // later found by "ABC".
                var returntypes = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

                foreach (var type in authTypres)
                {
                    if (!returntypes.ContainsKey(type.Value.ProviderId.ToString()))
                        returntypes.Add(type.Value.ProviderId.ToString().ToLowerInvariant(), new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));

                    // If a type Id repeats within one provider, the first Name seen is kept.
                    if (!returntypes[type.Value.ProviderId.ToString()].ContainsKey(type.Value.Id.ToString()))
                        returntypes[type.Value.ProviderId.ToString()].Add(type.Value.Id.ToString().ToLowerInvariant(), type.Value.Name);
                }

                return returntypes;
            }
            catch (DbException exception)
            {
                Task.Run(() => ExceptionService.HandleException(exception, LoggingPolicy));
                return null;
            }
        }

        #endregion PUBLIC METHODS
    }
}
