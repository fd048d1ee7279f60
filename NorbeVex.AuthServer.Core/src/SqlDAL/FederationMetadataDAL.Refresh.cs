/*
 * Reads the federation metadata entries due for a key refresh in a single query, each row mapped
 * by FillMetadataFromReader into a new list the caller owns.
 */
using System.Collections.Generic;
using System.Text;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.DAL;

namespace NorbeVex.AuthServer.Core.SqlDAL
{
    public partial class FederationMetadataDAL
    {
        /// <summary>
        /// Every active entry whose keys are to be refreshed from its metadata address.
        /// </summary>
        public List<FedMetaData> GetRefreshable()
        {
            // The filter is a fixed string with no input in it, and both Status = 1 and
            // RequireRefresh = 1 have to hold.
            var query = new StringBuilder("SELECT * FROM [FederationMetadata] WHERE Status = 1 AND RequireRefresh = 1 ");
            var fetchQuery = new FetchQuery(FedMetadataConnectionString) { SelectCondition = query };
            var result = new List<FedMetaData>();

            using (var dataReader = new DBAccess(FedMetadataConnectionString).ExecuteReader(fetchQuery))
            {
                while (dataReader.Read())
                {
                    result.Add(FillMetadataFromReader(dataReader));
                }
            }

            return result;
        }
    }
}
