using NorbeVex.Model.DataManagement;
using NorbeVex.Model.ViewManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorbeVex.Configuration
{

    /// <summary>
    /// Process-wide holder of module, entity and data view configuration, built at most once per
    /// IsConfigured cycle under a single lock.
    /// </summary>
    public static class CelloConfigurator
    {
        private const string PolicyName = "GlobalExceptionLogger";
        /// <summary>
        /// Gets a value indicating whether the configuration has been applied.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is configured; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsConfigured { get; private set; }

        /// <summary>
        /// Filled by ConfigureModules; the feature linking steps read its Features to find where
        /// entities and views belong.
        /// </summary>
        public static ModuleConfig ModuleConfiguration
        {  get; private set; }

        public static EntityConfig EntityConfiguration
        { get; private set; }

        public static DataViewConfigExpression DataViewConfiguration
        { get; private set; }

        /// <summary>
        /// Gets the module config class.
        /// </summary>
        /// <value>
        /// The module config class.
        /// </value>
        private static List<IModuleConfigurator> ModuleConfigClass { get; set; }

        /// <summary>
        /// Gets the entity config class.
        /// </summary>
        /// <value>
        /// The entity config class.
        /// </value>
        private static List<IEntityConfigurator> EntityConfigClass { get; set; }

        /// <summary>
        /// Gets the data view configurator.
        /// </summary>
        /// <value>
        /// The data view configurator.
        /// </value>
        private static List<IDataViewConfigurator> DataViewConfigClass { get; set; }
        
        /// <summary>
        /// Guards both Configure and Reset, so a configuration pass and a reset never interleave.
        /// </summary>
        private static object lockObject;

        static CelloConfigurator()
        {
            // Must be created before Reset runs, because Reset locks on it and locking on null
            // throws.
            lockObject = new object();
            Reset();
        }

        /// <summary>
        /// Registers the module. Allows accept the multiple module configuration classes.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void RegisterModule<T>() where T:  IModuleConfigurator, new() 
        {
            // Not taken under the lock, so registration is expected to finish before Configure
            // runs. Anything registered after a completed Configure is held but never applied,
            // since IsConfigured stays true.
            ModuleConfigClass.Add(new T());
        }

        /// <summary>
        /// Registers the entity. Allows accept the multiple entity configuration classes.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void RegisterEntity<T>() where T : IEntityConfigurator, new()
        {
            EntityConfigClass.Add(new T());
        }

        /// <summary>
        /// Registers the data view.
        /// </summary>
        public static void RegisterDataView<T>() where T : IDataViewConfigurator, new()
        {
            DataViewConfigClass.Add(new T());
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        public static void Configure()
        {
            Configure(false);
        }

        /// <summary>
        /// Configures this instance, optionally scanning the loaded assemblies for configuration types.
        /// </summary>
        /// <param name="scan">if set to <c>true</c> [scan].</param>
        public static void Configure(bool scan)
        {
            lock(lockObject)
                                {
                                    // Only the first call does any work; later calls, scanning or
                                    // not, return without change.
                                    if (!IsConfigured)
                                    {
                                                // Scanned types are added to any hand-registered
                                                // configurators, so a type both registered and found
                                                // by scanning is configured twice.
                                                if (scan)
                                                        ScanForConfigurationTypes();

                                        // Modules go first: ConfigureEntities and
                                        // ConfigureDataViews link into
                                        // ModuleConfiguration.Features, which must already hold
                                        // every feature.
                                        ConfigureModules();
                                                ConfigureEntities();
                                                ConfigureDataViews();

                                                // Set before the configurator lists are cleared, so
                                                // no later call tries to rerun with empty lists.
                                                IsConfigured = true;

                                                // The configurator instances are not needed once
                                                // applied; the built configuration objects keep the
                                                // results.
                                                UnLoadResources();
                                    }
                                }
        }

        /// <summary>
        /// Unloads the resources.
        /// </summary>
        private static void UnLoadResources()
        {
            ModuleConfigClass.Clear();
            EntityConfigClass.Clear();
            DataViewConfigClass.Clear();
        }

        /// <summary>
        /// Scans for configuration types.
        /// </summary>
        private static void ScanForConfigurationTypes()
        {
            //iterate for assemblies should be configured by scanning.
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    //iterate for all types with a module, entity or data view configurator interface
                    var configTypes =
                        from t in asm.GetTypes()
                    let moduleConfigInterface = t.GetInterface(typeof(IModuleConfigurator).Name)
                        let entityConfigInterface = t.GetInterface(typeof(IEntityConfigurator).Name)
                        let dataViewConfigInterface = t.GetInterface(typeof(IDataViewConfigurator).Name)
                        where (entityConfigInterface != null || dataViewConfigInterface != null || moduleConfigInterface !=null) 
                        select new 
               {
                   // GetInterface looks interfaces up by simple name, so any interface with the
                   // same name in another namespace also counts.
                   Type = t,
                   IsModuleConfigType = moduleConfigInterface != null,
                   IsEntityConfigType = entityConfigInterface != null,
                   IsDataViewConfigType = dataViewConfigInterface != null
               };

                    foreach (var type in configTypes)
                    {
                        // A type that implements several configurator interfaces is added only
                        // once, in the order entity, then module, then data view. For example, a
                        // type that is both entity and module configurator is applied only as an
                        // entity configurator.
                        if (type.IsEntityConfigType)
                        {
                            // Needs a public parameterless constructor; CreateInstance throws for
                            // abstract types or types without one, and the exception stops the
                            // whole Configure call.
                            EntityConfigClass.Add((IEntityConfigurator)Activator.CreateInstance(type.Type));
                        }
                        else if (type.IsModuleConfigType)
                        {
                            ModuleConfigClass.Add((IModuleConfigurator)Activator.CreateInstance(type.Type));
                        }
                        else if (type.IsDataViewConfigType)
                        {
                            DataViewConfigClass.Add((IDataViewConfigurator)Activator.CreateInstance(type.Type));
                        }
                    }
        }
            }

        /// <summary>
        /// Configures the entities.
        /// </summary>
        private static void ConfigureEntities()
        {
            foreach (var item in EntityConfigClass)
            {
                item.Configure(EntityConfiguration);
            }
            // Runs after every entity configurator, so each entity's full EntityFeatures set is
            // known before linking.
            AddEntitiesToFeatures();
            }
        
        /// <summary>
        /// Configures the modules.
        /// </summary>
        private static void ConfigureModules()
        {
            foreach (var item in ModuleConfigClass)
            {
                item.Configure(ModuleConfiguration);
            }
        }
        /// <summary>
        /// Configures the data views.
        /// </summary>
        private static void ConfigureDataViews()
        {
            foreach (var item in DataViewConfigClass)
            {
                item.Configure(DataViewConfiguration);
            }
            AddDataViewsToFeatures();
        }

        /// <summary>
        /// Adds the data views to features.
        /// </summary>
        internal static void AddDataViewsToFeatures()
        {
            foreach (var entityMetaData in DataViewConfiguration.Views)
                {
                var viewName = entityMetaData.Key;
                var features = entityMetaData.Value.Features;
                // Views with a null or empty feature list are not attached to any feature.
                if (features != null && features.Count > 0)
                    {
                    var featureKeys =
                        (from m in ModuleConfiguration.Features
                            where (m.Value.Features.Any(f => features.Contains(f.Key)))
                            from f in m.Value.Features
                            where (features.Contains(f.Key))
                         select f.Value);

                    // The same feature key can appear under several modules, and each matching
                    // entry gets the view name.
                    foreach (var featureKey in featureKeys)
                        {
                        // Item3 holds the view names for the feature; the Contains check keeps
                        // each name once even when a feature matches more than once.
                        if (!featureKey.Item3.Contains(viewName))
                            featureKey.Item3.Add(viewName);
                        }
                            }
                    }
                }
        /// <summary>
        /// Adds the entities to features.
        /// </summary>
        internal static void AddEntitiesToFeatures()
        {
            foreach (var entityMetaData in EntityConfiguration.Entities)
                {
                var entityName = entityMetaData.Key;
                var features = entityMetaData.Value.EntityFeatures;
                if (features != null && features.Count > 0)
                    {
                    var featureKeys =
                        (from m in ModuleConfiguration.Features
                            where (m.Value.Features.Any(f => features.Contains(f.Key)))
                            from f in m.Value.Features
                            where (features.Contains(f.Key))
                            select f.Value);

                    foreach (var featureKey in featureKeys)
                        {
                        // Item2 holds the entity names for the feature; the Contains check
                        // prevents duplicates when several modules share the feature key.
                        if (!featureKey.Item2.Contains(entityName))
                            featureKey.Item2.Add(entityName);
                        }
                    }
                }

                }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public static void Reset()
        {
            // Replaces the built configuration and the pending configurator lists with empty ones;
            // IsConfigured is cleared so the next Configure call applies new registrations.
            lock(lockObject)
                {
            IsConfigured = false;
            ModuleConfiguration = new ModuleConfig();
            EntityConfiguration = new EntityConfig();
            DataViewConfiguration = new DataViewConfigExpression();

            ModuleConfigClass = new List<IModuleConfigurator>();
            EntityConfigClass = new List<IEntityConfigurator>();
            DataViewConfigClass = new List<IDataViewConfigurator>();
                }
        }
    }
}
