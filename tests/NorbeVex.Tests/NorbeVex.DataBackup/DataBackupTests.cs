/*
 * Each test runs a backup request end to end: the request is stored through BackupRequestProxy,
 * BackupEngine.Process is run, and the request is read back with its status and exception text.
 * Source rows come from the database at SqlServerStandIn.ConnectionString. Destinations are files
 * in a temporary folder or separate in-process TDS servers that start on first use. Every test
 * inserts its own tenants under fresh Guids, so rows from other tests or runs do not collide.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using NorbeVex.Library;
using NorbeVex.DataBackup.Model;
using NorbeVex.DataBackup.ServiceProxy;
using NorbeVex.DataBackup.Services;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.DataBackup
{
    /// <summary>
    /// Backup requests through the proxy and the backup engine: a tenant's rows are read from the
    /// SQL Server stand-in of the tests and written to a second stand-in, or to files.
    /// </summary>
    public class DataBackupTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test first restores the configuration
        /// and stops at once if the connection string is missing. It then sets the current
        /// principal to the configured tenant with a new user id, and the backup calls run under
        /// that identity.
        /// </summary>
        public DataBackupTests()
        {
            Assert.True(ExeConfiguration.Restore());
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(ExeConfiguration.TenantId, Guid.NewGuid().ToString(), "backup-admin"), new string[0]);
        }

        /// <summary>
        /// Lazy starts the destination server at most once per process, on first use. Its database
        /// is built from the schema folder found from the test output directory.
        /// </summary>
        private static readonly Lazy<int> DestinationPort = new Lazy<int>(() => StartServer("backup", global::SqlServer.Program.FindSchemaFolder(AppDomain.CurrentDomain.BaseDirectory)));

        /// <summary>
        /// This server gets an empty schema folder, so its database has no tables, and the failure
        /// test relies on that.
        /// </summary>
        private static readonly Lazy<int> EmptyServerPort = new Lazy<int>(() => StartServer("backup-empty", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "norbevex-empty-schema")).FullName));

        /// <summary>
        /// The database file name includes the server name and the current process id, so
        /// concurrent runs do not share a file. Port 0 is passed, and Port is read after Start, so
        /// the caller gets the port the server actually listens on.
        /// </summary>
        private static int StartServer(string name, string schemaFolder)
        {
            string file = Path.Combine(Path.GetTempPath(), "norbevex-" + name + "-" + Process.GetCurrentProcess().Id + ".db");
            global::SqlServer.SqlEngine.CreateDatabase(file, schemaFolder);
            var server = new global::SqlServer.TdsServer(0, file);
            server.Start();
            return server.Port;
        }

        private static object Execute(string connectionString, string sql, params object[] nameValues)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < nameValues.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
                }

                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Each activation gets a new tenant Guid, which lets a test tell its rows apart from
        /// everything else in the source table.
        /// </summary>
        private static Guid AddActivation(string key)
        {
            Guid tenant = Guid.NewGuid();
            Execute(SqlServerStandIn.ConnectionString, "INSERT INTO TenantActivationDetails (Id, TenantId, ActivationKey) VALUES (@id, @tenant, @key)", "@id", Guid.NewGuid(), "@tenant", tenant, "@key", key);
            return tenant;
        }

        /// <summary>
        /// The destination type comes from the destination's class: FileBackupDestination maps to
        /// File, and anything else, null included, maps to Database.
        /// </summary>
        private static BackupRequest Request(Guid tenant, IBackupDestination destination)
        {
            return new BackupRequest
            {
                Source = SqlServerStandIn.ConnectionString,
                PrimaryTenantId = tenant.ToString(),
                TenantIds = new[] { tenant.ToString() },
                DestinationType = destination is FileBackupDestination ? BackupDestinationType.File : BackupDestinationType.Database,
                DestinationDetails = destination,
                BackupMode = BackupMode.TenantSpecific,
                RequestBy = "backup-admin"
            };
        }

        private static DBBackupDestination Database(int port)
        {
            // ServerName uses SQL Server's host,port form, so the client connects to the chosen
            // port. The tests that pass port 1 never run the engine, so nothing connects to it.
            return new DBBackupDestination { ServerName = "127.0.0.1," + port, DBName = "NorbeVex", UserName = "sa", Password = "x" };
        }

        /// <summary>
        /// Create, process and read back happen in this order within one call.
        /// </summary>
        private static BackupRequest Run(BackupRequest request)
        {
            string id = BackupRequestProxy.CreateBackupRequest(request);
            BackupEngine.Process();
            return BackupRequestProxy.GetBackupRequestDetails(id);
        }

        [Fact]
        public void TenantsRowsAreCopiedIntoTheDestinationDatabase()
        {
            Guid tenant = AddActivation("mine");
            Guid other = AddActivation("theirs");

            BackupRequest done = Run(Request(tenant, Database(DestinationPort.Value)));

            // The exception text is passed as the assertion message, so a failure shows why the
            // backup failed.
            Assert.True(done.BackupStatus == BackupStatus.Completed, done.ExceptionDetails);
            string destination = "Data Source=127.0.0.1," + DestinationPort.Value + ";Initial Catalog=NorbeVex;User ID=sa;Password=x";
            Assert.Equal("mine", Execute(destination, "SELECT ActivationKey FROM TenantActivationDetails WHERE TenantId = @tenant", "@tenant", tenant));
            // Only the requested tenant's row reaches the destination, and the other tenant's
            // count there is zero.
            Assert.Equal(0, Convert.ToInt32(Execute(destination, "SELECT COUNT(*) FROM TenantActivationDetails WHERE TenantId = @tenant", "@tenant", other)));
        }

        [Fact]
        public void TenantsRowsAreExportedAsInsertScripts()
        {
            Guid tenant = AddActivation("it's exported");
            AddActivation("not exported");
            // A new folder name on each run keeps leftover exports from earlier runs out of the
            // check.
            string folder = Path.Combine(Path.GetTempPath(), "norbevex-backup-files-" + Guid.NewGuid().ToString("N"));

            BackupRequest done = Run(Request(tenant, new FileBackupDestination { FilePath = folder, DataFormat = ExportDataFormat.SQL }));

            Assert.True(done.BackupStatus == BackupStatus.Completed, done.ExceptionDetails);
            // The file name is the schema and table joined by an underscore, with the format name
            // as extension. A single line means exactly one row was exported.
            string[] lines = File.ReadAllLines(Path.Combine(folder, "dbo_TenantActivationDetails.SQL"));
            Assert.Equal(1, lines.Length);
            Assert.StartsWith("INSERT INTO [dbo].[TenantActivationDetails] VALUES (", lines[0]);
            // The apostrophe in the key is doubled, as T-SQL literals require, and the quoted
            // tenant Guid comes right before it.
            Assert.Contains("'" + tenant + "','it''s exported'", lines[0]);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FailedBackupIsMarkedErroredWithItsException()
        {
            // The destination database has no tables, so the copy fails, and the recorded
            // exception should name the missing table.
            BackupRequest done = Run(Request(AddActivation("no table to go to"), Database(EmptyServerPort.Value)));

            Assert.Equal(BackupStatus.Errored, done.BackupStatus);
            Assert.Contains("TenantActivationDetails", done.ExceptionDetails);
        }

        [Fact]
        public void OnlyANewRequestCanBeCanceled()
        {
            string id = BackupRequestProxy.CreateBackupRequest(Request(Guid.NewGuid(), Database(1)));

            // A new request can be canceled once. A second cancel and a cancel for an unknown id
            // both return false.
            Assert.True(BackupRequestProxy.CancelBackupRequest(id));
            Assert.Equal(BackupStatus.Canceled, BackupRequestProxy.GetBackupRequestDetails(id).BackupStatus);
            Assert.False(BackupRequestProxy.CancelBackupRequest(id));
            Assert.False(BackupRequestProxy.CancelBackupRequest(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void RequestNeedsTenantsAndADestination()
        {
            BackupRequest noTenants = Request(Guid.NewGuid(), Database(1));
            noTenants.TenantIds = new string[0];
            // An empty tenant list is rejected when the request is created, before anything is
            // stored.
            Assert.Throws<ArgumentException>(() => BackupRequestProxy.CreateBackupRequest(noTenants));

            // A null destination falls through to the Database type in Request, and creation must
            // still reject it.
            BackupRequest noDestination = Request(Guid.NewGuid(), null);
            Assert.Throws<ArgumentException>(() => BackupRequestProxy.CreateBackupRequest(noDestination));
        }

        [Fact]
        public void SearchPagesTheMatchesAndCountsThemAll()
        {
            Guid tenant = Guid.NewGuid();
            // Three requests for one tenant are all canceled, so the search by tenant and status
            // finds exactly these three.
            string[] ids = Enumerable.Range(0, 3).Select(i => BackupRequestProxy.CreateBackupRequest(Request(tenant, Database(1)))).ToArray();
            BackupRequestProxy.UpdateRequestStatus(ids, BackupStatus.Canceled);

            // With 3 matches and a page size of 2, page 2 holds only the third match, while
            // TotalCount still counts all 3.
            BackupRequestSearchResult page = BackupRequestProxy.SearchBackupRequest(new BackupRequestSearchCondition { PrimaryTenantId = tenant.ToString(), BackupStatus = BackupStatus.Canceled, PageNo = 2, PageSize = 2 });

            Assert.Equal(3, page.TotalCount);
            Assert.Single(page.Result);
            Assert.Contains(page.Result.Keys.Single(), ids);
            // The destination comes back as a DBBackupDestination instance, not as a more general
            // type.
            Assert.Equal(new DBBackupDestination().GetType(), page.Result.Values.Single().DestinationDetails.GetType());
        }
    }
}
