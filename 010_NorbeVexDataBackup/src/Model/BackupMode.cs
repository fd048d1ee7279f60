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
        Full=1
    }
}
