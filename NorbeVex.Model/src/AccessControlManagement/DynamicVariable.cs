#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.Model.ViewManagement;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// A variable in the query of a data scope, which each role privilege gives a value
    /// </summary>
    [Serializable]
    [DataContract]
    public class DynamicVariable
    {
        /// <summary>
        /// Gets or sets the dynamic variable id.
        /// </summary>
        [DataMember]
        public string DynamicVariableId { get; set; }

        /// <summary>
        /// Gets or sets the data scope id.
        /// </summary>
        [DataMember]
        public string DataScopeId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the variable name, as written in the data scope query.
        /// </summary>
        [DataMember]
        public string VariableName { get; set; }

        /// <summary>
        /// Gets or sets the data type id (one of DataFieldType).
        /// </summary>
        [DataMember]
        public string DataTypeId { get; set; }

        /// <summary>
        /// Gets or sets the field type; for Function the values come from DynamicValueQuery.
        /// </summary>
        [DataMember]
        public FieldType FieldTypeId { get; set; }

        /// <summary>
        /// Gets or sets the query that lists the values the variable may take.
        /// </summary>
        [DataMember]
        public string DynamicValueQuery { get; set; }

        /// <summary>
        /// Gets or sets the values the variable may take.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> DynamicValues { get; set; }

        /// <summary>
        /// Gets or sets the value of the variable in the current role privilege.
        /// </summary>
        [DataMember]
        public DynamicDatascopeValue DynamicDatascopeValue { get; set; }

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
    }
}
