/*
 * Notifies IWCFIntrospection interceptors when a service operation starts and stops, passing an id
 * from start to stop.
 */
using System;

namespace NorbeVex.Library
{
    public class WCFDispatcher
    {
        internal InternalDispatcher<IWCFIntrospection> InternalDispatcher = new InternalDispatcher<IWCFIntrospection>();

        public Guid StartIntercept(string operation, string requestId)
        {
            return InternalDispatcher.Dispatch(
                Guid.Empty,
                (e, i) => i.StartIntercept(operation, requestId));
        }

        public void StopIntercept(Guid id, Exception ex)
        {
            InternalDispatcher.Dispatch(i => i.StopIntercept(id, ex));
        }
    }
}
