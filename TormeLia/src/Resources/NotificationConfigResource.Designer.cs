namespace Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class NotificationConfigResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal NotificationConfigResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.NotificationConfigResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        internal static string e_ConfigureDispatch {
            get {
                return ResourceManager.GetString("e_ConfigureDispatch", resourceCulture);
            }
        }
        
        internal static string e_ContentMandatory {
            get {
                return ResourceManager.GetString("e_ContentMandatory", resourceCulture);
            }
        }
        
        internal static string e_DeleteNotification {
            get {
                return ResourceManager.GetString("e_DeleteNotification", resourceCulture);
            }
        }
        
        internal static string e_Description {
            get {
                return ResourceManager.GetString("e_Description", resourceCulture);
            }
        }
        
        internal static string e_DuplicateNotificationName {
            get {
                return ResourceManager.GetString("e_DuplicateNotificationName", resourceCulture);
            }
        }
        
        internal static string e_DuplicateTemplateName {
            get {
                return ResourceManager.GetString("e_DuplicateTemplateName", resourceCulture);
            }
        }
        
        internal static string e_FetchTemplate {
            get {
                return ResourceManager.GetString("e_FetchTemplate", resourceCulture);
            }
        }
        
        internal static string e_FtpAddressMandatory {
            get {
                return ResourceManager.GetString("e_FtpAddressMandatory", resourceCulture);
            }
        }
        
        internal static string e_FtpNoTemplate {
            get {
                return ResourceManager.GetString("e_FtpNoTemplate", resourceCulture);
            }
        }
        
        internal static string e_FtpPasswordMandatory {
            get {
                return ResourceManager.GetString("e_FtpPasswordMandatory", resourceCulture);
            }
        }
        
        internal static string e_FtpUserNameMandatory {
            get {
                return ResourceManager.GetString("e_FtpUserNameMandatory", resourceCulture);
            }
        }
        
        internal static string e_GetAuditDetails {
            get {
                return ResourceManager.GetString("e_GetAuditDetails", resourceCulture);
            }
        }
        
        internal static string e_LocaleIdMandatory {
            get {
                return ResourceManager.GetString("e_LocaleIdMandatory", resourceCulture);
            }
        }
        
        internal static string e_MapId {
            get {
                return ResourceManager.GetString("e_MapId", resourceCulture);
            }
        }
        
        internal static string e_NotificationDetails {
            get {
                return ResourceManager.GetString("e_NotificationDetails", resourceCulture);
            }
        }
        
        internal static string e_NotificationDispatchNotConfigured {
            get {
                return ResourceManager.GetString("e_NotificationDispatchNotConfigured", resourceCulture);
            }
        }
        
        internal static string e_NotificationMasterConfig {
            get {
                return ResourceManager.GetString("e_NotificationMasterConfig", resourceCulture);
            }
        }
        
        internal static string e_NotificationNameMandatory {
            get {
                return ResourceManager.GetString("e_NotificationNameMandatory", resourceCulture);
            }
        }
        
        internal static string e_NotificationTypeMandatory {
            get {
                return ResourceManager.GetString("e_NotificationTypeMandatory", resourceCulture);
            }
        }
        
        internal static string e_ParameterEmptyOrNull {
            get {
                return ResourceManager.GetString("e_ParameterEmptyOrNull", resourceCulture);
            }
        }
        
        internal static string e_ParameterNullOrEmpty {
            get {
                return ResourceManager.GetString("e_ParameterNullOrEmpty", resourceCulture);
            }
        }
        
        internal static string e_RecipientAddressMandatory {
            get {
                return ResourceManager.GetString("e_RecipientAddressMandatory", resourceCulture);
            }
        }
        
        internal static string e_RecipientEmailFormat {
            get {
                return ResourceManager.GetString("e_RecipientEmailFormat", resourceCulture);
            }
        }
        
        internal static string e_RemoveLocaleTemplate {
            get {
                return ResourceManager.GetString("e_RemoveLocaleTemplate", resourceCulture);
            }
        }
        
        internal static string e_SaveTemplate {
            get {
                return ResourceManager.GetString("e_SaveTemplate", resourceCulture);
            }
        }
        
        internal static string e_SenderAddressMandatory {
            get {
                return ResourceManager.GetString("e_SenderAddressMandatory", resourceCulture);
            }
        }
        
        internal static string e_SenderEmailFormat {
            get {
                return ResourceManager.GetString("e_SenderEmailFormat", resourceCulture);
            }
        }
        
        internal static string e_SmtpAddressMandatory {
            get {
                return ResourceManager.GetString("e_SmtpAddressMandatory", resourceCulture);
            }
        }
        
        internal static string e_SmtpPasswordMandatory {
            get {
                return ResourceManager.GetString("e_SmtpPasswordMandatory", resourceCulture);
            }
        }
        
        internal static string e_SmtpUserNameMandatory {
            get {
                return ResourceManager.GetString("e_SmtpUserNameMandatory", resourceCulture);
            }
        }
        
        internal static string e_SubjectMandatory {
            get {
                return ResourceManager.GetString("e_SubjectMandatory", resourceCulture);
            }
        }
        
        internal static string e_TemplateNameMandatory {
            get {
                return ResourceManager.GetString("e_TemplateNameMandatory", resourceCulture);
            }
        }
        
        internal static string e_TemplateNotAvailable {
            get {
                return ResourceManager.GetString("e_TemplateNotAvailable", resourceCulture);
            }
        }
        
        internal static string e_TemplateText {
            get {
                return ResourceManager.GetString("e_TemplateText", resourceCulture);
            }
        }
        
        internal static string e_UpdateEmailDispatch {
            get {
                return ResourceManager.GetString("e_UpdateEmailDispatch", resourceCulture);
            }
        }
        
        internal static string e_UpdateFtpDetails {
            get {
                return ResourceManager.GetString("e_UpdateFtpDetails", resourceCulture);
            }
        }
        
        internal static string e_UpdateLocaleTemplate {
            get {
                return ResourceManager.GetString("e_UpdateLocaleTemplate", resourceCulture);
            }
        }
        
        internal static string e_UpdateNotificationMasster {
            get {
                return ResourceManager.GetString("e_UpdateNotificationMasster", resourceCulture);
            }
        }
        
        internal static string e_UpdateSystemNotification {
            get {
                return ResourceManager.GetString("e_UpdateSystemNotification", resourceCulture);
            }
        }
        
        internal static string select {
            get {
                return ResourceManager.GetString("select", resourceCulture);
            }
        }
        
        internal static string s_DeleteNotification {
            get {
                return ResourceManager.GetString("s_DeleteNotification", resourceCulture);
            }
        }
        
        internal static string s_NotificationMasterConfig {
            get {
                return ResourceManager.GetString("s_NotificationMasterConfig", resourceCulture);
            }
        }
        
        internal static string s_RemoveLocaleTemplate {
            get {
                return ResourceManager.GetString("s_RemoveLocaleTemplate", resourceCulture);
            }
        }
        
        internal static string s_SaveTemplate {
            get {
                return ResourceManager.GetString("s_SaveTemplate", resourceCulture);
            }
        }
        
        internal static string s_UpdateEmailDispatch {
            get {
                return ResourceManager.GetString("s_UpdateEmailDispatch", resourceCulture);
            }
        }
        
        internal static string s_UpdateFtpDetails {
            get {
                return ResourceManager.GetString("s_UpdateFtpDetails", resourceCulture);
            }
        }
        
        internal static string s_UpdateLocaleTemplate {
            get {
                return ResourceManager.GetString("s_UpdateLocaleTemplate", resourceCulture);
            }
        }
        
        internal static string s_UpdateNotificationMaster {
            get {
                return ResourceManager.GetString("s_UpdateNotificationMaster", resourceCulture);
            }
        }
    }
}
