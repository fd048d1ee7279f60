#region Namespace

using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Configuration;

#endregion Namespace

namespace NorbeVex.Model.GlobalVariableManagement
{
    /// <summary>
    /// A global variable and its value, which queries and data scopes put in place of its name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GlobalVariables
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the scope of the variable.
        /// </summary>
        [DataMember]
        public string VariableScope { get; set; }

        /// <summary>
        /// Gets or sets the variable name, as it stands in a query.
        /// </summary>
        [DataMember]
        public string VariableName { get; set; }

        /// <summary>
        /// Gets or sets the value of the variable.
        /// </summary>
        [DataMember]
        public string VariableValue { get; set; }

        /// <summary>
        /// Gets or sets the data type of the value.
        /// </summary>
        [DataMember]
        public GlobalVariableDataTypes DataType { get; set; }
    }
}
