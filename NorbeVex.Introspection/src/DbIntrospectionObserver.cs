/*
 * Records each intercepted non-query, scalar or reader command with its calling source location,
 * query text, parameters, timing and outcome. Each Executing hook calls StartIntercept, which
 * builds a record, starts a timer, stores both under a new Guid and writes that Guid into
 * context.State. The matching Executed hook calls StopIntercept, which reads the Guid back, stops
 * the timer and fills in the duration, exception and status. Both calls must therefore receive the
 * same context object. Records go into static storage read by GetInterceptions, while timers
 * belong to each observer instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
namespace NorbeVex.Introspection
{
    /// <summary>
    /// Intropection observer class for database interceptions.
    /// </summary>
    public class DbIntrospectionObserver : Library.IDbIntrospection
    {
        /// <summary>
        /// Database Timers collection
        /// </summary>
        private IntrospectionStorage<Guid, PerformanceTimer> Timers = new IntrospectionStorage<Guid, PerformanceTimer>("Cello_DbIntrospection_Timer");

        /// <summary>
        /// Items collection for data availbale in the current context.
        /// </summary>
        static IntrospectionStorage<Guid, DbInterospectionData> Items = new IntrospectionStorage<Guid, DbInterospectionData>("Cello_DbIntrospection");

        /// <summary>
        /// Called immediately before database interception.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public Guid StartIntercept(NorbeVex.Library.DbIntrospectionContext context)
        {
            // context.Depth chooses how many frames up the stack the reported caller sits. The
            // file name and line number are available only when debug symbols can be found;
            // otherwise the file name is null and the line is 0.
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(context.Depth, true);
            MethodBase method = frame.GetMethod();
            // DeclaringType is null for methods that have no declaring type, and the type name is
            // then left empty.
            var typeName = method.DeclaringType != null ? method.DeclaringType.Name : string.Empty;
            var methodName = method.Name;
            var fileName = frame.GetFileName();
            var lineNumber = frame.GetFileLineNumber();
            DbCommand command = context.Command;

            var interceptData = new DbInterospectionData
            {
                Id = Guid.NewGuid(),
                SourceInfo = new SourceInfo
                {
                    TypeName = typeName,
                    MethodName = methodName,
                    FileName = fileName,
                    LineNo = lineNumber
                },
                ConnectionString = context.ConnectionString,
                Query = command.CommandText,
                Parameters = new List<CelloDbParameter>(),
                Status = true
            };

            // A command without parameters leaves an empty list, not null, so readers of
            // Parameters need no null check.
            if (command.Parameters != null && command.Parameters.Count > 0)
            {
                foreach (DbParameter p in command.Parameters)
                {
                    interceptData.Parameters.Add(new CelloDbParameter
                    {
                        Name = p.ParameterName
                        , Value = p.Value
                        , Size = p.Size
                        , Direction = p.Direction
                        , DbType = p.DbType
                    });
                }
            }

            // The timer starts only after the stack lookup and parameter copying, so that work is
            // not counted in Duration.
            PerformanceTimer timer = new PerformanceTimer();
            timer.Start();
            Timers.Add(interceptData.Id, timer);
            Items.Add(interceptData.Id, interceptData);
            // This Guid is the only link to StopIntercept. If State is overwritten or a different
            // context is passed, the record keeps Status true and Duration 0.
            context.State = interceptData.Id;
            return interceptData.Id;
        }

        /// <summary>
        /// Called immediately after database interception.
        /// </summary>
        /// <param name="context">The context.</param>
        public void StopIntercept(NorbeVex.Library.DbIntrospectionContext context)
        {
            // A null State maps to Guid.Empty, which StartIntercept does not produce in practice,
            // so the lookup below fails and the method returns. A non-Guid State makes the cast
            // throw.
            Guid id = context.State != null ? (Guid)context.State : Guid.Empty;
            // A stop with no matching start is ignored. So is a stop on a different observer
            // instance, because Timers is per instance.
            if (!Timers.ContainsKey(id))
                return;

            var timer = Timers[id];
            timer.Stop();
            // The record is present because StartIntercept adds it under the same id as the timer.
            var data = Items[id];
            data.Duration = timer.Duration;
            data.Exception = context.Exception;
            // Status becomes true on success and false when the context carries an exception. It
            // starts as true, so a call that never stops still reads as successful.
            data.Status = data.Exception == null;
        }

        /// <summary>
        /// Gets the interceptions.
        /// </summary>
        /// <returns></returns>
        public static ICollection<DbInterospectionData> GetInterceptions()
        {
            // Returns a new list, so later interceptions do not change a list that was already
            // handed out.
            return Items.Values.ToList();
        }

        #region IDbIntrospection Members

        /// <summary>
        /// Called when DB is Executing.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public bool NonQueryExecuting(NorbeVex.Library.DbIntrospectionContext context)
        {
            // The returned Guid is dropped here because it travels to the Executed hook in
            // context.State. The hook always answers true.
            this.StartIntercept(context);
            return true;
        }

        /// <summary>
        /// Non Query Executed.
        /// </summary>
        /// <param name="context">The context.</param>
        public void NonQueryExecuted(NorbeVex.Library.DbIntrospectionContext context)
        {
            // Closes the record opened by NonQueryExecuting for this same context.
            this.StopIntercept(context);
        }

        /// <summary>
        /// Scalar Executing.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public bool ScalarExecuting(NorbeVex.Library.DbIntrospectionContext context)
        {
            this.StartIntercept(context);
            return true;
        }

        /// <summary>
        /// Scalar Executed.
        /// </summary>
        /// <param name="context">The context.</param>
        public void ScalarExecuted(NorbeVex.Library.DbIntrospectionContext context)
        {
            // Closes the record opened by ScalarExecuting.
            this.StopIntercept(context);
        }

        /// <summary>
        /// Reader Executing.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public bool ReaderExecuting(NorbeVex.Library.DbIntrospectionContext context)
        {
            this.StartIntercept(context);
            return true;
        }

        /// <summary>
        /// Reader Executed.
        /// </summary>
        /// <param name="context">The context.</param>
        public void ReaderExecuted(NorbeVex.Library.DbIntrospectionContext context)
        {
            // Closes the record opened by ReaderExecuting.
            this.StopIntercept(context);
        }

        #endregion
    }
}
