namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Identifiers of the privileges on settings templates.
    /// </summary>
    public static class SettingsTemplatePrivilegeConstants
    {
        public const string AddSettingsTemplate = "Add_SettingsTemplate";
        public const string EditSettingsTemplate = "Edit_SettingsTemplate";
        public const string ViewSettingsTemplate = "View_SettingsTemplate";
    }

    /// <summary>
    /// Identifiers of the privileges on a tenant's settings templates.
    /// </summary>
    public static class TenantSettingsTemplatePrivilegeConstants
    {
        public const string AddTenantTemplate = "Add_TenantTemplate";
        public const string DeleteTenantTemplate = "Delete_TenantTemplate";
        public const string EditTenantTemplate = "Edit_TenantTemplate";
    }
}
