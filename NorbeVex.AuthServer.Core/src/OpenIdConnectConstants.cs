/*
 * Collects the protocol strings the authorize endpoint compares against. OpenIdConnectConstants
 * holds parameter names, response types, modes and error codes. AuthServerConstants holds the
 * subsets this server accepts and the claims behind the standard scopes.
 * ValidatedAuthorizeRequest.AccessTokenRequested compares ResponseType with Token and
 * IdTokenToken.
 */
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Core
{
    /// <summary>
    /// Parameter, response type, response mode and error names of the OAuth2 / OpenID Connect
    /// authorize request.
    /// </summary>
    public static class OpenIdConnectConstants
    {
        /// <summary>
        /// These are the keys of the raw query or form collection, as held in
        /// ValidatedAuthorizeRequest.Raw.
        /// </summary>
        public static class AuthorizeRequest
        {
            public const string Scope = "scope";
            public const string ResponseType = "response_type";
            public const string ClientId = "client_id";
            public const string RedirectUri = "redirect_uri";
            public const string State = "state";
            public const string ResponseMode = "response_mode";
            public const string Nonce = "nonce";
            public const string Prompt = "prompt";
            public const string MaxAge = "max_age";
            public const string UiLocales = "ui_locales";
        }

        public static class ResponseType
        {
            public const string Code = "code";
            public const string Token = "token";
            public const string IdToken = "id_token";
            /// <summary>
            /// A space-separated pair compared as one exact string, so "token id_token" in the
            /// other order does not match it.
            /// </summary>
            public const string IdTokenToken = "id_token token";
        }

        /// <summary>
        /// These name where the response parameters go; the request picks one through
        /// response_mode.
        /// </summary>
        public static class ResponseModes
        {
            public const string FormPost = "form_post";
            public const string Query = "query";
            public const string Fragment = "fragment";
        }

        /// <summary>
        /// Error codes returned to the client. The last three are token endpoint codes that
        /// TokenErrors lists as well.
        /// </summary>
        public static class Errors
        {
            public const string InvalidRequest = "invalid_request";
            public const string UnauthorizedClient = "unauthorized_client";
            public const string AccessDenied = "access_denied";
            public const string UnsupportedResponseType = "unsupported_response_type";
            public const string InvalidScope = "invalid_scope";
            public const string InvalidGrant = "invalid_grant";
            public const string InvalidClient = "invalid_client";
            public const string UnsupportedGrantType = "unsupported_grant_type";
        }
    }

    /// <summary>
    /// What this authorization server supports: scopes, response types, modes and prompts.
    /// </summary>
    public static class AuthServerConstants
    {
        /// <summary>
        /// These are the scope names the mapping below and scope checks use. openid has no entry in
        /// ScopeToClaimsMapping, so it stands for no profile or email claims.
        /// </summary>
        public static class StandardScopes
        {
            public const string OpenId = "openid";
            public const string Profile = "profile";
            public const string Email = "email";
        }

        /// <summary>
        /// Contains on these lists compares case-sensitively, so "Code" does not match "code".
        /// </summary>
        public static readonly List<string> SupportedResponseTypes = new List<string>
        {
            OpenIdConnectConstants.ResponseType.Code,
            OpenIdConnectConstants.ResponseType.Token,
            OpenIdConnectConstants.ResponseType.IdToken,
            OpenIdConnectConstants.ResponseType.IdTokenToken
        };

        public static readonly List<string> SupportedResponseModes = new List<string>
        {
            OpenIdConnectConstants.ResponseModes.FormPost,
            OpenIdConnectConstants.ResponseModes.Query,
            OpenIdConnectConstants.ResponseModes.Fragment
        };

        /// <summary>
        /// Prompt values have no constants in OpenIdConnectConstants, so these literals are the
        /// only list of them.
        /// </summary>
        public static readonly List<string> SupportedPromptModes = new List<string>
        {
            "none", "login", "consent", "select_account"
        };

        /// <summary>The claims each standard scope stands for.</summary>
        public static readonly Dictionary<string, IEnumerable<string>> ScopeToClaimsMapping = new Dictionary<string, IEnumerable<string>>
        {
            { StandardScopes.Profile, new[] { "name", "family_name", "given_name", "middle_name", "nickname", "preferred_username", "profile", "picture", "website", "gender", "birthdate", "zoneinfo", "locale", "updated_at" } },
            { StandardScopes.Email, new[] { "email", "email_verified" } }
        };
    }
}
