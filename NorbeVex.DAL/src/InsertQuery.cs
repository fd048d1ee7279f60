using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Text;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.DAL
{
    /// <summary>
    /// 	    InsertQuery class extends Transactional class to manage the insert command. It provides the helper function to assist
    /// 	    in creation of InserQuery and directly get the command object filled with query parameters. The class also enables
    /// 	    creation of query by direct constructing a well formated query
    ///   
    ///       Class_Diagram#InsertQuery
    ///   
    /// 	<seealso cref="Query"/>,
    /// 	<seealso cref="FetchQuery"/>,
    /// 	<seealso cref="UpdateQuery"/>,
    /// 	<seealso cref="DeleteQuery"/>,
    /// 
    /// 	<example>
    ///         <code title="Example">
    ///     InsertQuery query;
    /// 
    ///     public int AddEmployees(string serviceProvider,List<EmployeeInfo> employeeList)
    ///     {
    ///         query = new InsertQuery((serviceProvider == null) ? ConfigurationReader.PrimaryConnectionStringName : serviceProvider);
    ///         query.TenantColumn = "TenantId";
    ///         query.PrimaryTableName = "EmployeeInfo";
    ///         query.Columns = new StringBuilder("(empName,empEmailID");
    ///         query.Values = new StringBuilder("(@empName,@empEmailID");
    ///         
    ///         query.AddNullableParameter("empName", info.Name);
    ///         query.AddNullableParameter("empEmailID", info.EmailID);
    ///         int recordCount = database.ExecuteNonQuery(query.GetCommand(UserIdentity.TenantID))
    ///    }
    ///         </code>
    /// 	</example>
    /// </summary>
    public class InsertQuery : TransactionalQuery
    {
        /// <summary>
        /// Initializes a new instance of the InsertQuery class.
        /// </summary>
        /// <param name="connectionString">Connection String name.</param>
        public InsertQuery(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InsertQuery class.
        /// </summary>
        /// <param name="connectionStringSettings">ConnectionStringSettings which is to be used.</param>
        public InsertQuery(ConnectionStringSettings connectionStringSettings)
            : base(connectionStringSettings)
        {
            
        }

        #region Public Members
        public StringBuilder Columns
        {
            get;
            set;
        }

        public StringBuilder Values
        {
            get;
            set;
        }

        [Obsolete("Please use Query and Condition separately")]
        public StringBuilder QueryWithCondition
        {
            get;
            set;
        }
        #endregion Public Members

        #region methods

        /// <summary>
        /// Returns the DbCommand object of the Query
        /// </summary>
        /// <returns></returns>
        public override DbCommand GetCommand()
        {
            DbCommand command = base.GetCommand();
            command.CommandText = this.ToString();
            return command;
        }

        /// <summary>
        /// Returns the DbCommand object of the Query
        /// </summary>
        /// <returns></returns>
        public override DbCommand GetCommand(string tenantId)
        {
            DbCommand command = base.GetCommand(tenantId);
            command.CommandText = this.ToString(tenantId);
            return command;
        }

        /// <summary>
        /// Without the tenant id this returns "Insert into &lt;table&gt;&lt;Columns&gt; values
        /// &lt;Values&gt;". No space is added after the table name, so Columns should begin with
        /// "(" or a space.
        /// </summary>
        public override string ToString()
        {
            if (Columns != null && Values != null)
            {
                 
                 return
                    "Insert into " + PrimaryTableName + Columns.ToString() + " values " +
                    Values.ToString();
            }
            else
            {
                  return QueryWithCondition.ToString();
            }
        }

        public string ToString(string tenantId)
        {
            if (Columns != null && Values != null)
            {
                
                // The check is a plain substring match on TenantColumn, so any column name
                // containing that text also causes the throw.
                if (Columns.ToString().Contains(TenantColumn))
                {
                    throw new DBAccessException("TenantId is already there in query."); 
                }

                StringBuilder query = new StringBuilder();
                StringBuilder columns = new StringBuilder(Columns.ToString());
                StringBuilder values = new StringBuilder(Values.ToString());
                
                if (columns.ToString().Contains(")"))
                {
                    // Copies of Columns and Values are edited before the last ")". The caller's
                    // builders stay as they were, so a second call builds the same text.
                    columns.Insert(columns.ToString().LastIndexOf(")"), "," + TenantColumn);
                }
                else
                {
                    // With no ")", the lists are later wrapped in parentheses. "empName" becomes
                    // "(empName,TenantId)".
                    columns.Append("," + TenantColumn);
                }
                
                if (values.ToString().Contains(")"))
                {
                    values.Insert(values.ToString().LastIndexOf(")"), ",@tenantId");
                }
                else
                {
                    values.Append(",@tenantId");
                }

                // The inserted column is TenantColumn, the one the check above looks for.
                query.Append("Insert into " + PrimaryTableName);
                
                if (columns.ToString().Contains(")"))
                {
                    query.Append(columns);
                }
                else
                {
                    query.Append("(" + columns + ")");
                }

                if (values.ToString().Contains(")"))
                {
                    query.Append(" Values " + values);
                }
                else
                {
                    query.Append(" Values (" + values + ")");
                }

                return query.ToString();
            }
            else if (QueryWithCondition != null)
            {
                if (QueryWithCondition.ToString().Contains(TenantColumn))
                {
                    throw new DBAccessException("TenantId is already there in query.");
                }

                // The legacy single-string form is rewritten by QueryParser to carry the tenant
                // context.
                return QueryParser.InsertQueryWithTenantContext(QueryWithCondition.ToString(), TenantColumn);

            }
            else
            {
                return QueryWithCondition.ToString();
            }

        }



        #endregion methods

    }
    
}
