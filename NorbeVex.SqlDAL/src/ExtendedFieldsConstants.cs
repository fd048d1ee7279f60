using NorbeVex.Model.DataManagement;

namespace NorbeVex.SqlDAL
{
    /// <summary>
    /// Operator texts of the extended fields search conditions, as they go into the SQL and
    /// Dynamic LINQ queries built from them.
    /// </summary>
    public static class ExtendedFieldsConstants
    {
        /// <summary>
        /// Gets the text of the operator; And and Or come with spaces around them, since they join
        /// two conditions; no operator gives an empty text.
        /// </summary>
        public static string GetOperator(ExtendedFieldsOperators? extendedFieldsOperator)
        {
            if (!extendedFieldsOperator.HasValue)
            {
                return string.Empty;
            }

            switch (extendedFieldsOperator.Value)
            {
                case ExtendedFieldsOperators.And:
                    return " AND ";
                case ExtendedFieldsOperators.Or:
                    return " OR ";
                case ExtendedFieldsOperators.Equals:
                    return "=";
                case ExtendedFieldsOperators.NotEquals:
                    return "<>";
                case ExtendedFieldsOperators.GreaterThan:
                    return ">";
                case ExtendedFieldsOperators.LesserThan:
                    return "<";
                case ExtendedFieldsOperators.GreaterThanAndEqualTo:
                    return ">=";
                case ExtendedFieldsOperators.LesserThanAndEqualTo:
                    return "<=";
                case ExtendedFieldsOperators.Like:
                    return "LIKE";
                case ExtendedFieldsOperators.In:
                    return "IN";
                case ExtendedFieldsOperators.Between:
                    return "BETWEEN";
                default:
                    return string.Empty;
            }
        }
    }
}
