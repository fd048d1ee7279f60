using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorbeVex.Library;
using System.Text.RegularExpressions;


namespace NorbeVex.DAL
{
    /// <summary>
    /// A utility class for Database query parsing.
    /// </summary>
    public static class QueryParser
    {
        /// <summary>
        /// Validates the given query text. If it is valid, return success (0) and other error code when invalid.
        /// </summary>
        /// <param name="query"></param>
        /// <returns>numeric query result</returns>
        public static QueryValidateResult ValidateFetchQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentException("Query is null or empty.");
            }

            // Length of each keyword the regex matches ("FROM", "JOIN", "INTO"), so m.Index +
            // length is the character just after the keyword.
            int length = 4;

            //make the Query in to Upper case
            query = query.ToUpperInvariant();


            //To check if table name use the keywords of our dbtype eg (ON"region")
            query = query.Replace("[", " [");
            query = query.Replace("]", "] ");
            // Splitting on spaces and rejoining collapses runs of spaces, so a bracketed name like
            // ON[REGION] becomes ON [REGION] with single spaces.
            query = string.Join(" ", query.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));

            // Spaces around dots and commas are removed so "DBO . T1 , T2" becomes "DBO.T1,T2" and
            // a table list reads as one token.
            query = query.Replace(" .", ".");
            query = query.Replace(". ", ".");
            query = query.Replace(" . ", ".");
           
            query = query.Replace(" ,", ",");
            query = query.Replace(", ", ",");
            query = query.Replace(" , ", ",");

            int queryLength = query.Length;

            Regex reg = new Regex(@"FROM|JOIN|INTO");
            Match m = reg.Match(query);            

            List<string> tableNames = new List<string>();
            for (; m.Success; m = m.NextMatch())
            {
                // Only keywords preceded by a space or ")" are taken, so a column such as DATEFROM
                // is not read as FROM.
                if (query.Substring(m.Index - 1, 1).Equals(" ") || query.Substring(m.Index - 1, 1).Equals(")"))
                {                    

                    int index = 0;
                    // A table name is read only when one space follows the keyword, so "FROM T1"
                    // gives the token "T1" and "FROM(" is skipped.
                    if (query.Substring(m.Index + length, 1).Equals(" "))
                    {
                        index = m.Index + length + 1;
                    }

                    if (!index.Equals(0))
                    {
                        // The token runs to the next space, or to the end of the query when no
                        // space follows.
                        string unprocessedTableName = query.IndexOf(" ", index) > 0 ? query.Substring(index, query.IndexOf(" ", index) - index) : query.Substring(index, queryLength - index);
                        if (unprocessedTableName.Contains(","))
                        {
                            string[] fromTables = unprocessedTableName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string fromTable in fromTables)
                            {
                                string fromtablename = fromTable;

                                if (fromtablename.Contains('.'))
                                {
                                    // Substring from LastIndexOf('.') keeps the dot itself, so
                                    // "DBO.[ORDERS]" becomes ".ORDERS" after brackets are
                                    // stripped.
                                    fromtablename = fromTable.Substring(fromTable.LastIndexOf('.'));
                                    fromtablename = fromtablename.Replace("[", string.Empty);
                                    fromtablename = fromtablename.Replace("]", string.Empty);
                                }

                                // Names containing "_VIEW" are not checked against the table
                                // metadata.
                                if (!fromtablename.Contains("_VIEW"))
                                {
                                    tableNames.Add(fromtablename);
                                }
                            }
                        }
                        else
                        {
                            string tablename = unprocessedTableName;

                            if (tablename.Contains('.'))
                            {
                                tablename = tablename.Substring(tablename.LastIndexOf('.'));
                                tablename = tablename.Replace("[", string.Empty);
                                tablename = tablename.Replace("]", string.Empty);
                            }

                            if (!tablename.Contains("_VIEW"))
                            {
                                tableNames.Add(tablename);
                            }
                        }
                    }
                }
            }

            if (tableNames.Count > 0)
            {
                Dictionary<string, TableMetaData> tableMetaDatas = TableMetaDataManager.GetTableMetaData(tableNames.ToArray());

                if (tableMetaDatas != null)
                {
                    // A count mismatch means some collected name had no metadata entry, so the
                    // query is rejected.
                    if (tableMetaDatas.Count != tableNames.Count)
                    {
                        return QueryValidateResult.INVALID_TABLENAME;
                    }

                    foreach (TableMetaData tableMetaData in tableMetaDatas.Values)
                    {
                        // A read query may not name a tenant-specific table at all.
                        if (tableMetaData.IsTenatSpecific)
                        {
                            return QueryValidateResult.INVALID_VIEWNAME;
                        }
                    }
                }
                else
                {
                    // A null metadata result is reported as ERROR instead of as a bad table name.
                    return QueryValidateResult.ERROR;
                }
            }

            return QueryValidateResult.SUCCESS;
        }

        /// <summary>
        /// Inserts the InstanceId field into the given query.
        /// </summary>
        /// <param name="query">he query.</param>
        /// <returns>InstanceId appended query</returns>
        public static string InsertQueryWithTenantContext(string query, string tenantColumn = "TenantId")
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentException("Query is null or empty.");
            }

            // Spaces next to parentheses are removed so the last ")" sits right after the column
            // or value list; quoted literals are left as they are.
            query = Regex.Replace(query, @"'[^']*'| \(|\) ", match => match.Value.StartsWith("'") ? match.Value : match.Value.Trim());


            // Keywords are matched in any case; the text, and so its literal values, keep theirs.
            Regex reg = new Regex(@"VALUES", RegexOptions.IgnoreCase);
            Match m = reg.Match(query);

            if (m.Success)
            {
                int i;
                if (query.Substring(m.Index, query.Length - m.Index).Contains(")"))
                {
                    // Index of the last ")" after VALUES; the parameter goes before it, so
                    // "VALUES(1,2)" becomes "VALUES(1,2 ,@tenantId)".
                    i = m.Index + query.Substring(m.Index, query.Length - m.Index).LastIndexOf(")");

                    query = query.Insert(i, " ,@tenantId");
                    
                }

                Regex reg2 = new Regex(@"OUTPUT", RegexOptions.IgnoreCase);
                Match m2 = reg2.Match(query);
                if (m2.Success)
                {
                    // With OUTPUT present, the column list ends at the last ")" before OUTPUT, not
                    // before VALUES.
                    if (query.Substring(0, m2.Index).Contains(")"))
                    {
                        i = query.Substring(0, m2.Index).LastIndexOf(")");
                        query = query.Insert(i, " ," + tenantColumn);
                    }
                }
                else
                {
                    // Without OUTPUT, the last ")" before VALUES closes the column list that
                    // receives the tenant column; with no column list only the value is added.
                    if (query.Substring(0, m.Index).Contains(")"))
                    {
                        i = query.Substring(0, m.Index).LastIndexOf(")");
                        query = query.Insert(i, " ," + tenantColumn);
                    }
                }
            }
            else
            {
                throw new DBAccessException("Values key word is not present in query.", null);
            }
            return query;
        }

        /// <summary>
        /// Adds the tenant condition to query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>tenant id extended appended query</returns>
        public static string AddTenantConditionToQuery(StringBuilder query, string tenantColumn = "TenantId")
        {
            if (query == null)
            {
                throw new ArgumentException("Query is null or empty.");
            }

            // The text is copied, so the caller's builder stays as it was.
            query = new StringBuilder(query.ToString());

            // The outer where is the first whole word "where" outside parentheses; one in a
            // subquery or in a longer name does not count. With one, what follows it is wrapped in
            // parentheses and an "and" condition added, so the condition restricts every OR term
            // of the existing clause; without one a new where clause is added.
            Match where = Regex.Matches(query.ToString(), @"\bwhere\b", RegexOptions.IgnoreCase).Cast<Match>().FirstOrDefault(m => query.ToString(0, m.Index).Count(c => c == '(') == query.ToString(0, m.Index).Count(c => c == ')'));
            // A group by, order by or option clause outside parentheses (after the where, if any)
            // ends the condition, so the tenant condition goes before it.
            Match clause = Regex.Matches(query.ToString(), @"\s*(?<!\[)\b(group\s+by|order\s+by|option)\b", RegexOptions.IgnoreCase).Cast<Match>().FirstOrDefault(m => (where == null || m.Index > where.Index) && query.ToString(0, m.Index).Count(c => c == '(') == query.ToString(0, m.Index).Count(c => c == ')'));
            if (where != null)
            {
                query = query.Insert(where.Index + 5, " (");

                if (clause != null)
                {
                    query = query.Insert(clause.Index + 2, ") and " + tenantColumn + " = @tenantId");
                }
                else if (query.ToString().Contains(";"))
                {
                    // With a ";" the condition is inserted before the last semicolon so it stays
                    // inside the statement.
                    query = query.Insert(query.ToString().LastIndexOf(";"), ") and " + tenantColumn + " = @tenantId");
                }
                else
                {
                    query = query.Append(") and " + tenantColumn + " = @tenantId");
                }
            }
            else
            {
                // The new where clause goes before such a clause or the last ";" as well.
                int end = clause != null ? clause.Index : query.ToString().Contains(";") ? query.ToString().LastIndexOf(";") : query.Length;
                query = query.Insert(end, " where " + tenantColumn + " = @tenantId");
            }

            return query.ToString();
        }
    }
}
