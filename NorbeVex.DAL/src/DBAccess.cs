using System;
using System.Data;
using System.Data.Common;
using System.Configuration;

using NorbeVex.Library.Exceptions;

using NorbeVex.Library;

namespace NorbeVex.DAL
{
    /// <summary>
    /// This class is used to access the database. Uses the 'SQLDBAccess' class.
    /// </summary>
    public class DBAccess : IDBAccess, IDisposable
    {
        /// <summary>
        /// Every constructor assigns this field, and every interface member forwards to it.
        /// DBAccess adds only the privilege checks on the methods that run without tenant context.
        /// </summary>
        private IDBAccess dbAccess = null;

        /// <summary>
        /// Constructor. Accepts connection string name.
        /// </summary>
        /// <param name="connectionStringName"> string; Connection string name.</param>
        public DBAccess(string connectionStringName)
            : this(connectionStringName, null)
        {
        }

        /// <summary>
        /// Constructor. Accepts connection string name and tenant id.
        /// </summary>
        /// <param name="connectionStringName"> string; Connection string name.</param>
        /// <param name="tenantId"> User's Tenant Id value.</param>
        public DBAccess(string connectionStringName, string tenantId)
        {
            // The tenant id goes to the SQL implementation as given, so a null tenant id from the
            // single-argument constructor reaches SQLDBAccess as null.
            dbAccess = new SQLDBAccess(connectionStringName, tenantId);
        }

