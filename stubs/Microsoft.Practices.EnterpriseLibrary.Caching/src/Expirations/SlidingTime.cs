// Stand-in for Enterprise Library's SlidingTime (Microsoft.Practices.EnterpriseLibrary.Caching.Expirations):
// the sliding expiration the project's cache managers pass on to their caches.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    [Serializable]
    public class SlidingTime : ICacheItemExpiration
    {
        public SlidingTime(TimeSpan slidingExpiration)
        {
            ItemSlidingExpiration = slidingExpiration;
        }

        public TimeSpan ItemSlidingExpiration { get; private set; }
    }
}
