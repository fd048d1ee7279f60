using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Intropection observer class for wcf performance monitoring.
    /// </summary>
    public class WCFIntrospectionObserver : Library.IWCFIntrospection
    {
        /// <summary>
        /// Performance timers collection
        /// </summary>
        private IntrospectionStorage<Guid, PerformanceTimer> Timers = new IntrospectionStorage<Guid, PerformanceTimer>("Cello_WCFIntrospection_Timers");

        /// <summary>
        /// Items collection for data availbale in the current context.
        /// </summary>
        static IntrospectionStorage<Guid, WCFIntrospectionData> Items = new IntrospectionStorage<Guid, WCFIntrospectionData>("Cello_WCFIntrospection");

        /// <summary>
        /// Start Performance measurement
        /// </summary>
        /// <param name="operation">Operation Name</param>
        /// <param name="requestId">Request Id</param>
        /// <returns></returns>
        public Guid StartIntercept(string operation, string requestId)
        {
            // Unlike the other observers this takes no context, so the caller must keep the
            // returned id for StopIntercept.
            var interceptData = new WCFIntrospectionData()
            {
                Id = Guid.NewGuid(),
                Operation = operation,
                RequestId = requestId,
                Status = true
            };
            PerformanceTimer timer = new PerformanceTimer();
            timer.Start();
            Timers.Add(interceptData.Id, timer);
            Items.Add(interceptData.Id, interceptData);
            return interceptData.Id;
        }

        /// <summary>
        /// Stop performance measurement.
        /// </summary>
        /// <param name="id">Id</param>
        /// <param name="ex">The exception raised by the operation, if any.</param>
        public void StopIntercept(Guid id, Exception ex)
        {
            // Unknown ids, including Guid.Empty, are ignored rather than throwing.
            if (!Timers.ContainsKey(id))
                return;

            var timer = Timers[id];
            timer.Stop();
            var data = Items[id];
            data.Duration = timer.Duration;
            data.Exception = ex;
            // Duration is in seconds as a fraction, e.g. 0.25 for 250 ms.
            data.Status = ex == null;
        }

        /// <summary>
        /// Gets the interceptions.
        /// </summary>
        /// <returns></returns>
        public static ICollection<WCFIntrospectionData> GetInterceptions()
        {
            return Items.Values.ToList();
        }
    }
}
