#region Using Directives

#endregion

namespace NorbeVex.ChartBuilder.ServiceContracts.Constants
{
    /// <summary>
    /// This class contains the Public Read Only properties for Predefined Chart Size
    /// </summary>
    public static class ChartSizeConstants
    {
        /// <summary>
        /// Medium
        /// </summary>
        public static string Medium
        {
            get
            {
                // All three values share the tail "-E011-9E3F-001EC9DAB123" and differ only in the
                // first two groups, so compare whole strings, never a suffix.
                return "2A3C020A-1AA9-E011-9E3F-001EC9DAB123";
            }
        }

        /// <summary>
        /// Small
        /// </summary>
        public static string Small
        {
            get
            {
                return "2A142C12-1AA9-E011-9E3F-001EC9DAB123";
            }
        }

        /// <summary>
        /// Large
        /// </summary>
        public static string Large
        {
            get
            {
                return "9A026DF0-19A9-E011-9E3F-001EC9DAB123";
            }
        }
    }
}
