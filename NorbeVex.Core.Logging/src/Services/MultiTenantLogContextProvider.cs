/*
 * Fills log4net context properties so that log layouts can show where, and for whom, an event was
 * written. Each InitContext call writes app domain, process, machine and thread values into both
 * the global context, which all threads share, and the logical thread context of the calling flow.
 * User and tenant details go only into the logical thread context, and only when the current
 * principal is authenticated.
 */
using NorbeVex.Library;
using log4net;
using GlobalContext = log4net.GlobalContext;
using log4net.Util;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Threading;

namespace NorbeVex.Core.Logging.Services
{
    /// <summary>
    /// Multi Tenant Log Context Provider
    /// </summary>
    /// <seealso cref="NorbeVex.Library.Logging.IMultiTenantLogContext" />
    public class MultiTenantLogContextProvider : NorbeVex.Library.Logging.IMultiTenantLogContext
    {
        const string DefaultCategory = "DefaultLogger";

        /// <summary>
        /// Property keys that layouts must match exactly; note that processId is stored under the
        /// key "processID".
        /// </summary>
        const string appDomainName = "appDomainName";
        const string eventId = "eventId";
        const string processName = "processName";
        const string machineName = "machineName";
        const string threadId = "threadId";
        const string processId = "processID";
        const string threadName = "threadName";
        const string priority = "priority";
        const string Severity = "severity";

        /// <summary>
        /// Inits the context.
        /// </summary>
        public void InitContext()
        {
            // initialize context properties
            GlobalContext.Properties[appDomainName] = LogicalThreadContext.Properties[appDomainName] =
                AppDomain.CurrentDomain.FriendlyName;
            // eventId is reset to 0 on every call.
            GlobalContext.Properties[eventId] = LogicalThreadContext.Properties[eventId] = 0;

            Process currentProcess = Process.GetCurrentProcess();
            if (currentProcess != null)
            {
                GlobalContext.Properties[machineName] = LogicalThreadContext.Properties[machineName] =
                    currentProcess.MachineName;
                GlobalContext.Properties[processName] = LogicalThreadContext.Properties[processName] =
                    currentProcess.ProcessName;
                // The process ID is stored as a string, while threadId below is stored as an int.
                GlobalContext.Properties[processId] = LogicalThreadContext.Properties[processId] =
                    currentProcess.Id.ToString();
            }

            GlobalContext.Properties[threadId] = LogicalThreadContext.Properties[threadId] =
                Thread.CurrentThread.ManagedThreadId;

            // threadName is set to an empty string rather than to the thread's Name.
            GlobalContext.Properties[threadName] = LogicalThreadContext.Properties[threadName] = string.Empty;

            // When the principal is not authenticated, the user keys are left as they are, not
            // removed.
            if (Thread.CurrentPrincipal.Identity != null && Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                // A missing user or tenant ID falls back to the all-zero GUID string.
                LogicalThreadContext.Properties["userId"] = !string.IsNullOrEmpty(UserIdentity.UserId) ? UserIdentity.UserId : Guid.Empty.ToString();
                LogicalThreadContext.Properties["tenantId"] = !string.IsNullOrEmpty(UserIdentity.TenantID) ? UserIdentity.TenantID : Guid.Empty.ToString();
                LogicalThreadContext.Properties["sessionTenantId"] = UserIdentity.SessionTenantID;
                // Roles and privileges are joined with commas, so ["a","b"] gives "a,b"; a null or
                // empty array gives an empty string.
                LogicalThreadContext.Properties["roles"] = (UserIdentity.Roles != null && UserIdentity.Roles.Length > 0) ? string.Join(",", UserIdentity.Roles) : string.Empty;
                LogicalThreadContext.Properties["privileges"] = (UserIdentity.Privileges != null && UserIdentity.Privileges.Length > 0) ? string.Join(",", UserIdentity.Privileges) : string.Empty;
                // TenantSettings is stored as JSON text.
                LogicalThreadContext.Properties["tenantSettings"] = JsonConvert.SerializeObject(UserIdentity.TenantSettings);
            }
        }
    }
}
