namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class CacheResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CacheResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.CacheResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Allcache {
            get {
                return ResourceManager.GetString("Allcache", resourceCulture);
            }
        }
        
        internal static string Basefieldscache {
            get {
                return ResourceManager.GetString("Basefieldscache", resourceCulture);
            }
        }
        
        internal static string Countrycache {
            get {
                return ResourceManager.GetString("Countrycache", resourceCulture);
            }
        }
        
        internal static string DataScopecache {
            get {
                return ResourceManager.GetString("DataScopecache", resourceCulture);
            }
        }
        
        internal static string Dataviewcache {
            get {
                return ResourceManager.GetString("Dataviewcache", resourceCulture);
            }
        }
        
        internal static string Dataviewfielddefaultvaluescache {
            get {
                return ResourceManager.GetString("Dataviewfielddefaultvaluescache", resourceCulture);
            }
        }
        
        internal static string Dataviewmetadatacache {
            get {
                return ResourceManager.GetString("Dataviewmetadatacache", resourceCulture);
            }
        }
        
        internal static string DefaultRolescache {
            get {
                return ResourceManager.GetString("DefaultRolescache", resourceCulture);
            }
        }
        
        internal static string Entitydatascope {
            get {
                return ResourceManager.GetString("Entitydatascope", resourceCulture);
            }
        }
        
        internal static string Entitymetadatacache {
            get {
                return ResourceManager.GetString("Entitymetadatacache", resourceCulture);
            }
        }
        
        internal static string Extendedfieldscache {
            get {
                return ResourceManager.GetString("Extendedfieldscache", resourceCulture);
            }
        }
        
        internal static string Globaldefaultvalues {
            get {
                return ResourceManager.GetString("Globaldefaultvalues", resourceCulture);
            }
        }
        
        internal static string Globalfieldscache {
            get {
                return ResourceManager.GetString("Globalfieldscache", resourceCulture);
            }
        }
        
        internal static string GlobalRolescache {
            get {
                return ResourceManager.GetString("GlobalRolescache", resourceCulture);
            }
        }
        
        internal static string Packagecache {
            get {
                return ResourceManager.GetString("Packagecache", resourceCulture);
            }
        }
        
        internal static string Privilegecache {
            get {
                return ResourceManager.GetString("Privilegecache", resourceCulture);
            }
        }
        
        internal static string Rolescache {
            get {
                return ResourceManager.GetString("Rolescache", resourceCulture);
            }
        }
        
        internal static string Rulescache {
            get {
                return ResourceManager.GetString("Rulescache", resourceCulture);
            }
        }
        
        internal static string Tenantcache {
            get {
                return ResourceManager.GetString("Tenantcache", resourceCulture);
            }
        }
        
        internal static string Tenantlicensecache {
            get {
                return ResourceManager.GetString("Tenantlicensecache", resourceCulture);
            }
        }
        
        internal static string Tenantsettingscache {
            get {
                return ResourceManager.GetString("Tenantsettingscache", resourceCulture);
            }
        }
        
        internal static string Tenantsettingscacherefreshed {
            get {
                return ResourceManager.GetString("Tenantsettingscacherefreshed", resourceCulture);
            }
        }
        
        internal static string Workflowcache {
            get {
                return ResourceManager.GetString("Workflowcache", resourceCulture);
            }
        }
    }
}
