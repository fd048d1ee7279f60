namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class DataSourcesResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DataSourcesResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.DataSourcesResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string e_DeleteError {
            get {
                return ResourceManager.GetString("e_DeleteError", resourceCulture);
            }
        }

        internal static string e_InvalidSource {
            get {
                return ResourceManager.GetString("e_InvalidSource", resourceCulture);
            }
        }

        internal static string e_InvalidSourceContentType {
            get {
                return ResourceManager.GetString("e_InvalidSourceContentType", resourceCulture);
            }
        }

        internal static string e_SaveError {
            get {
                return ResourceManager.GetString("e_SaveError", resourceCulture);
            }
        }

        internal static string m_DeleteSuccess {
            get {
                return ResourceManager.GetString("m_DeleteSuccess", resourceCulture);
            }
        }

        internal static string m_SaveSuccess {
            get {
                return ResourceManager.GetString("m_SaveSuccess", resourceCulture);
            }
        }
    }
}
