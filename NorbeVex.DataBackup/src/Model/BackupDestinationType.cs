using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace NorbeVex.DataBackup.Model
{
    /// <summary>
    /// This enum holds the backup destination type.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum BackupDestinationType
    {
        /// <summary>
        /// Backup destination is database.
        /// </summary>
        [EnumMember]
        Database=0,
        /// <summary>
        /// Backup destination is file.
        /// </summary>
        [EnumMember]
        File=1
    }
}
