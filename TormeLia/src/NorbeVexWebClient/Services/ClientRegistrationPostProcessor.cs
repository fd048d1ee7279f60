/*
 * Checks a tenant after it is created, as an IPostProcessProvider. Execute loads the tenant by id
 * through TenantProxy, and RegisterClients takes a tenant that is already loaded. Both pass the
 * tenant to the same check, which throws TenantException when required details are absent.
 */
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using System.Data.Common;

namespace NorbeVexWebClient.Services
{
	public class ClientRegistrationPostProcessor : IPostProcessProvider
	{
		#region Public methods

       /// <summary>
       /// TO Register Clients
       /// </summary>
       /// <param name="tenant">Tenant Model</param>
		public void RegisterClients(Tenant tenant)
		{
			RegisterClientAndInitSettings(tenant);
		}
        /// <summary>
        /// Execute Method
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
		public void Execute(string tenantId)
		{
			try
			{
				// The lookup also passes the current user's tenant id from UserIdentity.
				Tenant tenant = TenantProxy.GetTenantDetailsByTenantId(tenantId, NorbeVex.Library.UserIdentity.TenantID);
				RegisterClientAndInitSettings(tenant);
			}
			catch (DbException exp)
			{
                // Only DbException is wrapped here; a TenantException thrown by the check
                // propagates unchanged.
                throw new TenantException("Exception while mapping the default client detail to the Tenant.", exp);
			}
		}

		#endregion

		#region Private methods
        /// <summary>
        /// Register Client And Initialization of Setting
        /// </summary>
        /// <param name="tenantdetail">tenant model</param>
		private static void RegisterClientAndInitSettings(Tenant tenantdetail)
		{
			// Returns without effect only when the tenant, its TenantDetails and a non-empty
			// TenantCode all exist; the method does nothing beyond this check.
			if (tenantdetail == null || tenantdetail.TenantDetails==null || string.IsNullOrEmpty(tenantdetail.TenantDetails.TenantCode))
				throw new TenantException("unable to fetch the tenant details");
		}
		#endregion
	}
}
