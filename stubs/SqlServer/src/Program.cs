// Stand-in for SQL Server (the NorbeVex back end's database server cannot run here): listens on
// 127.0.0.1 at the port of its settings, loads the T-SQL of the repository's Database/ folder into
// a fresh SQLite database and serves the TDS protocol until it is stopped.
// Settings (App.config appSettings, overridden by the command line):
//   --port N (Port, default 1433), --database FILE (DatabaseFile), --schema FOLDER (SchemaFolder).
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = int.Parse(Setting(args, "port", "Port") ?? "1433");
            string database = Setting(args, "database", "DatabaseFile");
            string schema = Setting(args, "schema", "SchemaFolder") ?? FindSchemaFolder(AppDomain.CurrentDomain.BaseDirectory);
            if (string.IsNullOrEmpty(database))
            {
                database = Path.Combine(Path.GetTempPath(), "norbevex-sqlserver-" + port + ".db");
            }

            SqlEngine.CreateDatabase(database, schema);
            using (var server = new TdsServer(port, database))
            {
                server.Start();
                Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port + " (database " + database + ", schema " + (schema ?? "none") + ")");
                Thread.Sleep(Timeout.Infinite);
            }

            return 0;
        }

        /// <summary>The nearest Database/ folder holding .sql files above the given directory.</summary>
        public static string FindSchemaFolder(string start)
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Database");
                if (Directory.Exists(candidate) && Directory.GetFiles(candidate, "*.sql").Length > 0)
                {
                    return candidate;
                }
            }

            return null;
        }

        private static string Setting(string[] args, string option, string key)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--" + option)
                {
                    return args[i + 1];
                }
            }

            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
