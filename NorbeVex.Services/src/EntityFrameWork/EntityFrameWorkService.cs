namespace NorbeVex.Services.EntityFrameWork
{
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.Data.Entity.Core.EntityClient;
    using System.Configuration;
    using NorbeVex.ServiceContracts.EntityFrameWork;

    /// <summary>
    /// The EntityFrameWorkService Service class is used to EntityFrameWorkService operations
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class EntityFrameWorkService : IEntityFrameWorkService
    {
        /// <summary>
        /// Gets the entity framework connection string.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="metadata">The metadata.</param>
        /// <returns></returns> 
        public string GetEntityFrameWorkConnectionString(string connectionStringName, string metadata)
        {
            // The settings come from the lookup on the next line, which supplies both the provider
            // name and the store connection string used below.
            ConnectionStringSettings connectionString = new ConnectionStringSettings();
            connectionString = NorbeVex.Library.DataAccessLayer.DbMetaData.GetConnectionString(connectionStringName);

            EntityConnectionStringBuilder entityBuilder = new EntityConnectionStringBuilder
            {
                Metadata = string.IsNullOrEmpty(metadata) ? "res://*/" : metadata,
                Provider = connectionString.ProviderName,
                ProviderConnectionString = connectionString.ConnectionString
            };

            // The returned value combines metadata, provider and provider connection string into
            // one entity connection string.
            return entityBuilder.ConnectionString;
        }
    }
}
