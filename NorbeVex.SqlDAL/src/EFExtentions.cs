/*
 * Narrows an entity query using values stored in a separate extended-fields store, by building
 * string predicates for the Dynamic LINQ Where and OrderBy calls. One path asks a resolved search
 * service for matching reference ids and filters the primary key against a literal list of them.
 * The other path writes a base entity, tenant and status predicate that uses parameters @0 to @2.
 * It then either turns a condition tree into a predicate or ORs the search value across every
 * extended field. Both branches keep only rows whose primary key is among the reference ids of the
 * matching extended rows. All values go into one list whose indexes must match the @n
 * placeholders, so values are added in the same order the text is written.
 */
using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.Model.DataManagement;
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Globalization;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text;
namespace NorbeVex.SqlDAL
{
    /// <summary>
    /// Stateless extension methods. The only state shared between the helpers is the
    /// ExtendedFieldsSearchCondition, whose Condition property is filled in along the way, and the
    /// parameter list passed from call to call.
    /// </summary>
    public static class EFExtentions
    {
        /// <summary>
        /// Object-set overload; it only converts the set to IQueryable and delegates, so both
        /// overloads behave the same.
        /// </summary>
        public static IQueryable<T> FilterCustomFieldsByReferenceIds<T>(this IObjectSet<T> query,
           ExtendedFieldsSearchCondition extendedFieldsSearchCondition, string primaryKeyName,
            EFPrimaryKeyDataType dataType) where T : BaseEntity
        {
            // AsQueryable makes the call bind to the IQueryable overload below instead of
            // recursing into this one.
            return query.AsQueryable().FilterCustomFieldsByReferenceIds(extendedFieldsSearchCondition, primaryKeyName, dataType);

        }
        /// <summary>
        /// Filters by a list of reference ids that the extended-fields search service returns for
        /// the condition. The ids are written straight into the predicate text as literals, not as
        /// parameters.
        /// </summary>
        public static IQueryable<T> FilterCustomFieldsByReferenceIds<T>(this IQueryable<T> query,
           ExtendedFieldsSearchCondition extendedFieldsSearchCondition, string primaryKeyName,
            EFPrimaryKeyDataType dataType) where T : BaseEntity
        {
            // search list of reference id from sql
            var properties = ((IExtendedFieldsSearchService)DALImplementationFactory.GetDALImplementation(typeof(IExtendedFieldsSearchService)))
                .SearchExtendedFieldsReferenceIds(extendedFieldsSearchCondition);

            // No matching ids means no row can match, so an always-false filter gives an empty
            // query instead of an empty IN list.
            if (properties == null || properties.Count == 0)
            {
                return query.Where(x => false);
            }

            // The literal format depends on the key type. For example, ids 1 and 2 with Integer
            // give "{1,2}", and the string case gives "{'1','2'}".
            var values = string.Empty;
            if (dataType.Equals(EFPrimaryKeyDataType.UniqueIdentifier))
            {
                // Each id gets its own GUID prefix and quotes. For example, ids a and b give
                // "{GUID 'a',GUID 'b'}".
                values = "{GUID '" + string.Join("',GUID '", properties) + "'}";
            }
            else if (dataType.Equals(EFPrimaryKeyDataType.Integer))
            {
                values = "{" + string.Join(",", properties) + "}";
            }
            else
            {
                values = "{'" + string.Join("','", properties) + "'}";
            }

            // For example, with primaryKeyName "Id" and the integer list, the predicate is "it.Id
            // IN {1,2}".
            return query.Where("it." + primaryKeyName + " IN " + values);
        }

        /// <summary>
        /// EF Extention method used to filter the data from dynamic query object.
        /// </summary>
        /// <typeparam name="T">generic type T</typeparam>
        /// <typeparam name="E">generic type E</typeparam>
        /// <param name="query">The query of entity mono EF Object</param>
        /// <param name="extendedEntity">Extended entity set</param>
        /// <param name="primaryKey">the primary key in wich superset is filtered</param>
        /// <param name="condition"> search condition</param>
        /// <returns>Filtered Query</returns>
        public static IQueryable<T> FilterCustomFields<T, E>(this IObjectSet<T> query, IQueryable<E> extendedEntity,
            string primarykey, ExtendedFieldsSearchCondition condition) where T : BaseEntity where E : class
        {
            // Delegates to the IQueryable overload through AsQueryable, like the reference-id
            // overload above.
            return query.AsQueryable().FilterCustomFields(extendedEntity, primarykey, condition);
        }

