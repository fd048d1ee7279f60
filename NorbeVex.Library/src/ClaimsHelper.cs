/*
 * Reads the current thread principal's claims once, in the constructor, and copies the values of
 * six known claim types into user, tenant, name, role, logged-in tenant and session tenant
 * properties. If the thread principal is not a claims principal, every property stays null.
 */
using System;
using System.Threading;
using Microsoft.IdentityModel.Claims;
using System.Security.Principal;
using IclaimPrincipal = Microsoft.IdentityModel.Claims.IClaimsPrincipal;
namespace NorbeVex.Library
{
    internal class ClaimsHelper
    {
        public ClaimsHelper()
        {
            var claimsPrincipal = Thread.CurrentPrincipal as IclaimPrincipal;
            if (claimsPrincipal != null)
            {
                // Only the first identity's claims are read; claims on any further identities are
                // ignored.
                foreach (var claim in claimsPrincipal.Identities[0].Claims)
                {
                    if (claim.ClaimType == "http://schemas.microsoft.com/ws/2008/06/identity/claims/userid")
                    {
                        // When a claim type repeats, the last matching claim wins, because each
                        // match overwrites the property.
                        UserId = claim.Value;
                    }
                    else if (claim.ClaimType == "http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid")
                    {
                        TenantId = claim.Value;
                    }
                    else if (claim.ClaimType == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name")
                    {
                        Name = claim.Value;
                    }
                    else if (claim.ClaimType == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role")
                    {
                        // Splits on commas without trimming: "Admin,User" gives ["Admin","User"],
                        // but "Admin, User" gives ["Admin"," User"].
                        Roles = claim.Value.Split(',');
                    }
                    else if (claim.ClaimType == "http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedintenantid")
                    {
                        LoggedInUserTenantId = claim.Value;
                    }
                    else if (claim.ClaimType == "http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid")
                    {
                        SessionTenantId = claim.Value;

                    }
                }
            }
        }
        /// <summary>
        /// The constructor never fills this property; callers set it themselves.
        /// </summary>
        public string TenantCodeString { get; set; }
        public string Name { get; private set; }
        public string UserId { get; private set; }
        public string TenantId { get; private set; }
        public string[] Roles { get; private set; }
        public string LoggedInUserTenantId { get; private set; }
        public string SessionTenantId { get; private set; }
    }

}
