// Stand-in for SQL Server Management Objects' Microsoft.SqlServer.Management.Common (ConnectionInfo): a connection to
// a SQL Server over System.Data.SqlClient, opened on first use.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private readonly SqlConnection connection;

        public ServerConnection(SqlConnection sqlConnection)
        {
            this.connection = sqlConnection;
            this.ConnectionString = sqlConnection.ConnectionString;
        }

        public ServerConnection(string serverInstance, string login, string password)
            : this(new SqlConnection(new SqlConnectionStringBuilder { DataSource = serverInstance, UserID = login, Password = password }.ConnectionString))
        {
        }

        public string ConnectionString { get; private set; }

        public string ServerInstance
        {
            get { return new SqlConnectionStringBuilder(this.ConnectionString).DataSource; }
        }

        public bool IsOpen
        {
            get { return this.connection.State == System.Data.ConnectionState.Open; }
        }

        /// <summary>
        /// The connection stays open after each command until Disconnect, whereas SMO by default
        /// closes a pooled connection after each operation.
        /// </summary>
        public void Connect()
        {
            if (!this.IsOpen)
            {
                this.connection.Open();
            }
        }

        public void Disconnect()
        {
            this.connection.Close();
        }

        /// <summary>Runs a script, batch by batch at its GO lines, on this connection.</summary>
        public int ExecuteNonQuery(string sqlCommand)
        {
            this.Connect();
            return ExecuteBatches(this.connection, sqlCommand);
        }

        /// <summary>This open connection, or (owned) a new open one to another database of the same server.</summary>
        internal SqlConnection OpenConnection(string database, out bool owned)
        {
            var builder = new SqlConnectionStringBuilder(this.ConnectionString);
            owned = !string.IsNullOrEmpty(database) && !string.Equals(builder.InitialCatalog, database, StringComparison.OrdinalIgnoreCase);
            if (!owned)
            {
                this.Connect();
                return this.connection;
            }

            builder.InitialCatalog = database;
            var other = new SqlConnection(builder.ConnectionString);
            other.Open();
            return other;
        }

        internal static int ExecuteBatches(SqlConnection connection, string script)
        {
            int rows = 0;
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length == 0)
                {
                    continue;
                }

                using (var command = new SqlCommand(batch, connection))
                {
                    rows += Math.Max(0, command.ExecuteNonQuery());
                }
            }

            return rows;
        }
    }

    public class SqlConnectionInfo
    {
        public SqlConnectionInfo(string serverName, string userName, string password)
        {
            this.ServerName = serverName;
            this.UserName = userName;
            this.Password = password;
        }

        public string ServerName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string DatabaseName { get; set; }

        public string ConnectionString
        {
            get
            {
                var builder = new SqlConnectionStringBuilder { DataSource = this.ServerName, UserID = this.UserName, Password = this.Password };
                if (!string.IsNullOrEmpty(this.DatabaseName))
                {
                    builder.InitialCatalog = this.DatabaseName;
                }

                return builder.ConnectionString;
            }
        }
    }
}
