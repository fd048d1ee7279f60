/*
 * Describes tables and views for the migration. TableMetadata holds a table's name, schema and
 * columns, and works out its tenant flags from those columns on every read. The derived properties
 * have empty setters, so any value assigned to them is dropped, including during deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace NorbeVex.MultiTenancyEnablement.Models
{
    [DataContract]
    public class SqlViewMetadata
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<string> RelatedTableNames { get; set; }
    }

    [DataContract]
    public class TableMetadata
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Schema { get; set; }

        [DataMember]
        public string TenantColumnName { get; set; }

        [DataMember]
        public bool HasPrimarykey
        {
            get { return false; }
            private set { }
        }

        [DataMember]
        public bool HasTenantIdColumn
        {
            get
            {
                // A null or empty column list counts as having no tenant column.
                if (Columns != null && Columns.Count > 0)
                    return Columns.Any(c => c.IsTenantIdColumn);

                return false;
            }
            private set { }
        }

        [DataMember]
        public bool HasTenantKeyValid
        {
            get
            {
                if (Columns != null && Columns.Count > 0)
                {
                    // Find returns the first tenant-named column, so with both TenantId and
                    // TenantCode present only the first one's type decides; the key is valid only
                    // when that type's name matches uniqueidentifier, compared as strings.
                    if (HasTenantIdColumn)
                        return Columns.Find(c => c.IsTenantIdColumn).DataType.ToString()
                                       == Microsoft.SqlServer.Management.Smo.DataType.UniqueIdentifier.ToString();
                    return false;
                }

                return false;
            }
            private set { }
        }

        [DataMember]
        public bool HasDependentViews { get; set; }

        [DataMember]
        public List<ColumnMetadata> Columns { get; set; }

        [DataMember]
        public List<SqlViewMetadata> SqlViews { get; set; }
    }
}
