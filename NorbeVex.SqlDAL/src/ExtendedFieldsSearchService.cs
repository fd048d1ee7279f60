/*
 * Turns an ExtendedFieldsSearchCondition into SQL condition text over an entity's extended schema
 * table and runs it. GetExtendedFieldsSearchQuery does the core work: it loads the tenant's field
 * metadata and builds either a free-text OR of LIKE clauses or, through FormCondition and
 * FormQuery, a recursive tree of field clauses. It then ANDs entity, tenant and status filters
 * onto that text, adds an optional ORDER BY, and writes the result back into the condition's
 * Condition property. QueryForExtendedFieldsReferenceIds only returns the SELECT text, while
 * SearchExtendedFields executes it and maps each row to an ExtendedEntityRow keyed by reference
 * id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.SqlDAL
{
    /// <summary>
    /// Provides search wrapper to user for searching reference ids
    /// </summary>
    public class ExtendedFieldsSearchService : IExtendedFieldsSearchService
    {
        /// <summary>
        /// Stores connnection string name for extended schema table
        /// </summary>
        private string extnSchemaTableConnectionName = string.Empty;

        /// <summary>
        /// Forms query to search reference ids
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">Object for holding search condition while search extended fields</param>
        /// <returns>Returns query</returns>
        public string QueryForExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            // GetSchemaTableName yields an empty name for an entity without configuration
            // metadata. That name is passed to Guard before any query text is built.
            string schemaTableName = GetSchemaTableName(extendedFieldsSearchCondition.EntityIdentifier);
            Guard.NullOrEmpty("schemaTableName", schemaTableName, false);
            // Besides returning the condition text, this call overwrites
            // extendedFieldsSearchCondition.Condition. It returns empty only when the entity has
            // no extended fields for the tenant. Otherwise it either throws or returns a non-empty
            // condition.
            string query = GetExtendedFieldsSearchQuery(extendedFieldsSearchCondition);
            // Without extended fields the statement still gets a WHERE clause, comparing the
            // reference id with Guid.Empty. The condition can end in ORDER BY, which SQL Server
            // accepts in a subquery only together with TOP, and TOP 100 PERCENT meets that without
            // limiting rows.
            return string.IsNullOrEmpty(query) ?
                string.Format(CultureInfo.InvariantCulture, "SELECT TOP 100 PERCENT {0}_ReferenceId FROM {0} WHERE {0}_ReferenceId = '{1}'", schemaTableName, Guid.Empty) :
                string.Format(CultureInfo.InvariantCulture,"SELECT TOP 100 PERCENT {0}_ReferenceId FROM {0} WHERE {1}", schemaTableName, query);
        }

        /// <summary>
        /// Gets reference ids
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">Object for holding search condition while search extended fields</param>
        /// <returns>Reference ids</returns>
        public List<string> SearchExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            var referenceIds = new List<string>();
            // The list follows the dictionary's keys, so a reference id appears once even when
            // several rows share it.
            foreach (var extendedFields in SearchExtendedFields(extendedFieldsSearchCondition))
            {
                referenceIds.Add(extendedFields.Key);
            }
            return referenceIds;
        }

        /// <summary>
        /// Gets extended fields
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">Object for holding search condition while search extended fields</param>
        /// <returns>Reference ids with extended fields</returns>
        public Dictionary<string, ExtendedEntityRow> SearchExtendedFields(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            string schemaTableName = GetSchemaTableName(extendedFieldsSearchCondition.EntityIdentifier);
            Guard.NullOrEmpty("schemaTableName", schemaTableName, false);
            // The condition text is built up front for the WHERE clause, with the same Guid.Empty
            // fallback as QueryForExtendedFieldsReferenceIds when it is empty.
            string extendedFieldsSearchQuery = GetExtendedFieldsSearchQuery(extendedFieldsSearchCondition);
            if (string.IsNullOrEmpty(extendedFieldsSearchQuery))
            {
                extendedFieldsSearchQuery = string.Format(CultureInfo.InvariantCulture, "{0}_ReferenceId = '{1}'", schemaTableName, Guid.Empty);
            }

            IDataReader dataReader = null;
            try
            {
                // Rows come from the application database. Field metadata comes from the extended
                // schema DAL that DALImplementationFactory resolves.
                Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());
                IExtendedSchemaDAL extendedSchemaDAL = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));
                Dictionary<string, EntityFieldMetaData> fieldMetaDictionary = extendedSchemaDAL.GetExtendedFields(extendedFieldsSearchCondition.EntityIdentifier, extendedFieldsSearchCondition.TenantIdentifier);                
                var extendedFieldsValue = new Dictionary<string, ExtendedEntityRow>();
                // When the tenant has no extended fields, nothing is queried and an empty
                // dictionary is returned. The condition method runs again here, which builds the
                // text anew and rewrites the Condition property.
                if (fieldMetaDictionary.Count > 0 && !string.IsNullOrEmpty(GetExtendedFieldsSearchQuery(extendedFieldsSearchCondition)))
                {

                    var query = new StringBuilder();
                    query.Append(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0} WHERE {1}", schemaTableName, extendedFieldsSearchQuery));

                    DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
                    dbCommand.CommandText = query.ToString();
                    dbCommand.CommandType = CommandType.Text;
                    dataReader = db.ExecuteReader(dbCommand);
                    while (dataReader.Read())
                    {
                        // Ordinals 0, 2 and 3 are read as the row id, reference id and tenant id.
                        // Ordinal 1 is not read; the entity id is copied from the search condition
                        // instead. A DBNull in any of these becomes an empty string.
                        var extendedEntityRow = new ExtendedEntityRow()
                        {
                            Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                            EntityIdentifier = extendedFieldsSearchCondition.EntityIdentifier,
                            ReferenceId = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                            TenantId = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                            ExtendedEntityColumnValues = new Dictionary<string, ExtendedEntityColumn>()
                        };

                        // Each metadata field becomes one column entry, read by the physical
                        // column name in its metadata. A DBNull value turns into an empty string
                        // through ToString, and every entry repeats the row id.
                        foreach (EntityFieldMetaData metaDataRow in fieldMetaDictionary.Values)
                        {
                            var extendedColumn = new ExtendedEntityColumn();
                            extendedColumn.EntityFieldIdentifier = metaDataRow.EntityFieldIdentifier.ToString();
                            extendedColumn.Value = dataReader[metaDataRow.entityExtnColumnDetails.ColumnName.ToString()].ToString();
                            extendedColumn.Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString();
                            // If two metadata entries share a field identifier, the first one read
                            // wins.
                            if (!extendedEntityRow.ExtendedEntityColumnValues.ContainsKey(metaDataRow.EntityFieldIdentifier))
                            {
                                extendedEntityRow.ExtendedEntityColumnValues.Add(metaDataRow.EntityFieldIdentifier, extendedColumn);
                            }
                        }
                        // Rows that share a reference id keep only the first row returned.
                        if (!extendedFieldsValue.ContainsKey(extendedEntityRow.ReferenceId))
                        {
                            extendedFieldsValue.Add(extendedEntityRow.ReferenceId, extendedEntityRow);
                        }
                    }
                }
                return extendedFieldsValue;
            }
            finally
            {
                // The reader is closed whether the loop finishes or throws. It stays null when no
                // query ran.
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Generates query using search condition
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">Object for holding search condition while search extended fields</param>
        /// <returns>Generated Search Query</returns>
        private static string GetExtendedFieldsSearchQuery(ExtendedFieldsSearchCondition extendedFieldsSearchCondition)
        {
            // The table name is needed below to prefix the entity, tenant and status filter
            // columns.
            string schemaTableName = GetSchemaTableName(extendedFieldsSearchCondition.EntityIdentifier);
            Guard.NullOrEmpty("schemaTableName", schemaTableName, true);
            var extendedFieldsValue = ((IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL))).GetExtendedFields(extendedFieldsSearchCondition.EntityIdentifier, extendedFieldsSearchCondition.TenantIdentifier);
            // Missing metadata, or none for this entity and tenant, yields an empty string, which
            // both public callers replace with their Guid.Empty fallback.
            if (extendedFieldsValue == null || extendedFieldsValue.Count < 1)
            {
                return string.Empty;
            }

            //Freetext(quick) search, if search value provided
            if (!string.IsNullOrEmpty(extendedFieldsSearchCondition.SearchValue))
            {
                var query = new StringBuilder();
                // Each field whose type accepts the search value gets a LIKE clause. A value such
                // as "12" is matched against INT and text fields, while "ab" skips INT, FLOAT and
                // BIT fields. Text fields with a positive Length skip values longer than it.
                foreach (var entityFieldMetaData in extendedFieldsValue.Values)
                {
                    if (ExtendedFieldHelper.IsValidFieldValue(entityFieldMetaData, extendedFieldsSearchCondition.SearchValue))
                    {
                        query.Append(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "{0} LIKE '%{1}%' OR ",
                                entityFieldMetaData.entityExtnColumnDetails.ColumnName,
                                extendedFieldsSearchCondition.SearchValue.Replace("'", "''")));
                    }
                }

                // For "Col1 LIKE '%ab%' OR ", the last four characters are " OR ". Removing three
                // of them leaves "Col1 LIKE '%ab%' ", which becomes "(Col1 LIKE '%ab%' )". If no
                // field accepted the value, Condition keeps whatever it already held.
                if (!string.IsNullOrEmpty(query.ToString()))
                {
                    query = query.Remove(query.Length - 4, 3);
                    query.Insert(0, "(");
                    query.Append(")");
                    extendedFieldsSearchCondition.Condition = query.ToString();
                }
            }
            else
            {
                // Structured search replaces any earlier Condition with text built from the
                // condition tree. FormCondition throws on a malformed node rather than returning
                // empty text.
                extendedFieldsSearchCondition.Condition = FormCondition(extendedFieldsSearchCondition.SearchCondition, new StringBuilder(), extendedFieldsValue);
            }

            // Throw an exception if search condition is not valid
            if (string.IsNullOrEmpty(extendedFieldsSearchCondition.Condition))
            {
                // Reached in free-text mode when no field type accepted the value and Condition
                // held nothing beforehand.
                throw new InvalidSearchConditionException("Invalid search condition!");
            }

            // Entity, tenant and active-status filters are always ANDed on, so one tenant cannot
            // read another tenant's rows. The leading condition is wrapped in brackets, so a
            // top-level OR cannot bind looser than these filters.
            extendedFieldsSearchCondition.Condition = "(" + extendedFieldsSearchCondition.Condition + ")" +
                                                      string.Format(
                                                          CultureInfo.InvariantCulture,
                                                          " AND {0}_EntityId ='{1}'  AND {0}_TenantId = '{2}' AND {0}_Status='True'",
                                                          schemaTableName,
                                                          EscapeLiteral(extendedFieldsSearchCondition.EntityIdentifier),
                                                          EscapeLiteral(extendedFieldsSearchCondition.TenantIdentifier));

            // Forms sort condition
            if (!string.IsNullOrEmpty(extendedFieldsSearchCondition.SortFieldName))
            {
                // The sort field is matched by its Name, case-sensitively. An unknown name leaves
                // the condition unsorted instead of failing.
                EntityFieldMetaData entityFieldMetaData =
                    extendedFieldsValue.Values
                                       .Where(x => x.Name.Equals(extendedFieldsSearchCondition.SortFieldName))
                                       .FirstOrDefault();
                if (entityFieldMetaData != null)
                {
                    // An empty direction from GetSortDirection leaves the database's default
                    // ascending order. Any direction other than ASC or DESC has already thrown.
                    extendedFieldsSearchCondition.Condition = extendedFieldsSearchCondition.Condition +
                                   string.Format(
                                       CultureInfo.InvariantCulture,
                                       " ORDER BY {0} {1}",
                                       entityFieldMetaData.entityExtnColumnDetails.ColumnName,
                                       GetSortDirection(extendedFieldsSearchCondition.SortDirection));
                }
            }

            // For free text "ab" this returns, e.g., "((Col1 LIKE '%ab%' )) AND T_EntityId ='E'
            // AND T_TenantId = 'X' AND T_Status='True' ORDER BY Col1 DESC", which is the same text
            // now stored in Condition.
            return extendedFieldsSearchCondition.Condition;
        }

        /// <summary>
        /// Doubles single quotes so the value can be placed inside a SQL string literal
        /// </summary>
        /// <param name="value">Value to place in the literal</param>
        /// <returns>Escaped value</returns>
        private static string EscapeLiteral(object value)
        {
            // Convert.ToString returns an empty string for null, so a missing entity or tenant id
            // becomes '' in the filter rather than an exception.
            return Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''");
        }

        /// <summary>
        /// Gets the SQL sort direction keyword
        /// </summary>
        /// <param name="sortDirection">Requested sort direction</param>
        /// <returns>ASC, DESC or an empty string</returns>
        private static string GetSortDirection(object sortDirection)
        {
            // ASC or DESC is accepted in any case and with surrounding spaces, so " desc " gives
            // "DESC". Null or blank gives an empty string. Anything else throws, so free text is
            // never appended after ORDER BY.
            string direction = Convert.ToString(sortDirection, CultureInfo.InvariantCulture);
            if (string.IsNullOrWhiteSpace(direction))
            {
                return string.Empty;
            }
            direction = direction.Trim();
            if (direction.Equals("ASC", StringComparison.OrdinalIgnoreCase) || direction.Equals("DESC", StringComparison.OrdinalIgnoreCase))
            {
                return direction.ToUpperInvariant();
            }
            throw new InvalidSearchConditionException("Invalid sort direction!");
        }

        /// <summary>
        /// Prepares query based on the search condition
        /// </summary>
        /// <param name="searchCondition">Represent search condition</param>
        /// <param name="query">SQL Query</param>
        /// <param name="extendedFieldsValue">Meta data for entity fields</param>
        /// <returns>Generated Query</returns>
        private static string FormCondition(ICondition searchCondition, StringBuilder query, Dictionary<string, EntityFieldMetaData> extendedFieldsValue)
        {
            // Every recursive call appends to the same StringBuilder and returns the builder's
            // whole text, so the nested calls' return values are not used.
            if (searchCondition == null)
            {
                throw new InvalidSearchConditionException("Search condition should not be null or empty!");
            }

            var condition = searchCondition as Condition;
            // Every node must be a Condition with both operands and an operator. Its left side
            // must be either a nested Condition, which makes it a group, or a FieldCondition,
            // which makes it a leaf.
            if (condition == null || condition.LHSOperand == null || condition.RHSOperand == null || !condition.Operator.HasValue
                || ((!(condition.LHSOperand is Condition)) && !(condition.LHSOperand is FieldCondition)))
            {
                throw new InvalidSearchConditionException("Invalid search condition!");
            }
            // Parenthesis left hand side condition
            if (condition.LHSOperand is Condition)
            {
                // A group needs a Condition on both sides, joined by And or Or.
                if (!(condition.RHSOperand is Condition) || !(condition.Operator.Equals(ExtendedFieldsOperators.And) || condition.Operator.Equals(ExtendedFieldsOperators.Or)))
                {
                    throw new InvalidSearchConditionException("Invalid search condition!");
                }
                // Recording the start lets the opening bracket be inserted before this group's
                // text only, after both halves are written. For A And B this gives " ( " + A + op
                // + B + " ) ", where op is the text from ExtendedFieldsConstants.GetOperator.
                int groupStart = query.Length;
                FormCondition(condition.LHSOperand, query, extendedFieldsValue);
                // The operator text is appended between the two halves and the whole group is
                // bracketed, so it keeps its place in the condition tree.
                query.Append(ExtendedFieldsConstants.GetOperator(condition.Operator));
                FormCondition(condition.RHSOperand, query, extendedFieldsValue);
                query.Insert(groupStart, " ( ");
                query.Append(" ) ");
            }
            // Field condition
            else
            {
                // A leaf needs a non-empty field name, a ValueCondition with a non-empty value and
                // a comparison operator. And or Or are rejected here.
                if (string.IsNullOrEmpty(condition.LHSOperand.Value) || !(condition.RHSOperand is ValueCondition)
                    || string.IsNullOrEmpty(condition.RHSOperand.Value) || (!condition.Operator.HasValue || (condition.Operator.Equals(ExtendedFieldsOperators.And) || condition.Operator.Equals(ExtendedFieldsOperators.Or))))
                {
                    throw new InvalidSearchConditionException("Invalid search condition!");
                }
                // FormQuery relies on these checks: it reads the left operand as a FieldCondition
                // and uses the right operand's value without checking them again.
                FormQuery(query, extendedFieldsValue, condition);
            }
            return query != null ? query.ToString() : string.Empty;
        }

        /// <summary>
        /// Appends and forms query to existing query
        /// </summary>
        /// <param name="query">Existing SQL Query</param>
        /// <param name="extendedFieldsValue">Meta data for entity fields</param>
        /// <param name="condition">OBject for holding single search condition</param>
        private static void FormQuery(StringBuilder query, Dictionary<string, EntityFieldMetaData> extendedFieldsValue, Condition condition)
        {
            // The physical column name comes from the column details of the field whose Name
            // matches exactly.
            EntityFieldMetaData entityFieldMetaData = extendedFieldsValue.Values.Where(x => x.Name.Equals(condition.LHSOperand.Value)).FirstOrDefault();
            if (entityFieldMetaData == null)
            {
                throw new InvalidSearchConditionException("Invalid field name " + condition.LHSOperand.Value);
            }
            string columnName = entityFieldMetaData.entityExtnColumnDetails.ColumnName;
            int leafStart = query.Length;
            var fieldCondition = condition.LHSOperand as FieldCondition;
            // Only In and Between take several comma separated values; any other operator takes the
            // value whole, so a text value that contains a comma stays one literal.
            string[] fieldValues = condition.Operator == ExtendedFieldsOperators.In || condition.Operator == ExtendedFieldsOperators.BetweenInclusive ? condition.RHSOperand.Value.Split(',') : new[] { condition.RHSOperand.Value };
            // Every value is checked against the field's type and length before any text is
            // written. For example, In with "1,x" on an INT field throws on "x" and leaves the
            // query unchanged.
            for (int idx = 0; idx < fieldValues.Length; idx++)
            {
                if (!ExtendedFieldHelper.IsValidFieldValue(entityFieldMetaData, fieldValues[idx]))
                    throw new InvalidSearchConditionException(string.Format(CultureInfo.InvariantCulture, "Invalid search condition value {0}", fieldValues[idx]));
            }
            var outputValues = new StringBuilder();
            // Values are quoted when the condition's own data type is date or text, or when the
            // metadata type is not INT, FLOAT or BIT. Numbers and bits stay bare only when both
            // agree. Quoting doubles inner quotes and joins with commas, so a and O'b become
            // 'a','O''b'.
            if (fieldCondition.DataType == ExtendedFieldDataType.DATE ||
                fieldCondition.DataType == ExtendedFieldDataType.VARCHAR ||
                fieldCondition.DataType == ExtendedFieldDataType.NVARCHAR ||
                (entityFieldMetaData.TypeID != ExtendedFieldDataTypes.INT &&
                 entityFieldMetaData.TypeID != ExtendedFieldDataTypes.FLOAT &&
                 entityFieldMetaData.TypeID != ExtendedFieldDataTypes.BIT))
            {
                for (int idx = 0; idx < fieldValues.Length; idx++)
                {
                    fieldValues[idx] = "'" + fieldValues[idx].Replace("'", "''") + "',";
                    outputValues.Append(fieldValues[idx]);
                }
                outputValues.Remove(outputValues.Length - 1, 1);
            }
            else
            {
                // A bare value is the raw right-hand text, which the type check above has already
                // accepted.
                outputValues.Append(condition.RHSOperand.Value);
            }

            if (condition.Operator != null)
            {
                switch (condition.Operator.Value)
                {
                case ExtendedFieldsOperators.BetweenInclusive:
                    // Splitting the output again separates the two bounds, so "1,5" gives " (Col
                    // >= 1 AND Col <= 5) ". Fewer than two values throw, and values after the
                    // second are ignored.
                    fieldValues = outputValues.ToString().Split(',');
                    if (fieldValues.Count() < 2)
                        throw new InvalidSearchConditionException(string.Format(CultureInfo.InvariantCulture, "Invalid input for field name {0}", columnName));
                    query.Append(string.Format(CultureInfo.InvariantCulture, " ({0} >= {1} AND {0} <= {2}) ", columnName, fieldValues[0], fieldValues[1]));
                    break;
                case ExtendedFieldsOperators.Like:
                    // The outer quotes added above are stripped so the value sits inside '%...%',
                    // and ab becomes Col op '%ab%' with the operator text from GetOperator.
                    // Doubled inner quotes are kept.
                    query.Append(string.Format(
                        CultureInfo.InvariantCulture,
                        " {0} {1} '%{2}%' ",
                        columnName,
                        string.IsNullOrEmpty(ExtendedFieldsConstants.GetOperator(condition.Operator)) ? null : ExtendedFieldsConstants.GetOperator(condition.Operator),
                        outputValues.ToString().StartsWith("'", StringComparison.OrdinalIgnoreCase) &&
                        outputValues.ToString().EndsWith("'", StringComparison.OrdinalIgnoreCase) ? outputValues.ToString().Substring(1, outputValues.ToString().Length - 2) : outputValues.ToString()));
                    break;
                case ExtendedFieldsOperators.In:
                    fieldValues = outputValues.ToString().Split(',');
                    // In keeps the joined list inside brackets, e.g. Col op ('a','b').
                    query.Append(string.Format(
                        CultureInfo.InvariantCulture,
                        " {0} {1} ({2}) ",
                        columnName,
                        string.IsNullOrEmpty(ExtendedFieldsConstants.GetOperator(condition.Operator)) ? null : ExtendedFieldsConstants.GetOperator(condition.Operator),
                        outputValues));
                    break;
                default:
                    // Other comparison operators write the column, the operator text and a single
                    // value.
                    query.Append(string.Format(
                        CultureInfo.InvariantCulture,
                        " {0} {1} {2} ",
                        columnName,
                        string.IsNullOrEmpty(ExtendedFieldsConstants.GetOperator(condition.Operator)) ? null : ExtendedFieldsConstants.GetOperator(condition.Operator),
                        outputValues));
                    break;
                }
            }
            else
            {
                query.Append(string.Format(
                    CultureInfo.InvariantCulture,
                    " {0} {1} {2} ",
                    columnName,
                    string.IsNullOrEmpty(ExtendedFieldsConstants.GetOperator(condition.Operator)) ? null : ExtendedFieldsConstants.GetOperator(condition.Operator),
                    outputValues));
            }
            // The bracket wraps only this leaf, not earlier sibling clauses.
            if (condition is BracketCondition)
            {
                query.Insert(leafStart, " ( ");
                query.Append(" ) ");
            }
        }

        /// <summary>
        /// Gets Schema table name
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <returns>Returns schema table name</returns>
        static string GetSchemaTableName(string entityName)
        {
            // This method keeps no cache, so each call asks a new configuration manager for the
            // entity's metadata.
            var configurationManager = new NorbeVex.Configuration.CelloConfigurationManager();
            EntityMetaData metaData = configurationManager.GetEntityMetadata(entityName);

            // An unknown entity yields an empty name, which callers pass to Guard.
            string schemaTableName = string.Empty;
            if (metaData != null)
            {
                schemaTableName = metaData.ExtendedSchemaTableName;
            }
            return schemaTableName;
        }

        /// <summary>
        /// Gets application connection string name
        /// </summary>
        /// <returns>Connection string name</returns>
        private string GetApplicationConnectionStringName()
        {
            // A non-empty stored name takes precedence over the application's default connection
            // string name from DbMetaData.
            if (!string.IsNullOrEmpty(this.extnSchemaTableConnectionName))
            {
                return this.extnSchemaTableConnectionName;
            }            
            return DbMetaData.GetApplicationConnectionString().Name;
        }
    }
}
