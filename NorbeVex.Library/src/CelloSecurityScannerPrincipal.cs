/*
 * A principal with a name, its own tenant ID and a target tenant ID that takes its identity from
 * whatever principal the current thread holds at the time of the call.
 */
using System.Security.Principal;
using System.Threading;

namespace NorbeVex.Library
{
    public class CelloSecurityScannerPrincipal : IPrincipal
    {
        public CelloSecurityScannerPrincipal(string name, string tenantId, string targetTenantId)
        {
            this.Name = name;
            this.TargetTenantId = targetTenantId;
            this.TenantId = tenantId;
        }

        public IIdentity Identity { 
            get { return Thread.CurrentPrincipal.Identity; }
        }

        public bool IsInRole(string role)
        {
            // Never grants a role, so any role-based check against this principal fails.
            return false;
        }

        public string Name { get; private set; }
        public string TargetTenantId { get; private set; }
        public string TenantId { get; private set; }
    }
}
