#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Metadata of a field of an entity.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityFieldMetaData
    {
        /// <summary>
        /// Gets or sets the entity field identifier.
        /// </summary>
        [DataMember]
        public string EntityFieldIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        [DataMember]
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the field name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the field data type identifier.
        /// </summary>
        [DataMember]
        public string TypeID { get; set; }

        /// <summary>
        /// Gets or sets the validation regular expression.
        /// </summary>
        [DataMember]
        public string ValidationRegEx { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is unique.
        /// </summary>
        [DataMember]
        public bool IsUnique { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is in the main schema table.
        /// </summary>
        [DataMember]
        public bool AvailableInMainSchema { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        [DataMember]
        public int Length { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the mapped column name.
        /// </summary>
        [DataMember]
        public string MappedColumnName { get; set; }

        /// <summary>
        /// Gets or sets the pickup list id.
        /// </summary>
        [DataMember]
        public string PickupListId { get; set; }

        /// <summary>
        /// Gets or sets the reference entity id.
        /// </summary>
        [DataMember]
        public string ReferenceEntityId { get; set; }

        /// <summary>
        /// Gets or sets the reference table name.
        /// </summary>
        [DataMember]
        public string ReferenceTableName { get; set; }

        /// <summary>
        /// Gets or sets the reference column name.
        /// </summary>
        [DataMember]
        public string ReferenceColumnName { get; set; }

        /// <summary>
        /// Gets or sets the id of the extension column details.
        /// </summary>
        [DataMember]
        public string ExtnColumnDetailsId { get; set; }

        /// <summary>
        /// Gets or sets the extension column that holds the field.
        /// </summary>
        [DataMember]
        public EntityExtendedColumnDetails entityExtnColumnDetails { get; set; }
    }
}