        /// <summary>
        /// EF Extention method used to filter the data from dynamic query object.
        /// </summary>
        /// <typeparam name="T">generic type T</typeparam>
        /// <typeparam name="E">generic type E</typeparam>
        /// <param name="query">The query of entity mono EF Object</param>
        /// <param name="extendedEntity">Extended entity set</param>
        /// <param name="primaryKey">the primary key in wich superset is filtered</param>
        /// <param name="condition"> search condition</param>
        /// <returns>Filtered Query</returns>
        public static IQueryable<T> FilterCustomFields<T, E>(this IQueryable<T> query, IQueryable<E> extendedEntity,
            string primarykey, ExtendedFieldsSearchCondition condition) where T : BaseEntity where E : class
        {
            // The guards run before any extended data is read. Both identifiers are needed by
            // formSubQuery, and the element type name is used as the column prefix.
            Guard.Null("condition", condition, false);
            Guard.NullOrEmpty("condition.EntityIdentifier", condition.EntityIdentifier, true);
            Guard.NullOrEmpty("condition.TenantIdentifier", condition.TenantIdentifier, true);
            Guard.NullOrEmpty("extendedEntity.ElementType.Name", extendedEntity.ElementType.Name, true);

            // The list is filled in placeholder order: the base condition always takes indexes 0
            // to 2 first, and each search path appends after them.
            var extendedParams = new List<object>(); // list of user parametes for Query base

            // Must run before either search path, because both read condition.Condition and rely
            // on @0 to @2 already being in the list.
            formSubQuery(condition, extendedParams, extendedEntity.ElementType.Name.ToString(CultureInfo.InvariantCulture));

            var searchValue = condition.SearchValue;
            // An empty search value means a structured condition tree is used; any other value is
            // matched as free text against every extended field.
            if (string.IsNullOrEmpty(searchValue))
            {
                return DoNormalSearch(query, extendedEntity, primarykey, condition, extendedParams);
            }
            else
            {
                return DoWildCardSearch(query, extendedEntity, primarykey, condition, searchValue, extendedParams);
            }
        }

        #region private methods

        /// <summary>
        /// Writes the base predicate on the prefixed EntityId, TenantId and Status columns and
        /// appends its three values to the shared list. Guid.Parse throws if the tenant identifier
        /// is not in GUID form.
        /// </summary>
        private static void formSubQuery(ExtendedFieldsSearchCondition extendedFieldsSearchCondition,
        List<object> efQueryValue, string schemaTableName)
        {

            var query = new StringBuilder();
            // For prefix "Ext" the text becomes "Ext_EntityId.Equals(@0) AND
            // Ext_TenantId.Equals(@1) AND Ext_Status.Equals(@2)".
            query.AppendFormat("{0}_EntityId.Equals(@0) AND {0}_TenantId.Equals(@1) AND {0}_Status.Equals(@2)", schemaTableName);

            // The order of these Add calls fixes the indexes: entity id is @0, tenant Guid is @1
            // and the status value true is @2.
            efQueryValue.Add(extendedFieldsSearchCondition.EntityIdentifier);
            efQueryValue.Add(Guid.Parse(extendedFieldsSearchCondition.TenantIdentifier));
            efQueryValue.Add(true);

            // The base condition is stored on the search object so both search paths can prefix it
            // to their own conditions.
            extendedFieldsSearchCondition.Condition = query.ToString();
        }

