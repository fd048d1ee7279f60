namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class TenantSelfRegistrationResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TenantSelfRegistrationResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.TenantSelfRegistrationResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string e_ActivateAccount {
            get {
                return ResourceManager.GetString("e_ActivateAccount", resourceCulture);
            }
        }

        internal static string e_ActivationKeyExpired {
            get {
                return ResourceManager.GetString("e_ActivationKeyExpired", resourceCulture);
            }
        }

        internal static string e_ExceptionActivateAccount {
            get {
                return ResourceManager.GetString("e_ExceptionActivateAccount", resourceCulture);
            }
        }

        internal static string e_InvalidActivationLink {
            get {
                return ResourceManager.GetString("e_InvalidActivationLink", resourceCulture);
            }
        }

        internal static string e_PasswordMandatory {
            get {
                return ResourceManager.GetString("e_PasswordMandatory", resourceCulture);
            }
        }

        internal static string e_PasswordNotMatch {
            get {
                return ResourceManager.GetString("e_PasswordNotMatch", resourceCulture);
            }
        }

        internal static string e_PhoneNumberInvalid {
            get {
                return ResourceManager.GetString("e_PhoneNumberInvalid", resourceCulture);
            }
        }

        internal static string e_UserNameInvalid {
            get {
                return ResourceManager.GetString("e_UserNameInvalid", resourceCulture);
            }
        }

        internal static string e_UserNameLength {
            get {
                return ResourceManager.GetString("e_UserNameLength", resourceCulture);
            }
        }

        internal static string e_UserNameMandatory {
            get {
                return ResourceManager.GetString("e_UserNameMandatory", resourceCulture);
            }
        }
    }
}
