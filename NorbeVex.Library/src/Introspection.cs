/*
 * Keeps one process-wide set of four dispatchers (database command, security, performance and WCF)
 * and hands each IIntrospection item to all of them. Introspection.Add and Remove go through the
 * shared Dispatchers instance, which forwards the item to every dispatcher's InternalDispatcher,
 * so an item joins or leaves all four together. The context classes carry per-event data (a
 * command and connection string, a resource with its rule and access result, or a type and method
 * name), plus a State object, an Exception and a Depth.
 */
using System;

namespace NorbeVex.Library
{
    public static class Introspection
    {
        /// <summary>
        /// Public and not readonly, so any caller can replace the shared set; items added before a
        /// replacement stay only in the old instance.
        /// </summary>
        public static Dispatchers Dispatchers = new Dispatchers();

        public static void Add(IIntrospection item)
        {
            Dispatchers.Add(item);
        }

        public static void Remove(IIntrospection item)
        {
            Dispatchers.Remove(item);
        }
    }

    public class Dispatchers
    {
        public DbCommandDispatcher DbCommandDispatcher { get; private set; }

        public SecurityDispatcher SecurityDispatcher { get; private set; }

        public PerformanceDispatcher PerformanceDispatcher { get; private set; }

        public WCFDispatcher WCFDispatcher { get; private set; }


        public Dispatchers()
        {
            this.DbCommandDispatcher = new DbCommandDispatcher();
            this.SecurityDispatcher = new SecurityDispatcher();
            this.PerformanceDispatcher = new PerformanceDispatcher();
            this.WCFDispatcher = new WCFDispatcher();
        }

        /// <summary>
        /// Adds to the four dispatchers in a fixed order: database, security, performance, then
        /// WCF.
        /// </summary>
        internal void Add(IIntrospection item)
        {
            this.DbCommandDispatcher.InternalDispatcher.Add(item);
            this.SecurityDispatcher.InternalDispatcher.Add(item);
            this.PerformanceDispatcher.InternalDispatcher.Add(item);
            this.WCFDispatcher.InternalDispatcher.Add(item);
        }

        /// <summary>
        /// Mirrors Add: the item is removed from the same four dispatchers in the same order.
        /// </summary>
        internal void Remove(IIntrospection item)
        {
            this.DbCommandDispatcher.InternalDispatcher.Remove(item);
            this.SecurityDispatcher.InternalDispatcher.Remove(item);
            this.PerformanceDispatcher.InternalDispatcher.Remove(item);
            this.WCFDispatcher.InternalDispatcher.Remove(item);
        }
    }

    public class DbIntrospectionContext : IIntrospectionContext
    {
        public object State { get; set; }

        public System.Data.Common.DbCommand Command { get; set; }

        public string ConnectionString { get; set; }
        public Exception Exception { get; set; }

        public int Depth { get; set; }

        public DbIntrospectionContext()
        {
            // Database contexts start with a Depth of 7, while the security and performance
            // contexts start with 3; the value is settable after construction.
            this.Depth = 7;
        }
    }

    public class SecurityIntrospectionContext : IIntrospectionContext
    {
        public object State { get; set; }

        public string Resource { get; set; }

        public string AuthorizationRule { get; set; }

        public bool AccessStatus { get; set; }

        public int Depth { get; set; }

        public Exception Exception { get; set; }

        public SecurityIntrospectionContext()
        {
            this.Depth = 3;
        }
    }

    public class PerformanceIntrospectionContext : IIntrospectionContext
    {
        public object State { get; set; }

        public string TypeName { get; set; }

        public string MethodName { get; set; }

        public int Depth { get; set; }
        public Exception Exception { get; set; }

        public PerformanceIntrospectionContext()
        {
            Depth = 3;
        }
    }
}
