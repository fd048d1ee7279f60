/*
 * Describes a table found for backup and its columns: the SMO Urn that identifies it for
 * scripting, its schema and name, and an optional tenant column.
 */
using Microsoft.SqlServer.Management.Sdk.Sfc;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace NorbeVex.DataBackup.Model
{
    public class TableDetails
    {
        public Urn Urn
        {
            get;
            set;
        }
        
        public string Name
        {
            get; set;
        }

        public string Schema
        {
            get; set;
        }

        /// <summary>
        /// [schema].[tablename]
        /// </summary>
        public string SchemaTableName
        {
            // Brackets both parts, e.g. Schema "dbo" and Name "Orders" give "[dbo].[Orders]";
            // DBBackupService uses this as the bulk-copy destination table name.
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "[{0}].[{1}]", Schema, Name);
            }
        }

        public string TenantIdColumnName
        {
            get;
            set;
        }

        /// <summary>
        /// True for any non-empty name; null or empty means the table has no tenant column.
        /// </summary>
        public bool HasTenantIdColumn
        {
            get
            {
                return !string.IsNullOrEmpty(TenantIdColumnName);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Target = "#Columns")]
        public IList<ColumnDetails> Columns
        {
            get;
            set;
        }
    }

    public class ColumnDetails
    {
        public string Name
        {
            get; set;
        }

        public Microsoft.SqlServer.Management.Smo.DataType DataType
        {
            get; set;
        }
    }
}
