namespace NorbeVex.EventScheduler.EventAuditSchedulerService
{
    /// <summary>
    /// Event event scheduler service constants
    /// </summary>
    public static class EventSchedulerConstants
    {
        /// <summary>
        /// Default parallel thread size
        /// </summary>
        public const int DefaultParallelThreadSize = 3;
        /// <summary>
        /// Default batch size
        /// </summary>
        public const int DefaultBatchSize = 100;
        /// <summary>
        /// Default fill queue time in ms
        /// </summary>
        public const int DefaultFillQueueTime = 900000;
        /// <summary>
        /// Default delay time after dispatch in ms
        /// </summary>
        public const int DelayTimeAfterDispatch = 1000;

        /// <summary>
        /// Batch size App setting key name
        /// </summary>
        public const string BatchSize = "BatchSize";
        /// <summary>
        /// PArallel thread size App setting key name
        /// </summary>
        public const string ParallelThreadSize = "ParallelThreadSize";
        /// <summary>
        /// Fill queue time  App setting key name
        /// </summary>
        public const string FillQueueTime = "FillQueueTime";
        /// <summary>
        /// Log dispatch details key name
        /// </summary>
        public const string LogDispatchDetails = "LogDispatchDetails";
    }
}
