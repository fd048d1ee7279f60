using System;
using System.Configuration;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// This is a configuration element that represents a AppFabricCacheManager.
    /// </summary>
    [AssemblerAttribute(typeof(AppFabricCacheManagerAssembler))]
    public class AppFabricCacheManagerData : Microsoft.Practices.EnterpriseLibrary.Caching.Configuration.CustomCacheManagerData
	{

        /// <summary>
        /// These strings are the attribute names in the configuration file. Renaming one breaks
        /// existing configuration files, and some attributes below repeat the name as a literal
        /// that has to stay equal to it.
        /// </summary>
        private const string MaxConnectionsToServerString = "MaxConnectionsToServer";
        private const string RequestTimeoutString = "RequestTimeout";
		private const string ChannelOpenTimeoutString = "ChannelOpenTimeout";
		private const string HostNameString = "HostName";
		private const string CachePortString = "CachePort";
		private const string CacheHostNameString = "CacheHostName";
		private const string NamedCacheString = "NamedCache";
		private const string LocalCacheString = "LocalCache";
		private const string InvalidationPolicyString = "InvalidationPolicy";
		private const string DefaultTimeOutString = "DefaultTimeOut";
		private const string ObjectCountString = "ObjectCount";
		private const string PollIntervalString = "PollInterval";
		private const string MaxQueueLengthString = "MaxQueueLength";
		private const string SecurityModeString = "SecurityMode";
		private const string ProtectionLevelString = "ProtectionLevel";
		private const string ChannelInitializationTimeoutString = "ChannelInitializationTimeout";
		private const string ConnectionBufferSizeString = "ConnectionBufferSize";
		private const string MaxBufferPoolSizeString = "MaxBufferPoolSize";
		private const string MaxBufferSizeString = "MaxBufferSize";
		private const string MaxOutputDelayString = "MaxOutputDelay";
		private const string ReceiveTimeoutString = "ReceiveTimeout";

		/// <summary>
		/// Initializes a new instance of the <see cref="AppFabricCacheManagerData"/> class with default settings.
		/// </summary>
		public AppFabricCacheManagerData()
            : base("AppFabricCacheManager", typeof(AppFabricCacheManager))
        {
            // The settings below fill in defaults for an element made in code, so a cache manager
            // can run without any attributes: a local cache on this machine, port 22233.
            this.LocalCache = true;
            this.HostName = "localhost";
            this.CachePort = 22233;
            this.CacheHostName = "AppFabricCacheService";
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="AppFabricCacheManagerData"/> class with a cache name and
        /// a reference to the  <see cref="AppFabricCacheManager"/> type.
        /// </summary>
        /// <param name="name">Name to use in registration.</param>
        /// <param name="localCache">Rrepresents a local cache instance. </param>
        /// <param name="hostName">Specifies hosts names of the cache hosts for a cluster.</param>
        /// <param name="cachePort">Ppecifies the port number that is used for communication with cache hosts.</param>
        /// <param name="cacheHostName">Specifies the name of the Windows service that is the caching service.</param>
        /// <param name="namedCache">Specifies the named cache that the client wants to use.</param>
        public AppFabricCacheManagerData(string name, bool localCache, string hostName, int cachePort, string cacheHostName, string namedCache)
			: base(name, typeof(AppFabricCacheManager))
		{
            // NamedCache is only set by this constructor. The parameterless one leaves it unset,
            // so its getter returns whatever the base element holds for that key.
            this.LocalCache = localCache;
            this.HostName = hostName;
            this.CachePort = cachePort;
            this.CacheHostName = cacheHostName;
            this.NamedCache = namedCache;
		}

        /// <summary>
        /// Gets or sets the 'RequestTimeout' property (in seconds).
        /// </summary>
        /// <remarks>
        /// The cache properties that will be used to ensure that calls to the Cache will wait 15 seconds for items to return.
        /// </remarks>
        [ConfigurationProperty("RequestTimeout", IsRequired = false)]
        public string RequestTimeout
        {
            get
            {
                // An unset or empty attribute falls back to "15". The value is returned as text,
                // so whoever reads it has to parse it as whole seconds.
                if (String.IsNullOrEmpty(Convert.ToString(this[RequestTimeoutString], CultureInfo.InvariantCulture)))
                {
                    return "15";
                }
                else
                {
                    return Convert.ToString(this[RequestTimeoutString], CultureInfo.InvariantCulture);
                }
            }
            set { this[RequestTimeoutString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'ChannelOpenTimeout' property (in seconds).
        /// </summary>
        /// <remarks>
        /// The cache properties that will be used to ensure that calls to the Cache will wait 3 seconds for initializing the channel.
        /// </remarks>
        [ConfigurationProperty("ChannelOpenTimeout", IsRequired = false)]
        public string ChannelOpenTimeout
        {
            get
            {
                // An unset or empty attribute falls back to "3" seconds, kept as text like
                // RequestTimeout.
                if (String.IsNullOrEmpty(Convert.ToString(this[ChannelOpenTimeoutString], CultureInfo.InvariantCulture)))
                {
                    return "3";
                }
                else
                {
                    return Convert.ToString(this[ChannelOpenTimeoutString], CultureInfo.InvariantCulture);
                }
            }
            set { this[ChannelOpenTimeoutString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'MaxConnectionsToServer' property.
        /// </summary>
        /// <remarks>
        /// The cache properties that will be used to ensure that the client sets up a maximum of 1 connection to each server.
        /// </remarks>
        [ConfigurationProperty("MaxConnectionsToServer", IsRequired = false)]
        public int MaxConnectionsToServer
        {
            get
            {
                // Zero or a negative value means "not configured" and becomes 1 connection. For
                // example, a stored 0 reads as 1 and a stored 4 reads as 4. A non-numeric value
                // throws FormatException here.
                if (Convert.ToInt32(this[MaxConnectionsToServerString], CultureInfo.InvariantCulture) <= 0)
                {
                    return 1;
                }
                else
                {
                    return Convert.ToInt32(this[MaxConnectionsToServerString], CultureInfo.InvariantCulture);
                }
            }
            set { this[MaxConnectionsToServerString] = value; }
        }
        /// <summary>
        /// Gets or sets the 'HostName' property.
        /// </summary>
        /// <remarks>
        /// Specifies hosts names of the cache hosts for a cluster. 
        /// </remarks>
        [ConfigurationProperty(HostNameString, IsRequired = true)]
        public string HostName
        {
            // There is no default here, so null or empty passes through unchanged.
            get { return Convert.ToString(this[HostNameString], CultureInfo.InvariantCulture); }
            set { this[HostNameString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'CachePort' property.
        /// </summary>
        /// <remarks>
        /// Specifies the port number that is used for communication with cache hosts.
        /// </remarks>
        [ConfigurationProperty(CachePortString, IsRequired = true)]
        public int CachePort
        {
            get { return Convert.ToInt32(this[CachePortString], CultureInfo.InvariantCulture); }
            set { this[CachePortString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'CacheHostName' property.
        /// </summary>
        /// <remarks>
        /// Specifies the name of the Windows service that is the caching service.
        /// </remarks>
        [ConfigurationProperty(CacheHostNameString, IsRequired = true)]
        public string CacheHostName
        {
            get { return Convert.ToString(this[CacheHostNameString], CultureInfo.InvariantCulture); }
            set { this[CacheHostNameString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'NamedCache' property.
        /// </summary>
        /// <remarks>
        /// Specifies the named cache that the client wants to use.
        /// </remarks>
        [ConfigurationProperty(NamedCacheString, IsRequired = true)]
        public string NamedCache
        {
            get { return Convert.ToString(this[NamedCacheString], CultureInfo.InvariantCulture); }
            set { this[NamedCacheString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'LocalCache' property.
        /// </summary>
        /// <remarks>
        /// Represents a local cache instance.
        /// </remarks>
        [ConfigurationProperty(LocalCacheString, IsRequired = true)]
        public bool LocalCache
        {
            // A non-boolean string such as "yes" makes Convert.ToBoolean throw FormatException.
            get { return Convert.ToBoolean(this[LocalCacheString], CultureInfo.InvariantCulture); }
            set { this[LocalCacheString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'InvalidationPolicy' property.
        /// </summary>
        /// <remarks>
        /// Specifies how ether updates or removes objects, which are based on notification messages that it receives.
        /// </remarks>
        [ConfigurationProperty(InvalidationPolicyString, IsRequired = true)]
        public Microsoft.ApplicationServer.Caching.DataCacheLocalCacheInvalidationPolicy InvalidationPolicy
        {
            get
            {
                // The stored value may be the enum set through the setter or the text read from
                // the file, so it is turned into a string before the comparison.
                string policy = Convert.ToString(this[InvalidationPolicyString], CultureInfo.InvariantCulture);

                // Only an empty value or the exact, case-sensitive name "NotificationBased" gives
                // NotificationBased. Any other text, including a misspelling, gives TimeoutBased.
                if (String.IsNullOrEmpty(policy) || policy.Equals(Microsoft.ApplicationServer.Caching.DataCacheLocalCacheInvalidationPolicy.NotificationBased.ToString()))
                {
                    return Microsoft.ApplicationServer.Caching.DataCacheLocalCacheInvalidationPolicy.NotificationBased;
                }
                else
                {
                    return Microsoft.ApplicationServer.Caching.DataCacheLocalCacheInvalidationPolicy.TimeoutBased;
                }
            }
        
            set { this[InvalidationPolicyString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'DefaultTimeOut' property.
        /// </summary>
        /// <remarks>
        /// A default value for timeout. When an item is added is has a timeout associated with it. When an item in the local cache exceeds this timeout, it triggers a server call to determine whether this object has changed.
        /// </remarks>
        [ConfigurationProperty(DefaultTimeOutString, IsRequired = true)]
        public String DefaultTimeOut
        {
            // This is returned untrimmed and unchecked, and is later read as whole seconds by
            // Convert.ToInt32, so it has to be a plain integer.
            get { return Convert.ToString(this[DefaultTimeOutString], CultureInfo.InvariantCulture); }
            set { this[DefaultTimeOutString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'ObjectCount' property.
        /// </summary>
        /// <remarks>
        /// A value that specifies the maximum number of objects for the local cache.
        /// </remarks>
        [ConfigurationProperty(ObjectCountString, IsRequired = false)]
        public long ObjectCount
        {
            get
            {
                // Zero or a negative value falls back to 10000 objects. A value of 500 is returned
                // as 500.
                if (Convert.ToInt64(this[ObjectCountString], CultureInfo.InvariantCulture) <= 0)
                {
                    return 10000L;
                }
                else
                {
                    return Convert.ToInt64(this[ObjectCountString], CultureInfo.InvariantCulture);
                }
            }
            set { this[ObjectCountString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'PollInterval' property.
        /// </summary>
        /// <remarks>
        /// A value that specifies how often the client polls the server to check whether the notification queue includes any notification messages.
        /// </remarks>
        [ConfigurationProperty(PollIntervalString, IsRequired = false)]
        public String PollInterval
        {
            get
            {
                // This cast throws InvalidCastException if the stored value is not a string,
                // unlike the Convert.ToString checks elsewhere. An empty value falls back to a
                // poll interval of "300" seconds.
                if (String.IsNullOrEmpty((string)this[PollIntervalString]))
                {
                    return "300";
                }
                else
                {
                    return Convert.ToString(this[PollIntervalString], CultureInfo.InvariantCulture);
                }
            }
            set { this[PollIntervalString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'MaxQueueLength' property.
        /// </summary>
        /// <remarks>
        /// Specifies the maximum length of the client's notification queue. 
        /// </remarks>
        [ConfigurationProperty(MaxQueueLengthString, IsRequired = false)]
        public long MaxQueueLength
        {
            get
            {
                // Zero or a negative value falls back to a queue length of 10000.
                if (Convert.ToInt64(this[MaxQueueLengthString], CultureInfo.InvariantCulture) <= 0)
                {
                    return 10000L;
                }
                else
                {
                    return Convert.ToInt64(this[MaxQueueLengthString], CultureInfo.InvariantCulture);
                }
            }
            set { this[MaxQueueLengthString] = value; }
        }
        /// <summary>
        /// Gets or sets the 'SecurityMode' property.
        /// </summary>
        /// <remarks>
        /// Specifies whether the Cache client attempts to authenticate cache servers before sending credentials, if any, to the cache server.
        /// </remarks>
        [ConfigurationProperty(SecurityModeString, IsRequired = false)]
        public String SecurityMode
        {
            get
            {
                // An empty value defaults to Message security. A defined mode name, in any case,
                // is returned as that mode; any other text is read as None.
                if (String.IsNullOrEmpty(Convert.ToString(this[SecurityModeString], CultureInfo.InvariantCulture)))
                {
                    return Microsoft.ApplicationServer.Caching.DataCacheSecurityMode.Message.ToString();
                }
                else
                {
                    String mode = Convert.ToString(this[SecurityModeString], CultureInfo.InvariantCulture);
                    Microsoft.ApplicationServer.Caching.DataCacheSecurityMode parsedMode;
                    if (Enum.TryParse(mode.Trim(), true, out parsedMode) && Enum.IsDefined(typeof(Microsoft.ApplicationServer.Caching.DataCacheSecurityMode), parsedMode))
                    {
                        return parsedMode.ToString();
                    }
                    else
                    {
                        return Microsoft.ApplicationServer.Caching.DataCacheSecurityMode.None.ToString();
                    }
                }
            }
            set { this[SecurityModeString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'ProtectionLevel' property.
        /// </summary>
        /// <remarks>
        /// Specifies how the Cache client secures the parts of the SOAP messages that contain client credentials if the SecurityMode property is set to Message Level Security. To use a domain user account as client credentials, any value that provides data integrity, such as the Sign or EncryptAndSign values, must be specified.
        /// </remarks>
        [ConfigurationProperty(ProtectionLevelString, IsRequired = false)]
        public String ProtectionLevel
        {
            get
            {
                // An empty value defaults to EncryptAndSign. A defined level name, in any case,
                // is returned as that level; unrecognized text falls to EncryptAndSign.
                if (String.IsNullOrEmpty(Convert.ToString(this[ProtectionLevelString], CultureInfo.InvariantCulture)))
                {
                    return Microsoft.ApplicationServer.Caching.DataCacheProtectionLevel.EncryptAndSign.ToString();
                }
                else
                {
                    String protectLevel = Convert.ToString(this[ProtectionLevelString], CultureInfo.InvariantCulture);
                    Microsoft.ApplicationServer.Caching.DataCacheProtectionLevel parsedLevel;
                    if (Enum.TryParse(protectLevel.Trim(), true, out parsedLevel) && Enum.IsDefined(typeof(Microsoft.ApplicationServer.Caching.DataCacheProtectionLevel), parsedLevel))
                    {
                        return parsedLevel.ToString();
                    }
                    else
                    {
                        return Microsoft.ApplicationServer.Caching.DataCacheProtectionLevel.EncryptAndSign.ToString();
                    }
                    
                }
            }
            set { this[ProtectionLevelString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'ChannelInitializationTimeout' property.
        /// </summary>
        /// <remarks>
        /// The maximum wait time (in seconds) when a channel is created or when the communication channel fetches the server's endpoints if the endpoints are empty. This is also the time within which the server must respond.
        /// </remarks>
        [ConfigurationProperty(ChannelInitializationTimeoutString, IsRequired = false)]
        public String ChannelInitializationTimeout
        {
            // The transport settings from here on have no defaults. An empty value means the
            // factory keeps its own setting, and a non-empty value must be whole seconds or bytes.
            get { return Convert.ToString(this[ChannelInitializationTimeoutString], CultureInfo.InvariantCulture); }
            set { this[ChannelInitializationTimeoutString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'ConnectionBufferSize' property.
        /// </summary>
        /// <remarks>
        /// The connection buffer size that a channel will use. In theory, the connection buffer size should be equal to the maximum buffer size.
        /// </remarks>
        [ConfigurationProperty(ConnectionBufferSizeString, IsRequired = false)]
        public String ConnectionBufferSize
        {
            get { return Convert.ToString(this[ConnectionBufferSizeString], CultureInfo.InvariantCulture); }
            set { this[ConnectionBufferSizeString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'MaxBufferPoolSize' property.
        /// </summary>
        /// <remarks>
        /// The maximum amount of memory (in bytes) that a channel can use for all buffers cached in the buffer pool.
        /// </remarks>
        [ConfigurationProperty(MaxBufferPoolSizeString, IsRequired = false)]
        public String MaxBufferPoolSize
        {
            get { return Convert.ToString(this[MaxBufferPoolSizeString], CultureInfo.InvariantCulture); }
            set { this[MaxBufferPoolSizeString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'MaxBufferSize' property.
        /// </summary>
        /// <remarks>
        /// The maximum buffer size, in bytes, that a channel can both send and receive. In theory, this value should also be equal to the connection buffer size.
        /// </remarks>
        [ConfigurationProperty(MaxBufferSizeString, IsRequired = false)]
        public String MaxBufferSize
        {
            get { return Convert.ToString(this[MaxBufferSizeString], CultureInfo.InvariantCulture); }
            set { this[MaxBufferSizeString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'MaxOutputDelay' property.
        /// </summary>
        /// <remarks>
        /// The maximum wait time (in seconds) before a channel sends a cache-request packet to a cache server. The default is 2 seconds; that is, a channel will not pause for more than 2 seconds before sending a cache-request packet. If this time interval is exceeded, the communication channel will make those packets available to the send layer (even if it is busy). The send layer will send the packet whenever it is available.
        /// </remarks>
        [ConfigurationProperty(MaxOutputDelayString, IsRequired = false)]
        public String MaxOutputDelay
        {
            get { return Convert.ToString(this[MaxOutputDelayString], CultureInfo.InvariantCulture); }
            set { this[MaxOutputDelayString] = value; }
        }

        /// <summary>
        /// Gets or sets the 'ReceiveTimeout' property.
        /// </summary>
        /// <remarks>
        /// The amount of time (in seconds) that a channel will wait between cache-reply packets before forcing a failure.
        /// </remarks>
        [ConfigurationProperty(ReceiveTimeoutString, IsRequired = false)]
        public String ReceiveTimeout
        {
            get { return Convert.ToString(this[ReceiveTimeoutString], CultureInfo.InvariantCulture); }
            set { this[ReceiveTimeoutString] = value; }
        }

       
    }
}
