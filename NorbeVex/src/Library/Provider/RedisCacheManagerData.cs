/*
 * Defines the configuration element for the Redis cache manager. Each property reads the raw
 * attribute through the base indexer and converts it with the invariant culture, mapping a missing
 * or empty value to a default. Booleans default to false, except Ssl, which defaults to true.
 * Numbers default to 0, which the manager reads as "keep the library default", and AccessKey
 * defaults to empty. The Assembler attribute names the class that turns this element into a
 * RedisCacheManager.
 */
using System;
using System.Configuration;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;

namespace NorbeVex.Library.Provider
{
    [Assembler(typeof(RedisCacheManagerAssembler))]
    public class RedisCacheManagerData : CustomCacheManagerData
    {
        /// <summary>
        /// Attribute names used in the configuration entry. Each constant serves both the
        /// ConfigurationProperty attribute and the indexer lookup, so the two stay in step.
        /// </summary>
        private const string AllowAdminString = "AllowAdmin";
        private const string HostNameString = "HostName";
        private const string PortString = "Port";
        private const string AccessKeyString = "AccessKey";
        private const string SslString = "Ssl";
        private const string UseLocalCacheString = "UseLocalCache";
        private const string LocalCacheTtlString = "LocalCacheTtl";
        private const string SyncKeysString = "SyncKeys";
        private const string ConnectRetryString = "ConnectRetry";
        private const string ConnectTimeoutString = "ConnectTimeout";
         private const string SyncTimeoutString = "SyncTimeout";
        [ConfigurationProperty(UseLocalCacheString, IsRequired = false)]
        public bool UseLocalCache
        {
            get
            {
                // Convert.ToString turns a missing value into an empty string, which gives false.
                // "true" gives true, and text that is not a boolean throws FormatException.
                return !string.IsNullOrEmpty(Convert.ToString(this[UseLocalCacheString], CultureInfo.InvariantCulture)) && Convert.ToBoolean(this[UseLocalCacheString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[UseLocalCacheString] = value;
            }
        }
        [ConfigurationProperty(AllowAdminString, IsRequired = false)]
        public bool AllowAdmin
        {
            get
            {
                // Same rule as UseLocalCache. The manager copies this into AllowAdmin, which Flush
                // needs.
                return !string.IsNullOrEmpty(Convert.ToString(this[AllowAdminString], CultureInfo.InvariantCulture)) && Convert.ToBoolean(this[AllowAdminString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[AllowAdminString] = value;
            }
        }
        [ConfigurationProperty(SyncKeysString, IsRequired = true)]
        public string SyncKeys
        {
            get
            {
                return Convert.ToString(this[SyncKeysString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[SyncKeysString] = value;
            }
        }
        /// <summary>
        /// Kept as text; RedisCacheManager converts it to seconds, so it must be integer text, and
        /// "600", for example, keeps memory entries for ten minutes.
        /// </summary>
        [ConfigurationProperty(LocalCacheTtlString, IsRequired = true)]
        public string LocalCacheTtl
        {
            get
            {
                return Convert.ToString(this[LocalCacheTtlString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[LocalCacheTtlString] = value;
            }
        }
        [ConfigurationProperty(HostNameString, IsRequired = true)]
        public string HostName
        {
            get
            {
                // Used as the single Redis endpoint host, with or without Port.
                return Convert.ToString(this[HostNameString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[HostNameString] = value;
            }
        }
        [ConfigurationProperty(AccessKeyString, IsRequired = false)]
        public string AccessKey
        {
            get
            {
                // Returns string.Empty when absent, so the manager sets no password.
                if (!string.IsNullOrEmpty(Convert.ToString(this[AccessKeyString], CultureInfo.InvariantCulture)))
                {
                    return Convert.ToString(this[AccessKeyString], CultureInfo.InvariantCulture);
                }
                return string.Empty;
            }
            set
            {
                this[AccessKeyString] = value;
            }
        }
        [ConfigurationProperty(SslString, IsRequired = false)]
        public bool Ssl
        {
            get
            {
                // Inverse default: a missing or empty value yields true, so TLS stays on unless
                // this is set to "false".
                return string.IsNullOrEmpty(Convert.ToString(this[SslString], CultureInfo.InvariantCulture)) || Convert.ToBoolean(this[SslString], CultureInfo.InvariantCulture);
            }
            set
            {
                this[SslString] = value;
            }
        }
        [ConfigurationProperty(PortString, IsRequired = false)]
        public int Port
        {
            get
            {
                // Empty gives 0, which the manager treats as "no explicit port"; "6380" gives
                // 6380, and non-numeric text throws FormatException.
                if (!string.IsNullOrEmpty(Convert.ToString(this[PortString], CultureInfo.InvariantCulture)))
                {
                    return Convert.ToInt32(this[PortString], CultureInfo.InvariantCulture);
                }
                return 0;
            }
            set
            {
                this[PortString] = value;
            }
        }
        [ConfigurationProperty(ConnectRetryString, IsRequired = false)]
        public int ConnectRetry
        {
            get
            {
                // 0 when absent, so the library's own retry count applies.
                if (!string.IsNullOrEmpty(Convert.ToString(this[ConnectRetryString], CultureInfo.InvariantCulture)))
                {
                    return Convert.ToInt32(this[ConnectRetryString], CultureInfo.InvariantCulture);
                }
                return 0;
            }
            set
            {
                this[ConnectRetryString] = value;
            }
        }
        [ConfigurationProperty(ConnectTimeoutString, IsRequired = false)]
        public int ConnectTimeout
        {
            get
            {
                // Milliseconds in StackExchange.Redis; 0 when absent keeps the library default.
                if (!string.IsNullOrEmpty(Convert.ToString(this[ConnectTimeoutString], CultureInfo.InvariantCulture)))
                {
                    return Convert.ToInt32(this[ConnectTimeoutString], CultureInfo.InvariantCulture);
                }
                return 0;
            }
            set
            {
                this[ConnectTimeoutString] = value;
            }
        }
        [ConfigurationProperty(SyncTimeoutString, IsRequired = false)]
        public int SyncTimeout
        {
            get
            {
                // Milliseconds allowed for synchronous Redis calls such as StringGet; 0 when
                // absent keeps the library default.
                if (!string.IsNullOrEmpty(Convert.ToString(this[SyncTimeoutString], CultureInfo.InvariantCulture)))
                {
                    return Convert.ToInt32(this[SyncTimeoutString], CultureInfo.InvariantCulture);
                }
                return 0;
            }
            set
            {
                this[SyncTimeoutString] = value;
            }
        }
    }
}
