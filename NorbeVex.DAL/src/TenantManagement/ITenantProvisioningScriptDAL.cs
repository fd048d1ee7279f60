namespace NorbeVex.DAL.TenantManagement
{
    /// <summary>
    /// TenantProvisioning Script DAL
    /// </summary>
    public interface ITenantProvisioningScriptDAL
    {
        /// <summary>
        /// Copies the global roles.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        void CopyGlobalRoles(string tenantId);

        /// <summary>
        /// Copies the global pickuplists.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        void CopyGlobalPickuplists(string tenantId);

        /// <summary>
        /// Copies the event templates.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        void CopyEventTemplates(string tenantId);

        /// <summary>
        /// Copies the notification templates.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        void CopyNotificationTemplates(string tenantId);
    }
}
