namespace NorbeVex.Rules.Constants
{
    public class BRConstants
    {
        /// <summary>
        /// Must match the name of a connection string entry in the application configuration.
        /// </summary>
        public const string ConnectionStringName = "RulesConnectionString";
        public const string ExceptionPolicyName = "GlobalExceptionLogger";
        public const string ModuleConfigurationId = "3188084d-939e-e111-98c8-000000000000";
        public const string RuleCacheKey = "RuleCacheKey";


    }
    /// <summary>
    /// Contains the values for placeholders used within the application.
    /// This values will be replaced with a proper values on execution
    /// </summary>
    public static class RulePlaceHolders
    {
        /// <summary>
        /// The string constant for rule value placeholder
        /// </summary>
        public const string RuleValue = "@va";

        public const string RuleValue2 = "@v2";

        /// <summary>
        /// The string constant for condition parameter placeholder
        /// </summary>
        public const string ConditionParameter = "@p";

        /// <summary>
        /// The string constant for action parameter placeholder
        /// </summary>
        public const string ActionParameter = "@p";

        /// <summary>
        /// The string constant for reference code placeholder
        /// </summary>
        public const string ReferenceCode = "@rc";
        public const string OldReferenceCode = "@orc";

        /// <summary>
        /// The string constant for logical OR operator
        /// </summary>
        public const string OrOperator = " || ";

        /// <summary>
        /// The string constant for logical AND operator
        /// </summary>
        public const string AndOperator = " && ";

        /// <summary>
        /// The string constant for statement separator
        /// </summary>
        public const string StatementSeparator = " ; ";
    }
    /// <summary>
    /// Contains the pre-defined variables defined for the memory context objects
    /// </summary>
    public static class RuleMemoryVariables
    {
        /// <summary>
        /// These are the names of variables in the memory context, so rule expressions must spell
        /// them exactly the same.
        /// </summary>
        public const string Result = "Result";
        public const string StringList = "slist";
        public const string DataList = "dlist";
        public const string DateFunctions = "DateFns";
        public const string ComparisonFunctions = "CompFns";
        public const string Clipboard = "Clipboard";
    }
    /// <summary>
    /// Contains the decision table column codes defined for the Rules application
    /// </summary>
    public static class DecisionTableColumnCodes
    {
        /// <summary>
        /// The suffix used for naming the reference column
        /// </summary>
        public const string RefColumnSuffix = "Ref";

        /// <summary>
        /// This suffix itself ends with RefColumnSuffix, so a column name ending in "OldRef" also
        /// ends in "Ref"; a suffix check has to test OldRef first to tell the two apart.
        /// </summary>
        public const string OldRefColumnSuffix = "OldRef";
    }
}
