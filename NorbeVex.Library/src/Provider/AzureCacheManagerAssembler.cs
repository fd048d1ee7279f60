using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.ObjectBuilder2;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Used to assemble Azure caches
    /// </summary>
    public class AzureCacheManagerAssembler : IAssembler<ICacheManager, CacheManagerDataBase>
    {
        /// <summary>
        /// Assembles an object with the properties configured by the configuration source.
        /// </summary>
        /// <param name="context">Context of the build operation.</param>
        /// <param name="objectConfiguration">Configuration object describing the instance to create.</param>
        /// <param name="configurationSource">Configuration source from where additional objects can be retrieved.</param>
        /// <param name="reflectionCache">Used to find reflection information for a type.</param>
        /// <returns>The assembled cache manager.</returns>
        public ICacheManager Assemble(IBuilderContext context, CacheManagerDataBase objectConfiguration, IConfigurationSource configurationSource, ConfigurationReflectionCache reflectionCache)
        {
            // The cast assumes the configuration element is AzureCacheManagerData; any other
            // CacheManagerDataBase throws InvalidCastException.
            var azureCacheManagerData = (AzureCacheManagerData)objectConfiguration;
            // A new manager is built on every assembly, so the assembler itself keeps no instance
            // between builds.
            return new AzureCacheManager(azureCacheManagerData);
        }
    }
}
