/*
 * Runs a database operation through InternalDispatcher so every registered IDbIntrospection
 * interceptor is called before and after it with the same context object. If the operation throws,
 * the exception is put on the context before the after-call. With no interceptors the operation
 * simply runs.
 */
using System.Data;

namespace NorbeVex.Library
{
    public class DbCommandDispatcher
    {
        internal InternalDispatcher<IDbIntrospection> InternalDispatcher = new InternalDispatcher<IDbIntrospection>();

        public int NonQuery(System.Func<int> operation, DbIntrospectionContext context)
        {
            return InternalDispatcher.Dispatch(operation, context, 
                i => i.ReaderExecuting(context), 
                i => i.ReaderExecuted(context));
        }

        public object Scalar(System.Func<object> operation, DbIntrospectionContext context)
        {
            return InternalDispatcher.Dispatch(operation, context,
                i => i.ReaderExecuting(context),
                i => i.ReaderExecuted(context));
        }

        public IDataReader Reader(System.Func<IDataReader> operation, DbIntrospectionContext context)
        {
            return InternalDispatcher.Dispatch(operation, context,
                i => i.ReaderExecuting(context),
                i => i.ReaderExecuted(context));
        }
    }
}
