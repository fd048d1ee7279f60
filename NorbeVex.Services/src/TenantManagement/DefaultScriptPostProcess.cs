using System;
using System.Data.Common;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
	/// This class provides post processing solution to tenant provisioning for Roles and Previleges
	/// </summary>
	public class DefaultScriptPostProcess : NorbeVex.Library.IPostProcessProvider
	{
		/// <summary>
		/// performs the post processing to create new roles and previleges for the given tenant
		/// </summary>
		/// <param name="tenantId">tenant id</param>
		public void Execute(string tenantId)
		{
			try
			{
				ITenantProvisioningScriptDAL tpsDAL = DALImplementationFactory.Resolve<ITenantProvisioningScriptDAL>();
				tpsDAL.CopyGlobalRoles(tenantId);
			}
			catch (DbException ex)
			{
				throw new TenantException("Exception while assigning the default privileges to Tenant.", ex);
			}
		}
	}
}
