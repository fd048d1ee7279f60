namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class TableSourceResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TableSourceResources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.TableSourceResources", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string Table_Source_Description_lengthy {
            get {
                return ResourceManager.GetString("Table_Source_Description_lengthy", resourceCulture);
            }
        }

        internal static string e_GetTableSource {
            get {
                return ResourceManager.GetString("e_GetTableSource", resourceCulture);
            }
        }

        internal static string e_InvalidSource {
            get {
                return ResourceManager.GetString("e_InvalidSource", resourceCulture);
            }
        }

        internal static string e_Invalid_DataSource {
            get {
                return ResourceManager.GetString("e_Invalid_DataSource", resourceCulture);
            }
        }

        internal static string e_Invalid_TableSource {
            get {
                return ResourceManager.GetString("e_Invalid_TableSource", resourceCulture);
            }
        }

        internal static string e_Invalid_Table_Source_Name {
            get {
                return ResourceManager.GetString("e_Invalid_Table_Source_Name", resourceCulture);
            }
        }

        internal static string e_SourceLinksFound {
            get {
                return ResourceManager.GetString("e_SourceLinksFound", resourceCulture);
            }
        }

        internal static string e_TableSourceUpdate {
            get {
                return ResourceManager.GetString("e_TableSourceUpdate", resourceCulture);
            }
        }

        internal static string e_Table_Source_Name_lengthy {
            get {
                return ResourceManager.GetString("e_Table_Source_Name_lengthy", resourceCulture);
            }
        }

        internal static string e_ViewObjectId_Missing {
            get {
                return ResourceManager.GetString("e_ViewObjectId_Missing", resourceCulture);
            }
        }

        internal static string m_TableSourceDelete {
            get {
                return ResourceManager.GetString("m_TableSourceDelete", resourceCulture);
            }
        }

        internal static string m_TableSourceSave {
            get {
                return ResourceManager.GetString("m_TableSourceSave", resourceCulture);
            }
        }

        internal static string m_TableSourceUpdate {
            get {
                return ResourceManager.GetString("m_TableSourceUpdate", resourceCulture);
            }
        }
    }
}
