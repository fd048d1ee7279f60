/*
 * Rewrites SQL text so it is restricted by a data-scope filter and, when autoTenantIsolation is
 * set, by the current tenant. TransformQuery normalises the table to [schema].[table], pulls the
 * top-level WHERE clause out of the query while skipping parenthesised groups, finds the main
 * alias and fills the {alias} placeholder. CheckAndInjectWhereClauseInQuery then merges the
 * extracted filter with the scope or a tenant predicate and puts it back before the first trailing
 * keyword, or appends it. TransformQueryForNonQueryOperation builds only a predicate for one
 * record. Tenant IDs and identifiers are embedded as literals with single quotes doubled.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceContracts.EntityFrameWork.Interceptors;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.Model;
using NorbeVex.Library.Configuration;
using NorbeVex.Services.AccessControlManagement;
using NorbeVex.ServiceContracts.GlobalVariableManagement;
using NorbeVex.Model.GlobalVariableManagement;

namespace NorbeVex.Services.EntityFrameWork.Interceptors
{
    /// <summary>
    /// Sql server query parser - Mainly responsible inserting the Data Scope query (where like tenant code = X)
    /// and changing the commands to implement the Data Scope query
    /// </summary>
    public class SqlServerQueryParser : IQueryParserService
    {
        private static string _spaceDelimiterRegexPattern = @"[\s\r\t]+";

        /// <summary>
        /// Returns null for an empty query, null metadata or no table name. Otherwise one of three
        /// cases: no filter and no scope, no filter but a scope wrapped in WHERE, or an existing
        /// filter merged with the scope.
        /// </summary>
        public string TransformQuery(string baseQuery, string datascopeQuery, EntityMetaData entityMetaData, bool applyTenantScope, bool autoTenantIsolation)
        {
            if (string.IsNullOrEmpty(baseQuery) || entityMetaData == null)
                return null;
            string tableName = null, queryPart, aliasName;
            if (entityMetaData != null)
                tableName = GetSchemaTableNameFromMetadata(entityMetaData);
            if (string.IsNullOrEmpty(tableName))
                return null;
            // Example: "SELECT a.x FROM [dbo].[Orders] AS a WHERE a.y=1 ORDER BY a.x" gives
            // queryPart "WHERE a.y=1 ORDER BY a.x" and alias "a". The extracted part keeps
            // trailing clauses, which is why CheckAndInjectWhereClauseInQuery searches keywords
            // inside it.
            queryPart = GetFilterClauseForQuery(baseQuery, tableName, out aliasName);
            if (!string.IsNullOrEmpty(queryPart))
                baseQuery = baseQuery.Replace(queryPart, "");

            if (string.IsNullOrEmpty(aliasName))
                aliasName = GetMainEntityAliasName(baseQuery, tableName);

            if (!string.IsNullOrEmpty(datascopeQuery))
                datascopeQuery = datascopeQuery.Replace("{alias}", aliasName);
            
            if (string.IsNullOrEmpty(queryPart) && string.IsNullOrEmpty(datascopeQuery))
            {
                return CheckAndInjectWhereClauseInQuery(entityMetaData, baseQuery, aliasName, applyTenantScope, autoTenantIsolation, null);
            }
            if(string.IsNullOrEmpty(queryPart) && !string.IsNullOrEmpty(datascopeQuery))
                return CheckAndInjectWhereClauseInQuery(entityMetaData, baseQuery, aliasName, applyTenantScope, autoTenantIsolation, null, $" WHERE {datascopeQuery}");

            return CheckAndInjectWhereClauseInQuery(entityMetaData, baseQuery, aliasName, applyTenantScope, autoTenantIsolation, queryPart, datascopeQuery);
        }

        /// <summary>
        /// Recognises an alias only when written with AS: "FROM [dbo].[Orders] o" returns null,
        /// while "FROM [dbo].[Orders] AS o" returns "o". The table token must match the bracketed
        /// name case-insensitively.
        /// </summary>
        public static string GetMainEntityAliasName(string inputQuery, string tableName)
        {
            if (string.IsNullOrEmpty(inputQuery) || string.IsNullOrEmpty(tableName))
                return null;

            string[] splits = Regex.Split(inputQuery, _spaceDelimiterRegexPattern);

            for (int i = 0; i < splits.Length; i++)
            {
                if (i <= 0 || splits[i - 1].Equals("FROM", StringComparison.OrdinalIgnoreCase))
                {
                    // Skips a derived table by counting stand-alone "(" or "(select" tokens
                    // against ")" tokens, then returns the word after a following AS.
                    if (splits[i] == "(" || splits[i].Equals("(select", StringComparison.OrdinalIgnoreCase))//This is a subquery, skip this part
                    {
                        int bracketCount = 1;
                        int temp = 0;
                        do
                        {
                            i = i + 1;
                            temp = i;
                            if (temp >= splits.Length)
                                break;
                            if (splits[temp] == "(" || splits[temp].Equals("(select", StringComparison.OrdinalIgnoreCase))
                                bracketCount++;
                            else if (splits[temp] == ")")
                                bracketCount--;
                        }
                        while (bracketCount > 0 && temp != splits.Length);

                        i++;    //We need the alias name, skip to the next word part after the ')'

                        if (i < splits.Length && splits[i].Equals("AS", StringComparison.OrdinalIgnoreCase))
                        {
                            return splits[i + 1];
                        }
                    }
                    else if (splits[i].Equals(tableName, StringComparison.OrdinalIgnoreCase) ||
                             splits[i].Equals(")", StringComparison.OrdinalIgnoreCase))
                    {
                        // The bounds check covers a query that ends in the table name.
                        if (i + 2 < splits.Length && splits[i + 1].Trim().Equals("AS", StringComparison.OrdinalIgnoreCase))
                        {
                            return splits[i + 2];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// "Orders" becomes "[dbo].[Orders]" and "sales.Orders" becomes "[sales].[Orders]", the
        /// exact form the token matching compares against.
        /// </summary>
        private static string GetSchemaTableNameFromMetadata(EntityMetaData entityMetadata)
        {
            if (entityMetadata == null || string.IsNullOrEmpty(entityMetadata.SchemaTableName))
                return null;

            var schemaTableName = entityMetadata.SchemaTableName;
            if (!schemaTableName.Contains('.'))
            {
                return $"[{"dbo"}].[{schemaTableName}]";
            }
            else
            {
                return $"[{schemaTableName.Split('.')[0]}].[{schemaTableName.Split('.')[1]}]";
            }
        }

        /// <summary>
        /// The applyTenantScope argument is replaced by "a data scope was supplied", so the tenant
        /// predicate is added only when no scope is present. A configured tenant column name takes
        /// precedence over the entity's.
        /// </summary>
        private static string CheckAndInjectWhereClauseInQuery(EntityMetaData entityMetadata, string baseQuery, string aliasName, bool applyTenantScope, bool autoTenantIsolation, string whereClause, string datascopeQuery = null)
        {
            whereClause = whereClause ?? "";
            applyTenantScope = !string.IsNullOrEmpty(datascopeQuery);

	        string tenantColumnName = ConfigHelper.TenantIdColumnName ?? entityMetadata.TenantIdColumnName;

            if (autoTenantIsolation && !applyTenantScope && string.IsNullOrEmpty(whereClause))
            {
                // Example: alias "a", column "TenantId" and tenant "O'X" give "WHERE
                // a.[TenantId]='O''X'".
                whereClause = $"WHERE {aliasName}.[{tenantColumnName}]='{EscapeStringLiteral(UserIdentity.TenantID)}'";
            }
            if (string.IsNullOrEmpty(whereClause) && string.IsNullOrEmpty(datascopeQuery))
            {
                return baseQuery;
            }
            // Keywords are tried in list order, not text position; the loop stops at the first
            // positive index, otherwise index keeps the result for "INTO ", usually -1.
            int index = 0;
            var keywords = new[] { "PREFERENCE ", "GROUP BY ", "ORDER BY ", "INTO " };
            foreach (var keyword in keywords) //Preference, Group by, order by, into - CTE Where clause inject
            {
                index = baseQuery.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
                if (index > 0)
                    break;
            }

            // Scope only: the scope text, already prefixed with WHERE by TransformQuery, becomes
            // the whole clause.
            if (string.IsNullOrEmpty(whereClause) && !string.IsNullOrEmpty(datascopeQuery))
            {
                whereClause = datascopeQuery;
            }
            else
            {
                // Looks for trailing clauses carried inside the extracted filter, such as ORDER
                // BY, so extra predicates go in front of them.
                int indexTemp = 0;
                foreach (var keyword in keywords)
                {
                    indexTemp = whereClause.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
                    if (indexTemp > 0)
                        break;
                }
                // IndexOf returns -1 when no keyword is found; a filter without trailing clauses
                // takes the else branch.
                if (indexTemp > -1)
                    whereClause = autoTenantIsolation && !applyTenantScope && whereClause.IndexOf(tenantColumnName) < 0
                        ? whereClause.Insert(indexTemp, $" AND {aliasName}.[{tenantColumnName}]='{EscapeStringLiteral(UserIdentity.TenantID)}' ")
                        : string.IsNullOrEmpty(datascopeQuery) ? whereClause : whereClause.Insert(indexTemp, $" AND {datascopeQuery} ");
                else
                {
                    // Example: filter "WHERE a.y=1" and scope S give " WHERE a.y=1 and S ".
                    whereClause = !string.IsNullOrEmpty(datascopeQuery) ? $" {whereClause} and {datascopeQuery} "
                        : autoTenantIsolation && whereClause.IndexOf(tenantColumnName) < 0
                            ? $" {whereClause} AND {aliasName}.[{tenantColumnName}]='{EscapeStringLiteral(UserIdentity.TenantID)}' "
                            : whereClause;
                }
            }
            // Example: "SELECT ... FROM [dbo].[Orders] AS a ORDER BY a.x" with only a scope gets "
            // WHERE ..." inserted before "ORDER BY"; with no keyword the clause is appended
            // instead.
            if (index > 0 && !string.IsNullOrEmpty(whereClause))
            {
                baseQuery = baseQuery.Insert(index, whereClause);
            }
            else if (index < 0 && !string.IsNullOrEmpty(whereClause))
            {
                return baseQuery + " " + whereClause;
            }
            if (applyTenantScope)
            {
                whereClause = FindAndReplaceTenantScope(whereClause);
            }
            return baseQuery;
        }

        /// <summary>
        /// Replaces each global variable name with its value, quoted for the String type and
        /// inserted as-is otherwise; returns null when the text is empty or no variables exist.
        /// </summary>
        private static string FindAndReplaceTenantScope(string queryPart)
        {
            if (string.IsNullOrEmpty(queryPart))
            {
                return null;
            }

            Dictionary<string, GlobalVariables> globalVariableValues = ServiceLocator.Resolve<IGlobalVariableService>().GetAllGlobalVariableValues();
            if (globalVariableValues == null || globalVariableValues.Count < 1)
            {
                return null;
            }

            foreach (KeyValuePair<string, GlobalVariables> guids in globalVariableValues)
            {
                if (queryPart.Contains(guids.Value.VariableName))
                {
                    switch (guids.Value.DataType)
                    {
                        case GlobalVariableDataTypes.String:
                            queryPart = queryPart.Replace(guids.Value.VariableName, $"'{guids.Value.VariableValue}'");
                            break;
                        case GlobalVariableDataTypes.Integer:
                        case GlobalVariableDataTypes.Bool:
                        case GlobalVariableDataTypes.Decimal:
                        default:
                            queryPart = queryPart.Replace(guids.Value.VariableName, $"{guids.Value.VariableValue}");
                            break;
                    }
                }
            }

            return queryPart;
        }
        /// <summary>
        /// Strips leading parentheses, then walks characters while skipping whole parenthesised
        /// groups, so a WHERE inside a subquery is ignored. The alias is taken from the text before
        /// the top-level WHERE, and the filter from that point to the end.
        /// </summary>
        private static string GetFilterClauseForQuery(string inputQuery, string tableName, out string aliasName)
        {
            aliasName = null;
            if (string.IsNullOrEmpty(inputQuery) || string.IsNullOrEmpty(tableName))
                return null;
            inputQuery = inputQuery.StartsWith("(") ? inputQuery.TrimStart('(') : inputQuery;
            inputQuery = inputQuery.StartsWith("(") && inputQuery.EndsWith(")") ? inputQuery.TrimEnd(')') : inputQuery;

            int count = 0;
            var buffer = new StringBuilder();
            // Without any parenthesis the whole text is handled directly.
            if (!inputQuery.Contains("("))
            {
                aliasName = GetMainEntityAliasName(inputQuery, tableName);
                return WhereClauseOfQuery(inputQuery, tableName);
            }

            for (int i = 0; i < inputQuery.Length;)
            {
                if (inputQuery[i] == '(')
                {
                    count++;
                    i++;
                    while (count > 0)
                    {
                        if (inputQuery[i] == ')')
                            count--;
                        else if (inputQuery[i] == '(')
                            count++;
                        i++;
                    }

                    // Reaching the end right after a group means no top-level WHERE; the table
                    // check still throws if the text has WHERE but not the table.
                    if (i == inputQuery.Length)
                    {
                        DoesTableNameExist(inputQuery, tableName);
                        return null;
                    }
                }
                buffer.Append(inputQuery[i]);
                // The buffer holds only top-level characters; once it contains WHERE, the rest of
                // the query is appended unfiltered before extraction.
                if (buffer.ToString().IndexOf("WHERE", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    aliasName = GetMainEntityAliasName(buffer.ToString(), tableName);
                    buffer.Append(inputQuery.Substring(i + 1));
                    return WhereClauseOfQuery(buffer.ToString(), tableName);
                }
                i++;
            }
            return null;
        }

        private static string WhereClauseOfQuery(string incomingQuery, string tableName)
        {
            if (!DoesTableNameExist(incomingQuery, tableName))
                return null;
            return GetWhereClauseFromInputSQL(incomingQuery);
        }

        /// <summary>
        /// Throws ArgumentException when the text has a WHERE but the table is not found, so such
        /// queries fail rather than passing through unscoped.
        /// </summary>
        private static bool DoesTableNameExist(string incomingQuery, string tableName)
        {
            bool exists = IfTableNamesExistInInputSQL(incomingQuery, tableName);

            if (!exists && incomingQuery.IndexOf("WHERE", StringComparison.OrdinalIgnoreCase) > -1)
                throw new ArgumentException("invalid query ");
            return exists;
        }

        private static string GetWhereClauseFromInputSQL(string input)
        {

            if (input.IndexOf("WHERE", StringComparison.OrdinalIgnoreCase) > -1)
                return input.Substring(input.IndexOf("WHERE", StringComparison.OrdinalIgnoreCase));
            else
                return null;
        }

        /// <summary>
        /// Compares the table against the token after the first FROM and, if the text contains
        /// JOIN, the token after the first JOIN, case-insensitively; e.g. "FROM [dbo].[A] a JOIN
        /// [dbo].[B] b" matches either name.
        /// </summary>
        private static bool IfTableNamesExistInInputSQL(string input, string tableName)
        {
            string[] splits = Regex.Split(input, _spaceDelimiterRegexPattern);
            bool isJoin = false;
            if (input.IndexOf("JOIN", StringComparison.OrdinalIgnoreCase) > -1) isJoin = true;
            string tableName1 = null, tableName2 = null;
            for (int i = 0; i < splits.Length; i++)
            {
                if (splits[i].Equals("FROM", StringComparison.OrdinalIgnoreCase)) tableName1 = splits[i + 1];
                if (isJoin && splits[i].Equals("JOIN", StringComparison.OrdinalIgnoreCase)) tableName2 = splits[i + 1];
                if (isJoin)
                {
                    if (!string.IsNullOrEmpty(tableName1) && !string.IsNullOrEmpty(tableName2))
                        break;
                }
                else if (!string.IsNullOrEmpty(tableName1))
                    break;
            }
            if (isJoin && !string.IsNullOrEmpty(tableName2))
                return ((tableName.Equals(tableName1, StringComparison.OrdinalIgnoreCase)) ||
                    (tableName.Equals(tableName2, StringComparison.OrdinalIgnoreCase)));
            else
                return tableName.Equals(tableName1, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds the filter for a non-query operation on the record with the given identifier.
        /// </summary>
        /// <param name="baseQuery"></param>
        /// <param name="datascopeQuery"></param>
        /// <param name="entityMetadata"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public string TransformQueryForNonQueryOperation(string baseQuery, string datascopeQuery, EntityMetaData entityMetadata, string identifier)
        {
	        if (string.IsNullOrEmpty(baseQuery) || string.IsNullOrEmpty(identifier) || entityMetadata == null)
	            return null;

	        string[] splits = Regex.Split(baseQuery, _spaceDelimiterRegexPattern);

	        string tableAliasName = null;
	        for (int i = 0; i < splits.Length; i++)
	        {
	            if (splits[i].Equals("AS", StringComparison.OrdinalIgnoreCase))
                {
					tableAliasName = splits[i + 1];
		            break;
                }
	        }

            datascopeQuery = !string.IsNullOrEmpty(tableAliasName)
                                ? datascopeQuery?.Replace("{alias}", tableAliasName)
                                : datascopeQuery?.Replace("{alias}.", string.Empty);

			string whereClause = null;
            string identifierLiteral = EscapeStringLiteral(identifier);

            if (!string.IsNullOrEmpty(tableAliasName))
            {
                whereClause = string.IsNullOrEmpty(datascopeQuery) ? $"{tableAliasName}.[{entityMetadata.PrimaryKeyName}]='{identifierLiteral}'" : $"{datascopeQuery} and {tableAliasName}.[{entityMetadata.PrimaryKeyName}]='{identifierLiteral}'";
            }
            else
            {
                whereClause = string.IsNullOrEmpty(datascopeQuery) ? $"[{entityMetadata.PrimaryKeyName}]='{identifierLiteral}'" : $"{datascopeQuery} and [{entityMetadata.PrimaryKeyName}]='{identifierLiteral}'";
            }

            return whereClause;
        }

        /// <summary>
        /// Doubling single quotes keeps the value inside a T-SQL string literal; null passes
        /// through.
        /// </summary>
        private static string EscapeStringLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
