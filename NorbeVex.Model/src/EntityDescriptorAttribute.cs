#region Namespace

using System;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Describes where and how an entity class is stored: its tables, keys, connection strings,
    /// privileges and features (comma separated lists).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class EntityDescriptorAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the display name of the entity.
        /// </summary>
        public string EntityName { get; set; }

        /// <summary>
        /// Gets or sets the schema table name.
        /// </summary>
        public string SchemaTableName { get; set; }

        /// <summary>
        /// Gets or sets the primary key column name.
        /// </summary>
        public string PrimaryKeyName { get; set; }

        /// <summary>
        /// Gets or sets the column shown for a record.
        /// </summary>
        public string DisplayColumnName { get; set; }

        /// <summary>
        /// Gets or sets the tenant id column name.
        /// </summary>
        public string TenantIdColumnName { get; set; }

        /// <summary>
        /// Gets or sets the connection string name of the schema table.
        /// </summary>
        public string SchemaTableConnectionStringName { get; set; }

        /// <summary>
        /// Gets or sets the extension schema table name.
        /// </summary>
        public string ExtnSchemaTableName { get; set; }

        /// <summary>
        /// Gets or sets the connection string name of the extension schema table.
        /// </summary>
        public string ExtnSchemaTableConnectionStringName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the entity takes extended fields.
        /// </summary>
        public bool IsExtensible { get; set; }

        /// <summary>
        /// Gets or sets the privileges of the entity, comma separated.
        /// </summary>
        public string Privileges { get; set; }

        /// <summary>
        /// Gets or sets the features of the entity, comma separated.
        /// </summary>
        public string Features { get; set; }
    }
}