        /// <summary>
        /// Normal search
        /// </summary>
        /// <typeparam name="T">generic type T</typeparam>
        /// <typeparam name="E">generic type E</typeparam>
        /// <param name="query">query base</param>
        /// <param name="extendedEntity">extended entity</param>
        /// <param name="primarykey"> primary key wich results are filtered with.</param>
        /// <param name="condition">search condition</param>
        /// <param name="efQueryValue">EF extended values</param>
        /// <returns>filterd query based on extended sub query</returns>
        private static IQueryable<T> DoNormalSearch<T, E>(IQueryable<T> query, IQueryable<E> extendedEntity,
            string primarykey, ExtendedFieldsSearchCondition condition, List<object> efQueryValue)
            where T : BaseEntity
            where E : class
        {
            // The metadata for the entity and tenant maps each field name to its physical column;
            // FormEFCondition uses it to turn names into columns.
            var extendedFields = DALImplementationFactory.Resolve<IExtendedSchemaDAL>().GetExtendedFields(condition.EntityIdentifier, condition.TenantIdentifier);
            // No extended fields means nothing can match, so the result is empty rather than an
            // error.
            if (extendedFields == null || extendedFields.Count == 0)
            {
                return query.Where(x => false);
            }

            // Appends leaf values to efQueryValue after the three base ones, so the tree's
            // placeholders start at @3.
            var extendedQuery = FormEFCondition(condition.SearchCondition, new StringBuilder(), extendedFields, efQueryValue);

            if (!string.IsNullOrEmpty(extendedQuery) && efQueryValue != null && efQueryValue.Count() > 0)
            {
                var extendedPrefix = extendedEntity.ElementType.Name;
                var innerQuery = extendedEntity.AsQueryable();
                // The tree is bracketed and ANDed onto the base predicate. For example: "base AND
                // ( (  Col1 = @3 AND Col2 != @4 ) )".
                innerQuery = innerQuery.Where(condition.Condition + " AND (" + extendedQuery + ")", efQueryValue.ToArray());

                // Passed by ref so SortRecords can put its ordered inner query back into the local
                // variable.
                return SortRecords(query, primarykey, condition, extendedFields, extendedPrefix, ref innerQuery);
            }
            // Reached when the built condition text is empty.
            throw new InvalidSearchConditionException("Invalid search condition!");
        }

        /// <summary>
        /// Do wild card search
        /// </summary>
        /// <typeparam name="T">generic type T</typeparam>
        /// <typeparam name="E">generic type E</typeparam>
        /// <param name="query">query base</param>
        /// <param name="extnEntity">extened entiity</param>
        /// <param name="primarykey">primary key wich results are filtered with.</param>
        /// <param name="condition">search condition</param>
        /// <param name="searchValue">search value</param>
        /// <param name="extendedParams">EF extended values</param>
        /// <returns>filterd query based on extended sub query</returns>
        private static IQueryable<T> DoWildCardSearch<T, E>(IQueryable<T> query, IQueryable<E> extnEntity, string primarykey,
            ExtendedFieldsSearchCondition condition, string searchValue, List<object> extendedParams)
            where T : BaseEntity where E : class
        {
            // Repeats the entry-point guards, so this method also checks its inputs when called on
            // its own.
            Guard.Null("condition", condition, false);
            Guard.NullOrEmpty("condition.EntityIdentifier", condition.EntityIdentifier, true);
            Guard.NullOrEmpty("condition.TenantIdentifier", condition.TenantIdentifier, true);

            var tenantId = condition.TenantIdentifier;
            var entityId = condition.EntityIdentifier;
            var efExstnDAL = DALImplementationFactory.Resolve<IExtendedSchemaDAL>();

            var extendedPrefix = extnEntity.ElementType.Name;
            var innerQuery = extnEntity.AsQueryable();

            var queryForAllFields = new StringBuilder();
            queryForAllFields.Append(condition.Condition);
            queryForAllFields.Append(" AND (");
            // The same field metadata lookup as the normal search; it gives both the list of
            // columns to search and the sort field.
            var efFields = efExstnDAL.GetExtendedFields(entityId, tenantId);

            if (efFields == null || efFields.Count == 0)
            {
                return query.Where(x => false);
            }

            // Starts at 3 because @0 to @2 belong to the base condition. Each field that passes
            // adds exactly one parameter and one increment, so paramCount always equals
            // extendedParams.Count.
            var paramCount = 3;
            foreach (var field in efFields.Values)
            {
                // Fields whose type cannot take the search value, or that have no column, are
                // skipped, so for example a text value is not compared against numeric columns.
                if (!ExtendedFieldHelper.IsValidFieldValue(field, searchValue)
                    || field.entityExtnColumnDetails == null || string.IsNullOrEmpty(field.entityExtnColumnDetails.ColumnName))
                {
                    continue;
                }

                var columnName = field.entityExtnColumnDetails.ColumnName;
                // Adds the converted value to extendedParams at index paramCount and returns the
                // matching method text.
                var oprAndValue = GetFieldOperatorAndValue(field.TypeID, searchValue, paramCount, extendedParams);
                // For example, column Col1 with paramCount 3 appends " Col1.Contains(@3) OR".
                queryForAllFields.AppendFormat(" {0}{1} OR", columnName, oprAndValue);
                paramCount++;
            }
            // Drops the trailing " OR" left by the last field. If no field passes the checks
            // above, nothing can match and the result is empty.
            if (paramCount == 3)
            {
                return query.Where(x => false);
            }
            // Removes the three characters " OR". For example: "base AND ( Col1.Contains(@3) OR
            // Col2.Value.Equals(@4))".
            queryForAllFields.Remove(queryForAllFields.Length - 3, 3);// remove OR
            queryForAllFields.Append(")");
            // A single predicate for all the matched columns, using the full parameter list
            // including the base @0 to @2.
            innerQuery = innerQuery.Where(queryForAllFields.ToString(), extendedParams.ToArray());

            // Uses the same sorting and reference-id join as the normal search.
            return SortRecords(query, primarykey, condition, efFields, extendedPrefix, ref innerQuery);
        }

