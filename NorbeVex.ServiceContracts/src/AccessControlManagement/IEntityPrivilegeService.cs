using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// The privileges of entities that the current tenant has.
    /// </summary>
    [ServiceContract]
    public interface IEntityPrivilegeService
    {
        /// <summary>
        /// Gets the privileges of each entity; keyed by entity identifier, then privilege identifier.
        /// </summary>
        [OperationContract]
        Dictionary<string, Dictionary<string, EntityPrivilege>> GetAllEntityPrivileges(string[] entityIds);

        /// <summary>
        /// Gets the privileges of the entity; keyed by privilege identifier.
        /// </summary>
        [OperationContract]
        Dictionary<string, EntityPrivilege> GetEntityPrivileges(string entityId);
    }
}
