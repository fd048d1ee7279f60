using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.ObjectBuilder2;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// This class creates a fully initialized <see cref="AppFabricCacheManager"/> using
    /// the provided <see cref="AppFabricCacheManagerData"/> configuration object.
    /// </summary>
    public class AppFabricCacheManagerAssembler : IAssembler<ICacheManager, CacheManagerDataBase>
    {
        /// <summary>
        /// Creates a new <see cref="AppFabricCacheManager"/> based on the configuration provided.
        /// </summary>
        /// <param name="context"><see cref="IBuilderContext" /> that represents the current building process.</param>
        /// <param name="objectConfiguration">Configuration object describing the object to create.</param>
        /// <param name="configurationSource">Source for additional configuration information should it be needed.</param>
        /// <param name="reflectionCache"><para>The <see cref="ConfigurationReflectionCache"/> created during the current
        /// building process.</para></param>
        /// <returns><para>A fully initialized <see cref="AppFabricCacheManager"/> implementation.</para></returns>
        public ICacheManager Assemble(IBuilderContext context, CacheManagerDataBase objectConfiguration, Microsoft.Practices.EnterpriseLibrary.Common.Configuration.IConfigurationSource configurationSource, ConfigurationReflectionCache reflectionCache)
        {
            // This is a direct cast, so an element of another type throws InvalidCastException.
            // The assembler attribute ties this assembler to AppFabricCacheManagerData only.
            AppFabricCacheManagerData data = (AppFabricCacheManagerData)objectConfiguration;
            AppFabricCacheManager cacheManager = new AppFabricCacheManager(data);
            return cacheManager;
        }

    }
}