        /// <summary>
        /// Recursively intreprets ExtendedFieldsSearchCondition and forms Efquery based on it
        /// </summary>
        /// <param name="searchCondition">search condition</param>
        /// <param name="query">absolute expression</param>
        /// <param name="extendedFieldsValue">the extended fields collection</param>
        /// <param name="efQueryValue">EF extended values</param>
        /// <returns>filterd query based on extended sub query</returns>
        private static string FormEFCondition(ICondition searchCondition, StringBuilder query,
            Dictionary<string, EntityFieldMetaData> extendedFieldsValue, List<object> efQueryValue)
        {
            // Builds the text into the shared builder and returns the builder's whole text.
            // Recursive calls write into the same builder, and their return values are not used.
            if (searchCondition == null)
            {
                throw new InvalidSearchConditionException("Search condition should not be null or empty!");
            }

            // Every node must be a Condition with both operands and an operator, and its left side
            // must be either a nested Condition or a FieldCondition.
            var condition = searchCondition as Condition;
            if (condition == null || condition.LHSOperand == null || condition.RHSOperand == null || !condition.Operator.HasValue ||
               !(condition.LHSOperand is Condition || condition.LHSOperand is FieldCondition))
            {
                throw new InvalidSearchConditionException("Invalid search condition!");
            }

            // if LHS is condition
            if (condition.LHSOperand is Condition)
            {
                // since LHS is condition validate if RHS is also condition 
                if (!(condition.RHSOperand is Condition) || !(condition.Operator.Equals(ExtendedFieldsOperators.And) ||
                    condition.Operator.Equals(ExtendedFieldsOperators.Or)))
                {
                    // A group node can only join two subconditions with And or Or; for example, a
                    // comparison operator between two groups is rejected.
                    throw new InvalidSearchConditionException("Invalid search condition!");
                }

                // Left and right are written in order into the same builder, so the text reads
                // left operator right; parameters are added in the same order, keeping @n indexes
                // in sequence. The whole group is bracketed, so it keeps its place in the tree.
                int groupStart = query.Length;
                FormEFCondition(condition.LHSOperand, query, extendedFieldsValue, efQueryValue);
                // The operator text comes from ExtendedFieldsConstants and is placed between the
                // text of the left and right subconditions.
                query.Append(ExtendedFieldsConstants.GetOperator(condition.Operator));

                FormEFCondition(condition.RHSOperand, query, extendedFieldsValue, efQueryValue);
                // Inserting at groupStart wraps only this group's text, not anything written
                // earlier in the builder.
                query.Insert(groupStart, " ( ");
                query.Append(" ) ");
            }

            else// both LHS and RHS is Field condition
            {
                // A leaf needs a field name on the left, a non-empty ValueCondition on the right
                // and a comparison operator; And or Or at a leaf is rejected.
                if (string.IsNullOrEmpty(condition.LHSOperand.Value) || !(condition.RHSOperand is ValueCondition) || string.IsNullOrEmpty(condition.RHSOperand.Value)
                    || !condition.Operator.HasValue || condition.Operator.Equals(ExtendedFieldsOperators.And) || condition.Operator.Equals(ExtendedFieldsOperators.Or))
                {
                    throw new InvalidSearchConditionException("Invalid search condition!");
                }

                // Writes the comparison text and appends its value or values to efQueryValue.
                FormEFQuery(query, extendedFieldsValue, condition, efQueryValue);
            }

            // When the top-level call returns, the builder holds the full predicate, including the
            // text written by nested calls.
            return query != null ? query.ToString() : string.Empty;
        }

