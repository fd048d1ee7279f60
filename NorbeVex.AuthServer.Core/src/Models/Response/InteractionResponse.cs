/*
 * Bundles the outcome of an authorization interaction: the authorization context, the error, login
 * and consent flags, and the matching error details.
 */
using NorbeVex.AuthServer.Core.Models.Authorization;

namespace NorbeVex.AuthServer.Core.Models.Response
{
    public class InteractionResponse
    {
        public CelloAuthorizationContext AuthContext { get; set; }
        public bool IsError { get; set; }
        public bool IsLogin { get; set; }
        public AuthorizeError Error { get; set; }
        public string TenantId { get; set; }
        public bool IsConsent { get; set; }
        public string ConsentError { get; set; }
    }
}
