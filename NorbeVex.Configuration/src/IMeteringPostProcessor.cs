namespace NorbeVex.Configuration
{
    /// <summary>
    /// This interface has to be implemented by usage metering post processor
    /// </summary>
    public interface IMeteringPostProcessor
    {
        /// <summary>
        /// This method will be called immediately after recording metering event
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="usageCode">usage code</param>
        /// <param name="amount">usage amount in KB</param>
        void Process(string tenantId, string usageCode, double amount);
    }
}
