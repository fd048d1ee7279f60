using System.Collections.Generic;

namespace NorbeVex.Library
{
    /// <summary>
    /// Reads the current user from the forms ticket of the thread's principal, as the SignalR
    /// helper does; the forms ticket carries no additional properties.
    /// </summary>
    public class FormsIdentityPrincipalHelper : SignalRIdentityPrincipalHelper
    {
        public Dictionary<string, string> AdditionalProperties { get; private set; }

        public string TenantCodeString { get; set; }
    }
}