        /// <summary>
        /// Writes a single comparison between a field and a value. The placeholder indexes are
        /// always taken from efQueryValue.Count right after the values are added, so they match the
        /// list positions.
        /// </summary>
        private static void FormEFQuery(StringBuilder query, Dictionary<string, EntityFieldMetaData> extendedFieldsValue, Condition condition, List<object> efQueryValue)
        {
            // Fields are matched by their logical Name; an unknown name throws instead of being
            // skipped.
            var evalField = extendedFieldsValue.Values.Where(x => x.Name.Equals(condition.LHSOperand.Value)).FirstOrDefault();
            if (evalField == null)
            {
                throw new InvalidSearchConditionException("Invalid field name " + condition.LHSOperand.Value);
            }

            // Only the column name goes into the predicate text; the field name from the condition
            // is never written into it.
            var evalFieldName = evalField.entityExtnColumnDetails.ColumnName;
            // Records where this leaf's text starts, so a BracketCondition can later wrap just
            // this leaf.
            var leafStart = query.Length;
            var fieldCondition = condition.LHSOperand as FieldCondition;

            // Split search value , needed for multiple values.
            var values = condition.RHSOperand.Value.Split(new char[] { ',' });

            for (int i = 0; i < values.Length; i++)
            {
                // Every comma-separated part must be valid for the field's type, even for
                // operators that use the whole value. For example, "5,x" on a numeric field
                // throws.
                if (!ExtendedFieldHelper.IsValidFieldValue(evalField, values[i]))
                {
                    throw new InvalidSearchConditionException("Invalid search condition value " + values[i]);
                }
            }

            switch (condition.Operator)
            {
                // Uses the first two parts as the lower and upper bounds, both inclusive; any
                // further parts are ignored.
                case ExtendedFieldsOperators.Between:
                    {
                        values = condition.RHSOperand.Value.Split(new char[] { ',' });
                        // Fewer than two parts, for example "10" alone, cannot form a range, so it
                        // throws.
                        if (values.Count() >= 2)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                efQueryValue.Add(ExtendedFieldHelper.GetFieldValue(evalField.TypeID, values[i]));
                            }

                            // With three existing values, "10,20" becomes @3 and @4 and the text "
                            // (Col >=@3 AND Col <=@4 )".
                            query.Append(string.Format(CultureInfo.InvariantCulture,
                                " ({0} >=@" + (efQueryValue.Count - 2).ToString(CultureInfo.InvariantCulture), evalFieldName));
                            query.Append(string.Format(CultureInfo.InvariantCulture,
                                " AND {0} <=@" + (efQueryValue.Count - 1).ToString(CultureInfo.InvariantCulture) + " )", evalFieldName));
                        }
                        else
                        {
                            throw new InvalidSearchConditionException("Invalid input for field name " + evalFieldName);
                        }
                    }
                    break;

