// Stand-in for the AppFabric caching client's configuration types (Microsoft.ApplicationServer.Caching),
// with the members the code sets. The in-process cache keeps them and needs none of them.
using System;
using System.Collections.Generic;
using System.Security;

namespace Microsoft.ApplicationServer.Caching
{
    public class DataCacheFactoryConfiguration
    {
        /// <summary>
        /// AppFabric's parameterless constructor loads the dataCacheClient section of the
        /// application's configuration file when there is one; this one reads no configuration,
        /// only creates empty transport and retry settings, and leaves Servers null.
        /// </summary>
        public DataCacheFactoryConfiguration()
        {
            TransportProperties = new DataCacheTransportProperties();
            CacheReadyRetryPolicy = new DataCacheReadyRetryPolicy();
        }

        public IEnumerable<DataCacheServerEndpoint> Servers { get; set; }

        public DataCacheLocalCacheProperties LocalCacheProperties { get; set; }

        public DataCacheNotificationProperties NotificationProperties { get; set; }

        public DataCacheSecurity SecurityProperties { get; set; }

        public DataCacheTransportProperties TransportProperties { get; set; }

        public DataCacheAutoDiscoverProperty AutoDiscoverProperty { get; set; }

        public DataCacheSerializationProperties SerializationProperties { get; set; }

        public DataCacheReadyRetryPolicy CacheReadyRetryPolicy { get; set; }

        public DataCacheServiceAccountType DataCacheServiceAccountType { get; set; }

        /// <summary>
        /// A new configuration leaves RequestTimeout, ChannelOpenTimeout and MaxConnectionsToServer
        /// at zero, whereas the AppFabric client starts them at non-zero defaults; the in-process
        /// cache never reads them.
        /// </summary>
        public TimeSpan RequestTimeout { get; set; }

        public TimeSpan ChannelOpenTimeout { get; set; }

        public int MaxConnectionsToServer { get; set; }

        public bool IsCompressionEnabled { get; set; }
    }

    public class DataCacheServerEndpoint
    {
        public DataCacheServerEndpoint(string hostName, int cachePort)
        {
            HostName = hostName;
            CachePort = cachePort;
        }

        public string HostName { get; private set; }

        public int CachePort { get; private set; }
    }

    public enum DataCacheLocalCacheInvalidationPolicy
    {
        NotificationBased,
        TimeoutBased
    }

    public class DataCacheLocalCacheProperties
    {
        public DataCacheLocalCacheProperties(long objectCount, TimeSpan defaultTimeout, DataCacheLocalCacheInvalidationPolicy invalidationPolicy)
        {
            ObjectCount = objectCount;
            DefaultTimeout = defaultTimeout;
            InvalidationPolicy = invalidationPolicy;
        }

        public long ObjectCount { get; private set; }

        public TimeSpan DefaultTimeout { get; private set; }

        public DataCacheLocalCacheInvalidationPolicy InvalidationPolicy { get; private set; }
    }

    public class DataCacheNotificationProperties
    {
        public DataCacheNotificationProperties(long maxQueueLength, TimeSpan pollInterval)
        {
            MaxQueueLength = maxQueueLength;
            PollInterval = pollInterval;
        }

        public long MaxQueueLength { get; private set; }

        public TimeSpan PollInterval { get; private set; }
    }

    public enum DataCacheSecurityMode
    {
        None,
        Transport,
        Message
    }

    public enum DataCacheProtectionLevel
    {
        None,
        Sign,
        EncryptAndSign
    }

    public class DataCacheSecurity
    {
        public DataCacheSecurity(DataCacheSecurityMode securityMode, DataCacheProtectionLevel protectionLevel)
        {
            SecurityMode = securityMode;
            ProtectionLevel = protectionLevel;
        }

        public DataCacheSecurity(SecureString authorizationToken, bool sslEnabled)
        {
            AuthorizationToken = authorizationToken;
            SslEnabled = sslEnabled;
        }

        public DataCacheSecurityMode SecurityMode { get; private set; }

        public DataCacheProtectionLevel ProtectionLevel { get; private set; }

        public SecureString AuthorizationToken { get; private set; }

        public bool SslEnabled { get; private set; }
    }

    public class DataCacheTransportProperties
    {
        public int ConnectionBufferSize { get; set; }

        public long MaxBufferPoolSize { get; set; }

        public int MaxBufferSize { get; set; }

        public TimeSpan MaxOutputDelay { get; set; }

        public TimeSpan ChannelInitializationTimeout { get; set; }

        public TimeSpan ReceiveTimeout { get; set; }
    }

    public class DataCacheAutoDiscoverProperty
    {
        public DataCacheAutoDiscoverProperty(bool enable, string identifier)
        {
            Enable = enable;
            Identifier = identifier;
        }

        public bool Enable { get; private set; }

        public string Identifier { get; private set; }
    }

    public enum DataCacheObjectSerializerType
    {
        NetDataContractSerializer,
        DataContracts,
        LOHCompatibleBinaryFormatter,
        CustomSerializer
    }

    /// <summary>A custom serializer; the in-process cache keeps objects as they are and calls none.</summary>
    public interface IDataCacheObjectSerializer
    {
    }

    public class DataCacheSerializationProperties
    {
        public DataCacheSerializationProperties(DataCacheObjectSerializerType serializerType, IDataCacheObjectSerializer customSerializer)
        {
            SerializerType = serializerType;
            CustomSerializer = customSerializer;
        }

        public DataCacheObjectSerializerType SerializerType { get; private set; }

        public IDataCacheObjectSerializer CustomSerializer { get; private set; }
    }

    public class DataCacheReadyRetryPolicy
    {
        public int MaximumRetryIntervalInSeconds { get; set; }

        public int RetryCount { get; set; }
    }

    /// <summary>The names both cache managers of the code use (AppFabricCacheManagerData and AzureCacheManager).</summary>
    public enum DataCacheServiceAccountType
    {
        SystemAccount,
        DomainAccount,
        NetworkService,
        DomainUser
    }
}
