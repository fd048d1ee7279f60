/*
 * Exercises the partition management proxies against a SQL Server database. Data servers, data
 * modules and data partitions are added, and a mapping ties a partition and a module to a server,
 * so a lookup by partition and module code returns that server's connection string. The
 * constructor asserts that the configuration is restored and sets a principal with the configured
 * tenant id before each test. Names get random suffixes so runs on a shared database do not
 * collide, and a tenant row is written with plain SQL and then read back through the statistics
 * calls. Other tests cover duplicate names, codes and mappings, unreachable or still-mapped
 * servers, lookups after a mapping is deleted, and the default partition.
 */
using System;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Threading;
using NorbeVex.Library;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.PartitionManagement.ServiceProxies;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.PartitionManagement
{
    /// <summary>Data servers, modules, partitions and their mappings through the proxies, on the SQL Server stand-in.</summary>
    public class PartitionManagementTests
    {
        public PartitionManagementTests()
        {
            Assert.True(NorbeVex.Tests.DataBackup.ExeConfiguration.Restore());
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // The identity is built from the configured tenant id, a fresh GUID string and the
            // name partition-admin, with no roles.
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(NorbeVex.Tests.DataBackup.ExeConfiguration.TenantId, Guid.NewGuid().ToString(), "partition-admin"), new string[0]);
        }

        private static string Unique(string prefix)
        {
            // Appends the first eight hex digits of a new GUID, e.g. Server3f9a0c1b, so repeated
            // runs do not trip the uniqueness checks tested below.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static Guid AddServer()
        {
            // Every server uses the same test connection string, which is why the lookups later
            // compare against that string.
            return DataServerProxy.AddDataServer(new DataServer { Name = Unique("Server"), ServerAddress = "127.0.0.1", DataBaseName = "NorbeVex", ConnectionString = SqlServerStandIn.ConnectionString });
        }

        private static Guid AddModule(string code)
        {
            // The module's name and code are the same value, so the code must be a single word
            // (see the "Two words" case).
            return DataModuleProxy.AddDataModule(new DataModule { DataModuleName = code, DataModuleCode = code, Description = "Module " + code });
        }

        private static Guid AddPartition()
        {
            return DataPartitionProxy.AddDataPartition(new DataPartition { DataPartitionName = Unique("Partition"), Description = "Pool" });
        }

        [Fact]
        public void PartitionMapsAModuleToAServerAndListsTheTenantsPlacedInIt()
        {
            Guid server = AddServer();
            string code = Unique("Orders_");
            Guid module = AddModule(code);
            Guid partition = AddPartition();
            DataPartitionProxy.AddDataPartitionMapping(new DataPartitionMapping { DataPartitionId = partition, DataModuleId = module, DataServerId = server });

            Guid tenant = Guid.NewGuid();
            // A tenant row with status 1 is placed directly in the new partition.
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            using (var command = new SqlCommand("INSERT INTO TenantDetails (Tenant_Code, Tenant_CodeString, Tenant_DataPartitionId, Tenant_Status) VALUES (@code, @name, @partition, 1)", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@code", tenant);
                command.Parameters.AddWithValue("@name", Unique("t"));
                command.Parameters.AddWithValue("@partition", partition);
                command.ExecuteNonQuery();
            }

            // The code is passed upper-cased and still finds the mapping, so the module-code
            // lookup ignores case.
            Assert.Equal(SqlServerStandIn.ConnectionString, DataPartitionProxy.GetConnectionString(partition, code.ToUpperInvariant()));
            // The per-partition statistics list exactly the tenants placed in that partition, and
            // the overall statistics are keyed by partition id.
            Assert.Equal(new[] { tenant }, DataPartitionProxy.GetDataPartitionStatisticsByDataPartitionId(partition));
            Assert.Contains(tenant, DataPartitionProxy.GetDataPartitionStatistics()[partition]);
        }

        [Fact]
        public void NamesCodesAndMappingsAreUniqueAndAModuleCodeIsOneWord()
        {
            string name = Unique("Partition");
            DataPartitionProxy.AddDataPartition(new DataPartition { DataPartitionName = name, Description = "Pool" });
            // A repeated name is refused even though the description differs.
            Assert.Throws<DuplicateDataPartitionNameException>(() => DataPartitionProxy.AddDataPartition(new DataPartition { DataPartitionName = name, Description = "Other" }));

            string code = Unique("Crm_");
            AddModule(code);
            // A repeated code is refused even though the name differs.
            Assert.Throws<DuplicateDataModuleCodeException>(() => DataModuleProxy.AddDataModule(new DataModule { DataModuleName = Unique("Other"), DataModuleCode = code, Description = "Again" }));
            Assert.Throws<ArgumentException>(() => AddModule("Two words"));

            Guid partition = AddPartition();
            Guid module = AddModule(Unique("Hr_"));
            DataPartitionProxy.AddDataPartitionMapping(new DataPartitionMapping { DataPartitionId = partition, DataModuleId = module, DataServerId = AddServer() });
            // The same partition and module on a different server is still a duplicate, so a
            // mapping is unique per partition and module.
            Assert.Throws<DuplicateMappingException>(() => DataPartitionProxy.AddDataPartitionMapping(new DataPartitionMapping { DataPartitionId = partition, DataModuleId = module, DataServerId = AddServer() }));
        }

        [Fact]
        public void DataServerMustBeReachableAndCannotGoWhileMapped()
        {
            // The target cannot be reached (port 1, two-second connect timeout), and adding the
            // server throws instead of storing it.
            Assert.Throws<InvalidConnectionStringException>(() => DataServerProxy.AddDataServer(new DataServer { Name = Unique("Down"), ServerAddress = "127.0.0.1", DataBaseName = "NorbeVex", ConnectionString = "Data Source=127.0.0.1,1;Initial Catalog=NorbeVex;User ID=sa;Password=x;Connect Timeout=2" }));

            Guid server = AddServer();
            Guid partition = AddPartition();
            Guid mapping = DataPartitionProxy.AddDataPartitionMapping(new DataPartitionMapping { DataPartitionId = partition, DataModuleId = AddModule(Unique("Sales_")), DataServerId = server });
            // Deletion is refused while a mapping still refers to the server.
            Assert.Throws<IsDataServerReferredException>(() => DataServerProxy.DeleteDataServer(server));

            // Once the mapping is gone, the same delete succeeds and the server can no longer be
            // found.
            DataPartitionProxy.DeleteDataPartitionMapping(mapping);
            DataServerProxy.DeleteDataServer(server);
            Assert.Null(DataServerProxy.GetDataServerById(server));
        }

        [Fact]
        public void ConnectionStringFollowsTheMappingsAfterThePartitionIsCached()
        {
            Guid partition = AddPartition();
            string code = Unique("Docs_");
            Guid mapping = DataPartitionProxy.AddDataPartitionMapping(new DataPartitionMapping { DataPartitionId = partition, DataModuleId = AddModule(code), DataServerId = AddServer() });
            Assert.Equal(SqlServerStandIn.ConnectionString, DataPartitionProxy.GetConnectionString(partition, code));
            // An unknown module code gives null, not an exception.
            Assert.Null(DataPartitionProxy.GetConnectionString(partition, "Unknown"));

            DataPartitionProxy.DeleteDataPartitionMapping(mapping);
            // After the mapping is deleted, the same lookup returns null, so an earlier successful
            // result is not served again.
            Assert.Null(DataPartitionProxy.GetConnectionString(partition, code));
        }

        [Fact]
        public void SettingADefaultPartitionClearsTheFormerOne()
        {
            Guid first = AddPartition();
            Guid second = AddPartition();
            DataPartitionProxy.SetDataPartitionDefault(first);
            Assert.Equal(first, DataPartitionProxy.GetDefaultPartitionId());

            DataPartitionProxy.SetDataPartitionDefault(second);
            Assert.Equal(second, DataPartitionProxy.GetDefaultPartitionId());
            // The former default's IsDefault is false once another partition is made default.
            Assert.False(DataPartitionProxy.GetDataPartitionById(first).IsDefault);
        }
    }
}
