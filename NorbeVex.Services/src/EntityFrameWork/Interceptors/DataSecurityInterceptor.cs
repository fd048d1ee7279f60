/*
 * Hooks Entity Framework command execution to enforce per-entity data scopes and tenant isolation.
 * Each Executing hook first requires a text command whose first DbContext implements
 * ICelloEFContext with an entity identifier, then loads entity metadata for UserIdentity.TenantID.
 * Reader and scalar commands are rewritten through IQueryParserService.TransformQuery with a view
 * data-scope fragment. For UPDATE or DELETE commands, the entity behind the first Deleted or
 * Modified tracked entry is checked against an edit or delete fragment. This is done either by
 * running a pre-check SELECT or by wrapping the command in IF EXISTS ... ELSE RAISERROR.
 * NonQueryExecuted turns that raised error number back into UnauthorizedAccessException, and
 * DataScopeHelper builds the fragments from the access control service's scopes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Services.AccessControlManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.EntityFrameWork.Interceptors;

namespace NorbeVex.Services.EntityFrameWork.Interceptors
{
    /// <summary>
    /// Security service is to apply security for insert,update,retrieve and delete operations
    /// </summary>
	public class DataSecurityInterceptor : IDbCommandInterceptor
	{
	    /// <summary>
	    /// Error number raised by the IF EXISTS wrapper built in NonQueryExecuting and matched in
	    /// NonQueryExecuted; both sides read this field, so they stay in step.
	    /// </summary>
	    private static int _errorMessageCode = 55000;
        private static string _unAuthorizedAccess = "You are unauthorized to update or remove this record";
        /// <summary>
        /// Splits SQL text on runs of whitespace; \s already covers \r and \t.
        /// </summary>
        private static string _spaceDelimiterRegexPattern = @"[\s\r\t]+";

        /// <summary>
        /// Only a SqlException carrying the data-scope error number is translated; successful runs
        /// and any other exception pass through untouched.
        /// </summary>
        public void NonQueryExecuted(System.Data.Common.DbCommand command, System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<int> interceptionContext)
        {
            if (interceptionContext == null || interceptionContext.Exception == null || !(interceptionContext.Exception is SqlException))
            {
                return;
            }
            if((interceptionContext.Exception as SqlException).Number == _errorMessageCode)
            {
                throw new UnauthorizedAccessException(_unAuthorizedAccess);
            }
        }

        /// <summary>
        /// Unlike the reader and scalar hooks, this one skips when the context has no privilege,
        /// and it does not look at ElevatePrivilege.
        /// </summary>
        public void NonQueryExecuting(System.Data.Common.DbCommand command, System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<int> interceptionContext)
        {
            if (command.CommandType != CommandType.Text)
            {
                return;
            }

            ICelloEFContext celloContext = TryGetCelloContext(interceptionContext);
            //if celloContext is null or if entityIdentifier or privilege is null then return input query
            if ((celloContext == null) || string.IsNullOrEmpty(celloContext.Privilege) || string.IsNullOrEmpty(celloContext.EntityIdentifier))
                return;

            // The cast throws InvalidCastException if the context is not an IObjectContextAdapter;
            // a DbContext is one.
            var objectContext = ((IObjectContextAdapter)celloContext).ObjectContext;
            if (objectContext == null)
            {
                return;
            }

            // With no pending deletes or modifications, such as a pure insert, the command runs
            // unchanged.
            var stateManagerScope = objectContext.ObjectStateManager.GetObjectStateEntries(EntityState.Deleted | EntityState.Modified);
            if (stateManagerScope == null || stateManagerScope.Count() < 1)
            {
                return;
            }

            EntityMetaData entityMetadata = ServiceLocator.Resolve<IDataManagementService>().GetEntityMetaData(celloContext.EntityIdentifier, UserIdentity.TenantID);
            if (entityMetadata == null)
            {
                return;
            }

            // Any text not starting with UPDATE is treated as a delete; for such text that also
            // doesn't start with DELETE, the fragment is null unless the privilege carries the
            // delete prefix, so the command is left alone.
            EntityOperation operationType = command.CommandText.StartsWith("UPDATE", StringComparison.OrdinalIgnoreCase) ? EntityOperation.Edit : EntityOperation.Delete;
            string dataScopeForNonQuery = GetDataScopeQueryForEntityOperation(celloContext, command.CommandText, entityMetadata, operationType);

            if (string.IsNullOrEmpty(dataScopeForNonQuery))
            {
                return;
            }

            // Keeps the part after the first dot, e.g. "sales.Orders" becomes "Orders", which is
            // the bare name GetDataScopeAliasName matches.
            var schemaTableNameParts = entityMetadata.SchemaTableName.Contains('.') ? entityMetadata.SchemaTableName.Split(new char[] { '.' })[1] : entityMetadata.SchemaTableName;
            string tableAliasName = GetDataScopeAliasName(dataScopeForNonQuery, schemaTableNameParts);
            // The record key comes from the first Deleted or Modified tracked entry, not from the
            // SQL text.
            string identifier = GetIdentifier(stateManagerScope.FirstOrDefault(), entityMetadata);

            if (string.IsNullOrEmpty(identifier))
            {
                return;
            }

            //Avoid DataScope injection directly in the base query, because instead of REPLACE its throwing error for facets (child entities) datascope
            //To have REPLACE SqlDbCache needs to support all standard query commands
            //better use EXISTS clause instead of REAPLCE
            if (ConfigHelper.PreExecuteDataScopeQuery)
            {
                // Narrows the scope SELECT to the target key, e.g. alias "t" and key "Id" append "
                // and t.[Id] = @dataScopeIdentifier".
                dataScopeForNonQuery += $" and {(string.IsNullOrEmpty(tableAliasName) ? $"[{entityMetadata.PrimaryKeyName}]" : $"{tableAliasName}.[{entityMetadata.PrimaryKeyName}]")} = @dataScopeIdentifier";
                // Uses the EF command's own connection and transaction, so the check runs inside
                // the same transaction as the pending change.
                var selIdentifierCommand = new SqlCommand(dataScopeForNonQuery, command.Connection as SqlConnection, command.Transaction as SqlTransaction);
                selIdentifierCommand.Parameters.AddWithValue("@dataScopeIdentifier", identifier);
                object result = selIdentifierCommand.ExecuteScalar();

                // Passes only when the scalar result, as a string, equals the identifier; setting
                // Exception in an Executing hook makes EF throw it instead of running the command.
                if (result == null || Convert.ToString(result).Equals(identifier) == false)
                    interceptionContext.Exception = new UnauthorizedAccessException(_unAuthorizedAccess);
            }
            else
            {
                // Wraps the original statement, e.g. "IF EXISTS ((<scope> and t.Id =
                // @dataScopeIdentifier)) UPDATE ... ELSE RAISERROR (55000,16,2)", so an
                // out-of-scope row raises an error that NonQueryExecuted converts.
                dataScopeForNonQuery = $"IF EXISTS (({dataScopeForNonQuery} and {(string.IsNullOrEmpty(tableAliasName)? entityMetadata.PrimaryKeyName : $"{tableAliasName}.{entityMetadata.PrimaryKeyName}")} = @dataScopeIdentifier)) {command.CommandText.Trim()} ELSE RAISERROR ({_errorMessageCode},16,2)";
                // Adds the placeholder value to EF's own command so it resolves alongside EF's
                // generated parameters.
                var identifierParameter = command.CreateParameter();
                identifierParameter.ParameterName = "@dataScopeIdentifier";
                identifierParameter.Value = identifier;
                command.Parameters.Add(identifierParameter);
                command.CommandText = dataScopeForNonQuery;
            }
        }

        /// <summary>
        /// Returns null, which makes NonQueryExecuting skip the check, when the entry or metadata
        /// is missing or the metadata lacks a tenant column or key name. A BaseEntity yields its
        /// Identifier; any other entity yields the property named PrimaryKeyName read by
        /// reflection, with an empty value also giving null.
        /// </summary>
        private static string GetIdentifier(ObjectStateEntry entry, EntityMetaData entityMetadata )
        {
            if (entry == null || entityMetadata == null || 
                string.IsNullOrEmpty(entityMetadata.TenantIdColumnName)|| string.IsNullOrEmpty(entityMetadata.PrimaryKeyName))
            {
                return null;
            }

            if (entry.Entity is BaseEntity && entry.Entity is BaseEntity)
                return (entry.Entity as BaseEntity).Identifier;

            object tempVal = entry.Entity.GetType().GetProperty(entityMetadata.PrimaryKeyName).GetValue(entry.Entity, null);
            if (tempVal == null || string.IsNullOrEmpty(tempVal.ToString()))
            {
                return null;
            }
            return tempVal.ToString();
        }

        /// <summary>
        /// Finds the table name in the tokenized scope SELECT and returns the token after it, or
        /// the one after AS. Example: "select t.Id from [sales].[Orders] t where ..." splits
        /// "[sales].[Orders]" to "[Orders]", trims brackets to "Orders" and returns "t".
        /// </summary>
        private static string GetDataScopeAliasName(string datascopeQuery, string schemaTableName)
        {
            if (string.IsNullOrEmpty(datascopeQuery))
                return null;

            string[] splits = Regex.Split(datascopeQuery, _spaceDelimiterRegexPattern);
            for (int i = 0; i < splits.Length; i++)
            {
                var currentSplit = splits[i];
                // The first token is skipped and the second is always tested; later tokens are
                // tested only when preceded by FROM.
                if (i < 1) { continue; }

                if (i <= 1 || splits[i - 1].Equals("from", StringComparison.OrdinalIgnoreCase))
                {
                    if (currentSplit.Contains('.'))
                        currentSplit = currentSplit.Split(new char[] { '.' })[1];

                    if (currentSplit.Equals(schemaTableName) || currentSplit.Trim(new[] { '[', ']' }).Equals(schemaTableName))
                    {
                        if (!splits[i + 1].Equals("as", StringComparison.OrdinalIgnoreCase))
                        {
                            return splits[i + 1];
                        }
                        else
                        {
                            return splits[i + 2];
                        }
                    }
                }
            }

            return null;
        }

        public void ReaderExecuted(System.Data.Common.DbCommand command, System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<System.Data.Common.DbDataReader> interceptionContext)
        {
            
        }

        /// <summary>
        /// ElevatePrivilege bypasses all rewriting; a missing privilege does not, because
        /// TransformQuery still applies tenant isolation when the data scope is null.
        /// </summary>
        public void ReaderExecuting(System.Data.Common.DbCommand command, System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<System.Data.Common.DbDataReader> interceptionContext)
        {
	        if (command.CommandType != CommandType.Text)
	        {
		        return;
	        }

            //if celloContext is null then return input query
            ICelloEFContext celloContext = TryGetCelloContext(interceptionContext);
	        if (celloContext == null)
	        {
		        return;
            }
	        if (celloContext.ElevatePrivilege)
	        {
		        return;
	        }
            if (string.IsNullOrEmpty(celloContext.EntityIdentifier))
            {
                return;
            }

            /* Here we have a hack to ensure that if a query doesnt have a where clause, we need to identify the column names that will be used in where clause to inject the tenant.
             * hence we form the where clause here. 
             */
	        EntityMetaData entityMetadata = ServiceLocator.Resolve<IDataManagementService>().GetEntityMetaData(celloContext.EntityIdentifier, UserIdentity.TenantID);
	        if (entityMetadata == null)
	        {
		        return;
	        }

	        // A null fragment here means no data-scope filter, not a skip; the rewrite below still
	        // runs.
	        string dataScopeQuery = GetDataScopeQueryForEntityOperation(celloContext, command.CommandText, entityMetadata, EntityOperation.View);

            string commandText = ServiceLocator.Resolve<IQueryParserService>().TransformQuery(command.CommandText, dataScopeQuery, entityMetadata, celloContext.ApplyTenantScope, celloContext.AutoTenantIsolation);

            command.CommandText = commandText;
        }

        public void ScalarExecuted(System.Data.Common.DbCommand command, System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<object> interceptionContext)
        {
            
        }

	    /// <summary>
	    /// Applies the data scope filter and the tenant segment to scalar queries.
	    /// </summary>
	    /// <param name="command"></param>
	    /// <param name="interceptionContext"></param>
	    public void ScalarExecuting(System.Data.Common.DbCommand command, System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<object> interceptionContext)
	    {
	        if (command.CommandType != CommandType.Text)
	        {
	            return;
	        }

	        ICelloEFContext celloContext = TryGetCelloContext(interceptionContext);
	        if (celloContext == null)
	        {
	            return;
	        }

	        if (celloContext.ElevatePrivilege)
	        {
	            return;
	        }

	        if (string.IsNullOrEmpty(celloContext.EntityIdentifier))
                 return;
	        // Metadata is looked up per command for the current user's tenant.
	        EntityMetaData entityMetadata = ServiceLocator.Resolve<IDataManagementService>().GetEntityMetaData(celloContext.EntityIdentifier, UserIdentity.TenantID);
	        if (entityMetadata == null)
	        {
	            return;
	        }

	        string dataScopeQuery = GetDataScopeQueryForEntityOperation(celloContext, command.CommandText, entityMetadata, EntityOperation.View);
            // As for readers, this runs even when dataScopeQuery is null, so tenant isolation
            // still applies to scalar commands without a data scope.
	        string commandText = ServiceLocator.Resolve<IQueryParserService>().TransformQuery(command.CommandText, dataScopeQuery, entityMetadata, celloContext.ApplyTenantScope, celloContext.AutoTenantIsolation);

	        command.CommandText = commandText;
	    }

	    /// <summary>
	    /// Only the first DbContext is considered; a null result makes every hook leave the command
	    /// alone.
	    /// </summary>
	    private static ICelloEFContext TryGetCelloContext<T>(DbCommandInterceptionContext<T> interceptionContext)
        {
            if (interceptionContext == null || interceptionContext.DbContexts == null) { return null; }

            var dbContext = interceptionContext.DbContexts.FirstOrDefault();
            var contextAccessor = (dbContext as ICelloEFContext);
            if( contextAccessor == null )
            {
                return null;
            }

            return contextAccessor;
        }

        /// <summary>
        /// Add and Execute privileges never get a data scope. Per operation, null is returned only
        /// when both the SQL verb and the privilege prefix disagree; either one matching is enough,
        /// e.g. View with "select ..." text and an edit privilege still yields a scope.
        /// </summary>
        private static string GetDataScopeQueryForEntityOperation(ICelloEFContext celloContext, string commandText, EntityMetaData entityMetadata, EntityOperation operationType)
        {
            if (celloContext == null)
            {
                return null;
            }

            string entityId = null, privilege = null;

            entityId = celloContext.EntityIdentifier;
            privilege = celloContext.Privilege;

            // Tenant scope parameters
            bool applyTenantScopeToDataScope = celloContext.ApplyTenantScope;

	        if (string.IsNullOrEmpty(entityId) || string.IsNullOrEmpty(privilege) || privilege.StartsWith(EntityPrivilegePrefix.AddPrefix) || privilege.StartsWith(EntityPrivilegePrefix.ExecutePrefix))
	        {
		        return null;
	        }
	        switch (operationType)
            {
                case EntityOperation.View:
			        if((!commandText.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase))
                        && (!privilege.StartsWith(EntityPrivilegePrefix.ViewPrefix)  && !privilege.StartsWith(EntityPrivilegePrefix.SearchPrefix)))
				        return null;

                    return DataScopeHelper.DataScopeQuery(entityId, privilege, operationType, entityMetadata, applyTenantScopeToDataScope);
                case EntityOperation.Edit:
			        if((!commandText.TrimStart().StartsWith("update", StringComparison.OrdinalIgnoreCase))
                        && (!privilege.StartsWith(EntityPrivilegePrefix.EditPrefix)))
				        return null;
                    return DataScopeHelper.DataScopeQuery(entityId, privilege, operationType, entityMetadata, applyTenantScopeToDataScope);
                case EntityOperation.Delete:
			        if((!commandText.TrimStart().StartsWith("delete", StringComparison.OrdinalIgnoreCase))
                        && (!privilege.StartsWith(EntityPrivilegePrefix.DeletePrefix) && !privilege.StartsWith(EntityPrivilegePrefix.ExecutePrefix)))
				        return null;
                    return DataScopeHelper.DataScopeQuery(entityId, privilege, operationType, entityMetadata, applyTenantScopeToDataScope);
            }
            return null;
        }
    }

	/// <summary>
	/// Turns the access control service's scopes into SQL fragments carrying an {alias} placeholder
	/// that the query parser later fills in.
	/// </summary>
	internal static class DataScopeHelper
	{
		private static string _spaceDelimiterRegexPattern = @"[\s\r\t]+";

		/// <summary>
		/// Gets the data scope query.
		/// </summary>
		/// <returns></returns>
		internal static string DataScopeQuery(string entityId, string permissionName, EntityOperation typeOfOperation, EntityMetaData entityMetadata = null, bool applyTenantScope = false)
		{
            // Edit and Delete share the non-query form; any other operation returns null.
            switch (typeOfOperation)
            {
                case EntityOperation.View:
					return GetDataScopeQuery(entityId, permissionName, entityMetadata, applyTenantScope);
                case EntityOperation.Edit:
                case EntityOperation.Delete:
					return GetDataScopeQuery(entityId, permissionName, entityMetadata, applyTenantScope, isNonQuery: true);
            }
			
            return null;
		}

	    /// <summary>
	    /// Needs both scopes from SetDataScopes, otherwise null. Queries get "&lt;bridge
	    /// condition&gt; IN (&lt;scope select&gt;) "; non-queries get only the scope select, which
	    /// NonQueryExecuting extends with a key test.
	    /// </summary>
	    internal static string GetDataScopeQuery(string entityId, string permissionName, EntityMetaData entityMetadata = null, bool applyTenantScope = false, bool isNonQuery = false)
	    {
	        EntityBasedDataScope entityScope;
	        DataScope filteringScope;
	        ServiceLocator.Resolve<IAccessControlService>().SetDataScopes(entityId, permissionName, out filteringScope, out entityScope);
			if (entityScope != null && filteringScope != null)
			{
				string bridgeTableCondition = entityScope.BridgeFilter.Condition;
				if (string.IsNullOrEmpty(bridgeTableCondition) && entityMetadata != null && !string.IsNullOrEmpty(entityMetadata.PrimaryKeyName))
				{
					// With no bridge condition, the key is the bridge, e.g. key "Id" gives "
					// {alias}.[Id] IN ".
					bridgeTableCondition = $" {"{alias}"}.[{entityMetadata.PrimaryKeyName}] IN ";
				}
				else
				{
					// Drops any "in" tokens and rewrites the first token as an aliased bracketed
					// field, e.g. "[OwnerId] in" becomes " {alias}.[OwnerId]  in ".
					string[] splits = Regex.Split(bridgeTableCondition, _spaceDelimiterRegexPattern).Where(bcp => !bcp.Equals("in", StringComparison.OrdinalIgnoreCase)).ToArray();
					var fieldName = splits[0].Trim(new char[] { '[', ']' });
					splits[0] = $" {"{alias}"}.[{fieldName}] ";
					bridgeTableCondition = string.Join(" ", splits) + " in ";
				}

                // Resolves the filter's dynamic variables into the scope select text.
                var dataScopeQuery = DataScope.TransformDataScopeCondtion(filteringScope.Filter.SelectList, filteringScope.DynamicVariables);
				if (applyTenantScope)
					dataScopeQuery = ApplyTenantScopeToQueryFragment(dataScopeQuery, entityId, permissionName);

			    if (!isNonQuery)
				    return bridgeTableCondition + $"({dataScopeQuery}) ";

			    return dataScopeQuery;
			}

		    return null;
	    }

		/// <summary>
		/// Two passes: variables bound to this entity and permission first, then those resolved
		/// with null entity and permission.
		/// </summary>
		private static string ApplyTenantScopeToQueryFragment(string dataScopeQueryFragment, string entityId, string permissionName)
		{
			dataScopeQueryFragment = GlobalVariablesHelper.TransformGlobalVariables(dataScopeQueryFragment, entityId, permissionName);
			return GlobalVariablesHelper.TransformGlobalVariables(dataScopeQueryFragment, null, null);
		}
	}
}
