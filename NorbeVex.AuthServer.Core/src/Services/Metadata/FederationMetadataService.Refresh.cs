using System;
using System.Threading.Tasks;
using System.Transactions;
using NorbeVex.AuthServer.Core.Ancilliary;

namespace NorbeVex.AuthServer.Core.Services.Metadata
{
    public partial class FederationMetadataService
    {
        /// <summary>
        /// Fetches the keys again for every stored entry marked for refresh and stores them in
        /// place of the old ones, as Get does for a single expired entry. Entries whose address
        /// gives no keys are kept as they are.
        /// </summary>
        public Task<int> RefreshAllKeys()
        {
            int refreshed = 0;

            foreach (var fedMetaData in dal.GetRefreshable())
            {
                var ctx = retreiver.GetSigningKeys(fedMetaData.MetadataUrl);
                if (ctx == null || ctx.Tokens == null || ctx.Tokens.Count < 1)
                {
                    ReportingService.Report("No signing keys found at " + fedMetaData.MetadataUrl);
                    continue;
                }

                using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    fedMetaData.Issuer = ctx.Issuer;
                    fedMetaData.Tokens = ctx.Tokens;
                    fedMetaData.Value = null;
                    fedMetaData.LastRefreshedOn = DateTime.UtcNow;
                    Delete(fedMetaData.Id);
                    Save(fedMetaData);
                    scope.Complete();
                }

                refreshed++;
            }

            return Task.FromResult(refreshed);
        }
    }
}
