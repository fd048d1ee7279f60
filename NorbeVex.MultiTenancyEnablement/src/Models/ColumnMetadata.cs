/*
 * Describes one table column as read through SMO: its name, SQL data type, primary-key membership,
 * and whether its name matched a tenant key.
 */
using Microsoft.SqlServer.Management.Smo;
using System.Runtime.Serialization;

namespace NorbeVex.MultiTenancyEnablement.Models
{
    [DataContract]
    public class ColumnMetadata
    {
        [DataMember]
        public string Name { get; set; }
        
        [DataMember]
        public bool IsTenantIdColumn { get; set; }

        [DataMember]
        public DataType DataType { get; set; }

        [DataMember]
        public bool IsPrimaryKey { get; set; }
    }
}
