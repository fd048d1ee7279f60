namespace NorbeVex.Library.Constants
{
    /// <summary>
    /// The billing type of a tenant that stands for a global definition: on its first edit its only
    /// user gets a new password and the tenant-created notification.
    /// </summary>
    public static class TenantConstants
    {
        public const string TENANT_TYPE_GLOBAL_DEFINITION = "GlobalDefinition";
    }
}
