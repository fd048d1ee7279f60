/*
 * Holds one process-wide LogSession for engine logging, and hands out tenant-tagged sessions built
 * on that session's Log, so entries can be counted, listed or cleared through this class.
 */
using NorbeVex.Rules.Utils;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// All engine level logging happens through this instance.
    /// </summary>
    public static class RuleAudit
    {
        private static LogSession GlobalSession { get; set; }

        private static string _moduleName = "Rules";
        public static string ModuleName
        {
            get { return _moduleName; }
            set
            {
                _moduleName = value;
            }
        }

        /// <summary>
        /// The static constructor calls Initialise, so GlobalLog is set before any member is used.
        /// Calling Initialise again replaces the global session, and sessions handed out afterwards
        /// are built on the new one's Log.
        /// </summary>
        static RuleAudit()
        {
            Initialise();
        }

        public static void Initialise()
        {
            ModuleName = "Rules";
            GlobalSession = new LogSession(null);
            GlobalSession.ModuleName = ModuleName;

        }

        public static LogSession GetSession(string tenantId = null)
        {
            // Builds the new session on GlobalSession.Log rather than creating a separate log, and
            // tags it with the given tenant and the current module name.
            return new LogSession(GlobalSession.Log) { TenantId = tenantId, ModuleName = ModuleName };
        }

        private static LogEntryCollection Entries
        {
            get
            {
                if (GlobalSession == null || GlobalSession.Log == null)
                {
                    return null;
                }
                else
                {
                    return GlobalSession.Log.Entries;
                }
            }
        }

        public static bool HasEntries
        {
            get
            {
                // Gives false rather than throwing when the global session or its log is missing.
                return Entries != null ? Entries.Count > 0 : false;
            }
        }

        public static void ClearEntries()
        {
            Entries.Clear();
        }

        public static List<LogEntry> ToList(string tenantId = null)
        {
            return Entries.ToList(ModuleName, tenantId);
        }

        public static LogSession GlobalLog
        {
            get { return GlobalSession; }
        }
    }

}
