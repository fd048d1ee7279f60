/*
 * Creates the Redis cache manager when Enterprise Library's object builder meets a configuration
 * entry of type RedisCacheManagerData.
 */
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.ObjectBuilder2;

namespace NorbeVex.Library.Provider
{
    public class RedisCacheManagerAssembler : IAssembler<ICacheManager, CacheManagerDataBase>
    {
        public ICacheManager Assemble(IBuilderContext context, CacheManagerDataBase objectConfiguration, IConfigurationSource configurationSource, ConfigurationReflectionCache reflectionCache)
        {
            // Any other configuration type throws InvalidCastException. Each call makes a new
            // manager, but all of them share the static Redis connection.
            RedisCacheManagerData data = (RedisCacheManagerData)objectConfiguration;
            var cacheManager = new RedisCacheManager(data);
            
            return cacheManager;
        }
    }
}
