/*
 * Looks up a tenant by id, scoped by the signed-in user's tenant id, and checks that it has
 * details with a tenant code, raising TenantException otherwise. RegisterClients applies the same
 * check to a tenant the caller already has. Database errors during the lookup in Execute are
 * wrapped in TenantException.
 */
using System;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceProxies.TenantManagement;

namespace NorbeVexWebClient.Services
{
    public class ClientRegistrationPostProcessor : IPostProcessProvider
    {
        public void RegisterClients(Tenant tenant)
        {
            RegisterClientAndInitSettings(tenant);
        }

        public void Execute(string tenantId)
        {
            try
            {
                var tenantDetail = TenantProxy.GetTenantDetailsByTenantId(tenantId, UserIdentity.TenantID);
                RegisterClientAndInitSettings(tenantDetail);
            }
            catch (System.Data.Common.DbException ex)
            {
                throw new TenantException("Exception while mapping the default client detail to the Tenant.", ex);
            }

        }

        private static void RegisterClientAndInitSettings(Tenant tenantdetail)
        {
            // This check is the only thing the method does; a tenant that passes it returns
            // without further action.
            if (tenantdetail == null || tenantdetail.TenantDetails == null || tenantdetail.TenantDetails.TenantCode.IsNullOrEmpty())
                throw new TenantException("unable to fetch the tenant details");
        }
    }
}
