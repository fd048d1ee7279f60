// Stand-in for Enterprise Library's ICacheManager (Microsoft.Practices.EnterpriseLibrary.Caching): the cache
// contract the project's Redis, AppFabric, Azure and Velocity cache managers implement.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public interface ICacheManager
    {
        void Add(string key, object value);

        void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations);

        bool Contains(string key);

        int Count { get; }

        void Flush();

        object GetData(string key);

        void Remove(string key);

        object this[string key] { get; }
    }
}
