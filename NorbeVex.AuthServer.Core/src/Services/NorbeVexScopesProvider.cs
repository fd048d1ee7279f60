/*
 * Builds the scopes the authorization server offers: four fixed identity scopes (name, openid,
 * profile, email) held in a static list, plus one scope per feature in a tenant's license.
 * GetDefaultScopes uses the product admin tenant's license. GetTenantSpecificScopes looks up the
 * client, loads the license of the given tenant and applies the client's scope restrictions before
 * mapping features. Both copy the static list before MapFeaturestoScopes appends to it, so feature
 * scopes do not pile up in the shared list across calls. Each feature scope carries one ModuleId
 * claim whose description is the feature's module code.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services
{
    public class NorbeVexScopesProvider : IScopeProvider
    {
        private const string UnrestrictedPackageId = "a8174fd7-808f-4cb1-a3e4-f3013684deee";

        private ILicenseService _licenseService;
        /// <summary>
        /// Resolves the license service through the service locator and rebuilds the static
        /// identity scope list, so constructing any instance replaces the list shared by all
        /// instances.
        /// </summary>
        public NorbeVexScopesProvider()
        {
            _licenseService = ServiceLocator.Resolve<ILicenseService>();
            globalScopes = new List<Scope>
            {
                new Scope
                {
                    Name = "name",
                    DisplayName = "Your User Name",
                    IsOpenIdScope = false,
                    Emphasize = true,
                    Claims = new List<ScopeClaim>
                    {
                        new ScopeClaim
                        {
                            Name = "name",
                            Description = "user name",AlwaysIncludeInIdToken = true
                        }
                    }
                },
				 new Scope
                {
                    Name = "openid",
                    DisplayName = "Your user identifier",
                    Required = true,
                    IsOpenIdScope = true,
                    Claims = new List<ScopeClaim>
                    {
                        new ScopeClaim
                        {
                        AlwaysIncludeInIdToken = true,
                        Name =  "sub",
                        Description =  "subject identifier"
                        }
                    }
                },
                new Scope
                {
                    Name = "profile",
                    DisplayName = "Basic profile",
                    Description = "Your basic user profile information.",
                    IsOpenIdScope = true,
                    Emphasize = true,
                    Claims = AuthServerConstants.ScopeToClaimsMapping["profile"].Select(x => new ScopeClaim { Name = x, Description = x }).ToList()
                },
                new Scope
                {
                    Name = "email",
                    DisplayName = "Your email address",
                    IsOpenIdScope = true,
                    Emphasize = true,
                    Claims = new List<ScopeClaim>
                    {
                        new ScopeClaim
                        {
                        Name = "email",
                        Description = "email address",AlwaysIncludeInIdToken = true
                        }
                    }
                }
            };
        }
        private const string ModuleId = "ModuleId";

        /// <summary>
        /// Static, so all instances read the same identity scopes, including the list the last
        /// constructor assigned.
        /// </summary>
        private static List<Scope> globalScopes = new List<Scope>();

        public async Task<IEnumerable<Scope>> GetDefaultScopes()
        {
            var licenseDetails = _licenseService.GetTenantLicense(ProductAdminConstants.ProductAdminTenantId);
            if (licenseDetails == null || licenseDetails.LicenseFeatureDetails == null || licenseDetails.LicenseFeatureDetails.Count < 1)
            {
                // With no license or no features, the shared list itself is returned rather than a
                // copy, so a caller that changes the result also changes what later calls return.
                return globalScopes;
            }
            // Copied because MapFeaturestoScopes appends to the list it is given.
            var tScopes = new List<Scope>(globalScopes);
            return MapFeaturestoScopes(licenseDetails.LicenseFeatureDetails, tScopes);
        }
        public async Task<IEnumerable<Scope>> GetTenantSpecificScopes(string clientId, string tenantId)
        {
            try
            {
                var clientInfo = await ServiceLocator.Resolve<IClientService>().GetAsync(clientId);
                // An unknown client, or a client with an empty tenant ID, yields null rather than
                // an exception.
                if (clientInfo == null || clientInfo.TenantId == Guid.Empty)
                {
                    return null;
                }
                // The license is loaded for the tenantId argument, not for the client's own
                // TenantId.
                var licenseDetails = _licenseService.GetTenantLicense(tenantId);
                if (licenseDetails == null || licenseDetails.LicenseFeatureDetails == null || licenseDetails.LicenseFeatureDetails.Count < 1)
                {
                    // Unlike the default path, a missing or featureless tenant license is an error
                    // here. This ArgumentException is not caught below and reaches the caller
                    // unchanged.
                    throw new ArgumentException(AuthServerResourceManager.GetResourceString("Exception_TenantLicenseNotFound"));
                }
                // ScopeRestrictions holds a JSON array of feature codes, e.g. ["F1","F2"]. A null
                // or empty string means no restrictions.
                List<string> restrictedScopes = !string.IsNullOrEmpty(clientInfo.ScopeRestrictions)
                    ? JsonSerializerFactory.DeserializeFromString<List<string>>(clientInfo.ScopeRestrictions)
                    : null;
                var lstScopes = new List<Scope>(globalScopes);
                // A restriction list that deserializes as empty is treated the same as having no
                // restrictions.
                return restrictedScopes != null && restrictedScopes.Count > 0
                    ? MapFeaturestoScopes(licenseDetails.LicenseFeatureDetails, lstScopes, restrictedScopes)
                    : MapFeaturestoScopes(licenseDetails.LicenseFeatureDetails, lstScopes);
            }
            catch (DbException dex)
            {
                // Only database failures are wrapped in ScopeException, with the original kept as
                // the inner exception.
                throw new ScopeException(AuthServerResourceManager.GetResourceString("Exception_ScopeFetchFailed"), dex);
            }
        }
        private static List<Scope> MapFeaturestoScopes(Dictionary<string, Feature> features, List<Scope> lstScopes, List<string> restrictedScopes = null)
        {
            // Without restrictions, every feature with a non-empty name becomes a scope.
            if (restrictedScopes == null || restrictedScopes.Count < 1)
            {
                lstScopes.AddRange(features.Values.Where(f => !string.IsNullOrEmpty(f.FeatureName)).Select(pf => new Scope
                {
                    DisplayName = pf.FeatureName,
                    Description = pf.FeatureName,
                    Name = pf.FeatureCode,
                    Required = true,
                    IsOpenIdScope = false,
                    Emphasize = true,
                    Claims = new List<ScopeClaim>
                    {
                        new ScopeClaim
                        {
                        AlwaysIncludeInIdToken = true,
                        Description = pf.FeatureModuleCode,
                        Name = ModuleId
                        }
                    }
                }));
            }
            else
            {
                // With restrictions, features whose code is in the list are left out. For example,
                // features A, B and C with restrictions ["B"] yield scopes A and C. This branch
                // does not skip features with empty names.
                lstScopes.AddRange(features.Values.Where(pf => restrictedScopes != null && restrictedScopes.Count > 0 && !restrictedScopes.Contains(pf.FeatureCode)).Select(pf => new Scope
                {
                    DisplayName = pf.FeatureName,
                    Description = pf.FeatureName,
                    Name = pf.FeatureCode,
                    Required = true,
                    IsOpenIdScope = false,
                    Emphasize = true,
                    Claims = new List<ScopeClaim>
                    {
                        new ScopeClaim
                        {
                        AlwaysIncludeInIdToken = true,
                        Description = pf.FeatureModuleCode,
                        Name = ModuleId
                        }
                    }
                }));
            }
            // Returns the same list instance it was given, now extended with the feature scopes.
            return lstScopes;
        }
    }
}
