using System.CodeDom.Compiler;
using System.ServiceModel;

namespace NorbeVex.Library.CacheSyncServiceReference
{
    /// <summary>
    /// Service to have the WCF Contract for CacheSync WCF.
    /// This is used instead of Web Reference  
    /// </summary>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName = "CacheSyncServiceReference.ICacheSyncService")]
    public interface ICacheSyncService
    {
        /// <summary>
        /// Remove the Cache instance from caching host server
        /// </summary>
        /// <param name="key"></param>
        /// <param name="cacheManagerName"></param>
        [OperationContractAttribute(IsOneWay = true, Action = "http://tempuri.org/ICacheSyncService/Remove")]
        void Remove(string key, string cacheManagerName);

        [OperationContractAttribute(IsOneWay = true, AsyncPattern = true, Action = "http://tempuri.org/ICacheSyncService/Remove")]
        System.IAsyncResult BeginRemove(string key, string cacheManagerName, System.AsyncCallback callback, object asyncState);

        void EndRemove(System.IAsyncResult result);

        /// <summary>
        /// Update the Cache instance in caching host server
        /// </summary>
        /// <param name="key"></param>
        /// <param name="xmlValue"></param>
        /// <param name="cacheManagerName"></param>
        [OperationContractAttribute(IsOneWay = true, Action = "http://tempuri.org/ICacheSyncService/Update")]
        void Update(string key, string xmlValue, string cacheManagerName);

        [OperationContractAttribute(IsOneWay = true, AsyncPattern = true, Action = "http://tempuri.org/ICacheSyncService/Update")]
        System.IAsyncResult BeginUpdate(string key, string xmlValue, string cacheManagerName, System.AsyncCallback callback, object asyncState);

        void EndUpdate(System.IAsyncResult result);
    }
}
