/*
 * Declares federation metadata records: initialization for a metadata URL, company code and client
 * ID; save, search and delete; and an asynchronous refresh of all keys that returns an int.
 */
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Metadata;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Contracts.Metadata
{
    public interface IFederationMetadataService
    {
        bool Initialize(string federationMetadataUrl, string companyCode, string clientId);
        string Save(FedMetaData keys);
        FedMetaData Get(FedMetadataSearchCondition searchCondition);
        Task<int> RefreshAllKeys();
        int Delete(string Id);
    }
}
