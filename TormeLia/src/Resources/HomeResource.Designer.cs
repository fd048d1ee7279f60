namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class HomeResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal HomeResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.HomeResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string e_GetTenantLicence {
            get {
                return ResourceManager.GetString("e_GetTenantLicence", resourceCulture);
            }
        }

        internal static string e_GetUserDetails {
            get {
                return ResourceManager.GetString("e_GetUserDetails", resourceCulture);
            }
        }

        internal static string e_ParameterNullOrEmpty {
            get {
                return ResourceManager.GetString("e_ParameterNullOrEmpty", resourceCulture);
            }
        }

        internal static string e_PrimaryTenantAllowed {
            get {
                return ResourceManager.GetString("e_PrimaryTenantAllowed", resourceCulture);
            }
        }

        internal static string e_RolesNotAvailable {
            get {
                return ResourceManager.GetString("e_RolesNotAvailable", resourceCulture);
            }
        }

        internal static string e_TenantLicenseExpired {
            get {
                return ResourceManager.GetString("e_TenantLicenseExpired", resourceCulture);
            }
        }

        internal static string e_chooseAValidTenant {
            get {
                return ResourceManager.GetString("e_chooseAValidTenant", resourceCulture);
            }
        }
    }
}

