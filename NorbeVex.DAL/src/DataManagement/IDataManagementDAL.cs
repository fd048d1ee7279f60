using System.Collections.Generic;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.DAL.DataManagement
{
    /// <summary>
    /// Contract for reading an entity's data as key-value string pairs within one tenant, driven by
    /// the passed EntityMetaData.
    /// </summary>
    public interface IDataManagementDAL
    {
        /// <summary>
        /// Gets the entity key value pair.
        /// </summary>
        /// <param name="entityMetaData">The entity meta data.</param>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <returns>EntityKeyValuePair </returns>
        Dictionary<string, string> GetEntityKeyValuePair(EntityMetaData entityMetaData, string tenantIdentifier);
    }
}
