/*
 * Gets an Entity Framework connection string from the IEntityFrameWorkService implementation,
 * resolved through ServiceLocator on each call, and passes both arguments through unchanged.
 */
using NorbeVex.Library;
using NorbeVex.Model.Configuration;
using NorbeVex.ServiceContracts.EntityFrameWork;

namespace NorbeVex.ServiceProxies.EntityFrameWork
{
    public class EntityFrameWorkProxy
    {
        public static string GetEntityFrameWorkConnectionString(string connectionStringName, string metadata)
        {
            return ((IEntityFrameWorkService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IEntityFrameWorkService))).GetEntityFrameWorkConnectionString(connectionStringName, metadata);
        }
    }
}
