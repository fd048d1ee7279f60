using System;
using System.Collections.Generic;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Joins a filter field's condition to the one before it.
    /// </summary>
    public enum ConjuctionOperator
    {
        AND,
        OR
    }

    /// <summary>
    /// Compares a filter field with its value; FilterOperatorConstants gives the SQL of each.
    /// </summary>
    public enum FilterOperator
    {
        EQUALS,
        NOTEQUALS,
        GREATERTHAN,
        GREATERTHANOREQUALS,
        LESSTHAN,
        LESSTHANOREQUALS,
        CONTAINS,
        BETWEEN,
        IN
    }

    /// <summary>
    /// The SQL aggregate a selected field is wrapped in; NONE selects the field as it is.
    /// </summary>
    public enum AggregateFunction
    {
        NONE,
        COUNT,
        SUM,
        AVG,
        MIN,
        MAX
    }

    /// <summary>
    /// Order of an order by field, written into the SQL as its name.
    /// </summary>
    public enum SortDirection
    {
        ASC,
        DESC
    }

    /// <summary>
    /// The SQL of each filter operator.
    /// </summary>
    public static class FilterOperatorConstants
    {
        private static readonly Dictionary<FilterOperator, string> Operators = new Dictionary<FilterOperator, string>
        {
            { FilterOperator.EQUALS, "=" },
            { FilterOperator.NOTEQUALS, "<>" },
            { FilterOperator.GREATERTHAN, ">" },
            { FilterOperator.GREATERTHANOREQUALS, ">=" },
            { FilterOperator.LESSTHAN, "<" },
            { FilterOperator.LESSTHANOREQUALS, "<=" },
            { FilterOperator.CONTAINS, "LIKE" },
            { FilterOperator.BETWEEN, "BETWEEN" },
            { FilterOperator.IN, "IN" }
        };

        public static string GetOperator(FilterOperator filterOperator)
        {
            return Operators[filterOperator];
        }
    }

    /// <summary>
    /// Separators of the query builder's stored patterns: a where condition's tokens ("1 AND ( 2 OR 3 )").
    /// </summary>
    public static class QueryBuilderSeparators
    {
        public const char DataTypeSeparator = ' ';
    }
}

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// The parts of a formed query, as GetDataScopeQuerySegments hands them out.
    /// </summary>
    public enum QuerySegments
    {
        Select,
        Join,
        Filter,
        GroupBy,
        OrderBy
    }
}
