using NorbeVex.Library.Provider;

namespace NorbeVex.Library
{
    /// <summary>
    /// The usage that a service operation meters, as the operation's entry in the "Service"
    /// category of the "EntityPermission" section gives it (usageCode, usageMode).
    /// </summary>
    public static class BLMeteringManager
    {
        /// <summary>
        /// The metering of the operation, or null when it meters nothing.
        /// </summary>
        public static MeteringDetail GetMeteringDetails(string serviceName, string methodName)
        {
            SerializableEntity operation = BLSecurityManager.GetOperation(serviceName, methodName);
            if (operation == null || string.IsNullOrEmpty(operation.UsageCode))
            {
                return null;
            }
            return new MeteringDetail { UsageCode = operation.UsageCode, UsageMode = operation.UsageMode };
        }
    }

    /// <summary>
    /// A usage code and how a call changes it.
    /// </summary>
    public class MeteringDetail
    {
        public string UsageCode { get; set; }

        public UsageMode UsageMode { get; set; }
    }
}
