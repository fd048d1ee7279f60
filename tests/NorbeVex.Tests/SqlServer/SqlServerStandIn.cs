using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace NorbeVex.Tests.SqlServer
{
    /// <summary>
    /// One SQL Server stand-in (stubs/SqlServer) for the test run: a fresh database with the
    /// repository's Database/ scripts, listening on 127.0.0.1 at the port of the config's
    /// NorbeVexConnectionString (the one the DALs use), else on a free port.
    /// </summary>
    public static class SqlServerStandIn
    {
        private static readonly Lazy<string> connectionString = new Lazy<string>(Start);

        public static string ConnectionString
        {
            get { return connectionString.Value; }
        }

        /// <summary>Runs a statement with its one parameter @p (null when none) on the stand-in and returns its first value as text.</summary>
        public static string Scalar(string sql, string parameter = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@p", (object)parameter ?? DBNull.Value);
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        private static string Start()
        {
            string file = Path.Combine(Path.GetTempPath(), "norbevex-tests-" + Process.GetCurrentProcess().Id + ".db");
            global::SqlServer.SqlEngine.CreateDatabase(file, global::SqlServer.Program.FindSchemaFolder(AppDomain.CurrentDomain.BaseDirectory));
            var configured = ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
            var port = configured == null ? null : Regex.Match(configured.ConnectionString, @"127\.0\.0\.1,(\d+)");
            global::SqlServer.TdsServer server;
            for (int attempt = 0; ; attempt++)
            {
                server = new global::SqlServer.TdsServer(port != null && port.Success ? int.Parse(port.Groups[1].Value) : 0, file);
                try
                {
                    server.Start();
                    break;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    // Another test run on this machine holds the configured port for its duration.
                    if (attempt == 120) throw;
                    System.Threading.Thread.Sleep(500);
                }
            }

            return port != null && port.Success ? configured.ConnectionString : "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=NorbeVex;User ID=sa;Password=x";
        }
    }
}
