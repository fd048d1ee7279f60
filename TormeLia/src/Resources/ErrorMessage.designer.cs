namespace Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    internal class ErrorMessage {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ErrorMessage() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.ErrorMessage", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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

        internal static string AccessDenied {
            get {
                return ResourceManager.GetString("AccessDenied", resourceCulture);
            }
        }
        
        internal static string ChooseCountry {
            get {
                return ResourceManager.GetString("ChooseCountry", resourceCulture);
            }
        }
        
        internal static string EmailRequired {
            get {
                return ResourceManager.GetString("EmailRequired", resourceCulture);
            }
        }
        
        internal static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        internal static string e_AddContact {
            get {
                return ResourceManager.GetString("e_AddContact", resourceCulture);
            }
        }
        
        internal static string e_AddCustomerCase {
            get {
                return ResourceManager.GetString("e_AddCustomerCase", resourceCulture);
            }
        }
        
        internal static string e_CustomerNotFound {
            get {
                return ResourceManager.GetString("e_CustomerNotFound", resourceCulture);
            }
        }
        
        internal static string e_DeleteContact {
            get {
                return ResourceManager.GetString("e_DeleteContact", resourceCulture);
            }
        }
        
        internal static string e_DeleteCustomerCase {
            get {
                return ResourceManager.GetString("e_DeleteCustomerCase", resourceCulture);
            }
        }
        
        internal static string e_InvalidCaseId {
            get {
                return ResourceManager.GetString("e_InvalidCaseId", resourceCulture);
            }
        }
        
        internal static string e_InvalidCustomerId {
            get {
                return ResourceManager.GetString("e_InvalidCustomerId", resourceCulture);
            }
        }
        
        internal static string e_InvalidEmailId {
            get {
                return ResourceManager.GetString("e_InvalidEmailId", resourceCulture);
            }
        }
        
        internal static string e_InvalidSearch {
            get {
                return ResourceManager.GetString("e_InvalidSearch", resourceCulture);
            }
        }
        
        internal static string e_NoCaseFound {
            get {
                return ResourceManager.GetString("e_NoCaseFound", resourceCulture);
            }
        }
        
        internal static string e_SearchCustomerCase {
            get {
                return ResourceManager.GetString("e_SearchCustomerCase", resourceCulture);
            }
        }
        
        internal static string e_UnableToProcess {
            get {
                return ResourceManager.GetString("e_UnableToProcess", resourceCulture);
            }
        }
        
        internal static string e_UpdateContact {
            get {
                return ResourceManager.GetString("e_UpdateContact", resourceCulture);
            }
        }
        
        internal static string e_UpdateCustomerCase {
            get {
                return ResourceManager.GetString("e_UpdateCustomerCase", resourceCulture);
            }
        }
        
        internal static string InvalidAccess {
            get {
                return ResourceManager.GetString("InvalidAccess", resourceCulture);
            }
        }
        
        internal static string InvalidPhone {
            get {
                return ResourceManager.GetString("InvalidPhone", resourceCulture);
            }
        }
        
        internal static string Mandatory {
            get {
                return ResourceManager.GetString("Mandatory", resourceCulture);
            }
        }
        
        internal static string Required {
            get {
                return ResourceManager.GetString("Required", resourceCulture);
            }
        }
    }
}
