/*
 * Configures a file backup: the local export folder, the export format, and whether the exported
 * files are zipped and uploaded by FTP.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.DataBackup.Model
{
    [Serializable]
    [DataContract]
    public class FileBackupDestination : IBackupDestination
    {
        /// <summary>
        /// Created if missing during validation; the zip is written here, named after the database.
        /// </summary>
        [DataMember]
        public string FilePath
        {
            get;
            set;
        }

        [DataMember]
        public ExportDataFormat DataFormat
        {
            get;
            set;
        }

        [DataMember]
        public bool ZipFiles
        {
            get; set;
        }

        /// <summary>
        /// When true, FtpDetails must be non-null with every string field filled in.
        /// </summary>
        [DataMember]
        public bool UploadToFtp
        {
            get; set;
        }

        [DataMember]
        public FTPDetails FtpDetails
        {
            get;
            set;
        }
    }
}
