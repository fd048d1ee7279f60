namespace NorbeVex.AuthServer.Core.Models.Identity
{
    /// <summary>
    /// What an identity provider can do for the sign-in.
    /// </summary>
    public enum IdProviderCapability
    {
        None,
        SamlIdp
    }
}
