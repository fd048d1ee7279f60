/*
 * Describes the SQL Server target for DBBackupService: server, database and the login it connects
 * with.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.DataBackup.Model
{
    [Serializable]
    [DataContract]
    public class DBBackupDestination : IBackupDestination
    {
        [DataMember]
        public string ServerName
        {
            get;
            set;
        }

        /// <summary>
        /// Opened as it is or newly created, depending on the SkipDatabaseInDataBackup app setting.
        /// </summary>
        [DataMember]
        public string DBName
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
    }
}
