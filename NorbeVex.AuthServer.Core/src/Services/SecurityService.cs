using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceProxies.UserManagement;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// What the sign-in asks of a company and its users: a company's settings (its logos,
    /// pricing flags, requesting provider), the users an e-mail address belongs to, and the
    /// execution context of the call in progress.
    /// </summary>
    public class SecurityService
    {
        /// <summary>
        /// The logical call context slot the current call's execution context is kept in.
        /// </summary>
        public const string ExecutionContextSlot = "NorbeVexExecutionContext";

        /// <summary>
        /// A setting of the company with the given code; "root" or no code names the product admin
        /// tenant. Null when the company or the setting is unknown.
        /// </summary>
        public string GetCompanyModuleSetting(string companyCode, string key)
        {
            var tenantId = string.IsNullOrEmpty(companyCode) || companyCode.EqualsIgnoreCase("root")
                ? ProductAdminConstants.ProductAdminTenantId
                : ServiceLocator.Resolve<ITenantService>().GetTenantIdFromTenantCode(companyCode);
            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            var settings = ServiceLocator.Resolve<IClientSettingsService>().Get(tenantId);
            return settings == null ? null : settings.GetValue(key);
        }

        /// <summary>
        /// The user the e-mail address belongs to, as user id to user name; empty when no user
        /// has it.
        /// </summary>
        public Dictionary<string, string> GetClaimBasedOpenIDUser(string email)
        {
            var users = new Dictionary<string, string>();
            var userId = UserDetailsProxy.GetUserIdByEmailId(email);
            if (!string.IsNullOrEmpty(userId))
            {
                var details = UserDetailsProxy.GetUserDetailsByUserId(userId);
                if (details != null && details.MembershipDetails != null)
                {
                    users[userId] = details.MembershipDetails.UserName;
                }
            }

            return users;
        }

        /// <summary>
        /// Keeps the execution context (request URL, the user's claims) for the rest of the call.
        /// </summary>
        public void SetExecutionContext(NorbeVexExecutionContext executionContext)
        {
            CallContext.LogicalSetData(ExecutionContextSlot, executionContext);
        }
    }
}
