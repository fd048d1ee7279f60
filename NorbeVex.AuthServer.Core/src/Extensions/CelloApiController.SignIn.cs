using NorbeVex.AuthServer.Core.Services;

namespace NorbeVex.AuthServer.Core.Extensions
{
    /// <summary>
    /// The services the sign-in reads companies, users and requesting providers through, shared
    /// by every controller.
    /// </summary>
    public partial class CelloApiController
    {
        protected static readonly SecurityService _securityService = new SecurityService();
        protected static readonly MetadataService _metadataService = new MetadataService();
        protected static readonly IdentityProviderCapabilityMapService _identityProviderCapabilityMapService = new IdentityProviderCapabilityMapService();
    }
}
