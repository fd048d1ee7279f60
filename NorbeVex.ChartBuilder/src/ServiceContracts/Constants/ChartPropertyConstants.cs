#region Using Directives

#endregion

namespace NorbeVex.ChartBuilder.ServiceContracts.Constants
{
    /// <summary>
    /// This class contains the Public Read Only properties for Chart Properties
    /// </summary>
    public static class ChartPropertyConstants
    {
        /// <summary>
        /// Chart FontSize Property
        /// </summary>
        public static string FontSize
        {
            // Property identifiers; not interchangeable with the same-named section-property
            // identifiers in ChartSectionPropertiesConstants.
            get
            {
                return "3A548B5E-C0B0-429B-90A7-9181FC78911D";
            }
        }

        /// <summary>
        /// Chart Color Property
        /// </summary>
        public static string Color
        {
            get
            {
                // Color, Width, Height, BackColor, Text and Name all end in
                // "-510F-E111-B266-B8AC6F2D3722" and differ only in the first group, so compare
                // whole strings.
                return "06297F81-510F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Chart Width Property
        /// </summary>
        public static string Width
        {
            get
            {
                // Width (D2C1A595…) and Height (D3C1A595…) differ by one character; a
                // one-character slip here can make the two collide.
                return "D2C1A595-510F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Chart Height Property
        /// </summary>
        public static string Height
        {
            get
            {
                return "D3C1A595-510F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Chart BackColor Property
        /// </summary>
        public static string BackColor
        {
            get
            {
                return "C0CFA89E-510F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Chart Text Property
        /// </summary>
        public static string Text
        {
            get
            {
                // Text (730A5FAF…) and Name (740A5FAF…) also differ by one character, so take the
                // same care when editing either.
                return "730A5FAF-510F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Chart Name Property
        /// </summary>
        public static string Name
        {
            get
            {
                return "740A5FAF-510F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Gets the chart type.
        /// </summary>
        /// <value>The chart type.</value>
        public static string ChartType
        {
            get
            {
                // Differs from ChartSectionPropertiesConstants.ChartType (B4E7E052…); a value from
                // one set will not match an identifier from the other.
                return "8CF39A27-60FA-4917-A76A-85146397740A";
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
                return "45C2E388-24CB-498D-9F49-05331541C11B";
            }
        }

        /// <summary>
        /// Gets the size of the marker.
        /// </summary>
        /// <value>The size of the marker.</value>
        public static string MarkerSize
        {
            get
            {
                return "B7203FEC-68F9-4FD2-BF08-3A1243D093B7";
            }
        }

        /// <summary>
        /// Gets the point labels.
        /// </summary>
        /// <value>The point labels.</value>
        public static string PointLabels
        {
            get
            {
                return "888198D1-B749-493B-8EB5-6D1FB1B9B354";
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
                return "6BEAF4C0-1DA1-4581-8A6B-7ACE2376B8D8";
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
                return "3587CAF4-0083-4776-AA24-95027BA23A86";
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
                return "043CB17C-9743-4C50-B896-E70AF24DABF0";
            }
        }

        /// <summary>
        /// Gets the width of the bar.
        /// </summary>
        /// <value>The width of the bar.</value>
        public static string BarWidth
        {
            get
            {
                return "A58F6D88-B6EC-4D2B-A8EA-EBD969BD6CA1";
            }
        }

        /// <summary>
        /// Gets the doughnut radius.
        /// </summary>
        /// <value>The doughnut radius.</value>
        public static string DoughnutRadius
        {
            get
            {
                // ChartSectionPropertiesConstants has no DoughnutRadius, so code pairing the two
                // classes by member name finds it only in this one.
                return "0D711801-3CDB-4976-A90A-FF8B96860B57";
            }
        }

        /// <summary>
        /// Gets the name of the series.
        /// </summary>
        /// <value>The name of the series.</value>
        public static string SeriesName
        {
            get
            {
                return "519FD0A0-89A3-465C-AA10-023417909D41";
            }
        }
    }
}
