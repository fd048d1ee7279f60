using System.Collections.Generic;
using NorbeVex.Model.GlobalVariableManagement;

namespace NorbeVex.ServiceContracts.GlobalVariableManagement
{
    /// <summary>
    /// This interface to provide method to manage all services in Global variable Management
    /// </summary>
    public interface IGlobalVariableService
    {
        /// <summary>
        /// Provide the GlobalVariable based on the variableName 
        /// </summary>
        /// <param name="variableName"></param>
        /// <returns>Return the GlobalVariable</returns>
        GlobalVariables GetGlobalVariableByName(string variableName);

        /// <summary>
        /// Provide the Global variable value based on the unique variable name
        /// </summary>
        /// <param name="variableName"></param>
        /// <returns>Return the string type of global variable</returns>
        string GetGlobalVariableValueByName(string variableName);

        /// <summary>
        /// To get the Global variable based on the name and entoity
        /// </summary>
        /// <param name="variableName">Variablname</param>
        /// <param name="entityId">EntityId</param>
        /// <param name="permission">Permission of the variable</param>
        /// <returns>GlobalVariable or null</returns>
        GlobalVariables GetEntityBasedGlobalVariableByName(string variableName, string entityId, string permission);

        /// <summary>
        /// To get the Global variable value based on the name and entoity
        /// </summary>
        /// <param name="variableName">Variable Name</param>
        /// <param name="entityId">EntityId</param>
        /// <param name="permission">Permission of the variable</param>
        /// <returns>Global Variable or null</returns>
        string GetEntityBasedGlobalVariableValueByName(string variableName, string entityId, string permission);

        /// <summary>
        /// To get the GlobalEntityBased Variable value based on the name and entoity
        /// </summary>
        /// <param name="name">Variable Name</param>
        /// <param name="key">object</param>
        /// <returns>Dictionary type of GlobalVariables</returns>
        object GetDynamicBasedGlobalVariableByName(string name, object key);

        /// <summary>
        /// To get the GlobalEntityBased Variable value based on the name and entoity
        /// </summary>
        /// <param name="name">Variable Name</param>
        /// <param name="key">Entity ID's </param>
        /// <returns>Dictionary type of Global Variable</returns>
        Dictionary<object, object> GetDynamicBasedGlobalVariableByName(string name, object[] key);

        /// <summary>
        /// Provide Dictionary type of all global variables
        /// </summary>
        /// <returns>Return Dictionary type</returns>
        Dictionary<string, GlobalVariables> GetAllGlobalVariables();

        /// <summary>
        /// Provide Dictionary type of all value database
        /// </summary>
        /// <returns>Return GlobalValue</returns>
        Dictionary<string, GlobalVariables> GetAllGlobalVariableValues();

        /// <summary>
        /// Provide Dictionary type of all value database
        /// </summary>
        /// <returns>Return GlobalValue</returns>
        Dictionary<string, GlobalVariables> GetAllEntityBasedGlobalVariableValues(string entityId, string permission);
    }
}
