using NorbeVex.Model.AccessControlManagement;
using System.Collections.Generic;

namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// Data Access Layer interface
    /// </summary>
    public interface IEntityDataScopeDAL
    {
        /// <summary>
        /// Gets the entity based data scope.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="dataScopeName">Name of the data scope.</param>
        /// <returns>entity based data scope</returns>
        EntityBasedDataScope GetEntityBasedDataScope(string entityIdentifier, string dataScopeName);

        /// <summary>
        /// Gets the data scope.
        /// </summary>
        /// <param name="dataScopeName">Name of the data scope.</param>
        /// <returns>returns the data scope</returns>
        DataScope GetDataScope(string dataScopeName);

        /// <summary>
        /// Gets all data scope.
        /// </summary>
        /// <returns>returns the Data scope List based on tenant</returns>
        List<DataScope> GetAllDataScope();
    }
}
