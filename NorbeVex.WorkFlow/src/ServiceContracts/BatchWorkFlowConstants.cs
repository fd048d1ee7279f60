/*
 * Configuration key names for batch workflow processing, along with integer defaults for the block
 * size, queue fill time, thread count and bulk copy batch size.
 */
namespace NorbeVex.WorkFlow.ServiceContracts
{
    public static class BatchWorkFlowConstants
    {
        public const string WorkFlowProcessBlockSize = "WorkFlowProcessBlockSize";
        public const string FillWorkFlowTime = "FillWorkFlowTime";
        public const string ParallelThreadSize = "ParallelThreadSize";
        /// <summary>
        /// The key string is "BatchSize", not the member name.
        /// </summary>
        public const string BulkCopyBatchSize = "BatchSize";
        /// <summary>
        /// No default constant is declared for this timeout key.
        /// </summary>
        public const string BulkCopyTimeOut = "BulkCopyTimeOut";

        public const int DefaultParallelThreadSize = 3;
        public const int DefaultWFQueueFillTime = 12000;
        public const int DefaultWFProcessBlockSize = 5000;
        public const int DefaultBulkCopyBatchSize = 10000;
    }
}
