namespace NorbeVex.AuthServer.Core.Models.Tokens
{
    /// <summary>
    /// The grant types the token endpoint accepts.
    /// </summary>
    public static class TokenGrantTypes
    {
        public const string AuthorizationCode = "authorization_code";
        public const string ClientCredentials = "client_credentials";
        public const string Password = "password";
        public const string RefreshToken = "refresh_token";
    }

    /// <summary>
    /// The error codes of a token endpoint response (RFC 6749, 5.2).
    /// </summary>
    public static class TokenErrors
    {
        public const string InvalidRequest = "invalid_request";
        public const string InvalidClient = "invalid_client";
        public const string InvalidGrant = "invalid_grant";
        public const string UnauthorizedClient = "unauthorized_client";
        public const string UnsupportedGrantType = "unsupported_grant_type";
        public const string InvalidScope = "invalid_scope";
    }
}
