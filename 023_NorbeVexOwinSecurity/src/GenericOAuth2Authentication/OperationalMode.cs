namespace NorbeVex.Owin.Security.GenericOAuth2Authentication
{
    /// <summary>
    /// Sign-in protocol mode: plain OAuth 2 or OpenID Connect 1.
    /// </summary>
    public enum OperationalMode
    {
        OAuth2,
        OpenIdConnect1
    }
}
