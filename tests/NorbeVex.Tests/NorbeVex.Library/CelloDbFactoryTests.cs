/*
 * Runs the data access layer's Database against the LibraryTestDb connection string of the test
 * config file, which resolves to the SQLite provider. CreateTable rebuilds a table and Insert
 * binds values through DbHelper, so the first test starts from an empty table and then reads back
 * through scalar, reader and data set calls. The other tests check connection sharing under a
 * TransactionScope and the error for an unknown connection string name.
 */
using System;
using System.Configuration;
using System.Data;
using System.Transactions;
using NorbeVex.Library.DataAccessLayer;
using Xunit;

namespace NorbeVex.Tests.Library
{
    /// <summary>A named connection string of the config file resolved to its provider, and commands run through it.</summary>
    public class CelloDbFactoryTests
    {
        /// <summary>
        /// Dropping before creating lets the helper run again on a database that still holds the
        /// table from an earlier run.
        /// </summary>
        private static Database CreateTable(string table)
        {
            Database database = CelloDbFactory.CreateDataBase("LibraryTestDb");
            var command = database.DbProviderFactory.CreateCommand();
            command.CommandText = "DROP TABLE IF EXISTS " + table + "; CREATE TABLE " + table + " (Name TEXT, Amount INTEGER, Note TEXT)";
            database.ExecuteNonQuery(command);
            return database;
        }

        private static void Insert(Database database, string table, string name, int amount, string note)
        {
            var command = database.DbProviderFactory.CreateCommand();
            command.CommandText = "INSERT INTO " + table + " (Name, Amount, Note) VALUES (@name, @amount, @note)";
            DbHelper.AddParameter("@name", name, database, command);
            DbHelper.AddParameter("@amount", amount, database, command);
            // Passing true sends an empty note as database null, which is why the first row's Note
            // reads back as null.
            DbHelper.AddNullableStringParameter("@note", note, database, command, true);
            // Each insert must report exactly one affected row.
            Assert.Equal(1, database.ExecuteNonQuery(command));
        }

        [Fact]
        public void NamedConnectionStringRunsCommandsThroughItsProvider()
        {
            Database database = CreateTable("Items");
            // The provider is the one the config file names for LibraryTestDb, checked through the
            // factory's full type name.
            Assert.Equal("Mono.Data.Sqlite.SqliteFactory", database.DbProviderFactory.GetType().FullName);
            Insert(database, "Items", "first", 3, string.Empty);
            Insert(database, "Items", "second", 4, "kept");

            var count = database.DbProviderFactory.CreateCommand();
            count.CommandText = "SELECT SUM(Amount) FROM Items";
            // With an INTEGER column, SQLite returns the sum as a 64-bit value. Convert.ToInt64
            // brings it to long before comparing with 3 + 4 = 7.
            Assert.Equal(7L, Convert.ToInt64(database.ExecuteScalar(count)));

            var select = database.DbProviderFactory.CreateCommand();
            // ORDER BY Name puts "first" before "second", so the rows arrive in the order the
            // reads assume.
            select.CommandText = "SELECT Name, Note FROM Items ORDER BY Name";
            using (IDataReader reader = database.ExecuteReader(select))
            {
                Assert.True(reader.Read());
                Assert.Equal("first", DbHelper.ToNullableString(reader, "Name"));
                Assert.Null(DbHelper.ToNullableString(reader, "Note"));
                Assert.True(reader.Read());
                Assert.Equal("kept", DbHelper.ToNullableString(reader, "Note"));
            }

            var all = database.DbProviderFactory.CreateCommand();
            all.CommandText = "SELECT * FROM Items";
            Assert.Equal(2, database.ExecuteDataSet(all).Tables[0].Rows.Count);
        }

        [Fact]
        public void CommandsOfAnAmbientTransactionShareOneConnectionClosedWithIt()
        {
            Database database = CelloDbFactory.CreateDataBase("LibraryTestDb");
            var first = database.DbProviderFactory.CreateCommand();
            var second = database.DbProviderFactory.CreateCommand();
            first.CommandText = second.CommandText = "SELECT 1";
            // Inside the scope, both commands are expected to get the same connection, and it
            // stays open between calls.
            using (new TransactionScope())
            {
                database.ExecuteScalar(first);
                database.ExecuteScalar(second);
                Assert.Same(first.Connection, second.Connection);
                Assert.Equal(ConnectionState.Open, second.Connection.State);
            }

            // Once the scope is disposed, the shared connection is closed. A command run outside
            // any transaction gets its own connection, which is closed again when the call
            // returns.
            Assert.NotEqual(ConnectionState.Open, second.Connection.State);
            var alone = database.DbProviderFactory.CreateCommand();
            alone.CommandText = "SELECT 1";
            database.ExecuteScalar(alone);
            Assert.NotSame(second.Connection, alone.Connection);
            Assert.NotEqual(ConnectionState.Open, alone.Connection.State);
        }

        [Fact]
        public void UnknownConnectionStringNameIsAConfigurationError()
        {
            // Assert.Throws requires exactly this exception type, not a subclass of it.
            Assert.Throws<ConfigurationErrorsException>(() => CelloDbFactory.CreateDataBase("NoSuchConnectionString"));
        }
    }
}
