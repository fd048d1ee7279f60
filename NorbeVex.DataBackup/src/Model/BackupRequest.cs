/*
 * Carries one backup job as a data contract: the source connection string, where and how the data
 * goes, which tenants to include, and the job's timing, size, status and error text.
 * DBBackupService and FileBackupService read it and write BackupSize and CompletedDate back into
 * it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NorbeVex.DataBackup.Model
{
    [DataContract]
    public class BackupRequest
    {
        [DataMember]
        public string RequestId
        {
            get; set;
        }

        /// <summary>
        /// Connection string of the source
        /// </summary>
        [DataMember]
        public string Source
        {
            // The services parse this connection string and back up the database named by its
            // InitialCatalog.
            get; set;
        }

        /// <summary>
        /// Destination mechanism
        /// </summary>
        [DataMember]
        public BackupDestinationType DestinationType
        {
            get; set;
        }

        /// <summary>
        /// Declared as the interface, but each service checks for its own concrete type
        /// (DBBackupDestination or FileBackupDestination) and throws ArgumentException for any
        /// other type or null.
        /// </summary>
        [DataMember]
        public IBackupDestination DestinationDetails
        {
            get; set;
        }

        [DataMember]
        public string Description
        {
            get; set;
        }

        [DataMember]
        public string PrimaryTenantId
        {
            get; set;
        }

        [DataMember]
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Target = "#TenantIds")]
        public string[] TenantIds
        {
            // Passed unchanged to the helpers that build the per-table queries and file exports.
            get; set;
        }

        [DataMember]
        public string RequestBy
        {
            get; set;
        }

        [DataMember]
        public DateTime RequestDate
        {
            get; set;
        }

        [DataMember]
        public DateTime StartDate
        {
            get; set;
        }

        [DataMember]
        public DateTime CompletedDate
        {
            // Set by the services from the database clock once the data has been written.
            get; set;
        }

        [DataMember]
        public double BackupSize
        {
            // FileBackupService stores megabytes here, e.g. a 5,242,880-byte zip gives 5.0.
            get; set;
        }

        [DataMember]
        public BackupMode BackupMode
        {
            get; set;
        }

        [DataMember]
        public BackupStatus BackupStatus
        {
            get; set;
        }

        /// <summary>
        /// Exception details if status is failed
        /// </summary>
        [DataMember]
        public string ExceptionDetails
        {
            get; set;
        }
    }
}
