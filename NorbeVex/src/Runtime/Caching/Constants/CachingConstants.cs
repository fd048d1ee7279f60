/*
 * Holds the app-setting names and the default region name used by the in-memory cache manager.
 */
namespace NorbeVex.Runtime.Caching.Constants
{
    public class CachingConstants
    {

        public const string NorbeVexCacheRegionName = "NorbeVexCacheRegionName", DefaultNorbeVexCacheRegionName = "NorbeVex",
            DefaultTimeoutForMemoryCacheInMinutes = "DefaultTimeoutForMemoryCacheInMinutes";

    }
}
