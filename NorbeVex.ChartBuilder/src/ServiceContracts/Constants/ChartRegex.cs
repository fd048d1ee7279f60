#region Using Directives

#endregion

namespace NorbeVex.ChartBuilder.ServiceContracts.Constants
{
    /// <summary>
    /// This class contains the Public Read Only properties for RegEx
    /// </summary>
    public static class ChartRegex
    {
        /// <summary>
        /// Unit Regex for Chart Properties
        /// </summary>
        public static string UnitRegex
        {
            get
            {
                // Unanchored: with default options "12Pixel" and "w=12Pixel;" both match,
                // "12pixel" does not, and the trailing + also accepts "12PixelPoint".
                return "((\\d)+(Pixel|Point|Pica|Inch|Mm|Cm|Percentage|Em|Ex)+)";
            }
        }

        /// <summary>
        /// Number Regex for Chart Properties
        /// </summary>
        public static string NumberRegex
        {
            get
            {
                // Also unanchored, so "12px" contains a match too.
                return @"(\d)+";
            }
        }
    }
}
