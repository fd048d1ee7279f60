#region Using Directives

#endregion

namespace NorbeVex.ChartBuilder.ServiceContracts.Constants
{
    /// <summary>
    /// This class contains the Public Read Only properties for Chart Axes Names
    /// </summary>
    public static class ChartAxesConstants
    {
        /// <summary>
        /// X-Axis Name
        /// </summary>
        public static string XAxis
        {
            // Axis identifiers as fixed GUID text; all six must stay distinct, since two axes with
            // equal values could not be told apart by them.
            get
            {
                return "C367317E-8441-4C63-82FB-6C854935A9D1";
            }
        }

        /// <summary>
        /// X2-Axis Name
        /// </summary>
        public static string X1Axis
        {
            // The summary calls this the X2 axis, but callers refer to it as X1Axis; Y1Axis stands
            // for Y2 the same way.
            get
            {
                return "9EFC490B-3F3D-427E-9B20-7EB82016E385";
            }
        }

        /// <summary>
        /// Y-Axis Name
        /// </summary>
        public static string YAxis
        {
            get
            {
                return "00B01D7C-E6A1-428C-9708-CF8E12F50381";
            }
        }

        /// <summary>
        /// Y2-Axis Name
        /// </summary>
        public static string Y1Axis
        {
            get
            {
                return "75D34347-384F-4FA7-BDB8-F5795842ACC6";
            }
        }

        /// <summary>
        /// Z-Axis Name
        /// </summary>
        public static string ZAxis
        {
            get
            {
                return "885A9388-9846-40C7-BC51-DCF226FBB9DA";
            }
        }

        /// <summary>
        /// Z1 Axis Name
        /// </summary>
        public static string Z1Axis
        {
            get
            {
                return "A8E39338-3803-4E26-AB02-54554CCE775E";
            }
        }
    }
}
