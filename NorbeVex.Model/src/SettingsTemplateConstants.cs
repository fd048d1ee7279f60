namespace NorbeVex.Model
{
    /// <summary>
    /// This class consists of constants of provider and tenant Settings Template.
    /// This works as templates for new Tenant registration and ISV creation.
    /// </summary>
    public static class SettingsTemplateConstants
    {
        /// <summary>
        /// Identifiers of the default settings templates copied for new providers and tenants; keep
        /// them matching stored template records.
        /// </summary>
        public const string DefaultProviderTemplate = "9052C2F8-73AA-E111-98C8-000000000000";
        public const string DefaultCustomTemplate = "6A75E351-76AA-E111-98C8-000000000000";
    }
}
