/*
 * Holds the usage name User as a compile-time string constant.
 */
namespace NorbeVex.Model.LicenseManagement
{
    public static class UsageConstants
    {
        public const string User = "User";
    }
}
