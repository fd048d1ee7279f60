/*
 * Times a method or action and records its source, duration and outcome. StartIntercept takes the
 * type and method names from the context, or from a stack frame when both are empty. It then
 * starts a timer, stores the record and the timer under a new Guid, and puts that Guid into
 * context.State. StopIntercept reads the Guid back, stops the timer and fills in the duration,
 * exception and status, so both calls need the same context object. Records live in static
 * storage, while timers belong to each observer instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Intropection observer class for performance monitoring.
    /// </summary>
    public class PerformanceIntrospectionObserver : Library.IPerformanceIntrospection
    {
        /// <summary>
        /// Performance timers collection
        /// </summary>
        private IntrospectionStorage<Guid, PerformanceTimer> Timers = new IntrospectionStorage<Guid, PerformanceTimer>("Cello_PerfIntrospection_Timers");

        /// <summary>
        /// Items collection for data availbale in the current context.
        /// </summary>
        static IntrospectionStorage<Guid, PerformanceIntrospectionData> Items = new IntrospectionStorage<Guid, PerformanceIntrospectionData>("Cello_PerfIntrospection");

        /// <summary>
        /// Start Performance measurement
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public Guid StartIntercept(NorbeVex.Library.PerformanceIntrospectionContext context)
        {
            string typeName = context.TypeName;
            string methodName = context.MethodName;
            int depth = context.Depth;
            string fileName = string.Empty; ;
            // A line number of -1 and an empty file name mark a record whose names were supplied
            // by the caller, not found on the stack.
            int lineNumber = -1;
            // The stack is read only when both names are empty. For example, TypeName "Home" with
            // a null MethodName skips the lookup and yields SourceInfo Home / null / "" / -1.
            if (string.IsNullOrEmpty(typeName) && string.IsNullOrEmpty(methodName))
            {
                // Depth counts frames up from here, so it must match how many calls sit between
                // the measured code and this method.
                System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(depth, true);
                MethodBase method = frame.GetMethod();
                typeName = method.DeclaringType != null ? method.DeclaringType.Name : string.Empty;
                methodName = method.Name;
                fileName = frame.GetFileName();
                lineNumber = frame.GetFileLineNumber();
            }
            var interceptData = new PerformanceIntrospectionData
            {
                Id = Guid.NewGuid(),
                SourceInfo = new SourceInfo
                {
                    TypeName = typeName,
                    MethodName = methodName,
                    FileName = fileName,
                    LineNo = lineNumber
                },
                Status = true
            };

            // The timer starts after the record is built, so source lookup is not counted in
            // Duration.
            PerformanceTimer timer = new PerformanceTimer();
            timer.Start();
            Timers.Add(interceptData.Id, timer);
            Items.Add(interceptData.Id, interceptData);
            // StopIntercept finds the timer only through this Guid.
            context.State = interceptData.Id;
            return interceptData.Id;
        }

        /// <summary>
        /// Stop Performance measurement
        /// </summary>
        /// <param name="context">The context.</param>
        public void StopIntercept(NorbeVex.Library.PerformanceIntrospectionContext context)
        {
            // A null State becomes Guid.Empty, which matches no stored timer, so the method
            // returns without changing anything.
            Guid id = context.State != null ? (Guid)context.State : Guid.Empty;
            if (!Timers.ContainsKey(id))
                return;

            var timer = Timers[id];
            timer.Stop();
            var exception = context.Exception;
            var data = Items[id];
            data.Duration = timer.Duration;
            data.Exception = exception;
            // The record starts with Status true, so only a stop that carries an exception marks
            // it as failed.
            data.Status = exception == null;
        }

        /// <summary>
        /// Gets the interceptions.
        /// </summary>
        /// <returns></returns>
        public static ICollection<PerformanceIntrospectionData> GetInterceptions()
        {
            // Returns a copy of the stored records at the time of the call.
            return Items.Values.ToList();
        }
    }
}
