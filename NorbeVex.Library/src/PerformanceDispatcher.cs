/*
 * Forwards start and stop notifications for one intercepted call to every registered
 * IPerformanceIntrospection, passing the same context object to both so interceptors can pair
 * them.
 */
namespace NorbeVex.Library
{
    public class PerformanceDispatcher
    {
        internal InternalDispatcher<IPerformanceIntrospection> InternalDispatcher = new InternalDispatcher<IPerformanceIntrospection>();

        public void StartIntercept(PerformanceIntrospectionContext context)
        {
            InternalDispatcher.Dispatch(i => i.StartIntercept(context));
        }

        public void StopIntercept(PerformanceIntrospectionContext context)
        {
            InternalDispatcher.Dispatch(i => i.StopIntercept(context));
        }
    }
}
