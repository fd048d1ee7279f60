using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.Configuration;
using NorbeVex.Library.Configuration;
using System.Collections.Generic;
using System;
namespace NorbeVex.Library.Containers
{
    using System.Configuration;

    /// <summary>
    /// Dependency injection container for Dal Components (Singletone Class)
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public class SingletonDALContainer : IDALContainer
    {
        //Unity Section
        private static UnityConfigurationSection section = (UnityConfigurationSection)ConfigurationManager.GetSection("unity");

        //dictionery for DI containers
        private static System.Collections.Concurrent.ConcurrentDictionary<string, IUnityContainer> containers = new System.Collections.Concurrent.ConcurrentDictionary<string, IUnityContainer>();

        /// <summary>
        /// dal Assembly Name
        /// </summary>
        private const string dalAssemblyName = "DataAccessLayer";

        /// <summary>
        /// Provider Dal Prefix
        /// </summary>
        private const string providerDALPrefix = "DAL";

        /// <summary>
        /// Name of the Container
        /// </summary>
        private const string ContainerName = "DataAccess";

        /// <summary>
        /// get DI container from config file by container name
        /// </summary>
        /// <param name="containerName">container name</param>
        /// <returns>instanc of IUnityContainer</returns>
        private static IUnityContainer GetUnityContainerFromConfig(string containerName)
        {
            // Returns null when the unity section has no container of this name, so the caller can
            // fall back to the default container. A missing unity section makes this line throw,
            // because the section field is null.
            if (section.Containers[containerName] != null)
            {
                // Each call builds a fresh container from config. Caching in the dictionary is
                // what keeps one instance per name.
                var container = new UnityContainer();
                section.Containers[containerName].Configure(container);
                return container;
            }

            return null;
        }

        /// <summary>
        /// Creates a UnityContainer for dal components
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
                // A tenant container is built from config at most once and is then reused for
                // every later call with the same name.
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
                    // With no default container in config, an empty container is used. Resolving
                    // from it succeeds only for types registered at run time.
                    defaultContainer = new UnityContainer();
                }

                // The default container is cached, so registrations made through it persist.
                lock (containers) { containers[ContainerName] = defaultContainer; }
                container = defaultContainer;
            }
            else
            {
                // Only containers found in config are cached. Concurrent first calls for the same
                // name may each build one; the last is kept.
                lock (containers) { containers[containerName] = container; }
            }

            return container;
        }

        #region IDALContainer Members

        /// <summary>
        /// A generic method for resolving a DalComponent type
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
            // Registration goes to the current tenant's container, the one lookups use.
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            container.RegisterType(interfaceType, implementation);
        }

        /// <summary>
        /// Register Type for Singleton DI Container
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
        /// Register type for DI Container
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterType(Type from, Type to, string name = null, LifetimeManager lifetimeManager = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // Every combination of name and lifetime manager maps to the matching Unity overload.
            // An empty name counts as no name.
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
            else if (string.IsNullOrEmpty(name) && lifetimeManager == null)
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
            // An empty name is treated like null, so the type is registered unnamed.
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
            else if (string.IsNullOrEmpty(name) && lifetimeManager == null)
            {
                container.RegisterType<TFrom, TTo>();
            }
        }

        /// <summary>
        /// Register Type for DI Container
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterType<T>(string name, LifetimeManager lifetimeManager = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // Every combination of name and lifetime manager registers the type.
            container.RegisterType<T>(name, lifetimeManager);
        }

        /// <summary>
        /// Register type for DI container
        /// </summary>
        /// <param name="t"></param>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterType(Type t, string name = null, LifetimeManager lifetimeManager = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // Every combination of name and lifetime manager registers the type.
            container.RegisterType(t, name, lifetimeManager);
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
        /// Register instance type for DI Container
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="instance"></param>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public void RegisterInstance<TInterface>(TInterface instance, string name = null, LifetimeManager lifetimeManager = null)
        {
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);
            // All four combinations of name and lifetime manager are covered, so this overload
            // always registers.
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
        /// Gets the Dal implemenation type based on the interface.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="registrationName">registration name</param>
        /// <returns>Dal Implementation</returns>
        public T GetDALImplementation<T>(string registrationName = null) where T : class
        {
            // Both generic entry points end in the Type-based GetDALImplementation, which holds
            // the lookup logic.
            return Resolve<T>(registrationName);
        }

        /// <summary>
        /// Resolve the Dal component
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="registrationName"></param>
        /// <returns>DalComponent</returns>
        public T Resolve<T>(string registrationName = null) where T : class
        {
            //Call generic method
            return (T)this.GetDALImplementation(typeof(T), registrationName);
        }

        /// <summary>
        /// Resolves the Dal component based on the type
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <param name="registrationName"></param>
        /// <returns>Dal Component</returns>
        public object Resolve(Type interfaceType, string registrationName = null)
        {
            return GetDALImplementation(interfaceType, registrationName);
        }

        /// <summary>
        /// Gets the Dal implemenation type based on the interface.
        /// </summary>
        /// <param name="interfaceType">type of the component</param>
        /// <param name="registrationName">registration name</param>
        /// <returns>Dal Implementation</returns>
        public object GetDALImplementation(Type interfaceType, string registrationName = null)
        {
            // Lookups use the current user's tenant, as the registrations above do.
            Guard.Null("interfaceType", interfaceType);

            object retVal = null;
            string containerName = string.Empty;
            var container = GetContainer(UserIdentity.TenantID, out containerName);


            //Check whether type has already been registered, under the interface name or under
            //the name asked for (no name: the unnamed registration)
            if (container.IsRegistered(interfaceType, interfaceType.Name) || container.IsRegistered(interfaceType, registrationName))
            {
                if (string.IsNullOrEmpty(registrationName) && container.IsRegistered(interfaceType, interfaceType.Name))
                {
                    // When no name is given, the interface name is used if a registration under
                    // that name exists; otherwise the unnamed registration is resolved.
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
            }
            else
            {
                //Get current provider name.
                string provider = GetProvider();

                //Actual Generated Assembly Name
                string assemblyName = interfaceType.Assembly.FullName;

                //Actual Generated Assembly NameSpace
                string nameSpace = interfaceType.Namespace;

                //Replaced Assembly FullName based on current provider
                string replacedAssemblyName = assemblyName.Replace(providerDALPrefix, provider + providerDALPrefix);

                //Replaced Assembly FullName based on current provider
                string replacedDALNameSpace = nameSpace.Replace(providerDALPrefix, provider + providerDALPrefix);

                //Actual Type which get created by DalGenerator 
                string actualType = interfaceType.FullName.Replace(nameSpace + ".", string.Empty).Remove(0, 1);

                //Create instance of retunType
                retVal = Activator.CreateInstance(replacedAssemblyName, replacedDALNameSpace + "." + actualType).Unwrap();
            }

            //return retVal dalImpl
            return retVal;
        }

        /// <summary>
        /// Gets the provider.
        /// </summary>
        /// <returns>provider name</returns>
        private static string GetProvider()
        {
            // The provider is fixed, so every derived DAL assembly gets the "Sql" prefix.
            return "Sql";
        }

        #endregion
    }
}
