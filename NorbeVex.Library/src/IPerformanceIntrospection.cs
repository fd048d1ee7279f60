using System;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace NorbeVex.Library
{
    /// <summary>
    /// Validates the Execution of a Service method
    /// </summary>
    public interface IPerformanceIntrospection : IIntrospection
    {
        /// <summary>
        /// StartIntercept returns a Guid, yet StopIntercept takes only the context, not that id.
        /// </summary>
        Guid StartIntercept(PerformanceIntrospectionContext context);
        void StopIntercept(PerformanceIntrospectionContext context);
    }
}
