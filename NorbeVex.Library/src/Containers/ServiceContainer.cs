namespace NorbeVex.Library.Containers
{
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Unity.Configuration;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Reflection;

    /// <summary>
    /// Provides the Service class implementation.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        /// <summary>
        /// The service name.
        /// </summary>
        private const string ServiceName = "Services";

        /// <summary>
        /// The service interface name.
        /// </summary>
        private const string ServiceInterfaceName = "ServiceContracts";

        /// <summary>
        /// The container name.
        /// </summary>
        private const string ContainerName = "Services";

        /// <summary>
        /// The section.
        /// </summary>
        private static UnityConfigurationSection section = null;

        /// <summary>
        /// The containers.
        /// </summary>
        Dictionary<string, IUnityContainer> containers = new Dictionary<string, IUnityContainer>();

        /// <summary>
        /// The service interface method info.
        /// </summary>
        private static MethodInfo genericServiceImplMethod = typeof(ServiceContainer).GetMethod("GetGenericServiceImplementation", BindingFlags.Public | BindingFlags.Instance);

        /// <summary>
        /// The object locker
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceContainer"/> class.
        /// </summary>
        public ServiceContainer()
        {
            // This overwrites the static section each time. A "unity" section containing a
            // "Services" container must exist, or construction fails before anything is cached.
            section = ConfigurationManager.GetSection("unity") as UnityConfigurationSection;
            var unityContainer = new UnityContainer();
            section.Containers[ContainerName].Configure(unityContainer);
            // The default "Services" container is cached here, so a tenant without its own
            // configuration falls back to this instance.
            this.containers.Add(ContainerName, unityContainer);
        }

        /// <summary>
        /// Gets the Container.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns> IUnityContainer </returns>
        public IUnityContainer GetContainer(string tenantId = null)
        {
            var name = string.Empty;

            return GetContainer(tenantId, out name);
        }

        /// <summary>
        /// Gets the implementation for the given interface type.
        /// </summary>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <returns>
        /// ServiceImplementation
        /// </returns>
        public object GetServiceImplementation(Type interfaceType)
        {
            // genericServiceImplMethod is found by name and public instance binding. Renaming or
            // overloading GetGenericServiceImplementation leaves it null or ambiguous. The
            // argument array must supply both parameters, because optional values are not filled
            // in by Invoke. Exceptions arrive wrapped in TargetInvocationException.
            return genericServiceImplMethod.MakeGenericMethod(interfaceType).Invoke(this, new object[] { interfaceType, null });
        }

        /// <summary>
        /// Gets the implementation for the given interface type.
        /// </summary>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="registrationName">Name of the registration.</param>
        /// <returns>
        /// ServiceImplementation
        /// </returns>
        public object GetServiceImplementation(Type interfaceType, string registrationName)
        {
            return genericServiceImplMethod.MakeGenericMethod(interfaceType).Invoke(this, new object[] { interfaceType, registrationName });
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
            // Like the other registration methods, this one targets the current tenant's
            // container through UserIdentity.TenantID.
            GetContainer(Library.UserIdentity.TenantID, out name).RegisterType(interfaceType, implementation, new InjectionMember[0]);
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
            GetContainer(Library.UserIdentity.TenantID, out name).RegisterInstance(t, instance);
        }

        /// <summary>
        /// Gets the service implementation.
        /// </summary>
        /// <typeparam name="T">The type T.</typeparam>
        /// <returns>
        /// ServiceImplementation
        /// </returns>
        public T Resolve<T>()
        {
            return (T)this.GetGenericServiceImplementation<T>(typeof(T));
        }

        /// <summary>
        /// Gets the service implementation.
        /// </summary>
        /// <typeparam name="T">The Type.</typeparam>
        /// <param name="registrationName">Name of the registration.</param>
        /// <returns>
        /// ServiceImplementation
        /// </returns>
        public T Resolve<T>(string registrationName)
        {
            return (T)this.GetGenericServiceImplementation<T>(typeof(T), registrationName);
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
            return GetServiceImplementation(interfaceType, registrationName);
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
            // Registration goes to the current tenant's container, the one resolution uses.
            // When neither a name nor a lifetime manager is given, the mapping is registered unnamed.
            var container = GetContainer(UserIdentity.TenantID, out containerName);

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
        public void RegisterType<T>(string name, LifetimeManager lifetimeManager = null)
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            // Registration happens only when a name is supplied.
            if (!string.IsNullOrEmpty(name))
            {
                container.RegisterType<T>(name, lifetimeManager);
            }
        }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <param name="t">The Type.</param>
        /// <param name="name">The name.</param>
        /// <param name="lifetimeManager">The lifetime manager.</param>
        public void RegisterType(Type t, string name, LifetimeManager lifetimeManager = null)
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            // A call without a name or a lifetime manager registers nothing.
            if (string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterType(t, lifetimeManager);
            }
            else if (!string.IsNullOrEmpty(name))
            {
                container.RegisterType(t, name, lifetimeManager);
            }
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
        /// <param name="name">The name.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="lifetimeManager">The lifetime manager.</param>
        public void RegisterInstance<TInterface>(string name, TInterface instance, LifetimeManager lifetimeManager = null)
        {
            var containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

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
        /// Gets the service implementation.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="registrationName">Name of the registration.</param>
        /// <returns>
        /// object
        /// </returns>
        public object GetGenericServiceImplementation<T>(Type interfaceType, string registrationName = null)
        {
            Guard.Null("interfaceType", interfaceType);

            object implementation;

            string name = string.Empty;

            var container = this.GetContainer(UserIdentity.TenantID, out name);

            // The registration asked for by registrationName counts, else the one named after the
            // interface's simple name.
            if (container.IsRegistered(interfaceType, string.IsNullOrEmpty(registrationName) ? interfaceType.Name : registrationName))
            {
                // After this default, registrationName is always non-empty, so resolution is
                // always by name.
                if (string.IsNullOrEmpty(registrationName))
                {
                    registrationName = interfaceType.Name;
                }

                implementation = !string.IsNullOrEmpty(registrationName) ?
                    container.Resolve(interfaceType, registrationName)
                    : container.Resolve(interfaceType);
            }
            else
            {
                string interfaceAssemName = interfaceType.Assembly.FullName;
                string interfaceNamespace = interfaceType.Namespace;
                // "ServiceContracts" is replaced by "Services" in the assembly full name and the
                // namespace. For example, "Shop.ServiceContracts.IOrderService" maps to type
                // "Shop.Services.OrderService" in assembly "Shop.Services, ...", after the first
                // character of the interface name is removed.
                string assemPath = interfaceAssemName.Replace(ServiceInterfaceName, ServiceName);
                string typePath = interfaceNamespace.Replace(ServiceInterfaceName, ServiceName);
                string fullInterfaceName = interfaceType.FullName.Replace(interfaceNamespace + ".", string.Empty).Remove(0, 1);
                // This instance is used only to learn the concrete type. The object returned comes
                // from the container below, which builds a separate instance.
                implementation = Activator.CreateInstance(assemPath, typePath + "." + fullInterfaceName).Unwrap();

                // The lock is static, so registration and resolution are serialized across all
                // ServiceContainer instances. The IsRegistered check above is outside the lock, so
                // concurrent first calls can each register. The later registration replaces the
                // earlier one under the same name.
                lock (locker)
                {
                    // The registration is named after the interface, so the check above finds it
                    // on later calls and the convention runs once per cached container. A fallback
                    // container that is not cached loses it.
                    container.RegisterType(interfaceType, implementation.GetType(), interfaceType.Name,
                       new InterceptionBehavior<PolicyInjectionBehavior>(), new Interceptor<InterfaceInterceptor>());
                    // With InterfaceInterceptor and the policy injection behavior, the returned
                    // object is a proxy that implements only interfaceType. Casting it to the
                    // concrete type fails.
                    return container.Resolve(interfaceType, interfaceType.Name);
                }
            }
            return implementation;
        }

        /// <summary>
        /// Resolves the given service name for runtime instance.
        /// </summary>
        /// <typeparam name="T">The Type.</typeparam>
        /// <param name="instance">The instance.</param>
        /// <returns>Resolved instance.</returns>
        public T Resolve<T>(object instance)
        {
            // Only the runtime type of the instance is used. The instance itself is never
            // returned, because the container constructs a fresh intercepted object of that type.
            Guard.Null("instance", instance);
            var name = string.Empty;
            var container = this.GetContainer(Library.UserIdentity.TenantID, out name);

            // This registers on every call and replaces any earlier registration of T under its
            // simple name, including one made by GetGenericServiceImplementation.
            container.RegisterType(typeof(T), instance.GetType(), typeof(T).Name, new InterceptionBehavior<PolicyInjectionBehavior>(), new Interceptor<InterfaceInterceptor>());
            return container.Resolve<T>(typeof(T).Name);
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="name">The name.</param>
        /// <returns>IUnityContainer</returns>
        private IUnityContainer GetContainer(string tenantId, out string name)
        {
            // The tenant container name comes from ContainerHelper. A cached container for that
            // name is returned directly.
            string containerName = ContainerHelper.GetContainerName(ContainerName, tenantId);
            name = containerName;

            if (this.containers.ContainsKey(containerName) && this.containers[containerName] != null)
            {
                return this.containers[containerName];
            }

            var container = ContainerHelper.GetUnityContainerFromConfig(section, containerName);

            if (container == null)
            {
                // No tenant container is configured, so the default "Services" container is used,
                // and the out name reports the default.
                name = ContainerName;
                if (this.containers.ContainsKey(name) && this.containers[name] != null)
                {
                    return this.containers[ContainerName];
                }

                // This runs only when the default container is not cached. The result is returned
                // uncached, so registrations on it, including those made by the convention path,
                // do not persist between calls.
                var defContainer = ContainerHelper.GetUnityContainerFromConfig(section, ContainerName);

                if (defContainer == null)
                {
                    defContainer = new UnityContainer();
                }

                container = defContainer;
            }
            else
            {
                // Only tenant containers found in configuration are added to the cache. The
                // default is cached by the constructor.
                this.containers.Add(containerName, container);
            }

            return container;
        }
    }
}
