using System.Security.Principal;
namespace NorbeVex.Library
{
    /// <summary>
    /// Provides methods to manage process to execute after certain operation.
    /// </summary>
    public interface IPostProcessProvider
    {
        /// <summary>
        /// Executes the specified operation.
        /// </summary>
        /// <param name="tenantId">The Tenant identifier.</param>
        void Execute(string tenantId);
    }
}
