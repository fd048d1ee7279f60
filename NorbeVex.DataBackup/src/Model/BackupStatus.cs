using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace NorbeVex.DataBackup.Model
{
    /// <summary>
    /// This enum hold the backup status
    /// </summary>
    [DataContract]
    public enum BackupStatus
    {

        /// <summary>
        /// Backup request ststus - New
        /// </summary>
        [EnumMember]
        New=0,
        /// <summary>
        /// Backup request ststus - Started
        /// </summary>
        [EnumMember]
        Started=1,
        /// <summary>
        /// Backup request ststus - Completed
        /// </summary>
        [EnumMember]
        Completed=2,
        /// <summary>
        /// Backup request ststus - Canceled
        /// </summary>
        [EnumMember]
        Canceled=3,

        /// <summary>
        /// Backup request ststus - Error
        /// </summary>
        [EnumMember]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Errored")]
        Errored=4
    }
}
