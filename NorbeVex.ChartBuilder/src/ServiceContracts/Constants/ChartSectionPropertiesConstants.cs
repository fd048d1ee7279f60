#region Using Directives

#endregion

namespace NorbeVex.ChartBuilder.ServiceContracts.Constants
{
    /// <summary>
    /// This class contains the Public Read Only properties for Chart Section Properties
    /// </summary>
    public static class ChartSectionPropertiesConstants
    {
        /// <summary>
        /// Chart FontSize Property
        /// </summary>
        public static string FontSize
        {
            // Section-property identifiers. Several share names with ChartPropertyConstants but
            // hold different values (FontSize here is A5B64E5C…, there 3A548B5E…), so the class
            // chosen decides which identifier is compared.
            get
            {
                // Uppercase GUID text without braces; Guid.ToString() yields lowercase, so compare
                // case-insensitively or parse both sides with Guid.Parse.
                return "A5B64E5C-9175-431C-90D2-FF351240E179";
            }
        }

        /// <summary>
        /// Chart Width
        /// </summary>
        public static string Width
        {
            // These are properties, not const, so callers read the value at run time and see a
            // change without being rebuilt.
            get
            {
                return "0E5E8358-8C96-472B-8D35-A1535E3E4853";
            }
        }

        /// <summary>
        /// Color for the properties
        /// </summary>
        public static string Color
        {
            get
            {
                return "51B28BBB-990A-4437-9825-F63DAFAC1640";
            }
        }

        /// <summary>
        /// Height for the chart 
        /// </summary>
        public static string Height
        {
            get
            {
                return "F90D6DD6-D9BF-477A-8D4C-1827FEEFFE79";
            }
        }

        /// <summary>
        /// Service Type of the properties in the Fields Table
        /// </summary>
        public static string ChartType
        {
            get
            {
                return "B4E7E052-4106-4FD8-9DAD-F1371DB3280D";
            }
        }

        /// <summary>
        /// Gets the bar column drawing style.
        /// </summary>
        /// <value>The bar column drawing style.</value>
        public static string BarColumnDrawingStyle
        {
            get
            {
                return "26082FEE-92D7-4D4D-B621-1A5BE5341E23";
            }
        }

        /// <summary>
        /// Gets the pie drawing style.
        /// </summary>
        /// <value>The pie drawing style.</value>
        public static string PieDrawingStyle
        {
            get
            {
                return "73F05809-6B4C-42C8-A893-2C15205EBE67";
            }
        }

        /// <summary>
        /// Gets the bar width list.
        /// </summary>
        /// <value>The bar width list.</value>
        public static string BarWidthList
        {
            // ChartPropertyConstants has no BarWidthList; it has BarWidth, with a different value.
            get
            {
                return "D442E6F1-EC02-48FF-A307-55201056F7EF";
            }
        }

        /// <summary>
        /// Marker Size of the properties in the Fields Table
        /// </summary>
        public static string MarkerSize
        {
            get
            {
                return "386D41E8-643A-45EE-8A0C-A4D4D4157EAD";
            }
        }

        /// <summary>
        /// Gets the marker shape.
        /// </summary>
        /// <value>The marker shape.</value>
        public static string MarkerShape
        {
            get
            {
                return "0765E04F-3942-4490-B921-303D4C650914";
            }
        }

        /// <summary>
        /// Point Labels  of the properties in the Fields Table
        /// </summary>
        public static string PointLabels
        {
            get
            {
                return "9B41A4C2-290B-46BD-B6E0-B45FA1068F3E";
            }
        }

        /// <summary>
        /// Gets the pie doughnut legend options.
        /// </summary>
        /// <value>The pie doughnut legend options.</value>
        public static string PieDoughnutLegendOptions
        {
            get
            {
                return "E1F06AD3-D3BA-4D7C-B903-CD0D1E727785";
            }
        }

        /// <summary>
        /// Serviceid for SeriesName
        /// </summary>
        public static string SeriesName
        {
            get
            {
                return "8E7E1273-AF52-4732-8187-923B2E73DB09";
            }
        }
    }
}
