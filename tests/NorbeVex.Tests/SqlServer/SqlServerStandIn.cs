using System;
using System.Diagnostics;
using System.IO;

namespace NorbeVex.Tests.SqlServer
{
    /// <summary>
    /// One SQL Server stand-in (stubs/SqlServer) for the test run: a fresh database with the
    /// repository's Database/ scripts, listening on a free port of 127.0.0.1.
    /// </summary>
    public static class SqlServerStandIn
    {
        private static readonly Lazy<string> connectionString = new Lazy<string>(Start);

        public static string ConnectionString
        {
            get { return connectionString.Value; }
        }

        private static string Start()
        {
            string file = Path.Combine(Path.GetTempPath(), "norbevex-tests-" + Process.GetCurrentProcess().Id + ".db");
            global::SqlServer.SqlEngine.CreateDatabase(file, global::SqlServer.Program.FindSchemaFolder(AppDomain.CurrentDomain.BaseDirectory));
            var server = new global::SqlServer.TdsServer(0, file);
            server.Start();
            return "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=NorbeVex;User ID=sa;Password=x";
        }
    }
}
