using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Transactions;

namespace NorbeVex.Library.DataAccessLayer
{
    /// <summary>
    /// A database reached through the ADO.NET provider factory of one connection string. Each call
    /// opens its own connection, except inside an ambient transaction, where the calls of that
    /// transaction share one connection; every call passes through the introspection dispatcher.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// One open connection per ambient transaction and connection string, closed when the
        /// transaction completes.
        /// </summary>
        private static readonly Dictionary<string, DbConnection> transactionConnections = new Dictionary<string, DbConnection>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Database"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="dbProviderFactory">The provider factory.</param>
        public Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            Guard.NullOrEmpty("connectionString", connectionString);
            Guard.Null("dbProviderFactory", dbProviderFactory);
            this.ConnectionString = connectionString;
            this.DbProviderFactory = dbProviderFactory;
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Gets the provider factory that creates the commands, parameters and connections.
        /// </summary>
        public DbProviderFactory DbProviderFactory { get; private set; }

        /// <summary>
        /// Creates a new connection, not opened.
        /// </summary>
        public DbConnection CreateConnection()
        {
            DbConnection connection = this.DbProviderFactory.CreateConnection();
            connection.ConnectionString = this.ConnectionString;
            return connection;
        }

        /// <summary>
        /// Gets a new data adapter of the provider.
        /// </summary>
        public DbDataAdapter GetDataAdapter()
        {
            return this.DbProviderFactory.CreateDataAdapter();
        }

        /// <summary>
        /// Fills the parameters of a stored procedure command from the server.
        /// </summary>
        public void DiscoverParameters(DbCommand command)
        {
            Guard.Null("command", command);
            using (DbConnection connection = this.CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                SqlCommand sqlCommand = command as SqlCommand;
                if (sqlCommand == null)
                {
                    throw new NotSupportedException("Parameter discovery needs a SQL Server command.");
                }

                SqlCommandBuilder.DeriveParameters(sqlCommand);
                command.Connection = null;
            }
        }

        public DbDataReader ExecuteReader(DbCommand command)
        {
            return Run(command, null, c => c.ExecuteReader(), true);
        }

        public DbDataReader ExecuteReader(DbCommand command, DbTransaction transaction)
        {
            return Run(command, transaction, c => c.ExecuteReader(), true);
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            return Run(command, null, c => c.ExecuteNonQuery(), false);
        }

        public int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            return Run(command, transaction, c => c.ExecuteNonQuery(), false);
        }

        public object ExecuteScalar(DbCommand command)
        {
            return Run(command, null, c => c.ExecuteScalar(), false);
        }

        public object ExecuteScalar(DbCommand command, DbTransaction transaction)
        {
            return Run(command, transaction, c => c.ExecuteScalar(), false);
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            return ExecuteDataSet(command, null);
        }

        public DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            return Run(command, transaction, c =>
            {
                DataSet dataSet = new DataSet { Locale = System.Globalization.CultureInfo.InvariantCulture };
                using (DbDataAdapter adapter = this.GetDataAdapter())
                {
                    adapter.SelectCommand = c;
                    adapter.Fill(dataSet);
                }

                return dataSet;
            }, false);
        }

        public Task<DbDataReader> ExecuteReaderAsync(DbCommand command)
        {
            return Task.FromResult(ExecuteReader(command));
        }

        public Task<object> ExecuteScalarAsync(DbCommand command)
        {
            return Task.FromResult(ExecuteScalar(command));
        }

        public Task<int> ExecuteNonQueryAsync(DbCommand command)
        {
            return Task.FromResult(ExecuteNonQuery(command));
        }

        /// <summary>
        /// Runs the command on the transaction's connection, the ambient transaction's shared
        /// connection, or a connection of its own; a reader on its own connection closes it when
        /// the reader is closed.
        /// </summary>
        private T Run<T>(DbCommand command, DbTransaction transaction, Func<DbCommand, T> operation, bool isReader)
        {
            Guard.Null("command", command);
            DbIntrospectionContext context = new DbIntrospectionContext { Command = command, ConnectionString = this.ConnectionString };
            DbCommandDispatcher dispatcher = Introspection.Dispatchers.DbCommandDispatcher;
            if (transaction != null)
            {
                command.Connection = transaction.Connection;
                command.Transaction = transaction;
                return Dispatch(dispatcher, context, () => operation(command));
            }

            DbConnection shared = GetTransactionConnection();
            if (shared != null)
            {
                command.Connection = shared;
                return Dispatch(dispatcher, context, () => operation(command));
            }

            DbConnection connection = this.CreateConnection();
            try
            {
                connection.Open();
                command.Connection = connection;
                if (isReader)
                {
                    return Dispatch(dispatcher, context, () => (T)(object)command.ExecuteReader(CommandBehavior.CloseConnection));
                }

                T result = Dispatch(dispatcher, context, () => operation(command));
                connection.Dispose();
                return result;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        private static T Dispatch<T>(DbCommandDispatcher dispatcher, DbIntrospectionContext context, Func<T> operation)
        {
            if (typeof(T) == typeof(int))
            {
                return (T)(object)dispatcher.NonQuery(() => (int)(object)operation(), context);
            }

            if (typeof(DbDataReader).IsAssignableFrom(typeof(T)))
            {
                return (T)dispatcher.Reader(() => (IDataReader)operation(), context);
            }

            return (T)dispatcher.Scalar(() => operation(), context);
        }

        /// <summary>
        /// Gets the open connection shared by the ambient transaction, or null when there is none.
        /// </summary>
        private DbConnection GetTransactionConnection()
        {
            Transaction current = Transaction.Current;
            if (current == null)
            {
                return null;
            }

            string key = current.TransactionInformation.LocalIdentifier + "|" + this.ConnectionString;
            lock (transactionConnections)
            {
                DbConnection connection;
                if (transactionConnections.TryGetValue(key, out connection))
                {
                    return connection;
                }

                connection = this.CreateConnection();
                connection.Open();
                transactionConnections.Add(key, connection);
                current.TransactionCompleted += (sender, e) =>
                {
                    lock (transactionConnections)
                    {
                        transactionConnections.Remove(key);
                    }

                    connection.Dispose();
                };
                return connection;
            }
        }
    }
}