                case ExtendedFieldsOperators.Contains:
                    {
                        // The data type is read from the FieldCondition on the left side. Here the
                        // left side must be a FieldCondition, because the group case was handled
                        // earlier in FormEFCondition.
                        if (fieldCondition.DataType == ExtendedFieldDataType.String)
                        {
                            // The whole right-hand value, commas included, is added as one
                            // parameter for a substring match.
                            efQueryValue.Add(ExtendedFieldHelper.GetFieldValue(evalField.TypeID, condition.RHSOperand.Value));
                            query.Append(string.Format(CultureInfo.InvariantCulture,
                                " {0}.Contains(@" + (efQueryValue.Count - 1) + ")", evalFieldName));
                        }
                        else
                        {
                            throw new InvalidSearchConditionException("'Like' operator should be used only with string data type!");
                        }
                    }
                    break;

                case ExtendedFieldsOperators.In:
                    {
                        if (fieldCondition.DataType == ExtendedFieldDataType.String)
                        {
                            // Adds all the comma-separated values as one array parameter, so they
                            // take up a single @n index.
                            if (ValidateQueryForInOperator(efQueryValue, condition.RHSOperand.Value, fieldCondition.DataType))
                            {
                                // For example: "@3.Contains(outerIt.Col1)", which tests whether
                                // the column value is in the array.
                                query.Append("@" + (efQueryValue.Count - 1) + ".Contains(outerIt." + evalFieldName + ")");
                            }
                        }
                        else
                        {
                            throw new InvalidSearchConditionException("'In' operator should be used only with string data type!");
                        }
                    }
                    break;

                // Uses != instead of the operator text from ExtendedFieldsConstants.
                case ExtendedFieldsOperators.NotEqual:
                    {
                        efQueryValue.Add(ExtendedFieldHelper.GetFieldValue(evalField.TypeID, condition.RHSOperand.Value));
                        query.Append(string.Format(CultureInfo.InvariantCulture,
                           " {0} != @" + (efQueryValue.Count - 1), evalFieldName));
                    }
                    break;

                default:
                    {
                        efQueryValue.Add(ExtendedFieldHelper.GetFieldValue(evalField.TypeID, condition.RHSOperand.Value));
                        // The operator text comes from ExtendedFieldsConstants; an empty result is
                        // passed as null, which string.Format writes as nothing.
                        query.Append(string.Format(CultureInfo.InvariantCulture,
                            " {0} {1}  @" + (efQueryValue.Count - 1), evalFieldName, string.IsNullOrEmpty(ExtendedFieldsConstants.GetOperator(condition.Operator)) ? null : ExtendedFieldsConstants.GetOperator(condition.Operator)));
                    }
                    break;
            }

