using System;
using System.Security.Claims;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Provider;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication.Context
{
    /// <summary>
    /// What a sign-in brought back: the tokens, the user's profile and the identity being built
    /// from them. The profile fields read as null when the provider's profile had none.
    /// </summary>
    public class GenericOAuth2AuthenticatedContext : BaseContext<GenericOAuth2AuthenticationOptions>
    {
        public GenericOAuth2AuthenticatedContext(IOwinContext context, GenericOAuth2AuthenticationOptions options, UserProfile userProfile,
            string accessToken, string refreshToken, TimeSpan? expiresIn)
            : base(context, options)
        {
            UserProfile = userProfile ?? new UserProfile();
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            ExpiresIn = expiresIn;
        }

        public UserProfile UserProfile { get; private set; }

        public string AccessToken { get; private set; }

        public string RefreshToken { get; private set; }

        /// <summary>The access token's lifetime, when the token endpoint gave one.</summary>
        public TimeSpan? ExpiresIn { get; private set; }

        public string Id { get { return UserProfile.Id; } }

        public string Name { get { return UserProfile.Name ?? UserProfile.DisplayName; } }

        public string Email { get { return UserProfile.Email; } }

        public string TenantId { get { return UserProfile.TenantId; } }

        public string ClientId { get { return UserProfile.ClientId; } }

        public string Scope { get { return UserProfile.Scope; } }

        public string Role { get { return UserProfile.Role; } }

        /// <summary>The address of the user's profile page.</summary>
        public string Profile { get { return UserProfile.ProfileUrl; } }

        public ClaimsIdentity Identity { get; set; }

        public AuthenticationProperties Properties { get; set; }
    }
}
