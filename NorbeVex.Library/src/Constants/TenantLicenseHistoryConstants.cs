namespace NorbeVex.Library.Constants
{
    /// <summary>
    /// Why a tenant's licence is assigned again: a change made on the tenant screen (kept in the
    /// licence history as a new licence) or an internal update of the current licence.
    /// </summary>
    public static class TenantLicenseHistoryConstants
    {
        public const string ManageTenant = "ManageTenant";

        public const string Internal = "Internal";
    }
}
