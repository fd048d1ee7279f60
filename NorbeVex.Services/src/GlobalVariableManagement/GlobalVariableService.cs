namespace NorbeVex.Services.GlobalVariableManagement
{
    using System.Collections.Generic;
    using NorbeVex.Model.GlobalVariableManagement;
    using NorbeVex.ServiceContracts.GlobalVariableManagement;

    /// <summary>
    /// GlobalVariableConfiguration Service class
    /// </summary>
    public class GlobalVariableService : IGlobalVariableService
    {
        /// <summary>
        /// Returns the GlobalVariables given the name
        /// </summary>
        public GlobalVariables GetGlobalVariableByName(string variableName)
        {
            // Matches ignoring case; returns null for an unknown name and throws when the provider
            // value is null or empty.
            return GlobalVariableManager.GetGlobalVariableByName(variableName);
        }

        /// <summary>
        /// Returns the GlobalVariables value given the  GlobalVariables name
        /// </summary>
        public string GetGlobalVariableValueByName(string variableName)
        {
            // Matches case-sensitively and returns the provider value unchecked, or null when the
            // variable is unknown.
            return GlobalVariableManager.GetGlobalVariableValueByVariableName(variableName);
        }

        /// <summary>
        /// Returns all the GlobalVariables
        /// </summary>
        public Dictionary<string, GlobalVariables> GetAllGlobalVariables()
        {
            // Keys are random GUIDs, and the values carry metadata only, with VariableValue left
            // null.
            return GlobalVariableManager.GetAllGlobalVariables();
        }

        /// <summary>
        /// Returns all the GlobalVariables values
        /// </summary> 
        public Dictionary<string, GlobalVariables> GetAllGlobalVariableValues()
        {
            // Keyed by Name; variables whose provider returns an empty value are left out.
            return GlobalVariableManager.GetAllGlobalVariableValues();
        }

        /// <summary>
        /// Returns the entity based GlobalVariables given the name
        /// </summary>
        public GlobalVariables GetEntityBasedGlobalVariableByName(string variableName, string entityId, string permission)
        {
            return GlobalVariableManager.GetEntityBasedGlobalVariableByName(variableName, entityId, permission);
        }

        /// <summary>
        /// Returns all the Entity based GlobalVariables values
        /// </summary>
        public Dictionary<string, GlobalVariables> GetAllEntityBasedGlobalVariableValues(string entityId, string permission)
        {
            // Only entity-based providers with a non-empty value appear in the result.
            return GlobalVariableManager.GetAllEntityBasedGlobalVariables(entityId, permission);
        }

        /// <summary>
        /// Returns the entity based GlobalVariables value given the  GlobalVariables name
        /// </summary>
        public string GetEntityBasedGlobalVariableValueByName(string variableName, string entityId, string permission)
        {
            return GlobalVariableManager.GetEntityBasedGlobalVariableValueByName(variableName, entityId, permission);
        }

        /// <summary>
        /// Gets the global variables.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public object GetDynamicBasedGlobalVariableByName(string name, object key)
        {
            // The key is passed to the provider as a single object.
            return GlobalVariableManager.GetDynamicBasedGlobalVariableByName(name, key);
        }

        /// <summary>
        /// Gets the dynamic based global variable by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public Dictionary<object, object> GetDynamicBasedGlobalVariableByName(string name, object[] key)
        {
            // Returns null unless the provider result is a Dictionary<object, object>.
            return GlobalVariableManager.GetDynamicBasedGlobalVariableByName(name, key);
        }
    }
}
