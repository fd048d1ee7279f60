/*
 * Declares a WCF contract with two operations keyed by tenant id; unlike the other contracts here,
 * neither has a web route attribute.
 */
using System.ServiceModel;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    [ServiceContract]
    public interface ITenantUserDetailsConnectionStringService
    {
        [OperationContract]
        string GetUserDetailsConnectionString(string tenantId);

        [OperationContract]
        bool IsUserDetailsConnectionStringSet(string tenantId);
    }
}
