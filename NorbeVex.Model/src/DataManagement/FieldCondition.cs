#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// A field operand: the field name and its data type.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FieldCondition : ICondition
    {
        /// <summary>
        /// Gets or sets the field name.
        /// </summary>
        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the data type of the field.
        /// </summary>
        [DataMember]
        public ExtendedFieldDataType DataType { get; set; }
    }
}
