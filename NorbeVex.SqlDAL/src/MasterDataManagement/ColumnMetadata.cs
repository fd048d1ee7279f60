using System.Data;

namespace NorbeVex.SqlDAL.MasterDataManagement
{
    /// <summary>
    /// Schema of one column of a master data table, as MasterDataDAL reads it from the table.
    /// </summary>
    internal class ColumnMetadata
    {
        public string Name { get; set; }

        public bool IsKey { get; set; }

        public DbType Type { get; set; }

        public bool IsIdentity { get; set; }

        public bool AllowDBNull { get; set; }
    }
}
