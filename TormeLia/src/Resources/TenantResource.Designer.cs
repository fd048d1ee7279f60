namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class TenantResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TenantResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.TenantResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string e_Access {
            get {
                return ResourceManager.GetString("e_Access", resourceCulture);
            }
        }

        internal static string e_AccountActivated {
            get {
                return ResourceManager.GetString("e_AccountActivated", resourceCulture);
            }
        }

        internal static string e_ChooseTenantType {
            get {
                return ResourceManager.GetString("e_ChooseTenantType", resourceCulture);
            }
        }

        internal static string e_ContactEmail {
            get {
                return ResourceManager.GetString("e_ContactEmail", resourceCulture);
            }
        }

        internal static string e_ContactInvalidEmailId {
            get {
                return ResourceManager.GetString("e_ContactInvalidEmailId", resourceCulture);
            }
        }

        internal static string e_CountryLoaded {
            get {
                return ResourceManager.GetString("e_CountryLoaded", resourceCulture);
            }
        }

        internal static string e_DomainExists {
            get {
                return ResourceManager.GetString("e_DomainExists", resourceCulture);
            }
        }

        internal static string e_DuplicateTenantAdminEmailId {
            get {
                return ResourceManager.GetString("e_DuplicateTenantAdminEmailId", resourceCulture);
            }
        }

        internal static string e_EditAccessDenied {
            get {
                return ResourceManager.GetString("e_EditAccessDenied", resourceCulture);
            }
        }

        internal static string e_EditForbidden {
            get {
                return ResourceManager.GetString("e_EditForbidden", resourceCulture);
            }
        }

        internal static string e_FirstName {
            get {
                return ResourceManager.GetString("e_FirstName", resourceCulture);
            }
        }

        internal static string e_InvalidAccount {
            get {
                return ResourceManager.GetString("e_InvalidAccount", resourceCulture);
            }
        }

        internal static string e_InvalidDiscountCode {
            get {
                return ResourceManager.GetString("e_InvalidDiscountCode", resourceCulture);
            }
        }

        internal static string e_InvalidRequest {
            get {
                return ResourceManager.GetString("e_InvalidRequest", resourceCulture);
            }
        }

        internal static string e_InvalidTenantCode {
            get {
                return ResourceManager.GetString("e_InvalidTenantCode", resourceCulture);
            }
        }

        internal static string e_InvalidTenantId {
            get {
                return ResourceManager.GetString("e_InvalidTenantId", resourceCulture);
            }
        }

        internal static string e_LastName {
            get {
                return ResourceManager.GetString("e_LastName", resourceCulture);
            }
        }

        internal static string e_Package {
            get {
                return ResourceManager.GetString("e_Package", resourceCulture);
            }
        }

        internal static string e_ParameterEmptyOrNull {
            get {
                return ResourceManager.GetString("e_ParameterEmptyOrNull", resourceCulture);
            }
        }

        internal static string e_PaymentDetails {
            get {
                return ResourceManager.GetString("e_PaymentDetails", resourceCulture);
            }
        }

        internal static string e_Phone {
            get {
                return ResourceManager.GetString("e_Phone", resourceCulture);
            }
        }

        internal static string e_RelationNotFound {
            get {
                return ResourceManager.GetString("e_RelationNotFound", resourceCulture);
            }
        }

        internal static string e_ShouldContaintax {
            get {
                return ResourceManager.GetString("e_ShouldContaintax", resourceCulture);
            }
        }

        internal static string e_TenantCode {
            get {
                return ResourceManager.GetString("e_TenantCode", resourceCulture);
            }
        }

        internal static string e_TenantCodeExists {
            get {
                return ResourceManager.GetString("e_TenantCodeExists", resourceCulture);
            }
        }

        internal static string e_TenantCreate {
            get {
                return ResourceManager.GetString("e_TenantCreate", resourceCulture);
            }
        }

        internal static string e_TenantDetailsNotFound {
            get {
                return ResourceManager.GetString("e_TenantDetailsNotFound", resourceCulture);
            }
        }

        internal static string e_TenantExist {
            get {
                return ResourceManager.GetString("e_TenantExist", resourceCulture);
            }
        }

        internal static string e_TenantLicense {
            get {
                return ResourceManager.GetString("e_TenantLicense", resourceCulture);
            }
        }

        internal static string e_TenantList {
            get {
                return ResourceManager.GetString("e_TenantList", resourceCulture);
            }
        }

        internal static string e_TenantLoaded {
            get {
                return ResourceManager.GetString("e_TenantLoaded", resourceCulture);
            }
        }

        internal static string e_TenantMandatory {
            get {
                return ResourceManager.GetString("e_TenantMandatory", resourceCulture);
            }
        }

        internal static string e_TenantName {
            get {
                return ResourceManager.GetString("e_TenantName", resourceCulture);
            }
        }

        internal static string e_TenantNameExists {
            get {
                return ResourceManager.GetString("e_TenantNameExists", resourceCulture);
            }
        }

        internal static string e_TenantRelationMapping {
            get {
                return ResourceManager.GetString("e_TenantRelationMapping", resourceCulture);
            }
        }

        internal static string e_TenantRelationTypeMandatory {
            get {
                return ResourceManager.GetString("e_TenantRelationTypeMandatory", resourceCulture);
            }
        }

        internal static string e_TenantURLExists {
            get {
                return ResourceManager.GetString("e_TenantURLExists", resourceCulture);
            }
        }

        internal static string e_TenantWebsiteExists {
            get {
                return ResourceManager.GetString("e_TenantWebsiteExists", resourceCulture);
            }
        }

        internal static string e_UploadLogo {
            get {
                return ResourceManager.GetString("e_UploadLogo", resourceCulture);
            }
        }

        internal static string e_URL {
            get {
                return ResourceManager.GetString("e_URL", resourceCulture);
            }
        }

        internal static string e_UsageLimitExceeded {
            get {
                return ResourceManager.GetString("e_UsageLimitExceeded", resourceCulture);
            }
        }

        internal static string e_UsernameExist {
            get {
                return ResourceManager.GetString("e_UsernameExist", resourceCulture);
            }
        }

        internal static string e_UserNameFormate {
            get {
                return ResourceManager.GetString("e_UserNameFormate", resourceCulture);
            }
        }

        internal static string e_WorkFlow {
            get {
                return ResourceManager.GetString("e_WorkFlow", resourceCulture);
            }
        }

        internal static string m_AutoApproved {
            get {
                return ResourceManager.GetString("m_AutoApproved", resourceCulture);
            }
        }

        internal static string m_RelationDeleted {
            get {
                return ResourceManager.GetString("m_RelationDeleted", resourceCulture);
            }
        }

        internal static string m_WaitingForApproval {
            get {
                return ResourceManager.GetString("m_WaitingForApproval", resourceCulture);
            }
        }

        internal static string s_Activate {
            get {
                return ResourceManager.GetString("s_Activate", resourceCulture);
            }
        }

        internal static string s_DeActivate {
            get {
                return ResourceManager.GetString("s_DeActivate", resourceCulture);
            }
        }

        internal static string s_TenantSaveSuccess {
            get {
                return ResourceManager.GetString("s_TenantSaveSuccess", resourceCulture);
            }
        }

        internal static string TenantPassword {
            get {
                return ResourceManager.GetString("TenantPassword", resourceCulture);
            }
        }

        internal static string Username {
            get {
                return ResourceManager.GetString("Username", resourceCulture);
            }
        }

        internal static string e_Address {
            get {
                return ResourceManager.GetString("e_Address", resourceCulture);
            }
        }

        internal static string e_AdminEmailId {
            get {
                return ResourceManager.GetString("e_AdminEmailId", resourceCulture);
            }
        }

        internal static string e_ValidityEnd {
            get {
                return ResourceManager.GetString("e_ValidityEnd", resourceCulture);
            }
        }

        internal static string e_ValidityStart {
            get {
                return ResourceManager.GetString("e_ValidityStart", resourceCulture);
            }
        }
    }
}
