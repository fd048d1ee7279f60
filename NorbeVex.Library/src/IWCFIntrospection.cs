using System;
using Microsoft.Practices.Unity.InterceptionExtension;
using System.Transactions;

namespace NorbeVex.Library
{
    /// <summary>
    /// Validates the Execution of a Service method
    /// </summary>
    public interface IWCFIntrospection : IIntrospection
    {
        /// <summary>
        /// StopIntercept gets only this Guid and the exception, so keep the id.
        /// </summary>
        Guid StartIntercept(string operation, string requestId);
        void StopIntercept(Guid id, Exception ex);
    }
}
