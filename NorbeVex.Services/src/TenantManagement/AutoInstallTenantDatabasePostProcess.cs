/*
 * Creates a per-tenant application database after provisioning and points the tenant's stored
 * application connection string at it. The constructor takes the script path and base database
 * name from app settings, with defaults. Execute loads the tenant's settings and details and puts
 * the tenant-specific database name into the script. It runs the script over the stored
 * connection, then saves the rewritten connection string through the settings DAL. Missing input
 * ends the run quietly, and exceptions go to ExceptionService.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Security;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.TenantManagement;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
    /// Class AutoInstallTenantDatabasePostProcess.
    /// </summary>
    public class AutoInstallTenantDatabasePostProcess: IPostProcessProvider
    {
        /// <summary>
        /// Exception policy name
        /// </summary>
        public const string ExceptionPolicyName = "GlobalExceptionLogger";
        /// <summary>
        /// AppDBName
        /// </summary>
        public string AppDBName;
        /// <summary>
        /// AppDBScriptFile
        /// </summary>
        public string AppDBScriptFile;

        /// <summary>
        /// Constructor
        /// </summary>
        public AutoInstallTenantDatabasePostProcess()
        {
            AppDBScriptFile = System.Configuration.ConfigurationManager.AppSettings["AppDBScriptFile"];
            AppDBName = System.Configuration.ConfigurationManager.AppSettings["AppDBName"];

            // A missing or empty setting falls back to a default; FileInfo resolves a relative
            // path against the process's current directory.
            if (string.IsNullOrEmpty(AppDBScriptFile))
            {
                AppDBScriptFile = "../DBScripts/AppScript.sql";
            }
            if (string.IsNullOrEmpty(AppDBName))
            {
                AppDBName = "CelloApp";
            }
        }

        /// <summary>
        /// Way to execute external script includes auto installation of tenant database.
        /// <remarks>
        /// TenantSettings table contains the application connection string.
        /// Rearranging the server name field to tenant code of created tenant, then the script executed in the database server.
        /// </remarks>
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        public void Execute(string tenantId)
        {
            try
            {
                FileInfo fileinfo = new FileInfo(AppDBScriptFile);
                // With no script there is nothing to install, so the tenant's settings are left
                // unchanged.
                if (!fileinfo.Exists)
                {
                    return;
                }

                ITenantSettingsDAL tenantSettingDal = DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL)) as ITenantSettingsDAL;

                TenantSetting tenantSetting = tenantSettingDal.GetTenantSettings(tenantId);

                // The connection string is the only route to the server, so a gap anywhere in this
                // chain ends the run without an error.
                if (tenantSetting == null || tenantSetting.Setting == null || tenantSetting.Setting.Attributes == null ||
                        !tenantSetting.Setting.Attributes.ContainsKey("ApplicationConnectionString"))
                {
                    return;
                }

                string appConnString = tenantSetting.Setting.Attributes["ApplicationConnectionString"];

                if (string.IsNullOrEmpty(appConnString))
                {
                    return;
                }

                TenantService tenantService = new TenantService();
                Tenant tenant = tenantService.GetTenantDetailsByTenantId(tenantId);

                if(tenant == null || tenant.TenantDetails == null)
                {
                    return;
                }

                // Example: AppDBName "CelloApp" and tenant code "T01" give "CelloApp_T01", which
                // replaces every __DBNAME__ placeholder in the script.
                string dbName = this.AppDBName + "_" + tenant.TenantDetails.TenantCodeString;

                using (StreamReader sr = fileinfo.OpenText())
                {
                    string appDBScript = sr.ReadToEnd();
                    appDBScript = appDBScript.Replace("__DBNAME__", dbName);

                    SqlConnection sqlConnection = new SqlConnection(appConnString);

                    ServerConnection con = new ServerConnection(sqlConnection);                   

                    Server server = new Server(con);
                    // The whole script is sent in one call, over the stored connection string
                    // before that string is rewritten.
                    server.ConnectionContext.ExecuteNonQuery(appDBScript);

                }

                // Each occurrence of "master" becomes the new name, so "Initial Catalog=master"
                // turns into "Initial Catalog=CelloApp_T01". The setting is saved only after the
                // script has run, so a failing script leaves it unchanged.
                appConnString = appConnString.Replace("master", dbName);
                tenantSetting.Setting.Attributes["ApplicationConnectionString"] = appConnString;

                tenantSettingDal.UpdateTenantSettings(tenantSetting);

            }
            catch (SecurityException ex)
            {
                ExceptionService.HandleException(ex, ExceptionPolicyName);
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex, ExceptionPolicyName);
            }
            catch (Exception ex)
            {
                // All three handlers do the same thing and none rethrows, so Execute returns
                // normally to its caller.
                ExceptionService.HandleException(ex, ExceptionPolicyName);
            }


        }
    }
}
