using System;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.DAL
{
    /// <summary>
    /// 	    UpdateQuery class extends Transactional class to manage the insert command. It provides the helper function to assist
    ///         in creation of UpdateQuery and directly get the command object filled with query parameters. The class also enables
    ///         creation of query by direct constructing a well formated query
    ///   
    ///       Class_Diagram#UpdateQuery
    ///   
    /// 	<seealso cref="Query"/>,
    /// 	<seealso cref="FetchQuery"/>,
    /// 	<seealso cref="InsertQuery"/>,
    /// 	<seealso cref="DeleteQuery"/>,
    /// 
    /// 	<example>
    ///         <code title="Example">
    ///     UpdateQuery query;
    /// 
    ///     public int EditEmployees(string serviceProvider, EmployeeInfo empInfo)
    ///     {
    ///         query = new UpdateQuery((serviceProvider == null) ? ConfigurationReader.PrimaryConnectionStringName : serviceProvider);
    ///         query.TenantColumn = "TenantId";
    ///         query.PrimaryTableName = "EmployeeInfo";
    ///         query.Query = new StringBuilder("Update EmployeeInfo set ");
    ///         query.Condition = new StringBuilder("EmpID = @empID");
    ///         query.Query.Append("EmployeeName = @EmployeeName");
    ///
    ///         if (query.AddNullableParameter("empName", info.Name);
    ///            query.Query.Append(" , CT1 =  @CT1");
    ///         
    ///         query.AddNullableParameter("empEmailID", info.EmailID);
    ///         int recordCount = database.ExecuteNonQuery(query.GetCommand(UserIdentity.TenantID));
    ///    }
    ///         </code>
    /// 	</example>
    /// </summary>
    public class UpdateQuery : TransactionalQuery
    {
        /// <summary>
        /// Initializes a new instance of the UpdateQuery class.
        /// </summary>
        /// <param name="connectionString">Connection String name.</param>
        public UpdateQuery(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Initializes a new instance of the UpdateQuery class.
        /// </summary>
        /// <param name="connectionStringSettings">ConnectionStringSettings which is to be used.</param>
        public UpdateQuery(ConnectionStringSettings connectionStringSettings)
            : base(connectionStringSettings)
        {

        }

        #region Public Members
        public StringBuilder Query { get; set; }

        public StringBuilder Condition { get; set; }

        [Obsolete("Please use Query and Condition separately")]
        public StringBuilder QueryWithCondition { get; set; }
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
        /// Joins as "&lt;Query&gt; where &lt;Condition&gt;" with no tenant restriction, so the
        /// caller's Condition must already limit the rows.
        /// </summary>
        public override string ToString()
        {
            if (Query != null && Condition != null)
            {

                return Query + " where " + Condition;
            }
            else
            {
                return QueryWithCondition.ToString();
            }
        }

        public string ToString(string tenantId)
        {
            if (Query != null && Condition != null)
            {
                // A substring match on TenantColumn. Any Condition that mentions that text throws
                // before anything is changed.
                if (Condition.ToString().Contains(TenantColumn))
                {
                    throw new DBAccessException(string.Format("TenantId is already there in query."));
                }

                // A copy is edited, so the caller's Condition stays as it was and a second call
                // builds the same text.
                StringBuilder condition = new StringBuilder(Condition.ToString());
                // When Condition contains ")" or an OR, the whole Condition (up to any ";") is
                // wrapped in parentheses and the tenant clause follows it, so it restricts every
                // group and every OR term.
                if (condition.ToString().Contains(")") || Regex.IsMatch(condition.ToString(), @"\bor\b", RegexOptions.IgnoreCase))
                {
                    int end = condition.ToString().Contains(";") ? condition.ToString().IndexOf(";") : condition.Length;
                    condition.Insert(end, ") and " + TenantColumn + " = @tenantId");
                    condition.Insert(0, "(");
                }
                else if (condition.ToString().Contains(";"))
                {
                    condition.Insert(condition.ToString().IndexOf(";"), " and " + TenantColumn + " = @tenantId");
                }
                else
                {
                    condition.Append(" and " + TenantColumn + " = @tenantId");
                }

                return Query + " where " + condition;
            }
            else if (QueryWithCondition != null)
            {
                if (QueryWithCondition.ToString().Contains(TenantColumn))
                {
                    throw new DBAccessException("TenantId is already there in query.");
                }

                // The legacy combined form is passed to QueryParser, which adds the tenant
                // condition.
                return QueryParser.AddTenantConditionToQuery(QueryWithCondition, TenantColumn);

            }
            else
            {
                return QueryWithCondition.ToString();
            }
        }

        #endregion methods
    }

}
