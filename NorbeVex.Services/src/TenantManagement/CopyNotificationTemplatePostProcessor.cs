using System;
using System.Data.Common;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
	/// This class provides post processing solution to tenant provisioning for notification templates
	/// </summary>
	public class CopyNotificationTemplatePostProcessor : NorbeVex.Library.IPostProcessProvider
	{
		/// <summary>
		/// performs Post processing for notification template
		/// </summary>
		/// <param name="tenantId">Tenant Id</param>
		public void Execute(string tenantId)
		{
			try
			{
				// Only DbException is wrapped, with the notification-specific message, and any
				// other exception reaches the caller unchanged.
				ITenantProvisioningScriptDAL tpsDAL = DALImplementationFactory.Resolve<ITenantProvisioningScriptDAL>();
				tpsDAL.CopyNotificationTemplates(tenantId);
			}
			catch (DbException ex)
			{
				throw new TenantException("Exception while copying notification templates.", ex);
			}
		}
	}
}
