/*
 * Carries the FTP server, credentials, port and target directory that FileBackupService uploads
 * exported files to when UploadToFtp is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NorbeVex.DataBackup.Model
{
    [Serializable]
    [DataContract]
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "FTP")]
    public class FTPDetails
    {
        [DataMember]
        public string ServerName
        {
            get;
            set;
        }

        [DataMember]
        public string UserName
        {
            get;
            set;
        }

        [DataMember]
        public string Password
        {
            get;
            set;
        }

        [DataMember]
        public int PortNo
        {
            get;
            set;
        }

        /// <summary>
        /// Created on the server before upload; each file lands at Path + "/" + its file name.
        /// </summary>
        [DataMember]
        public string Path
        {
            get;
            set;
        }
    }
}
