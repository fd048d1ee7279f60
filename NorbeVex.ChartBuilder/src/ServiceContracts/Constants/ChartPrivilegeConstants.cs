#region Using Directives

using NorbeVex.Model.DataManagement;

#endregion

namespace NorbeVex.ChartBuilder.ServiceContracts.Constants
{
    /// <summary>
    /// This class contains the Public Read Only properties for reference to Chart Privileges
    /// </summary>
    public static class ChartPrivilegeConstants
    {
        /// <summary>
        /// Privilege Constant for ViewChart
        /// </summary>
        public static string ViewChart
        {
            get
            {
                // Computed on each read from the EntityPrivilegePrefix value plus "Chart". The
                // four property names match the Privileges list on ChartDetails, so rename both
                // together.
                return EntityPrivilegePrefix.ViewPrefix + "Chart";
            }
        }

        /// <summary>
        /// Privilege Constant for EditChart
        /// </summary>
        public static string EditChart
        {
            get
            {
                return EntityPrivilegePrefix.EditPrefix + "Chart";
            }
        }

        /// <summary>
        /// Privilege Constant for AddChart
        /// </summary>
        public static string AddChart
        {
            get
            {
                return EntityPrivilegePrefix.AddPrefix + "Chart";
            }
        }

        /// <summary>
        /// Privilege Constant for DeleteChart
        /// </summary>
        public static string DeleteChart
        {
            get
            {
                return EntityPrivilegePrefix.DeletePrefix + "Chart";
            }
        }
    }
}