            // Brackets wrap only the text written for this leaf.
            if (condition is BracketCondition)
            {
                query.Insert(leafStart, " ( ");
                query.Append(" ) ");
            }
        }

        /// <summary>
        /// Sorts the querty based on extended fields and return filterd query
        /// </summary>
        /// <typeparam name="T">generic type T</typeparam>
        /// <typeparam name="E">generic type E</typeparam>
        /// <param name="query">query base</param>
        /// <param name="primarykey">primary key wich results are filtered with.</param>
        /// <param name="condition">search condition</param>
        /// <param name="extendedFields">extended fields</param>
        /// <param name="extendedPrefix">extended  prefix</param>
        /// <param name="innerQuery">EF extended query</param>
        /// <returns>sorted and filterd query based on extended sub query</returns>
        private static IQueryable<T> SortRecords<T, E>(IQueryable<T> query, string primarykey,
            ExtendedFieldsSearchCondition condition, Dictionary<string, EntityFieldMetaData> extendedFields,
            string extendedPrefix, ref IQueryable<E> innerQuery) where T : BaseEntity where E : class
        {
            // sort only when a sort field is given
            if (!string.IsNullOrEmpty(condition.SortFieldName))
            {
                // The sort field is looked up by Name like the search fields; a name that matches
                // no field leaves the query unsorted, with no error.
                var orderBy = extendedFields.Values.Where(x => x.Name.Equals(condition.SortFieldName)).FirstOrDefault();
                if (orderBy != null)
                {
                    // For example: "Col1 Ascending", where the text after the column is whatever
                    // SortDirection.ToString() returns.
                    innerQuery = innerQuery.OrderBy(orderBy.entityExtnColumnDetails.ColumnName + " " + condition.SortDirection.ToString());
                }
            }

            // Projects the filtered extended rows to their "<prefix>_ReferenceId" column, which
            // links them to the outer entities.
            IQueryable exnMap = innerQuery.Select(string.Format(CultureInfo.InvariantCulture,
                "{0}_ReferenceId", extendedPrefix));

            // Keeps outer rows whose primary key appears in the projected reference ids, passed as
            // parameter @0 of this separate predicate.
            query = query.Where(string.Format(CultureInfo.InvariantCulture, "@0.Contains(outerIt.{0})", primarykey), exnMap);

            return query;
        }

        /// <summary>
        /// Returns true whenever no exception is thrown. Format and overflow errors are wrapped in
        /// InvalidSearchConditionException with the raw value and type in the message.
        /// </summary>
        private static bool ValidateQueryForInOperator(List<object> efQueryValue, string rhsOperandValue,
            ExtendedFieldDataType dataType)
        {
            try
            {
                var values = rhsOperandValue.Split(new char[] { ',' });
                if (dataType.Equals(ExtendedFieldDataType.String))
                {
                    // For example, "a,b" adds the array {"a","b"} as one parameter.
                    var searchsets = values.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)).ToArray();
                    efQueryValue.Add(searchsets);
                }
                else if (dataType == ExtendedFieldDataType.Integer)
                {
                    var searchsets = rhsOperandValue.Select(x => Convert.ToInt32(x)).ToArray();
                    efQueryValue.Add(searchsets);
                }
                else if (dataType == ExtendedFieldDataType.Numeric)
                {
                    var searchsets = rhsOperandValue.Select(x => Convert.ToDouble(x)).ToArray();
                    efQueryValue.Add(searchsets);
                }
                else if (dataType == ExtendedFieldDataType.Boolean)
                {
                    var searchsets = rhsOperandValue.Select(x => Convert.ToBoolean(x)).ToArray();
                    efQueryValue.Add(searchsets);
                }
                else if (dataType == ExtendedFieldDataType.DateTime)
                {
                    var searchsets = rhsOperandValue.Select(x => Convert.ToDateTime(x)).ToArray();
                    efQueryValue.Add(searchsets);
                }
            }
            catch (FormatException ex)
            {
                throw new InvalidSearchConditionException(string.Format(CultureInfo.InvariantCulture,
                    "{0} is invalid {1} data type!", rhsOperandValue, dataType), ex);
            }
            catch (OverflowException ex)
            {
                throw new InvalidSearchConditionException(string.Format(CultureInfo.InvariantCulture,
                    "{0} must be in the range of {1} data type!", rhsOperandValue, dataType), ex);
            }
            return true;
        }

        /// <summary>
        /// Converts the search value for the field's type, adds it to extendedParams, and returns
        /// the method text for position paramCount. The caller must pass paramCount equal to the
        /// list's index for this value.
        /// </summary>
        private static string GetFieldOperatorAndValue(string fieldTypeId, string searchValue, int paramCount, List<object> extendedParams)
        {
            var value = ExtendedFieldHelper.GetFieldValue(fieldTypeId, searchValue);
            extendedParams.Add(value);

            switch (fieldTypeId)
            {
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                case "904da674-2436-43c3-be5e-422b46d73c84":
                    // These four type ids are compared for equality through .Value.
                    return string.Format(CultureInfo.InvariantCulture, ".Value.Equals(@{0})", paramCount);
                default:
                    // All other type ids use a Contains match.
                    return string.Format(CultureInfo.InvariantCulture, ".Contains(@{0})", paramCount);
            }
        }
        #endregion private methods
    }
}
