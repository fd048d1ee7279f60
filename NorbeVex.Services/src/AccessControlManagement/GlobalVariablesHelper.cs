/*
 * Replaces global variable placeholders in a query string with their current values. Values come
 * from IGlobalVariableService, scoped to an entity and permission when an entity id is given,
 * otherwise the full set; each placeholder is the variable name wrapped in single quotes, and the
 * form of its replacement depends on the variable's data type.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Library.Exceptions;
using NorbeVex.Model.GlobalVariableManagement;
using NorbeVex.ServiceContracts.GlobalVariableManagement;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Utility class to get all the global variables values
    /// </summary>
    public static class GlobalVariablesHelper
    {
        /// <summary>
        /// Converts the variables present in the query to its value and returns the converted query
        /// </summary>
        public static string TransformGlobalVariables(string query, string entityId = null,string permissionName=null)
        {
            // Null or empty input returns null, not the empty string.
            if (string.IsNullOrEmpty(query))
                return null;

            IGlobalVariableService globalVariableService = ServiceLocator.Resolve<IGlobalVariableService>();

            Dictionary<string, GlobalVariables> globalVariables;
            if (!string.IsNullOrEmpty(entityId))
                globalVariables = globalVariableService.GetAllEntityBasedGlobalVariableValues(entityId, permissionName);
            else
                globalVariables = globalVariableService.GetAllGlobalVariableValues();
            // With no variables available, the query comes back unchanged.
            if (globalVariables == null || globalVariables.Count < 1)
                return query;

            foreach (KeyValuePair<string, GlobalVariables> keyValue in globalVariables)
            {
                // Only quoted names match, e.g. 'Region' for a variable named Region; variables
                // absent from the query are skipped.
                string key = string.Format("'{0}'", keyValue.Value.VariableName);
                if (!query.Contains(key))
                    continue;
                switch (keyValue.Value.DataType)
                {
                    case Library.Configuration.GlobalVariableDataTypes.String:
                        // String values keep their quotes and have embedded quotes doubled: a
                        // value it's becomes 'it''s'.
                        query = query.Replace(key, string.Format("'{0}'", string.Format("{0}", keyValue.Value.VariableValue).Replace("'", "''")));
                        break;
                    case Library.Configuration.GlobalVariableDataTypes.Number:
                    case Library.Configuration.GlobalVariableDataTypes.Dictionary:
                    case Library.Configuration.GlobalVariableDataTypes.Date:
                    default:
                        // Other types drop the quotes: a Number value 5 turns 'Count' into 5, and
                        // every occurrence is replaced.
                        query = query.Replace(key, string.Format("{0}", keyValue.Value.VariableValue));
                        break;
                }
            }

            return query;
        }
    }
}
