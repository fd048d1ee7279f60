/*
 * Runs queries against SQL Server for a multi-tenant data layer and picks one of two paths for
 * each call. When the AutoIsolationTenant app setting is off, or when a WithOutTenantContext
 * method is called, commands go straight to the wrapped database object. When the setting is on,
 * fetch queries are first checked by QueryParser. They then run on a SqlConnection that has been
 * given the tenant ID through SET CONTEXT_INFO. Transactional and insert queries instead go
 * through table metadata, which decides whether the command is built with the tenant ID. The
 * connection field is state shared by these paths: the private helpers open it or take it from a
 * SqlTransaction, and the DataSet and scalar paths close it afterwards when no transaction was
 * given.
 */
#region Namespaces

using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using NorbeVex.Model;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using System.Globalization;

#endregion Namespaces

namespace NorbeVex.DAL
{
    /// <summary>
    /// Implements IDBAccess over a Database object built by a factory. Each public Execute method
    /// comes in pairs: one overload defaults CommandType to Text and forwards to the full overload.
    /// Transaction overloads reject a null transaction with ArgumentException. Tenant-related
    /// failures are reported as DBAccessException. Configuration errors raised while running a
    /// query are rethrown as DBAccessException carrying the configuration exception's message and
    /// its inner exception.
    /// </summary>
    public class SQLDBAccess : IDBAccess, IDisposable
    {
        #region Declaration
        /// <summary>
        /// Receives every direct-path call and supplies the connection string that OpenConnection
        /// uses. It is set once in a constructor and never replaced.
        /// </summary>
        private Database dataBase;
        /// <summary>
        /// Holds the SqlConnection used by the tenant-context helpers. OpenConnection replaces it
        /// with a new connection. The helpers reassign it to a SqlTransaction's connection when a
        /// transaction is passed. The same field therefore refers to whichever connection the last
        /// helper call used.
        /// </summary>
        private SqlConnection connection;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the database from a named connection string with no tenant ID, by passing null to
        /// the two-argument constructor.
        /// </summary>
        public SQLDBAccess(string connectionstringName)
            : this(connectionstringName, null)
        { }

        /// <summary>
        /// Lets the factory resolve the connection string by name, with the given tenant ID also
        /// passed to it. What the factory does with the tenant ID is not decided here.
        /// </summary>
        public SQLDBAccess(string connectionstringName, string tenantId)
        {
            dataBase = CelloDbFactory.CreateDataBase(connectionstringName, tenantId);
        }

        /// <summary>
        /// Builds the database from an already-loaded configuration entry instead of looking up a
        /// name.
        /// </summary>
        public SQLDBAccess(ConnectionStringSettings connectionStringSettings)
        {
            dataBase = CelloDbFactory.CreateDataBase(connectionStringSettings);
        }

        #endregion


        /// <summary>
        /// Creates a fresh SqlConnection from the database's connection string each time and opens
        /// it. The new connection overwrites the field, so the helpers that call this always work
        /// on the connection it just opened.
        /// </summary>
        public void OpenConnection()
        {
            connection = new SqlConnection(dataBase.ConnectionString);
            connection.Open();
        }

