/*
 * Holds two string keys, each equal to its own constant's name, with integer defaults of 500 for
 * the tracking block size and 3 for parallel threads.
 */
namespace NorbeVex.WorkFlow.ServiceContracts
{
    public static class WorkFlowTrackingConstants
    {
        public const string  WorkFlowTrackingBlockSize= "WorkFlowTrackingBlockSize";
        public const string  ParallelThreadSize = "ParallelThreadSize";
        public const int DefaultParallelThreadSize = 3;
        public const int DefaultWorkFlowTrackingBlockSize = 500;


    }


}
