using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NorbeVex.DataBackup.Model
{
    /// <summary>
    /// Filters for SearchBackupRequest; a null nullable field applies no filter on that field.
    /// </summary>
    [DataContract]
    public class BackupRequestSearchCondition
    {
        /// <summary>
        /// Gets list of scheduled backup request Ids.
        /// </summary>
        /// <value>
        /// The request ids.
        /// </value>
        [DataMember]
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Target = "#RequestIds")]
        public string[] RequestIds
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the backup status.
        /// </summary>
        /// <value>
        /// The backup status.
        /// </value>
        [DataMember]
        public BackupStatus? BackupStatus
        {
            get; set;
        }

        [DataMember]
        public BackupMode? BackupMode
        {
            get; set;
        }

        /// <summary>
        /// Gets ot sets the backup destination type
        /// </summary>
        [DataMember]
        public BackupDestinationType? BackupDestinationType
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the from request date.
        /// </summary>
        /// <value>
        /// From request date.
        /// </value>
        [DataMember]
        public DateTime? FromRequestDate
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets to request date.
        /// </summary>
        /// <value>
        /// To request date.
        /// </value>
        [DataMember]
        public DateTime? ToRequestDate
        {
            get; set;
        }

        [DataMember]
        public String PrimaryTenantId
        {
            get; set;
        }

        /// <summary>
        /// sort by
        /// </summary>
        [DataMember]
        public String SortString
        {
            get; set;
        }

        /// <summary>
        /// Passed to the service as given; this class does not limit its values.
        /// </summary>
        [DataMember]
        public String SortDirection
        {
            get; set;
        }

        /// <summary>
        /// Page number
        /// </summary>
        [DataMember]
        public Int32 PageNo
        {
            get; set;
        }

        /// <summary>
        /// no of rows per page
        /// </summary>
        [DataMember]
        public Int32 PageSize
        {
            get; set;
        }
    }
}
