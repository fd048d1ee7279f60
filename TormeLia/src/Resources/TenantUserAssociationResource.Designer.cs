namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class TenantUserAssociationResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TenantUserAssociationResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.TenantUserAssociationResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string e_RequestSend {
            get {
                return ResourceManager.GetString("e_RequestSend", resourceCulture);
            }
        }

        internal static string e_Response {
            get {
                return ResourceManager.GetString("e_Response", resourceCulture);
            }
        }

        internal static string m_nousersharing {
            get {
                return ResourceManager.GetString("m_nousersharing", resourceCulture);
            }
        }

        internal static string s_RequestSent {
            get {
                return ResourceManager.GetString("s_RequestSent", resourceCulture);
            }
        }

        internal static string s_successfull {
            get {
                return ResourceManager.GetString("s_successfull", resourceCulture);
            }
        }
    }
}
