/*
 * Times sections of code: StartLogging starts a stopwatch and returns a numbered key, and
 * StopLogging with that key stops it, logs the method name and elapsed milliseconds on a
 * background task and drops the entry. One lock guards the shared dictionary and counter.
 */
using NorbeVex.Library;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services
{
    public static class DebuggingPerformanceLogger
    {
        private static int counter = 0;
        static Dictionary<int, Stopwatch> _watches;
        static object _lock;
        static DebuggingPerformanceLogger()
        {
            _watches = new Dictionary<int, Stopwatch>();
            _lock = new object();
            counter = 0;
        }
        public static int StartLogging()
        {
            var watch = new Stopwatch();
            watch.Start();
            lock (_lock)
            {
                // Keys start at 1 and grow by one, so with sequential calls the third StartLogging
                // returns 3.
                counter++;
                _watches.Add(counter, watch);
            }
            return counter;
        }
        public static void StopLogging(int key, string methodName)
        {
            lock (_lock)
            {
                // An unknown or already stopped key is ignored, so calling StopLogging twice with
                // one key logs once.
                if (_watches.ContainsKey(key))
                {
                    var watch = _watches[key];
                    watch.Stop();
                    var stopped = watch;
                    Task.Run(() =>
                    {
                        LogService.Write("method name : " + methodName + " took : " + stopped.ElapsedMilliseconds, TraceEventType.Information);
                    });
                    _watches.Remove(key);
                    watch = null;
                }
            }
        }   
    }
}
