/*
 * Static access to issuer signing keys read from a federation metadata endpoint, forwarding to the
 * IFedMetadataRetreiver resolved when the class is first used.
 */
using NorbeVex.AuthServer.Core.Contracts.Metadata;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.Factories
{
    public static class FedMetadataRetreiverFactory
    {
        private static IFedMetadataRetreiver _retreiver;
        static FedMetadataRetreiverFactory()
        {
            _retreiver = ServiceLocator.Resolve<IFedMetadataRetreiver>();
        }

        public static IssuerSigningKeys GetSigningKeys(string metadataEndpoint)
        {
            return _retreiver.GetSigningKeys(metadataEndpoint);
        }

    }
}
