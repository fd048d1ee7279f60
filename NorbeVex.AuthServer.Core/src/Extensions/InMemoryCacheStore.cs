/*
 * Caches values in the process-wide default MemoryCache: Set builds the content through a
 * caller-supplied function and stores it with optional time and file-change expiry, and the static
 * Get reads it back typed. Every instance shares the one static cache, so Get needs no instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Caching;

namespace NorbeVex.AuthServer.Core.Extensions
{
    [DebuggerStepThrough()]
    public class InMemoryCacheStore
    {
        static ObjectCache _cache = MemoryCache.Default;

        public InMemoryCacheStore()
        {
            _cache = MemoryCache.Default;
        }

        public void Set(string key, int ttl, List<string> filePaths, Func<List<string>, object> CacheContent)
        {
            CacheItemPolicy policy = new CacheItemPolicy();
            // A ttl of zero or less sets no absolute expiration; a ttl of 300 expires the entry
            // five minutes after this call.
            if (ttl > 0)
            {
                policy.AbsoluteExpiration = new DateTimeOffset(DateTime.UtcNow.AddSeconds(ttl));
            }
            if (filePaths != null && filePaths.Count > 0)
            {
                // A change to any of the listed files evicts the entry.
                policy.ChangeMonitors.Add(new HostFileChangeMonitor(filePaths));
            }

            // The factory receives the same file list that is being monitored.
            var content = CacheContent.Invoke(filePaths);
            _cache.Set(key, content, policy, null);
        }

        public static T Get<T>(string key)
        {
            if (!_cache.Contains(key, null))
            {
                return default(T);
            }
            if (_cache[key] == null)
            {
                return default(T);
            }
            // A stored value of another type yields default(T) rather than a cast exception.
            if (_cache[key] is T)
            {
                T result = (T)_cache[key];
                return result;
            }
            return default(T);
        }
    }
}
