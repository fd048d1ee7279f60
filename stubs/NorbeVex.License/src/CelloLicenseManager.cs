// Stand-in for NorbeVex.License.CelloLicenseManager, the licence manager that the DALs and services
// check before they work. The real key validation is not part of this code, so this stand-in
// knows no valid licence and no trial: every check refuses, whatever activation key is set.
namespace NorbeVex.License
{
    public static class CelloLicenseManager
    {
        public static string ActivationKey { get; set; }

        public static bool IsTrial
        {
            get { return false; }
        }

        public static bool IsTrialValid
        {
            get { return false; }
        }

        public static bool IsValid
        {
            get { return false; }
        }

        public static bool IsDeactivated
        {
            get { return false; }
        }

        public static string ErrorMessage
        {
            get { return "No valid licence: the licence manager stand-in accepts no activation key."; }
        }
    }
}