        /// <summary>
        /// Closes the connection only when one exists and is not already closed. A second call, or
        /// a call before any connection was opened, does nothing.
        /// </summary>
        public void CloseConnection()
        {
            if (connection != null && connection.State != ConnectionState.Closed)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Closes the connection through Dispose(bool) and tells the garbage collector not to run a
        /// finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is not consulted: any connection held in the field is closed, whatever value is
        /// passed. SqlConnection.Close does nothing on a connection that is already closed, so no
        /// state check is needed here.
        /// </summary>
        protected void Dispose(bool resource)
        {
            if (connection != null)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Hands back the adapter the wrapped database creates; this class does not configure it.
        /// </summary>
        public System.Data.Common.DbDataAdapter GetDataAdapter()
        {
            return dataBase.GetDataAdapter();
        }

        #region ExecuteDataSet

        /// <summary>
        /// Treats the query as plain SQL text.
        /// </summary>
        public virtual DataSet ExecuteDataSet(FetchQuery query)
        {
            return ExecuteDataSet(query, CommandType.Text);
        }

        /// <summary>
        /// Returns a DataSet for the query. With isolation off it delegates directly. With
        /// isolation on it needs a tenant ID and a PrimaryTableName, and the query text must pass
        /// QueryParser.ValidateFetchQuery. The query then runs through
        /// SetContextInfoAndExecuteDataSet on a freshly opened connection, which the finally block
        /// closes.
        /// </summary>
        public virtual DataSet ExecuteDataSet(FetchQuery query, CommandType commandType)
        {
            bool connectionOpened = false;
            try
            {
                // Null is rejected before GetCommand is touched, so a null query surfaces as
                // ArgumentException rather than NullReferenceException.
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }

                // Setting the type before branching means both paths use it; the helper copies
                // CommandType back out of query.GetCommand() when it builds its own SqlCommand.
                query.GetCommand().CommandType = commandType;

                // With isolation off there is no tenant check and no validation. The connection
                // field is not used, so the finally block has nothing to close.
                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteDataSet(query.GetCommand());
                }

                // In this overload the missing-tenant and missing-table checks throw
                // ArgumentException, while the other tenant-aware overloads throw
                // DBAccessException for the same conditions.
                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new ArgumentException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new ArgumentException("Set the PrimaryTableName property in query.");
                }

                // Only the SUCCESS result lets the query run. Any other validation result falls
                // through to the DBAccessException below.
                if (QueryParser.ValidateFetchQuery(query.ToString()).Equals(QueryValidateResult.SUCCESS))
                {
                    // The flag is raised before the helper call. If the helper fails after
                    // OpenConnection, the finally block still closes the connection it opened.
                    connectionOpened = true;
                    return SetContextInfoAndExecuteDataSet(query, null);
                }

                // If the query is not successfully validated, throw exception
                throw new DBAccessException("Error in the input query.");
            }
            catch (ConfigurationErrorsException configException)
            {
                // Only the configuration exception's InnerException is kept as the cause; the
                // ConfigurationErrorsException object itself is not attached.
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
            finally
            {
                // Closes the connection that SetContextInfoAndExecuteDataSet opened. This runs only
                // when this call reached that method, so other paths leave the connection alone.
                if (connectionOpened)
                {
                    CloseConnection();
                }
            }
        }

