/*
 * Holds the "F" enum format, which prints a member's name so that Enum.Parse can read it back.
 */
namespace NorbeVex.ExpressionBuilder.ServiceContracts
{
    public static class ExpressionConstants
    {
        public static string EnumFormat
        {
            get { return "F"; }
        }
    }
}
