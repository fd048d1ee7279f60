namespace NorbeVex.Notification.BatchService
{
    /// <summary>
    /// Default values and AppSettings key names for the batch service; the email, FTP and system
    /// notification queue services take their default values from here.
    /// </summary>
    public static class BatchNotificationConstants
    {
        public const int DefaultParallelThreadSize = 3;
        public const int DefaultBatchSize = 1000;
        /// <summary>
        /// In milliseconds.
        /// </summary>
        public const int DefaultFillQueueTime = 36000;
        /// <summary>
        /// In milliseconds.
        /// </summary>
        public const int DelayTimeAfterDispatch = 2000;

        public const string BatchSize = "BatchSize";
        public const string ParallelThreadSize = "ParallelThreadSize";
        public const string FillQueueTime = "FillQueueTime";
        public const string LogDispatchDetails = "LogDispatchDetails";
    }
}