        /// <summary>
        /// Runs inside the caller's transaction as plain SQL text.
        /// </summary>
        public virtual DataSet ExecuteDataSet(FetchQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteDataSet(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// Follows the same checks as the non-transaction overload, but has no finally block. The
        /// connection belongs to the caller's transaction and stays open after the call, so the
        /// caller can keep using it for commit or rollback.
        /// </summary>
        public virtual DataSet ExecuteDataSet(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }

                // A transaction is required here; callers without one must use the overload that
                // takes no transaction.
                if (transaction == null)
                {
                    throw new ArgumentException("DbTransaction is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteDataSet(query.GetCommand(), transaction);
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }
                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                if (QueryParser.ValidateFetchQuery(query.ToString()).Equals(QueryValidateResult.SUCCESS))
                {
                    // The helper takes its connection from the transaction, so the context info
                    // and the query share the transaction's session.
                    return SetContextInfoAndExecuteDataSet(query, transaction);
                }

                // If the query is not successfully validated, throw exception
                throw new DBAccessException("Error in the input query.");
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
        }

        #endregion ExecuteDataSet

        #region ExecuteNonQuery

        /// <summary>
        /// Runs the statement as plain SQL text and returns the affected-row count reported by the
        /// database.
        /// </summary>
        public virtual int ExecuteNonQuery(TransactionalQuery query)
        {
            return ExecuteNonQuery(query, CommandType.Text);
        }

        /// <summary>
        /// Unlike the fetch methods, this path does not run QueryParser validation. With isolation
        /// on, it passes the query to CheckTenantSpecificAndExecuteNonQuery, which uses the primary
        /// table's metadata to choose the tenant-specific command or the plain one.
        /// </summary>
        public virtual int ExecuteNonQuery(TransactionalQuery query, CommandType commandType)
        {
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteNonQuery(query.GetCommand());
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                // A null transaction tells the helper to use the non-transactional database calls.
                return CheckTenantSpecificAndExecuteNonQuery(query, null);
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
        }

        /// <summary>
        /// Runs the statement inside the caller's transaction as plain SQL text.
        /// </summary>
        public virtual int ExecuteNonQuery(TransactionalQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteNonQuery(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// Same checks as the non-transaction overload, with the transaction passed to both the
        /// direct call and the metadata helper.
        /// </summary>
        public virtual int ExecuteNonQuery(TransactionalQuery query, DbTransaction transaction, CommandType commandType)
        {
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }


                if (transaction == null)
                {
                    throw new ArgumentException("DbTransaction is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteNonQuery(query.GetCommand(), transaction);
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                return CheckTenantSpecificAndExecuteNonQuery(query, transaction);
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
        }

        #endregion ExecuteNonQuery

        #region ExecuteReader

        /// <summary>
        /// Opens a reader over the query as plain SQL text. The caller owns the returned reader and
        /// must close it.
        /// </summary>
        public virtual IDataReader ExecuteReader(FetchQuery query)
        {
            return ExecuteReader(query, CommandType.Text);
        }

        /// <summary>
        /// There is no finally block here, because the reader still needs its connection after this
        /// returns. On the tenant path the helper opens the reader with
        /// CommandBehavior.CloseConnection, so closing the reader closes the connection.
        /// </summary>
        public virtual IDataReader ExecuteReader(FetchQuery query, CommandType commandType)
        {
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteReader(query.GetCommand());
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                // Validation is done on query.ToString(), so the text checked is whatever
                // FetchQuery renders there.
                if (QueryParser.ValidateFetchQuery(query.ToString()).Equals(QueryValidateResult.SUCCESS))
                {
                    // Passing null makes the helper open a new connection that is tied to the
                    // reader's lifetime.
                    return SetContextInfoAndExecuteReader(query, null);
                }

                // If the query is not successfully validated, throw exception
                throw new DBAccessException("Error in the input query.");
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
        }

        /// <summary>
        /// Opens a reader within the caller's transaction, treating the query as plain SQL text.
        /// </summary>
        public virtual IDataReader ExecuteReader(FetchQuery query, DbTransaction transaction)
        {
            return ExecuteReader(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// The reader returned on the tenant path does not close the connection when it is closed,
        /// because the connection belongs to the transaction.
        /// </summary>
        public virtual IDataReader ExecuteReader(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }


                if (transaction == null)
                {
                    throw new ArgumentException("DbTransaction is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteReader(query.GetCommand(), transaction);
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                if (QueryParser.ValidateFetchQuery(query.ToString()).Equals(QueryValidateResult.SUCCESS))
                {
                    return SetContextInfoAndExecuteReader(query, transaction);
                }
                // If the query is not successfully validated, throw exception
                throw new DBAccessException("Error in the input query.");
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
        }

        /// <summary>
        /// Overload for TransactionalQuery, for example a statement that also returns rows;
        /// defaults to plain SQL text.
        /// </summary>
        public virtual IDataReader ExecuteReader(TransactionalQuery query)
        {
            return ExecuteReader(query, CommandType.Text);
        }

        /// <summary>
        /// For a TransactionalQuery there is no QueryParser or CONTEXT_INFO step. With isolation
        /// on, the metadata helper decides whether the command is built with the tenant ID.
        /// </summary>
        public virtual IDataReader ExecuteReader(TransactionalQuery query, CommandType commandType)
        {
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteReader(query.GetCommand());
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                return CheckTenantSpecificAndExecuteReader(query, null);
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
        }

        /// <summary>
        /// Transaction-bound reader for a TransactionalQuery, as plain SQL text.
        /// </summary>
        public virtual IDataReader ExecuteReader(TransactionalQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteReader(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// Same checks as the non-transaction TransactionalQuery overload, with the transaction
        /// passed to both the direct call and the metadata helper.
        /// </summary>
        public virtual IDataReader ExecuteReader(TransactionalQuery query, DbTransaction transaction, CommandType commandType)
        {
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }


                if (transaction == null)
                {
                    throw new ArgumentException("DbTransaction is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteReader(query.GetCommand(), transaction);
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                return CheckTenantSpecificAndExecuteReader(query, transaction);
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
        }

        #endregion ExecuteReader

        #region ExecuteScalar

        /// <summary>
        /// Returns the first column of the first row, treating the query as plain SQL text.
        /// </summary>
        public virtual object ExecuteScalar(FetchQuery query)
        {
            return ExecuteScalar(query, CommandType.Text);
        }

        /// <summary>
        /// Mirrors the DataSet overload: validation, then the context-info helper on a freshly
        /// opened connection. The scalar value is fully read before the finally block closes that
        /// connection.
        /// </summary>
        public virtual object ExecuteScalar(FetchQuery query, CommandType commandType)
        {
            bool connectionOpened = false;
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteScalar(query.GetCommand());
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                if (QueryParser.ValidateFetchQuery(query.ToString()).Equals(QueryValidateResult.SUCCESS))
                {
                    // Set before the call so that an exception raised inside the helper still
                    // leads to CloseConnection.
                    connectionOpened = true;
                    return SetContextInfoAndExecuteScalar(query, null);
                }

                // If the query is not successfully validated, throw exception
                throw new DBAccessException("Error in input query.");
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
            finally
            {
                if (connectionOpened)
                {
                    CloseConnection();
                }
            }
        }

        /// <summary>
        /// Scalar inside the caller's transaction, as plain SQL text.
        /// </summary>
        public virtual object ExecuteScalar(FetchQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteScalar(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// No finally block here, because the transaction's connection must stay open for the
        /// caller.
        /// </summary>
        public virtual object ExecuteScalar(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            try
            {
                if (query == null)
                {
                    throw new ArgumentException("Query is null or empty");
                }


                if (transaction == null)
                {
                    throw new ArgumentException("DbTransaction is null or empty");
                }

                query.GetCommand().CommandType = commandType;

                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    return dataBase.ExecuteScalar(query.GetCommand(), transaction);
                }

                if (string.IsNullOrEmpty(UserIdentity.TenantID))
                {
                    throw new DBAccessException("TenantId is null or empty");
                }

                if (string.IsNullOrEmpty(query.PrimaryTableName))
                {
                    throw new DBAccessException("Set the PrimaryTableName property in query.");
                }

                if (QueryParser.ValidateFetchQuery(query.ToString()).Equals(QueryValidateResult.SUCCESS))
                {
                    return SetContextInfoAndExecuteScalar(query, transaction);
                }
                // If the query is not successfully validated, throw exception
                throw new DBAccessException("Error in input query.");
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
        }

        #endregion ExecuteScalar

        #region InsertAndReturnGUID
        /// <summary>
        /// Runs an insert and returns the GUID found in the first column of the first returned row,
        /// formatted by Guid.ToString as 32 hex digits in 8-4-4-4-12 groups with hyphens. If no row
        /// comes back, it returns an empty string. The CommandType is left as the query already has
        /// it.
        /// </summary>
        public string InsertAndReturnGUID(InsertQuery query, string primaryKey)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            if (string.IsNullOrEmpty(primaryKey))
            {
                throw new ArgumentException("Primary Key is null or empty");
            }

            // An output parameter named by primaryKey and typed as Guid is added to the query
            // before it runs.
            System.Data.Common.DbParameter dbParam = query.CreateParameter();
            dbParam.ParameterName = primaryKey;
            dbParam.Direction = System.Data.ParameterDirection.Output;
            dbParam.DbType = System.Data.DbType.Guid;

            query.AddParameter(dbParam);
            IDataReader primaryKeyReader = null;
            try
            {
                if (!TenantIsolationConfiguration.AutoTenantIsolation)
                {
                    // With isolation off the insert goes straight to the database as a reader, so
                    // any row it returns can be read below.
                    primaryKeyReader = dataBase.ExecuteReader(query.GetCommand());
                }
                else
                {
                    if (string.IsNullOrEmpty(UserIdentity.TenantID))
                    {
                        throw new DBAccessException("TenantId is null or empty");
                    }

                    if (string.IsNullOrEmpty(query.PrimaryTableName))
                    {
                        throw new DBAccessException("Set the PrimaryTableName property in query.");
                    }

                    // With isolation on, InsertQuery takes the TransactionalQuery metadata path,
                    // and no QueryParser validation is applied to it.
                    primaryKeyReader = CheckTenantSpecificAndExecuteReader(query, null);
                }

                // Only the first row is read. GetGuid throws if column 0 is not a
                // uniqueidentifier.
                if (primaryKeyReader.Read())
                {
                    Guid primaryKeyGUID = primaryKeyReader.GetGuid(0);
                    return primaryKeyGUID.ToString();
                }
                // An insert that returns no rows yields an empty string rather than null.
                return string.Empty;
            }
            catch (ConfigurationErrorsException configException)
            {
                throw new DBAccessException(configException.Message, configException.InnerException);
            }
            finally
            {
                // The reader is closed on every exit path, including the early return and any
                // exception. The null check covers failures that happen before a reader exists.
                if (primaryKeyReader != null)
                {
                    primaryKeyReader.Close();
                }
            }
        }
        #endregion InsertAndReturnGUID

        #region Without TenantContext
        #region ExecuteDataSet without tenant context

        /// <summary>
        /// Returns a DataSet with no tenant check, validation or context info, treating the query
        /// as plain SQL text.
        /// </summary>
        public virtual DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query)
        {
            return ExecuteDataSetWithOutTenantContext(query, CommandType.Text);
        }

        /// <summary>
        /// There is no ConfigurationErrorsException wrapping on these WithOutTenantContext methods,
        /// so such errors reach the caller unchanged.
        /// </summary>
        public virtual DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteDataSet(query.GetCommand());
        }

        public virtual DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteDataSetWithOutTenantContext(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// Transaction-bound DataSet with no tenant handling. The transaction must not be null.
        /// </summary>
        public virtual DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            if (transaction == null)
            {
                throw new ArgumentException("DbTransaction is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteDataSet(query.GetCommand(), transaction);
        }

        #endregion ExecuteDataSet without tenant context


        #region ExecuteNonQuery without tenant context

        /// <summary>
        /// Runs the statement without tenant handling, as plain SQL text.
        /// </summary>
        public virtual int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query)
        {
            return ExecuteNonQueryWithOutTenantContext(query, CommandType.Text);
        }

        /// <summary>
        /// Ignores the isolation setting entirely and always uses the plain command from
        /// GetCommand().
        /// </summary>
        public virtual int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteNonQuery(query.GetCommand());
        }

        public virtual int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteNonQueryWithOutTenantContext(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// Transaction-bound non-query without tenant handling.
        /// </summary>
        public virtual int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            if (transaction == null)
            {
                throw new ArgumentException("DbTransaction is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteNonQuery(query.GetCommand(), transaction);
        }

        #endregion ExecuteNonQuery without tenant context


        #region ExecuteReader without tenant context

        /// <summary>
        /// Plain-text reader without tenant handling; the caller closes the returned reader.
        /// </summary>
        public virtual IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query)
        {
            return ExecuteReaderWithoutTenantContext(query, CommandType.Text);
        }

        /// <summary>
        /// How long the connection lives is decided by the wrapped database's ExecuteReader, since
        /// no connection from this class is involved.
        /// </summary>
        public virtual IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteReader(query.GetCommand());
        }

        public virtual IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteReaderWithoutTenantContext(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// Transaction-bound reader over a FetchQuery without tenant handling.
        /// </summary>
        public virtual IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            if (transaction == null)
            {
                throw new ArgumentException("DbTransaction is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteReader(query.GetCommand(), transaction);
        }

        public virtual IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query)
        {
            return ExecuteReaderWithoutTenantContext(query, CommandType.Text);
        }

        /// <summary>
        /// TransactionalQuery reader without tenant handling, ignoring the isolation setting.
        /// </summary>
        public virtual IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteReader(query.GetCommand());
        }

        public virtual IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteReaderWithoutTenantContext(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// Transaction-bound TransactionalQuery reader without tenant handling.
        /// </summary>
        public virtual IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            if (transaction == null)
            {
                throw new ArgumentException("DbTransaction is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteReader(query.GetCommand(), transaction);
        }

        #endregion ExecuteReader without tenant context


        #region InsertAndReturnGUID without tenant context

        /// <summary>
        /// Same GUID-returning insert as InsertAndReturnGUID, but always direct: there is no tenant
        /// check and no configuration-error wrapping. No row gives an empty string.
        /// </summary>
        public string InsertAndReturnGUIDWithOutTenantContext(InsertQuery query, string primaryKey)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            if (string.IsNullOrEmpty(primaryKey))
            {
                throw new ArgumentException("Primary Key is null or empty");
            }

            System.Data.Common.DbParameter dbParam = query.CreateParameter();
            dbParam.ParameterName = primaryKey;
            dbParam.Direction = System.Data.ParameterDirection.Output;
            dbParam.DbType = System.Data.DbType.Guid;

            query.AddParameter(dbParam);
            IDataReader primaryKeyReader = null;

            try
            {
                // The reader is always opened from the plain command, whatever the isolation
                // setting says.
                primaryKeyReader = dataBase.ExecuteReader(query.GetCommand());

                if (primaryKeyReader.Read())
                {
                    Guid primaryKeyGUID = primaryKeyReader.GetGuid(0);
                    return primaryKeyGUID.ToString();
                }
                return string.Empty;
            }
            finally
            {
                if (primaryKeyReader != null)
                {
                    // Closed in finally so the reader is released on both return paths and when an
                    // exception is thrown.
                    primaryKeyReader.Close();
                }
            }
        }
        #endregion InsertAndReturnGUID without tenant context


        #region ExecuteScalar without tenant context

        /// <summary>
        /// Scalar without tenant handling, as plain SQL text.
        /// </summary>
        public virtual object ExecuteScalarWithOutTenantContext(FetchQuery query)
        {
            return ExecuteScalarWithOutTenantContext(query, CommandType.Text);
        }

        /// <summary>
        /// Returns whatever the wrapped database's ExecuteScalar returns for the command, with no
        /// tenant step.
        /// </summary>
        public virtual object ExecuteScalarWithOutTenantContext(FetchQuery query, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteScalar(query.GetCommand());
        }

        public virtual object ExecuteScalarWithOutTenantContext(FetchQuery query, System.Data.Common.DbTransaction transaction)
        {
            return ExecuteScalarWithOutTenantContext(query, transaction, CommandType.Text);
        }

        /// <summary>
        /// Transaction-bound scalar without tenant handling.
        /// </summary>
        public virtual object ExecuteScalarWithOutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty");
            }


            if (transaction == null)
            {
                throw new ArgumentException("DbTransaction is null or empty");
            }

            query.GetCommand().CommandType = commandType;

            return dataBase.ExecuteScalar(query.GetCommand(), transaction);
        }
        #endregion ExecuteScalar without tenant context
        #endregion Without TenantContext

        #region Private Methods

        /// <summary>
        /// Stores the tenant ID as the SQL Server session's CONTEXT_INFO, then runs a SqlCommand
        /// copied from the query on the same connection and fills a DataSet. CONTEXT_INFO is scoped
        /// to the session, so both commands must share one connection for statements in the query
        /// to read it with CONTEXT_INFO(). The connection is left open; the caller closes it.
        /// </summary>
        private DataSet SetContextInfoAndExecuteDataSet(FetchQuery query, DbTransaction transaction)
        {
            SqlTransaction sqlTransaction = null;

            // Without a transaction a new connection is opened and stored in the field.
            // ExecuteDataSet later closes that connection in its finally block.
            if (transaction == null)
            {
                OpenConnection();
            }
            else
            {
                // Only a SqlTransaction provides a connection to reuse, because the SqlCommands
                // built here need a SqlConnection.
                sqlTransaction = transaction as SqlTransaction;
                if (sqlTransaction != null)
                {
                    // The transaction's connection is opened if needed before anything runs on it.
                    if (sqlTransaction.Connection.State != ConnectionState.Open)
                    {
                        sqlTransaction.Connection.Open();
                    }
                    connection = sqlTransaction.Connection;
                }
            }

            // CAST of a varchar to varbinary(128) takes its character bytes, for example tenant ID
            // "T1" becomes 0x5431. SET CONTEXT_INFO then keeps that value for the rest of the
            // session.
            SqlCommand cmd = new SqlCommand("DECLARE @BinVar varbinary(128)  SET @BinVar = CAST(@TenantId AS varbinary(128)) SET CONTEXT_INFO @BinVar", connection);
            // A null tenant ID is sent as DBNull, because SqlClient rejects a parameter whose
            // Value is null.
            cmd.Parameters.Add("@TenantId", SqlDbType.VarChar, 128).Value = (object)UserIdentity.TenantID ?? DBNull.Value;

            // SqlClient refuses to run a command on a connection with a pending local transaction
            // unless the command's Transaction is set, so both commands here are enlisted.
            if (sqlTransaction != null)
            {
                cmd.Transaction = sqlTransaction;
            }

            // This must run before the query so that CONTEXT_INFO is already set when the query
            // executes.
            cmd.ExecuteNonQuery();

            // A new SqlCommand is built from the query's text and type rather than reusing the
            // query's own command object.
            cmd = new SqlCommand()
            {
                CommandText = query.GetCommand().CommandText,
                CommandType = query.GetCommand().CommandType
            };

            if (sqlTransaction != null)
            {
                cmd.Transaction = sqlTransaction;
            }

            // The query must use the same connection as the context-info command, or it would run
            // in a session without the tenant ID.
            cmd.Connection = connection;
            // Each parameter is rebuilt with only its name and value, so SqlClient infers the SQL
            // type from the value. A SqlParameter already held by another command's collection
            // cannot be added to a second one.
            foreach (System.Data.Common.DbParameter param in query.GetCommand().Parameters)
            {
                SqlParameter sqlParam = new SqlParameter()
                {
                    ParameterName = param.ParameterName,
                    Value = param.Value
                };

                cmd.Parameters.Add(sqlParam);
            }

            SqlDataAdapter adapter = new SqlDataAdapter(cmd);

            var returnValue = new DataSet();
            // The DataSet takes the current thread's culture for its locale.
            returnValue.Locale = CultureInfo.CurrentCulture;
            // The SelectCommand is the cmd built above, so this sets the same Transaction again;
            // without a transaction it is null.
            adapter.SelectCommand.Transaction = sqlTransaction;
            // Fill leaves an already-open connection open, which is why ExecuteDataSet closes it
            // afterwards.
            adapter.Fill(returnValue);
            return returnValue;
        }

        /// <summary>
        /// Same context-info setup as the DataSet helper, but returns an open reader. Without a
        /// transaction the connection's lifetime is handed to the reader. With a transaction the
        /// connection stays open for the caller's transaction.
        /// </summary>
        private IDataReader SetContextInfoAndExecuteReader(FetchQuery query, DbTransaction transaction)
        {
            SqlTransaction sqlTransaction = null;

            if (transaction == null)
            {
                // A new connection is opened and, through CommandBehavior.CloseConnection below,
                // becomes the returned reader's to close.
                OpenConnection();
            }
            else
            {
                sqlTransaction = transaction as SqlTransaction;
                if (sqlTransaction != null)
                {
                    if (sqlTransaction.Connection.State != ConnectionState.Open)
                    {
                        sqlTransaction.Connection.Open();
                    }
                    connection = sqlTransaction.Connection;
                }
            }

            // Sets CONTEXT_INFO to the tenant ID's bytes, as in the DataSet helper, so the
            // reader's query runs in a session tagged with that tenant.
            SqlCommand cmd = new SqlCommand("DECLARE @BinVar varbinary(128)  SET @BinVar = CAST(@TenantId AS varbinary(128)) SET CONTEXT_INFO @BinVar", connection);
            cmd.Parameters.Add("@TenantId", SqlDbType.VarChar, 128).Value = (object)UserIdentity.TenantID ?? DBNull.Value;

            if (sqlTransaction != null)
            {
                cmd.Transaction = sqlTransaction;
            }

            cmd.ExecuteNonQuery();
            // Connection is set in the initializer here, so the parameter loop below adds to a
            // command already bound to the tagged session.
            cmd = new SqlCommand()
            {
                CommandText = query.GetCommand().CommandText,
                CommandType = query.GetCommand().CommandType,
                Connection = connection
            };

            if (sqlTransaction != null)
            {
                cmd.Transaction = sqlTransaction;
            }

            // Only name and value are carried over, the same way as in the DataSet helper.
            foreach (System.Data.Common.DbParameter param in query.GetCommand().Parameters)
            {
                SqlParameter sqlParam = new SqlParameter()
                {
                    ParameterName = param.ParameterName,
                    Value = param.Value
                };

                cmd.Parameters.Add(sqlParam);
            }

            // Without a transaction the connection was opened here, so closing the reader also
            // closes that connection. With a transaction the reader must leave the transaction's
            // connection open.
            if (transaction == null)
            {
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            else
            {
                return cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// Same context-info setup as the other helpers, returning the scalar result. Without a
        /// transaction the connection opened here is closed by ExecuteScalar's finally block.
        /// </summary>
        private object SetContextInfoAndExecuteScalar(FetchQuery query, DbTransaction transaction)
        {
            SqlTransaction sqlTransaction = null;

            if (transaction == null)
            {
                // A new connection is opened; the calling ExecuteScalar overload closes it in its
                // finally block.
                OpenConnection();
            }
            else
            {
                sqlTransaction = transaction as SqlTransaction;
                if (sqlTransaction != null)
                {
                    if (sqlTransaction.Connection.State != ConnectionState.Open)
                    {
                        sqlTransaction.Connection.Open();
                    }
                    connection = sqlTransaction.Connection;
                }
            }

            // Tags the session with the tenant ID's bytes before the scalar query runs on the same
            // connection.
            SqlCommand cmd = new SqlCommand("DECLARE @BinVar varbinary(128)  SET @BinVar = CAST(@TenantId AS varbinary(128)) SET CONTEXT_INFO @BinVar", connection);
            cmd.Parameters.Add("@TenantId", SqlDbType.VarChar, 128).Value = (object)UserIdentity.TenantID ?? DBNull.Value;

            if (sqlTransaction != null)
            {
                cmd.Transaction = sqlTransaction;
            }

            cmd.ExecuteNonQuery();
            // CommandText and CommandType are copied, so stored-procedure calls work on this path.
            cmd = new SqlCommand()
            {
                CommandText = query.GetCommand().CommandText,
                CommandType = query.GetCommand().CommandType
            };

            if (sqlTransaction != null)
            {
                cmd.Transaction = sqlTransaction;
            }

            // Bound to the same connection as the context-info command so the query sees the
            // tenant's CONTEXT_INFO.
            cmd.Connection = connection;

            // Parameters are rebuilt from name and value only, as in the other helpers.
            foreach (System.Data.Common.DbParameter param in query.GetCommand().Parameters)
            {
                SqlParameter sqlParam = new SqlParameter()
                {
                    ParameterName = param.ParameterName,
                    Value = param.Value
                };

                cmd.Parameters.Add(sqlParam);
            }
            // Returns the first column of the first row, or null when the result set is empty.
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Looks up the primary table's metadata and uses its IsTenatSpecific flag to choose the
        /// command. If the flag is set, the command comes from GetCommand with the current tenant
        /// ID; otherwise the plain command is used. The transaction is then either passed through
        /// or left out depending on whether one was given.
        /// </summary>
        private int CheckTenantSpecificAndExecuteNonQuery(TransactionalQuery query, DbTransaction transaction)
        {
            TableMetaData primTableMetaData = TableMetaDataManager.GetTableMetaData(query.PrimaryTableName);
            if (primTableMetaData.IsTenatSpecific)
            {
                if (transaction == null)
                {
                    // Tenant-specific table without a transaction: runs the command built for the
                    // current tenant ID.
                    return dataBase.ExecuteNonQuery(query.GetCommand(UserIdentity.TenantID));
                }
                return dataBase.ExecuteNonQuery(query.GetCommand(UserIdentity.TenantID),transaction);
            }

            // Tables not marked tenant-specific run the plain command, the same one the
            // isolation-off path would use.
            if (transaction == null)
            {
                return dataBase.ExecuteNonQuery(query.GetCommand());
            }
            return dataBase.ExecuteNonQuery(query.GetCommand(), transaction);

        }

        /// <summary>
        /// Reader version of the metadata choice: tenant-specific tables get the command built with
        /// the tenant ID, and other tables get the plain command. Closing the returned reader is
        /// left to the caller.
        /// </summary>
        private IDataReader CheckTenantSpecificAndExecuteReader(TransactionalQuery query, DbTransaction transaction)
        {
            TableMetaData primTableMetaData = TableMetaDataManager.GetTableMetaData(query.PrimaryTableName);
            if (primTableMetaData.IsTenatSpecific)
            {

                if (transaction == null)
                {
                    // Tenant-specific table without a transaction: returns a reader over the
                    // command built for the tenant ID.
                    return dataBase.ExecuteReader(query.GetCommand(UserIdentity.TenantID));
                }
                return dataBase.ExecuteReader(query.GetCommand(UserIdentity.TenantID),transaction);

            }

            // For a table that is not tenant-specific, the transaction alone decides which
            // database call runs.
            if (transaction == null)
            {
                return dataBase.ExecuteReader(query.GetCommand());
            }
            return dataBase.ExecuteReader(query.GetCommand(), transaction);
        }
        #endregion
    }


    /// <summary>
    /// Holds the process-wide switch that every tenant-aware method in SQLDBAccess checks first.
    /// </summary>
    public static class TenantIsolationConfiguration
    {
        #region Public Properties

        /// <summary>
        /// Read-only after type initialization, so changing the app setting at run time has no
        /// effect until the application restarts.
        /// </summary>
        public static bool AutoTenantIsolation
        {
            get { return _autoTenantIsolation; }
        }
        #endregion

        #region Declarations

        /// <summary>
        /// Reads the setting once, when the type is first used. A missing key becomes "False", so
        /// isolation is off by default. Convert.ToBoolean accepts "true" or "false" in any letter
        /// case; any other text throws, which surfaces as a TypeInitializationException when the
        /// property is first read.
        /// </summary>
        private static bool _autoTenantIsolation = Convert.ToBoolean(ConfigurationManager.AppSettings[AutoTenantCacheKey] ?? "False");
        /// <summary>
        /// As a const this key is fixed at compile time, so it already has its value when the field
        /// above is initialized, even though it is declared after that field.
        /// </summary>
        private const string AutoTenantCacheKey = "AutoIsolationTenant";


        #endregion
    }
}
