namespace Resources {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "12.0.0.0")]
    internal class AccountResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AccountResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.AccountResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        internal static string e_AccountDeactivated {
            get {
                return ResourceManager.GetString("e_AccountDeactivated", resourceCulture);
            }
        }
        
        internal static string e_AccountWaitingForApproval {
            get {
                return ResourceManager.GetString("e_AccountWaitingForApproval", resourceCulture);
            }
        }
        
        internal static string e_AlreadyActive {
            get {
                return ResourceManager.GetString("e_AlreadyActive", resourceCulture);
            }
        }
        
        internal static string e_CompanyCode {
            get {
                return ResourceManager.GetString("e_CompanyCode", resourceCulture);
            }
        }
        
        internal static string e_confirmPassword {
            get {
                return ResourceManager.GetString("e_confirmPassword", resourceCulture);
            }
        }
        
        internal static string e_confirmPasswordMandatory {
            get {
                return ResourceManager.GetString("e_confirmPasswordMandatory", resourceCulture);
            }
        }
        
        internal static string e_CurrentPassword {
            get {
                return ResourceManager.GetString("e_CurrentPassword", resourceCulture);
            }
        }
        
        internal static string e_currentpasswordMandatory {
            get {
                return ResourceManager.GetString("e_currentpasswordMandatory", resourceCulture);
            }
        }
        
        internal static string e_EmailID {
            get {
                return ResourceManager.GetString("e_EmailID", resourceCulture);
            }
        }
        
        internal static string e_FirstTimeUserResetAttempt {
            get {
                return ResourceManager.GetString("e_FirstTimeUserResetAttempt", resourceCulture);
            }
        }
        
        internal static string e_ForcedPasswordChange {
            get {
                return ResourceManager.GetString("e_ForcedPasswordChange", resourceCulture);
            }
        }
        
        internal static string e_ForgetPassword {
            get {
                return ResourceManager.GetString("e_ForgetPassword", resourceCulture);
            }
        }
        
        internal static string e_InvalidActivationKey {
            get {
                return ResourceManager.GetString("e_InvalidActivationKey", resourceCulture);
            }
        }
        
        internal static string e_InvalidUrl {
            get {
                return ResourceManager.GetString("e_InvalidUrl", resourceCulture);
            }
        }
        
        internal static string e_InvalidUser {
            get {
                return ResourceManager.GetString("e_InvalidUser", resourceCulture);
            }
        }
        
        internal static string e_InvalidUserPassword {
            get {
                return ResourceManager.GetString("e_InvalidUserPassword", resourceCulture);
            }
        }
        
        internal static string e_license {
            get {
                return ResourceManager.GetString("e_license", resourceCulture);
            }
        }
        
        internal static string e_newPasswordMandatory {
            get {
                return ResourceManager.GetString("e_newPasswordMandatory", resourceCulture);
            }
        }
        
        internal static string e_ParameterEmptyOrNull {
            get {
                return ResourceManager.GetString("e_ParameterEmptyOrNull", resourceCulture);
            }
        }
        
        internal static string e_Password {
            get {
                return ResourceManager.GetString("e_Password", resourceCulture);
            }
        }
        
        internal static string e_PasswordExpiry {
            get {
                return ResourceManager.GetString("e_PasswordExpiry", resourceCulture);
            }
        }
        
        internal static string e_PasswordMismatch {
            get {
                return ResourceManager.GetString("e_PasswordMismatch", resourceCulture);
            }
        }
        
        internal static string e_passwordRule {
            get {
                return ResourceManager.GetString("e_passwordRule", resourceCulture);
            }
        }
        
        internal static string e_SamePassword {
            get {
                return ResourceManager.GetString("e_SamePassword", resourceCulture);
            }
        }
        
        internal static string e_securityAnswer {
            get {
                return ResourceManager.GetString("e_securityAnswer", resourceCulture);
            }
        }
        
        internal static string e_TenantDeactivated {
            get {
                return ResourceManager.GetString("e_TenantDeactivated", resourceCulture);
            }
        }
        
        internal static string e_TenantLicense {
            get {
                return ResourceManager.GetString("e_TenantLicense", resourceCulture);
            }
        }
        
        internal static string e_TenantNotFound {
            get {
                return ResourceManager.GetString("e_TenantNotFound", resourceCulture);
            }
        }
        
        internal static string e_unableToContinue {
            get {
                return ResourceManager.GetString("e_unableToContinue", resourceCulture);
            }
        }
        
        internal static string e_updateSuccess {
            get {
                return ResourceManager.GetString("e_updateSuccess", resourceCulture);
            }
        }
        
        internal static string e_UserActivity_SessionActive {
            get {
                return ResourceManager.GetString("e_UserActivity_SessionActive", resourceCulture);
            }
        }
        
        internal static string e_userDetails {
            get {
                return ResourceManager.GetString("e_userDetails", resourceCulture);
            }
        }
        
        internal static string e_UserDetailsNotAvailable {
            get {
                return ResourceManager.GetString("e_UserDetailsNotAvailable", resourceCulture);
            }
        }
        
        internal static string e_UserLocked {
            get {
                return ResourceManager.GetString("e_UserLocked", resourceCulture);
            }
        }
        
        internal static string e_UserName {
            get {
                return ResourceManager.GetString("e_UserName", resourceCulture);
            }
        }
        
        internal static string e_UserNamePassword {
            get {
                return ResourceManager.GetString("e_UserNamePassword", resourceCulture);
            }
        }
        
        internal static string e_UserNotApproved {
            get {
                return ResourceManager.GetString("e_UserNotApproved", resourceCulture);
            }
        }
        
        internal static string e_UserNotFound {
            get {
                return ResourceManager.GetString("e_UserNotFound", resourceCulture);
            }
        }
        
        internal static string e_UserPasswordFailure {
            get {
                return ResourceManager.GetString("e_UserPasswordFailure", resourceCulture);
            }
        }
        
        internal static string e_UserPreLocked {
            get {
                return ResourceManager.GetString("e_UserPreLocked", resourceCulture);
            }
        }
        
        internal static string e_UserRoles {
            get {
                return ResourceManager.GetString("e_UserRoles", resourceCulture);
            }
        }
        
        internal static string e_ValidRequest {
            get {
                return ResourceManager.GetString("e_ValidRequest", resourceCulture);
            }
        }
        
        internal static string e_wrongSecurityAnswer {
            get {
                return ResourceManager.GetString("e_wrongSecurityAnswer", resourceCulture);
            }
        }
        
        internal static string Mandatory {
            get {
                return ResourceManager.GetString("Mandatory", resourceCulture);
            }
        }
        
        internal static string s_CurrentPassword {
            get {
                return ResourceManager.GetString("s_CurrentPassword", resourceCulture);
            }
        }
        
        internal static string s_ForgetPassword {
            get {
                return ResourceManager.GetString("s_ForgetPassword", resourceCulture);
            }
        }
    }
}
