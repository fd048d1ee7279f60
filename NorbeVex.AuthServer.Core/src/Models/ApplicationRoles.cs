using NorbeVex.AuthServer.Core.Models.User;

namespace NorbeVex.AuthServer.Core.Models
{
    public enum SigningKeyTypes
    {
        Default,
        ClientSecret
    }

    /// <summary>
    /// A JWT carries its claims inside the token, while a Reference token is a handle that has to
    /// be looked up in storage.
    /// </summary>
    public enum AccessTokenType
    {
        JWT, 
        Reference
    }

    /// <summary>
    /// Application types - important for security reasons,
    /// here are the current rules:
    /// 
    /// InternalWeb - only clients tagged as this can use the resource owner password credential
    /// ExternalTenant - this app is tied to a specific tenant
    /// MultiTenantAccess - this app can be used across tenants (when deafult tenant enabled/configured)
    /// </summary>

    public enum ApplicationTypes
    {
        /// <summary>
        /// Per the summary above, only InternalWeb may use the resource owner password flow, so
        /// reordering or renaming members affects stored values.
        /// </summary>
        InternalWeb,
        InternalMobile,
        ExternalTenant,
        MultiTenantAccess
    }

    public enum SubjectTypes
    {
        Global,
        /// <summary>
        /// PPID gives each client a different subject identifier for the same user.
        /// </summary>
        PPID
    }

    public enum ClientTypes
    {
        Web,
        Native,
        UserAgentBasedApp
    }

    public enum Flows
    {
        Code,
        Implicit,
        ClientCredentials,
        ResourceOwner,
        Assertion
    }

    /// <summary>
    /// The underlying type is short, so values must fit in a short.
    /// </summary>
    public enum ThrottledAction : short
    {
        /// <summary>
        /// LimitUse blocks the request once the limit is hit, while ReportNContinue only records it
        /// and lets the request through.
        /// </summary>
        LimitUse,
        ReportNContinue
    }

    public enum TenancyModes
    {
        MultiTenancy,
        SingleTenant,
        TenantCode
    }

    public static class HeaderConstants
    {
        /// <summary>
        /// The values differ in case ("basic" versus "Bearer"), so comparisons should ignore case.
        /// </summary>
        public const string BasicAuthorization = "basic";
        public const string BearerAuthorization = "Bearer";

        public const string Identifier = "Identifier";
        public const string UserName = "UserName";
        public const string Secret = "Secret";
    }
}
