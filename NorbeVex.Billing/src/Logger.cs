using System;
using System.Collections.Generic;
using NorbeVex.Library;
using System.Diagnostics;
using System.Globalization;
namespace NorbeVex.Billing
{
    #region "Logger Class"
    /// <summary>
    /// Maintains the Trace log and Exception Log for the Billing module
    /// </summary>    
    public static class Logger
    {
        #region Public Methods
        /// <summary>
        /// Trace service that can be used to trace the code for debuggin purpose.
        /// </summary>
        public static void Trace(string message, params object[] args)
        {
            // The message is used as a composite format string, so literal braces in it must be
            // doubled or formatting throws a FormatException.
            string output = string.Format(CultureInfo.CurrentCulture, message, args);
            NorbeVex.Library.LogService.Write("Billing", output);
            // The event log is optional; until Set is called, traces go only to the billing log
            // service.
            if (EventLog != null)
            {
                EventLog.WriteEntry(output, EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// Logs the exception details for the given exception to the Exception logger in the Exception log in the event viewver.
        /// This method can also be called to log operations that tries to recover -if any- from the exceptions.
        /// </summary>        
        /// <param name="ex">Exception to be logged.</param>        
        public static void Debug(System.Exception ex)
        {
            // The exception is handed to the library handler first, so it is recorded there even
            // if the event log write below fails.
            ExceptionService.HandleException(ex, "BillingExceptionLogger");
            if (EventLog != null)
            {
                EventLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Holds one log for the whole process; a later call replaces the earlier log for all
        /// threads.
        /// </summary>
        internal static void Set(EventLog log)
        {
            EventLog = log;
        }

        private static EventLog EventLog { get; set; }
        #endregion
    }
    #endregion
    #region "TestUserIdentity Class"

    /// <summary>
    /// Implements IUserIdentityProvider interface
    /// </summary>
    public class TestUserIdentity : IUserIdentityProvider
    {
        #region Fields

        /// <summary>
        /// Default roles returned by Roles; they are also the roles used to look up Privileges, so
        /// changing them changes the privileges granted.
        /// </summary>
        string[] rolesArray = new string[] { "GR$Tenant_Admin", "GR$Product_Admin" };

        /// <summary>
        /// TenantId set for the current thread.
        /// </summary>
        [ThreadStatic]
        public static string ThreadTenantId;

        /// <summary>
        /// UserId set for the current thread.
        /// </summary>
        [ThreadStatic]
        public static string ThreadUserId;

        /// <summary>
        /// WCF shared key set for the current thread.
        /// </summary>
        [ThreadStatic]
        public static string ThreadWCFSharedKey;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TestUserIdentity()
        {

        }

        #endregion

        #region IUserIdentity Interface Implementation
        /// <summary>
        /// Tenant_CodeString
        /// </summary>
        public static string Tenant_CodeString
        {
            // Falls back to "company" when the TenantCodeString app setting is missing or empty.
            get
            {
                return string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["TenantCodeString"]) ? "company" : System.Configuration.ConfigurationManager.AppSettings["TenantCodeString"];
            }
            // Assignments are ignored; the value always comes from configuration or the fallback.
            set
            {
            }
        }

        /// <summary>
        /// Sets and Gets TenantCodeString for the Current User.
        /// </summary>
        public string TenantCodeString
        {
            get
            {
                return TestUserIdentity.Tenant_CodeString;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets UserId for the Current User.
        /// </summary>
        public string UserId
        {
            get
            {
                // A value set for the current thread wins; otherwise the product admin user
                // applies, so background jobs run as that admin.
                if (!string.IsNullOrEmpty(ThreadUserId))
                    return ThreadUserId;
                return ProductAdminUserId;
            }
        }

        /// <summary>
        /// Gets TenantId for the Current User.
        /// </summary>
        public string TenantId
        {
            get
            {
                // Same thread-first rule as UserId; an empty string counts as unset and falls back
                // to the product admin tenant.
                if (!string.IsNullOrEmpty(ThreadTenantId))
                    return ThreadTenantId;
                return ProductAdminTenantId;
            }
        }

        /// <summary>
        /// Sets and Gets WCFSharedKey for the Current User.
        /// </summary>
        public string WCFSharedKey
        {
            get
            {
                // A shared key set for this thread wins over the configured product admin key.
                if (!string.IsNullOrEmpty(ThreadWCFSharedKey))
                    return ThreadWCFSharedKey;
                return ProductAdminWCFApiKey;
            }
            set { }
        }


        /// <summary>
        /// Gets or Sets Name of the Current User
        /// </summary>
        public string Name
        {
            get
            {
                // Always the product admin name, even when a thread user id is set.
                return ProductAdminUserName;
            }
            set { }
        }
        /// <summary>
        /// Roles
        /// </summary>
        public string[] Roles
        {
            get
            {
                return rolesArray;
            }
            set
            {
                rolesArray = value;
            }
        }
        /// <summary>
        /// Cached per instance after the first read, so later changes to TenantId or Roles do not
        /// refresh it.
        /// </summary>
        string[] privilige = null;

        /// <summary>
        /// Privileges
        /// </summary>
        public string[] Privileges
        {
            get
            {
                // Resolved lazily on first read; a null result from the service is stored as an
                // empty array so the lookup is not repeated.
                if (privilige == null)
                {
                    var list = ServiceLocator.Resolve<NorbeVex.ServiceContracts.AccessControlManagement.IPrivilegeService>().GetPrivilegeNames(TenantId, Roles);
                    privilige = list != null ? list.ToArray() : new string[] { };
                }
                return privilige;
            }
            // Assignments are ignored, which also makes the LoggedInUserPrivileges setter have no
            // effect.
            set
            {
            }
        }

        /// <summary>
        /// Gets Additional Properties values from the ticket.
        /// </summary>
        public Dictionary<string, string> AdditionalProperties
        {
            get { return null; }
        }

        /// <summary>
        /// Gets UserIdentity Ticket of the Current User
        /// </summary>
        public System.Security.Principal.IPrincipal Ticket
        {
            get { return null; }
        }

        public bool OnBehalfOfUser
        {
            get
            {
                return false;
            }
        }

        public string LoggedInUserId
        {
            get { return UserId; }
        }

        public string LoggedInUserTenantId
        {
            get { return TenantId; }
        }

        public string LoggedInUserName
        {
            get { return Name; }
        }

        public string[] LoggedInUserRoles
        {
            get { return Roles; }
        }

        public string[] LoggedInUserPrivileges
        {
            get { return Privileges; }
            set { Privileges = value; }
        }

        /// <summary>
        /// Session Tenant Id
        /// </summary>
        public string SessionTenantId
        {
            get { return TenantId; }
        }

        /// <summary>
        /// Session Roles
        /// </summary>
        public string[] SessionRoles
        {
            get { return Roles; }
        }

        public Dictionary<string, string> TenantSettings
        {
            get
            {
                // Looked up on every read with no caching, for the effective TenantId.
                return ServiceLocator.Resolve<NorbeVex.ServiceContracts.SettingsManagement.ITenantSettingsService>().GetTenantSettings(TenantId).Setting.Attributes;
            }
            set { }
        }
        #endregion
        /// <summary>
        /// TenantId of Product Admin: Value of the property will be taken from appconfig [key: ProductAdminTenantId] if exists.
        /// </summary>
        public static string ProductAdminTenantId = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ProductAdminTenantId"]) ? System.Configuration.ConfigurationManager.AppSettings["ProductAdminTenantId"] : "b590cd25-3093-df11-8deb-001ec9dab123";
        /// <summary>
        /// UserId of Product Admin: Value of the property will be taken from appconfig [key: ProductAdminUserId] if exists.
        /// </summary>
        public static string ProductAdminUserId = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ProductAdminUserId"]) ? System.Configuration.ConfigurationManager.AppSettings["ProductAdminUserId"] : "3398f837-b988-4708-999d-d3dfe11875b3";
        /// <summary>
        /// Username of Product Admin: Value of the property will be taken from config [key: ProductAdminUserName] if exists.
        /// </summary>
        public static string ProductAdminUserName = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ProductAdminUserName"]) ? System.Configuration.ConfigurationManager.AppSettings["ProductAdminUserName"] : "admin@tenant.example";
        /// <summary>
        /// ProductAdminWCFApiKey of Product Admin: Value of the property will be taken from config [key: ProductAdminWCFApiKey] if exists.
        /// </summary>
        public static string ProductAdminWCFApiKey = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ProductAdminWCFApiKey"]) ? System.Configuration.ConfigurationManager.AppSettings["ProductAdminWCFApiKey"] : "<WCF_API_KEY>";
    }
    #endregion
}
