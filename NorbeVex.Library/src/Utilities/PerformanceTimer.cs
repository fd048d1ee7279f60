/*
 * Times an interval in seconds from Stopwatch timestamps. Start records the counter, and Stop
 * records it again and divides the tick difference by the frequency read in the constructor.
 * Duration and DurationString return the last result, which stays 0 until Stop runs.
 */
#region Namespace
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Globalization;
#endregion
namespace NorbeVex.Library.Utilities
{
    public class PerformanceTimer
    {
        #region "Constructor"
        public PerformanceTimer()
        {
            Clear();
            // freq must be set here because Stop divides by it.
            if (!QueryPerformanceFrequency(out freq))
                throw new Win32Exception();
        }
        #endregion

        #region "API Declaration"

        // The performance counter through Stopwatch, which reads Kernel32's counter on Windows
        // and the system's monotonic clock elsewhere (Kernel32 is not there under Mono).
        private static bool QueryPerformanceCounter(
                                                            out long lpPerformanceCount
                                                          )
        {
            lpPerformanceCount = System.Diagnostics.Stopwatch.GetTimestamp();
            return true;
        }

        private static bool QueryPerformanceFrequency(
                                                            out long lpFrequency
                                                            )
        {
            lpFrequency = System.Diagnostics.Stopwatch.Frequency;
            return true;
        }
        #endregion

        #region "Class Member"
        private long startTime, stopTime;
        private long freq;
        private double totalDuration;

        public void Clear()
        {
            // totalDuration is left as it is, so Duration still reports the last measurement after
            // Clear.
            startTime = stopTime = 0;
        }

        public void Start()
        {
            // Yields the rest of the time slice before the start timestamp is read.
            Thread.Sleep(0);
            QueryPerformanceCounter(out startTime);
        }

        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
            // With freq 10,000,000 and a difference of 25,000,000 ticks, the duration is 2.5
            // seconds.
            totalDuration = ((double)(stopTime - startTime) / (double)freq);
        }

        public double Duration
        {
            get { return totalDuration; }
        }

        public string DurationString
        {
            get
            {
                // The invariant culture keeps a period as the decimal separator, as in "2.5 sec".
                return string.Format (
                                       CultureInfo.InvariantCulture, "{0} sec", totalDuration
                                      );
            }
         }
        #endregion
     }
}
