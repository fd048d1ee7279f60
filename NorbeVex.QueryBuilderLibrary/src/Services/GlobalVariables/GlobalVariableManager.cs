/*
 * Looks up global variables declared in the GlobalVariableProviders configuration section and gets
 * their values from provider classes named there by type and assembly. Each public method rereads
 * the section, finds the matching entries, and passes each entry's type and assembly to
 * ResolveGlobalValueProvider, which loads the type and creates an instance through its
 * parameterless constructor; the provider's GetGlobalVariableValue result is then cast to string.
 * Results come back as GlobalVariables objects, either singly or in dictionaries keyed by fresh
 * GUID strings. The configuration sits in a static field shared by every instance, and the last
 * provider sits in an instance field; each call overwrites both.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using NorbeVex.Library.Configuration;
using NorbeVex.QueryBuilderLibrary.ServiceContracts.GlobalVariable;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Services.GlobalVariables
{
    public class GlobalVariableManager
    {
        /// <summary>
        /// Static, so all instances share it, but each public method overwrites it with a fresh
        /// read of the section before using it, so no call depends on an earlier one.
        /// </summary>
        private static GlobalVariableConfiguration globalVariableConfiguration;
        IGlobalVariableProvider globalVariableProvider = null;

        /// <summary>
        /// Returns null when the section or a matching entry is missing; otherwise builds the
        /// result from the entry's settings and the provider's value, and throws
        /// GlobalVariablesException when the provider returns null.
        /// </summary>
        public GlobalVariables GetGlobalVariableValueByName(string name)
        {
            globalVariableConfiguration = (GlobalVariableConfiguration)ConfigurationManager.GetSection("GlobalVariableProviders");
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return null;
            }
            // Matching is ordinal and ignores case, so "UserId" finds an entry named "userid";
            // when several entries match, the first in configuration order wins.
            GlobalVariable globalVariable  = globalVariableConfiguration.GlobalVariables.Where(gv => gv.VariableName.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (globalVariable == null)
            {
                return null;
            }
            string type = globalVariable.Type;
            string assembly = globalVariable.Assembly;
            object globalValueProvider = ResolveGlobalValueProvider(assembly, type);
            if (globalValueProvider == null)
            {
                throw new GlobalVariablesException("GlobalVariableProvider provider should derive from IGlobalVariableProvider");
            }
            globalVariableProvider = (IGlobalVariableProvider)globalValueProvider;
            // The result is cast to string, so a provider that returns any other type throws
            // InvalidCastException here.
            string value = (string)globalVariableProvider.GetGlobalVariableValue();
            if (value == null)
            {
                throw new GlobalVariablesException("The Global Variable " + globalVariable.Name + " Cannot have Null Value");
            }
            // Name takes the caller's argument rather than the entry's Name, so it keeps the
            // casing the caller used; VariableScope is not copied and stays null.
            return new GlobalVariables { Name = name, VariableValue = value, DataType = globalVariable.DataType, VariableName = globalVariable.VariableName };
        }

        /// <summary>
        /// Throws GlobalVariablesException when either setting is null or empty, or when no type
        /// with the combined name can be found.
        /// </summary>
        private static IGlobalVariableProvider ResolveGlobalValueProvider(string assembly, string type)
        {
            if (string.IsNullOrEmpty(assembly) || string.IsNullOrEmpty(type))
            {
                throw new GlobalVariablesException("Assembly or Type Cannot be Null Or Empty");
            }

            // Builds an assembly-qualified name: for example, type "My.Vars.UserProvider" and
            // assembly "My.Vars" give "My.Vars.UserProvider,My.Vars", which Type.GetType can load
            // from another assembly, returning null if it cannot.
            type = string.Format(CultureInfo.InvariantCulture, "{0},{1}", type, assembly);
            Type typeObject = System.Type.GetType(type);
            if (typeObject == null)
            {
                throw new GlobalVariablesException("Not able to Resolve the GlobalVariable Provider");
            }
            // Expression.New requires a parameterless constructor and throws ArgumentException
            // otherwise; the lambda is compiled and invoked on every call, so each lookup creates
            // a new provider instance.
            NewExpression newExpression = Expression.New(typeObject);
            LambdaExpression lambda = Expression.Lambda(newExpression);
            Delegate compiledLambda = lambda.Compile();
            return (IGlobalVariableProvider)compiledLambda.DynamicInvoke();
        }

        /// <summary>
        /// Unlike GetGlobalVariableValueByName, matching here is exact and case-sensitive, a
        /// missing section or entry returns an empty string instead of null, and a null provider
        /// value is returned as is instead of throwing.
        /// </summary>
        public string GetGlobalVariableValueByVariableName(string variableName)
        {
            globalVariableConfiguration = (GlobalVariableConfiguration)ConfigurationManager.GetSection("GlobalVariableProviders");
            string value = string.Empty;
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return value;
            }
            GlobalVariable globalVariable = globalVariableConfiguration.GlobalVariables.Where(gv => gv.VariableName == variableName).FirstOrDefault();
            if (globalVariable != null)
            {
                string type = globalVariable.Type;
                string assembly = globalVariable.Assembly;
                object globalValueProvider = ResolveGlobalValueProvider(assembly, type);
                if (globalValueProvider == null)
                {
                    return null;
                }
                globalVariableProvider = (IGlobalVariableProvider)globalValueProvider;
                value = (string)globalVariableProvider.GetGlobalVariableValue();
            }
            return value;
        }

        /// <devdoc>
        /// <para> To Get the Global Variables with Corresponding Variable Name
        /// </para>
        /// </devdoc>
        /// <returns>Collection of Global Variables, each with a Null Value</returns>
        /// <example>To Get the Collection of Global Variables,
        /// <see cref="NorbeVex.QueryBuilderLibrary.Services.GlobalVariables.GlobalVariableManager.GetAllGlobalVariables"/>
        /// </example>
        public Dictionary<string, GlobalVariables> GetAllGlobalVariables()
        {
            // Lists the configured variables without resolving any provider, so no type is loaded
            // and every VariableValue is null; a missing section gives an empty dictionary.
            Dictionary<string, GlobalVariables> GlobalVariableValues = new Dictionary<string, GlobalVariables>();
            globalVariableConfiguration = (GlobalVariableConfiguration)ConfigurationManager.GetSection("GlobalVariableProviders");
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return GlobalVariableValues;
            }
            foreach (GlobalVariable globalVariable in globalVariableConfiguration.GlobalVariables)
            {
                    IEnumerable<bool> exists = GlobalVariableValues.Values.Select(p => p.VariableName.Equals(globalVariable.Name, StringComparison.InvariantCultureIgnoreCase));
                    if (!(exists.Count() > 0 && exists.Contains(true)))
                    {
                        // Each key is a new GUID string, so keys carry no meaning, and callers
                        // must search the values to find a variable by name.
                        GlobalVariableValues.Add(Guid.NewGuid().ToString(), new GlobalVariables { Name = globalVariable.Name, VariableName = globalVariable.VariableName, VariableValue = null, DataType = globalVariable.DataType, VariableScope = globalVariable.VariableScope });
                    }
            }
            return GlobalVariableValues;
        }


        /// <devdoc>
        /// <para> To Get the Global Variables with Corresponding Value
        /// </para>
        /// </devdoc>
        /// <returns>Collection of Global Variables With Its Corresponding Value, if the Value is Present</returns>
        /// <example>To Get the List of Global Variables,
        /// <see cref="NorbeVex.QueryBuilderLibrary.Services.GlobalVariables.GlobalVariableManager.GetAllGlobalVariableValues"/>
        /// </example>
        public Dictionary<string, GlobalVariables> GetAllGlobalVariableValues()
        {
            // Resolves and calls every configured provider in configuration order; if any provider
            // returns null, the whole method returns null and drops the entries already collected,
            // and exceptions from resolution propagate.
            Dictionary<string, GlobalVariables> GlobalVariableValues = new Dictionary<string, GlobalVariables>();
            globalVariableConfiguration = (GlobalVariableConfiguration)ConfigurationManager.GetSection("GlobalVariableProviders");
            if (globalVariableConfiguration == null || globalVariableConfiguration.GlobalVariables == null)
            {
                return GlobalVariableValues;
            }

            foreach (GlobalVariable globalVariable in globalVariableConfiguration.GlobalVariables)
            {
                if (!GlobalVariableValues.ContainsKey(globalVariable.Name))
                {
                    string type = globalVariable.Type;
                    string assembly = globalVariable.Assembly;
                    string variableValue = string.Empty;
                    object globalValueProvider = ResolveGlobalValueProvider(assembly, type);
                    if (globalValueProvider == null)
                    {
                        return null;
                    }
                    globalVariableProvider = (IGlobalVariableProvider)globalValueProvider;
                    variableValue = (string)globalVariableProvider.GetGlobalVariableValue();
                    if (variableValue == null)
                    {
                        return null;
                    }
                    GlobalVariableValues.Add(Guid.NewGuid().ToString(), new GlobalVariables { Name = globalVariable.Name, VariableName = globalVariable.VariableName, VariableValue = variableValue, DataType = globalVariable.DataType, VariableScope = globalVariable.VariableScope });
                }
                
            }
            return GlobalVariableValues;
        }

    }

    /// <summary>
    /// Carries one global variable and is marked for both data-contract and binary serialization.
    /// </summary>
    [DataContract]
    [Serializable]
    public class GlobalVariables
    {
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Copied from configuration by the two dictionary methods and left null by
        /// GetGlobalVariableValueByName.
        /// </summary>
        [DataMember]
        public string VariableScope { get; set; }
        [DataMember]
        public string VariableName { get; set; }
        /// <summary>
        /// Holds the provider's string value; it is null in results from GetAllGlobalVariables.
        /// </summary>
        [DataMember]
        public string VariableValue { get; set; }
        [DataMember]
        public GlobalVariableDataTypes DataType { get; set; }
    }
}