        /// <summary>
        /// Constructor. Accepts database connection string settings.
        /// </summary>
        /// <param name="connectionStringSettings">ConnectionStringSettings object.</param>
        public DBAccess(ConnectionStringSettings connectionStringSettings)
        {
            // No tenant id is passed in this overload, so how tenant scope is set here depends on
            // SQLDBAccess.
            dbAccess = new SQLDBAccess(connectionStringSettings);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <returns>Returns a DbDataAdapter instance.</returns>
        public DbDataAdapter GetDataAdapter()
        {
            // The adapter comes from the wrapped SQL implementation and is returned without any
            // tenant or privilege check in this class.
            return dbAccess.GetDataAdapter();
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A Query object.</param>
        /// <returns>A DataSet value.</returns>
        public DataSet ExecuteDataSet(FetchQuery query)
        {
            // Tenant-scoped calls run with no privilege check here. Scoping to the tenant is left
            // to the wrapped implementation.
            return dbAccess.ExecuteDataSet(query);
        }
        
        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A Query object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>A DataSet value.</returns>
        public DataSet ExecuteDataSet(FetchQuery query, DbTransaction transaction)
        {
            // The caller owns the transaction and must commit or roll it back. This method only
            // passes it through.
            return dbAccess.ExecuteDataSet(query, transaction);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>A DataSet value.</returns>
        public DataSet ExecuteDataSet(FetchQuery query, CommandType commandType)
        {
            return dbAccess.ExecuteDataSet(query, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>A DataSet value.</returns>
        public DataSet ExecuteDataSet(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            return dbAccess.ExecuteDataSet(query, transaction, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <returns>An int value.</returns>
        public int ExecuteNonQuery(TransactionalQuery query)
        {
            // No privilege check is made, unlike ExecuteNonQueryWithOutTenantContext, because the
            // query stays inside the tenant's scope.
            return dbAccess.ExecuteNonQuery(query);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An int value.</returns>
        public int ExecuteNonQuery(TransactionalQuery query, CommandType commandType)
        {
            return dbAccess.ExecuteNonQuery(query, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">An TransactionalQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>An int value.</returns>
        public int ExecuteNonQuery(TransactionalQuery query, DbTransaction transaction)
        {
            return dbAccess.ExecuteNonQuery(query, transaction);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An int value.</returns>
        public int ExecuteNonQuery(TransactionalQuery query, DbTransaction transaction, CommandType commandType)
        {
            return dbAccess.ExecuteNonQuery(query, transaction, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>        
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReader(FetchQuery query)
        {
            // The reader is handed straight back, so the caller must dispose it. It may keep the
            // underlying connection in use until then.
            return dbAccess.ExecuteReader(query);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReader(FetchQuery query, CommandType commandType)
        {
            return dbAccess.ExecuteReader(query, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReader(FetchQuery query, DbTransaction transaction)
        {
            return dbAccess.ExecuteReader(query, transaction);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReader(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            return dbAccess.ExecuteReader(query, transaction, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReader(TransactionalQuery query)
        {
            return dbAccess.ExecuteReader(query);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReader(TransactionalQuery query, CommandType commandType)
        {
            return dbAccess.ExecuteReader(query, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReader(TransactionalQuery query, DbTransaction transaction)
        {
            return dbAccess.ExecuteReader(query, transaction);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReader(TransactionalQuery query, DbTransaction transaction, CommandType commandType)
        {
            return dbAccess.ExecuteReader(query, transaction, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <returns>An object value.</returns>
        public object ExecuteScalar(FetchQuery query)
        {
            return dbAccess.ExecuteScalar(query);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">FetchQuery instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An object value.</returns>
        public object ExecuteScalar(FetchQuery query, CommandType commandType)
        {
            return dbAccess.ExecuteScalar(query, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>An object value.</returns>
        public object ExecuteScalar(FetchQuery query, DbTransaction transaction)
        {
            return dbAccess.ExecuteScalar(query, transaction);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An object value.</returns>
        public object ExecuteScalar(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            return dbAccess.ExecuteScalar(query, transaction, commandType);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A InsertQuery object.</param>
        /// <param name="primaryKey">Primary Key value.</param>
        /// <returns>A string value.</returns>
        public string InsertAndReturnGUID(InsertQuery query, string primaryKey)
        {
           // The result is returned as a string, and this wrapper neither parses nor checks it as
           // a GUID.
           return dbAccess.InsertAndReturnGUID(query, primaryKey);
        }

        #region IDBAccess Members without tenant context

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <returns>A DataSet value.</returns>
        public DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query)
        {
            // Cross-tenant access is allowed only when the current context is elevated or
            // product-admin. Each WithOutTenantContext overload repeats this same check before it
            // delegates.
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteDataSetWithOutTenantContext(query);
            }

            // A missing privilege throws instead of returning null or an empty set, so callers
            // cannot mistake a denial for an empty result. No inner exception is attached.
            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>A DataSet value.</returns>
        public DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, CommandType commandType)
        {
            // The check is made on every call, not cached, so a privilege change in the context
            // takes effect on the next call.
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteDataSetWithOutTenantContext(query, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>A DataSet value.</returns>
        public DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, DbTransaction transaction)
        {
            // The check comes before any database work, so a denied call never touches the
            // caller's transaction.
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteDataSetWithOutTenantContext(query, transaction);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>A DataSet value.</returns>
        public DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteDataSetWithOutTenantContext(query, transaction, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <returns>An int value.</returns>
        public int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query)
        {
            // Cross-tenant writes are held to the same privilege rule as cross-tenant reads.
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteNonQueryWithOutTenantContext(query);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An int value.</returns>
        public int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteNonQueryWithOutTenantContext(query, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">An TransactionalQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>An int value.</returns>
        public int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, DbTransaction transaction)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteNonQueryWithOutTenantContext(query, transaction);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An int value.</returns>
        public int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteNonQueryWithOutTenantContext(query, transaction, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query)
        {
            // The privilege is checked only when the reader is obtained. Rows read from it later
            // are not checked again.
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteReaderWithoutTenantContext(query);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteReaderWithoutTenantContext(query, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, DbTransaction transaction)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteReaderWithoutTenantContext(query, transaction);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteReaderWithoutTenantContext(query, transaction, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query)
        {
            // TransactionalQuery readers without tenant context follow the same privilege gate as
            // FetchQuery readers.
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteReaderWithoutTenantContext(query);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteReaderWithoutTenantContext(query, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, DbTransaction transaction)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteReaderWithoutTenantContext(query, transaction);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A TransactionalQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An IDataReader instance.</returns>
        public IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteReaderWithoutTenantContext(query, transaction, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <returns>An object value.</returns>
        public object ExecuteScalarWithOutTenantContext(FetchQuery query)
        {
            // Scalar results that skip the tenant filter need the same elevated or product-admin
            // privilege.
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteScalarWithOutTenantContext(query);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">FetchQuery instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An object value.</returns>
        public object ExecuteScalarWithOutTenantContext(FetchQuery query, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteScalarWithOutTenantContext(query, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <returns>An object value.</returns>
        public object ExecuteScalarWithOutTenantContext(FetchQuery query, DbTransaction transaction)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteScalarWithOutTenantContext(query, transaction);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A FetchQuery object.</param>
        /// <param name="transaction">A DbTransaction instance.</param>
        /// <param name="commandType">A CommandType instance.</param>
        /// <returns>An object value.</returns>
        public object ExecuteScalarWithOutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType)
        {
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.ExecuteScalarWithOutTenantContext(query, transaction, commandType);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }

        /// <summary>
        /// An IDBAccess interface method implementation.
        /// </summary>
        /// <param name="query">A InsertQuery object.</param>
        /// <param name="primaryKey">Primary Key value.</param>
        /// <returns>A string value.</returns>
        public string InsertAndReturnGUIDWithOutTenantContext(InsertQuery query, string primaryKey)
        {
            // Inserting without tenant context can write rows outside the current tenant, so the
            // same privilege gate applies.
            if (Context.IsElevatedPrivilege() || Context.IsProductAdminPrivilege())
            {
                return dbAccess.InsertAndReturnGUIDWithOutTenantContext(query, primaryKey);
            }

            throw new DBAccessException("No Privilege for access this method.", null);
        }
        #endregion

        /// <summary>
        /// An IDisposable interface method implementation..
        /// </summary>
        public void Dispose()
        {
            // The null guard keeps Dispose from throwing if a constructor failed before the field
            // was set. Repeated calls are all forwarded to the inner instance.
            if (dbAccess != null)
            {
                dbAccess.Dispose();
            }
        }
    }
}
