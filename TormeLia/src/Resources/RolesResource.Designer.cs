namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class RolesResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal RolesResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.RolesResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string e_AccessDenied {
            get {
                return ResourceManager.GetString("e_AccessDenied", resourceCulture);
            }
        }

        internal static string e_AddPrivilege {
            get {
                return ResourceManager.GetString("e_AddPrivilege", resourceCulture);
            }
        }

        internal static string e_AddPrivilegeToRole {
            get {
                return ResourceManager.GetString("e_AddPrivilegeToRole", resourceCulture);
            }
        }

        internal static string e_DataScope {
            get {
                return ResourceManager.GetString("e_DataScope", resourceCulture);
            }
        }

        internal static string e_DataScopeLoad {
            get {
                return ResourceManager.GetString("e_DataScopeLoad", resourceCulture);
            }
        }

        internal static string e_DataScopeUpdate {
            get {
                return ResourceManager.GetString("e_DataScopeUpdate", resourceCulture);
            }
        }

        internal static string e_DeletePrivilege {
            get {
                return ResourceManager.GetString("e_DeletePrivilege", resourceCulture);
            }
        }

        internal static string e_DeletePrivileges {
            get {
                return ResourceManager.GetString("e_DeletePrivileges", resourceCulture);
            }
        }

        internal static string e_Description {
            get {
                return ResourceManager.GetString("e_Description", resourceCulture);
            }
        }

        internal static string e_DuplicateRoleName {
            get {
                return ResourceManager.GetString("e_DuplicateRoleName", resourceCulture);
            }
        }

        internal static string e_FeatureIdMandatory {
            get {
                return ResourceManager.GetString("e_FeatureIdMandatory", resourceCulture);
            }
        }

        internal static string e_FetchFeature {
            get {
                return ResourceManager.GetString("e_FetchFeature", resourceCulture);
            }
        }

        internal static string e_FetchPrivilege {
            get {
                return ResourceManager.GetString("e_FetchPrivilege", resourceCulture);
            }
        }

        internal static string e_FetchPrivileges {
            get {
                return ResourceManager.GetString("e_FetchPrivileges", resourceCulture);
            }
        }

        internal static string e_FetchRoles {
            get {
                return ResourceManager.GetString("e_FetchRoles", resourceCulture);
            }
        }

        internal static string e_FetchTenantLicense {
            get {
                return ResourceManager.GetString("e_FetchTenantLicense", resourceCulture);
            }
        }

        internal static string e_InvalidRequest {
            get {
                return ResourceManager.GetString("e_InvalidRequest", resourceCulture);
            }
        }

        internal static string e_ModuleIdMandatory {
            get {
                return ResourceManager.GetString("e_ModuleIdMandatory", resourceCulture);
            }
        }

        internal static string e_NoRolesAvailable {
            get {
                return ResourceManager.GetString("e_NoRolesAvailable", resourceCulture);
            }
        }

        internal static string e_ParameterEmptyOrNull {
            get {
                return ResourceManager.GetString("e_ParameterEmptyOrNull", resourceCulture);
            }
        }

        internal static string e_PrivilegeAdd {
            get {
                return ResourceManager.GetString("e_PrivilegeAdd", resourceCulture);
            }
        }

        internal static string e_PrivilegeDataScopeLoad {
            get {
                return ResourceManager.GetString("e_PrivilegeDataScopeLoad", resourceCulture);
            }
        }

        internal static string e_PrivilegeDelete {
            get {
                return ResourceManager.GetString("e_PrivilegeDelete", resourceCulture);
            }
        }

        internal static string e_PrivilegeIdMandatory {
            get {
                return ResourceManager.GetString("e_PrivilegeIdMandatory", resourceCulture);
            }
        }

        internal static string e_PrivilegeSearch {
            get {
                return ResourceManager.GetString("e_PrivilegeSearch", resourceCulture);
            }
        }

        internal static string e_PrivilegeSelect {
            get {
                return ResourceManager.GetString("e_PrivilegeSelect", resourceCulture);
            }
        }

        internal static string e_RoleActivate {
            get {
                return ResourceManager.GetString("e_RoleActivate", resourceCulture);
            }
        }

        internal static string e_RoleCreate {
            get {
                return ResourceManager.GetString("e_RoleCreate", resourceCulture);
            }
        }

        internal static string e_RoleDelete {
            get {
                return ResourceManager.GetString("e_RoleDelete", resourceCulture);
            }
        }

        internal static string e_RoleDeleteHasPrivilege {
            get {
                return ResourceManager.GetString("e_RoleDeleteHasPrivilege", resourceCulture);
            }
        }

        internal static string e_RoleIdMandatory {
            get {
                return ResourceManager.GetString("e_RoleIdMandatory", resourceCulture);
            }
        }

        internal static string e_RoleLoad {
            get {
                return ResourceManager.GetString("e_RoleLoad", resourceCulture);
            }
        }

        internal static string e_RoleName {
            get {
                return ResourceManager.GetString("e_RoleName", resourceCulture);
            }
        }

        internal static string e_RoleNameEmpty {
            get {
                return ResourceManager.GetString("e_RoleNameEmpty", resourceCulture);
            }
        }

        internal static string e_RoleNameMandatory {
            get {
                return ResourceManager.GetString("e_RoleNameMandatory", resourceCulture);
            }
        }

        internal static string e_RolePrivilegeLoad {
            get {
                return ResourceManager.GetString("e_RolePrivilegeLoad", resourceCulture);
            }
        }

        internal static string e_RoleUpdate {
            get {
                return ResourceManager.GetString("e_RoleUpdate", resourceCulture);
            }
        }

        internal static string e_SaveDatascopeValue {
            get {
                return ResourceManager.GetString("e_SaveDatascopeValue", resourceCulture);
            }
        }

        internal static string e_SelectOneService {
            get {
                return ResourceManager.GetString("e_SelectOneService", resourceCulture);
            }
        }

        internal static string e_ServiceMandatory {
            get {
                return ResourceManager.GetString("e_ServiceMandatory", resourceCulture);
            }
        }

        internal static string s_AddPrivilege {
            get {
                return ResourceManager.GetString("s_AddPrivilege", resourceCulture);
            }
        }

        internal static string s_CopySuccess {
            get {
                return ResourceManager.GetString("s_CopySuccess", resourceCulture);
            }
        }

        internal static string s_DataSaved {
            get {
                return ResourceManager.GetString("s_DataSaved", resourceCulture);
            }
        }

        internal static string s_DataScopeUpdate {
            get {
                return ResourceManager.GetString("s_DataScopeUpdate", resourceCulture);
            }
        }

        internal static string s_DataUpdated {
            get {
                return ResourceManager.GetString("s_DataUpdated", resourceCulture);
            }
        }

        internal static string s_DeletePrivilege {
            get {
                return ResourceManager.GetString("s_DeletePrivilege", resourceCulture);
            }
        }

        internal static string s_PrivilegeAdd {
            get {
                return ResourceManager.GetString("s_PrivilegeAdd", resourceCulture);
            }
        }

        internal static string s_PrivilegeDelete {
            get {
                return ResourceManager.GetString("s_PrivilegeDelete", resourceCulture);
            }
        }

        internal static string s_RoleActivate {
            get {
                return ResourceManager.GetString("s_RoleActivate", resourceCulture);
            }
        }

        internal static string s_RoleCreate {
            get {
                return ResourceManager.GetString("s_RoleCreate", resourceCulture);
            }
        }

        internal static string s_RoleDelete {
            get {
                return ResourceManager.GetString("s_RoleDelete", resourceCulture);
            }
        }

        internal static string s_RoleUpdate {
            get {
                return ResourceManager.GetString("s_RoleUpdate", resourceCulture);
            }
        }

        internal static string s_Saved {
            get {
                return ResourceManager.GetString("s_Saved", resourceCulture);
            }
        }

        internal static string s_SuccessMessage {
            get {
                return ResourceManager.GetString("s_SuccessMessage", resourceCulture);
            }
        }
    }
}
