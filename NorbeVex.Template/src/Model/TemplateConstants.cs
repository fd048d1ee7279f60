/*
 * Holds the literal markers for objects, keys, rules, elements and the S:, T:, C:, E: pattern
 * prefixes in template content.
 */
namespace NorbeVex.Template.Model
{
    public static class TemplateConstants
    {
        public const string ObjectStartDelimiter = @"{{";
        public const string ObjectEndDelimiter = @"}}";
        /// <summary>
        /// Key delimiters match the object delimiters exactly, so both kinds of marker look the
        /// same in content.
        /// </summary>
        public const string KeyStartDelimiter = @"{{";
        public const string KeyEndDelimiter = @"}}";
        public const string Rule = @"Rule(";
        public const string Element = @"Element(";
        public const string SubjectPattern = @"S:";
        public const string TargetPattern = @"T:";
        public const string ContextPattern = @"C:";
        public const string EventParameterPattern = @"E:";
    }
}
