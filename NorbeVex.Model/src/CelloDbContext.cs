#region Namespace

using System;
using System.Configuration;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Linq;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Base of the Entity Framework contexts of the modules. It carries the privilege, entity and
    /// tenant options that the data security interceptor reads from <see cref="ICelloEFContext"/>
    /// to filter the commands the context sends.
    /// </summary>
    public class CelloDbContext : DbContext, ICelloEFContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CelloDbContext"/> class on the named
        /// connection string; with metadata, as an entity connection on that model.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="metadata">The model metadata resources, or null for a code first model.</param>
        /// <param name="privilege">The privilege the queries run under.</param>
        /// <param name="entityIdentifier">The entity identifier the queries are filtered for.</param>
        /// <param name="applyTenantScope">Whether the tenant scope filters the data.</param>
        /// <param name="autoTenantIsolation">Whether the data is isolated to the tenant.</param>
        /// <param name="elevatePrivilege">Whether the context runs without the data security filters.</param>
        public CelloDbContext(string connectionStringName, string metadata, string privilege, string entityIdentifier, bool applyTenantScope, bool autoTenantIsolation, bool elevatePrivilege)
            : base(GetConnectionString(connectionStringName, metadata))
        {
            this.SetOptions(privilege, entityIdentifier, applyTenantScope, autoTenantIsolation, elevatePrivilege);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CelloDbContext"/> class on an open or
        /// closed connection, which the context then owns.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="privilege">The privilege the queries run under.</param>
        /// <param name="entityIdentifier">The entity identifier the queries are filtered for.</param>
        /// <param name="applyTenantScope">Whether the tenant scope filters the data.</param>
        /// <param name="autoTenantIsolation">Whether the data is isolated to the tenant.</param>
        /// <param name="elevatePrivilege">Whether the context runs without the data security filters.</param>
        public CelloDbContext(DbConnection connection, string privilege, string entityIdentifier, bool applyTenantScope, bool autoTenantIsolation, bool elevatePrivilege)
            : base(connection, true)
        {
            this.SetOptions(privilege, entityIdentifier, applyTenantScope, autoTenantIsolation, elevatePrivilege);
        }

        /// <summary>
        /// Gets or sets the privilege.
        /// </summary>
        public string Privilege { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        public string EntityIdentifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tenant scope filters the data.
        /// </summary>
        public bool ApplyTenantScope { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the data is isolated to the tenant.
        /// </summary>
        public bool AutoTenantIsolation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the context runs without the data security filters.
        /// </summary>
        public bool ElevatePrivilege { get; set; }

        /// <summary>
        /// Creates a connection of the named connection string's provider.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns>The connection, not opened.</returns>
        public static DbConnection GetCelloDbConnection(string connectionStringName)
        {
            ConnectionStringSettings settings = GetConnectionStringSettings(connectionStringName);
            DbConnection connection = DbProviderFactories.GetFactory(GetProviderName(settings)).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            return connection;
        }

        /// <summary>
        /// Returns the set as a query of the entity it holds: unless the context already names
        /// one, the query's entity identifier (the type's EntityIdentifierAttribute name, or the
        /// type name when that is empty) becomes the context's, so the data security interceptor
        /// filters the commands of the query by that entity's data and tenant scopes.
        /// </summary>
        /// <typeparam name="T">The entity type.</typeparam>
        /// <param name="set">The set.</param>
        /// <returns>The query on the set.</returns>
        protected IQueryable<T> ApplySecurity<T>(DbSet<T> set) where T : class
        {
            if (string.IsNullOrEmpty(this.EntityIdentifier))
            {
                object[] attributes = typeof(T).GetCustomAttributes(typeof(EntityIdentifierAttribute), true);
                if (attributes.Length > 0)
                {
                    string name = ((EntityIdentifierAttribute)attributes[0]).Name;
                    this.EntityIdentifier = string.IsNullOrEmpty(name) ? typeof(T).Name : name;
                }
            }

            return set;
        }

        /// <summary>
        /// Gets the connection string the context is created on.
        /// </summary>
        private static string GetConnectionString(string connectionStringName, string metadata)
        {
            ConnectionStringSettings settings = GetConnectionStringSettings(connectionStringName);
            if (string.IsNullOrEmpty(metadata))
            {
                return settings.ConnectionString;
            }

            EntityConnectionStringBuilder builder = new EntityConnectionStringBuilder
            {
                Metadata = metadata,
                Provider = GetProviderName(settings),
                ProviderConnectionString = settings.ConnectionString
            };
            return builder.ConnectionString;
        }

        /// <summary>
        /// Gets the named connection string; throws when the configuration has none.
        /// </summary>
        private static ConnectionStringSettings GetConnectionStringSettings(string connectionStringName)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null)
            {
                throw new ConfigurationErrorsException("Connection string '" + connectionStringName + "' is not configured.");
            }

            return settings;
        }

        /// <summary>
        /// Gets the provider of a connection string, SQL Server when it names none.
        /// </summary>
        private static string GetProviderName(ConnectionStringSettings settings)
        {
            return string.IsNullOrEmpty(settings.ProviderName) ? "System.Data.SqlClient" : settings.ProviderName;
        }

        /// <summary>
        /// Sets the options of the context.
        /// </summary>
        private void SetOptions(string privilege, string entityIdentifier, bool applyTenantScope, bool autoTenantIsolation, bool elevatePrivilege)
        {
            this.Privilege = privilege;
            this.EntityIdentifier = entityIdentifier;
            this.ApplyTenantScope = applyTenantScope;
            this.AutoTenantIsolation = autoTenantIsolation;
            this.ElevatePrivilege = elevatePrivilege;
        }
    }
}
