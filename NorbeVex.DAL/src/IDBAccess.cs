using System;
using System.Data;
using System.Data.Common;

namespace NorbeVex.DAL
{
    /// <summary>
    /// DBAccess interface
    /// </summary>
    public interface IDBAccess : IDisposable
    {
        #region ExecuteDataSet

        /// <summary>
        /// Executes the query and returns a datatset
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <returns>DataSet</returns>
        DataSet ExecuteDataSet(FetchQuery query);

        /// <summary>
        /// Executes the query and returns a datatset
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>DataSet</returns>
        DataSet ExecuteDataSet(FetchQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and returns a datatset
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">DbTransaction</param>
        /// <returns>DataSet</returns>
        DataSet ExecuteDataSet(FetchQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and returns a datatset
        /// </summary>
        /// <param name="query">Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>DataSet</returns>
        DataSet ExecuteDataSet(FetchQuery query, DbTransaction transaction, CommandType commandType);

        /// <summary>
        /// Executes the query and returns a datatset without tenant specific filter
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <returns>DataSet</returns>
        DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query);

        /// <summary>
        /// Executes the query and returns a datatset without tenant specific filter
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>DataSet</returns>
        DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and returns a datatset without tenant specific filter
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">DbTransaction</param>
        /// <returns>DataSet</returns>
        DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and returns a datatset without tenant specific filter
        /// </summary>
        /// <param name="query">Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>DataSet</returns>
        DataSet ExecuteDataSetWithOutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType);

        #endregion

        #region ExecuteNonQuery

        /// <summary>
        /// Executes the query and returns no. of rows affected
        /// </summary>
        /// <param name="query">Insert/Update/Delete Query</param>
        /// <returns>No. of rows affected</returns>
        int ExecuteNonQuery(TransactionalQuery query);

        /// <summary>
        /// Executes the query and returns no. of rows affected
        /// </summary>
        /// <param name="query">Insert/Update/Delete Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>No. of rows affected</returns>
        int ExecuteNonQuery(TransactionalQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and returns no. of rows affected
        /// </summary>
        /// <param name="query">Insert/Update/Delete Query</param>
        /// <param name="transaction">Transaction</param>
        /// <returns>No. of rows affected</returns>
        int ExecuteNonQuery(TransactionalQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and returns no. of rows affected
        /// </summary>
        /// <param name="query">Insert/Update/Delete Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>No. of rows affected</returns>
        int ExecuteNonQuery(TransactionalQuery query, DbTransaction transaction, CommandType commandType);

        /// <summary>
        /// Executes the query and returns no. of rows affected with out tenant context
        /// </summary>
        /// <param name="query">Insert/Update/Delete Query</param>
        /// <returns>No. of rows affected</returns>
        int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query);

        /// <summary>
        /// Executes the query and returns no. of rows affected with out tenant context
        /// </summary>
        /// <param name="query">Insert/Update/Delete Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>No. of rows affected</returns>
        int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and returns no. of rows affected with out tenant context
        /// </summary>
        /// <param name="query">Insert/Update/Delete Query</param>
        /// <param name="transaction">Transaction</param>
        /// <returns>No. of rows affected</returns>
        int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and returns no. of rows affected with out tenant context
        /// </summary>
        /// <param name="query">Insert/Update/Delete Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>No. of rows affected</returns>
        int ExecuteNonQueryWithOutTenantContext(TransactionalQuery query, DbTransaction transaction, CommandType commandType);

        #endregion

        #region ExecuteReader

        /// <summary>
        /// Executes the query and return a datareader
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReader(FetchQuery query);

        /// <summary>
        /// Executes the query and return a datareader
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReader(FetchQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and return a datareader
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">Transaction</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReader(FetchQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and return a datareader
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReader(FetchQuery query, DbTransaction transaction, CommandType commandType);

        /// <summary>
        /// Executes the query and return a datareader without tenant context
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query);

        /// <summary>
        /// Executes the query and return a datareader without tenant context
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and return a datareader without tenant context
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">Transaction</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and return a datareader without tenant context
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReaderWithoutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType);

