namespace NorbeVex.View.WebApi
{
    using NorbeVex.Library.Wcf;

    /// <summary>
    /// Names the Web API handlers read from a request: the header that carries the caller's scopes
    /// (Base64 text), the same name the WCF calls send them under.
    /// </summary>
    public static class AccessControlConstants
    {
        public const string Scopes = HeaderConstants.ScopeHeader;
    }
}
