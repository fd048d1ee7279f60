using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.DAL
{
    /// <summary>
    /// 	    FetchQuery calss extends Query class to manage the command which is going to used for fetching the data.
    /// 	    It provides a function to directly create the command object by implicitly combining it with applicable
    /// 	    filters based on the current data access scope
    ///   
    ///       Class_Diagram#FetchQuery
    ///   
    /// 	<seealso cref="Query"/>,
    /// 	<seealso cref="InsertQuery"/>,
    /// 	<seealso cref="UpdateQuery"/>,
    /// 	<seealso cref="DeleteQuery"/>,
    /// 
    /// 	<example>
    ///         <code title="Construction">
    ///     FetchQuery query;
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
    public class FetchQuery : Query
    {
        /// <summary>
        /// FetchQueryType specifying the operation view,edit and Delete
        /// </summary>
        FetchType FetchQueryType;
        #region Constructors


        /// <summary>
        /// Constructor using Connection String and DataScope
        /// </summary>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        /// <param name="dataScope">DataScope which is to be used to filter the data's</param>
        public FetchQuery(string connectionStringName, DataScope dataScope, EntityBasedDataScope entityBasedDataScope)
            : base(connectionStringName, dataScope, entityBasedDataScope)
        { 
        }

        /// <summary>
        /// Constructor using Connection String and DataScope
        /// </summary>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        /// <param name="dataScope">DataScope which is to be used to filter the data's</param>
        public FetchQuery(string connectionStringName, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string operationalTenantId)
            : base(connectionStringName, dataScope, entityBasedDataScope, operationalTenantId)
        { 
        }

        /// <summary>
        /// Constructor using ConnectionStringSettings 
        /// </summary>
        /// <param name="connectionStringSettings"></param>
        public FetchQuery(ConnectionStringSettings connectionStringSettings, DataScope dataScope, EntityBasedDataScope entityBasedDataScope)
            : base(connectionStringSettings, dataScope, entityBasedDataScope)
        {
        }

        /// <summary>
        /// Constructor using Connection String 
        /// </summary>
        /// <param name="connectionStringName"></param>
        public FetchQuery(string connectionStringName)
            : base(connectionStringName)
        {
        }

        /// <summary>
        /// Constructor using Connection String 
        /// </summary>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        public FetchQuery(string connectionStringName, string tenantId)
            : base(connectionStringName, tenantId)
        {
        }

        /// <summary>
        /// Constructor using ConnectionStringSettings 
        /// </summary>
        /// <param name="connectionStringSettings"></param>
        public FetchQuery(ConnectionStringSettings connectionStringSettings)
            : base(connectionStringSettings)
        {
        }

        /// <summary>
        /// Constructor using Connection String and DataScope
        /// </summary>
        /// <param name="entityIdentifier">Entity Identifier is unique name of the Table</param>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        /// <param name="dataScope">DataScope which is to be used to filter the data's</param>
        public FetchQuery(string entityIdentifier, FetchType fetchQueryType,string connectionStringName, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string operationalTenantId)
            : base(entityIdentifier, connectionStringName, dataScope, entityBasedDataScope, operationalTenantId)
        {
            FetchQueryType = fetchQueryType;
        }

        /// <summary>
        /// Constructor using ConnectionStringSettings 
        /// </summary>
        /// <param name="entityIdentifier">Entity Identifier is unique name of the Table</param>
        /// <param name="connectionStringSettings">ConnectionString Settings whichis to be used to connect to the database.</param>
        /// <param name="dataScope">DataScope which is to be used to filter the data's</param>
        /// /// <param name="operationalTenantId"></param>
        public FetchQuery(string entityIdentifier, FetchType fetchQueryType, ConnectionStringSettings connectionStringSettings, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string operationalTenantId)
            : base(entityIdentifier, connectionStringSettings, dataScope, entityBasedDataScope, operationalTenantId)
        {
            FetchQueryType = fetchQueryType;
        }

        /// <summary>
        /// Constructor using Connection String 
        /// </summary>
        /// <param name="entityIdentifier">Entity Identifier is unique name of the Table</param>
        /// <param name="connectionStringName"></param>
        public FetchQuery(string entityIdentifier, FetchType fetchQueryType, string connectionStringName, string operationalTenantId)
            : base(entityIdentifier, connectionStringName, operationalTenantId)
        {
            FetchQueryType = fetchQueryType;
        }

        /// <summary>
        /// Constructor using ConnectionStringSettings 
        /// </summary>
        /// <param name="entityIdentifier">Entity Identifier is unique name of the Table</param>
        /// <param name="connectionStringSettings"></param>
        public FetchQuery(string entityIdentifier, ConnectionStringSettings connectionStringSettings, string operationalTenantId)
            : base(entityIdentifier, connectionStringSettings, operationalTenantId)
        {
        }
        #endregion Constructors

        #region Public Members

        /// <summary>
        /// Leading SELECT text. Every ToString branch concatenates it, so it must be set before the
        /// command is built.
        /// </summary>
        public StringBuilder SelectCondition
        {
            get;
            set;
        }

        /// <summary>
        /// Caller's own WHERE predicate without the keyword. It is joined with " and " after any
        /// scope or tenant condition.
        /// </summary>
        public StringBuilder FilterCondition
        {
            get;
            set;
        }

        public StringBuilder TenantCondition
        {
            get;
            set;
        }

        #endregion

        #region methods
        /// <summary>
        /// Builds the full SELECT. It uses the data scope when both scopes are set, otherwise the
        /// tenant filter and/or FilterCondition. The tenant filter is computed first, which may run
        /// a scope query against the database.
        /// </summary>
        public override string ToString()
        {
            string tenantScopeFilterCondition = GetTenantScopeFilterCondition();

            if (EntityBasedDataScope != null && DataScope != null)
            {
                // Shape of the result: Select ... where <bridge>(<select list> Where <condition>)
                // and <tenant filter> and <FilterCondition>. The bridge text is placed directly
                // before the opening parenthesis, so it must end in something like "Id IN".
                string bridgeCond = EntityBasedDataScope.BridgeFilter.Condition;
                string selectionCond = DataScope.Filter.Condition;
                string selectList = DataScope.Filter.SelectList;

                //Transform the condition and prepare the query
                string condition = string.Empty;
                string scopedFilterCondition=string.Empty;
                // Both the condition and the select list have the scope's dynamic variables
                // substituted before they are concatenated.
                condition = DataScope.TransformDataScopeCondtion(selectionCond, DataScope.DynamicVariables);
                scopedFilterCondition =  DataScope.TransformDataScopeCondtion(selectList, DataScope.DynamicVariables);
                string scopedQuery = SelectCondition + " where " 
                    + bridgeCond + "(" + scopedFilterCondition + (string.IsNullOrEmpty(condition) ? string.Empty : " Where " + condition) + ") "
                    + (string.IsNullOrEmpty(tenantScopeFilterCondition) ? string.Empty : " and " + tenantScopeFilterCondition);
                if (FilterCondition != null && !string.IsNullOrEmpty(FilterCondition.ToString()))
                {
                    scopedQuery = scopedQuery + " and " + FilterCondition;
                }
                return scopedQuery;
            }
            else if (FilterCondition != null && !string.IsNullOrEmpty(FilterCondition.ToString()))
            {
                // When the tenant filter is empty, the text becomes "where " followed directly by
                // FilterCondition, with no leading " and ".
                return SelectCondition + " where " + tenantScopeFilterCondition + (string.IsNullOrEmpty(tenantScopeFilterCondition) ? string.Empty : " and ") + FilterCondition;
            }
            else
            {
                // With no filter of either kind, the SELECT is returned without a WHERE clause.
                return SelectCondition.ToString() + (string.IsNullOrEmpty(tenantScopeFilterCondition) ? string.Empty : " where " + tenantScopeFilterCondition);
            }
        }

        public override DbCommand GetCommand()
        {
            DbCommand command = base.GetCommand();
            command.CommandText = this.ToString();
            return command;
        }
        #endregion methods

        #region Helper Methods

        /// <summary>
        /// Returns "( &lt;bridge&gt; IN ('id1','id2') )", with an extra "or Tenant_Code = '&lt;user
        /// tenant&gt;'" for the Tenant entity, or an empty string when no ids result. For example,
        /// ids a and b with bridge TenantId give "( TenantId IN ('a','b') )".
        /// </summary>
        private string GetTenantScopeFilterCondition()
        {
            if (EntityTenantScope == null)
            {
                return string.Empty;
            }

            List<string> tenantIdCollection = new List<string>();

            switch (FetchQueryType)
            {
                case FetchType.View:
                    if (EntityTenantScope.ViewTenantScope != null)
                    {
                        // The selective-tenant list is used only when it is non-empty. Quotes are
                        // stripped and the list is split on commas, so "'a','b'" yields a and b.
                        // Spaces after commas are kept as part of the ids.
                        if ("98654139-dc8f-e111-95b3-000c29c8e241".Equals(EntityTenantScope.ViewTenantScope.Id) && !string.IsNullOrEmpty(EntityTenantScope.ViewSelectiveTenant))
                        {
                            tenantIdCollection.AddRange(EntityTenantScope.ViewSelectiveTenant.Replace("\'", string.Empty).Split(','));
                        }
                        else if ("52e4a5ee-db8f-e111-95b3-000c29c8e241".Equals(EntityTenantScope.ViewTenantScope.Id))
                        {
                            tenantIdCollection.Add(OperationalTenantId);
                        }
                        else
                        {
                            tenantIdCollection.AddRange(ExecuteTenantScopeQuery(EntityTenantScope.ViewTenantScope.FilterQuery));
                        }
                    }
                    break;

                case FetchType.Edit:

                    if (EntityTenantScope.EditTenantScope != null)
                    {
                        if ("98654139-dc8f-e111-95b3-000c29c8e241".Equals(EntityTenantScope.EditTenantScope.Id) && !string.IsNullOrEmpty(EntityTenantScope.EditSelectiveTenant))
                        {
                            tenantIdCollection.AddRange(EntityTenantScope.EditSelectiveTenant.Replace("\'", string.Empty).Split(','));
                        }
                        else if ("52e4a5ee-db8f-e111-95b3-000c29c8e241".Equals(EntityTenantScope.EditTenantScope.Id))
                        {
                            tenantIdCollection.Add(OperationalTenantId);
                        }
                        else
                        {
                            tenantIdCollection.AddRange(ExecuteTenantScopeQuery(EntityTenantScope.EditTenantScope.FilterQuery));
                        }
                    }
                    break;

                case FetchType.Delete:
                    if (EntityTenantScope.DeleteTenantScope != null)
                    {
                        if ("98654139-dc8f-e111-95b3-000c29c8e241".Equals(EntityTenantScope.DeleteTenantScope.Id) && !string.IsNullOrEmpty(EntityTenantScope.DeleteSelectiveTenant))
                        {
                            tenantIdCollection.AddRange(EntityTenantScope.DeleteSelectiveTenant.Replace("\'", string.Empty).Split(','));
                        }
                        else if ("52e4a5ee-db8f-e111-95b3-000c29c8e241".Equals(EntityTenantScope.DeleteTenantScope.Id))
                        {
                            tenantIdCollection.Add(OperationalTenantId);
                        }
                        else
                        {
                            tenantIdCollection.AddRange(ExecuteTenantScopeQuery(EntityTenantScope.DeleteTenantScope.FilterQuery));
                        }
                        // This break sits inside the if. The outer break covers the case where
                        // DeleteTenantScope is null.
                        break;
                    }
                    break;
            }            

            // No ids means no tenant restriction at all, not a filter that matches nothing.
            if (tenantIdCollection.Count > 0)
            {
                // Single quotes in each id are doubled before the ids are embedded as SQL
                // literals. Null ids are passed to Join unchanged.
                string condition = string.Format(CultureInfo.InvariantCulture, "( {0} IN ('{1}') ", TenantBridgeCondition, string.Join("','", tenantIdCollection.Select(tenantId => tenantId == null ? null : tenantId.Replace("'", "''"))));

                // Only for the Tenant entity is the user's own tenant row added by Tenant_Code, in
                // addition to the scoped ids. EntityId must not be null here.
                if (EntityTenantScope.EntityId.Equals("Tenant", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(NorbeVex.Library.UserIdentity.TenantID))
                {
                    condition = condition + " or Tenant_Code = '" + NorbeVex.Library.UserIdentity.TenantID.Replace("'", "''") + "'";
                }

                // Closes the parenthesis opened in the format string, so the "or" stays grouped
                // with the IN list.
                condition = condition + ")";

                return condition;
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs a tenant-scope query on the "NorbeVexConnectionString" database, not the database
        /// this query targets. It returns the first column of every row as a string.
        /// </summary>
        IEnumerable<string> ExecuteTenantScopeQuery(string query)
        {
            Database dbInstance = CelloDbFactory.CreateDataBase("NorbeVexConnectionString");
            List<string> collection = new List<string>();
            using (DbCommand dbCommand = dbInstance.DbProviderFactory.CreateCommand())
            {
                // Placeholders in the stored query are resolved against OperationalTenantId before
                // it runs.
                dbCommand.CommandText = TenantScope.TransformTenantScopeCondtion(query, OperationalTenantId);
                dbCommand.CommandType = CommandType.Text;
                using (var dataReader = dbInstance.ExecuteReader(dbCommand))
                {
                    while (dataReader.Read())
                    {
                        // A DBNull value in the first column becomes an empty string.
                        collection.Add(dataReader[0].ToString());
                    }
                }
                return collection;
            }
        }

        #endregion
    }
}
