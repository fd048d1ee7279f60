/*
 * Describes one Redis cache-manager entry: its name and type, connection settings such as host,
 * key, port, retries, timeouts, SSL and admin access, and local-cache options. Several numeric and
 * boolean values have a paired Specified flag.
 */
namespace NorbeVex.CacheProviders.RedisCacheProvider.Config {
    public interface IRedisCacheConfig {
        
        string name { get; set; }

        string HostName { get; set; }

        string AccessKey { get; set; }

        int Port { get; set; }

        bool PortSpecified { get; set; }

        int ConnectRetry { get; set; }

        bool ConnectRetrySpecified { get; set; }

        int ConnectTimeout { get; set; }

        bool ConnectTimeoutSpecified { get; set; }

        int SyncTimeout { get; set; }

        bool SyncTimeoutSpecified { get; set; }

        bool Ssl { get; set; }

        bool AllowAdmin { get; set; }

        bool UseLocalCache { get; set; }

        bool UseLocalCacheSpecified { get; set; }

        int LocalCacheTtl { get; set; }

        bool LocalCacheTtlSpecified { get; set; }

        string SyncKeys { get; set; }

        string type { get; set; }

    }
}
