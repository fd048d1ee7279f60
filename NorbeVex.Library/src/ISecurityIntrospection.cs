using Microsoft.Practices.Unity.InterceptionExtension;
using System.Transactions;

namespace NorbeVex.Library
{
    /// <summary>
    /// Validates the Execution of a Service method
    /// </summary>
    public interface ISecurityIntrospection : IIntrospection
    {
        /// <summary>
        /// Returns void, so a refusal can only surface by throwing or through the context.
        /// </summary>
        void Intercept(SecurityIntrospectionContext context);
        void Disable();
        void Enable();
    }
}
