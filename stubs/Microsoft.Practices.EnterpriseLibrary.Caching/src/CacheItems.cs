// Stand-in for Enterprise Library's cache item types (Microsoft.Practices.EnterpriseLibrary.Caching): the
// priority, expiration and refresh-action arguments of ICacheManager.Add, and why an item left the cache.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public enum CacheItemPriority
    {
        None,
        Low,
        Normal,
        High,
        NotRemovable
    }

    public enum CacheItemRemovedReason
    {
        Expired,
        Removed,
        Scavenged,
        Unknown
    }

    public interface ICacheItemExpiration
    {
    }

    public interface ICacheItemRefreshAction
    {
        void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason);
    }
}
