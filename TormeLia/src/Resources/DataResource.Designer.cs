namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class DataResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DataResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.DataResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string e_Addprivilige {
            get {
                return ResourceManager.GetString("e_Addprivilige", resourceCulture);
            }
        }

        internal static string e_DisplayColumnName {
            get {
                return ResourceManager.GetString("e_DisplayColumnName", resourceCulture);
            }
        }

        internal static string e_DisplayName_Saved_failure {
            get {
                return ResourceManager.GetString("e_DisplayName_Saved_failure", resourceCulture);
            }
        }

        internal static string e_FeatureName {
            get {
                return ResourceManager.GetString("e_FeatureName", resourceCulture);
            }
        }

        internal static string e_NullDisplayColumnName {
            get {
                return ResourceManager.GetString("e_NullDisplayColumnName", resourceCulture);
            }
        }

        internal static string e_NullEntity {
            get {
                return ResourceManager.GetString("e_NullEntity", resourceCulture);
            }
        }

        internal static string e_NullParms {
            get {
                return ResourceManager.GetString("e_NullParms", resourceCulture);
            }
        }

        internal static string e_ParameterEmptyOrNull {
            get {
                return ResourceManager.GetString("e_ParameterEmptyOrNull", resourceCulture);
            }
        }

        internal static string e_PriviligeExist {
            get {
                return ResourceManager.GetString("e_PriviligeExist", resourceCulture);
            }
        }

        internal static string e_SelectDisplayColumnName {
            get {
                return ResourceManager.GetString("e_SelectDisplayColumnName", resourceCulture);
            }
        }

        internal static string e_SelectFeature {
            get {
                return ResourceManager.GetString("e_SelectFeature", resourceCulture);
            }
        }

        internal static string e_SelectRole {
            get {
                return ResourceManager.GetString("e_SelectRole", resourceCulture);
            }
        }

        internal static string e_SpecialCharacter {
            get {
                return ResourceManager.GetString("e_SpecialCharacter", resourceCulture);
            }
        }

        internal static string e_SpecialCharacterEntity {
            get {
                return ResourceManager.GetString("e_SpecialCharacterEntity", resourceCulture);
            }
        }

        internal static string e_already_assigned {
            get {
                return ResourceManager.GetString("e_already_assigned", resourceCulture);
            }
        }

        internal static string e_copying_field_metadata {
            get {
                return ResourceManager.GetString("e_copying_field_metadata", resourceCulture);
            }
        }

        internal static string e_datamanagement_deleting_field_metadata {
            get {
                return ResourceManager.GetString("e_datamanagement_deleting_field_metadata", resourceCulture);
            }
        }

        internal static string e_datamanagement_getting_basefield {
            get {
                return ResourceManager.GetString("e_datamanagement_getting_basefield", resourceCulture);
            }
        }

        internal static string e_datamanagement_getting_entitylist {
            get {
                return ResourceManager.GetString("e_datamanagement_getting_entitylist", resourceCulture);
            }
        }

        internal static string e_datamanagement_getting_extendedfieldlist {
            get {
                return ResourceManager.GetString("e_datamanagement_getting_extendedfieldlist", resourceCulture);
            }
        }

        internal static string e_datamanagement_getting_field_metadata {
            get {
                return ResourceManager.GetString("e_datamanagement_getting_field_metadata", resourceCulture);
            }
        }

        internal static string e_datamanagement_getting_fieldlist {
            get {
                return ResourceManager.GetString("e_datamanagement_getting_fieldlist", resourceCulture);
            }
        }

        internal static string e_datamanagement_saving_field_metadata {
            get {
                return ResourceManager.GetString("e_datamanagement_saving_field_metadata", resourceCulture);
            }
        }

        internal static string e_deleteExtendedField {
            get {
                return ResourceManager.GetString("e_deleteExtendedField", resourceCulture);
            }
        }

        internal static string e_deleted {
            get {
                return ResourceManager.GetString("e_deleted", resourceCulture);
            }
        }

        internal static string e_entityName_required {
            get {
                return ResourceManager.GetString("e_entityName_required", resourceCulture);
            }
        }

        internal static string e_fieldName_required {
            get {
                return ResourceManager.GetString("e_fieldName_required", resourceCulture);
            }
        }

        internal static string e_fieldidentifier_duplicate {
            get {
                return ResourceManager.GetString("e_fieldidentifier_duplicate", resourceCulture);
            }
        }

        internal static string e_fieldname_duplicate {
            get {
                return ResourceManager.GetString("e_fieldname_duplicate", resourceCulture);
            }
        }

        internal static string e_foreignkey_exception {
            get {
                return ResourceManager.GetString("e_foreignkey_exception", resourceCulture);
            }
        }

        internal static string e_invalid_conversion {
            get {
                return ResourceManager.GetString("e_invalid_conversion", resourceCulture);
            }
        }

        internal static string e_invalide_datatype {
            get {
                return ResourceManager.GetString("e_invalide_datatype", resourceCulture);
            }
        }

        internal static string e_maximum_limit {
            get {
                return ResourceManager.GetString("e_maximum_limit", resourceCulture);
            }
        }

        internal static string e_noParentFields {
            get {
                return ResourceManager.GetString("e_noParentFields", resourceCulture);
            }
        }

        internal static string e_pickupfield_required {
            get {
                return ResourceManager.GetString("e_pickupfield_required", resourceCulture);
            }
        }

        internal static string e_saved {
            get {
                return ResourceManager.GetString("e_saved", resourceCulture);
            }
        }

        internal static string s_DisplayName_Saved_Successfully {
            get {
                return ResourceManager.GetString("s_DisplayName_Saved_Successfully", resourceCulture);
            }
        }

        internal static string s_Entity_Deleted_Successfully {
            get {
                return ResourceManager.GetString("s_Entity_Deleted_Successfully", resourceCulture);
            }
        }

        internal static string s_Entity_Saved_Successfully {
            get {
                return ResourceManager.GetString("s_Entity_Saved_Successfully", resourceCulture);
            }
        }

        internal static string s_Update {
            get {
                return ResourceManager.GetString("s_Update", resourceCulture);
            }
        }

        internal static string s_copyAllExtendedField {
            get {
                return ResourceManager.GetString("s_copyAllExtendedField", resourceCulture);
            }
        }

        internal static string s_copyExtendedField {
            get {
                return ResourceManager.GetString("s_copyExtendedField", resourceCulture);
            }
        }

        internal static string s_datasaved {
            get {
                return ResourceManager.GetString("s_datasaved", resourceCulture);
            }
        }

        internal static string s_deleted_successfully {
            get {
                return ResourceManager.GetString("s_deleted_successfully", resourceCulture);
            }
        }

        internal static string s_saved_successfully {
            get {
                return ResourceManager.GetString("s_saved_successfully", resourceCulture);
            }
        }
    }
}
