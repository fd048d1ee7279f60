/*
 * Reads the Redis connection settings of a custom Enterprise Library cache manager element and
 * builds the cache manager from them. Each property reads the raw attribute through the element
 * indexer and returns a default when the attribute is absent or empty. The assembler casts the
 * element to this type and passes it to RedisCacheManager, which turns the values into connection
 * options.
 */
using System;
using System.Configuration;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.ObjectBuilder2;

namespace NorbeVex.Library.Provider
{
    [AssemblerAttribute(typeof(RedisCacheManagerAssembler))]
    /// <summary>
    /// Redis Cache Manager Data
    /// </summary>
    public class RedisCacheManagerData : CustomCacheManagerData
    {
        /// <summary>
        /// Each constant is both the configuration attribute name and the indexer key, so changing
        /// one renames the attribute expected in the config file.
        /// </summary>
        const string AllowAdminString = "AllowAdmin";
        const string HostNameString = "HostName";
        const string PortString = "Port";
        const string AccessKeyString = "AccessKey";
        const string SslString = "Ssl";
        const string ConnectRetryString = "ConnectRetry";
        const string ConnectTimeoutString = "ConnectTimeout";
        const string SyncTimeoutString = "SyncTimeout";
        /// <summary>
        /// Gets the AllowAdmin.
        /// </summary>       
        [ConfigurationProperty(AllowAdminString, IsRequired = false)]
        public bool AllowAdmin
        {
            // An absent attribute reads as null, which Convert.ToString turns into an empty
            // string, so false is returned; any other text must parse as a boolean, such as
            // "True", or Convert.ToBoolean throws a FormatException.
            get { return string.IsNullOrEmpty(Convert.ToString(this[AllowAdminString], CultureInfo.InvariantCulture)) ? false : Convert.ToBoolean(this[AllowAdminString], CultureInfo.InvariantCulture); }
            set { this[AllowAdminString] = value; }
        }

        /// <summary>
        /// Gets the Host.
        /// </summary>       
        [ConfigurationProperty(HostNameString, IsRequired = true)]
        public string HostName
        {
            // Although required, a missing value still comes back as an empty string rather than
            // null; RedisCacheManager adds it as the endpoint host.
            get { return Convert.ToString(this[HostNameString], CultureInfo.InvariantCulture); }
            set { this[HostNameString] = value; }
        }
        /// <summary>
        /// Gets the Access Key.
        /// </summary>       
        [ConfigurationProperty(AccessKeyString, IsRequired = false)]
        public string AccessKey
        {
            // Empty when unset; RedisCacheManager sets a connection password only when this is not
            // empty.
            get { return string.IsNullOrEmpty(Convert.ToString(this[AccessKeyString], CultureInfo.InvariantCulture)) ? string.Empty : Convert.ToString(this[AccessKeyString], CultureInfo.InvariantCulture); }
            set { this[AccessKeyString] = value; }
        }

        /// <summary>
        /// Gets the Ssl.
        /// </summary>       
        [ConfigurationProperty(SslString, IsRequired = false)]
        public bool Ssl
        {
            // Unlike AllowAdmin this defaults to true, so SSL stays on unless the attribute is
            // present with a false value.
            get { return string.IsNullOrEmpty(Convert.ToString(this[SslString], CultureInfo.InvariantCulture)) ? true : Convert.ToBoolean(this[SslString], CultureInfo.InvariantCulture); }
            set { this[SslString] = value; }
        }

        /// <summary>
        /// Gets the port.
        /// </summary>
        [ConfigurationProperty(PortString, IsRequired = false)]
        public int Port
        {
            // Zero when unset, and RedisCacheManager then adds the host without a port; only a
            // positive value is added together with the host, and non-numeric text makes
            // Convert.ToInt32 throw.
            get { return string.IsNullOrEmpty(Convert.ToString(this[PortString], CultureInfo.InvariantCulture)) ? 0 : Convert.ToInt32(this[PortString], CultureInfo.InvariantCulture); }
            set { this[PortString] = value; }
        }
        /// <summary>
        /// Gets the connect retry count.
        /// </summary>
        [ConfigurationProperty(ConnectRetryString, IsRequired = false)]
        public int ConnectRetry
        {
            // Same empty-to-zero rule as Port; the connection option is set only for positive
            // values, so zero or a negative number keeps the library default.
            get { return string.IsNullOrEmpty(Convert.ToString(this[ConnectRetryString], CultureInfo.InvariantCulture)) ? 0 : Convert.ToInt32(this[ConnectRetryString], CultureInfo.InvariantCulture); }
            set { this[ConnectRetryString] = value; }
        }
        /// <summary>
        /// Gets the connect timeout.
        /// </summary>
        [ConfigurationProperty(ConnectTimeoutString, IsRequired = false)]
        public int ConnectTimeout
        {
            // Also zero when unset and applied only when positive, so 5000 is passed on while 0 is
            // ignored.
            get { return string.IsNullOrEmpty(Convert.ToString(this[ConnectTimeoutString], CultureInfo.InvariantCulture)) ? 0 : Convert.ToInt32(this[ConnectTimeoutString], CultureInfo.InvariantCulture); }
            set { this[ConnectTimeoutString] = value; }
        }
        /// <summary>
        /// Gets the sync timeout.
        /// </summary>
        [ConfigurationProperty(SyncTimeoutString, IsRequired = false)]
        public int SyncTimeout
        {
            get { return string.IsNullOrEmpty(Convert.ToString(this[SyncTimeoutString], CultureInfo.InvariantCulture)) ? 0 : Convert.ToInt32(this[SyncTimeoutString], CultureInfo.InvariantCulture); }
            set { this[SyncTimeoutString] = value; }
        }

      
    }

    /// <summary>
    /// Redis Cache Manager Assembler
    /// </summary>
    public class RedisCacheManagerAssembler : IAssembler<ICacheManager, CacheManagerDataBase>
    {
        /// <summary>
        /// Asembles The RedisCache Manager
        /// </summary>
        /// <param name="context"></param>
        /// <param name="objectConfiguration"></param>
        /// <param name="configurationSource"></param>
        /// <param name="reflectionCache"></param>
        /// <returns></returns>
        public ICacheManager Assemble(IBuilderContext context, CacheManagerDataBase objectConfiguration, IConfigurationSource configurationSource, ConfigurationReflectionCache reflectionCache)
        {

            // A configuration object of any other CacheManagerDataBase type makes this cast throw
            // InvalidCastException.
            RedisCacheManagerData config = (RedisCacheManagerData)objectConfiguration;
            // Each call creates a new manager, but the constructor stores the configuration in a
            // static field and the connection is a static Lazy, so only the first construction's
            // configuration shapes the shared connection.
            RedisCacheManager cacheManager = new RedisCacheManager(config);

            return (ICacheManager)cacheManager;
        }
    }
}
