/*
 * Element names for expressions, one read-only property per element, each returning a string equal
 * to its own name.
 */
namespace NorbeVex.ExpressionBuilder.ServiceContracts
{
    public static class ExpressionElementConstants
    {
        public static string ExpressionColumns
        {
            get
            {
                return "ExpressionColumns";
            }
        }
        public static string Expression
        {
            get
            {
                return "Expression";
            }
        }
        /// <summary>
        /// Functions is plural while Argument is singular; consumers must use these exact strings.
        /// </summary>
        public static string Functions
        {
            get
            {
                return "Functions";
            }
        }
        public static string Argument
        {
            get
            {
                return "Argument";
            }
        }
    }
}
