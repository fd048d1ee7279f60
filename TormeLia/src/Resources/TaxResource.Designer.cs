namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class TaxResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TaxResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.TaxResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string e_Name {
            get {
                return ResourceManager.GetString("e_Name", resourceCulture);
            }
        }

        internal static string e_ParameterEmptyOrNull {
            get {
                return ResourceManager.GetString("e_ParameterEmptyOrNull", resourceCulture);
            }
        }

        internal static string e_SuccessMessage {
            get {
                return ResourceManager.GetString("e_SuccessMessage", resourceCulture);
            }
        }

        internal static string e_TaxLicense {
            get {
                return ResourceManager.GetString("e_TaxLicense", resourceCulture);
            }
        }

        internal static string e_TaxLoaded {
            get {
                return ResourceManager.GetString("e_TaxLoaded", resourceCulture);
            }
        }

        internal static string e_TaxOrder {
            get {
                return ResourceManager.GetString("e_TaxOrder", resourceCulture);
            }
        }

        internal static string PercentageZero {
            get {
                return ResourceManager.GetString("PercentageZero", resourceCulture);
            }
        }
    }
}
