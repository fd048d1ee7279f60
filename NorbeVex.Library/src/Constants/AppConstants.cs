namespace NorbeVex.Library.Constants
{
    /// <summary>
    /// The tenant screen's names: the application settings that name the workflows started when a
    /// tenant signs up or gets a licence (see WorkflowManager.GetTenantRegConfigurations), and the
    /// billing type of a subscription tenant.
    /// </summary>
    public static class AppConstants
    {
        public const string TENANTREG_SIGNUP = "TenantRegSignup";

        public const string TENANTREG_LICENSE = "TenantRegLicense";

        public const string BILLING_TYPE_SUBSCRIPTION = "Subscription";
    }
}
