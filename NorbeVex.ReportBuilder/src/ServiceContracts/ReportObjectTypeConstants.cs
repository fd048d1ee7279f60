/*
 * Fixed string identifiers, one for each report object kind named by its constant.
 */
namespace NorbeVex.ReportBuilder.ServiceContracts
{
    /// <summary>
    /// Each value is a const, so it is compiled into any calling assembly; changing one needs those
    /// callers rebuilt.
    /// </summary>
    public static class ReportObjectTypeConstants
    {
        public const string TableObjectType = "A0DFECED-33F3-4DE1-91C4-3203E5EB2194";
        public const string TextObjectType = "AE02E1E0-F37A-41B9-8098-64C9E71360C1";
        public const string ImageObjectType = "5A3B3969-F960-4B1F-B9DD-9DE2A776AEA5";
        public const string ChartObjectType = "35F17E82-DC46-491F-A6E2-A874258DC135";
    }
}
