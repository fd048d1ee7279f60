namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class MasterDataResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MasterDataResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.MasterDataResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string a_ChildRelationData_Fetch {
            get {
                return ResourceManager.GetString("a_ChildRelationData_Fetch", resourceCulture);
            }
        }

        internal static string a_MasterDataDetails_Delete {
            get {
                return ResourceManager.GetString("a_MasterDataDetails_Delete", resourceCulture);
            }
        }

        internal static string a_MasterDataDetails_Fetch {
            get {
                return ResourceManager.GetString("a_MasterDataDetails_Fetch", resourceCulture);
            }
        }

        internal static string a_MasterDataDetails_Save {
            get {
                return ResourceManager.GetString("a_MasterDataDetails_Save", resourceCulture);
            }
        }

        internal static string e_ChildRelationData_Fetch {
            get {
                return ResourceManager.GetString("e_ChildRelationData_Fetch", resourceCulture);
            }
        }

        internal static string e_MasterDataDetails_Delete {
            get {
                return ResourceManager.GetString("e_MasterDataDetails_Delete", resourceCulture);
            }
        }

        internal static string e_MasterDataDetails_Fetch {
            get {
                return ResourceManager.GetString("e_MasterDataDetails_Fetch", resourceCulture);
            }
        }

        internal static string e_MasterDataDetails_Reference {
            get {
                return ResourceManager.GetString("e_MasterDataDetails_Reference", resourceCulture);
            }
        }

        internal static string e_MasterDataDetails_Save {
            get {
                return ResourceManager.GetString("e_MasterDataDetails_Save", resourceCulture);
            }
        }

        internal static string e_SaveDetails {
            get {
                return ResourceManager.GetString("e_SaveDetails", resourceCulture);
            }
        }

        internal static string m_Required {
            get {
                return ResourceManager.GetString("m_Required", resourceCulture);
            }
        }

        internal static string s_MasterDataDetails_Delete {
            get {
                return ResourceManager.GetString("s_MasterDataDetails_Delete", resourceCulture);
            }
        }

        internal static string s_MasterDataDetails_Save {
            get {
                return ResourceManager.GetString("s_MasterDataDetails_Save", resourceCulture);
            }
        }

        internal static string s_MasterDataDetails_Update {
            get {
                return ResourceManager.GetString("s_MasterDataDetails_Update", resourceCulture);
            }
        }
    }
}
