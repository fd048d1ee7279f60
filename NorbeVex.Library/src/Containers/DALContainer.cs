namespace NorbeVex.Library.Containers
{
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Unity.Configuration;
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    /// <summary>
    /// Provides the DAL class implementation.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    public class DALContainer : IDALContainer
    {
        /// <summary>
        /// The DAL assembly name.
        /// </summary>
        private const string dalAssemblyName = "DataAccessLayer";

        /// <summary>
        /// The provider DAL prefix.
        /// </summary>
        private const string providerDALPrefix = "DAL";

        /// <summary>
        /// The container name.
        /// </summary>
        private const string ContainerName = "DataAccess";

        /// <summary>
        /// The unity configuration section.
        /// </summary>
        private static UnityConfigurationSection section = (UnityConfigurationSection)ConfigurationManager.GetSection("unity");

        /// <summary>
        /// The containers.
        /// </summary>
        Dictionary<string, IUnityContainer> containers = new Dictionary<string, IUnityContainer>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DALContainer"/> class.
        /// </summary>
        public DALContainer()
        {
            // The constructor needs a "unity" configuration section that defines a container named
            // "DataAccess". That container is configured once here and cached under its own name,
            // so a later fallback to the default container finds it in the dictionary.
            var unityContainer = new UnityContainer();
            // This reassigns the static section on every construction. All instances share the one
            // field that GetContainer reads.
            section = ConfigurationManager.GetSection("unity") as UnityConfigurationSection;
            section.Containers[ContainerName].Configure(unityContainer);
            this.containers.Add(ContainerName, unityContainer);
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns> IUnityContainer </returns>
        public IUnityContainer GetContainer(string tenantId = null)
        {
            var name = string.Empty;

            // The container name that GetContainer reports through its out parameter is discarded.
            // A caller cannot tell a tenant container from the default fallback.
            return GetContainer(tenantId, out name);
        }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <typeparam name="TFrom">The type of the interface.</typeparam>
        /// <typeparam name="TTo">The type of the implementation.</typeparam>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="implementation">The implementation.</param>
        public void RegisterType<TFrom, TTo>(TFrom interfaceType, TTo implementation)
            where TFrom : Type
            where TTo : Type, TFrom
        {
            var name = string.Empty;
            // Registration goes to the current tenant's container, the one resolution uses.
            GetContainer(UserIdentity.TenantID, out name).RegisterType(interfaceType, implementation, new InjectionMember[0]);
        }

        /// <summary>
        /// Registers the instance.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t">The Type.</param>
        /// <param name="instance">The instance.</param>
        public void RegisterInstance<T>(Type t, object instance)
        {
            var name = string.Empty;
            GetContainer(UserIdentity.TenantID, out name).RegisterInstance(t, instance);
        }

        /// <summary>
        /// Resolves the given registration name.
        /// </summary>
        /// <typeparam name="T">The T.</typeparam>
        /// <param name="registrationName">Name of the registration.</param>
        /// <returns> T  </returns>
        public T Resolve<T>(string registrationName = null) where T : class
        {
            return (T)this.GetDALImplementation(typeof(T), registrationName);
        }

        /// <summary>
        /// Resolve the given registration name for interface type
        /// </summary>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="registrationName">Name of the registration.</param>
        /// <returns>
        /// returns the resolved object
        /// </returns>
        public object Resolve(Type interfaceType, string registrationName = null)
        {
            return GetDALImplementation(interfaceType, registrationName);
        }

        /// <summary>
        /// Gets the DAL implementation.
        /// </summary>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="registrationName">Name of the registration.</param>
        /// <returns> object.</returns>
        public object GetDALImplementation(Type interfaceType, string registrationName = null)
        {
            Guard.Null("interfaceType", interfaceType);

            object implementation;

            string name = null;

            // The tenant always comes from UserIdentity.TenantID. No caller-supplied tenant is
            // used when resolving.
            var container = this.GetContainer(UserIdentity.TenantID, out name);

            // This check looks for a default (unnamed) registration of the interface, or one under
            // the name asked for (no name: the interface name). The resolve below asks for a named
            // one when a name is given or registered.
            if (container.IsRegistered(interfaceType) || container.IsRegistered(interfaceType, string.IsNullOrEmpty(registrationName) ? interfaceType.Name : registrationName))
            {
                // Without a given name, the interface name is used only when a registration under
                // that name exists; otherwise the unnamed registration is resolved.
                if (string.IsNullOrEmpty(registrationName) && container.IsRegistered(interfaceType, interfaceType.Name))
                {
                    registrationName = interfaceType.Name;
                }

                implementation = !string.IsNullOrEmpty(registrationName) ?
                    container.Resolve(interfaceType, registrationName)
                    : container.Resolve(interfaceType);
            }
            else
            {
                // No registration exists, so the implementation is located by naming convention.
                // It is created directly and is not registered or cached, so every call builds a
                // new instance by reflection.
                string provider = GetProvider();
                string interfaceAssemName = interfaceType.Assembly.FullName;
                string interfaceNamespace = interfaceType.Namespace;
                // Every occurrence of "DAL" is replaced, case-sensitively, in the assembly full
                // name and in the namespace. For example, "Shop.DAL, Version=..., Culture=..."
                // becomes "Shop.SqlDAL, Version=..., Culture=...", and namespace "Shop.DAL"
                // becomes "Shop.SqlDAL".
                string assemPath = interfaceAssemName.Replace(providerDALPrefix, provider + providerDALPrefix);
                string typePath = interfaceNamespace.Replace(providerDALPrefix, provider + providerDALPrefix);
                // The namespace is stripped, then the first character of the interface name is
                // dropped. "Shop.DAL.IOrderRepository" yields "OrderRepository", so the target
                // type is "Shop.SqlDAL.OrderRepository". The interface must have a namespace.
                string fullInterfaceName = interfaceType.FullName.Replace(interfaceNamespace + ".", string.Empty).Remove(0, 1);
                // CreateInstance needs the assembly to be loadable by that name and the type to
                // have a public parameterless constructor. It returns a handle that Unwrap turns
                // into the object.
                implementation = Activator.CreateInstance(assemPath, typePath + "." + fullInterfaceName).Unwrap();
            }

            return implementation;
        }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <param name="from">The from.</param>
        /// <param name="to">The to.</param>
        /// <param name="name">The name.</param>
        /// <param name="lifetimeManager">The lifetime manager.</param>
        public void RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager = null)
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            // When name is empty and lifetimeManager is null, the mapping is registered unnamed.
            if (!string.IsNullOrEmpty(name) && lifetimeManager == null)
            {
                container.RegisterType(from, to, name, new InjectionMember[0]);
            }
            else if (string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterType(from, to, lifetimeManager, new InjectionMember[0]);
            }
            else if (!string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterType(from, to, name, lifetimeManager);
            }
            else
            {
                container.RegisterType(from, to, new InjectionMember[0]);
            }
        }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <typeparam name="TFrom">The type of from.</typeparam>
        /// <typeparam name="TTo">The type of to.</typeparam>
        /// <param name="name">The name.</param>
        /// <param name="lifetimeManager">The lifetime manager.</param>
        public void RegisterType<TFrom, TTo>(string name, LifetimeManager lifetimeManager = null) where TTo : TFrom
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            // As in the non-generic overload, a call with neither a name nor a lifetime manager
            // registers the mapping unnamed.
            if (!string.IsNullOrEmpty(name) && lifetimeManager == null)
            {
                container.RegisterType<TFrom, TTo>(name);
            }
            else if (string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterType<TFrom, TTo>(lifetimeManager);
            }
            else if (!string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterType<TFrom, TTo>(name, lifetimeManager);
            }
            else
            {
                container.RegisterType<TFrom, TTo>();
            }
        }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name">The name.</param>
        /// <param name="lifetimeManager">The lifetime manager.</param>
        public void RegisterType<T>(string name = null, LifetimeManager lifetimeManager = null)
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            // Every combination of name and lifetime manager registers the type.
            container.RegisterType<T>(name, lifetimeManager);
        }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <param name="t">The Type.</param>
        /// <param name="name">The name.</param>
        /// <param name="lifetimeManager">The lifetime manager.</param>
        public void RegisterType(Type t, string name = null, LifetimeManager lifetimeManager = null)
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            // Every combination of name and lifetime manager registers the type.
            container.RegisterType(t, name, lifetimeManager);
        }

        /// <summary>
        /// Registers the instance.
        /// </summary>
        /// <param name="t">The Type.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="name">The name.</param>
        /// <param name="lifetime">The lifetime.</param>
        public void RegisterInstance(Type t, object instance, string name = null, LifetimeManager lifetime = null)
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // With an empty name and a non-null lifetime, the instance is registered unnamed with
            // that lifetime.
            if (string.IsNullOrEmpty(name) && lifetime == null)
            {
                container.RegisterInstance(t, instance);
            }
            else if (!string.IsNullOrEmpty(name) && lifetime == null)
            {
                container.RegisterInstance(t, name, instance);
            }
            else if (!string.IsNullOrEmpty(name) && lifetime != null)
            {
                container.RegisterInstance(t, name, instance, lifetime);
            }
            else if (string.IsNullOrEmpty(name) && lifetime != null)
            {
                container.RegisterInstance(t, null, instance, lifetime);
            }
        }

        /// <summary>
        /// Registers the instance.
        /// </summary>
        /// <typeparam name="TInterface">The TInterface.</typeparam>
        /// <param name="instance">The instance.</param>
        /// <param name="name">The name.</param>
        /// <param name="lifetimeManager">The lifetime manager.</param>
        public void RegisterInstance<TInterface>(TInterface instance, string name = null, LifetimeManager lifetimeManager = null)
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            // All four combinations of name and lifetime manager are covered here, so every call
            // registers the instance.
            if (string.IsNullOrEmpty(name) && lifetimeManager == null)
            {
                container.RegisterInstance<TInterface>(instance);
            }
            else if (!string.IsNullOrEmpty(name) && lifetimeManager == null)
            {
                container.RegisterInstance<TInterface>(name, instance);
            }
            else if (string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterInstance<TInterface>(instance, lifetimeManager);
            }
            else if (!string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterInstance<TInterface>(name, instance, lifetimeManager);
            }
        }

        /// <summary>
        /// Gets the DAL implementation.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="registrationName">Name of the registration.</param>
        /// <returns>object</returns>
        public T GetDALImplementation<T>(string registrationName) where T : class
        {
            return (T)this.GetDALImplementation(typeof(T), registrationName);
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="name">The name.</param>
        /// <returns>IUnityContainer</returns>
        private IUnityContainer GetContainer(string tenantId, out string name)
        {
            // ContainerHelper maps the base name and tenant id to a container name. A
            // tenant-specific container is looked up first and cached under that name.
            string containerName = ContainerHelper.GetContainerName(ContainerName, tenantId);
            name = containerName;

            if (this.containers.ContainsKey(containerName) && this.containers[containerName] != null)
            {
                return this.containers[containerName];
            }

            // No container is cached for this name, so configuration is consulted. A tenant
            // container found there is added to the cache below.
            var container = ContainerHelper.GetUnityContainerFromConfig(section, containerName);

            if (container == null)
            {
                // No tenant container is configured, so the default container is used instead, and
                // the out name reports the default name.
                name = ContainerName;
                if (this.containers.ContainsKey(name) && this.containers[name] != null)
                {
                    return this.containers[ContainerName];
                }

                // This path runs only when the default container is missing from the cache. The
                // container loaded here, or the empty one created below, is returned without being
                // cached, so registrations made on it are lost on the next call.
                var defContainer = ContainerHelper.GetUnityContainerFromConfig(section, ContainerName);

                if (defContainer == null)
                {
                    defContainer = new UnityContainer();
                }

                container = defContainer;
            }
            else
            {
                this.containers.Add(containerName, container);
            }

            return container;
        }

        /// <summary>
        /// Gets the provider.
        /// </summary>
        /// <returns> String.</returns>
        private static string GetProvider()
        {
            // The provider is fixed, so the convention always inserts "Sql" before "DAL".
            return "Sql";
        }
    }
}
