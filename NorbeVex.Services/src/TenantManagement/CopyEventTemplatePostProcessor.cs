using System;
using System.Data.Common;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
	/// This class provides post processing solution to tenant provisioning for event templates
	/// </summary>
	public class CopyEventTemplatePostProcessor : NorbeVex.Library.IPostProcessProvider
	{
		/// <summary>
		/// performs the post processing
		/// </summary>
		/// <param name="tenantId">tenant id</param>
		public void Execute(string tenantId)
		{
			try
			{
				// Only DbException is wrapped in a TenantException; any other exception goes to
				// the caller as it is.
				ITenantProvisioningScriptDAL tpsDAL = DALImplementationFactory.Resolve<ITenantProvisioningScriptDAL>();
				tpsDAL.CopyEventTemplates(tenantId);
			}
			catch (DbException ex)
			{
				throw new TenantException("Exception while copying event templates.", ex);
			}
		}
	}
}
