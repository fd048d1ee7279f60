namespace NorbeVex.Library.Containers
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Reflection;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Unity.Configuration;
    using Microsoft.Practices.Unity.InterceptionExtension;

    /// <summary>
    /// Dependency injection container for service components
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public class SingletonServiceContainer : IServiceContainer
    {
        //Unity Section
        private static UnityConfigurationSection section = (UnityConfigurationSection)ConfigurationManager.GetSection("unity");

        //dictionary for unity containers
        private static System.Collections.Concurrent.ConcurrentDictionary<string, IUnityContainer> containers = new System.Collections.Concurrent.ConcurrentDictionary<string, IUnityContainer>();

        //generic method for service implementation
        private static MethodInfo genericServiceImplMethod = typeof(SingletonServiceContainer).GetMethod("GetGenericServiceImplementation", BindingFlags.Static | BindingFlags.Public);

        /// <summary>
        /// service assembly name
        /// </summary>
        private const string ServiceName = "Services";

        /// <summary>
        /// Service assembly Name
        /// </summary>
        private const string ServiceInterfaceName = "ServiceContracts";

        /// <summary>
        /// name of the container
        /// </summary>
        private const string ContainerName = "Services";

        /// <summary>
        /// get DI container from config file by container name
        /// </summary>
        /// <param name="containerName">container name</param>
        /// <returns>instanc of IUnityContainer</returns>
        private static IUnityContainer GetUnityContainerFromConfig(string containerName)
        {
            // Returns null when the unity section lacks the named container, which triggers the
            // fallback to the default container.
            if (section.Containers[containerName] != null)
            {
                var container = new UnityContainer();
                section.Containers[containerName].Configure(container);
                return container;
            }

            return null;
        }

        /// <summary>
        /// Creates a UnityContainer for service components
        /// </summary>
        /// <param name="tenantId">tenant identifier</param>
        /// <param name="name">container name</param>
        /// <returns>Unity Container</returns>
        private static IUnityContainer GetContainer(string tenantId, out string name)
        {
            //get container name
            string containerName = ContainerHelper.GetContainerName(ContainerName, tenantId);

            //set out parameter
            name = containerName;

            //Check whether container already exists in the dictionary
            if (containers.ContainsKey(containerName) && containers[containerName] != null)
            {
                // Cached containers are reused, including the default container used as a
                // fallback.
                return containers[containerName];
            }

            //Check whether container exists for the tenant
            var container = GetUnityContainerFromConfig(containerName);


            //if container not exists
            if (container == null)
            {
                //set as default
                name = ContainerName;

                //Check container exists in dictionary
                if (containers.ContainsKey(name) && containers[name] != null)
                {
                    // Reached once the default container has been stored in the dictionary below.
                    return containers[ContainerName];
                }

                //Create default container
                var defaultContainer = GetUnityContainerFromConfig(ContainerName);

                //if default container not exists
                if (defaultContainer == null)
                {
                    // With no default container configured, an empty container is used.
                    defaultContainer = new UnityContainer();
                }

                // The default container is cached, so registrations made into it, including those
                // in GetGenericServiceImplementation, persist across calls.
                lock (containers) { containers[ContainerName] = defaultContainer; }
                container = defaultContainer;
            }
            else
            {
                // Concurrent first calls for the same name may each build one; the last is kept.
                lock (containers) { containers[containerName] = container; }
            }

            return container;
        }

        #region IServiceContainer Members

        /// <summary>
        /// Gets the type of the service implementation.
        /// </summary>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="registrationName">registration name</param>
        /// <returns>Gets the actual implementation type.</returns>
        public object GetServiceImplementation(Type interfaceType, string registrationName = null)
        {
            // Reflection bridges a runtime Type to the generic method. The type argument is
            // otherwise unused, and exceptions from the target come back wrapped in
            // TargetInvocationException.
            MethodInfo method = genericServiceImplMethod.MakeGenericMethod(interfaceType);
            var implementation = method.Invoke(null, new object[] { interfaceType, registrationName });
            return implementation;
        }

        /// <summary>
        /// Gets the generic service implementation.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="registrationName">registration name</param>
        /// <returns>
        /// Actual Service Implementation.
        /// </returns>
        public static object GetGenericServiceImplementation<T>(Type interfaceType, string registrationName = null)
        {
            // Service lookups use the current tenant, as the registrations in this class do.
            Guard.Null("interfaceType", interfaceType);

            object retVal = null;

            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            //Check whether type has already been registered
            if (container.IsRegistered(interfaceType, string.IsNullOrEmpty(registrationName) ? interfaceType.Name : registrationName))
            {
                if (string.IsNullOrEmpty(registrationName))
                {
                    // A missing name defaults to the interface name.
                    registrationName = interfaceType.Name;
                }

                //Resolve the type
                if (!string.IsNullOrEmpty(registrationName))
                {
                    retVal = container.Resolve(interfaceType, registrationName);
                }
                else
                {
                    retVal = container.Resolve(interfaceType);
                }
                return retVal;
            }
            //Actual Generated Assembly Name
            string assemblyName = interfaceType.Assembly.FullName;

            //Actual Generated Assembly NameSpace
            string nameSpace = interfaceType.Namespace;

            //Replaced Assembly FullName of the service implementation
            string replacedAssemblyName = assemblyName.Replace(ServiceInterfaceName, ServiceName);

            //Replaced NameSpace of the service implementation
            string replacedNameSpace = nameSpace.Replace(ServiceInterfaceName, ServiceName);

            //Actual implementation type name
            string actualType = interfaceType.FullName.Replace(nameSpace + ".", string.Empty).Remove(0, 1);

            //Gets the implmentation.
            retVal = Activator.CreateInstance(replacedAssemblyName, replacedNameSpace + "." + actualType).Unwrap();

            // Registration failures are swallowed, so an error here shows up only in the Resolve
            // below.
            try
            {
                // Registers the implementation under the interface name with interface
                // interception and policy injection. Later lookups on a cached container take the
                // registered path above.
                container.RegisterType(
                                            interfaceType,
                                            retVal.GetType(),
                                            interfaceType.Name,
                                            new Microsoft.Practices.Unity.InjectionMember[2] {
                                            new InterceptionBehavior<PolicyInjectionBehavior>(),
                                            new Interceptor<InterfaceInterceptor>()});
            }
            catch (Exception)
            {

            }

            // Returns an interface proxy, so callers must use it through the interface type.
            retVal = container.Resolve(interfaceType, interfaceType.Name);

            //return implementation
            return retVal;
        }

        #endregion

        #region IServiceContainer Members

        /// <summary>
        /// Resolve the service type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="registrationName"></param>
        /// <returns>ServiceContracts</returns>
        public T Resolve<T>(string registrationName = null)
        {
            //Call generic method
            return (T)GetGenericServiceImplementation<T>(typeof(T), registrationName);
        }

        /// <summary>
        /// A generic method for resolving a service type
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="interfaceType"></param>
        /// <param name="implementation"></param>
        public void RegisterType<TFrom, TTo>(TFrom interfaceType, TTo implementation)
            where TTo : Type, TFrom
            where TFrom : Type
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            container.RegisterType(interfaceType, implementation);
        }

        /// <summary>
        /// Register Type for Singleton DI container
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="instance"></param>
        public void RegisterInstance<T>(Type t, object instance)
        {
            string containerName = string.Empty;
            IUnityContainer container = GetContainer(UserIdentity.TenantID, out containerName);
            container.RegisterInstance(t, instance);
        }

        /// <summary>
        /// Resolves the specified instance.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance">The instance.</param>
        /// <returns>
        /// resolved service
        /// </returns>
        public T Resolve<T>(object instance)
        {
            // The instance is used only for its runtime type. The container builds a new,
            // intercepted object rather than returning this one.
            Guard.Null("instance", instance);

            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);

            // Re-registers on every call, replacing any earlier registration under the type name
            // in the tenant container.
            container.RegisterType(
                                    typeof(T),
                                    instance.GetType(),
                                    typeof(T).Name,
                                    new InjectionMember[2] {
                                    new InterceptionBehavior<PolicyInjectionBehavior>(),
                                    new Interceptor<InterfaceInterceptor>()});

            return container.Resolve<T>(typeof(T).Name);
        }

        /// <summary>
        /// Register Type for DI container
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // With neither a name nor a lifetime manager, the mapping is registered unnamed, as in
            // the DAL container.
            if (!string.IsNullOrEmpty(name) && lifetimeManager == null)
            {
                container.RegisterType(from, to, name);
            }
            else if (string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterType(from, to, lifetimeManager);
            }
            else if (!string.IsNullOrEmpty(name) && lifetimeManager != null)
            {
                container.RegisterType(from, to, name, lifetimeManager);
            }
            else
            {
                container.RegisterType(from, to);
            }
        }

        /// <summary>
        /// dynamic registration for DI container
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterType<TFrom, TTo>(string name, LifetimeManager lifetimeManager = null)
            where TTo : TFrom
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // With neither a name nor a lifetime manager, the mapping is registered unnamed.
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
        /// Register type for DI Container
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterType<T>(string name, LifetimeManager lifetimeManager = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // Registers only when a name is given.
            if (!string.IsNullOrEmpty(name))
            {
                container.RegisterType<T>(name, lifetimeManager);
            }
        }

        /// <summary>
        /// RegisterType
        /// </summary>
        /// <param name="t"></param>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterType(Type t, string name, LifetimeManager lifetimeManager = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // Without a name or a lifetime manager nothing is registered.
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
        /// Register instance for type
        /// </summary>
        /// <param name="t"></param>
        /// <param name="instance"></param>
        /// <param name="name"></param>
        /// <param name="lifetime"></param>
        public void RegisterInstance(Type t, object instance, string name = null, LifetimeManager lifetime = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // A lifetime manager without a name registers the instance unnamed with that lifetime.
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
        /// Registers instance type for DI container
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="name"></param>
        /// <param name="instance"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterInstance<TInterface>(string name, TInterface instance, LifetimeManager lifetimeManager = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // All four combinations of name and lifetime manager are covered.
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
        /// Resolve type
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <param name="registrationName"></param>
        /// <returns></returns>
        public object Resolve(Type interfaceType, string registrationName = null)
        {
            // Goes through the reflection bridge, so it behaves like Resolve<T>.
            return GetServiceImplementation(interfaceType,registrationName);
        }

        #endregion
    }
}
