namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ReportBuilderResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ReportBuilderResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.ReportBuilderResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string e_ExecuteReport {
            get {
                return ResourceManager.GetString("e_ExecuteReport", resourceCulture);
            }
        }

        internal static string e_FetchDataSource {
            get {
                return ResourceManager.GetString("e_FetchDataSource", resourceCulture);
            }
        }

        internal static string e_FetchTableSource {
            get {
                return ResourceManager.GetString("e_FetchTableSource", resourceCulture);
            }
        }

        internal static string e_GetColumn {
            get {
                return ResourceManager.GetString("e_GetColumn", resourceCulture);
            }
        }

        internal static string e_GetDataSource {
            get {
                return ResourceManager.GetString("e_GetDataSource", resourceCulture);
            }
        }

        internal static string e_InvalidReport {
            get {
                return ResourceManager.GetString("e_InvalidReport", resourceCulture);
            }
        }

        internal static string e_InvalidReportObject {
            get {
                return ResourceManager.GetString("e_InvalidReportObject", resourceCulture);
            }
        }

        internal static string e_InvalidReportOrObject {
            get {
                return ResourceManager.GetString("e_InvalidReportOrObject", resourceCulture);
            }
        }

        internal static string e_MandatoryReportObject {
            get {
                return ResourceManager.GetString("e_MandatoryReportObject", resourceCulture);
            }
        }

        internal static string e_MandatoryReportObjectName {
            get {
                return ResourceManager.GetString("e_MandatoryReportObjectName", resourceCulture);
            }
        }

        internal static string e_MandatoryTypeId {
            get {
                return ResourceManager.GetString("e_MandatoryTypeId", resourceCulture);
            }
        }

        internal static string e_NoValidObject {
            get {
                return ResourceManager.GetString("e_NoValidObject", resourceCulture);
            }
        }

        internal static string e_ReportData {
            get {
                return ResourceManager.GetString("e_ReportData", resourceCulture);
            }
        }

        internal static string e_ReportId {
            get {
                return ResourceManager.GetString("e_ReportId", resourceCulture);
            }
        }

        internal static string e_ReportIdEmpty {
            get {
                return ResourceManager.GetString("e_ReportIdEmpty", resourceCulture);
            }
        }

        internal static string e_ReportObjectPositionsEmpty {
            get {
                return ResourceManager.GetString("e_ReportObjectPositionsEmpty", resourceCulture);
            }
        }

        internal static string e_ReportObjectTypeIdMissing {
            get {
                return ResourceManager.GetString("e_ReportObjectTypeIdMissing", resourceCulture);
            }
        }

        internal static string e_ReportOrdinalUpdate {
            get {
                return ResourceManager.GetString("e_ReportOrdinalUpdate", resourceCulture);
            }
        }

        internal static string e_ReportSave {
            get {
                return ResourceManager.GetString("e_ReportSave", resourceCulture);
            }
        }

        internal static string e_ReportSourceIdMissing {
            get {
                return ResourceManager.GetString("e_ReportSourceIdMissing", resourceCulture);
            }
        }

        internal static string e_SourceIdEmpty {
            get {
                return ResourceManager.GetString("e_SourceIdEmpty", resourceCulture);
            }
        }

        internal static string e_UpdateReportObject {
            get {
                return ResourceManager.GetString("e_UpdateReportObject", resourceCulture);
            }
        }

        internal static string s_ReportOrdinalUpdate {
            get {
                return ResourceManager.GetString("s_ReportOrdinalUpdate", resourceCulture);
            }
        }

        internal static string s_ReportUpdate {
            get {
                return ResourceManager.GetString("s_ReportUpdate", resourceCulture);
            }
        }
    }
}
