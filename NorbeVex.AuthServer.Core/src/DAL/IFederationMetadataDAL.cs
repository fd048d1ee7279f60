/*
 * Declares the storage contract for FedMetaData records: save one and get back a string, fetch one
 * by search condition, delete by string id, or list the refreshable ones.
 */
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Metadata;
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Core.DAL
{
    public interface IFederationMetadataDAL
    {
        string Save(FedMetaData metaData);
        FedMetaData Get(FedMetadataSearchCondition searchCondition);
        /// <summary>
        /// Returns the number of records removed.
        /// </summary>
        int Delete(string Id);
        List<FedMetaData> GetRefreshable();
    }
}
