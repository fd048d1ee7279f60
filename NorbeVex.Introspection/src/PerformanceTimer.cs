using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// PerformanceTimer class to find duration of an operation.
    /// </summary>
    public class PerformanceTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        private long startTime, stopTime;
        private long freq;

        private double totalDuration;

        public PerformanceTimer()
        {
            Clear();

            // Frequency is the count of ticks per second and is read once per timer.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            startTime = stopTime = 0;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            // lets do the waiting threads there work
            Thread.Sleep(0);

            // Zero-length sleep yields the rest of the time slice before the start tick is read.
            QueryPerformanceCounter(out startTime);
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
            // Ticks divided by frequency gives seconds: 25,000 ticks at 10,000,000 per second is
            // 0.0025.
            totalDuration = (double)(stopTime - startTime) / (double)freq;
        }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>The duration.</value>
        public double Duration
        {
            // Zero until Stop is called.
            get { return totalDuration; }
        }

        /// <summary>
        /// Gets the duration string.
        /// </summary>
        /// <value>The duration string.</value>
        public string DurationString
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0} sec", totalDuration); }
        }
    }
}
