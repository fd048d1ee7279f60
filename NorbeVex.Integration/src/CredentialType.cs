namespace NorbeVex.Integration
{
    /// <summary>
    /// Type of credentials used when calling a service endpoint.
    /// </summary>
    public enum CredentialType
    {
        /// <summary>
        /// No credentials.
        /// </summary>
        None = 0,

        /// <summary>
        /// User name and password.
        /// </summary>
        UserName = 1,

        /// <summary>
        /// Shared key of the current user.
        /// </summary>
        CelloSharedKey = 2,
    }
}
