#region Namespace

using System;
using System.Runtime.Serialization;
using NorbeVex.Model.DataManagement;

#endregion Namespace

namespace NorbeVex.Model.ViewManagement
{
    /// <summary>
    /// Metadata of a field of a data view.
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(PickupListMetaData))]
    [KnownType(typeof(CascadePickupListMetaData))]
    public class DataViewFieldMetaData
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the field id.
        /// </summary>
        [DataMember]
        public string FieldID { get; set; }

        /// <summary>
        /// Gets or sets the global field id.
        /// </summary>
        [DataMember]
        public int GlobalFieldID { get; set; }

        /// <summary>
        /// Gets or sets the field id of the global field.
        /// </summary>
        [DataMember]
        public string GlobalField_FieldID { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        [DataMember]
        public string EntityIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the entity field identifier.
        /// </summary>
        [DataMember]
        public string EntityFieldIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the metadata of the entity field.
        /// </summary>
        [DataMember]
        public EntityFieldMetaData EntityFieldMetaData { get; set; }

        /// <summary>
        /// Gets or sets the property name.
        /// </summary>
        [DataMember]
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the field type.
        /// </summary>
        [DataMember]
        public FieldType FieldType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is visible.
        /// </summary>
        [DataMember]
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is editable.
        /// </summary>
        [DataMember]
        public bool IsEditable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is mandatory.
        /// </summary>
        [DataMember]
        public bool IsMandatory { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is hidden.
        /// </summary>
        [DataMember]
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is fixed.
        /// </summary>
        [DataMember]
        public bool IsFixed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is an extended field.
        /// </summary>
        [DataMember]
        public bool IsExtendedField { get; set; }

        /// <summary>
        /// Gets or sets the ordinal.
        /// </summary>
        [DataMember]
        public int Ordinal { get; set; }

        /// <summary>
        /// Gets or sets the max length.
        /// </summary>
        [DataMember]
        public int MaxLength { get; set; }

        /// <summary>
        /// Gets or sets the regular expression.
        /// </summary>
        [DataMember]
        public string RegularExpression { get; set; }

        /// <summary>
        /// Gets or sets the regular expression error message.
        /// </summary>
        [DataMember]
        public string RegularExpressionErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the required field error message.
        /// </summary>
        [DataMember]
        public string RequiredFieldErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        [DataMember]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets the pickup list id.
        /// </summary>
        [DataMember]
        public string PickupListId { get; set; }

        /// <summary>
        /// Gets or sets the name of the view data entry that holds the field's items.
        /// </summary>
        [DataMember]
        public string ViewDataName { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantID { get; set; }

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
        public DateTime UpdatedOn { get; set; }
    }
}
