using System;
using System.Configuration;
using System.Linq;
using System.Text;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.DAL
{
    /// <summary>
    /// 	    Query class is used to create the command for database operation.
    ///   
    ///       Class_Diagram#Query
    ///   
    /// 	<seealso cref="FetchQuery"/>,
    /// 	<seealso cref="InsertQuery"/>,
    /// 	<seealso cref="UpdateQuery"/>,
    /// 	<seealso cref="DeleteQuery"/>,
    /// 
    /// 	<example>
    ///         <code title="Construction">
    ///     Query query;
    /// 
    ///     //Data Acccess Layer
    ///     public EmployeeInfo GetEmployeeInfo(string serviceProvider,int empID)
    ///     {
    ///         query = new FetchQuery((serviceProvider == null) ? ConfigurationReader.PrimaryConnectionStringName : serviceProvider);
    ///         query.TenantColumn = "TenantId";
    ///         query.PrimaryTableName = "EmployeeInfo";
    ///         query.SelectCondition = new StringBuilder("Select * from EmployeeInfo ");
    ///         query.FilterCondition.Append("EmployeeID = @EmployeeID");
    ///         
    ///         query.AddParameter("EmployeeID", empID);
    ///         IDataReader reader = new Database(serviceProvider).ExecuteReader(query.GetCommand(UserIdentity.TenantID));
    ///     }
    ///         </code>                   
    /// 	</example>
    /// </summary>
    public class TransactionalQuery : Query
    {
        /// <summary>
        /// Initializes a new instance of the TransactionalQuery class.
        /// </summary>
        /// <param name="connectionString">Connection String name.</param>
        public TransactionalQuery(string connectionString)
            : base(connectionString, (DataScope)null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TransactionalQuery class.
        /// </summary>
        /// <param name="connectionStringSettings">ConnectionStringSettings which is to be used.</param>
        public TransactionalQuery(ConnectionStringSettings connectionStringSettings)
            : base(connectionStringSettings, null, null)
        {

        }

    }
}
