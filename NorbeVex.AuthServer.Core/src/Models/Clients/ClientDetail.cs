/*
 * Holds one client registration as a plain data contract. ClientManagementEntities exposes it as
 * the ClientDetails set, and ValidatedAuthorizeRequest carries it as Client. From it
 * ConsentViewModel copies the name, logo, tenant and remember-consent flag for the consent page.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Clients
{
    /// <summary>
    /// A client application registered with the authorization server (a row of ClientDetails).
    /// ApplicationTypes, ClientType, Flows, SigningKeyType and AccessTokenType hold enum member
    /// names; RedirectUris and ScopeRestrictions hold JSON arrays of strings.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ClientDetail
    {
        /// <summary>
        /// Key of the row. ConsentViewModel.Transform stores a consent's client as a Guid parsed
        /// from the request's client id text, not read from this object.
        /// </summary>
        [DataMember] public Guid Id { get; set; }
        [DataMember] public Guid TenantId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Secret { get; set; }
        [DataMember] public string Uri { get; set; }
        [DataMember] public string LogoUri { get; set; }
        [DataMember] public string ApplicationTypes { get; set; }
        [DataMember] public string ClientType { get; set; }
        [DataMember] public string Flows { get; set; }
        [DataMember] public string RedirectUris { get; set; }
        [DataMember] public string ScopeRestrictions { get; set; }
        [DataMember] public bool RequireConsent { get; set; }
        /// <summary>
        /// Copied onto ConsentViewModel.AllowRememberConsent when the request carries this client.
        /// The page's RememberConsent answer then becomes both RememberConsent and
        /// IsConsentStorageAllowed of the stored consent.
        /// </summary>
        [DataMember] public bool AllowRememberConsent { get; set; }
        [DataMember] public bool PublicAccessAllowed { get; set; }
        [DataMember] public string SigningKeyType { get; set; }
        [DataMember] public string AccessTokenType { get; set; }
        /// <summary>
        /// Each lifetime is null when the row sets none for that kind of token or code.
        /// </summary>
        [DataMember] public long? IdentityTokenLifetime { get; set; }
        [DataMember] public long? AccessTokenLifetime { get; set; }
        [DataMember] public long? RefreshTokenLifetime { get; set; }
        [DataMember] public long? AuthorizationCodeLifetime { get; set; }
        [DataMember] public Guid CreatedBy { get; set; }
        [DataMember] public DateTime CreatedOn { get; set; }
        [DataMember] public Guid? UpdatedBy { get; set; }
        [DataMember] public DateTime? UpdatedOn { get; set; }
        [DataMember] public bool Status { get; set; }
    }
}
