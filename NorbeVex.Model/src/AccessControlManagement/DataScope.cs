#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Globalization;
using System.Linq;
using NorbeVex.Model.DataManagement;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// A data scope: the query that selects the records a role privilege reaches, ranked by its access level
    /// </summary>
    [Serializable]
    [DataContract]
    public class DataScope
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        [DataMember]
        public Filter Filter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the query has dynamic variables.
        /// </summary>
        [DataMember]
        public bool IsDynamic { get; set; }

        /// <summary>
        /// Gets or sets the access level; of several scopes the highest level wins.
        /// </summary>
        [DataMember]
        public int AccessLevel { get; set; }

        /// <summary>
        /// Gets or sets the dynamic variables of the query, keyed by dynamic variable id.
        /// </summary>
        [DataMember]
        public Dictionary<string, DynamicVariable> DynamicVariables { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Puts the values of the dynamic variables into a query of a data scope. Each variable
        /// name written in the query is replaced by the value the role privilege gives it: as it
        /// is when the variable is an Int or Float and the value a number, otherwise quoted with
        /// its single quotes doubled. Longer names are replaced first, so a name that begins
        /// another is not replaced inside it; a variable without a value stays as written.
        /// </summary>
        /// <param name="condition">The query or condition of the data scope.</param>
        /// <param name="dynamicVariables">The dynamic variables of the data scope.</param>
        /// <returns>The query with the values of the variables.</returns>
        public static string TransformDataScopeCondtion(string condition, Dictionary<string, DynamicVariable> dynamicVariables)
        {
            if (string.IsNullOrEmpty(condition) || dynamicVariables == null)
            {
                return condition;
            }

            foreach (DynamicVariable variable in dynamicVariables.Values
                .Where(v => v != null && !string.IsNullOrEmpty(v.VariableName) && v.DynamicDatascopeValue != null && v.DynamicDatascopeValue.Value != null)
                .OrderByDescending(v => v.VariableName.Length))
            {
                string value = variable.DynamicDatascopeValue.Value;
                decimal number;
                bool isNumber = (string.Equals(variable.DataTypeId, DataFieldType.Int, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(variable.DataTypeId, DataFieldType.Float, StringComparison.OrdinalIgnoreCase))
                    && decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number);
                condition = condition.Replace(variable.VariableName, isNumber ? value : "'" + value.Replace("'", "''") + "'");
            }

            return condition;
        }
    }
}
