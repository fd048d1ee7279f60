using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace NorbeVex.DataBackup.Model
{
    /// <summary>
    /// This enum holds the backup mode.
    /// </summary>
    [DataContract]
    public enum BackupMode
    {
        /// <summary>
        /// not set
        /// </summary>
        [EnumMember]
        None=0,
        /// <summary>
        /// Full Backup
        /// </summary>
        [EnumMember]
        Full=1,
        /// <summary>
        /// Only the tables that hold a tenant column, with the rows of the request's tenants
        /// </summary>
        [EnumMember]
        TenantSpecific=2
    }
}
