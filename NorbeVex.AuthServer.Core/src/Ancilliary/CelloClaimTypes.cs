using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    /// <summary>
    /// The claim types the authorization server's sign-in reads and writes. The short names are
    /// those its sign-in puts on the identity ("sub", "idp", "auth_type_id", "cello.auth.*").
    /// Tenant + Id and Tenant + Code name the tenant's id and code.
    /// </summary>
    public static class CelloClaimTypes
    {
        public const string Subject = "sub";
        public const string UserId = "userid";
        public const string UserName = ClaimTypes.Name;
        public const string Email = "email";
        public const string HomePhone = ClaimTypes.HomePhone;
        public const string UserRole = ClaimTypes.Role;
        public const string Tenant = "tenant";
        public const string Id = "id";
        public const string Code = "code";
        public const string TenantIdClaim = "http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid";
        public const string IdpClaim = "idp";
        public const string AuthTypeId = "auth_type_id";
        public const string OpenIDClaim = "openid";
        public const string OpenIdIdentityProviderUserName = "openid_username";
        public const string OpenIdIdentityProviderUserGuid = "openid_userid";
        public const string AuthIdentityProviderClaim = "cello.auth.idp";
        public const string AuthIdentityProviderClientClaim = "cello.auth.client";
        public const string AuthIdentityProviderIdClaim = "cello.auth.idpid";
        public const string AuthIdentityProviderStatus = "cello.auth.message";
        public const string AuthIdentityProviderStatusCode = "cello.auth.status";
    }
}
