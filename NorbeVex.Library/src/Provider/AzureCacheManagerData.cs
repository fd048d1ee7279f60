/*
 * Holds the settings of an Enterprise Library cache manager built on the data cache client
 * library, read from and written to configuration through the element's indexer. The
 * AssemblerAttribute routes object building to AzureCacheManagerAssembler, which casts the
 * configuration to this type and passes it to a new AzureCacheManager, so these getters are what
 * that manager reads. Setters store values unchecked. Defaults and normalisation happen only on
 * read: empty text or non-positive numbers yield fixed defaults, and the enum-style settings are
 * reduced to one name from a fixed set.
 */
using System;
using System.Globalization;
using System.Configuration;
using Microsoft.ApplicationServer.Caching;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// The builder uses the assembler named here for this configuration type, and that assembler
    /// casts its input to AzureCacheManagerData, so this attribute and the cast there must name
    /// matching types.
    /// </summary>
    [AssemblerAttribute(typeof(AzureCacheManagerAssembler))]
    public class AzureCacheManagerData : CustomCacheManagerData
    {
        /// <summary>
        /// Each key below must equal the name in its property's ConfigurationProperty attribute,
        /// which repeats the same text as a literal; the indexer looks values up by these keys, so
        /// changing one side alone detaches the getter and setter from the declared attribute.
        /// </summary>
        private const string CacheNameString = "name";
        private const string IsCompressionEnabledString = "isCompressionEnabled";
        private const string MaxConnectionsToServerString = "maxConnectionsToServer";
        private const string RequestTimeoutString = "requestTimeout";
        private const string ChannelOpenTimeoutString = "channelOpenTimeout";
        private const string ServiceAccountTypeString = "serviceAccountType";
        private const string UseLegacyProtocolString = "useLegacyProtocol";
        private const string AutoDiscoverEnabledString = "autoDiscoverEnabled";
        private const string IdentifierString = "identifier";
        private const string LocalCacheString = "localCache";
        private const string InvalidationPolicyString = "invalidationPolicy";
        private const string DefaultTimeOutString = "defaultTimeOut";
        private const string ObjectCountString = "objectCount";
        private const string PollIntervalString = "pollInterval";
        private const string MaxQueueLengthString = "maxQueueLength";
        private const string SecurityModeString = "securityMode";
        private const string SslEnabledString = "sslEnabled";
        private const string AuthorizationTokenString = "authorizationToken";
        private const string ProtectionLevelString = "protectionLevel";
        private const string ChannelInitializationTimeoutString = "channelInitializationTimeout";
        private const string ConnectionBufferSizeString = "connectionBufferSize";
        private const string MaxBufferPoolSizeString = "maxBufferPoolSize";
        private const string MaxBufferSizeString = "maxBufferSize";
        private const string MaxOutputDelayString = "maxOutputDelay";
        private const string ReceiveTimeoutString = "receiveTimeout";
        private const string SerializationTypeString = "serializationType";
        private const string ObjectSerializerString = "objectSerializer";
        private const string MaximumRetryIntervalString = "maximumRetryInterval";
        private const string RetryCountString = "retryCount";

        /// <summary>
        /// Gets or sets the CacheName.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true)]
        public String CacheName
        {
            get
            {
                // Convert.ToString turns a null value into empty text, so an absent name reads as
                // an empty string rather than null.
                return Convert.ToString(this[CacheNameString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[CacheNameString] = value;
            }
        }

        /// <summary>
        /// Is Compression Enabled
        /// </summary>
        [ConfigurationProperty("isCompressionEnabled", IsRequired = false)]
        public Boolean IsCompressionEnabled
        {
            get
            {
                // A null stored value converts to false, so compression stays off unless
                // configured.
                return Convert.ToBoolean(this[IsCompressionEnabledString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[IsCompressionEnabledString] = value;
            }
        }

        /// <summary>
        /// Maximum number of connections to each cache server used by the client to communicate
        /// with the cache server. 
        /// Range: 1 .. Int32.Max
        /// Default Value: 2            
        /// </summary>
        [ConfigurationProperty("maxConnectionsToServer", IsRequired = false)]
        public Int32 MaxConnectionsToServer
        {
            get
            {
                // Zero, negative or unset values (null converts to 0) all fall back to 2. For
                // example, a configured 0 or -3 reads as 2, while 5 reads as 5. The value is
                // converted twice, once for the test and once for the result.
                if (Convert.ToInt32(this[MaxConnectionsToServerString], CultureInfo.InvariantCulture) <= 0)
                {
                    return 2;
                }
                return Convert.ToInt32(this[MaxConnectionsToServerString], CultureInfo.InvariantCulture);
            }
            set
            {
                // Any integer is stored, including 0 or negatives; the fallback to 2 is applied
                // only when reading.
                this[MaxConnectionsToServerString] = value;
            }
        }

        /// <summary>
        /// The time in seconds, to wait for a response from the cache sever to any request. 
        /// Range: TimeSpan range
        /// Default Value: 15 seconds
        /// </summary>
        [ConfigurationProperty("requestTimeout", IsRequired = false)]
        public String RequestTimeout
        {
            get
            {
                // Only empty or missing text takes the default of "15". Any other text, even
                // non-numeric, is returned as is, because this getter never parses it into a time
                // span.
                if (String.IsNullOrEmpty(Convert.ToString(this[RequestTimeoutString], CultureInfo.InvariantCulture)))
                {
                    return "15";
                }
                return Convert.ToString(this[RequestTimeoutString], CultureInfo.InvariantCulture);
            }
            set
            {
                // Text is stored as given, with no check that it is numeric.
                this[RequestTimeoutString] = value;
            }
        }

        /// <summary>
        /// The time in seconds, to wait for the initialization of the messaging channel to the cache server. 
        /// Range: TimeSpan range
        /// Default Value: 3 seconds
        /// </summary>
        [ConfigurationProperty("channelOpenTimeout", IsRequired = false)]
        public String ChannelOpenTimeout
        {
            get
            {
                // Follows the same rule as RequestTimeout: empty or missing text gives "3", and
                // any other text is returned unparsed.
                if (String.IsNullOrEmpty(Convert.ToString(this[ChannelOpenTimeoutString], CultureInfo.InvariantCulture)))
                {
                    return "3";
                }
                return Convert.ToString(this[ChannelOpenTimeoutString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[ChannelOpenTimeoutString] = value;
            }
        }

        /// <summary>
        /// Type of service account. 
        /// Range: [NetworkService, DomainUser] 
        /// Default Value: DataCacheServiceAccountType.NetworkService
        /// </summary>
        [ConfigurationProperty("serviceAccountType", IsRequired = false)]
        public String ServiceAccountType
        {
            get
            {
                if (String.IsNullOrEmpty(Convert.ToString(this[ServiceAccountTypeString], CultureInfo.InvariantCulture)))
                {
                    // The result is the enum member's name as text, not a
                    // DataCacheServiceAccountType value.
                    return DataCacheServiceAccountType.NetworkService.ToString();
                }

                String serviceAccount = Convert.ToString(this[ServiceAccountTypeString], CultureInfo.InvariantCulture);

                // The comparison is case-sensitive, and only exact DomainUser is kept. Any other
                // text, such as "domainuser" or a misspelling, reads as NetworkService.
                if (!serviceAccount.Equals(DataCacheServiceAccountType.DomainUser.ToString()))
                {
                    return DataCacheServiceAccountType.NetworkService.ToString();
                }
                return DataCacheServiceAccountType.DomainUser.ToString();
            }
            set
            {
                // Any text is stored; it is reduced to one of the two account types only on read.
                this[ServiceAccountTypeString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the UseLegacyProtocol.
        /// </summary>
        [ConfigurationProperty("useLegacyProtocol", IsRequired = false)]
        public Boolean UseLegacyProtocol
        {
            get
            {
                // Only a value that converts to empty text yields true. Otherwise the stored value
                // goes through Convert.ToBoolean, so a stored bool comes back unchanged.
                if (String.IsNullOrEmpty(Convert.ToString(this[UseLegacyProtocolString])))
                {
                    return true;
                }
                return Convert.ToBoolean(this[UseLegacyProtocolString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[UseLegacyProtocolString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Identifier.
        /// </summary>
        [ConfigurationProperty("identifier", IsRequired = true)]
        public String Identifier
        {
            get
            {
                // The attribute is marked required, so the configuration system rejects an element
                // that lacks it while loading; this getter adds no default of its own.
                return Convert.ToString(this[IdentifierString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[IdentifierString] = value;
            }
        }

        /// <summary>
        /// AutoDiscover using the ClusterLocator service on the cache cluster to configure  
        /// the client. At minimum, you must supply the DNS endpoint and account/namespaces 
        /// you wish to connect. Specify other configuration to override the defaults of the 
        /// cache client on the node.
        /// Range: true, false
        /// Default Value: false
        /// </summary>
        [ConfigurationProperty("autoDiscoverEnabled", IsRequired = true)]
        public Boolean AutoDiscoverEnabled
        {
            get
            {
                // This value is required in configuration. A null stored value would convert to
                // false.
                return Convert.ToBoolean(this[AutoDiscoverEnabledString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[AutoDiscoverEnabledString] = value;
            }
        }

        /// <summary>
        /// Cache item in process memory, Minimizes network round trips. 
        /// Range: true, false
        /// Default Value: false
        /// </summary>
        [ConfigurationProperty("localCache", IsRequired = false)]
        public Boolean LocalCache
        {
            get
            {
                // Null converts to false, so local caching stays off unless it is configured.
                return Convert.ToBoolean(this[LocalCacheString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[LocalCacheString] = value;
            }
        }

        /// <summary>
        /// Determines how the local cache is invalidated.
        /// Range: NotificationBased, TimeoutBased
        /// Default Value: NotificationBased
        /// </summary>
        [ConfigurationProperty("invalidationPolicy", IsRequired = false)]
        public DataCacheLocalCacheInvalidationPolicy InvalidationPolicy
        {
            get
            {
                // The setter stores the enum value itself, and Convert.ToString gives back its
                // member name, so both stored enums and configured text are compared by name.
                String invalidationPolicy = Convert.ToString(this[InvalidationPolicyString], CultureInfo.InvariantCulture);
                // The comparison is case-sensitive. Empty text or exactly "NotificationBased"
                // gives NotificationBased; every other text, such as "notificationbased" or
                // "TimeoutBased", reads as TimeoutBased.
                if (String.IsNullOrEmpty(invalidationPolicy) || invalidationPolicy.Equals(DataCacheLocalCacheInvalidationPolicy.NotificationBased.ToString()))
                {
                    return DataCacheLocalCacheInvalidationPolicy.NotificationBased;
                }
                return DataCacheLocalCacheInvalidationPolicy.TimeoutBased;
            }
            set
            {
                // Stores the enum value; the getter turns it back into its name for comparison.
                this[InvalidationPolicyString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the DefaultTimeOut.
        /// </summary>
        [ConfigurationProperty("defaultTimeOut", IsRequired = false)]
        public String DefaultTimeOut
        {
            get
            {
                // No default is supplied. Missing text reads as an empty string and is returned as
                // is.
                return Convert.ToString(this[DefaultTimeOutString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[DefaultTimeOutString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the ObjecCount.
        /// </summary>
        [ConfigurationProperty("objectCount", IsRequired = false)]
        public Int64 ObjectCount
        {
            get
            {
                // Zero, negative or missing values fall back to 10000 objects. For example, a
                // configured -1 reads as 10000 and 500 reads as 500.
                if (Convert.ToInt64(this[ObjectCountString], CultureInfo.InvariantCulture) <= 0)
                {
                    return 10000;
                }
                return Convert.ToInt64(this[ObjectCountString], CultureInfo.InvariantCulture);
            }
            set
            {
                // The property is Int64, so values beyond the Int32 range are accepted and read
                // back unchanged.
                this[ObjectCountString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the PollInterval.
        /// </summary>
        [ConfigurationProperty("pollInterval", IsRequired = false)]
        public String PollInterval
        {
            get
            {
                // Empty or missing text gives "300". For this test the raw value is cast to String
                // rather than converted, and it is converted only for the returned result.
                if (String.IsNullOrEmpty((String)this[PollIntervalString]))
                {
                    return "300";
                }
                return Convert.ToString(this[PollIntervalString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[PollIntervalString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the MaxQueueLength.
        /// </summary>
        [ConfigurationProperty("maxQueueLength", IsRequired = false)]
        public Int64 MaxQueueLength
        {
            get
            {
                // Follows the same rule as ObjectCount: a configured 0 or below, or no value,
                // reads as 10000.
                if (Convert.ToInt64(this[MaxQueueLengthString], CultureInfo.InvariantCulture) <= 0)
                {
                    return 10000;
                }
                return Convert.ToInt64(this[MaxQueueLengthString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[MaxQueueLengthString] = value;
            }
        }

        /// <summary>
        /// SecurityMode for connectivity to the cache cluster.
        /// Value: None, Transport
        /// </summary>
        [ConfigurationProperty("securityMode", IsRequired = false)]
        public String SecurityMode
        {
            get
            {
                // An empty or unrecognised value defaults to Transport; only None, in any case,
                // gives None.
                if (String.IsNullOrEmpty(Convert.ToString(this[SecurityModeString], CultureInfo.InvariantCulture)))
                {
                    return DataCacheSecurityMode.Transport.ToString();
                }
                String securityMode = Convert.ToString(this[SecurityModeString], CultureInfo.InvariantCulture);
                if (securityMode.Equals(DataCacheSecurityMode.None.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // The name is returned in the enum's own spelling, so "none" or "NONE" both
                    // read back as "None".
                    return DataCacheSecurityMode.None.ToString();
                }
                return DataCacheSecurityMode.Transport.ToString();
            }
            set
            {
                this[SecurityModeString] = value;
            }
        }

        /// <summary>
        /// ProtectionLevel for data durability integrity security on the transport wire. 
        /// Value: None, Sign, EncryptAndSign
        /// </summary>
        [ConfigurationProperty("protectionLevel", IsRequired = false)]
        public String ProtectionLevel
        {
            get
            {
                // Empty or unrecognised text defaults to EncryptAndSign; names match in any
                // case.
                if (String.IsNullOrEmpty(Convert.ToString(this[ProtectionLevelString], CultureInfo.InvariantCulture)))
                {
                    return DataCacheProtectionLevel.EncryptAndSign.ToString();
                }
                String protectionLevel = Convert.ToString(this[ProtectionLevelString], CultureInfo.InvariantCulture);
                if (protectionLevel.Equals(DataCacheProtectionLevel.Sign.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // As with None, a match in any case is returned in the canonical spelling; for
                    // example, "sign" reads as "Sign".
                    return DataCacheProtectionLevel.Sign.ToString();
                }
                else if (protectionLevel.Equals(DataCacheProtectionLevel.None.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return DataCacheProtectionLevel.None.ToString();
                }
                // This line is reached for EncryptAndSign itself as well as for any unmatched text
                // such as "encrypt".
                return DataCacheProtectionLevel.EncryptAndSign.ToString();
            }
            set
            {
                this[ProtectionLevelString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the SslEnabled.
        /// </summary>
        [ConfigurationProperty("sslEnabled", IsRequired = false)]
        public Boolean SslEnabled
        {
            get
            {
                // Null converts to false, so SSL stays off unless configured.
                return Convert.ToBoolean(this[SslEnabledString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[SslEnabledString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the AuthorizationToken.
        /// </summary>
        [ConfigurationProperty("authorizationToken", IsRequired = false)]
        public String AuthorizationToken
        {
            get
            {
                // The token is returned exactly as stored, or as empty text when absent; no
                // default applies.
                return Convert.ToString(this[AuthorizationTokenString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[AuthorizationTokenString] = value;
            }
        }

        //Additional configuration specific to current release.
        /// <summary>
        /// Gets or sets the ChannelInitializationTimeout.
        /// </summary>
        [ConfigurationProperty("channelInitializationTimeout", IsRequired = false)]
        public String ChannelInitializationTimeout
        {
            get
            {
                // This getter and the ones after it, through ReceiveTimeout, return raw text with
                // no default and no parsing. An absent value reads as an empty string, and
                // conversion to numbers or time spans is not done here.
                return Convert.ToString(this[ChannelInitializationTimeoutString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[ChannelInitializationTimeoutString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the ConnectionBufferSize.
        /// </summary>
        [ConfigurationProperty("connectionBufferSize", IsRequired = false)]
        public String ConnectionBufferSize
        {
            get
            {
                // Sizes are kept as text, so a value such as "65536" or even a non-number passes
                // through unvalidated.
                return Convert.ToString(this[ConnectionBufferSizeString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[ConnectionBufferSizeString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the MaxBufferPoolSize.
        /// </summary>
        [ConfigurationProperty("maxBufferPoolSize", IsRequired = false)]
        public String MaxBufferPoolSize
        {
            get
            {
                return Convert.ToString(this[MaxBufferPoolSizeString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[MaxBufferPoolSizeString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the MaxBufferSize.
        /// </summary>
        [ConfigurationProperty("maxBufferSize", IsRequired = false)]
        public String MaxBufferSize
        {
            get
            {
                // Follows the same pass-through rule: whatever text is configured comes back
                // unchanged.
                return Convert.ToString(this[MaxBufferSizeString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[MaxBufferSizeString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the MaxOutputDelay.
        /// </summary>
        [ConfigurationProperty("maxOutputDelay", IsRequired = false)]
        public String MaxOutputDelay
        {
            get
            {
                return Convert.ToString(this[MaxOutputDelayString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[MaxOutputDelayString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the ReceiveTimeout.
        /// </summary>
        [ConfigurationProperty("receiveTimeout", IsRequired = false)]
        public String ReceiveTimeout
        {
            get
            {
                return Convert.ToString(this[ReceiveTimeoutString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[ReceiveTimeoutString] = value;
            }
        }

        /// <summary>
        /// Serialization library for data serialization. This will determine the marshalling 
        /// mechanism of this region.
        /// Value: DataContracts, NetDataContractSerializer, LOHCompatibleBinaryFormatter
        /// Default Value: DataCacheObjectSerializerType.DataContracts
        /// </summary>
        [ConfigurationProperty("serializationType", IsRequired = false)]
        public String SerializationType
        {
            get
            {
                if (String.IsNullOrEmpty(Convert.ToString(this[SerializationTypeString], CultureInfo.InvariantCulture)))
                {
                    return DataCacheObjectSerializerType.DataContracts.ToString();
                }

                String serilizerType = Convert.ToString(this[SerializationTypeString], CultureInfo.InvariantCulture);

                // Matches are case-sensitive. Only DataContracts and LOHCompatibleBinaryFormatter
                // are kept as written; every other non-empty text becomes
                // NetDataContractSerializer, not the DataContracts default that empty text gets.
                if (serilizerType.Equals(DataCacheObjectSerializerType.DataContracts.ToString()))
                {
                    return DataCacheObjectSerializerType.DataContracts.ToString();
                }

                if (serilizerType.Equals(DataCacheObjectSerializerType.LOHCompatibleBinaryFormatter.ToString()))
                {
                    return DataCacheObjectSerializerType.LOHCompatibleBinaryFormatter.ToString();
                }

                // For example, "binaryformatter", "datacontracts" and "NetDataContractSerializer"
                // all end up here.
                return DataCacheObjectSerializerType.NetDataContractSerializer.ToString();
            }
            set
            {
                this[SerializationTypeString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the ObjectSerializer.
        /// </summary>
        [ConfigurationProperty("objectSerializer", IsRequired = false)]
        public String ObjectSerializer
        {
            get
            {
                // Raw text with no default; an absent value reads as empty.
                return Convert.ToString(this[ObjectSerializerString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[ObjectSerializerString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the MaximumRetryInterval.
        /// </summary>
        [ConfigurationProperty("maximumRetryInterval", IsRequired = false)]
        public String MaximumRetryInterval
        {
            get
            {
                // Empty or missing text gives "1". As with PollInterval, the raw value is cast to
                // String for this test.
                if (string.IsNullOrEmpty((String)this[MaximumRetryIntervalString]))
                {
                    return "1";
                }
                return Convert.ToString(this[MaximumRetryIntervalString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[MaximumRetryIntervalString] = value;
            }
        }

        /// <summary>
        /// Gets or sets the RetryCount.
        /// </summary>
        [ConfigurationProperty("retryCount", IsRequired = false)]
        public String RetryCount
        {
            get
            {
                // Empty or missing text gives "60". A configured "0" is non-empty and is returned
                // unchanged, unlike the numeric settings above, where zero falls back to the
                // default.
                if (String.IsNullOrEmpty((String)this[RetryCountString]))
                {
                    return "60";
                }
                return Convert.ToString(this[RetryCountString], CultureInfo.InvariantCulture);
            }
            set
            {
                // Text is stored unvalidated; a non-numeric count is not rejected here.
                this[RetryCountString] = value;
            }
        }
    }
}
