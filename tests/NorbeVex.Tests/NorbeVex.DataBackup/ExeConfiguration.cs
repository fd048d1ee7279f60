using System;
using System.Configuration;
using System.Reflection;
using System.Web.Util;

namespace NorbeVex.Tests.DataBackup
{
    /// <summary>
    /// Under Mono, the first HttpUtility.UrlEncode of the process (the REST API client's tests make
    /// one) reads the encoder from System.Web's configuration, which starts the web runtime and
    /// puts the web configuration in place of the test assembly's config for the rest of the
    /// process: the DALs lose their connection strings. This puts the test config back when that
    /// happened, and sets the encoder so that it does not happen later.
    /// </summary>
    internal static class ExeConfiguration
    {
        /// <summary>The tenant the backup and partition tests sign in as; App.config holds its services.</summary>
        public const string TenantId = "a0000000-0000-0000-0000-000000000016";

        public static bool Restore()
        {
            HttpEncoder.Current = new HttpEncoder();
            FieldInfo field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            Type client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
            object current = field == null ? null : field.GetValue(null);
            if (client != null && current != null && !client.IsInstanceOfType(current))
            {
                field.SetValue(null, Activator.CreateInstance(client, true));
            }

            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"] != null;
        }
    }
}
