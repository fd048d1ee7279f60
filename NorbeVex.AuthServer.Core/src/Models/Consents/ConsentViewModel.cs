/*
 * Builds the consent page's model from a validated authorize request and turns the posted answer
 * back into a UserConsent. The request constructor splits the granted scopes into identity and
 * application lists through ToViewModel, each one pre-selected. After the page posts, IdScopes and
 * AppScopes carry the ticked names, and Transform merges them into one stored consent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.Models;

namespace NorbeVex.AuthServer.Core.Models.Consents
{
    /// <summary>
    /// What the consent page shows (client, user, the identity and application scopes asked for)
    /// and what it posts back (the scopes the user ticked, as comma separated names).
    /// </summary>
    public class ConsentViewModel
    {
        /// <summary>
        /// Parameterless so a posted form can bind into it; the scope lists stay null in that case.
        /// </summary>
        public ConsentViewModel()
        {
        }

        public ConsentViewModel(ValidatedAuthorizeRequest request, string userName)
        {
            UserName = userName;
            ClientId = request.ClientId;
            CompanyCode = request.CompanyCode;
            // Without a client, name and logo stay null, the tenant stays Guid.Empty and
            // remembering consent is not offered.
            if (request.Client != null)
            {
                ClientName = request.Client.Name;
                ClientLogoUrl = request.Client.LogoUri;
                TenantId = request.Client.TenantId;
                AllowRememberConsent = request.Client.AllowRememberConsent;
            }

            // With no validated scopes, both lists come out empty rather than null.
            var granted = request.ValidatedScopes != null ? request.ValidatedScopes.GrantedScopes : new List<Scope>();
            IdentityScopes = granted.Where(s => s.IsOpenIdScope).Select(s => ToViewModel(s)).ToList();
            ApplicationScopes = granted.Where(s => !s.IsOpenIdScope).Select(s => ToViewModel(s)).ToList();
        }

        public string UserName { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientLogoUrl { get; set; }
        public string CompanyCode { get; set; }
        public Guid TenantId { get; set; }
        public bool AllowRememberConsent { get; set; }
        public string PostUrl { get; set; }
        public bool RememberConsent { get; set; }
        public List<ScopeViewModel> IdentityScopes { get; set; }
        public List<ScopeViewModel> ApplicationScopes { get; set; }

        /// <summary>Identity scopes the user consented to, comma separated.</summary>
        public string IdScopes { get; set; }

        /// <summary>Application scopes the user consented to, comma separated.</summary>
        public string AppScopes { get; set; }

        /// <summary>
        /// The consent to store: the identity and application scopes joined with commas.
        /// </summary>
        public UserConsent Transform()
        {
            // Example: IdScopes "openid, profile" and AppScopes "api,openid," give openid, profile
            // and api. Blanks are dropped, names are trimmed and duplicates are removed, so
            // ConsentedScopes is "openid,profile,api".
            var scopes = new[] { IdScopes, AppScopes }
                .Where(s => !string.IsNullOrEmpty(s))
                .SelectMany(s => s.Split(','))
                .Select(s => s.Trim())
                .Where(s => s.Length > 0)
                .Distinct();

            // An empty client id becomes Guid.Empty, while text that is not a Guid makes
            // Guid.Parse throw FormatException. Remembering the consent also allows storing it,
            // and the creation time is UTC.
            return new UserConsent
            {
                ClientId = string.IsNullOrEmpty(ClientId) ? Guid.Empty : Guid.Parse(ClientId),
                TenantId = TenantId,
                ConsentedScopes = string.Join(",", scopes),
                RememberConsent = RememberConsent,
                IsConsentStorageAllowed = RememberConsent,
                WasConsentGranted = true,
                CreatedOn = DateTime.UtcNow,
                Status = true
            };
        }

        private static ScopeViewModel ToViewModel(Scope scope)
        {
            return new ScopeViewModel
            {
                Name = scope.Name,
                DisplayName = scope.DisplayName,
                Description = scope.Description,
                Required = scope.Required,
                Emphasize = scope.Emphasize,
                IsSelected = true
            };
        }
    }
}
