/*
 * Resolves named global variables from the "GlobalVariableProviders" configuration section, which
 * is read once when the class is first used. Each configured entry names a provider type and
 * assembly, and ResolveGlobalValueProvider turns that pair into a new provider instance on every
 * lookup, caching only the constructor expression tree per type under a lock. Single lookups find
 * the first entry whose VariableName matches and ask its provider for a value, while the GetAll
 * methods walk every entry. The entity-based and dynamic lookups reach their providers through the
 * same resolver and then test for the narrower interface, treating a mismatch as null or as an
 * exception depending on the method.
 */
namespace NorbeVex.Services.GlobalVariableManagement
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Diagnostics;
    using NorbeVex.EL.Common.Configuration;
    using NorbeVex.Library.Configuration;
    using NorbeVex.Model.GlobalVariableManagement;
    using NorbeVex.Model.GlobalVariables;
    using NorbeVex.ServiceContracts.GlobalVariableManagement;
    using System.Globalization;

    /// <summary>
    /// GlobalVariableConfiguration Business Logic class
    /// </summary>
    internal class GlobalVariableManager
    {
        /// <summary>
        /// Null until the static constructor runs, and still null if the configuration section is
        /// absent; every method then returns null or an empty dictionary.
        /// </summary>
        private static GlobalVariableConfiguration globalVariableConfiguration = null;
        /// <summary>
        /// Keys are the "Type,Assembly" strings built in ResolveGlobalValueProvider. Values are
        /// uncompiled lambda expressions, so a cache hit still pays for Compile on each call.
        /// Entries are never removed.
        /// </summary>
        private static Dictionary<string, LambdaExpression> compiledExpressions = null;
        /// <summary>
        /// Guards every read and write of compiledExpressions, since a Dictionary can be corrupted
        /// by a concurrent Add and lookup.
        /// </summary>
        private static readonly object compiledExpressionsLock = new object();

        /// <summary>
        /// Initializes static members of the <see cref="GlobalVariableManager"/> class.
        /// </summary>        
        static GlobalVariableManager()
        {
            // Static field initializers run before this body, so the check passes on the single
            // run of the static constructor. A section of another type makes the cast throw, which
            // callers see as a TypeInitializationException on first use of the class.
            if (globalVariableConfiguration == null)
            {
                globalVariableConfiguration = (GlobalVariableConfiguration)ConfigurationManager.GetSection("GlobalVariableProviders");
                compiledExpressions = new Dictionary<string, LambdaExpression>();
            }
        }

        /// <summary>
        /// Gets the global variables.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        internal static GlobalVariables GetGlobalVariableByName(string name)
        {
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return null;
            }

            // Matching is ordinal and case-insensitive on VariableName, and the first matching
            // entry wins when several share a name; a request for "tenantid" finds an entry named
            // "TenantId".
            GlobalVariable globalVariableConfig = globalVariableConfiguration.GlobalVariables.Where(gv => gv.VariableName.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            if (globalVariableConfig == null)
            {
                return null;
            }

            // Throws GlobalVariablesException when the entry lacks Assembly or Type or the type
            // cannot be loaded, so a misconfigured entry fails here rather than returning null.
            IGlobalVariableProvider globalVariableProvider = ResolveGlobalValueProvider(globalVariableConfig.Assembly, globalVariableConfig.Type);

            if (globalVariableProvider == null)
            {
                throw new GlobalVariablesException("GlobalVariableProvider provider should derive from IGlobalVariableProvider");
            }

            // The cast requires the provider to return a string or null; any other type throws
            // InvalidCastException.
            string variableValue = (string)globalVariableProvider.GetGlobalVariableValue();

            // Unlike GetGlobalVariableValueByVariableName, an empty value is an error here; the
            // message quotes the entry's Name, not the VariableName used for the lookup.
            if (string.IsNullOrEmpty(variableValue))
            {
                throw new GlobalVariablesException("The Global Variable " + globalVariableConfig.Name + " cannot have Null Value");
            }

            // Name echoes the caller's spelling while VariableName keeps the configured one, so
            // looking up "tenantid" against "TenantId" returns Name "tenantid" and VariableName
            // "TenantId".
            return new GlobalVariables
            {
                Name = name,
                VariableValue = variableValue,
                DataType = globalVariableConfig.DataType,
                VariableName = globalVariableConfig.VariableName
            };
        }

        /// <summary>
        /// Gets the global variables.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        internal static GlobalVariables GetEntityBasedGlobalVariableByName(string name, string entityId, string permission)
        {
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return null;
            }

            GlobalVariable globalVariableConfig = globalVariableConfiguration.GlobalVariables.Where(gv => gv.VariableName.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            if (globalVariableConfig == null)
            {
                return null;
            }

            // The resolver first creates the instance and casts it to IGlobalVariableProvider,
            // then tests it with as; a type that is not an IEntityBasedGlobalVariableProvider
            // comes back null and is reported below.
            IEntityBasedGlobalVariableProvider globalVariableProvider = ResolveEntityBasedGlobalValueProvider(globalVariableConfig.Assembly, globalVariableConfig.Type);

            if (globalVariableProvider == null)
            {
                throw new GlobalVariablesException("GlobalVariableProvider provider should derive from IEntityBasedGlobalVariableProvider");
            }

            // entityId and permission are passed through untouched; the provider decides what they
            // mean, and its result must be a string or null for the cast to succeed.
            string variableValue = (string)globalVariableProvider.GetGlobalVariableValue(entityId, permission);

            if (string.IsNullOrEmpty(variableValue))
            {
                throw new GlobalVariablesException("The Global Variable " + globalVariableConfig.Name + " cannot have Null Value");
            }

            return new GlobalVariables
            {
                Name = name,
                VariableValue = variableValue,
                DataType = globalVariableConfig.DataType,
                VariableName = globalVariableConfig.VariableName
            };
        }

        /// <summary>
        /// Gets the global variable value by variable name.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <returns></returns>
        internal static string GetGlobalVariableValueByVariableName(string variableName)
        {
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return null;
            }

            // This lookup uses ==, so it is ordinal and case-sensitive, unlike
            // GetGlobalVariableByName: "tenantid" does not find "TenantId".
            GlobalVariable globalVariableConfig = globalVariableConfiguration.GlobalVariables.Where(gv => gv.VariableName == variableName).FirstOrDefault();

            if (globalVariableConfig == null)
            {
                return null;
            }

            IGlobalVariableProvider globalVariableProvider = ResolveGlobalValueProvider(globalVariableConfig.Assembly, globalVariableConfig.Type);

            if (globalVariableProvider == null)
            {
                return null;
            }

            // No empty-value check here: the provider's result is returned as is, so a null value
            // looks the same as a missing entry.
            return (string)globalVariableProvider.GetGlobalVariableValue();
        }

        /// <summary>
        /// Gets the entity Based global variable value by variable name.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <returns></returns>
        internal static string GetEntityBasedGlobalVariableValueByName(string variableName, string entityId, string permission)
        {
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return null;
            }

            GlobalVariable globalVariableConfig = globalVariableConfiguration.GlobalVariables.Where(gv => gv.VariableName == variableName).FirstOrDefault();

            if (globalVariableConfig == null)
            {
                return null;
            }

            IEntityBasedGlobalVariableProvider globalVariableProvider = ResolveEntityBasedGlobalValueProvider(globalVariableConfig.Assembly, globalVariableConfig.Type);

            // A provider without the entity-based interface yields null here rather than the
            // exception thrown by GetEntityBasedGlobalVariableByName.
            if (globalVariableProvider == null)
            {
                return null;
            }

            return (string)globalVariableProvider.GetGlobalVariableValue(entityId, permission);
        }

        /// <summary>
        /// Gets all global variables collection
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, GlobalVariables> GetAllGlobalVariables()
        {
            // Keys are fresh GUID strings, so they change on every call and cannot be used to look
            // a variable up by name.
            Dictionary<string, GlobalVariables> globalVariables = new Dictionary<string, GlobalVariables>();

            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return globalVariables;
            }

            foreach (GlobalVariable globalVariable in globalVariableConfiguration.GlobalVariables)
            {
                // Duplicates are found by comparing each stored entry's VariableName with the
                // current entry's Name, ignoring case. Example: after an entry with Name "A" and
                // VariableName "Region" is added, a later entry with Name "region" is skipped
                // whatever its own VariableName.
                var variables = globalVariables.Values.Select(p => p.VariableName.Equals(globalVariable.Name, StringComparison.InvariantCultureIgnoreCase));
                // The test reduces to "no stored entry matched"; Count() and Contains each re-run
                // the Select over the stored values.
                if ((!(variables.Count() > 0 && variables.Contains(true))))
                {
                    // No provider is created, so VariableValue is always null and a bad Assembly
                    // or Type does not throw in this method.
                    globalVariables.Add(
                     Guid.NewGuid().ToString(),
                     new GlobalVariables
                     {
                         Name = globalVariable.Name,
                         VariableName = globalVariable.VariableName,
                         VariableValue = null,
                         DataType = globalVariable.DataType,
                         VariableScope = globalVariable.VariableScope
                     }
                     );
                }
            }

            return globalVariables;
        }

        /// <summary>
        /// Gets all global variable along with its values
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, GlobalVariables> GetAllGlobalVariableValues()
        {
            Dictionary<string, GlobalVariables> globalVariables = new Dictionary<string, GlobalVariables>();

            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return globalVariables;
            }

            foreach (GlobalVariable globalVariable in globalVariableConfiguration.GlobalVariables)
            {
                // Keyed by Name, keeping the first entry per Name; because entries with empty
                // values are never added, a later entry with the same Name can still fill that
                // key.
                if (!globalVariables.ContainsKey(globalVariable.Name))
                {
                    // Each call creates a new instance of every provider it reaches, and any
                    // resolution exception aborts the whole listing.
                    IGlobalVariableProvider globalVariableProvider = ResolveGlobalValueProvider(globalVariable.Assembly, globalVariable.Type);

                    if (globalVariableProvider != null)
                    {
                        string variableValue = (string)globalVariableProvider.GetGlobalVariableValue();

                        // Null or empty values are dropped silently, unlike
                        // GetGlobalVariableByName, which throws for them.
                        if (!string.IsNullOrEmpty(variableValue))
                        {
                            globalVariables.Add(
                             globalVariable.Name,
                             new GlobalVariables
                             {
                                 Name = globalVariable.Name,
                                 VariableName = globalVariable.VariableName,
                                 VariableValue = variableValue,
                                 DataType = globalVariable.DataType,
                                 VariableScope = globalVariable.VariableScope
                             }
                             );
                        }
                    }
                }
            }

            return globalVariables;
        }

        /// <summary>
        /// Gets all entity based global variable along with its values
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, GlobalVariables> GetAllEntityBasedGlobalVariables(string entityId, string permission)
        {
            Dictionary<string, GlobalVariables> globalVariables = new Dictionary<string, GlobalVariables>();

            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return globalVariables;
            }

            foreach (GlobalVariable globalVariable in globalVariableConfiguration.GlobalVariables)
            {
                if (!globalVariables.ContainsKey(globalVariable.Name))
                {
                    // Every entry is still instantiated and must pass the IGlobalVariableProvider
                    // cast in ResolveGlobalValueProvider; only the as test turns providers that
                    // are not entity-based into a skip.
                    IEntityBasedGlobalVariableProvider globalVariableProvider = ResolveEntityBasedGlobalValueProvider(globalVariable.Assembly, globalVariable.Type);

                    if (globalVariableProvider != null)
                    {
                        string variableValue = (string)globalVariableProvider.GetGlobalVariableValue(entityId, permission);

                        if (!string.IsNullOrEmpty(variableValue))
                        {
                            globalVariables.Add(
                             globalVariable.Name,
                             new GlobalVariables
                             {
                                 Name = globalVariable.Name,
                                 VariableName = globalVariable.VariableName,
                                 VariableValue = variableValue,
                                 DataType = globalVariable.DataType,
                                 VariableScope = globalVariable.VariableScope
                             }
                             );
                        }
                    }
                }
            }

            return globalVariables;
        }

        /// <summary>
        /// Resolves the entity Based global value provider.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static IEntityBasedGlobalVariableProvider ResolveEntityBasedGlobalValueProvider(string assembly, string type)
        {
            // as yields null for a provider without the entity-based interface; exceptions from
            // ResolveGlobalValueProvider are not caught here.
            IEntityBasedGlobalVariableProvider globalVariableProvider = ResolveGlobalValueProvider(assembly, type) as IEntityBasedGlobalVariableProvider;

            if (globalVariableProvider != null)
            {
                return globalVariableProvider;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves the global value provider.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static IGlobalVariableProvider ResolveGlobalValueProvider(string assembly, string type)
        {
            // Both parts are required because together they form the name that Type.GetType loads.
            if (string.IsNullOrEmpty(assembly) || string.IsNullOrEmpty(type))
            {
                throw new GlobalVariablesException("Assembly or Type Cannot be Null Or Empty");
            }

            // Builds an assembly-qualified name: type "Ns.MyProvider" and assembly "Ns.Lib" give
            // "Ns.MyProvider,Ns.Lib", which Type.GetType can load from outside the calling
            // assembly. The result is also the cache key, so configured values spelled differently
            // create separate entries.
            type = string.Format(CultureInfo.InvariantCulture, "{0},{1}", type, assembly);

            LambdaExpression cachedExpression = null;
            lock (compiledExpressionsLock)
            {
                compiledExpressions.TryGetValue(type, out cachedExpression);
            }

            if (cachedExpression != null)
            {
                // Compiling and invoking the cached tree builds a new instance through its
                // parameterless constructor; the cast throws InvalidCastException when that type
                // does not implement IGlobalVariableProvider.
                return (IGlobalVariableProvider)cachedExpression.Compile().DynamicInvoke();
            }

            Trace.WriteLine("NOCACHE: Resolved Manually");

            // This overload returns null rather than throwing when the type cannot be found, and
            // the check below turns that into a GlobalVariablesException.
            Type t = Type.GetType(type);

            if (t == null)
            {
                throw new GlobalVariablesException("Not able to Resolve the GlobalVariable Provider");
            }

            // Expression.New needs a parameterless constructor; without one it throws
            // ArgumentException before anything is cached.
            var e = Expression.Lambda(Expression.New(t));

            lock (compiledExpressionsLock)
            {
                // Two threads can miss the cache at once and both build an expression; this check
                // keeps the second Add from throwing, and each thread still uses its own
                // expression.
                if (!compiledExpressions.ContainsKey(type))
                {
                    compiledExpressions.Add(type, e);
                }
            }

            return (IGlobalVariableProvider)e.Compile().DynamicInvoke();
        }

        /// <summary>
        /// Gets the dynamic based global variable by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        internal static object GetDynamicBasedGlobalVariableByName(string name, object key)
        {
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
                return null;

            // Same case-insensitive match as GetGlobalVariableByName; null comes back for missing
            // configuration, no matching entry or a provider without the dynamic interface, while
            // resolution errors still throw.
            var globalVariableConfig = globalVariableConfiguration.GlobalVariables.Where(gv => gv.VariableName.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (globalVariableConfig == null)
            {
                return null;
            }

            var globalVariableProvider = ResolveDynamicGlobalValueProvider(globalVariableConfig.Assembly, globalVariableConfig.Type);

            if (globalVariableProvider == null)
            {
                return null;
            }

            // The provider's result is returned untyped and unchecked, so null or empty values
            // pass through.
            return globalVariableProvider.GetGlobalVariableValue(key);
        }

        /// <summary>
        /// Array form of the dynamic lookup: all keys are handed to the provider in one call.
        /// </summary>
        internal static Dictionary<object, object> GetDynamicBasedGlobalVariableByName(string name, object[] key)
        {
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
                return null;

            var globalVariableConfig = globalVariableConfiguration.GlobalVariables.Where(gv => gv.VariableName.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (globalVariableConfig == null)
            {
                return null;
            }

            var globalVariableProvider = ResolveDynamicGlobalValueProvider(globalVariableConfig.Assembly, globalVariableConfig.Type);

            if (globalVariableProvider == null)
            {
                return null;
            }

            // Any result that is not a Dictionary<object, object>, including null, comes back as
            // null.
            return globalVariableProvider.GetGlobalVariableValue(key) as Dictionary<object, object>;
        }

        /// <summary>
        /// Resolves the dynamic based global value provider.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static IDynamicGlobalVariableProvider ResolveDynamicGlobalValueProvider(string assembly, string type)
        {
            // Resolution goes through ResolveGlobalValueProvider, so the type must pass its
            // IGlobalVariableProvider cast before the dynamic interface is tested.
            IDynamicGlobalVariableProvider globalVariableProvider = ResolveGlobalValueProvider(assembly, type) as IDynamicGlobalVariableProvider;

            if (globalVariableProvider != null)
            {
                return globalVariableProvider;
            }
            else
            {
                return null;
            }
        }
    }
}
