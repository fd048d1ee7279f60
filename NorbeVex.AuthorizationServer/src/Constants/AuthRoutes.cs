namespace NorbeVex.AuthorizationServer.Constants
{
    /// <summary>
    /// Route templates of the authentication controller.
    /// </summary>
    public static class AuthRoutes
    {
        public const string CelloExternalGetRoute = "celloexternal";
    }
}
