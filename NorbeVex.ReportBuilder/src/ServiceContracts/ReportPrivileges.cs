/*
 * Builds report privilege names by joining a prefix from EntityPrivilegePrefix with the word
 * Report.
 */
using NorbeVex.Model.DataManagement;

namespace NorbeVex.ReportBuilder.ServiceContracts
{
    /// <summary>
    /// Report Privileges
    /// </summary>
    public static class ReportPrivileges
    {
        /// <summary>
        /// Each getter rebuilds the string on every read rather than caching it.
        /// </summary>
        public static string ViewReport { get { return EntityPrivilegePrefix.ViewPrefix + "Report"; } }

        public static string EditReport { get { return EntityPrivilegePrefix.EditPrefix + "Report"; } }

        public static string AddReport { get { return EntityPrivilegePrefix.AddPrefix + "Report"; } }

        public static string DeleteReport { get { return EntityPrivilegePrefix.DeletePrefix + "Report"; } }
    }
}
