/*
 * ParseFullProfile fills the matching UserProfile members from tenantId, client_id and scope or
 * scopes.
 */
namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    public interface ITenancyProfile
    {
        string TenantId { get; set; }
        string ClientId { get; set; }
        string Scope { get; set; }
    }
}
