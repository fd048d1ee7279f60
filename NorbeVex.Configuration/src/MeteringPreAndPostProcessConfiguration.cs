using System.Collections.Generic;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// MeteringPreAndPostProcessConfiguration
    /// </summary>
    public static class MeteringPreAndPostProcessConfiguration
    {
        /// <summary>
        /// Private list to hold Metering pre processors
        /// </summary>
        private static ICollection<IMeteringPreProcessor> _meteringPreProcess;

        /// <summary>
        /// Private list to hold Metering post processors
        /// </summary>
        private static ICollection<IMeteringPostProcessor> _meteringPostProcess;

        /// <summary>
        /// Static initialisation
        /// </summary>
        static MeteringPreAndPostProcessConfiguration()
        {
            // These lists are shared process-wide and are not synchronized. Processors run in the
            // order they were registered.
            _meteringPreProcess = new List<IMeteringPreProcessor>();
            _meteringPostProcess = new List<IMeteringPostProcessor>();
        }

        /// <summary>
        /// Adds the post process.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void AddPostProcess<T>() where T : IMeteringPostProcessor, new()
        {
            // Each call creates a new instance, so registering the same type twice runs it twice.
            _meteringPostProcess.Add(new T());
        }

        /// <summary>
        /// Adds the pre process.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void AddPreProcess<T>() where T : IMeteringPreProcessor, new()
        {
            _meteringPreProcess.Add(new T());
        }

        /// <summary>
        /// Executes the post process.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        public static void ExecutePostProcess(string tenantId, string usageCode, double amount)
        {
            // Every post-processor always runs; there is no short-circuit.
            foreach (IMeteringPostProcessor meteringPostProcessor in _meteringPostProcess)
            {
                meteringPostProcessor.Process(tenantId, usageCode, amount);
            }
        }

        /// <summary>
        /// Executes the pre process.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <returns></returns>
        public static bool ExecutePreProcess(string tenantId, string usageCode, double amount)
        {
            // With no pre-processors the result is true, so metering is allowed.
            bool result = true;
            foreach (IMeteringPreProcessor meteringPreProcessor in _meteringPreProcess)
            {
                // The && short-circuits: after one processor returns false, the ones after it are
                // not called.
                result = result && meteringPreProcessor.Process(tenantId, usageCode, amount);
            }
            return result;
        }
    }
}
