using System.ServiceModel;

namespace NorbeVex.Library.Caching
{
    /// <summary>
    /// Provides synchronization service for the cache
    /// </summary>
    [ServiceContract()]
    public interface ICacheSyncService
    {
        /// <summary>
        /// Removes the value from the cache instance.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="cacheManagerName">Name of the cache manager.</param>
        [OperationContract(IsOneWay = true)]
        void Remove(string key, string cacheManagerName);

        /// <summary>
        /// Updates the value in the cache instance.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="xmlValue">The XML serialized value.</param>
        /// <param name="cacheManagerName">Name of the cache manager.</param>
        [OperationContract(IsOneWay = true)]
        void Update(string key, string xmlValue, string cacheManagerName);
    }
}
