namespace NorbeVex.DataBackup.ServiceContracts
{
    /// <summary>
    /// Limits read by the backup services; BulkCopyTimeout is in seconds as used for SqlCommand and
    /// SqlBulkCopy.
    /// </summary>
    public class BackupSetting
    {
        /// <summary>
        /// number of backup requests executed at a time
        /// </summary>
        public int MaxParallelThread
        {
            get; set;
        }

        /// <summary>
        /// Also sizes the task array in DBBackupService, so it must be at least the number of table
        /// groups.
        /// </summary>
        public int MaxTableParallelThread
        {
            get;set;
        }

        /// <summary>
        /// bcp upload timeout
        /// </summary>
        public int BulkCopyTimeout
        {
            get; set;
        }

        /// <summary>
        /// bcp upload batch
        /// </summary>
        public int BatchSize
        {
            get; set;
        }

        /// <summary>
        /// time to wait between backup request query. in milliseconds
        /// </summary>
        public long BackupProcessInterval
        {
            get; set;
        }

        /// <summary>
        /// Rows between SqlRowsCopied progress log lines; 0 turns the event off.
        /// </summary>
        public int NotifyAfter
        {
            get; set;
        }
    }
}
