#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Metadata of an entity: its tables, connection strings, fields, privileges and features.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityMetaData
    {
        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        [DataMember]
        public string EntityIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the entity name.
        /// </summary>
        [DataMember]
        public string EntityName { get; set; }

        /// <summary>
        /// Gets or sets the schema table name.
        /// </summary>
        [DataMember]
        public string SchemaTableName { get; set; }

        /// <summary>
        /// Gets or sets the extended schema table name.
        /// </summary>
        [DataMember]
        public string ExtendedSchemaTableName { get; set; }

        /// <summary>
        /// Gets or sets the primary key name.
        /// </summary>
        [DataMember]
        public string PrimaryKeyName { get; set; }

        /// <summary>
        /// Gets or sets the type name.
        /// </summary>
        [DataMember]
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets the assembly name.
        /// </summary>
        [DataMember]
        public string AssemblyName { get; set; }

        /// <summary>
        /// Gets or sets the connection string name of the extended schema table.
        /// </summary>
        [DataMember]
        public string ExtnSchemaTableConnectionName { get; set; }

        /// <summary>
        /// Gets or sets the connection string name of the entity schema table.
        /// </summary>
        [DataMember]
        public string EntitySchemaTableConnectionStringName { get; set; }

        /// <summary>
        /// Gets or sets the referenced schema.
        /// </summary>
        [DataMember]
        public string ReferencedSchema { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the extension is tenant based.
        /// </summary>
        [DataMember]
        public bool IsTenantBasedExtension { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the entity is extensible.
        /// </summary>
        [DataMember]
        public bool IsExtensible { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the display column name.
        /// </summary>
        [DataMember]
        public string DisplayColumnName { get; set; }

        /// <summary>
        /// Gets or sets the tenant id column name.
        /// </summary>
        [DataMember]
        public string TenantIdColumnName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the entity is active.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the fields metadata, keyed by field identifier.
        /// </summary>
        [DataMember]
        public Dictionary<string, EntityFieldMetaData> FieldsMetaData { get; set; }

        /// <summary>
        /// Gets or sets the privileges of the entity.
        /// </summary>
        [DataMember]
        public List<string> EntityPrivileges { get; set; }

        /// <summary>
        /// Gets or sets the features of the entity.
        /// </summary>
        [DataMember]
        public List<string> EntityFeatures { get; set; }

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
