/*
 * Declares fetching issuer signing keys from a federation metadata endpoint address.
 */
using NorbeVex.AuthServer.Core.Models;

namespace NorbeVex.AuthServer.Core.Contracts.Metadata
{
    public interface IFedMetadataRetreiver
    {
        IssuerSigningKeys GetSigningKeys(string metadataEndpoint);
    }
}
