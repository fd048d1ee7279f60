#region Namespace

using System;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Describes a property of an entity class as an entity field; empty values fall back to
    /// what the property itself gives.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false)]
    public sealed class EntityFieldDescriptor : Attribute
    {
        /// <summary>
        /// Gets or sets a value indicating whether the property is no entity field.
        /// </summary>
        public bool Ignore { get; set; }

        /// <summary>
        /// Gets or sets the field identifier.
        /// </summary>
        public string FieldId { get; set; }

        /// <summary>
        /// Gets or sets the field name.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the field data type id.
        /// </summary>
        public string FieldTypeId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field value is unique.
        /// </summary>
        public bool IsUnique { get; set; }

        /// <summary>
        /// Gets or sets the referenced table name.
        /// </summary>
        public string ReferenceTableName { get; set; }

        /// <summary>
        /// Gets or sets the referenced column name.
        /// </summary>
        public string ReferenceColumnName { get; set; }

        /// <summary>
        /// Gets or sets the referenced entity id.
        /// </summary>
        public string ReferenceEntityId { get; set; }

        /// <summary>
        /// Gets or sets the pickup list id.
        /// </summary>
        public string PickupListId { get; set; }

        /// <summary>
        /// Gets or sets the validation regular expression.
        /// </summary>
        public string RegExpression { get; set; }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        public string EntityId { get; set; }
    }
}
