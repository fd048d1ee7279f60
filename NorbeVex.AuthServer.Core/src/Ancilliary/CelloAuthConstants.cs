namespace NorbeVex.AuthServer.Core.Ancilliary
{
    /// <summary>
    /// The authentication types of the authorization server's cookies, as its Startup registers
    /// them: "cello" for the signed-in user, "cello.ext" for an external provider's sign-in.
    /// </summary>
    public static class CelloAuthConstants
    {
        public const string AuthenticationType = "cello";
        public const string ExternalAuthenticationType = "cello.ext";
    }
}
