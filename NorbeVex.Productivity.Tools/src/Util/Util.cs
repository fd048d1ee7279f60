/*
 * Two stateless static lookups for type descriptions, which do not call each other.
 * GetSystemDataType turns a stored type id string into a CLR Type. GetDatatypeNameFromDataType
 * reduces the many spellings of a CLR type name (keyword, short, full, nullable) to "bool",
 * "DateTime", "int", "float" or "string".
 */
using System;
using System.Linq;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using System.Data.SqlClient;
using NorbeVex.Library;

namespace NorbeVex.Productivity.Tools.Util
{
    /// <summary>
    /// Maps between the CLR type names used on entities and the type names stored in generated
    /// metadata.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Gets the system data type.
        /// </summary>
        /// <param name="TypeID">The type ID.</param>
        /// <returns></returns>
        public static Type GetSystemDataType(string TypeID)
        {
            // An unmatched or null TypeID falls to the default and returns string.
            switch (TypeID)
            {
                // Ids match only as exact, case-sensitive strings, so the same id in upper case or
                // in braces falls to the default and yields string.
                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                    return typeof(bool);
                case "904da674-2436-43c3-be5e-422b46d73c84":
                    return typeof(DateTime);
                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                    return typeof(Single);
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                    return typeof(Int32);
                // This id shares the default branch, so it and any unknown id both give string.
                case "0886b5c3-ac29-495b-891f-a3518080f119":
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// Gets datatype name from data type.
        /// </summary>
        /// <param name="dataType">The dataType.</param>
        /// <returns></returns>
        public static string GetDatatypeNameFromDataType(string dataType)
        {
            // Null, empty or blank input returns null rather than "string", so callers must handle
            // a null name.
            if (!string.IsNullOrWhiteSpace(dataType))
            {
                // Equals compares ordinally and case-sensitively: "Boolean" gives "bool", but
                // "BOOLEAN" or "System.Boolean?" reach the final "string".
                if (dataType.Equals("bool") || dataType.Equals("Boolean") || dataType.Equals("System.Boolean") || dataType.Equals("Boolean?") || dataType.Equals("bool?"))
                {
                    return "bool";
                }
                // TimeSpan and DateTimeOffset are reported as "DateTime" too.
                if (dataType.Equals("System.DateTime") || dataType.Equals("DateTime") || dataType.Equals("DateTime?") || dataType.Equals("TimeSpan") || dataType.Equals("TimeSpan?") || dataType.Equals("DateTimeOffset"))
                {
                    return "DateTime";
                }
                // Only 16- and 32-bit names are listed; "long" or "Int64" fall through to
                // "string".
                if (dataType.Equals("int") || dataType.Equals("Int16") || dataType.Equals("Int32") || dataType.Equals("System.Int16") || dataType.Equals("System.Int32") || dataType.Equals("int?") || dataType.Equals("Int16?") || dataType.Equals("Int32?"))
                {
                    return "int";
                }
                // Single, double and decimal names all collapse to "float".
                if (dataType.Equals("float") || dataType.Equals("Double") || dataType.Equals("double") || dataType.Equals("System.Single") || dataType.Equals("float?") || dataType.Equals("Double?") || dataType.Equals("double?") || dataType.Equals("decimal") || dataType.Equals("Decimal") || dataType.Equals("decimal?") || dataType.Equals("Decimal?"))
                {
                    return "float";
                }
                // Any other non-blank name, such as "Guid", ends here.
                return "string";
            }
            else
            {
                return null;
            }
        }
    }
}
