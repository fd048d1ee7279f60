namespace NorbeVex.Configuration
{
    /// <summary>
    /// This interface has to be implemented by usage metering event pre-processors
    /// </summary>
    /// <serial>67.1</serial>
    public interface IMeteringPreProcessor
    {
        /// <summary>
        /// This method will be called prior to recording metering event
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="usageCode">usage code</param>
        /// <param name="amount">usage amount in KB</param>
        /// <returns>true if metering event should be recorded</returns>
        bool Process(string tenantId, string usageCode, double amount);
    }
}
