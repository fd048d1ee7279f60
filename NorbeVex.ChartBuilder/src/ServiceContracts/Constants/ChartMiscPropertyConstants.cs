#region Using Directives

#endregion

namespace NorbeVex.ChartBuilder.ServiceContracts.Constants
{
    /// <summary>
    /// This class contains the Public Read Only properties for Chart Miscellaneous Properties
    /// </summary>
    public static class ChartMiscPropertyConstants
    {
        /// <summary>
        /// Chart Color
        /// </summary>
        public static string ChartColor
        {
            get
            {
                // Unlike the other constant classes, these return readable default values, not
                // identifiers; FontSize is the text "8", so callers parse it before arithmetic.
                return "Blue";
            }
        }

        /// <summary>
        /// Chart Type
        /// </summary>
        public static string ChartType
        {
            get
            {
                return "Column";
            }
        }

        /// <summary>
        /// Font Size
        /// </summary>
        public static string FontSize
        {
            get
            {
                return "8";
            }
        }

        /// <summary>
        /// Chart Style
        /// </summary>
        public static string ChartStyle
        {
            get
            {
                // The value contains a space, so compare the full text.
                return "2D Style";
            }
        }
    }
}
