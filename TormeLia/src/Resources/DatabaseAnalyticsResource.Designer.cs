namespace Resources {
    using System;
    
    
    /// <summary>
    ///  Strongly Type Resource.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DatabaseAnalyticsResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DatabaseAnalyticsResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.DatabaseAnalyticsResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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
        
        internal static string e_Tenant {
            get {
                return ResourceManager.GetString("e_Tenant", resourceCulture);
            }
        }
        
        internal static string h_AnalyticsDashboard {
            get {
                return ResourceManager.GetString("h_AnalyticsDashboard", resourceCulture);
            }
        }
        
        internal static string h_AnalyticsDetails {
            get {
                return ResourceManager.GetString("h_AnalyticsDetails", resourceCulture);
            }
        }
        
        internal static string lbl_AnalyticsDate {
            get {
                return ResourceManager.GetString("lbl_AnalyticsDate", resourceCulture);
            }
        }
        
        internal static string lbl_Chart {
            get {
                return ResourceManager.GetString("lbl_Chart", resourceCulture);
            }
        }
        
        internal static string lbl_CpuTime {
            get {
                return ResourceManager.GetString("lbl_CpuTime", resourceCulture);
            }
        }
        
        internal static string lbl_DatabaseName {
            get {
                return ResourceManager.GetString("lbl_DatabaseName", resourceCulture);
            }
        }
        
        internal static string lbl_Days {
            get {
                return ResourceManager.GetString("lbl_Days", resourceCulture);
            }
        }
        
        internal static string lbl_EndDate {
            get {
                return ResourceManager.GetString("lbl_EndDate", resourceCulture);
            }
        }
        
        internal static string lbl_FIlter {
            get {
                return ResourceManager.GetString("lbl_FIlter", resourceCulture);
            }
        }
        
        internal static string lbl_LogicalReads {
            get {
                return ResourceManager.GetString("lbl_LogicalReads", resourceCulture);
            }
        }
        
        internal static string lbl_MemoryUsage {
            get {
                return ResourceManager.GetString("lbl_MemoryUsage", resourceCulture);
            }
        }
        
        internal static string lbl_NewConnection {
            get {
                return ResourceManager.GetString("lbl_NewConnection", resourceCulture);
            }
        }
        
        internal static string lbl_Read {
            get {
                return ResourceManager.GetString("lbl_Read", resourceCulture);
            }
        }
        
        internal static string lbl_ServerName {
            get {
                return ResourceManager.GetString("lbl_ServerName", resourceCulture);
            }
        }
        
        internal static string lbl_StartDate {
            get {
                return ResourceManager.GetString("lbl_StartDate", resourceCulture);
            }
        }
        
        internal static string lbl_Table {
            get {
                return ResourceManager.GetString("lbl_Table", resourceCulture);
            }
        }
        
        internal static string lbl_Tenant {
            get {
                return ResourceManager.GetString("lbl_Tenant", resourceCulture);
            }
        }
        
        internal static string lbl_TotalConnection {
            get {
                return ResourceManager.GetString("lbl_TotalConnection", resourceCulture);
            }
        }
        
        internal static string lbl_Week {
            get {
                return ResourceManager.GetString("lbl_Week", resourceCulture);
            }
        }
        
        internal static string lbl_Writes {
            get {
                return ResourceManager.GetString("lbl_Writes", resourceCulture);
            }
        }
        
        internal static string lbl_WritesInAvg {
            get {
                return ResourceManager.GetString("lbl_WritesInAvg", resourceCulture);
            }
        }
        
        internal static string m_NoAnalyticsData {
            get {
                return ResourceManager.GetString("m_NoAnalyticsData", resourceCulture);
            }
        }
        
        internal static string t_DatabaseAnalytics {
            get {
                return ResourceManager.GetString("t_DatabaseAnalytics", resourceCulture);
            }
        }
    }
}
