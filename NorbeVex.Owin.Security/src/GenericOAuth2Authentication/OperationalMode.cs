namespace NorbeVex.Owin.Security.GenericOAuth2Authentication
{
    /// <summary>
    /// Sign-in protocol mode: plain OAuth 2 or OpenID Connect 1.
    /// </summary>
    public enum OperationalMode
    {
        OAuth2,
        OpenIdConnect1,

        // The names the authorization server's start and its endpoint resolver use: federated
        // sign-in reads the user info endpoint, an identity provider signs in with its id token.
        FederatedSSO = OAuth2, AuthorizationServer = OAuth2,
        SelfSSO = OpenIdConnect1, IdentityProvider = OpenIdConnect1
    }
}
