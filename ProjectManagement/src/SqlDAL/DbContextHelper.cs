/*
 * Creates ProjectManagementModelContext instances bound to the ProjectModuleConnectionString
 * connection name, forwarding the entity, permission and tenant-scope options unchanged.
 */
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.UserManagement;

namespace ProjectManagement.SqlDAL
{
    public static class DbContextHelper
    {
        public static ProjectManagement.Model.ProjectManagementModelContext GetContext(string _metadata, string entityId = null, string permission = null, bool applyTenantScope = false, bool autoTenantIsolation = true, bool elevatePrivilege = false)
        {
            // The constructor takes permission before entityId, the reverse of this method's
            // parameter order.
            return new ProjectManagement.Model.ProjectManagementModelContext("ProjectModuleConnectionString", _metadata, permission, entityId, applyTenantScope, autoTenantIsolation, elevatePrivilege);
        }

        public static ProjectManagement.Model.ProjectManagementModelContext GetContext<T>(string entityId = null, string permission = null, bool applyTenantScope = false, bool autoTenantIsolation = true, bool elevatePrivilege = false)
        {
            // Builds Entity Framework metadata paths to the csdl, ssdl and msl resources named
            // Model.ProjectManagementModel in T's assembly; T only selects the assembly.
            var _metadata = string.Format("res://{0}/{1}.csdl|res://{0}/{1}.ssdl|res://{0}/{1}.msl", typeof(T).Assembly.FullName, "Model.ProjectManagementModel");
            return new ProjectManagement.Model.ProjectManagementModelContext("ProjectModuleConnectionString", _metadata, permission, entityId, applyTenantScope, autoTenantIsolation, elevatePrivilege);
        }
    }
}
