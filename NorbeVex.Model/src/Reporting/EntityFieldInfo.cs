#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Reporting
{
    /// <summary>
    /// A field of an entity as a query uses it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityFieldInfo
    {
        /// <summary>
        /// Gets or sets the entity name.
        /// </summary>
        [DataMember]
        public string EntityName { get; set; }

        /// <summary>
        /// Gets or sets the field identifier.
        /// </summary>
        [DataMember]
        public string FieldIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the mapped field name.
        /// </summary>
        [DataMember]
        public string MappedFieldName { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the max length.
        /// </summary>
        [DataMember]
        public int MaxLength { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is an extension field.
        /// </summary>
        [DataMember]
        public bool IsExtensionField { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is a reference field.
        /// </summary>
        [DataMember]
        public bool IsReferenceField { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is an expression column.
        /// </summary>
        [DataMember]
        public bool IsExpressionColumn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is the identity.
        /// </summary>
        [DataMember]
        public bool IsIdentity { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is nullable.
        /// </summary>
        [DataMember]
        public bool IsNullable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is visible.
        /// </summary>
        [DataMember]
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has the privilege to see the field.
        /// </summary>
        [DataMember]
        public bool HasPrivilege { get; set; }
    }
}
