/*
 * Extends GenericIdentity with tenant and user IDs; the user name and the authentication type,
 * which defaults to "Basic", go to the base class.
 */
using System.Security.Principal;

namespace NorbeVex.Library
{
    public class CelloIdentity : GenericIdentity
    {
        public CelloIdentity(string tenantId, string userId, string userName, string type = "Basic")
            : base(userName, type) 
        {
            TenantId = tenantId;
            UserId = userId;
        }

        public string TenantId { get; set; }
        public string UserId { get; set; }
    }
}
