/*
 * Returns the current user's stratified tenant keys as one quoted, comma-separated string, fetched
 * on each call from an ITenantService resolved through ServiceLocator. Both overloads do the same
 * work; the entity-based one ignores entityId and privilegeName.
 */
namespace NorbeVex.Services.GlobalVariableManagement
{
    using NorbeVex.Library;
    using NorbeVex.ServiceContracts.GlobalVariableManagement;
    using NorbeVex.ServiceContracts.TenantManagement;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;

    /// <summary>
    /// StratifiedTenantsGV Business Logic class
    /// </summary>
    public class StratifiedTenantsGV : IEntityBasedGlobalVariableProvider
    {
        /// <summary>
        /// Gets the global variable value.
        /// </summary>
        /// <returns></returns>
        public object GetGlobalVariableValue()
        {
            string userId = UserIdentity.UserId;
            string userTenantId = UserIdentity.TenantID;

            ITenantService iTenantservice = ServiceLocator.Resolve<ITenantService>();

            Dictionary<string, NorbeVex.Model.TenantManagement.TenantDetails> tenants = iTenantservice.GetStratifiedTenantsByUser(userId, userTenantId);

            // Null when no tenants come back, which GlobalVariableManager treats as an empty
            // value.
            if (tenants == null || tenants.Count < 1)
                return null;

            // Keys "T1" and "T2" become "'T1','T2'", with quotes around each key and commas only
            // between keys.
            return string.Format("'{0}'", string.Join("','", tenants.Keys));
        }

        [OperationContract]
        public object GetGlobalVariableValue(string entityId, string privilegeName)
        {
            string userId = UserIdentity.UserId;
            string userTenantId = UserIdentity.TenantID;

            ITenantService iTenantservice = ServiceLocator.Resolve<ITenantService>();

            Dictionary<string, NorbeVex.Model.TenantManagement.TenantDetails> tenants = iTenantservice.GetStratifiedTenantsByUser(userId, userTenantId);

            if (tenants == null || tenants.Count < 1)
                return null;

            // Same result as the parameterless overload, whatever arguments are passed.
            return string.Format("'{0}'", string.Join("','", tenants.Keys));
        }
    }
}