        /// <summary>
        /// Executes the query and return a datareader
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReader(TransactionalQuery query);

        /// <summary>
        /// Executes the query and return a datareader
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReader(TransactionalQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and return a datareader
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">Transaction</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReader(TransactionalQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and return a datareader
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReader(TransactionalQuery query, DbTransaction transaction, CommandType commandType);

        /// <summary>
        /// Executes the query and return a datareader without tenant context
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query);

        /// <summary>
        /// Executes the query and return a datareader without tenant context
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and return a datareader without tenant context
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">Transaction</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and return a datareader without tenant context
        /// </summary>
        /// <param name="query">Select Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>IDataReader</returns>
        IDataReader ExecuteReaderWithoutTenantContext(TransactionalQuery query, DbTransaction transaction, CommandType commandType);

        #endregion

        #region ExecuteScalar

        /// <summary>
        /// Executes the query and returns first row in the scalar value
        /// </summary>
        /// <param name="query">Scalar Query</param>
        /// <returns>scalar value</returns>
        object ExecuteScalar(FetchQuery query);

        /// <summary>
        /// Executes the query and returns first row in the scalar value
        /// </summary>
        /// <param name="query">Scalar Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>scalar value</returns>
        object ExecuteScalar(FetchQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and returns first row in the scalar value
        /// </summary>
        /// <param name="query">Scalar Query</param>
        /// <param name="transaction">Transaction</param>
        /// <returns>scalar value</returns>
        object ExecuteScalar(FetchQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and returns first row in the scalar value
        /// </summary>
        /// <param name="query">Scalar Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>scalar value</returns>
        object ExecuteScalar(FetchQuery query, DbTransaction transaction, CommandType commandType);

        /// <summary>
        /// Executes the query and returns first row in the scalar value without tenant context
        /// </summary>
        /// <param name="query">Scalar Query</param>
        /// <returns>scalar value</returns>
        object ExecuteScalarWithOutTenantContext(FetchQuery query);

        /// <summary>
        /// Executes the query and returns first row in the scalar value without tenant context
        /// </summary>
        /// <param name="query">Scalar Query</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>scalar value</returns>
        object ExecuteScalarWithOutTenantContext(FetchQuery query, CommandType commandType);

        /// <summary>
        /// Executes the query and returns first row in the scalar value without tenant context
        /// </summary>
        /// <param name="query">Scalar Query</param>
        /// <param name="transaction">Transaction</param>
        /// <returns>scalar value</returns>
        object ExecuteScalarWithOutTenantContext(FetchQuery query, DbTransaction transaction);

        /// <summary>
        /// Executes the query and returns first row in the scalar value without tenant context
        /// </summary>
        /// <param name="query">Scalar Query</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>scalar value</returns>
        object ExecuteScalarWithOutTenantContext(FetchQuery query, DbTransaction transaction, CommandType commandType);

        #endregion

        #region Insert

        /// <summary>
        /// Executes an insert query and returns the primary key value of the inserted record
        /// </summary>
        /// <param name="query">InsertQuery</param>
        /// <param name="primaryKey">PrimaryKey</param>
        /// <returns>Primary Key Value</returns>
        string InsertAndReturnGUID(InsertQuery query, string primaryKey);

        /// <summary>
        /// Executes an insert query and returns the primary key value of the inserted record without tenant context
        /// </summary>
        /// <param name="query">InsertQuery</param>
        /// <param name="primaryKey">PrimaryKey</param>
        /// <returns>Primary Key Value</returns>
        string InsertAndReturnGUIDWithOutTenantContext(InsertQuery query, string primaryKey);

        #endregion

        /// <summary>
        /// Returns the Current DataAdapter
        /// </summary>
        /// <returns>DBDataAdapter</returns>
        DbDataAdapter GetDataAdapter();
    }
}
