using System;
using System.Data.Common;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
	/// This class provides post processing solution to tenant provisioning for pickup types
	/// </summary>
	public class CopyGlobalPickupListValuesPostProcessor : NorbeVex.Library.IPostProcessProvider
	{
		/// <summary>
		/// Performs Post processing for global picklist
		/// </summary>
		/// <param name="tenantId">Tenant Id</param> 
		public void Execute(string tenantId)
		{
			try
			{
				// Database failures surface as a TenantException carrying the original error as
				// its inner exception. Other exception types are not caught here.
				ITenantProvisioningScriptDAL tpsDAL = DALImplementationFactory.Resolve<ITenantProvisioningScriptDAL>();
				tpsDAL.CopyGlobalPickuplists(tenantId);
			}
			catch (DbException ex)
			{
				throw new TenantException("Exception while assigning the default pickup list values to Tenant.", ex);
			}
		}
	}
}
